/*
 * Wraps the e-mail that ForgotPasswordWithOTPAsync sends when asking for a one-time code.
 */
namespace GarsaTec.Authentication.Models
{
    public class ConfirmEmailIInfor
    {
        public string Email { get; set; }
    }
}
