// Stand-in for the Google and Facebook sign-in screens (they need the phone's browser or the Facebook app):
// the account the user names is handed back as signed in with that provider.
using GarsaTec.Authentication.Models;
using System.Threading.Tasks;

namespace GarsaTec.Authentication.Services
{
    /// <summary>
    /// The provider's access token is "provider:id:email", the id being the account in lower
    /// case: the same for every sign-in of one account, so the account server can tie it to the
    /// local account registered with it.
    /// </summary>
    public class ExternalLoginProvider : IExternalLoginProvider
    {
        public Task<ExternalAccount> LoginAsync(string provider, string account)
        {
            if (string.IsNullOrWhiteSpace(provider) || string.IsNullOrWhiteSpace(account))
            {
                return Task.FromResult<ExternalAccount>(null);
            }
            var email = account.Trim();
            var at = email.IndexOf('@');
            return Task.FromResult(new ExternalAccount
            {
                Provider = provider,
                Email = email,
                Name = at > 0 ? email.Substring(0, at) : email,
                ExternalAccessToken = (provider + ":" + email).ToLowerInvariant() + ":" + email
            });
        }
    }
}
