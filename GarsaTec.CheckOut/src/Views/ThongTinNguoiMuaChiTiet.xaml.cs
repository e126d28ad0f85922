/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinNguoiMuaChiTiet : ContentPage
    {
        public ThongTinNguoiMuaChiTiet()
        {
            // Loads the XAML-declared controls; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
