/*
 * Runs a two-step password reset screen: the user submits an e-mail, receives a one-time code,
 * then submits the code with a new password twice. Each submit calls the authentication service,
 * and the return value is not read. The outcome arrives later through FogotPasswordEvent or
 * ResetPasswordEvent, whose handlers run on the UI thread and move the screen between steps. A
 * successful e-mail result starts a one-second timer kept in Settings.TimerFogotPassword. The
 * timer counts down the seconds before a resend is offered, and Destroy stops it. Most bound
 * properties are computed from backing fields that the handlers write directly, so every such
 * write is followed by hand-raised change notifications.
 */
using Infra.Common.Form.Helpers;
using Infra.Common.ViewModels;
using GarsaTec.Authentication.Services;
using GarsaTec.Common.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Timers;
using Infra.Common.Events;
using GarsaTec.Authentication.Models;

namespace GarsaTec.Authentication.ViewModels
{
    /// <summary>
    /// Uses _navigationService from BaseViewModel for both back navigations. Derived properties
    /// here read backing fields, not other properties, so any code that writes a field directly
    /// must raise each dependent name itself.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModel
    {
        #region ***Properties***
        private IPageDialogService _pageDialogService;
        private IAuthenticationService _authenticationService;
        /// <summary>
        /// Set once in the constructor. Destroy uses the same instance to remove the subscriptions.
        /// </summary>
        private IEventAggregator _eventAggregator { get; }
        /// <summary>
        /// Within this class it is written by the constructor and by onFogotPasswordEvent, which
        /// moves between the two steps.
        /// </summary>
        private bool _IsConfirmEmail;
        private string _EmailRegisterMsg;
        private string _Email;
        private bool _IsLoading;
        /// <summary>
        /// Banner text shared by both steps. While it is non-empty, IsConfirmEmailError shows the
        /// banner. Its colours come from _Background and _TextColorThongBao.
        /// </summary>
        private string _ThongBaoText;
        private string _Background;
        private string _TextColorThongBao;
        /// <summary>
        /// Checked only for emptiness on submit, and sent to the service untrimmed.
        /// </summary>
        private string _otpCode;

        private string _newPassword;
        private string _confirmPassword;
        private string _Password;
        private string _MatKhauMsg;
        private bool _isPassword;

        private bool _isNewPassword;
        /// <summary>
        /// Seconds left before a resend is offered. A successful e-mail result sets it from
        /// OTP_Time, timer_Tick lowers it by one, and a failed result sets it back to zero.
        /// </summary>
        private int _countDownResend;

        private bool _isConfirmPassword;
        private string _NewPasswordMsg;
        private string _ConfirmPasswordMsg;
        /// <summary>
        /// Written only by the reset-step submit, which also raises OtpMsg.
        /// </summary>
        private string _otpMsg;
        #endregion
        #region ***Constructor***
        /// <summary>
        /// Sets the starting state: the e-mail step, all three password fields masked, no banner
        /// text, and the commands and event subscriptions in place. Every event result replaces the
        /// starting banner colours.
        /// </summary>
        [Obsolete]
        public ForgotPasswordViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IAuthenticationService authenticationService,
            IEventAggregator eventAggregator)
            : base(navigationService)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;

