/*
 * Declares frequent flyer reads with no argument or with a caller-supplied list of Passenger.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IFrequentFlyerTransactions
    {
        List<FrequentFlyer> GetFrequentFlyerDetails();
        List<FrequentFlyer> GetFrequentFlyerDetails(List<Passenger> passengers);
    }
}
