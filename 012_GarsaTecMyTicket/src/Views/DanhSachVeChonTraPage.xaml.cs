using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DanhSachVeChonTraPage : Infra.Common.Views.ChildContentPage
    {
        /// <summary>
        /// Code-behind only; layout comes from the compiled XAML, frame from ChildContentPage.
        /// </summary>
        public DanhSachVeChonTraPage()
        {
            // Must run first so XAML-defined elements exist before use.
            InitializeComponent();
        }
    }
}
