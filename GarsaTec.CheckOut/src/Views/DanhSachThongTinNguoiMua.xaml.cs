/*
 * Code-behind for a Xamarin.Forms page with compiled XAML; it adds no logic beyond loading its
 * markup.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachThongTinNguoiMua : ContentPage
    {
        public DanhSachThongTinNguoiMua()
        {
            // Builds the elements declared in XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
