/*
 * Catch-all form of payment. FriendlyName returns OtherName, which defaults to "Other" and can be
 * set.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    public class FOPOther : FOPBase
    {
        public string OtherName { get; set; } = "Other";

        public override string FriendlyName { get { return OtherName; } }
    }
}
