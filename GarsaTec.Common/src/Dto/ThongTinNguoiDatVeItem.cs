namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A buyer saved to the user's account.
    /// </summary>
    public class ThongTinNguoiDatVeItem
    {
        public long Id { get; set; }
        public string HoTen { get; set; }
        public string SoGiayTo { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
    }
}
