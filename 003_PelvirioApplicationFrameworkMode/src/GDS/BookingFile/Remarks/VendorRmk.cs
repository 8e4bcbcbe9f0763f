/*
 * Remark addressed to a vendor, carrying the vendor's code, its type and a category string.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks
{
    public class VendorRmk : Remark
    {
        public string VendorCode { get; set; }
        public string VendorType { get; set; }
        public string Category { get; set; }
    }
}
