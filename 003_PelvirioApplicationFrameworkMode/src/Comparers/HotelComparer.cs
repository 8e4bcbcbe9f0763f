/*
 * Offers two ways to compare Hotel segments: HotelComparer uses the == operator and GetHashCode as
 * resolved for Hotel itself, while HotelComparerIncConfirmation matches through
 * MatchesHotelAndConfirmationNum and hashes on ConfirmationNumber.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class HotelComparer : IEqualityComparer<Hotel>
    {
        #region Public Methods
        public bool Equals(Hotel x, Hotel y)
        {
            return x == y;
        }

        public int GetHashCode(Hotel obj)
        {
            return obj.GetHashCode();
        } 
        #endregion
    }

    public class HotelComparerIncConfirmation : IEqualityComparer<Hotel>
    {
        #region Public Methods
        public bool Equals(Hotel x, Hotel y)
        {
            return x.MatchesHotelAndConfirmationNum(y);
        }

        public int GetHashCode(Hotel obj)
        {
            // Hotels that MatchesHotelAndConfirmationNum treats as equal must share this
            // ConfirmationNumber hash, or hash-based lookups will miss them.
            return obj.ConfirmationNumber.GetHashCode();
        }
        #endregion
    }
}
