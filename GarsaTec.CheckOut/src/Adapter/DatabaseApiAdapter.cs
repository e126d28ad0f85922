/*
 * Each method sends one backend operation as a POST through DBApiAdapterBase.MakeRequest1, typed
 * by the expected output DTO and returning a ResponseDetail of it. A call combines a base address
 * from Configuration, a fixed relative path, the input object, an optional user name and access
 * token, and a freshly generated identifier. Booking calls target GarsaTec_api, and the
 * account-data calls use a different base. No state is shared between calls, and this code imposes
 * no order on them.
 */
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.DTO;
using GarsaTec.Common.Dto;
using System;
using System.Threading.Tasks;

namespace GarsaTec.CheckOut.Adapter
{
    /// <summary>
    /// The class has no fields, so its methods share no state and each call builds all of its own
    /// arguments.
    /// </summary>
    public static class DatabaseApiAdapter
    {
        /// <summary>
        /// The method is not async and returns MakeRequest1's task directly, so anything
        /// MakeRequest1 throws before it produces a task comes straight out of this call rather
        /// than out of the await.
        /// </summary>
        public static Task<ResponseDetail<SaveBookingOutput>> SaveBookingsAsync(SaveBookingInput input, string access_token = "")
        {
            // Guid.NewGuid().ToString("N") gives 32 hex digits with no hyphens, generated afresh
            // on every call, so two calls, even retries of the same input, never pass the same
            // value.
            return DBApiAdapterBase.MakeRequest1<SaveBookingOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/SaveBookings", input, null, access_token, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Uses Configuration.KhuyenMai_api, not GarsaTec_api, and a "giave/" path rather than "api/";
        /// moving it to another base address changes which service answers.
        /// </summary>
        public static Task<ResponseDetail<OutputKhuyenMaiOnly>> GetKhuyenMaiOnlyAsync(InputKhuyenMaiOnly input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<OutputKhuyenMaiOnly>(ResfulApiMethod.POST, Configuration.KhuyenMai_api, "giave/KhuyenMai/GetKhuyenMaiOnly", input, null, access_token, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// The input object is passed through unchanged; this adapter does no validation or mapping
        /// of BookingInfoInput.
        /// </summary>
        public static Task<ResponseDetail<BookingInfoOutput>> GetBookingInfosAsync(BookingInfoInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<BookingInfoOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/GetBookingInfos", input, null, access_token, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// The relative path decides the endpoint, not the method name. Here an UpdateBookingInput
        /// is posted to api/GarsaTec/UpdatePaymentMethod, and renaming the method would leave that
        /// path as it is.
        /// </summary>
        public static Task<ResponseDetail<UpdateBookingOutput>> UpdatePaymentMethodAsync(UpdateBookingInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateBookingOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/UpdatePaymentMethod", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Status lookups are also sent with POST, so the input travels in the request rather than
        /// in a query string built here.
        /// </summary>
        public static Task<ResponseDetail<BookingStatusOutput>> GetBookingStatusAsync(BookingStatusInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<BookingStatusOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/GetBookingStatus", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The result arrives typed as CheckAdultTicketOutput inside ResponseDetail, and any
        /// interpretation of it is left to the caller.
        /// </summary>
        public static Task<ResponseDetail<CheckAdultTicketOutput>> CheckAdultTicketAsync(CheckAdultTicketInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<CheckAdultTicketOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/CheckAdultTicket", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The account calls below go to Configuration.Dev_MGarsaTec_api under "api/TaiKhoan/" and,
        /// unlike the booking calls, pass userName where the others pass null.
        /// </summary>
        public static Task<ResponseDetail< UpdateDataByUserOutput>> AddCungChangByUserAsync(CungChangItem input, string userName, string access_token = "")
        {
            // The path ends in ByTaiKhoanID while the method name says ByUser; the value that goes
            // out in that slot is whatever the caller passes as userName.
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/AddCungChangByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// This call and the next two differ only in input type and path suffix, and all three
        /// return UpdateDataByUserOutput.
        /// </summary>
        public static Task<ResponseDetail<UpdateDataByUserOutput>> UpdateThongTinNguoiDiTauByUserAsync(ThongTinNguoiDiTauItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/UpdateThongTinNguoiDiTauByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<UpdateDataByUserOutput>> UpdateThongTinNguoiDatVeByUserAsync(ThongTinNguoiDatVeItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/UpdateThongTinNguoiDatVeByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// This method posts the same ThongTinHoaDonItem type as the delete and add calls below, so
        /// only the path string tells the three operations apart.
        /// </summary>
        public static Task<ResponseDetail<UpdateDataByUserOutput>> UpdateThongTinHoaDonByUserAsync(ThongTinHoaDonItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/UpdateThongTinHoaDonByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Despite the missing Async suffix, it returns a Task that must be awaited, and it uses
        /// POST rather than an HTTP DELETE.
        /// </summary>
        public static Task<ResponseDetail<UpdateDataByUserOutput>> DeleteThongTinNguoiDiTauByTaiKhoanID(ThongTinNguoiDiTauItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/DeleteThongTinNguoiDiTauByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Like the other delete calls, it reuses the full item type as input rather than a bare
        /// identifier.
        /// </summary>
        public static Task<ResponseDetail<UpdateDataByUserOutput>> DeleteThongTinNguoiDatVeByTaiKhoanID(ThongTinNguoiDatVeItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/DeleteThongTinNguoiDatVeByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<UpdateDataByUserOutput>> DeleteThongTinHoaDonByTaiKhoanID(ThongTinHoaDonItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/DeleteThongTinHoaDonByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// This add call sits after the deletes but follows the same argument pattern as
        /// AddCungChangByUserAsync.
        /// </summary>
        public static Task<ResponseDetail<UpdateDataByUserOutput>> AddThongTinHoaDonByUserAsync(ThongTinHoaDonItem input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(ResfulApiMethod.POST, Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/AddThongTinHoaDonByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }
    }
}
