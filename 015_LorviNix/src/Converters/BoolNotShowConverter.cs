/*
 * Inverts a bool into visibility names for bindings: false gives "Visible" and true gives
 * "Collapsed". A null value fails the cast to bool and throws, and converting back is not
 * supported.
 */
using System;
using System.Windows.Data;

namespace LorviNix.Converters
{
    public class BoolNotShowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? switcher = (bool?)value;
            return !(bool)switcher ? "Visible" : "Collapsed";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
