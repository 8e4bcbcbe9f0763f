/*
 * Converts a bool to a visibility name for one-way binding: false shows the element and true
 * collapses it.
 */
using System;

namespace NorbeRel.Helpers.ValueConverters
{
    internal class BoolNotShowConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter,
                         System.Globalization.CultureInfo culture)
        {
            // The cast throws when the value is null or not a bool.
            if (!(bool)value)
            {
                return "Visible";
            }
            else
            {
                return "Collapsed";
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter,
                             System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
