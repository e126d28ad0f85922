namespace GarsaTec.Common.Dto
{
    /// <summary>
    /// Confirms a return request with the code the user received.
    /// </summary>
    public class ConfirmRequestTraVeInput
    {
        public string BookingCode { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string RequestGuid { get; set; }
        public string VerifyCode { get; set; }
    }
}
