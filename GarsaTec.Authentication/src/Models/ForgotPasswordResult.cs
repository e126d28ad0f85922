namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// OTP_Time is in minutes.
    /// </summary>
    public class ForgotPasswordResult
    {
        public bool Success { get; set; }
        public string Msg { get; set; }
        public int OTP_Time { get; set; }
    }
}
