/*
 * Declares one read returning the booking file's ancillary segments as a list of Ancillary.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments
{
    public interface IAncillaryTransactions
    {
        List<Ancillary> GetAncillary();
    }
}
