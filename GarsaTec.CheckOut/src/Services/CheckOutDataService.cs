/*
 * Keeps three lists of checkout data in memory and stores them in a MonkeyCache file barrel. Each
 * getter loads its list from the barrel on first use, or starts an empty one, and hooks
 * CollectionChanged to set that list's flag. InitCacheData starts a five-second timer that runs
 * SaveCache on a background task, and SaveCache writes only the flagged lists with a ten-day
 * expiry. A boolean value is written straight to the barrel, while the loading time lives only in
 * memory.
 */
using MonkeyCache.FileStore;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GarsaTec.CheckOut.Services
{
    public class CheckOutDataService : ICheckOutDataService
    {
        #region Var

        private const string _keyHanhKhachCache = "DsHanhKhachCache";
        private const string _keyHoaDonCache = "DsHoaDonCache";
        private const string _keyNguoiDatVeCache = "DsNguoiDatVeCache";
        private const string _keyIsCheckXacThuc = "IsCheckXacThuc";

        /// <summary>
        /// Null until the matching getter first runs, and set back to null by ClearData.
        /// </summary>
        private ObservableCollection<ThongTinHanhKhach> _listHanhKhachCache;
        private ObservableCollection<BookingPerson> _listNguoiDatVeCache;
        private ObservableCollection<ThongTinHoaDon> _listHoaDonCache;
        /// <summary>
        /// Kept only in memory, so it starts at DateTime.MinValue and is not restored from the
        /// barrel.
        /// </summary>
        private DateTime _loadingTime;

        #region Save Cache

        /// <summary>
        /// The timer's latest save, checked so that a tick never starts a save while the timer's
        /// last one is still running.
        /// </summary>
        private Task SaveCacheTask;

        /// <summary>
        /// Set by each list's CollectionChanged handler and cleared just before the list is
        /// written; an edit made inside an item does not raise it.
        /// </summary>
        private bool HanhKhachUpdate;
        private bool NguoiDatVeUpdate;
        private bool HoaDonUpdate;

        #endregion

        #endregion

        #region Contructor

        public CheckOutDataService()
        {
            // Sets the application id to the app name plus ".CheckOut". MonkeyCache needs this
            // before Barrel.Current is used.
            Barrel.ApplicationId = Settings.Current.AppName + ".CheckOut";
        }

        #endregion      

        #region Cache Utilities

        /// <summary>
        /// On any read exception, such as stored data that no longer deserializes as T, the key is
        /// emptied and default is returned. That is null for the lists and false for the bool.
        /// </summary>
        private T TryGetCache<T>(string name)
        {
            try
            {
                return Barrel.Current.Get<T>(key: name);
            }
            catch (Exception)
            {
                try
                {
                    Barrel.Current.Empty(key: name);
                }
                catch (Exception) { }

            }

            return default(T);
        }

        /// <summary>
        /// Any exception from the write is ignored, so callers get no sign that the data was not
        /// stored.
        /// </summary>
        private void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                Barrel.Current.Add(key: key, data: data, expireIn: time, uniqueId: null);
            }
            catch (Exception) { }
        }

        public void InitCacheData(bool ClearCacheData)
        {
            if (ClearCacheData)
            {
                ClearCache();
            }
            // The callback repeats every five seconds while it returns true, which it always does;
            // each call to this method starts one more such timer.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                // A new save starts only when there has been none or the last one has completed. A
                // tick that finds a save still running does nothing, and the flags wait for a
                // later tick.
                if (SaveCacheTask == null)
                {
                    SaveCacheTask = SaveCache();
                }
                else if (SaveCacheTask.IsCompleted)
                {
                    SaveCacheTask = SaveCache();
                }

                return true;
            });
        }

        /// <summary>
        /// Each flag is cleared before its list is written, so a change made while the write runs
        /// (or one that makes it fail) sets it again and is saved on the next tick.
        /// </summary>
        public Task SaveCache()
        {
            return Task.Run(() =>
            {
                try
                {
                    if (HanhKhachUpdate)
                    {
                        HanhKhachUpdate = false;
                        // TimeSpan(10, 0, 0, 0) is ten days and zero hours, minutes and seconds.
                        TrySetCache(_keyHanhKhachCache, _listHanhKhachCache, new TimeSpan(10, 0, 0, 0));
                    }

                    if (NguoiDatVeUpdate)
                    {
                        NguoiDatVeUpdate = false;
                        TrySetCache(_keyNguoiDatVeCache, _listNguoiDatVeCache, new TimeSpan(10, 0, 0, 0));
                    }

                    if (HoaDonUpdate)
                    {
                        HoaDonUpdate = false;
                        TrySetCache(_keyHoaDonCache, _listHoaDonCache, new TimeSpan(10, 0, 0, 0));
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        public void SetLoadingTime(DateTime _time)
        {
            _loadingTime = _time;
        }

        public DateTime GetLoadingTime()
        {
            return _loadingTime;
        }

        /// <summary>
        /// Empties every key of this barrel, including the stored bool. Lists already loaded stay
        /// in memory, and any of them with its flag set is written back on the next tick.
        /// </summary>
        public void ClearCache()
        {
            Barrel.Current.EmptyAll();
        }
        /// <summary>
        /// Throws if any list has not been loaded yet; the getters reload the lists from the barrel
        /// after this. The change marks that clearing sets are dropped, so the timer does not write the
        /// emptied lists over the stored ones.
        /// </summary>
        public void ClearData()
        {
            _listHanhKhachCache.Clear();
            _listNguoiDatVeCache.Clear();
            _listHoaDonCache.Clear();

            _listHanhKhachCache = null;
            _listNguoiDatVeCache = null;
            _listHoaDonCache = null;
            HanhKhachUpdate = NguoiDatVeUpdate = HoaDonUpdate = false;
        }

        public ObservableCollection<ThongTinHoaDon> getListHoaDonCache()
        {

            if (_listHoaDonCache == null)
            {
                // A missing or unreadable entry gives a new empty list, so callers always get a
                // list to add to.
                _listHoaDonCache = TryGetCache<ObservableCollection<ThongTinHoaDon>>(_keyHoaDonCache) ?? new ObservableCollection<ThongTinHoaDon>();

                if (_listHoaDonCache != null)
                {
                    // Hooked once per loaded instance; a list reloaded after ClearData gets its
                    // own handler.
                    _listHoaDonCache.CollectionChanged += (s, e) =>
                    {
                        HoaDonUpdate = true;
                    };
                }
            }

            return _listHoaDonCache;
        }

        public ObservableCollection<ThongTinHanhKhach> getListHanhKhachCache()
        {

            if (_listHanhKhachCache == null)
            {
                _listHanhKhachCache = TryGetCache<ObservableCollection<ThongTinHanhKhach>>(_keyHanhKhachCache) ?? new ObservableCollection<ThongTinHanhKhach>();

                if (_listHanhKhachCache != null)
                {
                    _listHanhKhachCache.CollectionChanged += (s, e) =>
                    {
                        HanhKhachUpdate = true;
                    };
                }
            }

            return _listHanhKhachCache;
        }

        public ObservableCollection<BookingPerson> getListNguoiDatVeCache()
        {
            if (_listNguoiDatVeCache == null)
            {
                _listNguoiDatVeCache = TryGetCache<ObservableCollection<BookingPerson>>(_keyNguoiDatVeCache) ?? new ObservableCollection<BookingPerson>();

                if (_listNguoiDatVeCache != null)
                {
                    _listNguoiDatVeCache.CollectionChanged += (s, e) =>
                    {
                        NguoiDatVeUpdate = true;
                    };
                }
            }

            return _listNguoiDatVeCache;
        }

        /// <summary>
        /// Removes the entry from the list in memory (loading it first if needed), so the list
        /// keeps its change handler, and writes the list at once.
        /// </summary>
        public void DeleteNguoiDatVeCacheByKey(string key)
        {
            getListNguoiDatVeCache();
            if (_listNguoiDatVeCache != null)
            {
                // Only the first entry whose Key matches is removed; any further duplicates stay.
                var item = _listNguoiDatVeCache.Where(x => x.Key == key)?.FirstOrDefault();
                if (item != null)
                {
                    _listNguoiDatVeCache.Remove(item);
                    // The Remove above also set NguoiDatVeUpdate, so the timer writes this list
                    // once more on its next tick.
                    TrySetCache(_keyNguoiDatVeCache, _listNguoiDatVeCache, new TimeSpan(10, 0, 0, 0));
                }
            }
        }

        public bool getIsCheckXacThucCache()
        {
            try
            {
                // TryGetCache already handles read errors, so a missing or unreadable value gives
                // false.
                return TryGetCache<bool>(_keyIsCheckXacThuc);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SaveIsCheckXacThuc(bool isCheckXacThuc)
        {
            // Written at once rather than by the timer, with the same ten-day expiry.
            TrySetCache(_keyIsCheckXacThuc, isCheckXacThuc, new TimeSpan(10, 0, 0, 0));
        }

        #endregion
    }
}
