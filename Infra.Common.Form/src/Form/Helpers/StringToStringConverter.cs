using System;
using System.Globalization;
using Xamarin.Forms;

namespace Infra.Common.Form.Helpers
{
    /// <summary>
    /// Shows any bound value as text. A string ConverterParameter is used as the format, e.g.
    /// "Mã: {0}"; null gives "".
    /// </summary>
    public class StringToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            if (parameter is string format && !string.IsNullOrEmpty(format))
            {
                return string.Format(culture, format, value);
            }
            return System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }
    }
}
