/*
 * Binds a bool to radio buttons whose parameter is "True" or "False"; a button is checked when the
 * value equals its parameter, and null gives false. ConvertBack uses the same test, so checking
 * the "False" button sends back true == false, which is false.
 */
using System;
using System.Windows.Data;

namespace LorviNix.Converters
{
    public class RadioButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            var paramConverted = bool.Parse(parameter.ToString());

            if (value == null) { return false; }

            return ((bool)value == paramConverted);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var paramConverted = bool.Parse(parameter.ToString());

            if (value == null) { return false; }

            return ((bool)value == paramConverted);
        }
    }
}
