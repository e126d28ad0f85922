using Newtonsoft.Json;
using System;
using System.Linq;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A booking in My tickets: the buyer and the outbound and return legs.
    /// </summary>
    public class BookingInfo : BaseModel
    {
        public BookingPerson BookingPerson { get; set; }
        public BookingInfoDetail VeChieuDi { get; set; }
        public BookingInfoDetail VeChieuVe { get; set; }
        public DateTime NgayBan { get; set; }
        /// <summary>
        /// 0 unpaid, 1 paid (BookingStatus).
        /// </summary>
        public short Status { get; set; }
        public string MaPTTT { get; set; }
        public string UserName { get; set; }
        public bool IsDownLoadedAll { get; set; }
        public long PaymentId { get; set; }
        /// <summary>
        /// Until when the unpaid booking may be paid.
        /// </summary>
        public DateTime? ThoiHanGiuVe { get; set; }

        [JsonIgnore]
        public bool IsShowTaiVe => Status == (short)BookingStatus.Paid && !IsDownLoadedAll;
        [JsonIgnore]
        public bool IsShowHetHanThanhToan => Status == (short)BookingStatus.Unpaid && ThoiHanGiuVe.HasValue && DateTime.Now > ThoiHanGiuVe.Value;
        [JsonIgnore]
        public bool IsShowThanhToan => Status == (short)BookingStatus.Unpaid && !IsShowHetHanThanhToan;
        /// <summary>
        /// The sum of the amounts paid for the tickets of both legs.
        /// </summary>
        [JsonIgnore]
        public string TongTienText
        {
            get
            {
                decimal tong = 0;
                if (VeChieuDi?.DanhSachVe != null)
                {
                    tong += VeChieuDi.DanhSachVe.Sum(x => x.TienThu);
                }
                if (VeChieuVe?.DanhSachVe != null)
                {
                    tong += VeChieuVe.DanhSachVe.Sum(x => x.TienThu);
                }
                return (tong * 1000).ToString("#,##0") + " đ";
            }
        }

        /// <summary>
        /// Copies a freshly loaded booking into this one, so pages that hold this object show the
        /// new data.
        /// </summary>
        public void ReloadData(BookingInfo booking)
        {
            BookingPerson = booking.BookingPerson;
            VeChieuDi = booking.VeChieuDi;
            VeChieuVe = booking.VeChieuVe;
            NgayBan = booking.NgayBan;
            Status = booking.Status;
            MaPTTT = booking.MaPTTT;
            UserName = booking.UserName;
            IsDownLoadedAll = booking.IsDownLoadedAll;
            PaymentId = booking.PaymentId;
            ThoiHanGiuVe = booking.ThoiHanGiuVe;
            RaiseObjChange();
        }
    }
}
