/*
 * Declares car segment reads: a basic list typed as CarBasic, and full and passive lists both
 * typed as Car.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments
{
    public interface ICarTransactions
    {
        List<CarBasic> GetCarsBasic();
        List<Car> GetCars();
        List<Car> GetPassiveCars();
    }
}