            _authenticationService = authenticationService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);

            // At the e-mail step this command falls through to the same handler as XacNhanCommand.
            GuiMaXacNhanCommand = new DelegateCommand(OnGuiMaXacNhanCommandExecuted);
            XacNhanCommand = new DelegateCommand(OnXacNhanCommandExecuted);
            _IsConfirmEmail = true;
            _ThongBaoText = null;
            _isPassword = true;
            _isNewPassword = true;
            _isConfirmPassword = true;
            _otpCode = null;
            _Background = "#dff0d8";
            _TextColorThongBao = "#a94442";
            _IsLoading = false;
            // Zero means no countdown is running. IsDisabledGuiMa and GuiLaiMaText both branch on
            // values at or below zero.
            _countDownResend = 00;
            // Both handlers write bound properties, so they are delivered on the UI thread.
            // Destroy removes these two subscriptions, so keep the pairs matched.
            _eventAggregator.GetEvent<FogotPasswordEvent>().Subscribe(onFogotPasswordEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ResetPasswordEvent>().Subscribe(onResetPasswordEvent, ThreadOption.UIThread);
            // These toggles write the backing field directly and bypass the setter, so each one
            // raises its three dependent names by hand.
            ShowHideTapCommand = new Xamarin.Forms.Command(() =>
            {
                // For example, the first tap from the starting true makes IsPassword false and
                // IsNotPassword true, and switches ShowHideIcon to "ic_hide_eye.png".
                _isPassword = !_isPassword;
                RaisePropertyChanged("IsPassword");
                RaisePropertyChanged("IsNotPassword");
                RaisePropertyChanged("ShowHideIcon");
            });
            ShowHideTapConfirmPasswordCommand = new Xamarin.Forms.Command(() =>
            {
                _isConfirmPassword = !_isConfirmPassword;
                RaisePropertyChanged("IsConfirmPassword");
                RaisePropertyChanged("IsNotConfirmPassword");
                RaisePropertyChanged("ShowHideIconConfirmPassword");
            });
            ShowHideTapNewPasswordCommand = new Xamarin.Forms.Command(() =>
            {
                _isNewPassword = !_isNewPassword;
                RaisePropertyChanged("IsNewPassword");
                RaisePropertyChanged("IsNotNewPassword");
                RaisePropertyChanged("ShowHideIconNewPassword");
            });
        }
        #endregion
        #region ***ON NavigatedTo***
        /// <summary>
        /// Parameters are not read. The starting state comes only from the constructor.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        { }
        #endregion

        #region ***ON Destroy***
        /// <summary>
        /// Removes the two subscriptions made in the constructor, so results that arrive after the
        /// page is torn down are not handled by this instance.
        /// </summary>
        public override void Destroy()
        {
            _eventAggregator.GetEvent<FogotPasswordEvent>().Unsubscribe(onFogotPasswordEvent);
            _eventAggregator.GetEvent<ResetPasswordEvent>().Unsubscribe(onResetPasswordEvent);
            // The countdown ends with the page; the app's resume restarts only a timer still set.
            Settings.TimerFogotPassword?.Stop();
            Settings.TimerFogotPassword?.Dispose();
            Settings.TimerFogotPassword = null;
        }
        #endregion

        #region ***Task***
        private Task _task { get; set; }

        #endregion
        #region ***Commands***
        /// <summary>
        /// Goes back with no parameters, unlike a successful reset, which passes username and
        /// password.
        /// </summary>
        public DelegateCommand GoBackCommand { get; }
        /// <summary>
        /// True for the email step, false for the code-and-new-password step. IsResetPassword,
        /// BackgroundLogin, BackgroundText and Isvalid all branch on it.
        /// </summary>
        public bool IsConfirmEmail {
            get
            {
                return _IsConfirmEmail;
            }
            set
            {
                SetProperty(ref _IsConfirmEmail, value, () => { RaisePropertyChanged("IsConfirmEmail"); }, nameof(IsConfirmEmail));
            }
        }
        /// <summary>
        /// Has no field of its own. Setting IsConfirmEmail through its property raises only
        /// IsConfirmEmail, so code that switches steps must raise this name too, as the event
        /// handlers do.
        /// </summary>
        public bool IsResetPassword
        {
            get
            {
                return !IsConfirmEmail;
            }
        }
        /// <summary>
        /// Read-only. It is written by the Email setter and by the e-mail-step submit, which raise
        /// the name themselves.
        /// </summary>
        public string EmailRegisterMsg
        {
            get
            {
                return _EmailRegisterMsg;
            }
        }

        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                // The message below is recomputed on every set, even when SetProperty finds the
                // value unchanged.
                SetProperty(ref _Email, value);
                
                // A length over 50 is reported before the format check. An empty value clears the
                // message instead of showing an error, because the submit handler reports an empty
                // email.
                if (!string.IsNullOrEmpty(_Email))
                {
                    // For example, a 51-character address shows Valid_length_email even if its
                    // format is valid.
                    if (_Email.Length > 50)
                    {
                        _EmailRegisterMsg = TranslateExtension.GetStringTransplated("Valid_length_email");
                    }
                    else if (!_Email.IsValidEmail())
                    {
                        _EmailRegisterMsg = TranslateExtension.GetStringTransplated("Email_is_not_correct_format");
                    }
                    else
                    {
                        _EmailRegisterMsg = "";
                    }
                }
                else
                {
                    _EmailRegisterMsg = "";
                  
                }
                // BackgroundLogin and BackgroundText read _Email, so they must be raised after
                // each change.
                RaisePropertyChanged("EmailRegisterMsg");
                RaisePropertyChanged("BackgroundLogin");
                RaisePropertyChanged("BackgroundText");

            }
        }
        /// <summary>
        /// Grey while the current step's required fields are empty. An empty OTP does not affect
        /// it. Keep it in step with BackgroundText and Isvalid.
        /// </summary>
        public string BackgroundLogin
        {
            get
            {
                if (IsConfirmEmail)
                {
                    if (string.IsNullOrEmpty(_Email))
                    {
                        return "#cccccc";
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_newPassword) ||
                      string.IsNullOrEmpty(_confirmPassword))
                    {
                        return "#cccccc";
                    }
                }
               
                return "#2FA4E7";
            }
        }
        /// <summary>
        /// Text colour paired with BackgroundLogin. The tests are the same, but it returns colour
        /// names instead of hex strings.
        /// </summary>
        public string BackgroundText
        {
            get
            {
                if (IsConfirmEmail)
                {
                    if (string.IsNullOrEmpty(_Email))
                    {
                        return "Gray";
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_newPassword) ||
                     string.IsNullOrEmpty(_confirmPassword))
                    {
                        return "Gray";
                    }
                }

                  return "White";
            }
        }
        /// <summary>
        /// Only emptiness is tested, so a badly formatted or overlong value still passes, and
        /// submit re-checks those cases before sending.
        /// </summary>
        public bool Isvalid
        {
            get
            {
                if (IsConfirmEmail)
                {
                    if (string.IsNullOrEmpty(_Email))
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    if (string.IsNullOrEmpty(_newPassword) ||
                        string.IsNullOrEmpty(_confirmPassword)) { return false; }
                    return true;
                }
            }
        }
        /// <summary>
        /// Set true before each service call. It is set false by an early return on failed
        /// validation or by the event handler that receives the result.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                SetProperty(ref _IsLoading, value);
                // IsLoaded is derived from the same field.
                RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("IsLoaded");
            }
        }
        public bool IsLoaded
        {
            get
            {
                return !_IsLoading;
            }
        }
        public string ThongBaoText
        {
            get { return _ThongBaoText; }
            set
            {
                SetProperty(ref _ThongBaoText, value, () => { RaisePropertyChanged("ThongBaoText"); }, nameof(ThongBaoText));
                // IsConfirmEmailError is derived from this text.
                RaisePropertyChanged("IsConfirmEmailError");
            }
        }
        public string Background
        {
            get { return _Background; }
            set { SetProperty(ref _Background, value, () => { RaisePropertyChanged("Background"); }, nameof(Background)); }
        }
        public string TextColorThongBao
        {
            get { return _TextColorThongBao; }
            set { SetProperty(ref _TextColorThongBao, value, () => { RaisePropertyChanged("TextColorThongBao"); }, nameof(TextColorThongBao)); }
        }
        /// <summary>
        /// SetProperty raises OtpCode, and the callback raises it once more. No other property
        /// reads this field while typing.
        /// </summary>
        public string OtpCode
        {
            get { return _otpCode; }
            set { SetProperty(ref _otpCode, value, () => { RaisePropertyChanged("OtpCode"); }, nameof(OtpCode)); }
        }

        [Obsolete]
        public string NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                SetProperty(ref _newPassword, value);
                // The eye icon for this field is shown only while it has text.
                OnPropertyChanged("IsShowHideIconNewPassword");
                // This live check covers only the length range 6 to 50. The character rule from
                // ValidatePassword is applied on submit.
                if (!string.IsNullOrEmpty(_newPassword))
                {
                    // For example, 5 characters shows Valid_length_password and 6 clears it. 51
                    // shows it again.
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
                RaisePropertyChanged("BackgroundLogin");
                RaisePropertyChanged("BackgroundText");

            }
        }
        /// <summary>
        /// Same live length check as NewPassword. Whether the two values match is compared only on
        /// submit.
        /// </summary>
        [Obsolete]
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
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
                RaisePropertyChanged("BackgroundLogin");
                RaisePropertyChanged("BackgroundText");

            }
        }
        /// <summary>
        /// Used by neither step's validation or submit. It only decides whether IsShowHideIcon
        /// shows the eye icon.
        /// </summary>
        [Obsolete]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                SetProperty(ref _Password, value);
                OnPropertyChanged("IsShowHideIcon");
            }
        }
        public string MatKhauMsg
        {
            get
            {
                return _MatKhauMsg;
            }
        }
        /// <summary>
        /// SetProperty here raises only IsPassword. IsNotPassword and ShowHideIcon refresh only
        /// through the tap command, which raises all three.
        /// </summary>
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
            get
            {
                return !_isPassword;
            }
        }
        /// <summary>
        /// A masked field shows ic_show_eye.png, and an unmasked one shows ic_hide_eye.png.
        /// </summary>
        public string ShowHideIcon
        {
            get
            {
                if (!_isPassword)
                    return "ic_hide_eye.png";
                else
                    return "ic_show_eye.png";
            }
        }
        public bool IsShowHideIcon
        {
            get
            {
                if (!string.IsNullOrEmpty(_Password))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// As with IsPassword, this setter does not raise IsNotNewPassword or
        /// ShowHideIconNewPassword.
        /// </summary>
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
            get
            {
                return !_isNewPassword;
            }
        }
        public string ShowHideIconNewPassword
        {
            get
            {
                if (!_isNewPassword)
                    return "ic_hide_eye.png";
                else
                    return "ic_show_eye.png";
            }
        }
        public bool IsShowHideIconNewPassword
        {
            get
            {
                if (!string.IsNullOrEmpty(_newPassword))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// The setter raises only CountDownResend. GuiLaiMaText and IsDisabledGuiMa are not
        /// refreshed by it, and timer_Tick writes the field directly.
        /// </summary>
        public int CountDownResend
        {
            get
            {
                return _countDownResend;
            }
            set
            {
                SetProperty(ref _countDownResend, value, () => { RaisePropertyChanged("CountDownResend"); }, nameof(CountDownResend));
            }
        }
        /// <summary>
        /// As with IsPassword, this setter does not raise IsNotConfirmPassword or
        /// ShowHideIconConfirmPassword.
        /// </summary>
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
            get
            {
                return !_isConfirmPassword;
            }
        }
        public string ShowHideIconConfirmPassword
        {
            get
            {
                if (!_isConfirmPassword)
                    return "ic_hide_eye.png";
                else
                    return "ic_show_eye.png";
            }
        }
        public bool IsShowHideIconConfirmPassword
        {
            get
            {
                if (!string.IsNullOrEmpty(_confirmPassword))
                    return true;
                else
                    return false;
            }
        }
        public string NewPasswordMsg
        {
            get
            {
                return _NewPasswordMsg;
            }
        }
        public string ConfirmPasswordMsg
        {
            get
            {
                return _ConfirmPasswordMsg;
            }
        }
        public string OtpMsg
        {
            get
            {
                return _otpMsg;
            }
        }
        /// <summary>
        /// Returns true when no countdown is running, and false while seconds remain.
        /// </summary>
        public bool IsDisabledGuiMa
        {
            get
            {
                if (_countDownResend <= 0)
                {
                    return true;
                }
                else return false;
            }
        }
        /// <summary>
        /// For example, with 45 seconds left the text is the "Return_code" string followed by "
        /// (45s)".
        /// </summary>
        public string GuiLaiMaText
        {
            get
            {
                if (_countDownResend <= 0)
                {
                    return TranslateExtension.GetStringTransplated("Return_code");
                }
                else return TranslateExtension.GetStringTransplated("Return_code") + " (" + _countDownResend.ToString() + "s)";

            }
        }
        /// <summary>
        /// True whenever the banner text is non-empty, whatever colours are set.
        /// </summary>
        public bool IsConfirmEmailError
        {
            get
            {
                return !string.IsNullOrEmpty(_ThongBaoText);
            }
        }
        public ICommand ShowHideTapCommand { get; }
        public ICommand ShowHideTapNewPasswordCommand { get; }
        public ICommand ShowHideTapConfirmPasswordCommand { get; }
        async void OnBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }



        public DelegateCommand GuiMaXacNhanCommand { get; }
        [Obsolete]
        void OnGuiMaXacNhanCommandExecuted()
        {
            // At the code step a resend asks for a new code for the same e-mail.
            if (IsResetPassword && !string.IsNullOrEmpty(_Email))
            {
                IsLoading = true;
                // Not awaited. The FogotPasswordEvent handler clears IsLoading, and a successful
                // reply there restarts the countdown for the new code.
                _authenticationService.ForgotPasswordWithOTPAsync(_Email.Trim());
                return;
            }
            // At the e-mail step, or when no e-mail is stored, the full submit path runs and
            // validates before anything is sent.
            OnXacNhanCommandExecuted();
        }





        public DelegateCommand XacNhanCommand { get; }
        /// <summary>
        /// Submit handler for both steps. IsLoading is set before the detailed checks, so every
        /// early return clears it. After a service call it stays set until the matching event
        /// handler clears it.
        /// </summary>
        [Obsolete]
        async void OnXacNhanCommandExecuted()
        {
            // This is the same condition that greys the button. The email step needs a non-empty
            // email, and the reset step needs both passwords. The OTP is checked further down.
            if (!Isvalid){
                return;
            }
            IsLoading = true;
           
            if (IsConfirmEmail)
            {
                // Isvalid has already rejected an empty e-mail, so in practice this branch catches
                // lengths over 50.
                if (string.IsNullOrEmpty(Email) || (!string.IsNullOrEmpty(Email) && Email.Length > 50))
                {
                    IsLoading = false;
                    _EmailRegisterMsg = TranslateExtension.GetStringTransplated("Valid_length_email");
                    RaisePropertyChanged("EmailRegisterMsg");
                    return;
                }
                // The Email setter has already set the format message, so only the notification is
                // repeated here.
                if (!_Email.IsValidEmail())
                {
                    IsLoading = false;
                    RaisePropertyChanged("EmailRegisterMsg");
                    return;
                }
                _EmailRegisterMsg = "";
                RaisePropertyChanged("EmailRegisterMsg");

                // The email is trimmed before it is sent.
                await _authenticationService.ForgotPasswordWithOTPAsync(_Email.Trim());

            }
            else
            {
                // Every field is checked without returning early, so each one shows its own
                // message after a single submit. isSuccess gathers the outcome.
                bool isSuccess = true;
                // While typing, only the length range 6 to 50 is checked. ValidatePassword runs
                // only here, on submit.
                if (string.IsNullOrEmpty(NewPassword) || (!string.IsNullOrEmpty(NewPassword) && (NewPassword.Length < 6 || NewPassword.Length > 50)))
                {
                    _NewPasswordMsg = TranslateExtension.GetStringTransplated("Valid_length_password");
                    isSuccess = false;
                }
                else if (!_newPassword.ValidatePassword())
                {
                    _NewPasswordMsg = TranslateExtension.GetStringTransplated("Valid_password");
                    isSuccess = false;
                }
                else
                {
                    _NewPasswordMsg = "";
                }
                // Same checks as the new password, so both fields can show errors after one
                // submit.
                if (string.IsNullOrEmpty(ConfirmPassword) || (!string.IsNullOrEmpty(ConfirmPassword) && (ConfirmPassword.Length < 6 || ConfirmPassword.Length > 50)))
                {
                    _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Valid_length_password");
                    isSuccess = false;
                }
               
                else if (!_confirmPassword.ValidatePassword())
                {
                    _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Valid_password");
                    isSuccess = false;
                }
                else
                {
                    _ConfirmPasswordMsg = "";
                }
                
                // Leading and trailing spaces are ignored in the comparison, in line with the
                // trimmed value sent to the service. Both fields are non-empty here because
                // Isvalid returned early otherwise, so Trim never meets null.
                if (_newPassword.Trim() != _confirmPassword.Trim())
                {
                    // This overwrites any length or rule message set just above for the confirm
                    // field, so a mismatch is the message shown. For example, "abc123 " and
                    // "abc123" count as equal.
                    _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Register_password_message");
                    isSuccess = false;
                }

                // Only emptiness is checked here, and the code's content is left to the service.
                if (string.IsNullOrEmpty(_otpCode))
                {
                    _otpMsg = TranslateExtension.GetStringTransplated("OTP_message");
                    RaisePropertyChanged("OtpMsg");
                    isSuccess = false;
                }
                else
                {
                    _otpMsg = "";
                    RaisePropertyChanged("OtpMsg");
                }
               
                // Raised once, after all checks, so both password messages update together.
                RaisePropertyChanged("NewPasswordMsg");
                RaisePropertyChanged("ConfirmPasswordMsg");
                
                if (!isSuccess)
                {
                    IsLoading = false;
                    return;
                }
                HidenKeyboard();
                // Sends the e-mail from the first step and the new password, both trimmed, with
                // the code as typed. The outcome comes back through ResetPasswordEvent.
                await _authenticationService.RessetPasswordUseOTPAsync(_Email.Trim(), _otpCode, _newPassword.Trim());
            }
        }
        #endregion


        #region*** Subscribe***

        /// <summary>
        /// Handles the result of the email step. Fields are written directly, and every dependent
        /// property is raised together at the end, so step, message and colours change in one pass.
        /// Every path except a successful ForgotPasswordResult keeps the screen on the email step
        /// with error colours, or returns it there.
        /// </summary>
        private void onFogotPasswordEvent(BackGrndMsg msg)
        {
            // An ERROR code, or data that is not a ForgotPasswordResult, shows msg.Message. A
            // failed result shows result.Msg instead.
            if(msg.Code != "ERROR")
            {
                if (msg.Data is ForgotPasswordResult result)
                {
                    if (result.Success)
                    {
                        _ThongBaoText = TranslateExtension.GetStringTransplated("Confirm_Password_mes2");
                        // OTP_Time is treated as minutes and the countdown runs in seconds. For
                        // example, OTP_Time 2 gives 120.
                        _countDownResend = result.OTP_Time * 60;

                        _Background = "#dff0d8";
                        _IsConfirmEmail = false;
                        _TextColorThongBao = "#3c763d";


                        
                        // The timer is kept in Settings rather than on this instance, and a new
                        // one is created on every successful request. An interval of 1000 ms gives
                        // one tick per second of countdown.
                        // A resend replaces the running countdown rather than adding a second one.
                        Settings.TimerFogotPassword?.Stop();
                        Settings.TimerFogotPassword?.Dispose();
                        Settings.TimerFogotPassword = new System.Timers.Timer();
                        Settings.TimerFogotPassword.Elapsed += new ElapsedEventHandler(timer_Tick);
                        Settings.TimerFogotPassword.Interval = 1000;
                        Settings.TimerFogotPassword.Enabled = true;
                        Settings.TimerFogotPassword.Start();

                    }
                    else
                    {
                        // With the count at zero, a timer still running stops itself on its next
                        // tick.
                        _countDownResend = 00;
                        _IsConfirmEmail = true;
                        _ThongBaoText = result.Msg;
                        _Background = "#f2dede";
                        _TextColorThongBao = "#a94442";
                    }

                }
                else
                {
                    // This path and the ERROR path leave _countDownResend as it was.
                    _IsConfirmEmail = true;
                    _ThongBaoText = msg.Message;
                    _Background = "#f2dede";
                    _TextColorThongBao = "#a94442";
                }


            }
            else
            {
                _IsConfirmEmail = true;
                _ThongBaoText = msg.Message;
                _Background = "#f2dede";
                _TextColorThongBao = "#a94442";


            }
            // GuiLaiMaText and IsDisabledGuiMa are not raised here. After a success they refresh
            // on the first timer tick.
            IsLoading = false;
            RaisePropertyChanged("BackgroundLogin");
            RaisePropertyChanged("BackgroundText");
            RaisePropertyChanged("IsResetPassword");
            RaisePropertyChanged("IsConfirmEmail");
            RaisePropertyChanged("ThongBaoText");
            RaisePropertyChanged("IsConfirmEmailError");
            RaisePropertyChanged("Background");
            RaisePropertyChanged("TextColorThongBao");
        }
        /// <summary>
        /// Handles the result of the reset step. On success it shows an alert and then goes back
        /// with the credentials. On failure it shows the service message with error colours, and
        /// the screen stays on the code step because _IsConfirmEmail is not changed.
        /// </summary>
        [Obsolete]
        private async void onResetPasswordEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (msg.Data is ResetPasswordResult result)
                {
                    if (result.Success)
                    {
                        await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                           TranslateExtension.GetStringTransplated("Password_changed_successfully"),
                          TranslateExtension.GetStringTransplated("Close"));
                        // The previous page receives these values to prefill its fields.
                        NavigationParameters param = new NavigationParameters();
                        // These are the property values as typed, not the trimmed values sent to
                        // the service.
                        param.Add("username", Email);
                        param.Add("password", NewPassword);
                        await _navigationService.GoBackAsync(param);
                     
                        
                    }
                    else
                    {
                      
                        // Data that is not a ResetPasswordResult under a non-ERROR code leaves the
                        // banner text unchanged. The colours below are still applied.
                        _ThongBaoText = result.Msg;
                    }
                }
            }
            else
            {
                _ThongBaoText = msg.Message;
            }
            // Runs on every path, including after the navigation on success.
            _Background = "#f2dede";
            _TextColorThongBao = "#a94442";
            IsLoading = false;
 

            RaisePropertyChanged("IsResetPassword");
            RaisePropertyChanged("IsConfirmEmail");
            RaisePropertyChanged("ThongBaoText");
            RaisePropertyChanged("IsConfirmEmailError");
            RaisePropertyChanged("Background");
            RaisePropertyChanged("TextColorThongBao");
        }
        #endregion

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread, so the count and its bound
        /// texts change on the UI thread. Each tick removes one second. The tick after the count
        /// reaches zero stops the timer that raised it, so from 120 it stops on the 121st tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // The check and the decrement both run inside the main-thread callback. They therefore
            // share the UI thread with the event handlers that reset the same field.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_countDownResend > 0)
                {
                    // For example, on the tick from 1 to 0 GuiLaiMaText loses its seconds suffix
                    // and IsDisabledGuiMa becomes true. The following tick takes the else branch.
                    _countDownResend -= 1;
                    RaisePropertyChanged("GuiLaiMaText");
                    RaisePropertyChanged("IsDisabledGuiMa");
                }
                else
                {
                    // The timer is stopped but not disposed or cleared from Settings. Destroy and
                    // the next successful request do that.
                    RaisePropertyChanged("IsDisabledGuiMa");
                    ((Timer)sender).Stop();
                }
            });
        }
    }
}
