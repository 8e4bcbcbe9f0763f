/*
 * Offers two ways to compare Ancillary segments: AncillaryComparer uses the == operator and
 * GetHashCode as resolved for Ancillary itself, while AncillaryComparerIncConfirmation matches
 * through MatchesAncillaryAndConfirmationNum and hashes on ConfirmationNumber.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class AncillaryComparer : IEqualityComparer<Ancillary>
    {
        #region Public Methods
        public bool Equals(Ancillary x, Ancillary y)
        {
            return x == y;
        }

        public int GetHashCode(Ancillary obj)
        {
            return obj.GetHashCode();
        }
        #endregion
    }

    public class AncillaryComparerIncConfirmation : IEqualityComparer<Ancillary>
    {
        #region Public Methods
        public bool Equals(Ancillary x, Ancillary y)
        {
            return x.MatchesAncillaryAndConfirmationNum(y);
        }

        public int GetHashCode(Ancillary obj)
        {
            // Ancillaries that MatchesAncillaryAndConfirmationNum treats as equal must share this
            // ConfirmationNumber hash, or hash-based lookups will miss them.
            return obj.ConfirmationNumber.GetHashCode();
        }
        #endregion
    }
}
