/*
 * Declares fare reads: a simple fare list, stored fares in three overloads (no argument, a flag
 * for detailed flights, or a caller-supplied flight list), and a bool check for stored fares.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares
{
    public interface IFareTransactions
    {
        List<FareSimple> GetFaresSimple();
        List<StoredFare> GetStoredFares();
        List<StoredFare> GetStoredFares(bool needDetailedFlights);
        List<StoredFare> GetStoredFares(List<Flight> flights);
        bool StoredFaresExist();
    }
}
