/*
 * Meets the other-service-request interface by returning a new empty list on each call, without
 * reading any reservation data.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ServiceRequests
{
    public class OtherServiceRequestTransactions : IOtherServiceRequestTransactions
    {
        public List<Other> GetOtherServiceRequests()
        {
            return new List<Other>();
        }
    }
}
