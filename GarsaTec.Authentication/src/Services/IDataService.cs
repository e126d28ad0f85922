/*
 * Declares getting, saving and cleaning a SettingInfo, plus loading and saving dev config
 * key-value pairs.
 */
using GarsaTec.Common.Helpers;

namespace GarsaTec.Authentication.Services
{
    public interface IDataService
    {
        SettingInfo GetSettings();

        void SaveSettings();

        void CleanSettings();

        void GetDevConfig();

        void SaveDevConfig(string key, string val);
    }
}
