namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Booking lookup by code, with the buyer's mobile and e-mail as proof.
    /// </summary>
    public class BookingInfoInput
    {
        public string bookingCode { get; set; }
        public string mobile { get; set; }
        public string email { get; set; }
    }
}
