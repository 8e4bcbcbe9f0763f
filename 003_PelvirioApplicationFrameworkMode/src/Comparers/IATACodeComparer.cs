/*
 * Treats IATA codes as equal when their Code values match, and takes the hash from that Code,
 * keeping Equals and GetHashCode in step.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class IATACodeComparer : IEqualityComparer<IATACode>
    {
        #region Public Methods
        public bool Equals(IATACode x, IATACode y)
        {
            return x.Code == y.Code;
        }

        public int GetHashCode(IATACode obj)
        {
            return obj.Code.GetHashCode();
        }
        #endregion
    }
}
