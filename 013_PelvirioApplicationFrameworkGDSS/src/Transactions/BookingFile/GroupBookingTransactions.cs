/*
 * Turns each Corporate element under the reservation's passengers in the cached PNR into a
 * GroupBooking with its name and seat counts, in document order.
 */
namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    using System.Xml.Linq;
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using System.Collections.Generic;
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
    using System;

    public class GroupBookingTransactions : IGroupBookingTransactions
    {
        public List<GroupBooking> GetGroupBookings()
        {
            var groupBookings = new List<GroupBooking>();

            var corporates = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Corporate");
            foreach (var corporate in corporates)
            {
                // Name, NumInGroup and NumberOfSeatsRemaining are required: a missing element
                // throws a NullReferenceException, and non-numeric or out-of-range counts make
                // Convert.ToInt32 throw.
                groupBookings.Add(new GroupBooking
                {
                    GroupName = corporate.Element(GDSCache.SNSGetRes + "Name").Value,
                    NumberOfSeatsAllowed = Convert.ToInt32(corporate.Element(GDSCache.SNSGetRes + "NumInGroup").Value),
                    NumberOfSeatsRemaining = Convert.ToInt32(corporate.Element(GDSCache.SNSGetRes + "NumberOfSeatsRemaining").Value)
                });
            }

            // Empty when the PNR has no Corporate elements.
            return groupBookings;
        }
    }
}
