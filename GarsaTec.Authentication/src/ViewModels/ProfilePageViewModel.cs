/*
 * Fills three bound fields from Settings.Current.UserProfile, once in the constructor and again on
 * every navigation to the page, so a profile built after sign-in shows without a new view model.
 */
using Infra.Common.ViewModels;
using GarsaTec.Common.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace GarsaTec.Authentication.ViewModels
{
    /// <summary>
    /// Read-only account details of the signed-in user, taken from the saved profile.
    /// </summary>
    public class ProfilePageViewModel : BaseViewModel
    {
        private string _HoTen;
        private string _Mobile;
        private string _Email;

        public ProfilePageViewModel(INavigationService navigationService) : base(navigationService)
        {
            BackCommand = new DelegateCommand(OnBackCommandExecuted);
            // This first load gives the fields values before OnNavigatedTo runs.
            LoadProfile();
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
            set { SetProperty(ref _Email, value); }
        }

        public DelegateCommand BackCommand { get; }
        async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            LoadProfile();
        }

        /// <summary>
        /// Without a profile the name falls back to the account's full name.
        /// </summary>
        private void LoadProfile()
        {
            var profile = Settings.Current?.UserProfile;
            // A profile with an empty TenNV, or no profile at all, shows UserFullName; with no
            // profile, Mobile and Email stay null.
            HoTen = string.IsNullOrEmpty(profile?.TenNV) ? Settings.Current?.UserFullName : profile.TenNV;
            Mobile = profile?.DienThoai;
            Email = profile?.Email;
        }
    }
}
