/*
 * Builds a form-of-payment model from a PNR XML fragment. It checks for CheckFOP, then
 * CreditCardFOP, then OtherFOP descendants, and returns at the first kind found. OtherFOP maps its
 * numeric code to a model type and a CrypticCode. Code 99 is decided by its AdditionalInfo text.
 * If none of the three is present and defaultFallBack is set, the method runs once more against
 * the cached PNR's first PNRBFRetrieve element. Otherwise it returns FOPNone.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Helpers
{
    public class FOPConverter
    {
        public static FOPBase ExtractFOPFromXML(XElement Xml, bool defaultFallBack = false)
        {
            //Encapsulate FOP Creation/determination.
            if (Xml.Descendants("CheckFOP").FirstOrDefault() is not null)
            {
                // A check element wins even if card or other payment elements are also present.
                return new FOPCheque() { CrypticCode = "CHECK" };
            }
            if (Xml.Descendants("CreditCardFOP").FirstOrDefault() is not null)
            {
                XElement ccfxml = Xml.Descendants("CreditCardFOP").FirstOrDefault();
                // Vnd, Acct and ExpDt must exist or .Value throws; only ID is optional. The
                // account number loses trailing spaces, and the expiry is left-padded to four
                // characters, e.g. "325" becomes "0325".
                FOPCreditCard ccf = new FOPCreditCard()
                {
                    GDSSpecificId = ccfxml.Element("ID")?.Value,
                    CCVendor = ccfxml.Element("Vnd").Value,
                    Number = ccfxml.Element("Acct").Value.TrimEnd(' '),
                    Expiry = ccfxml.Element("ExpDt").Value.PadLeft(4, '0'),
                    CrypticCode = "CC"
                };
                if (ccf.GDSSpecificId == "10") ccf.CardName = "Debit Card";
                // Every AdditionalInfo must have an ID child, or the filter throws. Only the first
                // entry with ID "1" supplies AuthNum, taken from its Dt.
                var aryNode = ccfxml.Descendants("AdditionalInfoAry").Descendants("AdditionalInfo").Where(ai => ai.Element("ID").Value == "1");
                if (aryNode.Any())
                    ccf.AuthNum = aryNode.First().Element("Dt").Value;
                return ccf;
            }
            if (Xml.Descendants("OtherFOP").FirstOrDefault() is not null)
            {
                XElement ofpNode = Xml.Descendants("OtherFOP").FirstOrDefault();
                // ID takes precedence over FOPID. If neither exists, the code throws.
                string id = ofpNode.Element("ID") is not null ? ofpNode.Element("ID").Value : ofpNode.Element("FOPID").Value;
                // Codes 1 to 9 match with or without a leading zero, while 11 to 18 match only as
                // two digits. Codes such as "10", "2" or "6" reach the default case.
                switch (id)
                {
                    case "01":
                    case "1":
                        return new FOPCash() { GDSSpecificId = id, CrypticCode = "CASH" };
                    case "03":
                    case "3":
                        return new FOPNonRef() { GDSSpecificId = id, CrypticCode = "NONREF" };
                    case "04":
                    case "4": 
                        return new FOPMiscellaneous() { GDSSpecificId = id, CrypticCode = "MISC" };
                    case "05":
                    case "5":
                        return new FOPInvoice() { GDSSpecificId = id, CrypticCode = "INVOICE" };
                    case "07":
                    case "7":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "GOV" };
                    case "08":
                    case "8":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "PCASH" };
                    case "09":
                    case "9":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "CREDIT" };
                    case "11":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "AKBONS" };
                    case "12":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "PAYLATE" };
                    case "13":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "EXC" };
                    case "14":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "MONEYORDER" };
                    case "15":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "TRAVCHECK" };
                    case "16":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "SPECIAL GOV REQUEST" };
                    case "17":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "MULTIPLE" };
                    case "18":
                        return new FOPOther() { GDSSpecificId = id, CrypticCode = "CERTIFICATE" };
                    case "99":
                        {
                            List<AdditionalInfo> addInfoList = new List<AdditionalInfo>();
                            var addInfoInvoices = ofpNode.Descendants("AdditionalInfoAry").Descendants("AdditionalInfo").Descendants("Dt").Where(v => v.Value.StartsWith("NV"));
                            var addInfoNonRef = ofpNode.Descendants("AdditionalInfoAry").Descendants("AdditionalInfo").Descendants("Dt").Where(v => v.Value.StartsWith("ONREF"));
                            // The invoice test runs before the non-refundable test, so Dt values
                            // matching both prefixes give an invoice.
                            if (addInfoInvoices.Any())
                                return new FOPInvoice() { GDSSpecificId = id, CrypticCode = "INVOICE" };
                            if (addInfoNonRef.Any())
                                return new FOPNonRef() { GDSSpecificId = id, CrypticCode = "NONREF" };

                            // Here AdditionalInfoAry must be a direct child of OtherFOP, unlike
                            // the descendant searches above.
                            foreach (XElement AdditionalInfoParent in ofpNode.Element("AdditionalInfoAry").Elements("AdditionalInfo"))
                            {
                                // A missing ID or Dt becomes null in the list instead of throwing.
                                addInfoList.Add(new AdditionalInfo() { Id = AdditionalInfoParent.Element("ID")?.Value, Data = AdditionalInfoParent.Element("Dt")?.Value });
                            }
                            return new FOPOther() { GDSSpecificId = id, CrypticCode = "FREEFORM", AdditionalInfo = addInfoList };
                        }
                    default:
                        return new FOPNone(); //Otherwise is NONE-RET flagged and something has gone wrong
                }
            }
            // Passing false makes the retry return FOPNone rather than recurse again if the cached
            // PNR has no payment element.
            if (defaultFallBack) return FOPConverter.ExtractFOPFromXML(GDSCache.GDSPNR.Root.Descendants("PNRBFRetrieve").FirstOrDefault(), false);
            return new FOPNone();
        }
    }
}
