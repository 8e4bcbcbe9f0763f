/*
 * Declares two reads of a booking file's addresses, billing and mailing, each returned as a list
 * of Address.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData
{
    public interface IAddressTransactions
    {
        List<Address> GetBillingAddresses();
        List<Address> GetMailingAddresses();
    }
}
