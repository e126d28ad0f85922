namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Trades the token of an external provider (Google, Facebook) for a local one.
    /// </summary>
    public class GetTokenInfo
    {
        public string provider { get; set; }
        public string externalAccessToken { get; set; }
    }
}
