/*
 * Sabre implementation of IProfileTransactions, declaring no members of its own.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    public class ProfileTransactions : IProfileTransactions
    {
    }
}
