using GarsaTec.Common.Dto;
using System;
using System.Collections.Generic;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// One ticket of a passenger on one leg, with its fare, discounts and amount to pay. Money
    /// is in thousands of dong: TienThu = GiaVe - GiamGiaPT - GiamGiaTG + BaoHiem.
    /// </summary>
    public class HanhKhach : BaseModel
    {
        public long TicketId { get; set; }
        /// <summary>
        /// The ticket of the other leg paired with this one.
        /// </summary>
        public long RefTicketID { get; set; }
        public bool IsVeChieuVe { get; set; }

        public int DMTauId { get; set; }
        public int DMTauVLId { get; set; }
        public int DMToaVLId { get; set; }
        public int DMChoVLId { get; set; }
        public int DMLoaiChoId { get; set; }
        public string ToaSo { get; set; }
        public string ToaXe { get; set; }
        public short ChoSo { get; set; }
        public string ChoSoText { get; set; }
        public string LoaiCho { get; set; }
        public string TenLoaiCho { get; set; }

        public byte Ngay { get; set; }
        public DateTime NgayDi { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public string TenGaDi { get; set; }
        public string TenGaDen { get; set; }
        public int GaDiKM { get; set; }
        public int GaDenKM { get; set; }
        public string ThogTinChuyenDi { get; set; }

        public string HoTen { get; set; }
        public string SoGiayTo { get; set; }
        public int MaPT { get; set; }
        public PThuc LoaiKhach { get; set; }

        public int GiaVe { get; set; }
        public int BaoHiem { get; set; }
        public int GiamGiaPT { get; set; }
        public int GiamGiaTG { get; set; }
        public int TienThu { get; set; }

        public string Signature { get; set; }
        public CalcListKhuyenMai KhuyenMaiApDung { get; set; }
        public List<CalcListKhuyenMai> ListKhuyenMaiApDung { get; set; }
        public List<HanhKhachKhuyenMai> ListKhuyenMai { get; set; }
    }
}
