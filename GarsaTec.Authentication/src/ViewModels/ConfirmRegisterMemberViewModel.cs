/*
 * Handles the e-mail confirmation step after registration: the user types a one-time code, may
 * request a new one after a countdown, and the result comes back through
 * ConfirmRegisterMemberEvent. OnNavigatedTo, on first arrival only, takes the e-mail, password and
 * code lifetime in minutes, sets the countdown in seconds and starts a one-second
 * System.Timers.Timer. timer_Tick moves each tick to the main thread and counts down, which drives
 * the resend text and the enabled state. Confirming starts ConfirmEmailUseOTPAsync without
 * awaiting it; onConfirmRegisterMemberEvent shows the result and clears IsLoading. Destroy
 * unsubscribes and disposes the timer.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using Prism.Events;
using Infra.Common.ViewModels;
using GarsaTec.Authentication.Services;
using GarsaTec.Authentication.Models;
using GarsaTec.Common.Helpers;
using GarsaTec.Authentication.Events;
using MonkeyCache;
using Infra.Common.Events;
using Infra.Common.Form.Helpers;
using Infra.Common.Form.Models;

namespace GarsaTec.Authentication.ViewModels
{
    public class ConfirmRegisterMemberViewModel : BaseViewModel
    {
        /// <summary>
        /// Seconds left before a new code may be requested; zero or less means the resend is
        /// available.
        /// </summary>
        private int _countDownResend;
        private string _email;
        private string _password;
        private string _otpCode;
        private bool _IsLoading;
        /// <summary>
        /// The confirmation call in flight; a new one starts only when this is null or completed.
        /// </summary>
        private Task _task;
        private IAuthenticationService _authenticationService { get; }
        private IPageDialogService _pageDialogService { get; }
        private IEventAggregator _eventAggregator { get; }
        public ConfirmRegisterMemberViewModel(INavigationService navigationService
            , IAuthenticationService authenticationService
            , IEventAggregator eventAggregator
            , IPageDialogService pageDialogService
             ) : base(navigationService)
        {
            _eventAggregator  = eventAggregator;
            _authenticationService = authenticationService;
            _countDownResend = 0;
            _IsLoading = false;
            _pageDialogService = pageDialogService;
            BackCommand = new DelegateCommand(OnBackCommandExecuted);
            XacNhanCommand = new DelegateCommand(OnXacNhanCommandExecuted);
            GuiMaXacNhanCommand = new DelegateCommand(OnGuiMaXacNhanCommandExecuted);
            _eventAggregator.GetEvent<ConfirmRegisterMemberEvent>().Subscribe(onConfirmRegisterMemberEvent, ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only a fresh navigation reads the parameters and starts the timer, so returning to
            // this page from another one does not restart the countdown.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _email = parameters.GetValue<string>("Email");
                _password = parameters.GetValue<string>("password");
                var otptime = parameters.GetValue<int>("otptime");
                _otpTime = otptime;
                // The lifetime arrives in minutes and the countdown runs in seconds, e.g. otptime
                // 3 gives 180 ticks.
                _countDownResend = otptime * 60;
                _timer = new System.Timers.Timer();
                _timer.Elapsed += timer_Tick;
                _timer.Interval = 1000;
                _timer.Enabled = true;
                _timer.Start();
                // Expiry shown to the user, computed from the local clock at arrival.
                _timeOut = DateTime.Now.AddMinutes(otptime);
                RaisePropertyChanged(nameof(TimeOutText));
                RaisePropertyChanged(nameof(Email));
                RaisePropertyChanged(nameof(Password));
            }


        }
        #region Properties
        private bool _isClickedXacNhan { get; set; }
        /// <summary>
        /// Set while a resend is awaited so repeated taps are ignored until the server answers.
        /// </summary>
        private bool _isSendMaXacNhan { get; set; }
        private System.Timers.Timer _timer { get; set; }
        private int _otpTime { get; set; }
        private DateTime _timeOut { get; set; }
        
        public int CountDownResend
        {
            get { return _countDownResend; }
            set
            {
                SetProperty(ref _countDownResend, value, ()=> 
                {
                    RaisePropertyChanged(nameof(CountDownResend));
                });
            }
        }
        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value, () =>
                {
                    RaisePropertyChanged("Email");
                });
            }
        }
        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value, () =>
                {
                    RaisePropertyChanged("Password");
                });
            }
        }
        public string OtpCode
        {
            get { return _otpCode; }
            set
            {
                SetProperty(ref _otpCode, value, () =>
                {
                    // Also raises the button colours below, since they depend on whether a code
                    // has been entered.
                    RaisePropertyChanged("OtpCode");
                });
                this.RaisePropertyChanged("BackgroundConfirm");
                this.RaisePropertyChanged("BackgroundConfirmText");
            }
        }
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                SetProperty(ref _IsLoading, value);
                RaisePropertyChanged(nameof(IsLoading));
                RaisePropertyChanged(nameof(IsLoaded));
            }
        }

        public bool IsLoaded
        {
            get { return !_IsLoading; }
        }

        public string BackgroundConfirm
        {
            get { return string.IsNullOrEmpty(_otpCode) ? "#cccccc" : "#2FA4E7"; }
        }

        public string BackgroundConfirmText
        {
            get { return string.IsNullOrEmpty(_otpCode) ? "Gray" : "White"; }
        }

        public string TimeOutText
        {
            get
            {
                // Shows the expiry as 24-hour time followed by day/month/year.
                return _timeOut.ToString("HH:mm dd/MM/yyyy");
            }
        }

        public string GuiLaiMaText
        {
            get {
                // While counting, the remaining seconds are appended, e.g. 45 gives the translated
                // text plus " (45s)"; at zero or below the plain text is shown.
                return _countDownResend <= 0 ? TranslateExtension.GetStringTransplated("Return_code") 
                    : TranslateExtension.GetStringTransplated("Return_code") + " (" + _countDownResend.ToString() + "s)"; }
        }
        public bool IsDisabledGuiMa
        {
            // True once the countdown has reached zero or below.
            get { return _countDownResend <= 0 ? true : false; }
        }
        #endregion

        #region Action
        public DelegateCommand XacNhanCommand { get; }
        async void OnXacNhanCommandExecuted()
        {
            // An empty code only shows an alert; the call below is not made.
            if (string.IsNullOrEmpty(_otpCode))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("OTP_message"), 
                    TranslateExtension.GetStringTransplated("Agree"));
                IsLoading = false;
                return;
            }
            this.IsLoading = true;
            // Leaves IsLoading set after starting the call; onConfirmRegisterMemberEvent clears it
            // when the result arrives.
            if (_task == null || (_task != null && _task.IsCompleted)) {
                 _task = _authenticationService.ConfirmEmailUseOTPAsync(_email, _otpCode, _password);
            }
            
        }

        /// <summary>
        /// Resends the code: the account is registered again with the same e-mail and password,
        /// which the server answers with a new code, and the countdown starts over.
        /// </summary>
        public DelegateCommand GuiMaXacNhanCommand { get; }
        async void OnGuiMaXacNhanCommandExecuted()
        {
            // Both the flag and IsLoading are reset right after the await, before the result is
            // checked, so an error answer leaves the button ready again.
            if (_isSendMaXacNhan)
            {
                return;
            }
            _isSendMaXacNhan = true;
            IsLoading = true;
            var info = await _authenticationService.RegisterMember(new RegisterModel { Email = _email, Password = _password, ConfirmPassword = _password });
            IsLoading = false;
            _isSendMaXacNhan = false;
            if (!string.IsNullOrEmpty(info.error_description))
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated(info.error_description), TranslateExtension.GetStringTransplated("Agree"));
                return;
            }
            // A missing or zero OTP_Time keeps the previous lifetime, so the countdown is never
            // reset to zero by a reply without one.
            if (info.OTP_Time > 0)
            {
                _otpTime = info.OTP_Time;
            }
            // Writes the backing fields directly, e.g. a 5-minute lifetime sets 300 seconds, then
            // raises the dependent texts by hand.
            _countDownResend = _otpTime * 60;
            _timeOut = DateTime.Now.AddMinutes(_otpTime);
            RaisePropertyChanged(nameof(TimeOutText));
            RaisePropertyChanged(nameof(GuiLaiMaText));
            RaisePropertyChanged(nameof(IsDisabledGuiMa));
            // A resend answered after the page has closed finds no timer to restart.
            _timer?.Start();
        }

        public DelegateCommand BackCommand { get; }
        async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }
        #endregion

        #region Subscribe and destroy
        public override void Destroy()
        {
            _otpCode = null;
            _eventAggregator.GetEvent<ConfirmRegisterMemberEvent>().Unsubscribe(onConfirmRegisterMemberEvent);
            _timer?.Stop();
            _timer?.Dispose();
            _timer = null;
        }
        async void onConfirmRegisterMemberEvent(BackGrndMsg msg)
        {
            // A non-"ERROR" message whose Data is a ResetPasswordResult is the only path to
            // success: it notifies MessagingCenter subscribers and leaves the page. A failed
            // result with no Msg shows nothing; other data or an "ERROR" code shows the generic
            // error text.
            if (msg != null && msg.Code != "ERROR")
            {
                if (msg.Data is ResetPasswordResult result)
                {
                    if (result.Success)
                    {
                        MessagingCenter.Send(this, "ConfirmRegisterMemberSuccess");
                        await GoBackAsync();
                    }
                    else if (string.IsNullOrEmpty(result.Msg) == false)
                    {
                        await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                        TranslateExtension.GetStringTransplated(result.Msg), TranslateExtension.GetStringTransplated("Agree"));
                    }
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("Có lỗi khi trong quá trình xử lý!"), TranslateExtension.GetStringTransplated("Agree"));
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"), TranslateExtension.GetStringTransplated("Có lỗi khi trong quá trình xử lý!"), TranslateExtension.GetStringTransplated("Agree"));
            }
            // Reached on every branch, ending the loading state started by
            // OnXacNhanCommandExecuted.
            IsLoading = false;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Elapsed fires off the UI thread, so the decrement and notifications are posted to
            // the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_countDownResend > 0)
                {
                    this._countDownResend--;
                    RaisePropertyChanged(nameof(this.GuiLaiMaText));
                    RaisePropertyChanged(nameof(this.IsDisabledGuiMa));
                }
                else
                {
                    // At zero the texts are raised once more so the resend button shows as
                    // available, and the timer stops until a resend starts it again.
                    RaisePropertyChanged(nameof(this.GuiLaiMaText));
                    RaisePropertyChanged(nameof(this.IsDisabledGuiMa));
                    _timer?.Stop();
                }
            });
        }
        #endregion
    }
}
