namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Status 1 when the change was accepted, 0 when it was refused.
    /// </summary>
    public class UpdateBookingOutput
    {
        public int Status { get; set; }
        public string ErrorMsg { get; set; }
        public long PaymentId { get; set; }
        public string RedirectUrl { get; set; }
    }
}
