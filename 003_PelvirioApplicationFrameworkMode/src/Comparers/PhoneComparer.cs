/*
 * Compares contact entries: phones match only when both PhoneNumber and CityCode are equal, while
 * emails match on EmailAddress alone and hash on it.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.Comparers
{
    public class PhoneComparer : IEqualityComparer<Phone>
    {
        #region Public Methods
        public bool Equals(Phone x, Phone y)
        {
            //As of now, we are not seeing the need for a deeper comparison on phones.
            return x.PhoneNumber == y.PhoneNumber && x.CityCode == y.CityCode;
        }

        public int GetHashCode(Phone obj)
        {
            // Hashing only PhoneNumber stays consistent with Equals, which also requires
            // PhoneNumber to match; phones differing only by CityCode share a hash but compare
            // unequal.
            return obj.PhoneNumber.GetHashCode();
        } 
        #endregion
    }

    public class EmailComparer : IEqualityComparer<Email>
    {
        #region Public Methods
        public bool Equals(Email x, Email y)
        {
            return x.EmailAddress == y.EmailAddress;
        }

        public int GetHashCode(Email obj)
        {
            return obj.EmailAddress.GetHashCode();
        }
        #endregion
    }
}
