/*
 * The typed e-mail is checked and handed to IExternalLoginProvider, and the provider's token is
 * traded for a local one through GetAccessToken, with RegisterExternalMember tried when that trade
 * fails. On success the tokens, account id and a newly built profile go into Settings.Current and
 * are saved. Start_InitApp is then published, and the page waits on Settings.FinishInitAppTask
 * before it opens the main tabs. IsLoading blocks a second tap while a sign-in runs and is cleared
 * again when the sign-in stops short.
 */
using System.Threading.Tasks;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Models;
using Infra.Common.ViewModels;
using GarsaTec.Authentication.Models;
using GarsaTec.Authentication.Services;
using GarsaTec.Common.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace GarsaTec.Authentication.ViewModels
{
    /// <summary>
    /// Sign-in with Google or Facebook. The provider's token is traded for a local one; an
    /// account not known yet is registered with it first. The new session then starts as after a
    /// password sign-in.
    /// </summary>
    public class OAuthLoginPageViewModel : BaseViewModel
    {
        private IAuthenticationService _authenticationService { get; }
        private IExternalLoginProvider _externalLoginProvider { get; }
        private IEventAggregator _eventAggregator { get; }
        private IDataService _dataService { get; }
        private string _Email;
        private string _Message;
        private bool _IsLoading;

        public OAuthLoginPageViewModel(INavigationService navigationService
            , IAuthenticationService authenticationService
            , IExternalLoginProvider externalLoginProvider
            , IEventAggregator eventAggregator
            , IDataService dataService
            ) : base(navigationService)
        {
            _dataService = dataService;
            _authenticationService = authenticationService;
            _externalLoginProvider = externalLoginProvider;
            _eventAggregator = eventAggregator;

            BackCommand = new DelegateCommand(OnBackCommandExecuted);
            // Both commands share Login; the provider name given here becomes
            // ExternalAccount.Provider and is sent on to the account server.
            GoogleLoginCommand = new DelegateCommand(() => Login("Google"));
            FacebookLoginCommand = new DelegateCommand(() => Login("Facebook"));
        }

        /// <summary>
        /// The account to sign in with at the provider.
        /// </summary>
        public string Email
        {
            get { return _Email; }
            set { SetProperty(ref _Email, value); }
        }

        public string Message
        {
            get { return _Message; }
            // IsShowMessage is computed from _Message, so it has to be raised here or the message
            // label would not show or hide.
            set { SetProperty(ref _Message, value); RaisePropertyChanged(nameof(IsShowMessage)); }
        }

        public bool IsShowMessage => !string.IsNullOrEmpty(_Message);

        public bool IsLoading
        {
            get { return _IsLoading; }
            set { SetProperty(ref _IsLoading, value); RaisePropertyChanged(nameof(IsLoaded)); }
        }

        public bool IsLoaded => !_IsLoading;

        public DelegateCommand GoogleLoginCommand { get; }
        public DelegateCommand FacebookLoginCommand { get; }

        public DelegateCommand BackCommand { get; }
        async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }

        /// <summary>
        /// Stops early and returns to idle when the provider gives no account, when both server
        /// calls fail, or when the initialization reports false.
        /// </summary>
        async void Login(string provider)
        {
            // IsLoading is set before the first await, so a second tap during a running sign-in
            // returns here.
            if (_IsLoading)
            {
                return;
            }
            // The check runs on the trimmed text while LoginAsync receives _Email as typed;
            // ExternalLoginProvider trims it itself.
            if (string.IsNullOrEmpty(_Email) || !_Email.Trim().IsValidEmail())
            {
                Message = TranslateExtension.GetStringTransplated("Email_is_not_correct_format");
                return;
            }
            Message = "";
            IsLoading = true;

            // Null means the sign-in at the provider was given up, so the page goes back to idle
            // without a message.
            var account = await _externalLoginProvider.LoginAsync(provider, _Email);
            if (account == null)
            {
                IsLoading = false;
                return;
            }

            var info = await _authenticationService.GetAccessToken(new GetTokenInfo
            {
                provider = account.Provider,
                externalAccessToken = account.ExternalAccessToken
            });
            // GetAccessToken fills error_description on failure with a text that is never empty,
            // so that field, or a missing access_token, marks failure.
            if (info == null || !string.IsNullOrEmpty(info.error_description) || string.IsNullOrEmpty(info.access_token))
            {
                // Not known yet: register the external account, which signs it in.
                info = await _authenticationService.RegisterExternalMember(new RegisterExternalModel
                {
                    UserName = account.Email,
                    Email = account.Email,
                    Provider = account.Provider,
                    ExternalAccessToken = account.ExternalAccessToken
                });
            }
            // When registration also fails, its error text replaces the first one; with an empty
            // access_token and no error text, Message is emptied and nothing shows.
            if (info == null || !string.IsNullOrEmpty(info.error_description) || string.IsNullOrEmpty(info.access_token))
            {
                Message = info?.error_description;
                IsLoading = false;
                return;
            }

            // The account server's token serves both the session and the account data.
            Settings.Current.UserName = string.IsNullOrEmpty(info.userName) ? account.Email : info.userName;
            Settings.Current.AccessToken = "Bearer " + info.access_token;
            Settings.Current.AccessToken1 = "Bearer " + info.access_token;
            // Whatever is stored here is what OnDoLogout later sends in its logout call.
            Settings.Current.RefreshToken = info.refresh_token;
            Settings.Current.TaiKhoanID = info.userId;
            // With no displayName from the server, the name is the text before the '@' of the
            // e-mail, as ExternalLoginProvider builds it.
            Settings.Current.UserFullName = string.IsNullOrEmpty(info.displayName) ? account.Name : info.displayName;
            // OnStartInitApp rebuilds UserProfile only when it is null and a password sign-in has
            // stored the account details, so this profile is the one kept.
            Settings.Current.UserProfile = new NhanVienModel
            {
                UserName = Settings.Current.UserName,
                TenNV = Settings.Current.UserFullName,
                Email = string.IsNullOrEmpty(info.email) ? account.Email : info.email,
                DienThoai = info.phone
            };
            // Saved before Start_InitApp, which keeps the cached data only for the saved user.
            _dataService.SaveSettings();

            // Awaiting a completed source would return its old result at once, so a new one is
            // made in that case; an unfinished one is kept.
            if (Settings.FinishInitAppTask == null || Settings.FinishInitAppTask.Task.IsCompleted)
            {
                Settings.FinishInitAppTask = new TaskCompletionSource<bool>();
            }
            // The handlers run during Publish, so AuthenticationService has already saved the
            // settings and sent its Login messages before the await below.
            _eventAggregator.GetEvent<Start_InitApp>().Publish();

            // The leading '/' opens the main tabs as a new navigation root; on false the user
            // stays here, and a fresh source waits for the next attempt.
            if (await Settings.FinishInitAppTask.Task)
            {
                await NavigateAsync("/MainTabPage");
            }
            else
            {
                IsLoading = false;
                Settings.FinishInitAppTask = new TaskCompletionSource<bool>();
            }
        }
    }
}
