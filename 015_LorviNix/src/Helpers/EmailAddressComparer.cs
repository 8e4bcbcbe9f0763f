/*
 * Compares EmailAddress objects by their Email string alone, ignoring IsSelected; the hash also
 * comes from Email, so equal items hash alike.
 */
using System.Collections.Generic;


namespace LorviNix.Helpers
{
    public class EmailAddressComparer : IEqualityComparer<EmailAddress>
    {
        public bool Equals(EmailAddress x, EmailAddress y)
        {
            return x.Email == y.Email;
        }

        public int GetHashCode(EmailAddress obj)
        {
            return obj.Email.GetHashCode();
        }
    }
}
