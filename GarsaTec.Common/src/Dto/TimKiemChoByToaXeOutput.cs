using GarsaTec.Common.Models;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// The seats of a coach: main seats, extra seats (numbered 1 to 20) and the coach's status
    /// (1 when it still has seats to book). Neither list may be null.
    /// </summary>
    public class TimKiemChoByToaXeOutput
    {
        public List<DMLoaiChoVatLy> ChoChinhs { get; set; }
        public List<DMLoaiChoVatLy> ChoPhus { get; set; }
        public int ChoChinhStatus { get; set; }
    }
}
