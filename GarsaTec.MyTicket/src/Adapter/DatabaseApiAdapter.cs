/*
 * Seven static wrappers, one per remote booking or ticket-refund operation, each forwarding to
 * DBApiAdapterBase.MakeRequest1 with a typed output, a route and a new Guid. The class holds no
 * state, so the calls need no set-up and can be made in any order. Each returns MakeRequest1's
 * Task directly, without awaiting it, so callers receive the ResponseDetail wrapper and handle its
 * outcome themselves. The access token defaults to an empty string when the caller omits it.
 */
using System;
using System.Threading.Tasks;
using Infra.Common.Config;
using Infra.Common.DTO;
using GarsaTec.Common.Dto;

namespace GarsaTec.MyTicket.Adapter
{
    public static class DatabaseApiAdapter
    {
        /// <summary>
        /// The fifth argument is null here and in every other wrapper except
        /// DeleteBookingByTaiKhoanID, which passes userName in that slot.
        /// </summary>
        public static Task<ResponseDetail<BookingInfoOutput>> GetBookingInfosAsync(BookingInfoInput input, string access_token = "")
        {
            // Each call creates a new Guid and formats it with "N": 32 hex digits with no hyphens
            // or braces.
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<BookingInfoOutput>(Infra.Common.Adapter.ResfulApiMethod.Post,
                Configuration.GarsaTec_api, "api/GarsaTec/GetBookingInfos", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Sends UpdateBookingInput by POST to the GarsaTec UpdatePaymentMethod route and returns
        /// an UpdateBookingOutput wrapper.
        /// </summary>
        public static Task<ResponseDetail<UpdateBookingOutput>> UpdatePaymentMethodAsync(UpdateBookingInput input, string access_token = "")
        {
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<UpdateBookingOutput>(Infra.Common.Adapter.ResfulApiMethod.Post,
                Configuration.GarsaTec_api, "api/GarsaTec/UpdatePaymentMethod", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Same base address and verb as the other GarsaTec calls; only the route and the
        /// BookingStatusOutput type differ.
        /// </summary>
        public static Task<ResponseDetail<BookingStatusOutput>> GetBookingStatusAsync(BookingStatusInput input, string access_token = "")
        {
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<BookingStatusOutput>(Infra.Common.Adapter.ResfulApiMethod.Post,
                Configuration.GarsaTec_api, "api/GarsaTec/GetBookingStatus", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Unlike the other calls, this one uses GET while still passing an input object, and
        /// targets the TraVeOnline route rather than GarsaTec.
        /// </summary>
        public static Task<ResponseDetail<BookingInfoTraVeOutput>> GetBookingInfoTraVeAsync(BookingInfoInput input, string access_token = "")
        {
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<BookingInfoTraVeOutput>(Infra.Common.Adapter.ResfulApiMethod.Get,
                Configuration.GarsaTec_api, "api/TraVeOnline/GetVeTraOnline", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Creates a new refund request through the TraVeOnline NewRequestTraVe route.
        /// </summary>
        public static Task<ResponseDetail<YeuCauTraVeOutput>> TaoYeuCauTraVeAsync(YeuCauTraVeInput input, string access_token = "")
        {
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<YeuCauTraVeOutput>(Infra.Common.Adapter.ResfulApiMethod.Post,
                Configuration.GarsaTec_api, "api/TraVeOnline/NewRequestTraVe", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Sends the confirmation for a refund request to the same TraVeOnline controller that
        /// NewRequestTraVe uses.
        /// </summary>
        public static Task<ResponseDetail<ConfirmRequestTraVeOutput>> ConfirmRequestTraVeAsync(ConfirmRequestTraVeInput input, string access_token = "")
        {
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<ConfirmRequestTraVeOutput>(Infra.Common.Adapter.ResfulApiMethod.Post,
                Configuration.GarsaTec_api, "api/TraVeOnline/ConfirmRequestTraVe", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Only call that targets Configuration.Dev_MGarsaTec_api instead of Configuration.GarsaTec_api,
        /// and only one passing a non-null userName argument.
        /// </summary>
        public static Task<ResponseDetail<UpdateDataByUserOutput>> DeleteBookingByTaiKhoanID(GarsaTec.Common.Dto.BookingCodeItem input, string userName, string access_token = "")
        {
            // The base address and userName both differ from the other wrappers, so moving this
            // call to GarsaTec_api means changing both arguments.
            return Infra.Common.Adapter.DBApiAdapterBase.MakeRequest1<UpdateDataByUserOutput>(Infra.Common.Adapter.ResfulApiMethod.Post,
              Configuration.Dev_MGarsaTec_api, "api/TaiKhoan/DeleteBookingCodeByTaiKhoanID", input, userName, access_token, Guid.NewGuid().ToString("N"));
        }
    }
}
