/*
 * Xamarin.Forms page code-behind whose constructor only loads its build-time-compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Authentication.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
        public ChangePassword()
        {
            // Without this call, the controls declared in XAML are never created.
            InitializeComponent();
        }
    }
}
