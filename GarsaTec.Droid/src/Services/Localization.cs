using System.Globalization;
using Infra.Common.Droid.Services;
using Infra.Common.Form.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(Localization))]
namespace Infra.Common.Droid.Services
{
    /// <summary>
    /// The device's language. A device always has one: with no language set (the invariant culture),
    /// English (United States) is the device's language, as on a new phone.
    /// </summary>
    public class Localization : ILocalization
    {
        public CultureInfo GetPreferredLanguage()
        {
            var culture = CultureInfo.CurrentUICulture;
            if (string.IsNullOrEmpty(culture.Name))
            {
                return new CultureInfo("en-US");
            }
            // A language without a region (e.g. "vi") is taken with its usual region ("vi-VN").
            return culture.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(culture.Name) : culture;
        }
    }
}
