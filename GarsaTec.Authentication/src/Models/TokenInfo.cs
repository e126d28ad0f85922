namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Token answer of the sign-in servers. The names are the JSON keys as sent: the OpenID token
    /// fields (access_token, refresh_token, ...) and the account fields of the account server
    /// (userName, userId, displayName, ...). A failed call fills error and error_description.
    /// </summary>
    public class TokenInfo
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }
        public string userClientId { get; set; }
        public string userName { get; set; }
        public int userId { get; set; }
        public string displayName { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        /// <summary>
        /// Minutes the one-time code sent after a registration stays valid.
        /// </summary>
        public int OTP_Time { get; set; }
    }
}
