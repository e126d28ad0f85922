/*
 * Contract for a local store of ticket data: a loading timestamp, a cache that can be initialised,
 * saved or cleared, saved search suggestions and an observable booking list.
 */
using Infra.Common.Form.Models;
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
namespace GarsaTec.MyTicket.Services
{
    public interface IMyTicketDataService
    {
        DateTime GetLoadingTime();
        void SetLoadingTime(DateTime _time);
        void InitCacheData(bool ClearCacheData);
        Task SaveCache();
        void ClearCache();
        void ClearData();
        void SaveSearchRecomment(SearchRecomment data);
        ObservableCollection<SearchRecomment> GetSearchRecomment();
        ObservableCollection<BookingInfo> getDSBookingInfo();
        /// <summary>
        /// This takes no argument, so whatever it saves comes from the implementation's own state.
        /// </summary>
        void SaveListBookings();
    }
}
