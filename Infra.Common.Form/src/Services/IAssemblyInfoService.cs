namespace Infra.Common.Services
{
    /// <summary>
    /// Platform service for the app version and the app store.
    /// </summary>
    public interface IAssemblyInfoService
    {
        /// <summary>
        /// Reads the installed version and the store version into Helpers.Settings (CurrentVersion,
        /// AppStoreVersion, UpdateVersionURL). The caller publishes the result as
        /// UpdateAppVersion(RequireUpdate), so it returns true only when an update is required.
        /// </summary>
        bool IsLatestVersion();

        /// <summary>
        /// Installed version of the app, e.g. "1.0.3".
        /// </summary>
        string GetAssemblyVersion();

        /// <summary>
        /// Opens the app's page in the store.
        /// </summary>
        void OpenAppStore(string url);
    }
}
