namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Change of the payment gateway of a saved booking.
    /// </summary>
    public class UpdateBookingInput
    {
        public string BookingCode { get; set; }
        public string CongTT { get; set; }
        public string Locale { get; set; }
        public string CardScheme { get; set; }
    }
}
