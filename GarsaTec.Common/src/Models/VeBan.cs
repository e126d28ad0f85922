using Newtonsoft.Json;
using System;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// A sold ticket on the ticket-return screens. IsShowCheckTraVe is the server's word that the
    /// ticket may be returned, Message its note on the ticket. Money is in thousands of dong:
    /// LePhi is the return fee and TienTra what is paid back.
    /// </summary>
    public class VeBan : BaseModel
    {
        public long TicketID { get; set; }
        public string BookingCode { get; set; }
        public string MaCV { get; set; }
        public string MacTau { get; set; }
        public string TenGaDi { get; set; }
        public string TenGaDen { get; set; }
        public string GioDi { get; set; }
        public DateTime NgayDi { get; set; }
        public DateTime NgayXP { get; set; }
        public DateTime NgayBan { get; set; }

        public string TenKH { get; set; }
        public int MaPT { get; set; }
        public string DoiTuongText { get; set; }
        public string CMND { get; set; }
        public string ToaSo { get; set; }
        public short ChoSo { get; set; }
        public string TenLoaiChoText { get; set; }

        public decimal TienThu { get; set; }
        public decimal LePhi { get; set; }
        public string MaLP { get; set; }
        public decimal TienTra { get; set; }
        public string Message { get; set; }

        public bool IsShowCheckTraVe { get; set; }
        public bool IsCheckedTraVe { get; set; }

        [JsonIgnore]
        public string Icon => "ic_doituong_" + MaPT + ".png";
        [JsonIgnore]
        public string TienThuText => (TienThu * 1000).ToString("#,##0") + " đ";
        [JsonIgnore]
        public string LePhiText => (LePhi * 1000).ToString("#,##0") + " đ";
        [JsonIgnore]
        public string TienTraText => (TienTra * 1000).ToString("#,##0") + " đ";
    }
}
