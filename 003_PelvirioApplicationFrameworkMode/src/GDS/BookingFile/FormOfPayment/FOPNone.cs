/*
 * No-payment form. FriendlyName returns NoneName, which defaults to "None" and can be set.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPNone : FOPBase
    {
        public string NoneName { get; set; } = "None";

        public override string FriendlyName { get { return NoneName; } }
    }
}
