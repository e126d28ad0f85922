namespace GarsaTec.Common.Dto
{
    public class InputKhuyenMaiInfo
    {
        /// <summary>
        /// The sales channel, "PARTNER" for this app.
        /// </summary>
        public string KenhBanVe { get; set; }
        public string MaCV { get; set; }
        public string BookingCode { get; set; }
    }
}
