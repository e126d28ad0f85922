namespace GarsaTec.Authentication.Models
{
    /// <summary>
    /// Password grant: grant_type is "password".
    /// </summary>
    public class LoginInput
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
}
