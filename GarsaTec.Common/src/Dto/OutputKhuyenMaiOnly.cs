/*
 * Promotion lookup answer: CalcListKhuyenMai entries, each one promotion for one ticket, named by
 * TicketID.
 */
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    public class OutputKhuyenMaiOnly
    {
        public List<CalcListKhuyenMai> CalcListKhuyenMai { get; set; }
    }
}
