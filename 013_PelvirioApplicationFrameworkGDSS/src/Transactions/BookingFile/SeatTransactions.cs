/*
 * Turns the cached reservation XML in GDSCache.GDSPNR into a flat list of Seat objects, working
 * through one passenger node at a time. For each passenger it reads pre-reserved seats first, then
 * assigned (type "A") and requested (type "G") seat special requests, which BuildSeat turns into
 * seats. Each seat is linked to its passenger through the nameAssocId attribute. It is linked to
 * its segment by finding the segment whose nested seat element carries the same id. The Passengers
 * list supplies names and is either passed in by the caller or loaded on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System.Text.RegularExpressions;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    public class SeatTransactions : ISeatTransactions
    {
        /// <summary>
        /// Backing list for Passengers; null means the next read loads it.
        /// </summary>
        private List<Passenger> _passengers;

        private List<Passenger> Passengers
        {
            get
            {
                // With nothing supplied, the getter loads the basic passenger list once and caches
                // it, so every lookup during the same extraction reuses it.
                if (_passengers == null)
                {
                    var t = new PassengerTransactions();
                    _passengers = t.GetPassengersBasic();
                }
                return _passengers;
            }
            set
            {
                _passengers = value;
            }
        }
        public List<Seat> GetSeats(List<Passenger> passengers)
        {
            // Passing null here behaves like the parameterless overload, because the getter then
            // loads the list on first access.
            Passengers = passengers;
            return InternalGetSeats();
        }
        public List<Seat> GetSeats()
        {
            // Clearing the cache makes the getter load afresh, so a list left from an earlier call
            // is not reused.
            Passengers = null;
            return InternalGetSeats();
        }
        private List<Seat> InternalGetSeats()
        {
            var seats = new List<Seat>();
            // Descendants is deferred, so this query is walked again each time it is searched
            // below for the segment holding a matching seat id.
            var segmentNodes = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment");
            foreach (var paxNode in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Reservation").Descendants(GDSCache.SNSGetRes + "PassengerReservation").Descendants(GDSCache.SNSGetRes + "Passengers").Descendants(GDSCache.SNSGetRes + "Passenger"))
            {
                var seatNodes = paxNode.Descendants(GDSCache.SNSGetRes + "Seats");
                if (seatNodes.Any())
                {
                    var preReserveSeats = seatNodes.Descendants(GDSCache.SNSGetRes + "PreReservedSeats");
                    if (preReserveSeats.Any())
                    {
                        // nameAssocId links the passenger node to Passengers entries through the
                        // string form of AbsNameNumber, and to the passenger association on each
                        // seat.
                        var paxNum = paxNode.Attribute("nameAssocId").Value;
                        foreach (var prsNode in preReserveSeats.Descendants(GDSCache.SNSGetRes + "PreReservedSeat"))
                        {
                            var seatID = prsNode.Attribute("id").Value;
                            var locationNode = prsNode.Element(GDSCache.SNSGetRes + "SeatNumber");
                            var seatLocation = locationNode?.Value;
                            var statusNode = prsNode.Element(GDSCache.SNSGetRes + "SeatStatusCode");
                            var status = statusNode.Value;
                            // Seat number "0" and status "UC" are dropped; a missing SeatNumber
                            // element gives a null location, which still passes and yields a seat
                            // with a null Location.
                            if (seatLocation != "0" && status != "UC")
                            {
                                // For example, nameAssocId "2" matches a passenger whose
                                // AbsNameNumber is 2; with no match the seat gets an empty name
                                // and an empty name number.
                                var pax = Passengers.Where(p => p.AbsNameNumber.ToString() == paxNum);
                                // The smoking indicator maps "false" to "N" and any other text to
                                // "S"; without it the attribute list starts empty, so seat type
                                // letters can still be appended below.
                                var seat = new Seat
                                {
                                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxNum),
                                    Type = "FLIGHT",
                                    Location = seatLocation,
                                    Status = string.IsNullOrEmpty(status) ? new Status() : new Status { Code = prsNode.Element(GDSCache.SNSGetRes + "SeatStatusCode").Value },
                                    Attributes = prsNode.Element(GDSCache.SNSGetRes + "SmokingPrefOfferedIndicator") == null ? new List<SeatAttribute>() : new List<SeatAttribute> { new SeatAttribute { Code = prsNode.Element(GDSCache.SNSGetRes + "SmokingPrefOfferedIndicator").Value == "false" ? "N" : "S" } },
                                    PaxName = pax.Any() ? pax.First().Name : new PassengerName(),
                                    SabreNameNumber = pax.Any() ? pax.First().SabreNameNumber : string.Empty
                                };
                                var locationAttrNode = prsNode.Element(GDSCache.SNSGetRes + "SeatTypeCode");
                                if (locationAttrNode != null)
                                {
                                    // Each character becomes its own attribute code, so a
                                    // SeatTypeCode of "WA" adds "W" and then "A" after any smoking
                                    // code.
                                    foreach (char c in locationAttrNode.Value.ToCharArray())
                                    {
                                        seat.Attributes.Add(new SeatAttribute { Code = c.ToString() });
                                    }
                                }
                                // The segment is the one whose Air/Seats/PreReservedSeats holds a
                                // PreReservedSeat with the same id; with no match
                                // OrigSegmentAssociation stays unset.
                                var seatSeg = segmentNodes.Where(seg => seg.Descendants(GDSCache.SNSGetRes + "Air").Descendants(GDSCache.SNSGetRes + "Seats").Descendants(GDSCache.SNSGetRes + "PreReservedSeats").Descendants(GDSCache.SNSGetRes + "PreReservedSeat").Any(prs => prs.Attribute("id").Value == seatID));
                                if (seatSeg.Any())
                                {
                                    seat.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, seatSeg.First().Attribute("sequence").Value);
                                }
                                seats.Add(seat);
                            }
                        }
                    }
                    var specialReqs = seatNodes.Descendants(GDSCache.SNSGetRes + "SeatSpecialRequests");
                    if (specialReqs.Any())
                    {
                        var paxNum = paxNode.Attribute("nameAssocId").Value;
                        // Assigned requests are added without a duplicate check and before the
                        // requested ones, so the check below can see them.
                        var assignedSeat = specialReqs.Descendants(GDSCache.SNSGetRes + "SeatRequest").Where(sr => sr.Attribute("type")?.Value == "A");
                        if (assignedSeat.Any())
                        {
                            foreach (var seatNode in assignedSeat)
                            {
                                var seat = BuildSeat(seatNode, paxNum, segmentNodes);
                                if (seat != null)
                                {
                                    seats.Add(seat);
                                }
                            }
                        }
                        var requestedSeat = specialReqs.Descendants(GDSCache.SNSGetRes + "SeatRequest").Where(sr => sr.Attribute("type")?.Value == "G");
                        if (requestedSeat.Any())
                        {
                            foreach (var seatNode in requestedSeat)
                            {
                                var newSeat = BuildSeat(seatNode, paxNum, segmentNodes);
                                // The duplicate test runs against every seat collected so far,
                                // across all passengers and including pre-reserved seats, and
                                // relies on Seat.Equals.
                                if (newSeat != null && !seats.Any(s => s.Equals(newSeat)))
                                {
                                    seats.Add(newSeat);
                                }
                            }
                        }
                    }
                }
            }
            return seats;
        }
        /// <summary>
        /// Builds a seat from a SeatRequest element. Its status comes from ActionCode when present,
        /// and Location stays empty unless the comment matches. Unlike pre-reserved seats, no name
        /// number is set.
        /// </summary>
        private Seat BuildSeat(XElement seat, string paxNum, IEnumerable<XElement> segmentNodes)
        {
            var id = seat.Attribute("id").Value;
            var newSeat = new Seat
            {
                OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxNum),
                Type = "FLIGHT",
                Location = string.Empty,
                Status = seat.Element(GDSCache.SNSGetRes + "ActionCode") == null ? new Status() : new Status { Code = seat.Element(GDSCache.SNSGetRes + "ActionCode").Value },
                PaxName = Passengers.Any(pax => pax.AbsNameNumber.ToString() == paxNum) ? Passengers.First(pax => pax.AbsNameNumber.ToString() == paxNum).Name : new PassengerName()
            };
            var commentNode = seat.Element(GDSCache.SNSGetRes + "Comment");
            if (commentNode != null)
            {
                // The pattern is read from configuration by key. On a match its named groups Coach
                // and Seat are copied to the seat, so a group missing from the pattern would leave
                // that field empty.
                var regex = Regex.Match(commentNode.Value, ZENMETRAConfigHelper.RegExFromSOA("Sabre_SeatsEurostar"));
                if (regex.Success)
                {
                    newSeat.TrainCoach = regex.Groups["Coach"].Value;
                    newSeat.Location = regex.Groups["Seat"].Value;
                }
            }
            var seatCode = seat.Element(GDSCache.SNSGetRes + "SeatCode");
            // The request's seat code, when present, is kept as the SSR code.
            if (seatCode != null)
            {
                newSeat.SSRCode = seatCode.Value;
            }
            // Same lookup as for pre-reserved seats, but through SeatSpecialRequests/SeatRequest
            // ids; the first matching segment's sequence attribute becomes the segment
            // association.
            var seatSegment = segmentNodes.Where(seg => seg.Descendants(GDSCache.SNSGetRes + "Air").Descendants(GDSCache.SNSGetRes + "Seats").Descendants(GDSCache.SNSGetRes + "SeatSpecialRequests").Descendants(GDSCache.SNSGetRes + "SeatRequest").Any(prs => prs.Attribute("id").Value == id));
            if (seatSegment.Any())
            {
                newSeat.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, seatSegment.First().Attribute("sequence").Value);
            }
            return newSeat;
        }
    }
}
