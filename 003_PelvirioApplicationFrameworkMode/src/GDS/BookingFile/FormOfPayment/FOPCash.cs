/*
 * Cash form of payment, whose FriendlyName is always "Cash".
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPCash : FOPBase
    {
        public override string FriendlyName { get { return "Cash"; } }
    }
}
