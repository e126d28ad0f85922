namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Invoice details saved to the user's account.
    /// </summary>
    public class ThongTinHoaDonItem
    {
        public long Id { get; set; }
        public string CongTy { get; set; }
        public string MST { get; set; }
        public string DiaChi { get; set; }
    }
}
