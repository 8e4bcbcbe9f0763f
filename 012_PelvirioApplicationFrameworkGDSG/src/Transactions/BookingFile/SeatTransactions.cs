/*
 * Turns the seat entries of the cached booking-file XML into Seat objects, covering flight seats
 * held in SeatAssignment elements and rail seats held in RailSeatInfo elements. The seat elements
 * for a segment follow its SeatSeg element as siblings. Each seat is linked to that segment's
 * number and, through its absolute name number, to a passenger name. The names come from a list
 * the caller passes in, or else are loaded lazily through PassengerTransactions.GetPassengersBasic
 * and kept on the instance.
 */
namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
    using Pelvirio.ApplicationFramework.Models.General;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// The deserialise details methods from the Gal pnr_retrieve response, related to the seats part of the booking file.
    /// </summary>
    public class SeatTransactions : ISeatTransactions
    {
        /// <summary>
        /// Holds the passenger list used for name lookup; null means it has not been loaded yet.
        /// </summary>
        private List<Passenger> _passengers;

        private List<Passenger> Passengers
        {
            get
            {
                // The list loads only on first use, so a caller that supplies its own list avoids
                // a second pass over the booking XML.
                if (_passengers == null)
                {
                    PassengerTransactions passengerTransactions = new PassengerTransactions();
                    _passengers = passengerTransactions.GetPassengersBasic();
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
            // A null argument is allowed and simply leads to the lazy load on the first name
            // lookup.
            Passengers = passengers;

            return InternalGetSeats();
        }

        public List<Seat> GetSeats()
        {
            // Clears any list left on this instance by an earlier call, so names are read again
            // from the current GDSCache content.
            Passengers = null;

            return InternalGetSeats();
        }

        private List<Seat> InternalGetSeats()
        {
            List<Seat> returnList = new List<Seat>();

            var seatSegments = GDSCache.GDSPNR.Descendants("SeatSeg");

            foreach (var segment in seatSegments)
            {
                // Flight seat logic

                // Get assigned seat info
                var seatDetails = from sa in segment.ElementsAfterSelf().TakeWhile(sa => sa.Name == "SeatAssignment") select sa;

                // Seat elements are the siblings directly after the SeatSeg, up to the first
                // element with another name, so only an unbroken run counts.
                foreach (var seatDetail in seatDetails)
                {
                    returnList.Add(BuildSeat(segment, seatDetail));
                }

                // Rail seat logic

                // Get assigned seat info
                var railSeatDetails = from rs in segment.ElementsAfterSelf().TakeWhile(sa => sa.Name == "RailSeatInfo") select rs;

                // This run also starts at the first sibling after the segment, so if that sibling
                // is a SeatAssignment this segment yields no rail seats, and the reverse.
                foreach (var railSeatDetail in railSeatDetails)
                {
                    returnList.Add(BuildSeat(segment, railSeatDetail));
                }
            }

            return returnList;
        }

        private Seat BuildSeat(System.Xml.Linq.XElement seatSegment, System.Xml.Linq.XElement seatData)
        {
            // The absolute name number stays as text and feeds both the passenger association and
            // the name lookup, which compares it with each AbsNameNumber turned into a string;
            // text of 01 would not match 1, and the seat would get an empty PassengerName.
            string matchAbsNameNum = seatData.Element("AbsNameNum").Value;

            Seat seat = new Seat()
            {
                OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, matchAbsNameNum),
                OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, seatSegment.Element("FltSegNum").Value),
                Attributes = new List<SeatAttribute>(),
                Status = new Status() { Code = seatData.Element("Status").Value }
            };

            // The presence of CoachNum alone decides that the seat is a rail seat and that
            // SeatNum, not Locn, gives its location.
            if (seatData.Element("CoachNum") != null)
            {
                // Rail seat
                seat.Type = "RAIL";
                seat.TrainCoach = seatData.Element("CoachNum").Value;
                // Spaces and leading zeros are removed, so " 012A" becomes "12A", and a value made
                // only of zeros becomes empty.
                seat.Location = seatData.Element("SeatNum").Value.Trim().TrimStart('0');
            }
            else
            {
                // Plane seat
                seat.Type = "FLIGHT";
                seat.Location = seatData.Element("Locn").Value.Trim().TrimStart('0');
            }

            // Get attributes
            foreach (var attribute in seatData.Descendants("AttribAry").Descendants("Attrib"))
            {
                // Each Attrib value under AttribAry becomes one attribute code, in document order.
                seat.Attributes.Add(new SeatAttribute()
                {
                    Code = attribute.Value
                });
            }

            // Associate with passenger, if passenger exists
            seat.PaxName = matchAbsNameNum == null
                ? new PassengerName()
                : Passengers.Where(pax => pax.AbsNameNumber.ToString() == matchAbsNameNum).FirstOrDefault()?.Name ?? new PassengerName();

            return seat;
        }
    }
}
