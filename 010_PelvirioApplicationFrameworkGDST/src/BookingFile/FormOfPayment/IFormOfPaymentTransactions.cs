/*
 * Declares reading the form of payment as FOPBase items and sending one, either as a single
 * free-text string or as four separate card fields; both sends return a bool.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment
{
    public interface IFormOfPaymentTransactions
    {
        List<FOPBase> GetFormOfPayment();
        bool SendFormOfPayment(string FOPText);
        bool SendFormOfPayment(string CreditCardVendor, string CreditCardNumber, string CreditCardExpiry, string CreditCardApprovalCode);
    }
}
