/*
 * Keeps app settings, a Firebase token and developer endpoint switches in a MonkeyCache file store
 * so they outlive a restart. Reads go through TryGetCache and writes through TrySetCache, which
 * turn store errors into a default value or a silent no-op, and each write expires after 48 hours.
 * Only ClearAll calls the store directly. The constructor names the store, so it must run before
 * any other member touches Barrel.Current.
 */
using System;
using Infra.Common.Config;
using MonkeyCache.FileStore;
using GarsaTec.Common.Helpers;

namespace GarsaTec.Initialization.Services
{
    public class DataService : IDataService, GarsaTec.Authentication.Services.IDataService
    {
        const string _keysettings = "Settings";
        public DataService()
        {

            // Barrel.ApplicationId is static and picks the store folder for the whole app, so an
            // AppName of "MyApp" gives "MyApp.Setting".
            Barrel.ApplicationId = Settings.Current.AppName + ".Setting";
        }
        /// <summary>
        /// When the read throws, this returns default(T), which is null for string, and removes
        /// that key so the same entry is not read again; an error from the removal is ignored too.
        /// </summary>
        private T TryGetCache<T>(string name)
        {
            T value;
            try
            {
                value = Barrel.Current.Get<T>(name);
            }
            catch (Exception)
            {
                value = default(T);
                try
                {
                    Barrel.Current.Empty(name);
                }
                catch (Exception)
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Any store error is swallowed, so a caller cannot tell whether the value was written.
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
            // Gives default when nothing is stored under "Settings" or the read fails.
            return TryGetCache<SettingInfo>(_keysettings);
        }

        public void SaveSettings()
        {
            // Stores the whole Settings.Current object under "Settings".
            TrySetCache(_keysettings, Settings.Current, TimeSpan.FromHours(48));
        }

        public void ClearAll()
        {
            // Because this calls the store directly, an error here reaches the caller; it empties
            // every key, not only the settings.
            Barrel.Current.EmptyAll();
        }
        public void CleanSettings()
        {
            // The tokens are cleared before SaveSettings so that the stored copy loses them as
            // well.
            Settings.Current.AccessToken = null;
            Settings.Current.RefreshToken = null;
            SaveSettings();
        }

        #region FirebaseToken
        public void SaveFirebaseToken(string token)
        {
            TrySetCache<string>("firebase", token, TimeSpan.FromHours(48));
        }

        public string GetFirebaseToken()
        {
            return TryGetCache<string>("firebase");
        }
        #endregion

        public void SaveDevConfig()
        {
            // The bool is stored as "True" or "False", which bool.TryParse in GetDevConfig reads
            // back; all seven keys must match the ones read there.
            TrySetCache<string>("product_env", Configuration.product_env.ToString(), TimeSpan.FromHours(48));
            TrySetCache<string>("dev_webapi", Configuration.Dev_Web_api, TimeSpan.FromHours(48));
            TrySetCache<string>("dev_mobapi", Configuration.Dev_Mobile_api, TimeSpan.FromHours(48));
            TrySetCache<string>("dev_dmapi", Configuration.Dev_DanhMuc_api, TimeSpan.FromHours(48));
            TrySetCache<string>("dev_file", Configuration.Dev_File_url, TimeSpan.FromHours(48));
            TrySetCache<string>("dev_sock", Configuration.Dev_Socket_url, TimeSpan.FromHours(48));
            TrySetCache<string>("dev_auth", Configuration.Dev_KeyCloak_Root, TimeSpan.FromHours(48));
        }

        /// <summary>
        /// Stores one developer config entry, as SaveDevConfig() stores each of them.
        /// </summary>
        public void SaveDevConfig(string key, string val)
        {
            TrySetCache<string>(key, val, TimeSpan.FromHours(48));
        }

        /// <summary>
        /// Puts the saved developer switches back into Configuration. A key that was never saved
        /// (or has expired) leaves its value as it is.
        /// </summary>
        public void GetDevConfig()
        {
            if (bool.TryParse(TryGetCache<string>("product_env"), out bool env))
            {
                Configuration.product_env = env;
            }
            Configuration.Dev_Web_api = TryGetCache<string>("dev_webapi") ?? Configuration.Dev_Web_api;
            Configuration.Dev_Mobile_api = TryGetCache<string>("dev_mobapi") ?? Configuration.Dev_Mobile_api;
            Configuration.Dev_DanhMuc_api = TryGetCache<string>("dev_dmapi") ?? Configuration.Dev_DanhMuc_api;
            Configuration.Dev_File_url = TryGetCache<string>("dev_file") ?? Configuration.Dev_File_url;
            Configuration.Dev_Socket_url = TryGetCache<string>("dev_sock") ?? Configuration.Dev_Socket_url;
            Configuration.Dev_KeyCloak_Root = TryGetCache<string>("dev_auth") ?? Configuration.Dev_KeyCloak_Root;
        }

    }
}
