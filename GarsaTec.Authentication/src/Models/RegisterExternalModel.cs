namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Creates a local account bound to an external sign-in.
    /// </summary>
    public class RegisterExternalModel
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Provider { get; set; }
        public string ExternalAccessToken { get; set; }
    }
}
