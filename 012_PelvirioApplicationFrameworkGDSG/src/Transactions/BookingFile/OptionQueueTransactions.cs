using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All OptionQueue methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IOptionQueue;
    /// </summary>
    public class OptionQueueTransactions : GDS.Transactions.BookingFile.IOptionQueueTransactions
    {
        /// <summary>
        /// Galileo bookings carry no option queue elements of their own (queue placements made at
        /// ticketing are read as ticket arrangements), so the list is always empty.
        /// </summary>
        public List<OptionQueue> GetOptionQueueElements()
        {
            return new List<OptionQueue>();
        }
    }
}
