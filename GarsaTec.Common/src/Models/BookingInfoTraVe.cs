using System;
using System.Collections.Generic;
using System.Linq;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// The booking shown on the ticket-return screens. The totals count only the ticked tickets
    /// of both legs; money is in thousands of dong.
    /// </summary>
    public class BookingInfoTraVe : BaseModel
    {
        public BookingPerson BookingPerson { get; set; }
        public BookingInfoDetailTraVe VeChieuDi { get; set; }
        public BookingInfoDetailTraVe VeChieuVe { get; set; }
        public long PaymentId { get; set; }
        public short Status { get; set; }
        /// <summary>
        /// When the booking was sold.
        /// </summary>
        public DateTime LockBD { get; set; }

        private IEnumerable<VeBan> VeChon()
        {
            var ds = Enumerable.Empty<VeBan>();
            if (VeChieuDi?.DanhSachVe != null)
            {
                ds = ds.Concat(VeChieuDi.DanhSachVe);
            }
            if (VeChieuVe?.DanhSachVe != null)
            {
                ds = ds.Concat(VeChieuVe.DanhSachVe);
            }
            return ds.Where(x => x.IsCheckedTraVe);
        }

        public string TongTienVeText => (VeChon().Sum(x => x.TienThu) * 1000).ToString("#,##0") + " đ";
        public string TongLePhiText => (VeChon().Sum(x => x.LePhi) * 1000).ToString("#,##0") + " đ";
        public string TongTienTraText => (VeChon().Sum(x => x.TienTra) * 1000).ToString("#,##0") + " đ";
    }
}
