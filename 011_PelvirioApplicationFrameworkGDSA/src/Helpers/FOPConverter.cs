/*
 * Builds form-of-payment objects from two kinds of input: a free-text payment line and a
 * structured e-ticket payment node. ExtractFOPFromXML tries a fixed series of regular expressions,
 * fetched by key through ZENMETRAConfigHelper.RegExFromSOA, and the first that matches decides the
 * FOPBase subclass. The matched part is stripped and the rest is passed to GetValueFromText for an
 * amount. ExtractFOPFromETicketXML instead switches on the node's type code and combines its
 * amount element with a currency supplied by the caller. Both return a non-null object even when
 * nothing is recognised.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers
{
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
    using Pelvirio.ApplicationFramework.Models.General;
    using Pelvirio.ApplicationFramework.Shared.Helpers;

    public class FOPConverter
    {
        /// <summary>
        /// Tests the patterns in the order cash, credit card, cheque, non-refundable,
        /// miscellaneous, invoice, so text matching more than one pattern is classed by the
        /// earliest. Each branch keeps the full text in OrigDataUsedForFareMatchingOnAmadeus.
        /// OrigData holds what is left once every match of that pattern is removed. A null fopText
        /// makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static FOPBase ExtractFOPFromXML(string fopText)
        {
            if (Regex.IsMatch(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCash")))
            {
                var fop = new FOPCash();
                fop.OrigDataUsedForFareMatchingOnAmadeus = fopText;
                // Removing the pattern leaves the remainder from which GetValueFromText tries to
                // read an amount; if the remainder holds no currency, Value becomes a default
                // Money.
                fop.OrigData = Regex.Replace(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCash"), string.Empty);
                fop.CrypticCode = "CASH";
                fop.Value = GetValueFromText(fop.OrigData);
                return fop;
            }

            if (Regex.IsMatch(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCreditCard")))
            {
                var fop = new FOPCreditCard();
                fop.OrigDataUsedForFareMatchingOnAmadeus = fopText;
                fop.OrigData = Regex.Replace(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCreditCard"), string.Empty);
                fop.CrypticCode = "CC";
                fop.Value = GetValueFromText(fop.OrigData);

                // additional check for "CC" FOP. Sometimes information like Vendor code, Number, Expiry date and Authorisation code are included.
                var ccMatch = Regex.Match(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCreditCardDetails"));
                // The details pattern runs on the original fopText, not on OrigData, so its groups
                // can see text that the earlier replacement removed. Each optional group that did
                // not take part leaves its field as an empty string rather than null.
                if (ccMatch.Success)
                {
                    fop.CCVendor = ccMatch.Groups["Vendor"].Success ? ccMatch.Groups["Vendor"].Value : string.Empty;
                    fop.Number = ccMatch.Groups["CardNumber"].Success ? ccMatch.Groups["CardNumber"].Value : string.Empty;
                    fop.Expiry = ccMatch.Groups["ExpDate"].Success ? ccMatch.Groups["ExpDate"].Value : string.Empty;
                    // Value is replaced only when the Currency group is present; otherwise the
                    // amount taken from the plain text is kept.
                    fop.Value = ccMatch.Groups["Currency"].Success ? new Money { Currency = ccMatch.Groups["Currency"].Value, AmountAsString = ccMatch.Groups["Value"].Value } : fop.Value;
                    fop.AuthNum = ccMatch.Groups["AuthCode"].Success ? ccMatch.Groups["AuthCode"].Value : string.Empty;
                }

                return fop;
            }

            if (Regex.IsMatch(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCheque")))
            {
                var fop = new FOPCheque();
                fop.OrigDataUsedForFareMatchingOnAmadeus = fopText;
                fop.OrigData = Regex.Replace(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPCheque"), string.Empty);
                fop.CrypticCode = "CHECK";
                fop.Value = GetValueFromText(fop.OrigData);
                return fop;
            }

            if (Regex.IsMatch(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPNonRef")))
            {
                var fop = new FOPNonRef();
                fop.OrigDataUsedForFareMatchingOnAmadeus = fopText;
                fop.OrigData = Regex.Replace(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPNonRef"), string.Empty);
                fop.CrypticCode = "NONREF";
                fop.Value = GetValueFromText(fop.OrigData);
                return fop;
            }

            if (Regex.IsMatch(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPMisc")))
            {
                var fop = new FOPMiscellaneous();
                fop.OrigDataUsedForFareMatchingOnAmadeus = fopText;
                fop.OrigData = Regex.Replace(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPMisc"), string.Empty);
                fop.CrypticCode = "MS";
                fop.Value = GetValueFromText(fop.OrigData);
                return fop;
            }

            if (Regex.IsMatch(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPInvoice")))
            {
                var fop = new FOPInvoice();
                fop.OrigDataUsedForFareMatchingOnAmadeus = fopText;
                fop.OrigData = Regex.Replace(fopText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_FOPInvoice"), string.Empty);
                fop.CrypticCode = "INV";
                fop.Value = GetValueFromText(fop.OrigData);
                return fop;
            }

            // Reached only when no pattern matched; the returned FOPNone carries an empty
            // fare-matching string, and this method sets no OrigData, CrypticCode or Value on it.
            FOPNone fopnone = new FOPNone();
            fopnone.OrigDataUsedForFareMatchingOnAmadeus = string.Empty;
            return fopnone;
        }

        /// <summary>
        /// Maps the node's type element to a FOP subclass and cryptic code, giving every result the
        /// caller's currency and the amount element's text. A missing amount element leaves
        /// AmountAsString null, and a missing type element throws NullReferenceException. Several
        /// codes share FOPOther and differ only by CrypticCode; GR and SGR both become "GOV".
        /// </summary>
        public static FOPBase ExtractFOPFromETicketXML(XElement fopNode, string currency)
        {
            switch (fopNode.Element("type").Value)
            {
                case "AGT":
                    // agent cheque
                    var AGTfop = new FOPOther();
                    AGTfop.CrypticCode = "AGENT";
                    AGTfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return AGTfop;
                case "CA":
                    // cash
                    var CAfop = new FOPCash();
                    CAfop.CrypticCode = "CASH";
                    CAfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return CAfop;
                case "CC":
                    // credit card
                    var CCfop = new FOPCreditCard();
                    CCfop.CrypticCode = "CC";
                    // Each card field takes the element text when the element exists and an empty
                    // string otherwise, so a missing element never leaves these fields null.
                    CCfop.CCVendor = fopNode.Element("vendorCode") != null ? fopNode.Element("vendorCode")?.Value : string.Empty;
                    CCfop.Number = fopNode.Element("creditCardNumber") != null ? fopNode.Element("creditCardNumber")?.Value : string.Empty;
                    CCfop.Expiry = fopNode.Element("expiryDate") != null ? fopNode.Element("expiryDate")?.Value : string.Empty;
                    CCfop.AuthNum = fopNode.Element("approvalCode") != null ? fopNode.Element("approvalCode")?.Value : string.Empty;
                    CCfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return CCfop;
                case "CK":
                    // cheque
                    var CKfop = new FOPCheque();
                    CKfop.CrypticCode = "CHECK";
                    CKfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return CKfop;
                case "GR":
                    // government credit
                    var GRfop = new FOPOther();
                    GRfop.CrypticCode = "GOV";
                    GRfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return GRfop;
                case "MS":
                    // miscellaneous
                    var MSfop = new FOPMiscellaneous();
                    // This path sets "MISC" for FOPMiscellaneous, whereas ExtractFOPFromXML sets
                    // "MS". Code comparing CrypticCode therefore sees different values depending
                    // on which method built the payment.
                    MSfop.CrypticCode = "MISC";
                    MSfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return MSfop;
                case "NR":
                    // non refundable
                    var NRfop = new FOPNonRef();
                    NRfop.CrypticCode = "NONREF";
                    NRfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return NRfop;
                case "PT":
                    // passenger ticket and bagage check
                    var PTfop = new FOPOther();
                    PTfop.CrypticCode = "PTA";
                    PTfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return PTfop;
                case "SGR":
                    // student government credit
                    var SGRfop = new FOPOther();
                    SGRfop.CrypticCode = "GOV";
                    SGRfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return SGRfop;
                case "UN":
                    // united nation
                    var UNfop = new FOPOther();
                    UNfop.CrypticCode = "UNITED NATIONS";
                    UNfop.Value = new Money { AmountAsString = fopNode.Element("amount")?.Value, Currency = currency };
                    return UNfop;
            }

            // An unlisted type code, for example "XX", returns a bare FOPOther rather than null,
            // with no CrypticCode or Value set by this method.
            return new FOPOther();
        }

        /// <summary>
        /// Reads an amount from the text left after the payment-type pattern is removed. A Money
        /// with currency and amount is returned only when the configured pattern matches and its
        /// Currency group captured something. A failed match, an empty currency, or a pattern
        /// without a Currency group all give a default Money. The amount is stored as the captured
        /// string, unparsed.
        /// </summary>
        private static Money GetValueFromText(string FOPText)
        {
            // Check whether the text holds a monetary value with a currency
            var booleanMatch = Regex.Match(FOPText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_MonetaryValueInString"));
            if (booleanMatch.Success && !string.IsNullOrEmpty(booleanMatch.Groups["Currency"].Value))
            {
                return new Money { Currency = booleanMatch.Groups["Currency"].Value, AmountAsString = booleanMatch.Groups["Value"].Value };
            }

            return new Money();
        }
    }
}
