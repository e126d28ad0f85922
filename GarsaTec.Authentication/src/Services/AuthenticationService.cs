using System;
using System.Linq;
using System.Threading.Tasks;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Form.Models;
using GarsaTec.Authentication.Adapter;
using GarsaTec.Authentication.Events;
using GarsaTec.Authentication.Models;
using GarsaTec.Common.Helpers;
using Prism.Events;
using Xamarin.Forms;

namespace GarsaTec.Authentication.Services
{
    /// <summary>
    /// Sign-in, session and account calls. A sign-in asks the token server (KeyCloak_Root) for the
    /// session tokens and the account server (Auth_Url) for the account token and details, and
    /// keeps both in Settings.Current. The account calls report on the events their pages
    /// subscribe to.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private IEventAggregator _eventAggregator;
        private IDataService _dataService;

        /// <summary>
        /// Account details of the last sign-in, kept to rebuild the profile that the login page
        /// clears before a new session starts.
        /// </summary>
        private TokenInfo _memberInfo;

        public AuthenticationService(IEventAggregator eventAggregator, IDataService dataService)
        {
            _eventAggregator = eventAggregator;
            _dataService = dataService;

            // Both run on the publisher's thread, so the session is already cleared (or the new
            // user's data asked for) when Publish returns.
            _eventAggregator.GetEvent<Start_InitApp>().Subscribe(OnStartInitApp);
            _eventAggregator.GetEvent<DoLogout>().Subscribe(OnDoLogout);
        }

