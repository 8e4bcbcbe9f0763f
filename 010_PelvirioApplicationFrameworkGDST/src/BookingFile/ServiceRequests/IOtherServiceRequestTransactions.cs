/*
 * Declares one read returning the booking file's other service requests as a list of Other.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests
{
    public interface IOtherServiceRequestTransactions
    {
        List<Other> GetOtherServiceRequests();
    }
}
