/*
 * Backs a login screen: it checks the user name and password, treats certain user name patterns as
 * developer commands, and otherwise signs in through the authentication service. Developer
 * commands either switch the connection environment or override development endpoints. After a
 * successful sign-in it does one of two things. On a new session it publishes Start_InitApp, waits
 * on Settings.FinishInitAppTask and then opens the main tab page. On a renewed expired session it
 * completes the pending token renewal and navigates back. Login errors arrive through
 * LoginErrorEvent and are shown as Message, and IsLoading drives several derived display
 * properties.
 */
using Prism.Navigation;
using Prism.Services;
using System;
using Prism.Commands;
using GarsaTec.Authentication.Services;
using Prism.Events;
using Infra.Common.Events;
using GarsaTec.Common.Helpers;
using GarsaTec.Common.Events;
using System.Threading.Tasks;
using Infra.Common.ViewModels;
using Infra.Common.Config;
using Xamarin.Essentials;

using Xamarin.Forms;
using Infra.Common.Services;
using Infra.Common.Form.Helpers;

namespace GarsaTec.Authentication.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private IDataService _dataService;
        public LoginViewModel(
            INavigationService navigationService,
             IAuthenticationService authenticationService,
             IDataService dataService,
             IEventAggregator eventAggregator,
             IPageDialogService pageDialogService
            ) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _authenticationService = authenticationService;
            _pageDialogService = pageDialogService;

            _dataService = dataService;

            LoginCommand = new DelegateCommand(LoginCommandExecuted);
            LuuTKCommand = new DelegateCommand(OnLuuTKCommandExecuted);

            // Error messages come in through the event aggregator rather than from the login call,
            // and are handled on the UI thread because the handler changes bound properties.
            _eventAggregator.GetEvent<LoginErrorEvent>().Subscribe(onLoginErrorEvent, ThreadOption.UIThread);
            // Pre-fills the form from stored settings; with no settings the form starts with an
            // empty user name and saving turned off.
            if (Settings.Current != null)
            {
                UserName = Settings.Current.UserName;

                LuuTK = Settings.Current.LuuTK;
            }
            else
            {
                UserName = "";
                LuuTK = false;
            }


        }

        private IAuthenticationService _authenticationService { get; }

        private IPageDialogService _pageDialogService { get; }
        
        private IEventAggregator _eventAggregator { get; }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            // IsShowMessage is computed from Message, so it is raised as well to keep the bound
            // visibility in step.
            set { SetProperty(ref _Message, value); RaisePropertyChanged(nameof(Message)); RaisePropertyChanged(nameof(IsShowMessage)); }
        }
        public bool IsShowMessage
        {
            // The message stays hidden while a login is in progress, even if it holds text.
            // Otherwise it shows only for non-empty text.
            get
            {
                if (_IsLoading)
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(_Message))
                {
                    return true;
                }
                return false;
            }
            
        }

        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set { SetProperty(ref _UserName, value); }
        }

        private string _Password;
        public string Password
        {
            get { return _Password; }
            set { SetProperty(ref _Password, value); }
        }

        private bool _IsLoading;
        public bool IsLoading
        {
            get { return _IsLoading; }
            // LoginColor, IsShowMessage and IsShowLogin are all derived from the loading flag, so
            // each is re-raised here.
            set { SetProperty(ref _IsLoading, value); RaisePropertyChanged(nameof(IsLoading)); RaisePropertyChanged(nameof(LoginColor)); RaisePropertyChanged(nameof(IsShowMessage)); RaisePropertyChanged(nameof(IsShowLogin)); }
        }

        public DelegateCommand LoginCommand { get; }
        /// <summary>
        /// Validation writes the field messages straight into their backing fields and raises each
        /// change, because TaiKhoanMsg and MatKhauMsg have no setters.
        /// </summary>
        async void LoginCommandExecuted()
        {
            bool isValid = true;

            if (string.IsNullOrEmpty(_UserName))
            {
                _TaiKhoanMsg = TranslateExtension.GetStringTransplated("Not_enter_login_account");
                RaisePropertyChanged(nameof(TaiKhoanMsg));
                isValid = false;
            }
            else
            {
                _TaiKhoanMsg = "";
                RaisePropertyChanged(nameof(TaiKhoanMsg));
            }
            if (string.IsNullOrEmpty(_Password))
            {
                _MatKhauMsg = TranslateExtension.GetStringTransplated("Not_enter_login_password");
                RaisePropertyChanged(nameof(MatKhauMsg));
                isValid = false;
            }
            else
            {
                _MatKhauMsg = "";
                RaisePropertyChanged(nameof(MatKhauMsg));
            }

            // Any earlier login error is cleared before each attempt, including attempts that fail
            // validation.
            _Message = "";
            RaisePropertyChanged(nameof(IsShowMessage));
            RaisePropertyChanged(nameof(Message));

            if (!isValid)
            {
                return;
            }

            HidenKeyboard();

            // These exact user name and password pairs switch the environment flag and persist it
            // instead of signing in. The password is then cleared and the version label and config
            // panel are refreshed.
            if (UserName == "dev" && Password == "DEV_PASSWORD_PLACEHOLDER")
            {
                Configuration.product_env = false;
                _dataService.SaveDevConfig("product_env", Configuration.product_env.ToString());
                UserName = Settings.Current.UserName;
                Password = "";
                RaisePropertyChanged(nameof(UserName));
                RaisePropertyChanged(nameof(Password)); 
                RaisePropertyChanged(nameof(version));
                RaisePropertyChanged(nameof(ShowConfig));
                return;
            }
            else if (UserName == "pro" && Password == "DEV_PASSWORD_PLACEHOLDER")
            {
                Configuration.product_env = true;
                _dataService.SaveDevConfig("product_env", Configuration.product_env.ToString());
                UserName = Settings.Current.UserName;
                Password = "";
                RaisePropertyChanged(nameof(UserName));
                RaisePropertyChanged(nameof(Password));
                RaisePropertyChanged(nameof(version));
                RaisePropertyChanged(nameof(ShowConfig));
                return;
            }
            else if (UserName.ToLower() == "test_user1" && Password == "DEV_PASSWORD_PLACEHOLDER")
            {
                Configuration.product_env = false;
                _dataService.SaveDevConfig("product_env", Configuration.product_env.ToString());
            }
            else if (!Configuration.product_env && UserName.Length > 7 && UserName.StartsWith("webapi", StringComparison.Ordinal))
            {
                Configuration.Dev_Web_api = UserName.Substring(7); 
                _dataService.SaveDevConfig("dev_webapi", Configuration.Dev_Web_api);
                RaisePropertyChanged(nameof(CurrentDevConfig));
                return;
            }
            else if (!Configuration.product_env && UserName.Length > 7 && UserName.StartsWith("mobapi", StringComparison.Ordinal))
            {
                Configuration.Dev_Mobile_api = UserName.Substring(7);
                _dataService.SaveDevConfig("dev_mobapi", Configuration.Dev_Mobile_api);
                RaisePropertyChanged(nameof(CurrentDevConfig));
                return;
            }
            else if (!Configuration.product_env && UserName.Length > 6 && UserName.StartsWith("dmapi", StringComparison.Ordinal))
            {
                Configuration.Dev_DanhMuc_api = UserName.Substring(6);
                _dataService.SaveDevConfig("dev_dmapi", Configuration.Dev_DanhMuc_api);
                RaisePropertyChanged(nameof(CurrentDevConfig));
                return;
            }
            else if (!Configuration.product_env && UserName.Length > 5 && UserName.StartsWith("file", StringComparison.Ordinal))
            {
                Configuration.Dev_File_url = UserName.Substring(5);
                _dataService.SaveDevConfig("dev_file", Configuration.Dev_File_url);
                RaisePropertyChanged(nameof(CurrentDevConfig));
                return;
            }
            else if (!Configuration.product_env && UserName.Length > 5 && UserName.StartsWith("sock", StringComparison.Ordinal))
            {
                Configuration.Dev_Socket_url = UserName.Substring(5);
                _dataService.SaveDevConfig("dev_sock", Configuration.Dev_Socket_url);
                RaisePropertyChanged(nameof(CurrentDevConfig));
                return;
            }
            else if (!Configuration.product_env && UserName.Length > 5 && UserName.StartsWith("auth", StringComparison.Ordinal))
            {
                Configuration.Dev_KeyCloak_Root = UserName.Substring(5);
                _dataService.SaveDevConfig("dev_auth", Configuration.Dev_KeyCloak_Root);
                RaisePropertyChanged(nameof(CurrentDevConfig));
                return;
            }

            // A renewal login with a different account than the stored one would replace the
            // user's session, so the user is asked to confirm a logout first. The method returns
            // either way, so the user must tap login again.
            if (IsRenewSession && _UserName != Settings.Current.UserName)
            {
                //Nếu là hđ Login sau khi hết phiên và khác đăng nhập TK, thì hiển thị thông báo xác nhậnlogout
                bool answer = await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Confirm_logout"), TranslateExtension.GetStringTransplated("Yes"), TranslateExtension.GetStringTransplated("No"));
                if (answer)
                {
                    _eventAggregator.GetEvent<DoLogout>().Publish(true);
                    // Signed out: the next sign-in starts a new session instead of renewing.
                    IsRenewSession = false;
                }
                else
                {
                    // Declining restores the stored account name, so the next tap renews the
                    // original user's session.
                    _UserName = Settings.Current.UserName;
                    RaisePropertyChanged(nameof(UserName));
                }
                return;
            }
            else
            {
                IsLoading = true;
                // A login still in flight is reused instead of starting a second request, so
                // repeated taps await the same task. That task keeps the credentials it was
                // started with.
                if (LoginTask == null)
                {
                    LoginTask = _authenticationService.LoginKeyCloakAsync(_UserName, _Password);
                }
                else
                {
                    if (LoginTask.IsCompleted)
                    {
                        LoginTask = _authenticationService.LoginKeyCloakAsync(_UserName, _Password);
                    }
                }
                var isLoginSuccess = await LoginTask;
                
                // A failed login only stops the spinner; any error text comes through
                // onLoginErrorEvent.
                if (!isLoginSuccess)
                {
                    IsLoading = false;
                }
                else
                {
                    // The save flag is always stored, but the password is written to settings only
                    // when saving is on.
                    Settings.Current.LuuTK = LuuTK;
                    if (LuuTK)
                    {
                        Settings.Current.MatKhau = Password;
                    }
                    if (!IsRenewSession)
                    {
                        // A new session drops any cached profile before the app is initialized
                        // again.
                        Settings.Current.UserProfile = null;

                        //Nếu là login phiên mới thì yêu cầu Main khởi tạo app
                        // Start-up has already completed the task once; this session needs its own.
                        if (Settings.FinishInitAppTask == null || Settings.FinishInitAppTask.Task.IsCompleted)
                        {
                            Settings.FinishInitAppTask = new TaskCompletionSource<bool>();
                        }
                        // Main is asked to initialize the app, and its result is signalled through
                        // FinishInitAppTask, which must already exist before publishing so the
                        // await below has a task to wait on.
                        _eventAggregator.GetEvent<Start_InitApp>().Publish();

                        if (await Settings.FinishInitAppTask.Task)
                        {
                            await NavigateAsync("/MainTabPage");
                        }
                        else
                        {
                            // When initialization reports false, a fresh completion source is
                            // prepared so the next login can wait on a new result.
                            IsLoading = false;
                            Settings.FinishInitAppTask = new TaskCompletionSource<bool>();
                        }
                    }
                    else
                    {
                        // The renewal path completes RenewTokenTask with the new access token and
                        // then clears the field. Settings are saved, and the page returns to where
                        // the session expired.
                        Infra.Common.Adapter.DBApiAdapterBase.RenewTokenTask.SetResult(Settings.Current.AccessToken);

                        Infra.Common.Adapter.DBApiAdapterBase.RenewTokenTask = null;

                        _dataService.SaveSettings();

                        await GoBackAsync();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Dims the login button while a request is running.
        /// </summary>
        public string LoginColor
        {
            get
            {
                if (IsLoading)
                {
                    return "#5c5c5d";
                }
                else
                {
                    return "white";
                }
            }
        }

        /// <summary>
        /// Setting IsLoading to false also makes the message visible, since IsShowMessage is hidden
        /// while loading.
        /// </summary>
        private void onLoginErrorEvent(string msg)
        {
            Message = msg;
            IsLoading = false;
        }

        private string _TaiKhoanMsg;
        public string TaiKhoanMsg => _TaiKhoanMsg;

        private string _MatKhauMsg;
        public string MatKhauMsg => _MatKhauMsg;

        public bool IsShowLogin => !_IsLoading;

        /// <summary>
        /// Has no change notification of its own; OnLuuTKCommandExecuted raises it after toggling.
        /// </summary>
        public bool LuuTK { get; set; }


        public DelegateCommand LuuTKCommand { get; }
        void OnLuuTKCommandExecuted()
        {
            LuuTK = !LuuTK;
            RaisePropertyChanged(nameof(LuuTK));
        }

        /// <summary>
        /// Holds the last sign-in task so a running one can be awaited again instead of duplicated.
        /// </summary>
        private Task<bool> LoginTask;

        /// <summary>
        /// Set from navigation parameters and read by the login flow to choose between renewing a
        /// session and starting a new one.
        /// </summary>
        private bool IsRenewSession;

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The flag is read again on every navigation to this page, so each arrival decides the
            // mode.
            parameters.TryGetValue<bool>("IsRenewSession", out IsRenewSession);

            // In renewal mode the user is told the session has expired before logging in again.
            if (IsRenewSession)
            {
                //Nếu là yêu cầu đăng nhập (IsRenewSession = true)
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("The_login_session_has_expired_Please_log_in_again"), TranslateExtension.GetStringTransplated("Close"));
            }
        }

        /// <summary>
        /// The label names the current environment and appends the assembly version obtained
        /// through DependencyService.
        /// </summary>
        public string version
        {
            get
            {
                if (Configuration.product_env)
                {
                    return "Product Connection. App version " + Xamarin.Forms.DependencyService.Get<IAssemblyInfoService>().GetAssemblyVersion();
                }
                return "Development Connection. App version " + Xamarin.Forms.DependencyService.Get<IAssemblyInfoService>().GetAssemblyVersion(); ;
            }
        }
        public string CurrentDevConfig
        {
            get
            {
                // Lists all six development endpoints, one per line, and is re-raised after each
                // endpoint override.
                return "webapi=" + Configuration.Dev_Web_api + "\n mobapi=" + Configuration.Dev_Mobile_api + "\n dmapi=" + Configuration.Dev_DanhMuc_api + "\n file=" + Configuration.Dev_File_url + "\n sock=" + Configuration.Dev_Socket_url + "\n auth=" + Configuration.Dev_KeyCloak_Root;
            }
        }
        
        public bool ShowConfig
        {
            get
            {
                // The endpoint configuration is shown only in the development environment.
                return !Configuration.product_env;
            }
        }
    }
}
