/*
 * Code-behind for a Xamarin.Forms page whose layout is XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            // Builds the XAML layout; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
