using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.DTO;
using GarsaTec.Common.Dto;
using System;
using System.Threading.Tasks;

namespace GarsaTec.TimVe.Adapter
{
    /// <summary>
    /// Static wrappers over DBApiAdapterBase.MakeRequest1 for the train search and seat hold calls;
    /// every call is a POST of the input as JSON to the booking API, with no user name and a fresh
    /// request id.
    /// </summary>
    public static class DatabaseApiAdapter
    {
        /// <summary>
        /// Trains between two stations on one day, each with its coach list; the answer also carries
        /// the booking code that every later call of the session sends.
        /// </summary>
        public static Task<ResponseDetail<TimKiemTauOutput>> GetDSTauAsync(TimKiemTauInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<TimKiemTauOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/GetDSTau", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<GetBangGiaVeByTauOutput>> GetBangGiaVeByTauIdAsync(GetBangGiaVeByTauInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<GetBangGiaVeByTauOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/GetBangGiaVeByTauId", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<TimKiemChoByToaXeOutput>> TimKiemChoByToaXeAsync(TimKiemChoByToaXeInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<TimKiemChoByToaXeOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/TimKiemChoByToaXe", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Releases one held seat.
        /// </summary>
        public static Task<ResponseDetail<NhaVeOutput>> NhaVeAsync(NhaVeInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<NhaVeOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/NhaVe", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Asks to hold one seat; the answer's Status says whether it was granted and Duration for
        /// how many seconds.
        /// </summary>
        public static Task<ResponseDetail<XinVeOutput>> XinVeAsync(XinVeInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<XinVeOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/XinVe", input, null, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Releases several held seats at once, answering one status per ticket.
        /// </summary>
        public static Task<ResponseDetail<NhaVeListOutput>> NhaVeListAsync(NhaVeListInput input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<NhaVeListOutput>(ResfulApiMethod.POST, Configuration.GarsaTec_api, "api/GarsaTec/NhaVeList", input, null, access_token, Guid.NewGuid().ToString("N"));
        }
    }
}
