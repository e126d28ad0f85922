using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachVeChonTraPage : ChildContentPage
    {
        public DanhSachVeChonTraPage ()
        {
            // Builds the XAML list, where rows whose IsCheckedTraVe is false stay hidden.
            InitializeComponent ();
        }
    }
}
