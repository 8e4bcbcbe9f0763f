/*
 * Holds a fare's simplified reissue, revalidation and refund conditions, each as an allowed flag,
 * an action code and a RuleSimplePrice. Three template methods turn those fields into display
 * sentences. Each checks the gds name first and produces text only for "AMADEUS", matched
 * case-insensitively; any other name yields an empty string. Inside, each picks "not allowed",
 * "free of charge" or a penalty sentence. The penalty sentence shows a single amount or a min/max
 * range, and the range choice comes from whether the filing-currency minimum and maximum are
 * equal. gds must be non-null, because Equals is called on it.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules
{
    public class RuleSimpleData
    {
        public RuleSimpleDate ApplicableDate { get; set; }
        public bool FreeFormatTextProvided { get; set; }
        public string FreeFormatText { get; set; }
        public string ReissueActionCode { get; set; }
        public bool ReissueAllowed { get; set; }
        public RuleSimplePrice ReissuePricing { get; set; }
        public string RevalidationActionCode { get; set; }
        public bool RevalidationApplicable { get; set; }
        public RuleSimplePrice RevalidationPricing { get; set; }
        public string RefundActionCode { get; set; }
        public bool RefundAllowed { get; set; }
        public RuleSimplePrice RefundPricing { get; set; }

        /// <summary>
        /// Builds the revalidation sentence. tktFeeSeparator is inserted just before the
        /// whole-ticket maximum fee, so callers choose whether that clause goes on a new line or
        /// stays inline.
        /// </summary>
        public string TemplateDefault_RevalidationText(string gds, string tktFeeSeparator)
        {
            //Amadeus
            if (gds.Equals("AMADEUS", StringComparison.InvariantCultureIgnoreCase))
            {
                // RevalidationPricing is only read on this branch, so it must be set whenever
                // RevalidationApplicable is true.
                if (this.RevalidationApplicable)
                {
                    // Free of charge means all five penalty amounts in RevalidationPricing are
                    // zero, as RuleSimplePrice.FreeOfCharge checks.
                    if (this.RevalidationPricing.FreeOfCharge)
                    {
                        return "Free Of Charge";
                    }
                    else
                    {
                        string textStr = "Allowed with restrictions";

                        // Equal filing min and max produce one amount. For example, 50 EUR filing
                        // and 80 AUD sale give "Allowed with restrictions, Penalty Fee: 50 EUR (at
                        // todays exchange rates 80 AUD)", with amounts shown as AmountFormatted
                        // renders them.
                        if (this.RevalidationPricing.PenaltyMinMaxFilingCurrencyEqual)
                        {
                            textStr += ", Penalty Fee: " + this.RevalidationPricing.PenaltyMinFilingCurrency.AmountFormatted + " " + this.RevalidationPricing.PenaltyMinFilingCurrency.Currency + " (at todays exchange rates " + this.RevalidationPricing.PenaltyMinSaleCurrency.AmountFormatted + " " + this.RevalidationPricing.PenaltyMinSaleCurrency.Currency + ")"; ;
                        }
                        else
                        {
                            // For a range, the sale-currency label is taken from the minimum sale
                            // amount for both ends. The single-or-range choice follows the filing
                            // amounts even if the sale amounts differ.
                            textStr += ", Penalty Fee Between: " + this.RevalidationPricing.PenaltyMinFilingCurrency.AmountFormatted + "/" + this.RevalidationPricing.PenaltyMaxFilingCurrency.AmountFormatted + " " + this.RevalidationPricing.PenaltyMinFilingCurrency.Currency + " (at todays exchange rates " + this.RevalidationPricing.PenaltyMinSaleCurrency.AmountFormatted + "/" + this.RevalidationPricing.PenaltyMaxSaleCurrency.AmountFormatted + " " + this.RevalidationPricing.PenaltyMinSaleCurrency.Currency + ")";
                        }

                        // PenaltyMaxTicket must be set here too. Its amount and currency close the
                        // sentence after the separator.
                        textStr += tktFeeSeparator + "Maximum fee for entire ticket (per Revalidation): " + this.RevalidationPricing.PenaltyMaxTicket.AmountFormatted + " " + this.RevalidationPricing.PenaltyMaxTicket.Currency;

                        return textStr;
                    }
                }
                else
                {
                    // When revalidation does not apply, the text points readers to the reissue
                    // conditions.
                    return "Not Applicable (See Reissue Conditions)";
                }
            }

            // Reached only for gds values other than AMADEUS.
            return string.Empty;
        }

        /// <summary>
        /// Builds the reissue sentence with the same structure as the revalidation text, but reads
        /// ReissueAllowed and ReissuePricing.
        /// </summary>
        public string TemplateDefault_ReissueText(string gds, string tktFeeSeparator)
        {
            //Amadeus
            if (gds.Equals("AMADEUS", StringComparison.InvariantCultureIgnoreCase))
            {
                // ReissuePricing must be set whenever ReissueAllowed is true, because its amounts
                // are read without a null check.
                if (this.ReissueAllowed)
                {
                    if (this.ReissuePricing.FreeOfCharge)
                    {
                        return "Free Of Charge";
                    }
                    else
                    {
                        string textStr = "Allowed with restrictions";

                        // As with revalidation, equal filing amounts give one penalty figure, and
                        // unequal ones give a "min/max" pair in both currencies.
                        if (this.ReissuePricing.PenaltyMinMaxFilingCurrencyEqual)
                        {
                            textStr += ", Penalty Fee: " + this.ReissuePricing.PenaltyMinFilingCurrency.AmountFormatted + " " + this.ReissuePricing.PenaltyMinFilingCurrency.Currency + " (at todays exchange rates " + this.ReissuePricing.PenaltyMinSaleCurrency.AmountFormatted + " " + this.ReissuePricing.PenaltyMinSaleCurrency.Currency + ")"; ;
                        }
                        else
                        {
                            textStr += ", Penalty Fee Between: " + this.ReissuePricing.PenaltyMinFilingCurrency.AmountFormatted + "/" + this.ReissuePricing.PenaltyMaxFilingCurrency.AmountFormatted + " " + this.ReissuePricing.PenaltyMinFilingCurrency.Currency + " (at todays exchange rates " + this.ReissuePricing.PenaltyMinSaleCurrency.AmountFormatted + "/" + this.ReissuePricing.PenaltyMaxSaleCurrency.AmountFormatted + " " + this.ReissuePricing.PenaltyMinSaleCurrency.Currency + ")";
                        }

                        // The clause after the separator names the reissue explicitly, so it reads
                        // differently from the refund text.
                        textStr += tktFeeSeparator + "Maximum fee for entire ticket (per Reissue): " + this.ReissuePricing.PenaltyMaxTicket.AmountFormatted + " " + this.ReissuePricing.PenaltyMaxTicket.Currency;

                        return textStr;
                    }
                }
                else
                {
                    // Refused reissues get a fixed "Not Allowed" with no pricing details.
                    return "Not Allowed";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the refund sentence. It differs from the other two in one way: free-format text,
        /// when flagged, replaces all pricing output.
        /// </summary>
        public string TemplateDefault_RefundText(string gds, string tktFeeSeparator)
        {
            //Amadeus
            if (gds.Equals("AMADEUS", StringComparison.InvariantCultureIgnoreCase))
            {
                if (this.RefundAllowed)
                {
                    // When FreeFormatTextProvided is true, RefundPricing is never read, so it may
                    // be null. The text is appended after "Allowed, ". For example, "CHANGES
                    // PERMITTED" gives "Allowed, CHANGES PERMITTED".
                    if (this.FreeFormatTextProvided)
                    {
                        return "Allowed, " + this.FreeFormatText;
                    }
                    else
                    {
                        // Without free text, RefundPricing must be set. Zero on all five amounts
                        // yields "Free Of Charge".
                        if (this.RefundPricing.FreeOfCharge)
                        {
                            return "Free Of Charge";
                        }
                        else
                        {
                            string textStr = "Allowed with restrictions";

                            // A filing min of 50 and max of 100 fails this check. The else branch
                            // then writes the pair as "50/100" followed by the filing currency.
                            if (this.RefundPricing.PenaltyMinMaxFilingCurrencyEqual)
                            {
                                textStr += ", Penalty Fee: " + this.RefundPricing.PenaltyMinFilingCurrency.AmountFormatted + " " + this.RefundPricing.PenaltyMinFilingCurrency.Currency + " (at todays exchange rates " + this.RefundPricing.PenaltyMinSaleCurrency.AmountFormatted + " " + this.RefundPricing.PenaltyMinSaleCurrency.Currency + ")"; ;
                            }
                            else
                            {
                                textStr += ", Penalty Fee Between: " + this.RefundPricing.PenaltyMinFilingCurrency.AmountFormatted + "/" + this.RefundPricing.PenaltyMaxFilingCurrency.AmountFormatted + " " + this.RefundPricing.PenaltyMinFilingCurrency.Currency + " (at todays exchange rates " + this.RefundPricing.PenaltyMinSaleCurrency.AmountFormatted + "/" + this.RefundPricing.PenaltyMaxSaleCurrency.AmountFormatted + " " + this.RefundPricing.PenaltyMinSaleCurrency.Currency + ")";
                            }

                            // The refund clause omits the "(per ...)" qualifier that the reissue
                            // and revalidation texts add.
                            textStr += tktFeeSeparator + "Maximum fee for entire ticket: " + this.RefundPricing.PenaltyMaxTicket.AmountFormatted + " " + this.RefundPricing.PenaltyMaxTicket.Currency;

                            return textStr;
                        }
                    }
                }
                else
                {
                    return "Not Allowed";
                }
            }

            // Non-Amadeus names return empty here as well, so callers cannot tell this result
            // apart from a missing value.
            return string.Empty;
        }
    }
}
