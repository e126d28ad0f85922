using Prism.Ioc;
using Prism.Modularity;
using Xamarin.Forms;

using GarsaTec.CheckOut.Services;
using GarsaTec.CheckOut.ViewModels;
using GarsaTec.CheckOut.Views;

namespace GarsaTec.CheckOut
{
    /// <summary>
    /// Prism module for checkout; Prism calls OnInitialized after container registration.
    /// </summary>
    public class CheckOutModule : IModule
    {
        /// <summary>
        /// Intentionally empty: the module needs no start-up work.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singletons: one shared in-memory cache (filled at start-up), and one service, whose
            // constructor starts the cache's save timer.
            containerRegistry.RegisterSingleton<ICheckOutDataService, CheckOutDataService>();
            containerRegistry.RegisterSingleton<ICheckOutService, CheckOutService>();

            containerRegistry.RegisterForNavigation<ThongTinHanhKhach, ThongTinHanhKhachViewModel>("ThongTinHanhKhach");
            containerRegistry.RegisterForNavigation<ThongTinHanhKhachChiTiet, ThongTinHanhKhachChiTietViewModel>("ThongTinHanhKhachChiTiet");
            containerRegistry.RegisterForNavigation<DanhSachThongTinNguoiMua, DanhSachThongTinNguoiMuaViewModel>("DanhSachThongTinNguoiMua");
            containerRegistry.RegisterForNavigation<ThongTinNguoiMuaChiTiet, ThongTinNguoiMuaChiTietViewModel>("ThongTinNguoiMuaChiTiet");
            containerRegistry.RegisterForNavigation<ThongTinHoaDonChiTiet, ThongTinHoaDonChiTietViewModel>("ThongTinHoaDonChiTiet");
            // The view model is named with a "PageViewModel" suffix, which the naming convention
            // would not find.
            containerRegistry.RegisterForNavigation<PhuongThucThanhToan, PhuongThucThanhToanPageViewModel>("PhuongThucThanhToan");
        }
    }
}
