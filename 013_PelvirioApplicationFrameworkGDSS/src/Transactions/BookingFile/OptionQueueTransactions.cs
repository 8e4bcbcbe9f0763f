/*
 * Implements IOptionQueueTransactions for Sabre by returning a new, empty option queue list on
 * every call, without reading the cached PNR.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    public class OptionQueueTransactions : IOptionQueueTransactions
    {
        public System.Collections.Generic.List<Models.GDS.BookingFile.OptionQueue> GetOptionQueueElements()
        {
            return new System.Collections.Generic.List<Models.GDS.BookingFile.OptionQueue>();
        }
    }
}
