namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// A payment gateway: "NL", "SML", "VNP", "PAYOO", "PayLater" or "Partner".
    /// </summary>
    public class CongThanhToan
    {
        public string MaCongTT { get; set; }
        /// <summary>
        /// The minimum hours bought ahead of departure for this gateway.
        /// </summary>
        public int MuaTruocToiThieu { get; set; }
    }
}
