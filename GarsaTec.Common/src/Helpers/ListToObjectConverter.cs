using GarsaTec.Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace GarsaTec.Common.Helpers
{
    /// <summary>
    /// Picks one seat out of a coach's seat list for a place of the seat map: the parameter is
    /// the seat number ("1" to "20") and the result the seat with that ChoSo, or null.
    /// </summary>
    public class ListToObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var seats = value as IEnumerable<DMLoaiChoVatLy>;
            if (seats == null || parameter == null || !short.TryParse(parameter.ToString(), out short choSo))
            {
                return null;
            }
            return seats.FirstOrDefault(x => x != null && x.ChoSo == choSo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
