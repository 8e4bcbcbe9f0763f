/*
 * Declares one read returning the booking file's history as a list of BookingHistoryItem.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IBookingFileHistoryTransactions
    {
        List<BookingHistoryItem> GetBookingFileHistory();
    }
}
