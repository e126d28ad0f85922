using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OAuthLoginPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the markup layout; named elements stay null until then.
        /// </summary>
        public OAuthLoginPage() => InitializeComponent();
    }
}
