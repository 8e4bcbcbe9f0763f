/*
 * Rule lookup that yields nothing: GetRulesSimpleFromPNR ignores its source and reference number
 * and always returns a new empty list.
 */
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Rules
{
    public class RuleTransactions : IRuleTransactions
    {
        #region Ruleized Fares

        public List<RuleSimple> GetRulesSimpleFromPNR(string source, string sourceReferenceNumber)
        {
            return new List<RuleSimple>();
        }

        #endregion Ruleized Fares
    }
}
