using System;
using System.Globalization;
using Xamarin.Forms;

namespace GarsaTec.MyTicket.Helpers
{
    /// <summary>
    /// True for a bound value that is there, e.g. the return leg of a round trip; pages bind
    /// IsVisible with it so a one-way booking hides its return leg.
    /// </summary>
    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
