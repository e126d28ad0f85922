/*
 * Code-behind for a Xamarin.Forms page with compiled XAML and no logic beyond loading it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmRegisterMember : ContentPage
    {
        public ConfirmRegisterMember()
        {
            // Builds the controls declared in this page's XAML, so named elements exist only
            // afterwards.
            InitializeComponent();
        }
    }
}
