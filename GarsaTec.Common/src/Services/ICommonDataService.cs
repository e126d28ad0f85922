using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using System.Collections.ObjectModel;

namespace GarsaTec.Common.Services
{
    /// <summary>
    /// Local cache of the catalogues (stations, seat types, passenger types, payment methods),
    /// the server settings, the language key and the user's recent routes.
    /// </summary>
    public interface ICommonDataService
    {
        bool InitCacheData(bool ClearCacheData);

        SettingOutput GetSettings();
        void SaveSettings(SettingOutput settings);

        string GetKeyLanguage();
        void ChangeLanguageMessage(string keyLanguage);

        ObservableCollection<DMGa> getListGaBacNam();
        ObservableCollection<LoaiCho> getListLoaiCho();
        ObservableCollection<PThuc> getListDoiTuongKH();
        ObservableCollection<PThucThanhToan> getDSPhuongThucTT();

        void SaveListGaBacNamCache(ObservableCollection<DMGa> listGaBacNam);
        void SaveListLoaiChoCache(ObservableCollection<LoaiCho> listLoaiCho);
        void SaveListNhomChoCache(ObservableCollection<NhomCho> listNhomCho);
        void SaveListPhuongThucCache(ObservableCollection<PThuc> listPT);
        void SaveListPTTTCache(ObservableCollection<PThucThanhToan> listPTTT);

        ObservableCollection<CungChangCache> getListCungChangCache();
    }
}
