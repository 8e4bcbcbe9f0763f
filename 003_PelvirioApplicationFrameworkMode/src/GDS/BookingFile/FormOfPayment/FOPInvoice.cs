/*
 * Invoice form of payment, whose FriendlyName is always "Invoice".
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPInvoice : FOPBase
    {
        public override string FriendlyName { get { return "Invoice"; } }
    }
}
