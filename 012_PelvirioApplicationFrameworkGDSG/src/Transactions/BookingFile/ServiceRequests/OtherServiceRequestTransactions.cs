using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ServiceRequests
{
    /// <summary>
    /// This class is used to fetch Other SSRs from the PNR
    /// </summary>
    public class OtherServiceRequestTransactions : IOtherServiceRequestTransactions
    {
        /// <summary>
        /// Method to get Other SSR type cases.
        /// </summary>
        /// <returns></returns>
        public List<Other> GetOtherServiceRequests()
        {
            // Always returns a new empty list; callers get an empty collection, never null.
            return new List<Other>();
        }
    }
}
