/*
 * Contract for ticket operations used by the ticket screens: booking lookup, status and payment
 * updates, PDF download and opening, and the refund-request and booking-deletion calls.
 */
using GarsaTec.Common.Dto;
using GarsaTec.Common.Models;
using System.Threading.Tasks;
namespace GarsaTec.MyTicket.Services
{
    public interface IMyTicketService
    {
        /// <summary>
        /// Most of these methods return a bare Task or void, so their results reach callers through
        /// the implementation's state; only GetBookingStatusAsync and
        /// DeleteBookingByTaiKhoanIDAsync return values.
        /// </summary>
        Task GetBookingInfosAsync(BookingInfoInput input);
        Task<BookingStatusOutput> GetBookingStatusAsync(BookingStatusInput input);
        Task UpdatePaymentMethodAsync(UpdateBookingInput input);
        Task DownloadPDFFile(BookingInfoItem ve, bool isDownLoadAll, BookingInfo booking);
        void DownloadPDFFileAll(BookingInfo booking);
        void OpenPDFFile(BookingInfoItem ve);
        bool CheckExistsPdfFile(BookingInfoItem ve);
        Task GetBookingInfoTraVeAsync(BookingInfoInput input);
        Task TaoYeuCauTraVeAsync(YeuCauTraVeInput input);
        Task ConfirmRequestTraVeAsync(ConfirmRequestTraVeInput input);
        Task<bool> DeleteBookingByTaiKhoanIDAsync(GarsaTec.Common.Dto.BookingCodeItem input);
    }
}
