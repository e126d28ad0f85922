using System;
using Android.Content.PM;
using Infra.Common.Droid.Services;
using Infra.Common.Services;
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
        /// No app store answers on this device, so the store's version stays unknown: UpdateVersionURL stays
        /// null and no update is required.
        /// </summary>
        public bool IsLatestVersion()
        {
            Settings.CurrentVersion = GetAssemblyVersion();
            return false;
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
