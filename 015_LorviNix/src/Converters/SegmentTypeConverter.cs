/*
 * Labels a booking segment by its runtime type as "Flight", "Hotel", "Car" or "Aux", and anything
 * else, null included, as "Other". The is-checks run in this order, so a type matching several
 * gets the first label. Converting back is not supported.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System;
using System.Windows.Data;

namespace LorviNix.Converters
{
    public class SegmentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Flight) { return "Flight"; }
            if (value is Hotel) { return "Hotel"; }
            if (value is Car) { return "Car"; }
            if (value is Ancillary) { return "Aux"; }

            return "Other";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
