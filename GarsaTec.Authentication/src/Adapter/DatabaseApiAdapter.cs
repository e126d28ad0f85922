/*
 * Wraps remote authentication endpoints as one-line static methods. Each forwards to
 * DBApiAdapterBase.MakeRequest or MakeRequest1, passing an encoding, a configured root, a relative
 * path, the caller's input and token, and a new GUID string. The first three target
 * Configuration.KeyCloak_Root and return ResponseDetail<TokenInfo>. The rest go through
 * MakeRequest1 to Configuration.Auth_Url, and their result also carries a typed error. No state is
 * kept, so calls may come in any order.
 */
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.DTO;
using Infra.Common.Form.Models;
using GarsaTec.Authentication.ViewModels;
using System.Threading.Tasks;
using GarsaTec.Authentication.Models;
using System;

namespace GarsaTec.Authentication.Adapter
{
   /// <summary>
   /// Every call builds its GUID with ToString("N"), which gives 32 hex digits without hyphens, and
   /// makes a new one each time, so no two requests share a value.
   /// </summary>
   public static class DatabaseApiAdapter
    {
        #region Auth       

        /// <summary>
        /// Login and RequestToken post form-urlencoded bodies to the same token path and differ
        /// only in input type; access_token defaults to an empty string and is passed on unchanged.
        /// </summary>
        public static Task<ResponseDetail<TokenInfo>> Login(LoginInput input, string access_token = "")
        => DBApiAdapterBase.MakeRequest<TokenInfo>(ResfulApiMethod.FORM_URLENCODED, Configuration.KeyCloak_Root, "protocol/openid-connect/token", input, access_token, Guid.NewGuid().ToString("N"));
        public static Task<ResponseDetail<TokenInfo>> RequestToken(TokenRequest input, string access_token = "")
       => DBApiAdapterBase.MakeRequest<TokenInfo>(ResfulApiMethod.FORM_URLENCODED, Configuration.KeyCloak_Root, "protocol/openid-connect/token", input, access_token, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Logout uses the logout path but still expects TokenInfo as the payload type.
        /// </summary>
        public static Task<ResponseDetail<TokenInfo>> Logout(LogoutInfo input, string access_token = "")
       => DBApiAdapterBase.MakeRequest<TokenInfo>(ResfulApiMethod.FORM_URLENCODED, Configuration.KeyCloak_Root, "protocol/openid-connect/logout", input, access_token, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Unlike the other Auth_Url calls, this one sends ResfulApiMethod.FORM rather than POST
        /// and forwards userName; its errors are read as ResponeError.
        /// </summary>
        public static Task<ResponseDetail<TokenInfo, ResponeError>> GetAccessToken(GetTokenInfo input, string userName = "", string access_token = "")
         => DBApiAdapterBase.MakeRequest1<TokenInfo, ResponeError>(ResfulApiMethod.FORM, Configuration.Auth_Url, "api/Account/ObtainLocalAccessToken", input, userName, access_token, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both registration calls read failures as ModelStateError rather than ResponeError, so
        /// callers must handle a different error shape here.
        /// </summary>
        public static Task<ResponseDetail<TokenInfo, ModelStateError>> RegisterExternalMember(RegisterExternalModel input, string userName = "", string access_token = "")
        => DBApiAdapterBase.MakeRequest1<TokenInfo, ModelStateError>(ResfulApiMethod.POST, Configuration.Auth_Url, "api/Account/RegisterExternal", input, userName, access_token, Guid.NewGuid().ToString("N"));
        public static Task<ResponseDetail<TokenInfo, ModelStateError>> RegisterMember(RegisterModel input, string userName = "", string access_token = "")
        => DBApiAdapterBase.MakeRequest1<TokenInfo, ModelStateError>(ResfulApiMethod.POST, Configuration.Auth_Url, "api/Account/Register", input, userName, access_token, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// LoginMember posts to the bare path token under Auth_Url and passes null for userName, as
        /// do the three OTP calls below.
        /// </summary>
        public static Task<ResponseDetail<TokenInfo, ResponeError>> LoginMember(LoginInput input, string access_token = "")
     => DBApiAdapterBase.MakeRequest1<TokenInfo, ResponeError>(ResfulApiMethod.POST, Configuration.Auth_Url, "token", input, null, access_token, Guid.NewGuid().ToString("N"));
        public static Task<ResponseDetail<ForgotPasswordResult, ResponeError>> ForgotPasswordWithOTP(ConfirmEmailIInfor input, string access_token = "")
           => DBApiAdapterBase.MakeRequest1<ForgotPasswordResult, ResponeError>(ResfulApiMethod.POST, Configuration.Auth_Url, "api/Account/ForgotPasswordUseOTP", input, null, access_token, Guid.NewGuid().ToString("N"));
        public static Task<ResponseDetail<ResetPasswordResult, ResponeError>> ResetPasswordUseOTP(ResetPasswordModel input, string access_token = "")
          => DBApiAdapterBase.MakeRequest1<ResetPasswordResult, ResponeError>(ResfulApiMethod.POST, Configuration.Auth_Url, "api/Account/ResetPasswordUseOTP", input, null, access_token, Guid.NewGuid().ToString("N"));
        public static Task<ResponseDetail<ResetPasswordResult, ResponeError>> ConfirmEmailUseOTP(ConfirmEmailUseOTPModel input, string access_token = "")
         => DBApiAdapterBase.MakeRequest1<ResetPasswordResult, ResponeError>(ResfulApiMethod.POST, Configuration.Auth_Url, "api/Account/ConfirmEmailUseOTP", input, null, access_token, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// userName has no default here, so every caller must supply it; it is forwarded along with
        /// the token.
        /// </summary>
        public static Task<ResponseDetail<ChangePasswordOutput, ResponeError>> ChangePasswordAsync(ChangePasswordModel input, string userName, string access_token = "")
             => DBApiAdapterBase.MakeRequest1<ChangePasswordOutput, ResponeError>(ResfulApiMethod.POST, Configuration.Auth_Url, "api/Account/ChangePassword4Mobile", input, userName, access_token, Guid.NewGuid().ToString("N"));


        #endregion 
    }
}
