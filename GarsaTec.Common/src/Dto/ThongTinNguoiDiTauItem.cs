namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A passenger saved to the user's account; PThuc is the passenger type (PThuc.MaPT).
    /// </summary>
    public class ThongTinNguoiDiTauItem
    {
        public long Id { get; set; }
        public string HoTen { get; set; }
        public string SoGiayTo { get; set; }
        public int PThuc { get; set; }
    }
}
