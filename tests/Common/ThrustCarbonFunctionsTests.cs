/*
 * Runs ThrustCarbonFunctions against a local HTTP server that each test starts and disposes. Each
 * test first points the static ThrustCarbonComms.BaseAddress at that server, because the address
 * is shared state that every test sets before calling. Results are read back from the segments,
 * which the functions update in place; the availability call also returns its errors.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Common.ThrustCarbon;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Common
{
    public class ThrustCarbonFunctionsTests
    {
        /// <summary>
        /// Every flight departs at 10:00 on the given day of the month; only the number, route, day
        /// and booking class vary.
        /// </summary>
        private static Flight Flight(string number, string from, string to, int day, string bookingClass) => new Flight
        {
            Vendor = new Vendor("BA", Vendor.VendorType.Flight),
            FlightNumber = number,
            BookingClass = bookingClass,
            StartPointIATA = new IATACode(from),
            EndPointIATA = new IATACode(to),
            StartDateTime = new DateTime(2027, 3, day, 10, 0, 0)
        };

        [Fact]
        public void EmissionsForEachSegmentAndTotalsPerKindComeFromTheService()
        {
            CompanyWebApi.EnsureStarted();
            using (var server = new StandInServer("ThrustCarbon"))
            {
                ThrustCarbonComms.BaseAddress = server.BaseAddress + "api/2/";
                var outbound = Flight("117", "LHR", "JFK", 5, "J");
                var back = Flight("112", "JFK", "LHR", 8, "Y");
                var hotel = new Hotel
                {
                    Vendor = new Vendor("HI", Vendor.VendorType.Hotel),
                    StartPointIATA = new IATACode("JFK"),
                    StartDateTime = new DateTime(2027, 3, 5),
                    EndDateTime = new DateTime(2027, 3, 8),
                    NumberOfRooms = 1
                };

                // The call fills ThrustCarbonData on each segment it is given and writes totals
                // per kind of segment onto them.
                new ThrustCarbonFunctions("ABC1", "1S", "", "").GetCarbonEmissionsForSegments(new List<Segment> { outbound, back, hotel });

                // The outbound is booked in J and the return in Y, and the J flight is expected to
                // carry the larger figure.
                Assert.True(outbound.ThrustCarbonData.TonnesOfEmissions > back.ThrustCarbonData.TonnesOfEmissions);
                Assert.True(back.ThrustCarbonData.TonnesOfEmissions > 0);
                // The flight total, read from the last flight, is the sum of both flights' tonnes.
                // The hotel total equals the single hotel's 0.06.
                Assert.Equal(outbound.ThrustCarbonData.TonnesOfEmissions + back.ThrustCarbonData.TonnesOfEmissions, back.ThrustCarbonTonnesOfEmissionsTotalFlights);
                Assert.Equal(0.06m, hotel.ThrustCarbonData.TonnesOfEmissions);
                Assert.Equal(0.06m, hotel.ThrustCarbonTonnesOfEmissionsTotalHotels);
            }
        }

        [Fact]
        public void AvailabilityFlightsPricedAgainKeepTheErrorForTheirCabin()
        {
            CompanyWebApi.EnsureStarted();
            using (var server = new StandInServer("ThrustCarbon"))
            {
                ThrustCarbonComms.BaseAddress = server.BaseAddress + "api/2/";
                var flight = Flight("117", "LHR", "JFK", 5, "Y");
                // The cabin name stored under AvailClasses0 is expected to appear in the error key
                // and the property name: Economy gives CO2Economy.
                flight.CustomProperties["AvailClasses0"] = "Economy";
                var carbon = new ThrustCarbonFunctions("ABC1", "1S", "", "");

                // The first call returns no errors; the second call, on the same flight, is
                // expected to return one.
                Assert.Empty(carbon.GetCarbonEmissionsForAvailabilityFlights(new List<Flight> { flight }));
                var errors = carbon.GetCarbonEmissionsForAvailabilityFlights(new List<Flight> { flight });

                Assert.IsType<ArgumentException>(errors["CO2Economy"]);
                // Besides the returned ArgumentException, the flight's own property for that cabin
                // is set to the text Error.
                Assert.Equal("Error", flight.CustomProperties["CO2Economy"]);
            }
        }
    }
}
