/*
 * Declares seat reads with no argument or with a caller-supplied list of Passenger.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface ISeatTransactions
    {
        List<Seat> GetSeats();
        List<Seat> GetSeats(List<Passenger> passengers);
    }
}
