/*
 * Declares a date-range booking list with queue text; an overload adds search criteria and a
 * branch.
 */
using System;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IBookingListTransactions
    {
        bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo);
        bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo, string searchCriteria, string branch);
    }
}
