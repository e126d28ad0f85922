using GarsaTec.MyTicket.ViewModels;
using GarsaTec.MyTicket.Views;
using GarsaTec.TimVe.Services;
using GarsaTec.TimVe.ViewModels;
using GarsaTec.TimVe.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace GarsaTec.TimVe
{
    public class TimVeModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons, so the start-up service and the pages share one data service and one
            // search service.
            containerRegistry.RegisterSingleton<ITimVeDataService, TimVeDataService>();
            containerRegistry.RegisterSingleton<ITimVeService, TimVeService>();

            // The view models are named after the pages with a "PageViewModel" suffix, which the
            // naming convention would not find, so each page is mapped to its view model here.
            containerRegistry.RegisterForNavigation<DanhSachGa, DanhSachGaPageViewModel>("DanhSachGa");
            containerRegistry.RegisterForNavigation<ThongTinNgay, ThongTinNgayPageViewModel>("ThongTinNgay");
            containerRegistry.RegisterForNavigation<DanhSachTau, DanhSachTauPageViewModel>("DanhSachTau");
            containerRegistry.RegisterForNavigation<ChiTietTau, ChiTietTauPageViewModel>("ChiTietTau");
            // The help page is the same web-view page that shows an invoice.
            containerRegistry.RegisterForNavigation<WebViewHoaDon, WebViewHoaDonViewModel>("WebViewDanhMuc");
        }
    }
}
