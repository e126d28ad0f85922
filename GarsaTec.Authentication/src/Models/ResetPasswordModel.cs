namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Code is the one-time code sent to Email.
    /// </summary>
    public class ResetPasswordModel
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
