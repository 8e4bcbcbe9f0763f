/*
 * Credit card form of payment holding the card number, vendor, authorisation and expiry as
 * strings. FriendlyName returns CardName, which starts as "Credit Card" and can be replaced for
 * each card.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPCreditCard : FOPBase
    {
        public string Number { get; set; }
        public string CCVendor { get; set; }
        public string AuthNum { get; set; }
        public string Expiry { get; set; }
        public string CardName { get; set; } = "Credit Card";

        public override string FriendlyName { get { return CardName; } }
    }
}
