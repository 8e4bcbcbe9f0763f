using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    /// <summary>
    /// Builds one group entry per NG element found in the cached record.
    /// </summary>
    public class GroupBookingTransactions : IGroupBookingTransactions
    {
        public List<GroupBooking> GetGroupBookings()
        {
            List<GroupBooking> groupBookings = new List<GroupBooking>();

            IEnumerable<XElement> ngElements = GDSCache.GDSPNR.Descendants("travellerInfo").Where(ti => ti.Element("elementManagementPassenger") != null && ti.Element("elementManagementPassenger").Element("segmentName").Value == "NG");
            // Every NG entry receives the same assigned count, the total of all NM passengers.
            IEnumerable<XElement> nmElements = GDSCache.GDSPNR.Descendants("travellerInfo").Where(ti => ti.Element("elementManagementPassenger") != null && ti.Element("elementManagementPassenger").Element("segmentName").Value == "NM");
            foreach (XElement ngElement in ngElements)          // Currently NG elements cannot hold any group usage data, but the Group Usage Information element may change in the future (as per Green Sheet)
            {
                XElement travellerInformation = ngElement.Element("passengerData").Element("travellerInformation").Element("traveller");

                GroupBooking groupBooking = new GroupBooking()
                {
                    GroupName = travellerInformation.Element("surname").Value,
                    OrigNumber = 0,      // REF LINE - Not Used, Group Name Elements Cannot be Specified, and there is only one NG element allowed
                    NumberOfSeatsAllowed = Convert.ToInt32(travellerInformation.Element("quantity").Value),
                    NumberOfSeatsAssigned = nmElements.Count(),
                };
                // Display line shaped like "0. " + remaining seats padded to width 2 + name + "
                // NM:" + assigned padded to 2; e.g. 10 allowed, 3 assigned, name TOUR gives "0.
                // 7TOUR NM: 3".
                groupBooking.OrigData = "0. " + groupBooking.NumberOfSeatsRemaining.ToString().PadLeft(2, ' ') + groupBooking.GroupName + " NM:" + groupBooking.NumberOfSeatsAssigned.ToString().PadLeft(2, ' ');

                groupBookings.Add(groupBooking);
            }

            return groupBookings;
        }
    }
}
