/*
 * Declares three passenger reads: numbers alone, then basic and full lists that share the
 * Passenger type.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IPassengerTransactions
    {
        List<PassengerNumbers> GetPassengerNumbers();
        List<Passenger> GetPassengersBasic();
        List<Passenger> GetPassengers();
    }
}
