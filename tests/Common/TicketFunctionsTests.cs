/*
 * Builds a mocked IGDS whose flights, passenger numbers and tickets come from fixed lists, then
 * checks how TicketFunctions.GetMissingTickets maps each passenger number to the flights that no
 * live coupon covers. LiveFlight builds confirmed flights with future dates, and Coupon builds
 * coupons with star-separated segment and passenger associations. The constructor calls
 * CompanyWebApi.EnsureStarted before each test.
 */
using System;
using System.Collections.Generic;
using Moq;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Common
{
    public class TicketFunctionsTests
    {
        public TicketFunctionsTests()
        {
            CompanyWebApi.EnsureStarted();
        }

        /// <summary>
        /// Flight n gets flight number 100 + n and departs 30 + n days ahead, so the flights are
        /// distinct and in date order; for example, LiveFlight(2) is flight 102, departing in 32
        /// days.
        /// </summary>
        private static Flight LiveFlight(int number) => new Flight
        {
            OrigNumber = number,
            Vendor = new Vendor("BA", Vendor.VendorType.Flight),
            FlightNumber = (100 + number).ToString(),
            StartPointIATA = new IATACode("LHR"),
            EndPointIATA = new IATACode("JFK"),
            StartDateTime = DateTime.Today.AddDays(30 + number),
            Status = new Status("HK", Status.StatusType.Status)
        };

        /// <summary>
        /// segments and passengers are star-separated lists such as "1*2", which ties the coupon to
        /// both passenger 1 and passenger 2; state is the ticket status code and may be null.
        /// </summary>
        private static Coupon Coupon(string segments, string passengers, string state) => new Coupon
        {
            Status = new Status(state, Status.StatusType.TicketState),
            OrigSegmentAssociation = new StarString("*", segments),
            OrigPassengerAssociation = new StarString("*", passengers)
        };

        [Fact]
        public void PassengersSharingACouponAreBothCoveredAndOnlyUncoveredFlightsAreMissing()
        {
            var gds = new Mock<IGDS>();
            gds.Setup(g => g.FlightTransactions.GetFlightsFromBookingFile()).Returns(new List<Flight> { LiveFlight(1), LiveFlight(2), LiveFlight(3) });
            gds.Setup(g => g.PassengerTransactions.GetPassengerNumbers()).Returns(new List<PassengerNumbers> { new PassengerNumbers { OrigNumber = 1 }, new PassengerNumbers { OrigNumber = 2 } });
            var shared = new Ticket();
            // The open ticket covers flights 1 and 2 for both passengers, while the voided coupon
            // on flight 3 gives no cover, so flight 3 alone is missing for each passenger.
            shared.Coupons = new List<Coupon> { Coupon("1", "1*2", "O"), Coupon("2", "1*2", "O") };
            var voided = new Ticket();
            voided.Coupons = new List<Coupon> { Coupon("3", "1*2", "V") };
            gds.Setup(g => g.TicketTransactions.GetTickets()).Returns(new List<Ticket> { shared, voided });

            var missing = TicketFunctions.GetMissingTickets(gds.Object);

            // The keys are the passenger numbers as strings, in the order the passengers were
            // given; each value lists the missing flights by their original segment number.
            Assert.Equal(new[] { "1", "2" }, missing.Keys);
            Assert.Equal(new[] { "3" }, missing["1"]);
            Assert.Equal(new[] { "3" }, missing["2"]);
        }

        [Fact]
        public void ACouponWithoutAStatusCodeDoesNotStopTheCheck()
        {
            var gds = new Mock<IGDS>();
            gds.Setup(g => g.FlightTransactions.GetFlightsFromBookingFile()).Returns(new List<Flight> { LiveFlight(1), LiveFlight(2) });
            gds.Setup(g => g.PassengerTransactions.GetPassengerNumbers()).Returns(new List<PassengerNumbers> { new PassengerNumbers { OrigNumber = 1 } });
            var ticket = new Ticket();
            // The coupon with no status comes first, so the check has to get past it to reach the
            // open coupon on flight 1; flight 2 is then reported missing because a status-less
            // coupon gives no cover.
            ticket.Coupons = new List<Coupon> { Coupon("2", "1", null), Coupon("1", "1", "O") };
            gds.Setup(g => g.TicketTransactions.GetTickets()).Returns(new List<Ticket> { ticket });

            Assert.Equal(new[] { "2" }, TicketFunctions.GetMissingTickets(gds.Object)["1"]);
        }
    }
}
