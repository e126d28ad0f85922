using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.CheckOut.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinHanhKhachChiTiet : ContentPage
    {
        /// <summary>
        /// Code-behind for the passenger detail checkout page, laid out in XAML.
        /// </summary>
        public ThongTinHanhKhachChiTiet()
        {
            // Must run first; builds the XAML-defined controls before anything touches them.
            InitializeComponent();
        }
    }
}
