using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    /// <summary>
    /// Equality uses Name's == while the hash uses Name.FullName, so names that are equal under ==
    /// must share a FullName.
    /// </summary>
    public class PassengerComparer : IEqualityComparer<Passenger>
    {
        #region Public Methods
        public bool Equals(Passenger x, Passenger y)
        {
            //As a passenger item in and of itself, name is the only thing we can use to determine a match.
            return x.Name == y.Name;
        }

        public int GetHashCode(Passenger pax)
        {
            return pax.Name.FullName.GetHashCode();
        }
        #endregion
    }
}
