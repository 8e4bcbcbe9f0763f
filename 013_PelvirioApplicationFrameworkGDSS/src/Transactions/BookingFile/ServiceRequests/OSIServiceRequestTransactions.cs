/*
 * Collects every GenericSpecialRequests element in the cached reservation with msgType "O" and
 * turns each into an OSI. Its id becomes OrigNumber, its AirlineCode becomes the vendor code, and
 * its FreeText becomes OrigData. A missing AirlineCode or FreeText element leaves the matching
 * value null.
 */
using Pelvirio.ApplicationFramework.GDS.Sabre.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ServiceRequests
{
    public class OSIServiceRequestTransactions : IOSIServiceRequestTransactions
    {
        public List<OSI> GetOSIServiceRequests()
        {
            var tmpOSIs = new List<OSI>();

            // Only messages whose msgType is exactly "O" are taken from the whole document,
            // wherever they are nested.
            var osis = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "GenericSpecialRequests").Where(osi => osi.Attribute("msgType").Value == "O");
            foreach (var osi in osis)
            {
                tmpOSIs.Add(new OSI()
                {
                    OrigNumber = Convert.ToInt32(osi.Attribute("id").Value),
                    Vendor = new Models.General.Vendor() { Code = osi.Element(GDSCache.SNSGetRes + "AirlineCode")?.Value },
                    OrigData = osi.Element(GDSCache.SNSGetRes + "FreeText")?.Value
                });
            }
            return tmpOSIs;
        }
    }
}
