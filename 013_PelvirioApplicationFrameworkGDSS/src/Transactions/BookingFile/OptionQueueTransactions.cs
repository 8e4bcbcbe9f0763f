using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    /// <summary>
    /// Sabre supplies no option queue operations here.
    /// </summary>
    public class OptionQueueTransactions : IOptionQueueTransactions
    {
    }
}
