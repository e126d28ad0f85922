using System.Runtime.CompilerServices;
using Infra.Common.ViewModels;
using Infra.Common.Views;
using MonkeyCache.FileStore;
using GarsaTec.Common;
using GarsaTec.Common.Infos;
using GarsaTec.Common.ViewModels;
using GarsaTec.Common.ViewModels.EventDetail;
using GarsaTec.MyTicket.ViewModels;
using GarsaTec.MyTicket.ViewModels.Popups;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarsaTec.MyTicket.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketPage : ChildContentPage
    {

    }
}
