/*
 * Offers two ways to compare Car segments: CarComparer uses the == operator and GetHashCode as
 * resolved for Car itself, while CarComparerIncConfirmation matches through
 * MatchesCarAndConfirmationNum and hashes on ConfirmationNumber.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class CarComparer : IEqualityComparer<Car>
    {
        #region Public Methods
        public bool Equals(Car x, Car y)
        {
            return x == y;
        }

        public int GetHashCode(Car obj)
        {
            return obj.GetHashCode();
        }
        #endregion
    }

    public class CarComparerIncConfirmation : IEqualityComparer<Car>
    {
        #region Public Methods
        public bool Equals(Car x, Car y)
        {
            return x.MatchesCarAndConfirmationNum(y);
        }

        public int GetHashCode(Car obj)
        {
            // Cars that MatchesCarAndConfirmationNum treats as equal must share this
            // ConfirmationNumber hash for hash-based lookups to find them.
            return obj.ConfirmationNumber.GetHashCode();
        } 
        #endregion
    }
}
