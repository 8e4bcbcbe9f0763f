/*
 * Extends Vendor with a Status value and a free-text status string.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class CrossAccrualVendor : Vendor
    {
        public Status Status { get; set; }

        public string StatusText { get; set; }
    }
}
