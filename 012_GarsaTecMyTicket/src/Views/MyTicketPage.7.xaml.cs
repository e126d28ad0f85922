using Infra.Common.Views;
using GarsaTec.Common.Models;
using GarsaTec.MyTicket.Models;
using GarsaTec.MyTicket.Presenters;
using GarsaTec.MyTicket.Views.Component;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {
    }
}
