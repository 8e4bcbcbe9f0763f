/*
 * Reads form-of-payment remarks from the cached Sabre booking XML and turns each into a typed
 * payment object. GetFormOfPayment selects Remark elements of type "FOP" under GDSCache.GDSPNR in
 * the SNSGetRes namespace and classifies each remark's text. Exact CASH or CHECK comes first, then
 * a credit-card pattern from configuration, then keyword tests, with FOPOther as the fallback.
 * Each result keeps the remark's index as OrigNumber. Both SendFormOfPayment overloads throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.FormOfPayment
{
    public class FormOfPaymentTransactions : IFormOfPaymentTransactions
    {
        public List<FOPBase> GetFormOfPayment()
        {
            var retVal = new List<FOPBase>();

            IEnumerable<XElement> elems = from el in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark")
                                          where el.Attribute("type").Value == "FOP"
                                          select el;

            foreach (XElement remark in elems)
            {
                // Null-conditional steps yield null when RemarkLines, RemarkLine or Text is
                // absent. Element returns the first match, so only the first remark line's text is
                // classified.
                string line = remark.Element(GDSCache.SNSGetRes + "RemarkLines")?.Element(GDSCache.SNSGetRes + "RemarkLine")?.Element(GDSCache.SNSGetRes + "Text")?.Value;
                int index = Convert.ToInt32(remark.Attribute("index").Value);

                // Remarks with no readable text are skipped, so the result can hold fewer entries
                // than there are FOP remarks.
                if (line != null)
                {
                    // Cases match whole text and are case-sensitive, so "CASH 100" falls to
                    // default and becomes FOPOther.
                    switch (line)
                    {
                        case "CASH":
                            retVal.Add(new FOPCash { OrigNumber = index, OrigData = line, CrypticCode = "CASH" });
                            break;
                        case "CHECK":
                            retVal.Add(new FOPCheque { OrigNumber = index, OrigData = line, CrypticCode = "CHECK" });
                            break;
                        default:
                            // The pattern is fetched by the key "Sabre_CreditCardRemark" and must
                            // define VendorCode, CardNumber and Expiry groups.
                            if (Regex.Match(line, ZENMETRAConfigHelper.RegExFromSOA("Sabre_CreditCardRemark")) is Match m && m.Success)
                            {
                                retVal.Add(new FOPCreditCard { CrypticCode = "CC", CCVendor = m.Groups["VendorCode"].Value, Number = m.Groups["CardNumber"].Value, Expiry = m.Groups["Expiry"].Value, OrigNumber = index });
                                // Leaves the switch, so a card match never reaches the keyword
                                // tests.
                                break;
                            }
                            // Test order decides overlaps: "NONREF INVOICE" becomes FOPNonRef.
                            // "INV" also catches any word containing it.
                            if (line.Contains("NONREF") || line.Contains("NON REF"))
                            {
                                retVal.Add(new FOPNonRef { CrypticCode = "NONREF", OrigData = line, OrigNumber = index });
                            }
                            else if (line.Contains("MISC"))
                            {
                                retVal.Add(new FOPMiscellaneous { CrypticCode = "MISC", OrigData = line, OrigNumber = index });
                            }
                            else if (line.Contains("INVOICE") || line.Contains("INV"))
                            {
                                retVal.Add(new FOPInvoice { CrypticCode = "INVOICE", OrigData = line, OrigNumber = index });
                            }
                            else
                            {
                                retVal.Add(new FOPOther { CrypticCode = "OTHER", OrigData = line, OrigNumber = index });
                            }
                            break;
                    }
                }
            }            
            return retVal;
        }



        public bool SendFormOfPayment(string FOPText)
        {
            throw new NotSupportedException();
        }


        public bool SendFormOfPayment(string CreditCardVendor, string CreditCardNumber, string CreditCardExpiry, string CreditCardApprovalCode)
        {
            throw new NotSupportedException();
        }
    }
}
