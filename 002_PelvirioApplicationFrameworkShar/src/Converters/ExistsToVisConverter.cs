/*
 * Turns a bound value into a Visibility: a value counted as empty gives Collapsed and anything
 * else gives Visible, and the parameter "Inverted" swaps the two outcomes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelvirio.ApplicationFramework.Shared.Converters
{
    public class ExistsToVisConverter : IValueConverter
    {
        private enum Parameters
        {
            Normal,
            Inverted
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                parameter = Parameters.Normal.ToString();

            // The parameter must be the exact text "Normal" or "Inverted"; any other string makes
            // Enum.Parse throw, and null is treated as "Normal".
            Parameters whichType = (Parameters)Enum.Parse(typeof(Parameters), (string)parameter);

            // True means empty: false, null, a blank or whitespace-only string and
            // default(DateTime) all count as empty, while true or an int 0 shows Visible.
            bool result = true;
            if (value is bool)
                result = !(bool)value;
            else if (value is string)
                result = string.IsNullOrEmpty(((string)value).Trim());
            else if (value is DateTime)
            {
                if (value != null && (DateTime)value != default(DateTime))
                {
                    result = false;
                }
            }
            else
            {
                if (value != null)
                {
                    result = false;
                }
            }

            if (whichType == Parameters.Inverted)
            {
                result = !result;
            }

            return result ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
