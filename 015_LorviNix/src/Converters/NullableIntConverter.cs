/*
 * Maps between a nullable bound value and text-box text: null shows as empty text. On the way
 * back, empty text or "-1" becomes null, while any other text, such as "42" or "abc", is returned
 * unchanged as the original string.
 */
using System;
using System.Windows.Data;

namespace LorviNix.Converters
{
    public class NullableIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            else { return value; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the target sends back a value that is not a string.
            if (string.IsNullOrEmpty((string)value))
            {
                return null;
            }
            else if (int.TryParse(value.ToString(), out int returnedInt))
            {

                if (returnedInt == -1)
                {
                    return null;
                }
                else
                {
                    return value;
                }
            }
            else { return value; }
        }
    }
}
