namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Ends the session the refresh token belongs to.
    /// </summary>
    public class LogoutInfo
    {
        public string client_id { get; set; }
        public string refresh_token { get; set; }
    }
}
