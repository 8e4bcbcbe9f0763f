/*
 * Implements the rule lookup for this GDS by returning a new, empty list of simple rules. The
 * source and the reference number are not read.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Rules
{
    public class RuleTransactions : IRuleTransactions
    {
        public List<RuleSimple> GetRulesSimpleFromPNR(string source, string sourceReferenceNumber)
        {
            return new List<RuleSimple>();
        }
    }
}
