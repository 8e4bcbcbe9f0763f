/*
 * Miscellaneous form of payment, whose FriendlyName is always "Miscellaneous".
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPMiscellaneous : FOPBase
    {
        public override string FriendlyName { get { return "Miscellaneous"; } }
    }
}
