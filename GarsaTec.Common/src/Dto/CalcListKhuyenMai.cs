using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// One promotion that applies to a ticket, with the price it gives. An entry with no Id is
    /// the "no promotion" choice.
    /// </summary>
    public class CalcListKhuyenMai
    {
        public string Id { get; set; }
        public long TicketID { get; set; }
        public string TenKhuyenMai { get; set; }
        public bool IsSelected { get; set; }
        public CalcKhuyenMai CalcKhuyenMai { get; set; }
        public IEnumerable<ListKhuyenMaiIDApDung> ListKhuyenMaiIDApDung { get; set; }
    }
}
