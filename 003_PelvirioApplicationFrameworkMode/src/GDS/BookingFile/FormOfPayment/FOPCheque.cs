/*
 * Cheque form of payment, whose FriendlyName is always "Cheque".
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPCheque : FOPBase
    {
        public override string FriendlyName { get { return "Cheque"; } }
    }
}
