/*
 * Validates the form locally, sends it through RegisterMember and, on success, opens
 * ConfirmRegisterMember with the e-mail, the password and the code's lifetime. The confirm page's
 * "ConfirmRegisterMemberSuccess" message only sets a flag. The alert and the closing happen in
 * OnNavigatedTo, when the user comes back to this page. The subscription belongs to this instance
 * and is dropped in Destroy.
 */
using System;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using Infra.Common.ViewModels;
using Infra.Common.Form.Helpers;
using GarsaTec.Authentication.Services;
using GarsaTec.Authentication.Models;

namespace GarsaTec.Authentication.ViewModels
{
    /// <summary>
    /// New account: name, phone, e-mail and password. The server sends a one-time code to the
    /// e-mail, which ConfirmRegisterMember takes; once confirmed, this page says so and closes.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
        /// <summary>
        /// Used when the server does not say how long the code stays valid.
        /// </summary>
        private const int DefaultOtpMinutes = 5;

        private IAuthenticationService _authenticationService { get; }
        private IPageDialogService _pageDialogService { get; }
        private string _HoTen;
        private string _Mobile;
        private string _Email;
        private string _Password;
        private string _ConfirmPassword;
        /// <summary>
        /// These three have read-only properties, so each change must be announced by hand in
        /// OnRegisterCommandExecuted.
        /// </summary>
        private string _EmailMsg;
        private string _PasswordMsg;
        private string _ConfirmPasswordMsg;
        private string _Message;
        private bool _IsLoading;
        /// <summary>
        /// Set by the MessagingCenter callback and read once in OnNavigatedTo, which resets it so
        /// the alert is not shown twice.
        /// </summary>
        private bool _IsConfirmed;

        public RegisterViewModel(INavigationService navigationService
            , IAuthenticationService authenticationService
            , IPageDialogService pageDialogService
            ) : base(navigationService)
        {
            _authenticationService = authenticationService;
            _pageDialogService = pageDialogService;

            BackCommand = new DelegateCommand(OnBackCommandExecuted);
            RegisterCommand = new DelegateCommand(OnRegisterCommandExecuted);

            // MessagingCenter matches on both the message name and the sender type, so only a
            // ConfirmRegisterMemberViewModel sending this name sets the flag.
            MessagingCenter.Subscribe<ConfirmRegisterMemberViewModel>(this, "ConfirmRegisterMemberSuccess", (sender) =>
            {
                _IsConfirmed = true;
            });
        }

        public string HoTen
        {
            get { return _HoTen; }
            set { SetProperty(ref _HoTen, value); }
        }

        public string Mobile
        {
            get { return _Mobile; }
            set { SetProperty(ref _Mobile, value); }
        }

        public string Email
        {
            get { return _Email; }
            // Background depends on Email and both passwords, so each of those three setters
            // raises it.
            set { SetProperty(ref _Email, value); RaisePropertyChanged(nameof(Background)); }
        }

        public string Password
        {
            get { return _Password; }
            set { SetProperty(ref _Password, value); RaisePropertyChanged(nameof(Background)); }
        }

        public string ConfirmPassword
        {
            get { return _ConfirmPassword; }
            set { SetProperty(ref _ConfirmPassword, value); RaisePropertyChanged(nameof(Background)); }
        }

        public string EmailMsg => _EmailMsg;
        public string PasswordMsg => _PasswordMsg;
        public string ConfirmPasswordMsg => _ConfirmPasswordMsg;

        public string Message
        {
            get { return _Message; }
            set { SetProperty(ref _Message, value); RaisePropertyChanged(nameof(IsShowMessage)); }
        }

        public bool IsShowMessage => !string.IsNullOrEmpty(_Message);

        public bool IsLoading
        {
            get { return _IsLoading; }
            set { SetProperty(ref _IsLoading, value); RaisePropertyChanged(nameof(IsLoaded)); }
        }

        public bool IsLoaded => !_IsLoading;

        /// <summary>
        /// Grey until the e-mail and both passwords are filled.
        /// </summary>
        public string Background
        {
            // RegisterCommand has no CanExecute, so the grey colour does not disable the button;
            // the checks in OnRegisterCommandExecuted decide.
            get { return string.IsNullOrEmpty(_Email) || string.IsNullOrEmpty(_Password) || string.IsNullOrEmpty(_ConfirmPassword) ? "#cccccc" : "#2FA4E7"; }
        }