        /// <summary>
        /// Restores the saved session and the developer switches at start. A user who ticked
        /// "save password" is signed in again with the saved password so the session starts with
        /// fresh tokens; if that fails the saved session stays. Returns whether a user is signed
        /// in.
        /// </summary>
        public bool doLogin()
        {
            try
            {
                _dataService.GetDevConfig();

                var setting = _dataService.GetSettings();
                if (setting != null)
                {
                    if (string.IsNullOrEmpty(setting.AppName))
                    {
                        setting.AppName = Settings.Current.AppName;
                    }
                    Settings.Current = setting;
                }

                if (string.IsNullOrEmpty(Settings.Current.UserName))
                {
                    return false;
                }

                if (Settings.Current.LuuTK && !string.IsNullOrEmpty(Settings.Current.MatKhau))
                {
                    // Runs off the UI thread and waits a bounded time, so the first page does not
                    // open with tokens that are about to be replaced.
                    var task = Task.Run(() => LoginKeyCloakAsync(Settings.Current.UserName, Settings.Current.MatKhau));
                    if (task.Wait(TimeSpan.FromSeconds(30)))
                    {
                        return task.Result || !string.IsNullOrEmpty(Settings.Current.AccessToken);
                    }
                }
                return !string.IsNullOrEmpty(Settings.Current.AccessToken);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Password sign-in. On success the user name, both tokens and the account id are stored
        /// and saved; on failure LoginErrorEvent carries the server's message.
        /// </summary>
        public async Task<bool> LoginKeyCloakAsync(string username, string password)
        {
            var input = new LoginInput
            {
                grant_type = "password",
                client_id = Configuration.AppName,
                username = username,
                password = password
            };

            var token = await DatabaseApiAdapter.Login(input);
            if (token == null || token.StatusCode != 0 || token.Data == null || string.IsNullOrEmpty(token.Data.access_token))
            {
                _eventAggregator.GetEvent<LoginErrorEvent>().Publish(ErrorText(token?.Data?.error_description, token?.Message));
                return false;
            }

            var member = await DatabaseApiAdapter.LoginMember(input);
            if (member == null || member.StatusCode != 0 || member.Data == null || string.IsNullOrEmpty(member.Data.access_token))
            {
                _eventAggregator.GetEvent<LoginErrorEvent>().Publish(ErrorText(member?.ErrorData?.error_description ?? member?.ErrorData?.Message, member?.Message));
                return false;
            }

            _memberInfo = member.Data;

            Settings.Current.UserName = string.IsNullOrEmpty(member.Data.userName) ? username : member.Data.userName;
            Settings.Current.AccessToken = "Bearer " + token.Data.access_token;
            Settings.Current.RefreshToken = token.Data.refresh_token;
            Settings.Current.AccessToken1 = "Bearer " + member.Data.access_token;
            Settings.Current.TaiKhoanID = member.Data.userId;
            Settings.Current.UserFullName = member.Data.displayName;
            _dataService.SaveSettings();

            return true;
        }

        /// <summary>
        /// Sign-in on the account server only. A failure comes back as a TokenInfo with
        /// error_description filled.
        /// </summary>
        public async Task<TokenInfo> LoginAsync(string _username, string _password)
        {
            var result = await DatabaseApiAdapter.LoginMember(new LoginInput
            {
                grant_type = "password",
                client_id = Configuration.AppName,
                username = _username,
                password = _password
            });
            if (result != null && result.StatusCode == 0 && result.Data != null)
            {
                return result.Data;
            }
            return new TokenInfo
            {
                error = result?.ErrorData?.error ?? "ERROR",
                error_description = ErrorText(result?.ErrorData?.error_description ?? result?.ErrorData?.Message, result?.Message)
            };
        }

        public async Task<TokenInfo> GetAccessToken(GetTokenInfo input)
        {
            var result = await DatabaseApiAdapter.GetAccessToken(input);
            if (result != null && result.StatusCode == 0 && result.Data != null)
            {
                return result.Data;
            }
            return new TokenInfo
            {
                error = result?.ErrorData?.error ?? "ERROR",
                error_description = ErrorText(result?.ErrorData?.error_description ?? result?.ErrorData?.Message, result?.Message)
            };
        }

        public async Task<TokenInfo> RegisterExternalMember(RegisterExternalModel input)
        {
            var result = await DatabaseApiAdapter.RegisterExternalMember(input);
            if (result != null && result.StatusCode == 0 && result.Data != null)
            {
                return result.Data;
            }
            return new TokenInfo
            {
                error = "ERROR",
                error_description = ErrorText(ModelStateText(result?.ErrorData), result?.Message)
            };
        }

        public async Task<TokenInfo> RegisterMember(RegisterModel input)
        {
            var result = await DatabaseApiAdapter.RegisterMember(input);
            if (result != null && result.StatusCode == 0 && result.Data != null)
            {
                return result.Data;
            }
            return new TokenInfo
            {
                error = "ERROR",
                error_description = ErrorText(ModelStateText(result?.ErrorData), result?.Message)
            };
        }

        /// <summary>
        /// Publishes FogotPasswordEvent: Data is the ForgotPasswordResult (a refusal by the server
        /// comes as Success false with its message), or Code "ERROR" when the call failed.
        /// </summary>
        public Task ForgotPasswordWithOTPAsync(string email)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.ForgotPasswordWithOTP(new ConfirmEmailIInfor { Email = email });
                if (result != null && result.StatusCode == 0 && result.Data != null)
                {
                    _eventAggregator.GetEvent<FogotPasswordEvent>().Publish(new BackGrndMsg("Finish_ForgotPassword", result.Data.Msg, result.Data));
                }
                else if (result?.ErrorData != null)
                {
                    var msg = ErrorText(result.ErrorData.error_description ?? result.ErrorData.Message, result.Message);
                    _eventAggregator.GetEvent<FogotPasswordEvent>().Publish(new BackGrndMsg("Finish_ForgotPassword", msg, new ForgotPasswordResult { Success = false, Msg = msg }));
                }
                else
                {
                    _eventAggregator.GetEvent<FogotPasswordEvent>().Publish(new BackGrndMsg("ERROR", ErrorText(null, result?.Message), null));
                }
            });
        }

        /// <summary>
        /// Publishes ResetPasswordEvent with a ResetPasswordResult, or Code "ERROR" when the call
        /// failed.
        /// </summary>
        public Task RessetPasswordUseOTPAsync(string email, string code, string password)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.ResetPasswordUseOTP(new ResetPasswordModel
                {
                    Email = email,
                    Code = code,
                    Password = password,
                    ConfirmPassword = password
                });
                _eventAggregator.GetEvent<ResetPasswordEvent>().Publish(ResetResultMsg("Finish_ResetPassword", result));
            });
        }

        /// <summary>
        /// Publishes ConfirmRegisterMemberEvent with a ResetPasswordResult, or Code "ERROR" when
        /// the call failed.
        /// </summary>
        public Task ConfirmEmailUseOTPAsync(string email, string otp, string password)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.ConfirmEmailUseOTP(new ConfirmEmailUseOTPModel
                {
                    Email = email,
                    OTP = otp,
                    Password = password
                });
                _eventAggregator.GetEvent<ConfirmRegisterMemberEvent>().Publish(ResetResultMsg("Finish_ConfirmEmail", result));
            });
        }

        /// <summary>
        /// Publishes ChangePassEvent: any Code but "ERROR" means the password was changed; on
        /// "ERROR" Message is the server's text.
        /// </summary>
        public Task ChangePassword(string matkhauCu, string matKhauMoi, string xacNhanMatKhauMoi)
        {
            return Task.Run(async () =>
            {
                var result = await DatabaseApiAdapter.ChangePasswordAsync(new ChangePasswordModel
                {
                    OldPassword = matkhauCu,
                    NewPassword = matKhauMoi,
                    ConfirmPassword = xacNhanMatKhauMoi
                }, Settings.Current.UserName, Settings.Current.AccessToken);

                if (result != null && result.StatusCode == 0 && result.Data != null && result.Data.Success)
                {
                    _eventAggregator.GetEvent<ChangePassEvent>().Publish(new BackGrndMsg("Finish_ChangePassword", result.Data.Msg, result.Data));
                }
                else
                {
                    var msg = result?.Data?.Msg;
                    if (string.IsNullOrEmpty(msg))
                    {
                        msg = ErrorText(result?.ErrorData?.error_description ?? result?.ErrorData?.Message, result?.Message);
                    }
                    _eventAggregator.GetEvent<ChangePassEvent>().Publish(new BackGrndMsg("ERROR", msg, null));
                }
            });
        }

        /// <summary>
        /// A new session has been set up by the initialization module: the profile the login page
        /// cleared is rebuilt from the account details, saved, and the user's data is asked for.
        /// </summary>
        private void OnStartInitApp()
        {
            if (string.IsNullOrEmpty(Settings.Current.UserName))
            {
                return;
            }
            if (Settings.Current.UserProfile == null && _memberInfo != null)
            {
                Settings.Current.UserProfile = new NhanVienModel
                {
                    UserName = Settings.Current.UserName,
                    TenNV = _memberInfo.displayName,
                    Email = _memberInfo.email,
                    DienThoai = _memberInfo.phone
                };
            }
            _dataService.SaveSettings();

            MessagingCenter.Send<object>(this, "DataSyncLogin");
            MessagingCenter.Send<object>(this, "Login");
        }

        /// <summary>
        /// Ends the session on the token server (not awaited) and clears the account and tokens on
        /// this device. The user's cached data is removed by the initialization module.
        /// </summary>
        private void OnDoLogout(bool kill_app)
        {
            try
            {
                if (!string.IsNullOrEmpty(Settings.Current.RefreshToken))
                {
                    // No access token is sent, so an expired session cannot start a renewal here.
                    DatabaseApiAdapter.Logout(new LogoutInfo
                    {
                        client_id = Configuration.AppName,
                        refresh_token = Settings.Current.RefreshToken
                    });
                }
                _memberInfo = null;
                // The account and the saved password go with the session; CleanSettings clears
                // the tokens and saves.
                Settings.Current.UserName = null;
                Settings.Current.PassWord = null;
                Settings.Current.MatKhau = null;
                Settings.Current.UserFullName = null;
                Settings.Current.TaiKhoanID = 0;
                Settings.Current.UserProfile = null;
                Settings.Current.AccessToken1 = null;
                _dataService.CleanSettings();
            }
            catch (Exception)
            {
            }
        }

        private static BackGrndMsg ResetResultMsg(string code, Infra.Common.DTO.ResponseDetail<ResetPasswordResult, ResponeError> result)
        {
            if (result != null && result.StatusCode == 0 && result.Data != null)
            {
                return new BackGrndMsg(code, result.Data.Msg, result.Data);
            }
            if (result?.ErrorData != null)
            {
                var msg = ErrorText(result.ErrorData.error_description ?? result.ErrorData.Message, result.Message);
                return new BackGrndMsg(code, msg, new ResetPasswordResult { Success = false, Msg = msg });
            }
            return new BackGrndMsg("ERROR", ErrorText(null, result?.Message), null);
        }

        private static string ModelStateText(ModelStateError error)
        {
            if (error?.ModelState?.Errors != null && error.ModelState.Errors.Any())
            {
                return string.Join("\n", error.ModelState.Errors);
            }
            return error?.Message;
        }

        /// <summary>
        /// The first non-empty text, or a generic one.
        /// </summary>
        private static string ErrorText(string detail, string message)
        {
            if (!string.IsNullOrEmpty(detail))
            {
                return detail;
            }
            if (!string.IsNullOrEmpty(message))
            {
                return message;
            }
            return "Có lỗi khi trong quá trình xử lý!";
        }
    }
}
