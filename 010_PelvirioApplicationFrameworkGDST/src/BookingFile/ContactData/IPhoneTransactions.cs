/*
 * Declares one read that returns the booking file's phone entries as a list of Phone.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData
{
    public interface IPhoneTransactions
    {
        List<Phone> GetPhones();
    }
}
