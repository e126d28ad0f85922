/*
 * Drives a change-password screen: three entry fields get live length hints, a submit step
 * validates them and starts a password change, and a subscribed event reports the outcome. Each
 * setter fills a private message field and raises the bound message, colour and show/hide
 * properties by hand, since those getters are computed from the backing fields.
 * OnOkCommandExecuted sets IsLoading and starts the change call without awaiting it;
 * onChangePassSuccessEvent, called on the UI thread through ChangePassEvent, logs in again with
 * the new password, saves the session and clears IsLoading. Destroy must run to drop the event
 * subscription and the held passwords.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using Prism.Events;
using Infra.Common.ViewModels;
using System.Windows.Input;
using GarsaTec.Authentication.Services;
using GarsaTec.Authentication.Models;
using GarsaTec.Common.Helpers;
using GarsaTec.Authentication.Events;
using MonkeyCache;
using Infra.Common.Events;
using Infra.Common.Form.Models;
using Infra.Common.Form.Helpers;

namespace GarsaTec.Authentication.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private bool _IsLoading;
        private string _NewPasswordMsg;
        private string _PassWordMsg;
        private string _ConfirmPasswordMsg;
        private string _Password;
        private string _newPassword;
        private string _confirmPassword;

        private bool _isPassword;
        private bool _isNewPassword;
        private bool _isConfirmPassword;
        /// <summary>
        /// Holds the login started after a successful change, so the call stays reachable while
        /// onChangePassSuccessEvent awaits it.
        /// </summary>
        private Task<TokenInfo> _taskLogin;
        private IAuthenticationService _authenticationService { get; }
        private IPageDialogService _pageDialogService { get; }
        private IEventAggregator _eventAggregator { get; }
        private IDataService _dataService { get; }
        /// <summary>
        /// The change call in flight; OnOkCommandExecuted starts a new one only when this is null
        /// or completed.
        /// </summary>
        private Task ChangePassTask;
        [Obsolete]
        public ChangePasswordViewModel(INavigationService navigationService
            , IAuthenticationService authenticationService
            , IEventAggregator eventAggregator
            , IPageDialogService pageDialogService
            , IDataService dataService
             ) : base(navigationService)
        {
            // The subscription below keeps this instance reachable from the aggregator until
            // Destroy unsubscribes it. All three masking flags start true, so every entry opens
            // masked.
            _dataService = dataService;
            _eventAggregator  = eventAggregator;
            _authenticationService = authenticationService;
            _pageDialogService = pageDialogService;

            BackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            _eventAggregator.GetEvent<ChangePassEvent>().Subscribe(onChangePassSuccessEvent, ThreadOption.UIThread);
            _IsLoading = false;

            _isPassword = true;
            _isNewPassword = true;
            _isConfirmPassword = true;
            // Each tap flips one masking flag and raises the masked/unmasked pair and the icon,
            // because those getters read the flag directly.
            ShowHideTapCommand = new Command(() => { _isPassword = !_isPassword;
                RaisePropertyChanged("IsPassword");
                RaisePropertyChanged("IsNotPassword");
                RaisePropertyChanged("ShowHideIcon");
            });
            ShowHideTapConfirmPasswordCommand = new Command(() => { _isConfirmPassword = !_isConfirmPassword;
                RaisePropertyChanged("IsConfirmPassword");
                RaisePropertyChanged("IsNotConfirmPassword");
                RaisePropertyChanged("ShowHideIconConfirmPassword");
            });
            ShowHideTapNewPasswordCommand = new Command(() => { _isNewPassword = !_isNewPassword;
                RaisePropertyChanged("IsNewPassword");
                RaisePropertyChanged("IsNotNewPassword");
                RaisePropertyChanged("ShowHideIconNewPassword");
            });
        }


        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                // IsLoaded is the inverse of the same field, so it is raised together with
                // IsLoading to keep both bindings in step.
                SetProperty(ref _IsLoading, value);
                RaisePropertyChanged(nameof(IsLoading));
                RaisePropertyChanged(nameof(IsLoaded));
            }
        }

        public bool IsLoaded
        {
            get { return !_IsLoading; }
        }

        public string NewPasswordMsg
        {
            get { return _NewPasswordMsg; }
        }
        public string PassWordMsg
        {
            get { return _PassWordMsg; }
        }

        public string ConfirmPasswordMsg
        {
            get { return _ConfirmPasswordMsg; }
        }
        public string Background
        {
            // Grey until all three fields hold text, blue once none is null or empty; it tracks
            // the same condition as Isvalid.
            get { return string.IsNullOrEmpty(_Password) || string.IsNullOrEmpty(_newPassword) || string.IsNullOrEmpty(_confirmPassword) ? "#cccccc" : "#2FA4E7" ; }
        }

        public string BackgroundText
        {
            get { return string.IsNullOrEmpty(_Password) || string.IsNullOrEmpty(_newPassword) || string.IsNullOrEmpty(_confirmPassword) ? "Gray" : "White"; }
        }

        public bool Isvalid
        {
            // Checks presence only; the length range, password rules and match are checked in
            // OnOkCommandExecuted.
            get { return string.IsNullOrEmpty(_Password) || string.IsNullOrEmpty(_newPassword) || string.IsNullOrEmpty(_confirmPassword) ? false : true; }
        }
        
        [Obsolete]
        public string Password
        {
            get { return _Password; }
            set
            {
                // Live hint for the current password: a length outside 6 to 50 inclusive shows the
                // length message, e.g. 5 characters shows it and 6 clears it; an empty value also
                // clears it, so an untouched field shows no error.
                SetProperty(ref _Password, value);
                // IsShowHideIcon turns on once the field is non-empty, so the eye icon appears
                // only when there is text to reveal.
                OnPropertyChanged("IsShowHideIcon");
                if (!string.IsNullOrEmpty(_Password))
                {
                    if (_Password.Length < 6 || _Password.Length > 50)
                    {
                        _PassWordMsg = TranslateExtension.GetStringTransplated("Valid_length_password");
                    }
                    else
                    {
                        _PassWordMsg = "";
                    }
                }
                else
                {
                    _PassWordMsg = "";
                }
                RaisePropertyChanged("PassWordMsg");
                RaisePropertyChanged("Background");
                RaisePropertyChanged("BackgroundText");
            }
        }

        [Obsolete]
        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                // Same 6 to 50 rule as Password, written to the new-password message and its eye
                // icon.
                SetProperty(ref _newPassword, value);
                OnPropertyChanged("IsShowHideIconNewPassword");
                if (!string.IsNullOrEmpty(_newPassword))
                {
                    if (_newPassword.Length < 6 || _newPassword.Length > 50)
                    {
                        _NewPasswordMsg = TranslateExtension.GetStringTransplated("Valid_length_password");
                    }
                    else
                    {
                        _NewPasswordMsg = "";
                    }
                }
                else
                {
                    _NewPasswordMsg = "";
                }
                RaisePropertyChanged("NewPasswordMsg");
                RaisePropertyChanged("Background");
                RaisePropertyChanged("BackgroundText");
            }
        }

        [Obsolete]
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                // Same 6 to 50 rule again, for the confirmation field and its own message and
                // icon.
                SetProperty(ref _confirmPassword, value);
                OnPropertyChanged("IsShowHideIconConfirmPassword");
                if (!string.IsNullOrEmpty(_confirmPassword))
                {
                    if (_confirmPassword.Length < 6 || _confirmPassword.Length > 50)
                    {
                        _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Valid_length_password");
                    }
                    else
                    {
                        _ConfirmPasswordMsg = "";
                    }
                }
                else
                {
                    _ConfirmPasswordMsg = "";
                }
                RaisePropertyChanged("ConfirmPasswordMsg");
                RaisePropertyChanged("Background");
                RaisePropertyChanged("BackgroundText");
            }
        }

        public bool IsPassword
        {
            get { return _isPassword; }
            set
            {
                SetProperty(ref _isPassword, value);
            }
        }

        public bool IsNotPassword
        {
            get { return !_isPassword; }
        }

        public string ShowHideIcon
        {
            // Picks the eye image from the masking flag; the two variants for the other fields
            // work the same way.
            get { return _isPassword ? "ic_show_eye.png" : "ic_hide_eye.png"; }
        }

        public bool IsShowHideIcon
        {
            get { return string.IsNullOrEmpty(_Password) ? false : true; }
        }

        public bool IsNewPassword
        {
            get { return _isNewPassword; }
            set
            {
                SetProperty(ref _isNewPassword, value);
            }
        }

        public bool IsNotNewPassword
        {
            get { return !_isNewPassword; }
        }

        public string ShowHideIconNewPassword
        {
            get { return _isNewPassword ? "ic_show_eye.png" : "ic_hide_eye.png"; }
        }

        public bool IsShowHideIconNewPassword
        {
            get { return string.IsNullOrEmpty(_newPassword) ? false : true; }
        }

        public bool IsConfirmPassword
        {
            get { return _isConfirmPassword; }
            set
            {
                SetProperty(ref _isConfirmPassword, value);
            }
        }

        public bool IsNotConfirmPassword
        {
            get { return !_isConfirmPassword; }
        }

        public string ShowHideIconConfirmPassword
        {
            get { return _isConfirmPassword ? "ic_show_eye.png" : "ic_hide_eye.png"; }
        }

        public bool IsShowHideIconConfirmPassword
        {
            get { return string.IsNullOrEmpty(_confirmPassword) ? false : true; }
        }

        public ICommand ShowHideTapCommand { get; }
        public ICommand ShowHideTapNewPasswordCommand { get; }
        public ICommand ShowHideTapConfirmPasswordCommand { get; }
        public DelegateCommand OkCommand { get; }
        [Obsolete]
        async void OnOkCommandExecuted()
        {
            if (!Isvalid)
            {
                return;
            }
            this.IsLoading = true;
            var isValid = true;
            // A blank or whitespace-only new password, or one outside 6 to 50 characters, gets the
            // entry message; only a value that passes both goes on to Utils.ValidatePassword.
            if (string.IsNullOrWhiteSpace(_newPassword) || (!string.IsNullOrEmpty(NewPassword) && (NewPassword.Length < 6 || NewPassword.Length > 50)))
            {
                _NewPasswordMsg = TranslateExtension.GetStringTransplated("Not_enter_login_password");
                isValid = false;
            }
            else if (!Utils.ValidatePassword(NewPassword))
            {
                _NewPasswordMsg = TranslateExtension.GetStringTransplated("Valid_password");
                isValid = false;
            }
            else
            {
                _NewPasswordMsg = "";
            }
            // Unlike the new-password check this uses IsNullOrEmpty, so a whitespace-only
            // confirmation of valid length is judged by Utils.ValidatePassword rather than the
            // entry message.
            if (string.IsNullOrEmpty(_confirmPassword) || (!string.IsNullOrEmpty(ConfirmPassword) && (ConfirmPassword.Length < 6 || ConfirmPassword.Length > 50)))
            {
                _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Not_enter_login_password");
                isValid = false;
            }
            else if (!Utils.ValidatePassword(ConfirmPassword))
            {
                _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Valid_password");
                isValid = false;
            }
            else
            {
                _ConfirmPasswordMsg = "";
            }
            // Exact comparison; when it fails its message replaces whatever the confirmation
            // checks above wrote.
            if (_newPassword != _confirmPassword)
            {
                _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Register_password_message");
                isValid = false;
            }

            //confirm pass
            if (ConfirmPassword.Trim() != NewPassword.Trim())
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Password_confirmation_is_not_correct_Review"), TranslateExtension.GetStringTransplated("Agree"));
                isValid = false;
            }
            // The messages were written to backing fields, so bindings learn of them only through
            // these two notifications.
            RaisePropertyChanged("NewPasswordMsg");
            RaisePropertyChanged("ConfirmPasswordMsg");
            // On failure loading is cleared here; on success it stays set until
            // onChangePassSuccessEvent clears it.
            if (!isValid)
            {
                IsLoading = false;
                return;
            }
            // A tap while an earlier change call is still running starts nothing new; the trimmed
            // values are what get sent.
            if (ChangePassTask == null)
            {
                ChangePassTask = _authenticationService.ChangePassword(Password.Trim(), NewPassword.Trim(), ConfirmPassword.Trim());
            }
            else
            {
                if (ChangePassTask.IsCompleted)
                {
                    ChangePassTask = _authenticationService.ChangePassword(Password.Trim(), NewPassword.Trim(), ConfirmPassword.Trim());
                }
            }
       
        }

        public DelegateCommand BackCommand { get; }
        async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }
        [Obsolete]
        public override void Destroy()
        {
            _confirmPassword = null;
            _newPassword = null;
            _Password = null;
            _eventAggregator.GetEvent<ChangePassEvent>().Unsubscribe(onChangePassSuccessEvent);
        }
        [Obsolete]
        async void onChangePassSuccessEvent(BackGrndMsg msg)
        {
         if (msg!= null && msg.Code != "ERROR")
            {
                // Signs in again with the user name already in Settings and the trimmed new
                // password, so the stored session matches the new credentials.
                _taskLogin = _authenticationService.LoginAsync(Settings.Current.UserName, NewPassword.Trim());
                TokenInfo info = await _taskLogin;
                if(info != null)
                {
                    // An empty error_description marks a good login; a non-empty one is shown
                    // through the translator as a key. A null result shows nothing.
                    if (string.IsNullOrEmpty(info.error_description))
                    {
                        await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                           TranslateExtension.GetStringTransplated("Password_changed_successfully"), TranslateExtension.GetStringTransplated("Close"));
                       
                        // The header value joins userClientId and access_token with no separator
                        // after "Bearer ".
                        Settings.Current.AccessToken = $"Bearer {info.userClientId}{info.access_token}";
                        Settings.Current.UserName = info.userName;
                        Settings.Current.PassWord = NewPassword.Trim();
                        Settings.Current.TaiKhoanID = info.userId;
                        Settings.Current.UserProfile = new NhanVienModel();
                        Settings.Current.UserProfile.Avarta = null; ;
                        Settings.Current.UserProfile.UserName = info.userName;
                        Settings.Current.UserProfile.TenNV = info.displayName;
                        Settings.Current.UserProfile.Email = info.email;
                        Settings.Current.UserProfile.DienThoai = info.phone;
                        // Persists the updated settings, then sends "Login" with a null payload to
                        // MessagingCenter subscribers before leaving the page.
                        _dataService.SaveSettings();
                        MessagingCenter.Send<ChangePasswordViewModel, string>(this, "Login", null);

                        
                        OnBackCommandExecuted();
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                            TranslateExtension.GetStringTransplated(info.error_description), TranslateExtension.GetStringTransplated("Close"));
                    }
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), 
                    TranslateExtension.GetStringTransplated(msg.Message), TranslateExtension.GetStringTransplated("Close"));

            }
            // All branches wait one second before clearing the loading flag set by
            // OnOkCommandExecuted.
            await Task.Delay(1000);
            IsLoading = false;
        }
    }
}
