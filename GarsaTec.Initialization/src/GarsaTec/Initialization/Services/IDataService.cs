/*
 * Contract for storing and clearing app settings, a Firebase token and developer configuration.
 */
using GarsaTec.Common.Helpers;

namespace GarsaTec.Initialization.Services
{
    public interface IDataService
    {
        SettingInfo GetSettings();

        void SaveSettings();

        void CleanSettings();

        void ClearAll();

        string GetFirebaseToken();

        void SaveFirebaseToken(string token);

        void SaveDevConfig();
    }
}
