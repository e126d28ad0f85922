/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infra.PhotoCamera.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectMediaFile : ContentPage
    {
        public SelectMediaFile()
        {
            // Builds the XAML-declared controls, which must exist before any code uses them.
            InitializeComponent();
        }
    }
}
