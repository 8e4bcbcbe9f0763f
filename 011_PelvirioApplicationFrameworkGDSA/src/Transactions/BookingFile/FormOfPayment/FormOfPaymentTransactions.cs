/*
 * Reads form-of-payment elements out of the cached booking XML and sends new ones as cryptic
 * entries. GetFormOfPayment keeps dataElementsIndiv nodes whose segmentName is "FP", parses each
 * node's long free text with FOPConverter, and stamps the result with its line number and its
 * passenger and segment associations. Both send overloads build an FP-prefixed command, pass it to
 * GDSConnector, and then judge success by reading GDSCache.LastCrypticResponse.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.FormOfPayment
{
    public class FormOfPaymentTransactions : IFormOfPaymentTransactions
    {
        public List<FOPBase> GetFormOfPayment()
        {
            List<FOPBase> tmpLst = new List<FOPBase>();

            // Each dataElementsIndiv must have elementManagementData with a segmentName child, or
            // the chained Element calls throw.
            foreach (var BookingElement in GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(de => de.Element("elementManagementData").Element("segmentName").Value == "FP"))
            {
                var tmpBookingElement = BookingElement;

                var associations = new AssociationsConverter(tmpBookingElement);

                var tmpVal = FOPConverter.ExtractFOPFromXML(tmpBookingElement.Element("otherDataFreetext").Element("longFreetext").Value);
                
                tmpVal.OrigID = "FP";
                // A non-numeric lineNumber makes Convert.ToInt32 throw, which aborts the whole
                // list.
                tmpVal.OrigNumber = Convert.ToInt32(tmpBookingElement.Element("elementManagementData").Element("lineNumber").Value);
                tmpVal.OrigPassengerAssociation = associations.Passengers;
                tmpVal.OrigSegmentAssociation = associations.Segments;
                tmpLst.Add(tmpVal);
            }

            return tmpLst;
        }

        public bool SendFormOfPayment(string FOPText)
        {
            if (string.IsNullOrEmpty(FOPText))
            {
                return false;
            }

            // The check is case-sensitive, so "CCVI..." becomes "FPCCVI..." while "fp..." also
            // gets the prefix.
            if (!FOPText.StartsWith("FP"))
            {
                FOPText = "FP" + FOPText;
            }
            GDSConnector.SendCrypticEntry(FOPText, true, false);

            // Success is taken from the cached last response, not from a value returned by the
            // send call.
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }

        public bool SendFormOfPayment(string CreditCardVendor, string CreditCardNumber, string CreditCardExpiry, string CreditCardApprovalCode)
        {
            // Only number and expiry are required; an empty vendor is allowed.
            if (string.IsNullOrEmpty(CreditCardNumber) || string.IsNullOrEmpty(CreditCardExpiry))
            {
                return false;
            }

            // Vendor "VI", number "1234" and expiry "X" give "FPCCVI1234/X"; approval code "A1"
            // then makes it "FPCCVI1234/X/A1".
            string tmpCrypticEntry = $"FPCC{CreditCardVendor}{CreditCardNumber}/{CreditCardExpiry}";

            // Append Approval Code
            if (!string.IsNullOrEmpty(CreditCardApprovalCode))
            {
                tmpCrypticEntry = $"{tmpCrypticEntry}/{CreditCardApprovalCode}";
            }

            GDSConnector.SendCrypticEntry(tmpCrypticEntry, true, false);

            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }
    }
}
