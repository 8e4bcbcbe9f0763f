using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    /// <summary>
    /// Per-person fare amounts in base, net, original selling and new selling forms, with taxes,
    /// commission and markup.
    /// </summary>
    public class FarePrice : BaseModel
    {
        public List<Fee> AirlineFees { get; set; }
        public string CalculatedFareTypeOnPrice { get; set; }    //SABRE - RJ*
        public string FarePriceType { get; set; }                //PQ1
        public string FarePricingType { get; set; }              //SABRE - G,NUC,N,S/IT = I, etc
        public string FareSource { get; set; }
        public bool GovernmentApprovalFare { get; set; }
        public bool NegotiatedFare { get; set; }
        public string PrivateFareType { get; set; }              //AMADEUS
        public bool NUCSuppressionFare { get; set; }             //AMADEUS NUC Suppression Fare (no markups calculated)
        public bool NetValuesFares { get; set; }                 //AMADEUS
        public bool BTITFare { get; set; }                       //AMADEUS

        
        public Money BasePerPersonFare { get; set; }             //selling currency e.g. AUD
        private Money _basePerPersonFareEquivalent;
        /// <summary>
        /// An equivalent that is not set, or set with no currency, falls back to the base fare.
        /// </summary>
        public Money BasePerPersonFareEquivalent { get { if (_basePerPersonFareEquivalent == null || string.IsNullOrEmpty(_basePerPersonFareEquivalent.Currency)) { return this.BasePerPersonFare; } else { return _basePerPersonFareEquivalent; } } set { _basePerPersonFareEquivalent = value; } }   //nonselling
        public Money TotalPerPersonFare { get; set; }            //base fare + taxes + fees (from TP, PQ, PHI)

        public Money BasePerPersonFareNet { get; set; }          //selling currency e.g. AUD
        private Money _basePerPersonFareEquivalentNet;
        /// <summary>
        /// Same fallback for net: an equivalent not set or with no currency returns BasePerPersonFareNet.
        /// </summary>
        public Money BasePerPersonFareEquivalentNet { get { if (_basePerPersonFareEquivalentNet == null || string.IsNullOrEmpty(_basePerPersonFareEquivalentNet.Currency)) { return this.BasePerPersonFareNet; } else { return _basePerPersonFareEquivalentNet; } } set { _basePerPersonFareEquivalentNet = value; } }   //nonselling
        public Money TotalPerPersonFareNet { get; set; }         //base fare + taxes + fees (from TP, PQ, PHI)

        public Money BasePerPersonFareOriginalSelling { get; set; }  //selling currency e.g. AUD
        private Money _basePerPersonFareEquivalentOriginalSelling;
        /// <summary>
        /// Same fallback for the original selling base fare.
        /// </summary>
        public Money BasePerPersonFareEquivalentOriginalSelling { get { if (_basePerPersonFareEquivalentOriginalSelling == null || string.IsNullOrEmpty(_basePerPersonFareEquivalentOriginalSelling.Currency)) { return this.BasePerPersonFareOriginalSelling; } else { return _basePerPersonFareEquivalentOriginalSelling; } } set { _basePerPersonFareEquivalentOriginalSelling = value; } }   //nonselling
        public Money TotalPerPersonFareOriginalSelling { get; set; }         //base fare + taxes + fees (from TP, PQ, PHI)

        public Money BasePerPersonFareNewSelling { get; set; }   //selling currency e.g. AUD
        private Money _basePerPersonFareEquivalentNewSelling;
        /// <summary>
        /// Same fallback for the new selling base fare.
        /// </summary>
        public Money BasePerPersonFareEquivalentNewSelling { get { if (_basePerPersonFareEquivalentNewSelling == null || string.IsNullOrEmpty(_basePerPersonFareEquivalentNewSelling.Currency)) { return this.BasePerPersonFareNewSelling; } else { return _basePerPersonFareEquivalentNewSelling; } } set { _basePerPersonFareEquivalentNewSelling = value; } }   //nonselling
        public Money TotalPerPersonFareNewSelling { get; set; }  //base fare + taxes + fees (from TP, PQ, PHI)

        public List<Tax> Taxes { get; set; }

        /// <summary>
        /// Built anew on every read. Every tax Value must be non-null.
        /// </summary>
        public Money TotalPerPersonTaxes
        {
            get
            {
                decimal taxTotal = 0;
                string currencyISO = "";

                if (this.Taxes != null && this.Taxes.Any())
                {
                    this.Taxes.ForEach(tax => { taxTotal += tax.Value.Amount; });
                    // The currency is taken from the first tax only. Amounts are added with no
                    // currency check.
                    currencyISO = this.Taxes.First().Value.Currency;
                }

                // With no taxes or no currency on the first tax, the total fare's currency is
                // used, else empty. No taxes gives an amount of 0.
                string currency = string.IsNullOrEmpty(currencyISO) ? (this.TotalPerPersonFare != null && !string.IsNullOrEmpty(this.TotalPerPersonFare.Currency)) ? this.TotalPerPersonFare.Currency : string.Empty : currencyISO;

                return new Money { Amount = taxTotal, Currency = currency };
            }
        }

        //from Amadeus OTA
        public decimal CommissionAmount { get; set; }        //^ from OTA Total_Parameters_PerPax Commission
        public decimal CommissionPercentage { get; set; }    //Â¤ from OTA Total_Parameters_PerPax Commission
        /// <summary>
        /// Per-person commission, either computed from the percentage or taken as the given amount.
        /// </summary>
        public decimal TotalPerPersonCommission
        {
            get
            {
                decimal commAmt;

                // The percentage is used only when no amount is set. For example, 7% of a base
                // equivalent of 1000 gives 70.
                if (this.CommissionPercentage > 0 && this.CommissionAmount == 0) //if percentage is provided, then we need to calculate percentage and ignore CommissionAmount, if CommissionAmount is provided, then CommPercent is 0
                {
                    // BasePerPersonFareEquivalent must be non-null here, through its fallback if
                    // needed.
                    commAmt = this.BasePerPersonFareEquivalent.Amount * (this.CommissionPercentage / 100);
                }
                else
                {
                    commAmt = this.CommissionAmount;
                }

                return commAmt;
            }
        }

        //from Amadeus OTA
        public Money Markup {get; set;}  //Total_Parameters Markup

        public FareAdditionalCollection AdditionalCollectionInfo { get; set; }
    }
}
