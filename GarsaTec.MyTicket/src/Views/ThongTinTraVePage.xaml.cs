using GarsaTec.MyTicket.Views;
using Infra.Common.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinTraVePage : ChildContentPage
    {
        /// <summary>
        /// InitializeComponent must run first; it builds the page from its compiled XAML.
        /// </summary>
        public ThongTinTraVePage()
        {
            InitializeComponent();
            // The ticket rows are built in code, one template per leg's list.
            BindableLayout.SetItemTemplate(lstVeChieuDi, LoadDataTemplate());
            BindableLayout.SetItemTemplate(lstVeChieuVe, LoadDataTemplate());
        }
    }
}
