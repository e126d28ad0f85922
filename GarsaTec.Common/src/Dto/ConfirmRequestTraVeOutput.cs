using System;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status 1 when the tickets were returned: MaBBTraVe is the return receipt's number.
    /// </summary>
    public class ConfirmRequestTraVeOutput
    {
        public int Status { get; set; }
        public string Message { get; set; }
        public int MaBBTraVe { get; set; }
        public string NguoiTra { get; set; }
        public DateTime NgayTra { get; set; }
    }
}
