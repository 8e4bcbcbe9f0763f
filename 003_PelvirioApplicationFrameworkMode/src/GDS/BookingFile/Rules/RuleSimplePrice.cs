/*
 * Penalty amounts for one rule action, kept in filing currency, in sale currency and as a
 * whole-ticket maximum. The derived flags compare only Amount, never Currency. Every Money
 * property must be set before a flag is read, because each flag dereferences them directly.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules
{
    public class RuleSimplePrice
    {
        public Money PenaltyMinFilingCurrency { get; set; }
        public Money PenaltyMaxFilingCurrency { get; set; }
        public bool PenaltyMinMaxFilingCurrencyEqual { get { return this.PenaltyMinFilingCurrency.Amount == this.PenaltyMaxFilingCurrency.Amount; } }
        public Money PenaltyMinSaleCurrency { get; set; }
        public Money PenaltyMaxSaleCurrency { get; set; }
        public bool PenaltyMinMaxSaleCurrencyEqual { get { return this.PenaltyMinSaleCurrency.Amount == this.PenaltyMaxSaleCurrency.Amount; } }
        public Money PenaltyMaxTicket { get; set; }
        /// <summary>
        /// True only when all five amounts are exactly zero. A ticket maximum of 0 paired with a
        /// minimum filing penalty of 10 gives false.
        /// </summary>
        public bool FreeOfCharge { get { return (PenaltyMaxFilingCurrency.Amount == 0 && PenaltyMinFilingCurrency.Amount == 0 && PenaltyMinSaleCurrency.Amount == 0 && PenaltyMaxSaleCurrency.Amount == 0 && PenaltyMaxTicket.Amount == 0); } }
    }
}
