/*
 * Holds a success flag and a message text for a password change.
 */
namespace GarsaTec.Authentication.Models
{
    public class ChangePasswordOutput
    {
        public bool Success { get; set; }
        public string Msg { get; set; }
    }
}
