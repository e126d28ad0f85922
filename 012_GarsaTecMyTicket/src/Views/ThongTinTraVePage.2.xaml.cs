using Xamarin.Forms;
using Infra.Common.Interfaces;
using Xamarin.Forms.Xaml;
using GarsaTec.Common.Services;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThongTinTraVePage : Infra.Common.Views.ChildContentPage
    {
        
    }
}
