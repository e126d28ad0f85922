using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A booking's tickets for the return screens, with whether online return is allowed and
    /// how the one-time code is sent (OTPType).
    /// </summary>
    public class BookingInfoTraVeOutput
    {
        public BookingPerson BookingPerson { get; set; }
        public VeTraOnline VeTraOnline { get; set; }
        public int OTPType { get; set; }
        public List<VeBan> VeBan { get; set; }
    }
}
