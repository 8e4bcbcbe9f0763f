/*
 * Turns each group last-name entry (an LNameInfo element with NameType "G") in the cached PNR into
 * a GroupBooking; when no such entry exists, the result is an empty list.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All Group Booking methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IGroupBooking;
    /// </summary>
    public class GroupBookingTransactions : GDS.Transactions.BookingFile.IGroupBookingTransactions
    {
        public List<GroupBooking> GetGroupBookings()
        {
            var results = new List<GroupBooking>();

            var nameItems = GDSCache.GDSPNR.Descendants("LNameInfo").Where(lni => lni.Element("NameType").Value == "G");
            if (nameItems.Any())
            {
                foreach (var nameItem in nameItems)
                {
                    // NumPsgrs is taken as the seats remaining, and the seats allowed add the
                    // count of all FNameInfo elements in the PNR. For example, 5 remaining and 3
                    // names give 8 allowed. When there are several group entries, each one adds
                    // the same whole-PNR name count.
                    var numRemaining = Convert.ToInt32(nameItem.Element("NumPsgrs").Value);
                    var numPassengers = GDSCache.GDSPNR.Descendants("FNameInfo").Count();

                    results.Add(new GroupBooking
                    {
                        GroupName = nameItem.Element("LName").Value,
                        NumberOfSeatsAllowed = numRemaining + numPassengers,
                        NumberOfSeatsRemaining = numRemaining
                    });
                }
            }

            return results;
        }
    }
}
