/*
 * Declares SSR reads with no argument or with a caller-supplied passenger list, plus a separate
 * read that returns travel documents instead of SSR items.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests
{
    public interface ISSRServiceRequestTransactions
    {
        List<SSR> GetSSRServiceRequests();
        List<SSR> GetSSRServiceRequests(List<Passenger> passengers);
        List<TravelDocument> GetSSRTravelDocuments();
    }
}
