/*
 * Declares an IProfileTransactions implementation with no members of its own.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class ProfileTransactions : IProfileTransactions
    {
    }
}
