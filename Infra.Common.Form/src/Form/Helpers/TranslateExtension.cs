/*
 * Translates resource keys for XAML markup through ProvideValue and for code through
 * GetStringTransplated, which run the same lookup. Each call first forces the shared
 * CrossMultilingual culture to en-US unless it is vi-VN or en-US, and stores that culture in the
 * static _culture. It then reads the key from the embedded AppResource resources. The key itself
 * is returned when no string is found or anything throws, and "" is returned for null.
 */
using Plugin.Multilingual;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infra.Common.Form.Helpers
{
    /// <summary>
    /// Text is the content property, so markup can pass the key without naming Text.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Public and shared by all instances; each lookup overwrites it with the culture it used.
        /// </summary>
        public static CultureInfo _culture = null;

        private const string ResourceId = "Infra.Common.Form.Languages.AppResource";

        public string Text { get; set; }

        /// <summary>
        /// Built once, on the first lookup, from resources embedded in this assembly under
        /// ResourceId.
        /// </summary>
        private static Lazy<ResourceManager> _ressources =
            new Lazy<ResourceManager>(() =>
                new ResourceManager(ResourceId,
                    typeof(TranslateExtension).GetTypeInfo().Assembly));

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }
            try
            {
                // Changes the app-wide culture as a side effect: for example fr-FR, or no culture
                // at all, becomes en-US before the lookup.
                if (CrossMultilingual.Current.CurrentCultureInfo == null
                    || (CrossMultilingual.Current.CurrentCultureInfo != null
                        && CrossMultilingual.Current.CurrentCultureInfo.Name != "vi-VN" && CrossMultilingual.Current.CurrentCultureInfo.Name != "en-US"))
                {
                    CrossMultilingual.Current.CurrentCultureInfo = CultureInfo.CreateSpecificCulture("en-US");
                }
                _culture = CrossMultilingual.Current.CurrentCultureInfo;
                var translation = _ressources.Value.GetString(Text, _culture);
                if (translation == null)
                {
                    translation = Text;
                }
                return translation;
            }
            catch (Exception)
            {
                return Text;
            }
        }
        public static string GetStringTransplated(string str)
        {
            if (str == null)
            {
                return "";
            }
            try
            {
                if (CrossMultilingual.Current.CurrentCultureInfo == null
                    || (CrossMultilingual.Current.CurrentCultureInfo != null
                        && CrossMultilingual.Current.CurrentCultureInfo.Name != "vi-VN" && CrossMultilingual.Current.CurrentCultureInfo.Name != "en-US"))
                {
                    CrossMultilingual.Current.CurrentCultureInfo = CultureInfo.CreateSpecificCulture("en-US");
                }
                _culture = CrossMultilingual.Current.CurrentCultureInfo;
                var translation = _ressources.Value.GetString(str, _culture);
                if (translation == null)
                {
                    translation = str;
                }
                return translation;
            }
            catch (Exception)
            {
                return str;
            }
        }
    }
}
