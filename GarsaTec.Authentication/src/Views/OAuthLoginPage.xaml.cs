using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OAuthLoginPage : Xamarin.Forms.ContentPage
    {
        public OAuthLoginPage()
        {
            // Builds the layout written in code in OAuthLoginPage.Layout.xaml.cs.
            InitializeComponent();
        }
    }
}
