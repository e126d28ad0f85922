namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// One ticket of a promotion lookup. Dates are "yyyy-MM-dd" and GioDi "hh:mm:ss"; GiaVe is
    /// in thousands of dong.
    /// </summary>
    public class ListInputKhuyenMaiVeDetail
    {
        public int TicketID { get; set; }
        public int RefTicketID { get; set; }
        public bool IsVeChieuVe { get; set; }
        public int MaPT { get; set; }
        public int GiaVe { get; set; }
        public short ChoSo { get; set; }
        public string ToaSo { get; set; }
        public string ToaXe { get; set; }
        public string LoaiCho { get; set; }
        public string MacTau { get; set; }
        public string MaGaDi { get; set; }
        public string MaGaDen { get; set; }
        public int GaDiKM { get; set; }
        public int GaDenKM { get; set; }
        public string GioDi { get; set; }
        public string NgayDi { get; set; }
        public string NgayXP { get; set; }
    }
}
