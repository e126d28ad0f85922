/*
 * A Xamarin.Forms page whose layout comes entirely from its build-compiled XAML.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.Initialization.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetail : ContentPage
    {
        public AccountDetail()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
