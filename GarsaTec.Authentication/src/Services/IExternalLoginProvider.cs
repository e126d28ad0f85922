using GarsaTec.Authentication.Models;
using System.Threading.Tasks;

namespace GarsaTec.Authentication.Services
{
    /// <summary>
    /// Sign-in with an external provider ("Google", "Facebook").
    /// </summary>
    public interface IExternalLoginProvider
    {
        /// <summary>
        /// The account signed in with the provider, or null when the sign-in was given up.
        /// </summary>
        Task<ExternalAccount> LoginAsync(string provider, string account);
    }
}
