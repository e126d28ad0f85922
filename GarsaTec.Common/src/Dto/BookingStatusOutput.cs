namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// PaymentStatus 1 when the booking is paid; CongTT is the gateway it was paid through.
    /// </summary>
    public class BookingStatusOutput
    {
        public string BookingCode { get; set; }
        public int PaymentStatus { get; set; }
        public string CongTT { get; set; }
    }
}
