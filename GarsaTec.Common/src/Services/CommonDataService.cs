/*
 * Keeps reference lists, settings and flags in a MonkeyCache file store. Each list is loaded
 * lazily into an in-memory collection that is reused until ClearData. Reads and writes go through
 * two helpers that swallow failures, and a read that fails removes its entry. Most lists are
 * stored only when passed to a Save method. The route cache list is watched for changes instead,
 * and InitCacheData's repeating timer writes it in the background, one save at a time.
 */
using MonkeyCache.FileStore;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace GarsaTec.Common.Services
{
    public class CommonDataService : ICommonDataService
    {
        public CommonDataService()
        {
            // The store name is set per app before Barrel.Current is used, so entries land under
            // that app's cache location.
            Barrel.ApplicationId = Settings.Current.AppName + ".Common";
        }

        private T TryGetCache<T>(string name)
        {
            T data;
            try
            {
                // A missing entry comes back as default(T), for example null for a list or false
                // for a bool.
                data = Barrel.Current.Get<T>(name);
            }
            catch
            {
                data = default(T);
                try
                {
                    // A read that throws drops its entry, so the next read misses cleanly and the
                    // getter falls back to an empty value.
                    Barrel.Current.Empty(name);
                }
                catch
                {
                }
            }
            return data;
        }

        private void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                // Failures are swallowed, so a failed write simply leaves the old entry or none.
                Barrel.Current.Add(key, data, time);
            }
            catch (Exception)
            {
            }
        }

        public bool InitCacheData(bool ClearCacheData)
        {
            if (ClearCacheData)
            {
                ClearCache();
            }

            // Returning true keeps the timer firing every 3 seconds, and each call to
            // InitCacheData starts another timer.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                if (SaveCacheTask == null)
                {
                    SaveCacheTask = SaveCache();
                }
                else
                {
                    // A new save starts only when none is running, so two writes of the route list
                    // never overlap.
                    if (SaveCacheTask.IsCompleted)
                    {
                        SaveCacheTask = SaveCache();
                    }
                }
                return true;
            });

            return true;
        }

        public Task SaveCache()
        {
            return Task.Run(() =>
            {
                // Nothing is written unless the route list changed since the last save.
                if (CungChangUpdate)
                {
                    // The flag is cleared before the write, so a change made while the write runs
                    // (or one that makes it fail) sets it again and is saved on the next tick.
                    CungChangUpdate = false;
                    // The route list expires after 10 days, while the other entries are kept for
                    // 360.
                    TrySetCache(_keyCungChangCache, _listCungChangCache, new TimeSpan(10, 0, 0, 0));
                }
            });
        }

        public void ClearCache()
        {
            // This removes every stored entry but leaves the loaded in-memory lists in place.
            Barrel.Current.EmptyAll();
        }

        /// <summary>
        /// Clears the in-memory lists only. Nulling them makes the next getter reload from the
        /// cache, and the route list gets a fresh change handler. The change mark that clearing sets
        /// is dropped, so the timer does not write the emptied list over the stored routes.
        /// </summary>
        public void ClearData()
        {
            // Clear empties the shared instances, so callers still holding a returned list see it
            // empty as well.
            _listDoiTuongKH?.Clear();
            _listLoaiCho?.Clear();
            _listNhomCho?.Clear();
            _listPhuongThucTT?.Clear();
            _listGaBacNam?.Clear();
            _listCungChangCache?.Clear();

            _listDoiTuongKH = null;
            _listLoaiCho = null;
            _listNhomCho = null;
            _listPhuongThucTT = null;
            _listGaBacNam = null;
            _listCungChangCache = null;
            CungChangUpdate = false;
        }

        /// <summary>
        /// Cache keys; a Save method and its getter work together only when both use the same key.
        /// </summary>
        private const string _keyDSGa = "DsGaBacNam";
        private const string _keyLoaiCho = "DsLoaiCho";
        private const string _keyNhomCho = "DsNhomCho";
        private const string _keyDoiTuongKH = "DsDoiTuongKH";
        private const string _keyPhuongThucTT = "DsPhuongThucTT";

        private const string _keyDataSettings = "DataSettings";
        private const string _keyCungChangCache = "DsCungChangCache";
        private const string _keyIsProductionCache = "IsProduction";
        private const string _keyLanguageCache = "Language";

        /// <summary>
        /// A null field means not loaded yet, and the matching getter fills it on its first call.
        /// </summary>
        private ObservableCollection<DMGa> _listGaBacNam;
        private ObservableCollection<LoaiCho> _listLoaiCho;
        private ObservableCollection<NhomCho> _listNhomCho;
        private ObservableCollection<PThuc> _listDoiTuongKH;
        private ObservableCollection<PThucThanhToan> _listPhuongThucTT;

        private ObservableCollection<CungChangCache> _listCungChangCache;
        private string _language = null;

        /// <summary>
        /// Never returns null: a missing or unreadable entry yields a new SettingOutput.
        /// </summary>
        public SettingOutput GetSettings() => TryGetCache<SettingOutput>(_keyDataSettings) ?? new SettingOutput();

        /// <summary>
        /// A missing or unreadable entry reads as false.
        /// </summary>
        public bool GetFlagIsProduction() => TryGetCache<bool>(_keyIsProductionCache);
        public void SaveFlagIsProduction(bool isProduction) => TrySetCache(_keyIsProductionCache, isProduction, new TimeSpan(360, 0, 0, 0));

        public string GetKeyLanguage()
        {
            // Reads the store on every call, so the result can be null when no language was saved.
            _language = TryGetCache<string>(_keyLanguageCache);
            return _language;
        }

        public void SaveKeyLanguage(string keyLanguage) => TrySetCache(_keyLanguageCache, keyLanguage, new TimeSpan(360, 0, 0, 0));

        public void SaveSettings(SettingOutput settings) => TrySetCache(_keyDataSettings, settings, new TimeSpan(360, 0, 0, 0));
        /// <summary>
        /// Unlike the helpers, this call has no try, so a failure reaches the caller.
        /// </summary>
        public void CleanSettings() => Barrel.Current.Empty(_keyDataSettings);
        public ObservableCollection<DMGa> getListGaBacNam()
        {
            if (_listGaBacNam == null)
            {
                // Later calls return this same instance, so changes that callers make to it are
                // shared.
                _listGaBacNam = TryGetCache<ObservableCollection<DMGa>>(_keyDSGa) ?? new ObservableCollection<DMGa>();
            }
            return _listGaBacNam;
        }
        public ObservableCollection<LoaiCho> getListLoaiCho()
        {
            if (_listLoaiCho == null)
            {
                _listLoaiCho = TryGetCache<ObservableCollection<LoaiCho>>(_keyLoaiCho) ?? new ObservableCollection<LoaiCho>();
            }
            return _listLoaiCho;
        }
        public ObservableCollection<NhomCho> getListNhomCho()
        {
            if (_listNhomCho == null)
            {
                _listNhomCho = TryGetCache<ObservableCollection<NhomCho>>(_keyNhomCho) ?? new ObservableCollection<NhomCho>();
            }
            return _listNhomCho;
        }
        public ObservableCollection<PThuc> getListDoiTuongKH()
        {
            if (_listDoiTuongKH == null)
            {
                _listDoiTuongKH = TryGetCache<ObservableCollection<PThuc>>(_keyDoiTuongKH) ?? new ObservableCollection<PThuc>();
            }
            return _listDoiTuongKH;
        }
        public ObservableCollection<PThucThanhToan> getDSPhuongThucTT()
        {
            if (_listPhuongThucTT == null)
            {
                _listPhuongThucTT = TryGetCache<ObservableCollection<PThucThanhToan>>(_keyPhuongThucTT) ?? new ObservableCollection<PThucThanhToan>();
            }
            return _listPhuongThucTT;
        }
        /// <summary>
        /// The save methods only write the store and leave the loaded fields alone, so a getter
        /// keeps returning the earlier list until ClearData.
        /// </summary>
        public void SaveListGaBacNamCache(ObservableCollection<DMGa> listGaBacNam) => TrySetCache(_keyDSGa, listGaBacNam, new TimeSpan(360, 0, 0, 0));
        public void SaveListLoaiChoCache(ObservableCollection<LoaiCho> listLoaiCho) => TrySetCache(_keyLoaiCho, listLoaiCho, new TimeSpan(360, 0, 0, 0));
        public void SaveListNhomChoCache(ObservableCollection<NhomCho> listNhomCho) => TrySetCache(_keyNhomCho, listNhomCho, new TimeSpan(360, 0, 0, 0));
        /// <summary>
        /// This writes under the DoiTuongKH key, so getListDoiTuongKH reads the list back.
        /// </summary>
        public void SaveListPhuongThucCache(ObservableCollection<PThuc> listPT) => TrySetCache(_keyDoiTuongKH, listPT, new TimeSpan(360, 0, 0, 0));
        public void SaveListPTTTCache(ObservableCollection<PThucThanhToan> listPTTT) => TrySetCache(_keyPhuongThucTT, listPTTT, new TimeSpan(360, 0, 0, 0));

        /// <summary>
        /// Set by the route list handler and cleared by SaveCache and ClearData. The timer and the
        /// thread-pool save both touch it.
        /// </summary>
        private bool CungChangUpdate = false;
        private Task SaveCacheTask = null;

        public ObservableCollection<CungChangCache> getListCungChangCache()
        {
            if (_listCungChangCache == null)
            {
                _listCungChangCache = TryGetCache<ObservableCollection<CungChangCache>>(_keyCungChangCache) ?? new ObservableCollection<CungChangCache>();

                if (_listCungChangCache != null)
                {
                    // The handler is attached only to a freshly loaded instance. It sees items
                    // being added, removed, replaced or moved, but not edits inside an item.
                    _listCungChangCache.CollectionChanged += (s, e) =>
                    {
                        CungChangUpdate = true;
                    };
                }
            }
            return _listCungChangCache;
        }

        public void ChangeLanguageMessage(string keyLanguage)
        {
            SaveKeyLanguage(keyLanguage);
            // The message carries no payload, and it is sent after the save, so subscribers that
            // call GetKeyLanguage get the new key.
            MessagingCenter.Send<CommonDataService, string>(this, "language", null);
        }
    }
}
