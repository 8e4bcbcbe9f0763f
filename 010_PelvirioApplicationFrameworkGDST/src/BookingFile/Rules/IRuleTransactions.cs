using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules
{
    /// <summary>
    /// Reads fare rules for the booking.
    /// </summary>
    public interface IRuleTransactions
    {
        /// <summary>
        /// source and sourceReferenceNumber pick which fare the rules come from; empty means the
        /// connector's default (every stored fare).
        /// </summary>
        List<RuleSimple> GetRulesSimpleFromPNR(string source = "", string sourceReferenceNumber = "");
    }
}
