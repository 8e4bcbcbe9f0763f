using System;

namespace Pelvirio.ApplicationFramework.Models.eNett
{
    /// <summary>
    /// Card details returned for a request. CurrencyCode is an instance property, so each response
    /// holds its own value.
    /// </summary>
    public class eNettResponseData
    {
        #region Properties
        /// <summary>
        /// Whether the operation request was successful or not
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// A textual description of the error code for the error, if there is one
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// A unique identifier for the transaction
        /// </summary>
        public string SupportLogId { get; set; }

        /// <summary>
        /// The date on which to begin using the card
        /// </summary>
        public DateTime ActivationDate { get; set; }

        /// <summary>
        /// The name to be embossed on the front of the card
        /// </summary>
        public string CardHolderName { get; set; }

        /// <summary>
        /// The unique code for the card generation
        /// </summary>
        public string CardSecurityCode { get; set; }

        /// <summary>
        /// The date on which the card expires
        /// </summary>
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// The full expiry date for the card
        /// </summary>
        public DateTime FullExpiryDate { get; set; }

        /// <summary>
        /// The date on which the card was generated
        /// </summary>
        public DateTime GenerationDate { get; set; }

        /// <summary>
        /// N/A to Rez Scrape
        /// </summary>
        public string VNettTransactionID { get; set; }

        /// <summary>
        /// The 16 digit card number to be embossed on the front of the card
        /// </summary>
        public string VirtualAccountNumber { get; set; }

        /// <summary>
        /// The minimum amount that can be authorised on the card, in cents
        /// </summary>
        public int MinAuthAmount { get; set; }

        /// <summary>
        /// The maximum amount that can be authorised by the card, in cents
        /// </summary>
        public int MaxAuthAmount { get; set; }

        /// <summary>
        /// The amount funded to the card
        /// </summary>
        public int FundedAmount { get; set; }

        /// <summary>
        /// The currency in which the request was made
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// The currency in which the funding was deposited
        /// </summary>
        public string FundingCurrencyCode { get; set; }

        /// <summary>
        /// The applied foreign echange rate
        /// </summary>
        public decimal FxRate { get; set; }

        /// <summary>
        /// N/A to Rez Scrape
        /// </summary>
        public string RCNAlias { get; set; }

        /// <summary>
        /// N/A to Rez Scrape
        /// </summary>
        public string RCNDescription { get; set; }

        public string SafetyMargin { get; set; }

        public string AccoundID { get; set; }

        /// <summary>
        /// The two digit expiry month
        /// </summary>
        public string ExpiryMonth
        {
            // All three expiry strings come from FullExpiryDate, not ExpiryDate. An unset
            // FullExpiryDate therefore yields "01" for the month and "0001" for the four-digit
            // year.
            get { return this.FullExpiryDate.ToString("MM"); }
        }

        /// <summary>
        /// The two digit expiry year
        /// </summary>
        public string ExpiryYearAsYY
        {
            // "yy" keeps the last two digits of the year with any leading zero, so a year ending
            // in 07 gives "07".
            get { return this.FullExpiryDate.ToString("yy"); }
        }

        /// <summary>
        /// The four digit expiry year
        /// </summary>
        public string ExpiryYearAsYYYY
        {
            get { return this.FullExpiryDate.ToString("yyyy"); }
        }
        #endregion
    }
}
