/*
 * Backs an update prompt page that shows the current and store versions, both read once at
 * construction. Navigation supplies a tracking_url, which the TaiUngDung command passes to the
 * platform's IAssemblyInfoService to open the store before it ends the app.
 */
using Infra.Common.Helpers;
using Infra.Common.Services;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Diagnostics;
using Xamarin.Forms;
using static Infra.Common.Helpers.Settings;

namespace Infra.Common.Form.ViewModels
{
    public class UpdateVersionViewModel : BaseViewModel
    {
        public string OldVersion { get; set; }
        public string NewVersion { get; set; }
        public DelegateCommand TaiUngDungCommand { get; }

        string tracking_url = "";

        public UpdateVersionViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            OldVersion = CurrentVersion;
            NewVersion = AppStoreVersion;        
            TaiUngDungCommand = new DelegateCommand(TaiUngDungCommandExecuted);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // This must be set before the command runs; if the key is missing the value is null,
            // and the command then skips opening the store.
            tracking_url = parameters.GetValue<string>("tracking_url");           

            base.OnNavigatedTo(parameters);
        }

        private void TaiUngDungCommandExecuted()
        {
            if (!string.IsNullOrEmpty(tracking_url))
            {
                DependencyService.Get<IAssemblyInfoService>().OpenAppStore(tracking_url);
            }

            // This runs whether or not a URL was set, so the app ends in every case.
            var process = Process.GetCurrentProcess();
            process.Kill();            
        }
    }
}
