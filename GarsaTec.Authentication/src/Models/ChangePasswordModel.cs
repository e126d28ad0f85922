/*
 * Old, new and repeated new password that ChangePassword sends to the server.
 */
namespace GarsaTec.Authentication.Models
{
    public class ChangePasswordModel
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
