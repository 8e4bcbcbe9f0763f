/*
 * Turns a Sabre payment XML element into one of the form-of-payment models derived from FOPBase.
 * ExtractFOPFromXMLEDRS reads the lowercase "type"/"sequence" attributes and elements in the
 * GDSCache.SNSEDoc namespace. ExtractFOPFromXMLTCRS reads "Type"/"RPH" and elements in
 * GDSCache.SNS2011. Both switch on the two-letter type code, and for cash-like codes they classify
 * free text by prefix (CA, CH/CK, CC) and then by keyword (NONREF, INV, MISC), parsing card text
 * with a regex fetched by name through ZENMETRAConfigHelper.RegExFromSOA. Codes or text that match
 * nothing produce an FOPNone object.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Helpers
{
    public class FOPConverter
    {
        /// <summary>
        /// Converts one EDRS payment element. Every result except FOPNone carries the Other/Details
        /// texts as AdditionalInfo, and the element must have a "type" attribute, since its Value
        /// is read directly.
        /// </summary>
        public static FOPBase ExtractFOPFromXMLEDRS(XElement paymentElement)
        {
            string type = paymentElement.Attribute("type").Value;
            // A missing or empty "sequence" gives line number 1, so sequence="3" gives 3 and no
            // attribute gives 1. Non-numeric text makes Convert.ToInt32 throw.
            int LineNumber = string.IsNullOrEmpty(paymentElement.Attribute("sequence")?.Value) ? 1 : Convert.ToInt32(paymentElement.Attribute("sequence").Value);
            // Gathers every Details text under any Other descendant, dropping entries that contain
            // the placeholder phrase "Intentionally left empty".
            var additionalInfoData = paymentElement.Descendants(GDSCache.SNSEDoc + "Other").Descendants(GDSCache.SNSEDoc + "Details").Where(od => od.Value != null && !od.Value.Contains("Intentionally left empty"));
            var additionalInfoList = new List<AdditionalInfo>();
            if (additionalInfoData.Any())
            {
                foreach (var aid in additionalInfoData)
                {
                    additionalInfoList.Add(new AdditionalInfo { Data = aid.Value });
                }
            }
            switch (type)
            {
                // CA and MS share one branch: an optional Remarks text is classified first, and
                // the bare type code is used only when Remarks is absent.
                case "CA":
                case "MS":
                    var remarkNode = paymentElement.Element(GDSCache.SNSEDoc + "Remarks");
                    string remark = remarkNode == null ? null : remarkNode.Value;

                    if (remark != null)
                    {
                        // Prefix checks run before the keyword checks, so a remark such as "CHINV"
                        // becomes a cheque, not an invoice.
                        if (remark.StartsWith("CA"))
                        {
                            return new FOPCash()
                            {
                                CrypticCode = "CASH",
                                OrigData = remark,
                                OrigNumber = LineNumber,
                                AdditionalInfo = additionalInfoList
                            };
                        }
                        if (remark.StartsWith("CH") || remark.StartsWith("CK"))
                        {
                            return new FOPCheque()
                            {
                                CrypticCode = "CHECK",
                                OrigData = remark,
                                OrigNumber = LineNumber,
                                AdditionalInfo = additionalInfoList
                            };
                        }
                        if (remark.StartsWith("CC"))
                        {
                            // The pattern comes from configuration under the name
                            // "Sabre_CreditCardCC" and has to define the named groups VendorCode,
                            // Expiry and CardNumber. Otherwise those groups give empty strings.
                            var remarkCard = Regex.Match(remark, ZENMETRAConfigHelper.RegExFromSOA("Sabre_CreditCardCC"));
                            if (remarkCard.Success)
                            {
                                return new FOPCreditCard()
                                {
                                    CrypticCode = "CC",
                                    CCVendor = remarkCard.Groups["VendorCode"].Value,
                                    Expiry = remarkCard.Groups["Expiry"].Value,
                                    Number = remarkCard.Groups["CardNumber"].Value,
                                    OrigData = remark,
                                    OrigNumber = LineNumber,
                                    AdditionalInfo = additionalInfoList
                                };
                            }
                            // Card text that fails the pattern returns FOPNone at once and never
                            // reaches the NONREF, INV or MISC checks.
                            return new FOPNone();
                        }
                        if (remark.Contains("NONREF"))
                        {
                            return new FOPNonRef()
                            {
                                CrypticCode = "NONREF",
                                OrigData = remark,
                                OrigNumber = LineNumber,
                                AdditionalInfo = additionalInfoList
                            };
                        }
                        if (remark.Contains("INV"))
                        {
                            return new FOPInvoice()
                            {
                                CrypticCode = "INVOICE",
                                OrigData = remark,
                                OrigNumber = LineNumber,
                                AdditionalInfo = additionalInfoList
                            };
                        }
                        if (remark.Contains("MISC"))
                        {
                            return new FOPMiscellaneous()
                            {
                                CrypticCode = "MISC",
                                OrigData = remark,
                                OrigNumber = LineNumber,
                                AdditionalInfo = additionalInfoList
                            };
                        }
                        // A remark that matches no prefix or keyword gives FOPNone, even when the
                        // type was CA.
                        return new FOPNone();
                    }
                    // With no Remarks, the code decides the result: CA becomes cash and MS becomes
                    // miscellaneous, with the type code itself kept as OrigData.
                    if (type == "CA")
                    {
                        return new FOPCash()
                        {
                            CrypticCode = "CASH",
                            OrigData = type,
                            OrigNumber = LineNumber,
                            AdditionalInfo = additionalInfoList
                        };
                    }
                    else
                    {
                        return new FOPMiscellaneous()
                        {
                            CrypticCode = "MISC",
                            OrigData = type,
                            OrigNumber = LineNumber,
                            AdditionalInfo = additionalInfoList
                        };
                    }
                case "CK":
                    // The Check element is required, because its Value is read without a null
                    // check. A leading "CK" is removed, so "CK1234" is stored as "1234".
                    var CKcheck = paymentElement.Element(GDSCache.SNSEDoc + "Check").Value;
                    return new FOPCheque()
                    {
                        CrypticCode = "CK",
                        OrigData = CKcheck.StartsWith("CK") ? CKcheck.Substring(2) : CKcheck,
                        OrigNumber = LineNumber,
                        AdditionalInfo = additionalInfoList
                    };
                case "CH":
                    // The same as the CK case but for the "CH" prefix, so "CH5678" is stored as
                    // "5678". A value without the prefix is kept whole.
                    var check = paymentElement.Element(GDSCache.SNSEDoc + "Check").Value;
                    return new FOPCheque()
                    {
                        CrypticCode = "CH",
                        OrigData = check.StartsWith("CH") ? check.Substring(2) : check,
                        OrigNumber = LineNumber,
                        AdditionalInfo = additionalInfoList
                    };
                case "CC":
                    // The Card element is required, because Details is read from it with no null
                    // check. The card's own Details text is added after the Other/Details entries.
                    var card = paymentElement.Element(GDSCache.SNSEDoc + "Card");
                    var details = card.Element(GDSCache.SNSEDoc + "Details");
                    string info = details == null ? null : details.Value;
                    if (info != null)
                    {
                        additionalInfoList.Add(new AdditionalInfo { Data = info });
                    }
                    // In this branch the approval code, card type, expiry and masked number are
                    // null when absent, and OrigData is not set.
                    return new FOPCreditCard()
                    {
                        CrypticCode = "CC",
                        AuthNum = paymentElement.Element(GDSCache.SNSEDoc + "ApprovalCode")?.Value,
                        CCVendor = card.Attribute("cardType")?.Value,
                        Expiry = card.Element(GDSCache.SNSEDoc + "ExpireDate")?.Value,
                        Number = card.Element(GDSCache.SNSEDoc + "MaskedCardNumber")?.Value,
                        OrigNumber = LineNumber,
                        AdditionalInfo = additionalInfoList
                    };
                default:
                    return new FOPNone();
            }
        }

        /// <summary>
        /// Converts one TCRS payment element. Unlike the EDRS form, no result here carries
        /// AdditionalInfo, and a missing "Type" attribute throws when its Value is read.
        /// </summary>
        public static FOPBase ExtractFOPFromXMLTCRS(XElement paymentElement)
        {
            string type = paymentElement.Attribute("Type").Value;
            // The RPH attribute plays the sequence role: missing or empty gives 1, and non-numeric
            // text throws.
            int LineNumber = string.IsNullOrEmpty(paymentElement.Attribute("RPH")?.Value) ? 1 : Convert.ToInt32(paymentElement.Attribute("RPH").Value);
            switch (type)
            {
                case "CA":
                    string CAtext = paymentElement.Element(GDSCache.SNS2011 + "Text").Value;

                    // A CA element whose Text does not start with "CA" breaks out of the switch
                    // instead of returning. It is then classified by the text checks that follow
                    // the switch.
                    if (CAtext.StartsWith("CA"))
                    {
                        return new FOPCash()
                        {
                            CrypticCode = "CASH",
                            OrigData = CAtext,
                            OrigNumber = LineNumber
                        };
                    }
                    // This break is the only way to reach the code after the switch, because every
                    // other case returns.
                    break;
                case "CK":
                    var CKtext = paymentElement.Element(GDSCache.SNS2011 + "Text").Value;
                    return new FOPCheque()
                    {
                        CrypticCode = "CK",
                        OrigData = CKtext.StartsWith("CK") ? CKtext.Substring(2) : CKtext,
                        OrigNumber = LineNumber
                    };
                case "CH":
                    var text = paymentElement.Element(GDSCache.SNS2011 + "Text").Value;
                    return new FOPCheque()
                    {
                        CrypticCode = "CH",
                        OrigData = text.StartsWith("CH") ? text.Substring(2) : text,
                        OrigNumber = LineNumber
                    };
                case "CC":
                    // CC_Info, its PaymentCard child, that child's Code and ExpirationDate
                    // attributes, and the element's ReferenceNumber attribute are all required
                    // here. A missing one throws.
                    var card = paymentElement.Element(GDSCache.SNS2011 + "CC_Info");
                    return new FOPCreditCard()
                    {
                        CrypticCode = "CC",
                        AuthNum = paymentElement.Attribute("ApprovalID") == null ? string.Empty : paymentElement.Attribute("ApprovalID").Value,
                        CCVendor = card.Element(GDSCache.SNS2011 + "PaymentCard").Attribute("Code").Value,
                        Expiry = card.Element(GDSCache.SNS2011 + "PaymentCard").Attribute("ExpirationDate").Value,
                        Number = paymentElement.Attribute("ReferenceNumber").Value,
                        OrigNumber = LineNumber
                    };
                default:
                    return new FOPNone();
            }
            // This reads the same Text that the CA case already found not to begin with "CA". For
            // example, "CK99" here yields a cheque with CrypticCode "CHECK" and the full text
            // kept.
            var data = paymentElement.Element(GDSCache.SNS2011 + "Text").Value;
            if (data.StartsWith("CH") || data.StartsWith("CK"))
            {
                return new FOPCheque()
                {
                    CrypticCode = "CHECK",
                    OrigData = data,
                    OrigNumber = LineNumber
                };
            }
            if (data.StartsWith("CC"))
            {
                // The card text uses the same configured pattern as the EDRS remarks. A failed
                // match returns FOPNone without trying the keyword checks.
                var cc = Regex.Match(data, ZENMETRAConfigHelper.RegExFromSOA("Sabre_CreditCardCC"));
                if (cc.Success)
                {
                    return new FOPCreditCard()
                    {
                        CrypticCode = "CC",
                        CCVendor = cc.Groups["VendorCode"].Value,
                        Expiry = cc.Groups["Expiry"].Value,
                        Number = cc.Groups["CardNumber"].Value,
                        OrigData = data,
                        OrigNumber = LineNumber
                    };
                }
                return new FOPNone();
            }
            // The keyword checks use Contains and run in a fixed order. Text holding both "NONREF"
            // and "INV" becomes non-refundable, because that check comes first.
            if (data.Contains("NONREF"))
            {
                return new FOPNonRef()
                {
                    CrypticCode = "NONREF",
                    OrigData = data,
                    OrigNumber = LineNumber,
                };
            }
            if (data.Contains("INV"))
            {
                return new FOPInvoice()
                {
                    CrypticCode = "INVOICE",
                    OrigData = data,
                    OrigNumber = LineNumber
                };
            }
            if (data.Contains("MISC"))
            {
                return new FOPMiscellaneous()
                {
                    CrypticCode = "MISC",
                    OrigData = data,
                    OrigNumber = LineNumber
                };
            }
            // Text that matches no prefix or keyword gives FOPNone, the same result the EDRS form
            // gives for an unmatched remark.
            return new FOPNone();
        }
    }
}
