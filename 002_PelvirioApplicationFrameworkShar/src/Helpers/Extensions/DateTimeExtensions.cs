/*
 * Tests whether a date lies within plus or minus xMins minutes of another date, with both bounds
 * included.
 */
using System;

namespace Pelvirio.ApplicationFramework.Shared.Helpers.Extensions
{
    public static class DateTimeExtensions
    {
        //https://stackoverflow.com/a/6738016
        public static bool IsWithinXMinsOf(this DateTime thisDate, DateTime compareDate, double xMins)
        {
            if (thisDate == compareDate)
            {
                return true;
            }
            else if (compareDate == DateTime.MinValue)
            {
                return false;
            }

            // For example, comparing against 10:00 with xMins 5 accepts 09:55 through 10:05
            // inclusive.
            DateTime compareDateLower = compareDate.AddMinutes(xMins * -1);
            DateTime compareDateUpper = compareDate.AddMinutes(xMins);

            return (compareDateLower <= thisDate) && (compareDateUpper >= thisDate);
        }
    }
}
