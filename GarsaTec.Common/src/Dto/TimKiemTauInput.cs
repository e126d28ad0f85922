using System;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Train search between two stations on one day. BookingCode is empty on the first search and
    /// then the session's code, so the server keeps the same session.
    /// </summary>
    public class TimKiemTauInput
    {
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public DateTime NgayDi { get; set; }
        public string[] LoaiCho { get; set; }
        public string BookingCode { get; set; }
    }
}
