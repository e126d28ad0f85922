/*
 * Declares authentication operations: password change, login, token retrieval, member
 * registration, and OTP-based password reset and email confirmation; all but doLogin return tasks.
 */
using GarsaTec.Authentication.Models;
using System.Threading.Tasks;

namespace GarsaTec.Authentication.Services
{
    public interface IAuthenticationService
    {
        Task ChangePassword(string matkhauCu, string matKhauMoi, string xacNhanMatKhauMoi);

        /// <summary>
        /// Reports the result only as a bool, whereas LoginAsync yields the TokenInfo itself.
        /// </summary>
        Task<bool> LoginKeyCloakAsync(string username, string password);

        Task<TokenInfo> GetAccessToken(GetTokenInfo input);
        Task<TokenInfo> RegisterExternalMember(RegisterExternalModel input);
        Task<TokenInfo> RegisterMember(RegisterModel input);

        bool doLogin();
        
        Task<TokenInfo> LoginAsync(string _username, string _password);
        Task ForgotPasswordWithOTPAsync(string email);
        Task RessetPasswordUseOTPAsync(string email, string code, string password);
        Task ConfirmEmailUseOTPAsync(string email, string otp, string password);
    }
}
