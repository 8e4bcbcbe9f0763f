/*
 * Declares one read returning the booking file's OSI service requests as a list of OSI.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests
{
    public interface IOSIServiceRequestTransactions
    {
        List<OSI> GetOSIServiceRequests();
    }
}
