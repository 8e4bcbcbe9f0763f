/*
 * Declares one read returning the booking file's group bookings as a list.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IGroupBookingTransactions
    {
        List<GroupBooking> GetGroupBookings();
    }
}
