using System;
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// One ticket of a booking as sent to the server; it carries the data properties of
    /// Models.HanhKhach under the same names. Money is in thousands of dong.
    /// </summary>
    public class HanhKhachDto
    {
        public long TicketId { get; set; }
        public long RefTicketID { get; set; }
        public bool IsVeChieuVe { get; set; }
        public string HoTen { get; set; }
        public string SoGiayTo { get; set; }
        public int MaPT { get; set; }
        public int DMTauId { get; set; }
        public int DMTauVLId { get; set; }
        public int DMToaVLId { get; set; }
        public int DMChoVLId { get; set; }
        public int DMLoaiChoId { get; set; }
        public string ToaSo { get; set; }
        public string ToaXe { get; set; }
        public short ChoSo { get; set; }
        public string LoaiCho { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public int GaDiKM { get; set; }
        public int GaDenKM { get; set; }
        public DateTime NgayDi { get; set; }
        public byte Ngay { get; set; }
        public int GiaVe { get; set; }
        public int GiamGiaPT { get; set; }
        public int GiamGiaTG { get; set; }
        public int BaoHiem { get; set; }
        public int TienThu { get; set; }
        public string Signature { get; set; }
        public List<HanhKhachKhuyenMai> ListKhuyenMai { get; set; }
    }
}
