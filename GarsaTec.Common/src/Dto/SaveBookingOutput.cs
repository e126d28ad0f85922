namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status 1 when the booking was saved; RedirectUrl is the payment page to open.
    /// </summary>
    public class SaveBookingOutput
    {
        public int Status { get; set; }
        public string ErrorMsg { get; set; }
        public string RedirectUrl { get; set; }
        public long PaymentId { get; set; }
    }
}
