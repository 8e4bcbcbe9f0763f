/*
 * Declares one read returning a single GeneralInfo object for the booking file.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile
{
    public interface IGeneralInfoTransactions
    {
        GeneralInfo GetGeneralInfo();
    }
}
