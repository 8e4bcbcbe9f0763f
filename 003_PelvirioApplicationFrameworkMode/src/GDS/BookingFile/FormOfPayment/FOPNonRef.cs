/*
 * Non-refundable form of payment, whose FriendlyName is always "NonRef".
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPNonRef : FOPBase
    {
        public override string FriendlyName { get { return "NonRef"; } }
    }
}
