/*
 * Declares one read returning the booking file's option queue elements as a list of OptionQueue.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IOptionQueueTransactions
    {
        List<OptionQueue> GetOptionQueueElements();
    }
}
