/*
 * Collects the vendor remarks of the cached booking as VendorRmk models tagged "VR", one for each
 * VndRmk element in document order, as part of the partial RemarkTransactions class.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Remarks
{
    public partial class RemarkTransactions
    {
        #region Vendor Remarks

        /// <summary>
        /// All vendor remarks of the booking (VndRmk: number, vendor, incoming or outgoing type and
        /// text), associated or not.
        /// </summary>
        public List<VendorRmk> GetVendorRemarks()
        {
            var vendorRemarks = new List<VendorRmk>();
            foreach (XElement rmk in GDSCache.GDSPNR.Descendants("VndRmk"))
            {
                // SegNum is optional: when it is absent, the segment association gets an empty
                // string, so remarks without an association are kept. Rmk, RmkNum, Vnd and RmkType
                // are required, and a missing one or a non-numeric RmkNum throws.
                vendorRemarks.Add(new VendorRmk()
                {
                    GDSRemarkType = "VR",
                    OrigData = rmk.Element("Rmk").Value,
                    OrigNumber = Convert.ToInt32(rmk.Element("RmkNum").Value),
                    VendorCode = rmk.Element("Vnd").Value,
                    VendorType = rmk.Element("RmkType").Value,
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, rmk.Element("SegNum")?.Value ?? string.Empty)
                });
            }

            return vendorRemarks;
        }

        #endregion Vendor Remarks
    }
}
