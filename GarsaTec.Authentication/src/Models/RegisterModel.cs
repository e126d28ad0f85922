namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// New account; the server sends a one-time code to Email to confirm it.
    /// </summary>
    public class RegisterModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string DisplayName { get; set; }
        public string Phone { get; set; }
    }
}
