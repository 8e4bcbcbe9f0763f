/*
 * Accounting remark that keeps a ticket's accounting fields exactly as received. Commission, base
 * fare and tax amounts are stored as strings, not Money. Two members are derived from the stored
 * fields: FullTicketNumber, from the airline designator and document number, and IsExchange, which
 * is true when an original ticket number is present.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks
{
    public class AccountingRmk : Remark
    {
        public string TypeIndicator { get; set; }
        public string FareApplication { get; set; }
        public string FormOfPaymentCode { get; set; }
        public string LinkCode { get; set; }
        public string AccountingVendorCode { get; set; }
        public string ChargeCategoryCoded { get; set; }
        public Vendor AirlineDesignator { get; set; }
        public string DocumentNumber { get; set; }
        public string CommissionPercentageAsString { get; set; }
        public string CommissionAmountAsString { get; set; }
        public string BaseFareAsString { get; set; }
        public string TaxAmountAsString { get; set; }
        public string PassengerName { get; set; }
        public string NumberOfConjunctedDocuments { get; set; }
        public string NumberOfCoupons { get; set; }
        public string FullPartialExchangeIndicator { get; set; }
        public string OrigTicketNumber { get; set; }
        public string OrigInvoice { get; set; }
        public string TarriffBasis { get; set; }
        public string FreeFormText { get; set; }
        public string Currency { get; set; }
        public string TransactionIndicator { get; set; }

        /// <summary>
        /// When AirlineDesignator is set and has a non-empty Code, the getter prefixes its
        /// TicketingCode to DocumentNumber. For example, "123" followed by "4567890123" gives
        /// "1234567890123". Otherwise it returns DocumentNumber alone, which can be null.
        /// </summary>
        public string FullTicketNumber
        {
            get
            {
                if (this.AirlineDesignator != null && !string.IsNullOrEmpty(this.AirlineDesignator.Code))
                {
                    return this.AirlineDesignator.TicketingCode + this.DocumentNumber;
                }
                else
                {
                    return this.DocumentNumber;
                }
            }
        }

        /// <summary>
        /// Any non-empty OrigTicketNumber marks the remark as an exchange. The other exchange
        /// fields are not checked.
        /// </summary>
        public bool IsExchange { get { return !string.IsNullOrEmpty(this.OrigTicketNumber); } }
    }
}
