/*
 * Code-behind for the update page, whose layout is compiled from XAML at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infra.Common.Form.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateVersion : ContentPage
    {
        public UpdateVersion()
        {
            InitializeComponent();
        }
    }
}
