// Stand-in for the Plugin.DeviceInfo package: the id of this install, made once and kept in the app's data folder.
using System;
using System.IO;
using System.Threading;

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        /// <summary>Stays the same for this install (user and data folder) across starts.</summary>
        string Id { get; }
    }

    public static class CrossDeviceInfo
    {
        static readonly Lazy<IDeviceInfo> s_current = new Lazy<IDeviceInfo>(() => new DeviceInfoImplementation(), LazyThreadSafetyMode.ExecutionAndPublication);

        public static IDeviceInfo Current => s_current.Value;
    }

    internal class DeviceInfoImplementation : IDeviceInfo
    {
        public string Id { get; } = LoadOrCreateId();

        // The app's data folder: MONKEYCACHE_DIR if set (as for the app's cache), else local application data.
        static string LoadOrCreateId()
        {
            var fresh = Guid.NewGuid().ToString("N").Substring(0, 16);
            try
            {
                var dir = Environment.GetEnvironmentVariable("MONKEYCACHE_DIR");
                if (string.IsNullOrWhiteSpace(dir))
                    dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrWhiteSpace(dir))
                    return fresh;
                var path = Path.Combine(dir, "Plugin.DeviceInfo", "device-id");
                if (File.Exists(path))
                {
                    var saved = File.ReadAllText(path).Trim();
                    if (saved.Length > 0)
                        return saved;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, fresh);
                return fresh;
            }
            catch (IOException)
            {
                return fresh;
            }
            catch (UnauthorizedAccessException)
            {
                return fresh;
            }
        }
    }
}
