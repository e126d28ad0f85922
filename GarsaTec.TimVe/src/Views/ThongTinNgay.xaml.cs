/*
 * Page whose behaviour comes from its compiled XAML and ThongTinNgayPageViewModel; the constructor
 * only loads the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.TimVe.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinNgay : ContentPage
    {
        public ThongTinNgay()
        {
            InitializeComponent();
        }
    }
}
