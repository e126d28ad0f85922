using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    /// <summary>
    /// The invoice web site, opened from a booking's menu; WebViewHoaDonViewModel gives the
    /// address and the title.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewHoaDon : ContentPage
    {
        public WebViewHoaDon()
        {
            InitializeComponent();
        }
    }
}
