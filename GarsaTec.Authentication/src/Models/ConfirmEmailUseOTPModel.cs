/*
 * E-mail, one-time code and password that ConfirmEmailUseOTPAsync sends to confirm an account.
 */
namespace GarsaTec.Authentication.Models
{
    public class ConfirmEmailUseOTPModel
    {
        public string Email { get; set; }
        public string OTP { get; set; }
        public string Password { get; set; }
    }
}
