/*
 * Declares one read returning the booking file's ARNK segments as a list.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments
{
    public interface IARNKTransactions
    {
        List<ARNK> GetARNKs();
    }
}
