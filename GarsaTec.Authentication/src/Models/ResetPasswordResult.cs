namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Answer of the password reset and of the e-mail confirmation.
    /// </summary>
    public class ResetPasswordResult
    {
        public bool Success { get; set; }
        public string Msg { get; set; }
    }
}
