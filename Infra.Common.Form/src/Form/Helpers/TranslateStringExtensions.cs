namespace Infra.Common.Form.Helpers
{
    /// <summary>
    /// Extension forms of TranslateExtension.GetStringTransplated, for "Key".GetStringTransplated()
    /// and "Key".Translate().
    /// </summary>
    public static class TranslateStringExtensions
    {
        /// <summary>
        /// The text for key in the current language; a missing key gives the key itself and null
        /// gives "".
        /// </summary>
        public static string GetStringTransplated(this string key)
        {
            return TranslateExtension.GetStringTransplated(key);
        }

        /// <summary>
        /// Same as GetStringTransplated.
        /// </summary>
        public static string Translate(this string key)
        {
            return TranslateExtension.GetStringTransplated(key);
        }
    }
}
