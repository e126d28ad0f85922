using GarsaTec.MyTicket.Services;
using GarsaTec.MyTicket.ViewModels;
using GarsaTec.MyTicket.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace GarsaTec.MyTicket
{
    public partial class MyTicketModule : IModule
    {
        /// <summary>
        /// Empty because this module needs no setup after the container is built.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons: the in-memory booking list is shared by the My tickets page, the
            // service and the start-up service, and the service's constructor starts the cache's
            // save timer.
            containerRegistry.RegisterSingleton<IMyTicketDataService, MyTicketDataService>();
            containerRegistry.RegisterSingleton<IMyTicketService, MyTicketService>();

            // The pages are reached by names that differ from their class names. MyTicketPage is
            // not registered: it is a tab of the main page and wires its view model by name.
            containerRegistry.RegisterForNavigation<ThongTinTraVePage, ThongTinTraVePageViewModel>("ThongTinTraVe");
            containerRegistry.RegisterForNavigation<DanhSachVeChonTraPage, DanhSachVeChonTraPageViewModel>("DanhSachVeChonTra");
            containerRegistry.RegisterForNavigation<WebViewHoaDon, WebViewHoaDonViewModel>("ThongTinHoaDon");
        }
    }
}
