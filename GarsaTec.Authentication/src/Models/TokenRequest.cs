namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Refresh grant: grant_type is "refresh_token".
    /// </summary>
    public class TokenRequest
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string refresh_token { get; set; }
    }
}
