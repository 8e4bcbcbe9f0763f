/*
 * Reads and writes the booking's form of payment using the cached PNR XML and the cryptic-entry
 * connector. The read parses the cached PNR. Each write builds an "F." entry, sends it through
 * GDSConnector, and then reports success from the error flag on the last cached cryptic response.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using System.Collections.Generic;
using System.Linq;
using FOPExtensions = Pelvirio.ApplicationFramework.GDS.Galileo.Helpers.FOPConverter;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.FormOfPayment
{
    public class FormOfPaymentTransactions : IFormOfPaymentTransactions
    {
        public List<FOPBase> GetFormOfPayment()
        {
            // The result is always a one-element list holding whatever the converter extracts from
            // the PNR root.
            return new List<FOPBase>
            {
                FOPExtensions.ExtractFOPFromXML(GDSCache.GDSPNR.Root, false)
            };
        }

        public bool SendFormOfPayment(string FOPText)
        {
            // Any existing check, credit card or other payment element in the PNR makes the entry
            // start with "F.@" instead of plain "F.".
            var pnrContainsExistingFOP = GDSCache.GDSPNR.Descendants().Any(n => n.Name == "CheckFOP" || n.Name == "CreditCardFOP" || n.Name == "OtherFOP");

            // Text that already starts with "F." is sent unchanged, so no "@" is added for it. For
            // example, "CK" on a PNR that already has a payment becomes "F.@CK".
            if (!FOPText.StartsWith("F."))
            {
                FOPText = $"F.{(pnrContainsExistingFOP ? "@" : string.Empty)}{FOPText}";
            }

            GDSConnector.SendCrypticEntry(FOPText, true, false);
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }

        public bool SendFormOfPayment(string CreditCardVendor, string CreditCardNumber, string CreditCardExpiry, string CreditCardApprovalCode)
        {
            // Returns false without sending anything when the number or expiry is empty. The
            // vendor and approval code may be empty.
            if (string.IsNullOrEmpty(CreditCardNumber) || string.IsNullOrEmpty(CreditCardExpiry))
            {
                return false;
            }

            var pnrContainsExistingFOP = GDSCache.GDSPNR.Descendants().Any(n => n.Name == "CheckFOP" || n.Name == "CreditCardFOP" || n.Name == "OtherFOP");

            // For vendor V, number N, expiry E and approval A the entry is "F.VN/DE/AA", or
            // "F.@VN/DE/AA" when a payment already exists. Without an approval code the "/A" part
            // is left off.
            GDSConnector.SendCrypticEntry($"F.{(pnrContainsExistingFOP ? "@" : string.Empty)}{CreditCardVendor}{CreditCardNumber}/D{CreditCardExpiry}{(!string.IsNullOrEmpty(CreditCardApprovalCode) ? "/A" + CreditCardApprovalCode : string.Empty)}", true, false);

            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }
    }
}
