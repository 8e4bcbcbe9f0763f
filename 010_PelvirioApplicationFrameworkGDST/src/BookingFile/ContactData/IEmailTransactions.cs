/*
 * Declares one read that returns the booking file's email entries as a list of Email.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData
{
    public interface IEmailTransactions
    {
        List<Email> GetEmails();
    }
}
