using System.Globalization;

namespace Infra.Common.Form.Services
{
    /// <summary>
    /// Platform service for the device language.
    /// </summary>
    public interface ILocalization
    {
        /// <summary>
        /// The culture of the device's preferred language, e.g. vi-VN.
        /// </summary>
        CultureInfo GetPreferredLanguage();
    }
}
