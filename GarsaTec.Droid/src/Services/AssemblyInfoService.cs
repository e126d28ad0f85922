using System;
using Android.Content.PM;
using GarsaTec.Common.Dto;
using Infra.Common.Droid.Services;
using Infra.Common.Services;
using Modules.Authentication.Adapter;
using Xamarin.Forms;
using Settings = Infra.Common.Helpers.Settings;

[assembly: Dependency(typeof(AssemblyInfoService))]
namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// The installed app's version (from its package) and the store.
    /// </summary>
    public class AssemblyInfoService : IAssemblyInfoService
    {
        public string GetAssemblyVersion()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.None).VersionName;
        }

        /// <summary>
        /// Compares the installed version with the versions the booking system's settings give: the
        /// store's version and the oldest one still served. Only when the store has a newer version is
        /// UpdateVersionURL set (the package's page in the store); the update is required when the
        /// installed version is older than the oldest one served. Blocks while the settings are asked
        /// for, so it runs off the main thread.
        /// </summary>
        public bool IsLatestVersion()
        {
            Settings.CurrentVersion = GetAssemblyVersion();
            var response = DatabaseApiAdapter.GetSetingDataAsync(new SettingInput
            {
                ClientTime = DateTime.Now,
                CurrentAppVersion = Settings.CurrentVersion,
                CurrentDataVersion = "",
                Platform = "Android"
            }).GetAwaiter().GetResult();
            if (response.StatusCode != 0 || response.Data == null
                || !Version.TryParse(Settings.CurrentVersion, out var current) || !Version.TryParse(response.Data.AppStoreVersion, out var store))
            {
                return false;
            }
            Settings.AppStoreVersion = response.Data.AppStoreVersion;
            if (current >= store)
            {
                return false;
            }
            Settings.UpdateVersionURL = "market://details?id=" + Android.App.Application.Context.PackageName;
            return Version.TryParse(response.Data.MinAppVersion, out var oldest) && current < oldest;
        }

        public void OpenAppStore(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                Device.OpenUri(new Uri(url));
            }
        }
    }
}
