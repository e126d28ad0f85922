using System;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status 1 when the code was sent: it is valid until TimeOut, RequestGuid names the request
    /// and CountDownResend is the seconds before a new code may be asked for.
    /// </summary>
    public class YeuCauTraVeOutput
    {
        public int Status { get; set; }
        public string Message { get; set; }
        public DateTime TimeOut { get; set; }
        public string RequestGuid { get; set; }
        public int CountDownResend { get; set; }
    }
}