        public DelegateCommand BackCommand { get; }
        async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }

        public DelegateCommand RegisterCommand { get; }
        async void OnRegisterCommandExecuted()
        {
            // Taps while a registration call is running are ignored.
            if (_IsLoading)
            {
                return;
            }
            // All three fields are checked before returning, so every error message shows at once
            // rather than one per tap.
            bool isValid = true;
            var email = _Email?.Trim();
            // Length is measured after trimming; null, empty or over 50 characters give the same
            // length message, and the format check runs only on lengths in range.
            if (string.IsNullOrEmpty(email) || email.Length > 50)
            {
                _EmailMsg = TranslateExtension.GetStringTransplated("Valid_length_email");
                isValid = false;
            }
            else if (!email.IsValidEmail())
            {
                _EmailMsg = TranslateExtension.GetStringTransplated("Email_is_not_correct_format");
                isValid = false;
            }
            else
            {
                _EmailMsg = "";
            }

            // The trimmed password is the one checked, sent and passed on, so spaces typed at
            // either end are not part of the account's password; 6 to 50 characters pass the
            // length check.
            var password = _Password?.Trim();
            if (string.IsNullOrEmpty(password) || password.Length < 6 || password.Length > 50)
            {
                _PasswordMsg = TranslateExtension.GetStringTransplated("Valid_length_password");
                isValid = false;
            }
            else if (!password.ValidatePassword())
            {
                _PasswordMsg = TranslateExtension.GetStringTransplated("Valid_password");
                isValid = false;
            }
            else
            {
                _PasswordMsg = "";
            }

            // This comparison runs even when the password check failed; a null password equals a
            // null confirmation and clears this message, while the length message still blocks the
            // form.
            if (password != _ConfirmPassword?.Trim())
            {
                _ConfirmPasswordMsg = TranslateExtension.GetStringTransplated("Register_password_message");
                isValid = false;
            }
            else
            {
                _ConfirmPasswordMsg = "";
            }
            // The three message properties have no setters, so the view learns of the new texts
            // only through these calls.
            RaisePropertyChanged(nameof(EmailMsg));
            RaisePropertyChanged(nameof(PasswordMsg));
            RaisePropertyChanged(nameof(ConfirmPasswordMsg));
            // Clears an earlier server message on every tap, valid or not.
            Message = "";
            if (!isValid)
            {
                return;
            }

            IsLoading = true;
            HidenKeyboard();
            // The confirmation is sent as the password itself, since the two were compared above.
            var info = await _authenticationService.RegisterMember(new RegisterModel
            {
                Email = email,
                Password = password,
                ConfirmPassword = password,
                DisplayName = _HoTen?.Trim(),
                Phone = _Mobile?.Trim()
            });
            // Cleared before the result is looked at, so both the error path and the navigation
            // leave the page idle.
            IsLoading = false;
            if (info == null || !string.IsNullOrEmpty(info.error_description))
            {
                Message = info?.error_description;
                return;
            }

            var param = new NavigationParameters();
            param.Add("Email", email);
            param.Add("password", password);
            // A reply with an OTP_Time of zero or less gives the confirm page 5 minutes.
            param.Add("otptime", info.OTP_Time > 0 ? info.OTP_Time : DefaultOtpMinutes);
            // Relative navigation pushes the confirm page on top, so this page stays in the stack
            // and gets OnNavigatedTo when the user returns.
            await _navigationService.NavigateAsync("ConfirmRegisterMember", param);
        }

        /// <summary>
        /// Back from a successful confirmation: the account is ready, so this page closes.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from the confirm page without the flag set does nothing.
            if (_IsConfirmed)
            {
                _IsConfirmed = false;
                await _pageDialogService.DisplayAlertAsync(TranslateExtension.GetStringTransplated("Notification"),
                    TranslateExtension.GetStringTransplated("Register_success"), TranslateExtension.GetStringTransplated("Close"));
                // The alert is awaited first, so the page closes only after the user dismisses it.
                await GoBackAsync();
            }
        }

        public override void Destroy()
        {
            // Removes the subscription made in the constructor for this instance.
            MessagingCenter.Unsubscribe<ConfirmRegisterMemberViewModel>(this, "ConfirmRegisterMemberSuccess");
        }
    }
}
