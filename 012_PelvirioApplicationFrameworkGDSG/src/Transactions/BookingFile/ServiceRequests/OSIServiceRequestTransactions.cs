/*
 * Builds one OSI entry for each OSI element in the cached PNR (GDSCache.GDSPNR), keeping GFAXNum
 * as the number, OSIV as the vendor code and OSIMsg as the raw text; the vendor type is inferred
 * from the message prefix alone.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ServiceRequests
{
    /// <summary>
    /// This class is used to fetch OSI items from the PNR
    /// </summary>
    public class OSIServiceRequestTransactions : IOSIServiceRequestTransactions
    {
        /// <summary>
        /// Method to Get OSI type of SSRs
        /// </summary>
        /// <returns></returns>
        public List<OSI> GetOSIServiceRequests()
        {
            var osiList = new List<OSI>();

            var osis = GDSCache.GDSPNR.Descendants("OSI");

            foreach (var osi in osis)
            {
                // OSIMsg, OSIV and GFAXNum are all required: a missing one throws
                // NullReferenceException, and a non-numeric GFAXNum throws FormatException.
                var remark = osi.Element("OSIMsg").Value;
                // Only the prefix counts, whatever the OSIV code is: text starting HHL gives a
                // hotel vendor, CCR a car vendor, and anything else None.
                var vendorType = remark.StartsWith("HHL")
                    ? Vendor.VendorType.Hotel
                    : (remark.StartsWith("CCR") ? Vendor.VendorType.Car : Vendor.VendorType.None);

                osiList.Add(new OSI()
                {
                    OrigNumber = Convert.ToInt32(osi.Element("GFAXNum").Value),
                    Vendor = new Vendor()
                    {
                        Code = osi.Element("OSIV").Value,
                        Type = vendorType
                    },
                    OrigData = remark
                });
            }

            return osiList;
        }
        
    }
}
