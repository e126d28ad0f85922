using System;
using Infra.Common.Config;
using MonkeyCache.FileStore;
using GarsaTec.Common.Helpers;

namespace GarsaTec.Authentication.Services
{
    /// <summary>
    /// Local cache of the signed-in session (the Settings object) and of the developer server
    /// addresses, each kept for 48 hours. It shares the "Settings" key and the dev config keys with
    /// the initialization module's cache.
    /// </summary>
    public class DataService : IDataService
    {
        const string _keysettings = "Settings";
        public DataService()
        {
            // Sets the cache folder name per app; it has to run before Barrel.Current is first
            // used.
            Barrel.ApplicationId = Settings.Current.AppName + ".Setting";
        }

        /// <summary>
        /// Returns default(T) when reading fails, and drops the bad entry so the next read does not
        /// fail again.
        /// </summary>
        private T TryGetCache<T>(string name)
        {
            T obj;
            try
            {
                obj = Barrel.Current.Get<T>(name);
            }
            catch (Exception)
            {
                obj = default(T);
                try
                {
                    Barrel.Current.Empty(name);
                }
                catch (Exception)
                {
                }
            }

            return obj;
        }

        /// <summary>
        /// Write failures are swallowed, so callers cannot tell whether the value was stored.
        /// </summary>
        private void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                Barrel.Current.Add<T>(key, data, time);
            }
            catch (Exception)
            {
            }
        }

        public SettingInfo GetSettings()
        {
            return TryGetCache<SettingInfo>(_keysettings);
        }

        public void SaveSettings()
        {
            TrySetCache(_keysettings, Settings.Current, TimeSpan.FromHours(48));
        }

        /// <summary>
        /// Signs the user out on this device: the account, the saved password, the tokens and the
        /// profile are cleared and the emptied settings are saved. LuuTK, the device and the app
        /// name stay.
        /// </summary>
        public void CleanSettings()
        {
            Settings.Current.UserName = null;
            Settings.Current.PassWord = null;
            Settings.Current.MatKhau = null;
            Settings.Current.UserFullName = null;
            Settings.Current.TaiKhoanID = 0;
            Settings.Current.UserProfile = null;
            Settings.Current.AccessToken = null;
            Settings.Current.AccessToken1 = null;
            Settings.Current.RefreshToken = null;
            SaveSettings();
        }

        /// <summary>
        /// Puts the saved developer switches back into Configuration. A key that was never saved
        /// (or has expired) leaves its value as it is.
        /// </summary>
        public void GetDevConfig()
        {
            var product_env = TryGetCache<string>("product_env");
            if (!string.IsNullOrEmpty(product_env) && bool.TryParse(product_env, out bool env))
            {
                Configuration.product_env = env;
            }
            var value = TryGetCache<string>("dev_webapi");
            if (!string.IsNullOrEmpty(value))
            {
                Configuration.Dev_Web_api = value;
            }
            value = TryGetCache<string>("dev_mobapi");
            if (!string.IsNullOrEmpty(value))
            {
                Configuration.Dev_Mobile_api = value;
            }
            value = TryGetCache<string>("dev_dmapi");
            if (!string.IsNullOrEmpty(value))
            {
                Configuration.Dev_DanhMuc_api = value;
            }
            value = TryGetCache<string>("dev_file");
            if (!string.IsNullOrEmpty(value))
            {
                Configuration.Dev_File_url = value;
            }
            value = TryGetCache<string>("dev_sock");
            if (!string.IsNullOrEmpty(value))
            {
                Configuration.Dev_Socket_url = value;
            }
            value = TryGetCache<string>("dev_auth");
            if (!string.IsNullOrEmpty(value))
            {
                Configuration.Dev_KeyCloak_Root = value;
            }
        }

        /// <summary>
        /// Each value is stored as its own key, as text.
        /// </summary>
        public void SaveDevConfig(string key, string val)
        {
            TrySetCache<string>(key, val, TimeSpan.FromHours(48));
        }
    }
}
