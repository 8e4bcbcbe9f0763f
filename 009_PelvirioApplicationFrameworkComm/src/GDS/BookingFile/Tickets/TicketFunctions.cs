/*
 * Works out which passengers lack a valid ticket coupon for which current flight segments in a
 * booking file. Every checked segment is paired with every passenger, then each pair covered by a
 * valid coupon is removed. The pairs left over are grouped into a map from passenger number to
 * that passenger's missing segment numbers. Optional flags widen what counts as valid or narrow
 * which segments are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;

namespace Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Tickets
{
    public class TicketFunctions
    {
        private class PassengerSegment
        {
            /// <summary>
            /// The Reference to the Passenger (OrigNumber.ToString() from Models.BookingFile.PassengerNumbers
            /// </summary>
            public string Passenger { get; set; }

            /// <summary>
            /// The Reference to the Segment (OrigNumber.ToString() from Models.BookingFile.Segments.Flight
            /// </summary>
            public string Segment { get; set; }
        }

        public static Dictionary<string, List<string>> GetMissingTickets(IGDS myGDS)
        {
            return GetMissingTickets(myGDS, false, false, false);
        }

        public static Dictionary<string, List<string>> GetMissingTickets(IGDS myGDS, bool ignoreExchange, bool ignoreLowCost, bool ignoreNDC)
        {
            var tickets = myGDS.TicketTransactions.GetTickets();

            if (ignoreExchange)
            {
                // Changes the status group of exchanged coupons on the fetched tickets in place,
                // so the later Valid filters count them as coverage.
                tickets.ForEach(tkt => { tkt.Coupons.ForEach(coupon => { if (coupon.Status.ShortName.ToUpper().Contains("EXCHANGE")) { coupon.Status.StatusGroup = "Valid"; } }); });
            }

            // Keeps the coupon lists of tickets having at least one Valid or code-less coupon, but
            // only Valid coupons among them clear pairs below.
            var tktCoupons = tickets.Where(t => t.Coupons != null && t.Coupons.Any(c => c.Status.StatusGroup == "Valid" || string.IsNullOrWhiteSpace(c.Status.Code))).Select(t => t.Coupons).ToList();
            // Only live, not-yet-flown segments are checked, leaving out segments whose vendor
            // code is EI and status code is NO.
            var segments = myGDS.FlightTransactions.GetFlightsFromBookingFile().Where(flt => flt.Status.StatusGroup == "Live" && !flt.IsPast && !(flt.Vendor.Code == "EI" && flt.Status.Code == "NO")).ToList();

            if (ignoreLowCost)
            {
                segments = segments.Where(f => !f.IsLowCostFlight).ToList();
            }

            if (ignoreNDC)
            {
                segments = segments.Where(f => !f.IsNDCFlight).ToList();
            }

            var passengers = myGDS.PassengerTransactions.GetPassengerNumbers();

            var matrix = new List<PassengerSegment>();

            // Segment-major cross product: 3 segments and 2 passengers give 6 pairs, so each
            // passenger's list later keeps segment order.
            segments.ForEach(flight => { passengers.ForEach(pax => matrix.Add(new PassengerSegment { Passenger = pax.OrigNumber.ToString(), Segment = flight.OrigNumber.ToString() })); });

            if (tktCoupons.Any())
            {
                foreach (var cpns in tktCoupons)
                {
                    foreach (var cpn in cpns.Where(cpn => cpn.Status.StatusGroup == "Valid"))
                    {
                        // The segment association is a star-separated list such as "1*2", and each
                        // listed segment is cleared for the coupon's passengers.
                        Array.ForEach(cpn.OrigSegmentAssociation.StarredString.Split('*'),
                            segment =>
                            {
                                // A coupon shared by several passengers covers each of them.
                                matrix.RemoveAll(s => cpn.OrigPassengerAssociation.Contains(s.Passenger, false) & s.Segment == segment);
                            }
                        );
                    }
                }

                return !matrix.Any() ? new Dictionary<string, List<string>>() : BuildDictionary(matrix);
            }

            // With no qualifying ticket every pair counts as missing.
            return !segments.Any() ? new Dictionary<string, List<string>>() : BuildDictionary(matrix);
        }

        /// <summary>
        /// Groups the remaining pairs by passenger, so pairs (1,3), (2,1) and (2,2) give {"1":
        /// ["3"], "2": ["1", "2"]}.
        /// </summary>
        private static Dictionary<string, List<string>> BuildDictionary(List<PassengerSegment> matrix)
        {
            var dict = new Dictionary<string, List<string>>();

            foreach (var missing in matrix.GroupBy(p => p.Passenger, s => s.Segment))
            {
                var paxList = new List<string>();

                foreach (var segment in missing)
                {
                    paxList.Add(segment);
                }

                dict.Add(missing.Key, paxList);
            }

            return dict;
        }
    }
}
