namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// What an external provider hands back after its sign-in: the provider name, its access
    /// token and the account's e-mail and name.
    /// </summary>
    public class ExternalAccount
    {
        public string Provider { get; set; }
        public string ExternalAccessToken { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
