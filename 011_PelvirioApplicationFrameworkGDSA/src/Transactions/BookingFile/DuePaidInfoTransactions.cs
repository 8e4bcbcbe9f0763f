/*
 * Declares an empty IDuePaidInfoTransactions implementation for this connector.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;

    public class DuePaidInfoTransactions : IDuePaidInfoTransactions
    {
    }
}
