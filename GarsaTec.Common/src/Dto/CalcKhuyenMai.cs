namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A ticket's price under one promotion, in thousands of dong; Signature vouches for it
    /// when the booking is saved.
    /// </summary>
    public class CalcKhuyenMai
    {
        public int GiamGiaTG { get; set; }
        public int GiamGiaPT { get; set; }
        public int BaoHiem { get; set; }
        public int TienThu { get; set; }
        public string Signature { get; set; }
    }
}
