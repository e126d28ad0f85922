namespace Infra.Common.Helpers
{
    /// <summary>
    /// Version information filled by IAssemblyInfoService.IsLatestVersion: the installed version,
    /// the version in the app store and the store page to open. UpdateVersionURL stays null until a
    /// store check has found a version.
    /// </summary>
    public static class Settings
    {
        public static string CurrentVersion { get; set; }
        public static string AppStoreVersion { get; set; }
        public static string UpdateVersionURL { get; set; }
    }
}
