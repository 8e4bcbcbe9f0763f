/*
 * Sabre-side class implementing IDuePaidInfoTransactions with no members of its own.
 */
namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;

    public class DuePaidInfoTransactions : IDuePaidInfoTransactions
    {
    }
}
