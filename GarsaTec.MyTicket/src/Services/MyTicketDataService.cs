/*
 * Keeps the booking list and search suggestions in memory and persists them in a MonkeyCache
 * Barrel file store. The booking list is loaded from the cache on the first getDSBookingInfo call,
 * and from then on every change to it sets BookingInforUpdate. InitCacheData starts a repeating
 * 3-second timer that calls SaveCache, and SaveCache writes the list only when that flag is set.
 * Search suggestions are read by GetSearchRecomment, and that call must come before
 * SaveSearchRecomment, which does nothing while no list is held.
 */
using MonkeyCache.FileStore;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Infra.Common.Form.Models;

namespace GarsaTec.MyTicket.Services
{
	public class MyTicketDataService : IMyTicketDataService
	{
		const string _keyBookingInfo = "DsBookingInfo";
		const string _keyDataSettings = "DataSettings";
		const string _keyDateTime = "DateTime";

        DateTime _loadingTime;
        Task SaveCacheTask;
        bool BookingInforUpdate;

        public MyTicketDataService()
        {
            // MonkeyCache uses ApplicationId to place its storage, so it is set here, before any
            // Barrel.Current call in this class.
            Barrel.ApplicationId = Settings.Current.AppName + ".VeCuaToi";
        }

        /// <summary>
        /// On any read error, such as stored data that no longer deserializes to T, the entry is
        /// removed and default is returned. For the collections used here that is null, so callers
        /// then create an empty collection.
        /// </summary>
        T TryGetCache<T>(string name)
        {
            try
            {
                return Barrel.Current.Get<T>(name);
            }
            catch (Exception)
            {
                try
                {
                    Barrel.Current.Empty(name);
                }
                catch (Exception) { }

                return default(T);
            }
        }

        /// <summary>
        /// All write errors are ignored, so callers get no signal that a save failed and the data
        /// then lives only in memory.
        /// </summary>
        void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                Barrel.Current.Add(key, data, time);
            }
            catch (Exception)
            {
            }
        }        

        public void InitCacheData(bool ClearCacheData)
        {
            if (ClearCacheData)
            {
                ClearData();
                ClearCache();
            }
            // The callback returns true, so the timer repeats every 3 seconds. A new save starts
            // only when none exists or the last one has completed, so writes never overlap. Each
            // call to InitCacheData starts another timer.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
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

        public Task SaveCache()
        {
            return Task.Run(() =>
            {
                if (BookingInforUpdate)
                {
                    // The flag is cleared before the write, so a change made during the write sets
                    // it again and is saved next time.
                    BookingInforUpdate = false;
                    // Cached booking lists expire after 5 days. SaveListBookings uses 10 days for
                    // the same key.
                    TrySetCache(_keyBookingInfo, _listBookingInfo, new TimeSpan(5, 0, 0, 0));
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

        public void ClearCache()
        {
            Barrel.Current.EmptyAll();
        }

        public void ClearData()
        {
            // Setting the field to null makes the next getDSBookingInfo call load the list again
            // from the cache, or create an empty one.
            _listBookingInfo?.Clear();
            _listBookingInfo = null;
        }

        ObservableCollection<SearchRecomment> _RecommentList;
        public ObservableCollection<SearchRecomment> GetSearchRecomment()
        {
            // The cache is read on every call and replaces the held list. A collection returned by
            // an earlier call is therefore no longer the one that SaveSearchRecomment edits.
            _RecommentList = TryGetCache<ObservableCollection<SearchRecomment>>("search_recomment");
            if (_RecommentList == null)
            {
                _RecommentList = new ObservableCollection<SearchRecomment>();
            }
            return _RecommentList;
        }

        /// <summary>
        /// An entry with the same SearchText is moved to the front, and a new one is inserted at
        /// the front. The list has no size limit. It is stored for 360 hours, which is 15 days.
        /// </summary>
        public void SaveSearchRecomment(SearchRecomment data)
        {
            if (_RecommentList != null)
            {
                foreach (var datacheck in _RecommentList)
                {
                    if (datacheck.SearchText == data.SearchText)
                    {
                        _RecommentList.Remove(datacheck);
                        break;
                    }
                }
                _RecommentList.Insert(0, data);
                TrySetCache("search_recomment", _RecommentList, TimeSpan.FromHours(360));
            }
        }
        ObservableCollection<BookingInfo> _listBookingInfo;
        public ObservableCollection<BookingInfo> getDSBookingInfo()
        {
            if (_listBookingInfo == null)
            {
                _listBookingInfo = TryGetCache<ObservableCollection<BookingInfo>>(_keyBookingInfo);
                if (_listBookingInfo == null)
                {
                    _listBookingInfo = new ObservableCollection<BookingInfo>();
                }

                if (_listBookingInfo != null)
                {
                    // The handler is attached only when the list is loaded or created here, so it
                    // is attached once per load.
                    _listBookingInfo.CollectionChanged += (s, e) =>
                    {
                        BookingInforUpdate = true;
                    };
                }
            }
            return _listBookingInfo;
        }

        public void SaveListBookings()
        {
            // This writes immediately whatever the flag says. The flag stays set, so the next
            // timer save also writes the list, with the 5-day expiry.
            TrySetCache(_keyBookingInfo, _listBookingInfo, new TimeSpan(10, 0, 0, 0));
        }
    }
}
