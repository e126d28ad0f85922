// Stand-in for the Plugin.Multilingual package: the app's chosen language, applied to the cultures of every thread.
using System;
using System.Globalization;
using System.Threading;

namespace Plugin.Multilingual
{
    public interface IMultilingual
    {
        /// <summary>The chosen culture; setting it makes it the current culture and UI culture.</summary>
        CultureInfo CurrentCultureInfo { get; set; }
    }

    public static class CrossMultilingual
    {
        static readonly Lazy<IMultilingual> s_current = new Lazy<IMultilingual>(() => new MultilingualImplementation(), LazyThreadSafetyMode.PublicationOnly);

        public static IMultilingual Current => s_current.Value;
    }

    internal class MultilingualImplementation : IMultilingual
    {
        // Starts as the device's language.
        CultureInfo _culture = CultureInfo.CurrentUICulture;

        public CultureInfo CurrentCultureInfo
        {
            get => _culture;
            set
            {
                _culture = value;
                if (value == null)
                    return;
                CultureInfo.DefaultThreadCurrentCulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                CultureInfo.CurrentCulture = value;
                CultureInfo.CurrentUICulture = value;
            }
        }
    }
}
