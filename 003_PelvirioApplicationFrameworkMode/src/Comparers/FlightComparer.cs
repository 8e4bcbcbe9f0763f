/*
 * Compares Flight segments with == while hashing on FlightNumber; StoredFare.Flights uses it to
 * drop repeated flights when merging price points.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class FlightComparer : IEqualityComparer<Flight>
    {
        #region Public Methods
        public bool Equals(Flight x, Flight y)
        {
            return x == y;
        }

        public int GetHashCode(Flight obj)
        {
            // Flights equal under == must share a FlightNumber for this hash to stay consistent.
            return obj.FlightNumber.GetHashCode();
        }    
        #endregion
    }
}
