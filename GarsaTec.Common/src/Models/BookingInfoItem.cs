using Infra.Common.Form.Helpers;
using Newtonsoft.Json;
using System;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// One ticket of a booking as the booking lookup returns it. Money is in thousands of dong.
    /// </summary>
    public class BookingInfoItem : BaseModel
    {
        public long TicketId { get; set; }
        public string BookingCode { get; set; }
        public long PaymentId { get; set; }
        /// <summary>
        /// 14 for a returned ticket (BookingInfoStatusEnum.Cancel).
        /// </summary>
        public int Status { get; set; }
        public string PDFUrl { get; set; }
        /// <summary>
        /// The company that sold the ticket; "KHN" is Hanoi.
        /// </summary>
        public string MaCT { get; set; }
        public string MacTau { get; set; }
        public DateTime NgayDi { get; set; }
        public DateTime NgayDen { get; set; }
        public DateTime NgayXP { get; set; }
        public DateTime NgayBan { get; set; }
        /// <summary>
        /// Until when an unpaid booking may be paid.
        /// </summary>
        public DateTime? NgayThanhToan { get; set; }
        public string GioDi { get; set; }
        public string GioDen { get; set; }
        public string TenGaDi { get; set; }
        public string TenGaDen { get; set; }

        public string HoTen { get; set; }
        public int MaPT { get; set; }
        public string DoiTuongText { get; set; }
        public string GiayTo { get; set; }
        public string ToaSo { get; set; }
        public short ChoSo { get; set; }
        public string TenLoaiChoText { get; set; }
        public decimal GiaVe { get; set; }
        public decimal TienThu { get; set; }
        public decimal GiaBaoHiem { get; set; }

        public bool IsDownloadedPDF { get; set; }
        [JsonIgnore]
        public bool IsShowProgressBar { get; set; }

        [JsonIgnore]
        public bool IsNotDownloadedPDF => !IsDownloadedPDF;
        [JsonIgnore]
        public string TaiVeText => IsDownloadedPDF ? TranslateExtension.GetStringTransplated("Downloaded_ticket") : TranslateExtension.GetStringTransplated("Download_ticket");
        /// <summary>
        /// The download area shows for a ticket that is not returned and has its PDF address.
        /// </summary>
        [JsonIgnore]
        public bool IsShowIconTicket => Status != (int)BookingInfoStatusEnum.Cancel && !string.IsNullOrEmpty(PDFUrl);
        [JsonIgnore]
        public bool IsShowMesageTraVe => Status == (int)BookingInfoStatusEnum.Cancel;
        [JsonIgnore]
        public string Icon => "ic_doituong_" + MaPT + ".png";
        [JsonIgnore]
        public string GiaVeText => (GiaVe * 1000).ToString("#,##0") + " đ";
        [JsonIgnore]
        public string TienThuText => (TienThu * 1000).ToString("#,##0") + " đ";
    }
}
