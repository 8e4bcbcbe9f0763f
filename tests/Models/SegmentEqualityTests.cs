/*
 * Checks how flight and hotel segments decide equality through their == operators and comparers,
 * and how a stored fare gathers the flights of its price points. The Flight helper fixes the
 * carrier and the start point, so each case varies only the number, the departure time or the end
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.Models.Comparers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Xunit;

namespace Pelvirio.Tests.Models
{
    public class SegmentEqualityTests
    {
        /// <summary>
        /// The end point has a default, so passing null is a deliberate way to leave it unset.
        /// </summary>
        private static Flight Flight(string number, DateTime departs, string endPoint = "JFK")
        {
            return new Flight { Vendor = new Vendor { Code = "BA" }, FlightNumber = number, StartPoint = "LHR", EndPoint = endPoint, StartDateTime = departs };
        }

        [Fact]
        public void FlightsMatchOnCarrierNumberRouteAndDepartureWithin45Minutes()
        {
            var departs = new DateTime(2027, 3, 10, 10, 0, 0);
            // Leading zeros in flight numbers are ignored, so "0117" equals "117". A gap of 40
            // minutes is inside the window, while the 50-minute pair on the next line falls
            // outside it.
            Assert.True(Flight("0117", departs) == Flight("117", departs.AddMinutes(40)));
            Assert.False(Flight("117", departs) == Flight("117", departs.AddMinutes(50)));
            Assert.False(Flight("117", departs) == Flight("117", departs, "BOS"));
            // An end point missing on one side is not compared.
            Assert.True(Flight("117", departs) == Flight("117", departs, null));
            // Midnight is an unknown time: the same date is enough.
            Assert.True(Flight("117", departs.Date) == Flight("117", departs));
            // A year inferred one too late still matches.
            Assert.True(Flight("117", departs.AddYears(1)) == Flight("117", departs));
            // A flight number never set reads as empty.
            Assert.True(new Flight { Vendor = new Vendor { Code = "BA" }, StartDateTime = departs } == new Flight { Vendor = new Vendor { Code = "BA" }, StartDateTime = departs });
        }

        [Fact]
        public void AStoredFareListsAFlightPricedForSeveralPassengerTypesOnce()
        {
            var departs = new DateTime(2027, 3, 10, 10, 0, 0);
            var outbound = Flight("117", departs);
            var back = Flight("116", departs.AddDays(7));
            // The return leg runs from the outbound's end point back to its start, which is the
            // case the fare then reports as a return.
            back.StartPoint = "JFK";
            back.EndPoint = "LHR";
            Func<Flight[], PricePoint> pricePoint = flights => new PricePoint { FareBasisCodes = flights.Select(f => new FareBasis { Flight = f }).ToList() };
            // The second price point holds a separate but equal outbound object, so the fare
            // refers to three flights, two of them equal.
            var fare = new StoredFare { PricePoints = new List<PricePoint> { pricePoint(new[] { outbound, back }), pricePoint(new[] { Flight("117", departs), back }) } };

            // Each flight appears once, in price-point order: the first outbound instance, then
            // back. The equal outbound from the second price point is dropped.
            Assert.Equal(new[] { outbound, back }, fare.Flights);
            Assert.True(fare.IsReturn);
            // FlightComparer also treats the two equal outbounds as one, so Distinct leaves 2 of
            // the 3.
            Assert.Equal(2, new[] { outbound, Flight("117", departs), back }.Distinct(new FlightComparer()).Count());
        }

        [Fact]
        public void HotelsMatchOnVendorDatesCityAndName()
        {
            Func<string, Hotel> hotel = name => new Hotel { Vendor = new Vendor { Code = "HI" }, StartPoint = "NYC", StartDateTime = new DateTime(2027, 3, 10), EndDateTime = new DateTime(2027, 3, 12), Name = name, ConfirmationNumber = "123" };
            Assert.True(hotel("HOLIDAY INN") == hotel("HOLIDAY INN"));
            Assert.False(hotel("HOLIDAY INN") == hotel("CROWNE PLAZA"));
            // All these hotels share one confirmation number, so the comparer that also weighs it
            // still finds them equal.
            Assert.True(new HotelComparerIncConfirmation().Equals(hotel("HOLIDAY INN"), hotel("HOLIDAY INN")));
        }
    }
}
