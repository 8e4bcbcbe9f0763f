/*
 * Checks the Sabre connector end to end against the local host server that SabreHostSession starts
 * on a data folder, "Agency" unless a test names another. Each test opens a session in a using
 * block, so the host server is stopped and any connected GDS is cleaned up when the test ends.
 * Tests that call Connect get a web-services connector built from the session's credentials. Tests
 * that call GDSSelector.GetGDS() with no argument get the connector through the desktop endpoint
 * that the session's constructor points DesktopAPI at. Write tests end the booking and retrieve it
 * again, so they check what the host kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS.Sabre.Comms;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Sabre
{
    /// <summary>
    /// The Sabre connector as the programs get it from GDSSelector, against the Sabre host stand-in
    /// holding the bookings, queues and screens under Sabre/Data.
    /// </summary>
    public class SabreConnectorTests
    {
        [Fact]
        public void SessionInfoAndAreasComeFromTheHostSession()
        {
            // The session also starts the shared company web API server and points
            // DesktopAPI.EndpointURL at this host.
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();

                // Connect used the credentials APIMainID "A1B2" and Username "7001", so the
                // expected PCC and area user ID below follow from those credentials.
                var info = gds.SessionTransactions.GetGDSSessionInfo();
                Assert.False(info.SessionError);
                Assert.Equal("1S", info.HostGDS);
                Assert.Equal("A1B2", info.CurrentPCC);

                // BBSESSION and *S*: the user is read under the same group name as for the session.
                var areas = gds.SessionTransactions.GetGDSAreaInfo();
                // Concatenating the area IDs checks both the count and the order at once: six
                // areas, A to F.
                Assert.Equal("ABCDEF", string.Concat(areas.Select(a => a.AreaID)));
                Assert.All(areas, a => Assert.Equal("7001", a.UserID));
                Assert.True(areas.Single(a => a.CurrentActive).AreaID == "A");

                // The replies come back in the order the entries were sent, so index 0 belongs to
                // BBSESSION and index 1 to *S*.
                var replies = gds.HostTransactions.SendCrypticEntries(new List<string> { "BBSESSION", "*S*" });
                Assert.StartsWith("USER ID", replies[0].ToString());
                Assert.StartsWith("AREA AGENT", replies[1].ToString());

                Assert.True(gds.SessionTransactions.EmulateGDSID(null, null, "C3D4", null));
                // The same ID with a hyphen in it must be refused.
                Assert.False(gds.SessionTransactions.EmulateGDSID(null, null, "C3-D4", null));
            }
        }

        [Fact]
        public void OnTheDesktopTheSessionIsTheAgentsOwn()
        {
            using (new SabreHostSession())
            {
                // There is no Connect here, so the selector goes through the desktop endpoint.
                var info = GDSSelector.GetGDS().SessionTransactions.GetGDSSessionInfo();

                Assert.False(info.SessionError);
                // The user ID "1234" differs from the "7001" in the web-services credentials,
                // which shows this session does not come from Connect.
                Assert.Equal("1234", info.UserID);
                Assert.Equal("A1B2", info.CurrentPCC);
                Assert.Equal("AB", info.UserAlias);
                Assert.StartsWith("USER ID", GDSSelector.GetGDS().HostTransactions.SendCrypticEntries(new List<string> { "BBSESSION", "*S*" })[0].ToString());
            }
        }

        [Fact]
        public void TheBookingReadsAsTheItineraryProgramsReadIt()
        {
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();
                // The getters that follow read whichever booking was last retrieved, so they
                // depend on this call succeeding.
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null));

                Assert.Equal("QWERTY", gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                var passengers = gds.PassengerTransactions.GetPassengers();
                // The first name holds the title as well, and passengers keep the order they have
                // in the booking.
                Assert.Equal(new[] { "JOHN MR", "ANNA MISS" }, passengers.Select(p => p.Name.FirstName));
                Assert.Equal(7, passengers[1].Age);

                // The hidden stop is filled in from the host's flight details.
                var flight = gds.FlightTransactions.GetFlightsFromBookingFileDetailed().Single();
                Assert.Equal(new[] { "BKK", "SIN" }, flight.FlightLegs.Select(l => l.EndPoint));
                Assert.Equal(new DateTime(2027, 3, 11, 16, 40, 0), flight.FlightLegs[1].StartDateTime);

                // A car returned where it was picked up: its desk comes from the host's location details.
                var car = gds.CarTransactions.GetCars().Single();
                Assert.Equal(85.00m, car.Rate.Amount);
                Assert.Contains("CHANGI AIRPORT TERMINAL 1", car.PickUpLocationDetails.LocationAddress.AddressData);

                var hotel = gds.HotelTransactions.GetHotels().Single();
                Assert.Equal("HARBOUR VIEW HOTEL", hotel.Name);
                Assert.Equal("WATERFRONT HOTEL NEAR THE FINANCIAL DISTRICT", hotel.PropertyDescription);

                var fares = gds.FareTransactions.GetStoredFares();
                // Each stored fare is expected to have exactly one price point; Single throws
                // otherwise.
                Assert.Equal(new[] { 1380.50m, 811.35m }, fares.Select(f => f.PricePoints.Single().Price.TotalPerPersonFare.Amount));

                var ticket = gds.TicketTransactions.GetTickets().Single();
                Assert.Equal("1257946123456", ticket.TicketNumber.FullTicketNumber);
                Assert.Equal("A1B2", ticket.IssuingPCC);
                Assert.Equal(2, ticket.FormOfPayment.OrigNumber);

                Assert.Equal("CLIENT PREFERS AISLE SEATS", gds.RemarkTransactions.GetGeneralRemarks().Single().OrigData);
                Assert.Equal("THANK YOU FOR BOOKING WITH US", gds.RemarkTransactions.GetItineraryRemarks().Single().OrigData);
                Assert.Equal("JOHN.SMITH//EXAMPLE.COM", gds.EmailTransactions.GetEmails().Single().EmailAddress);
                Assert.Equal("020 7946 0000", gds.PhoneTransactions.GetPhones().Single().PhoneNumber);

                // A train booked as free text.
                var train = gds.TrainTransactions.GetTrains().Single();
                Assert.Equal("KUL", train.EndPoint);
                Assert.Equal(new DateTime(2027, 3, 14, 8, 10, 0), train.StartDateTime);
            }
        }

        [Fact]
        public void RemarksWrittenAreKeptWhenTheBookingIsEnded()
        {
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null);

                // The remarks are sent in lower case and read back in upper case, for example
                // "offer 12" comes back as "OFFER 12".
                Assert.True(gds.RemarkTransactions.SendGeneralRemark("", "", "itinerary sent by e-mail"));
                Assert.True(gds.RemarkTransactions.SendItineraryRemark("PLEASE CHECK IN ONLINE", "RIR"));
                Assert.True(gds.RemarkTransactions.SendInvoiceRemarkFreeText("offer 12"));
                // The received-from text passed here is read back as ReceivedFrom at the end of
                // the test.
                Assert.True(gds.BookingFileTransactions.EndCurrentBookingFile(true, "PELVIRIOITIN", false));

                // Retrieving again after the end shows that the host kept the remarks, not just
                // the session.
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null));
                Assert.Contains("ITINERARY SENT BY E-MAIL", gds.RemarkTransactions.GetGeneralRemarks().Select(r => r.OrigData));
                Assert.Contains("PLEASE CHECK IN ONLINE", gds.RemarkTransactions.GetItineraryRemarks().Select(r => r.OrigData));
                Assert.Equal("OFFER 12", gds.RemarkTransactions.GetInvoiceRemarks().Single().OrigData);
                Assert.Equal("PELVIRIOITIN", gds.GeneralInfoTransactions.GetGeneralInfo().ReceivedFrom);
            }
        }

        [Fact]
        public void TheHistoryListsEachChangeWithItsAgentAndTime()
        {
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("QWERTY", false, false, null);
                gds.RemarkTransactions.SendGeneralRemark("", "", "fare quoted");
                gds.BookingFileTransactions.EndCurrentBookingFile(true, "AGENT", false);

                var history = gds.BookingFileHistoryTransactions.GetBookingFileHistory();

                var created = history.Where(h => h.RefField == "JOHN").ToList();
                // The creation entries are filtered by RefField "JOHN", and all of them share one
                // timestamp.
                Assert.Equal(new[] { "AN", "AN", "AS" }, created.Select(h => h.MainCode));
                Assert.All(created, h => Assert.Equal(new DateTime(2026, 11, 2, 9, 15, 0), h.DateTimeStamp));
                var remark = history.Single(h => h.RefField == "AGENT");
                Assert.Equal("Added Regular Remark", remark.Description);
                Assert.Equal("FARE QUOTED", remark.Text);
            }
        }

        [Fact]
        public void AQueueIsWorkedAsTheTicketInspectorWorksIt()
        {
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();
                var queues = gds.QueueTransactions;

                // The whole count is category "0"; the booking placed with prefatory code 3 is also category "3".
                var count = queues.QueueCount("50");
                Assert.Equal(2, count.TotalNumberOnQueue);
                Assert.Equal(2, count.Categories.Single(c => c.CategoryId == "0").NumInCategory);
                Assert.Equal(1, count.Categories.Single(c => c.CategoryId == "3").NumInCategory);

                // Signing in opens the first booking on queue 50.
                Assert.True(queues.SignIntoQueue("50", "0", string.Empty, false));
                Assert.Equal("QWERTY", gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                // Ignoring moves to the next booking without removing the first one from the
                // queue.
                Assert.True(queues.IgnoreOntoQueue());
                Assert.Equal("ASDFGH", gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                // Removing takes the open booking off the queue, so the count drops from 2 to 1.
                Assert.True(queues.RemoveFromQueue());
                Assert.Equal(1, queues.QueueCount("50").TotalNumberOnQueue);

                Assert.True(queues.SignIntoQueue("50", "0", string.Empty, false));
                // Ignoring and exiting leaves no booking open and removes nothing, so the count
                // stays at 1.
                Assert.True(queues.IgnoreBookingFileAndExitQueue());
                Assert.False(gds.BookingFileTransactions.DoesBookingFileExist());
                Assert.Equal(1, queues.QueueCount("50").TotalNumberOnQueue);
            }
        }

        [Fact]
        public void TheBookingListPutsTheBranchBookingsTravellingInTheRangeOnAQueue()
        {
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();

                // The range covers all of March 2027; the matching bookings are placed on queue
                // 60, which is then counted.
                Assert.True(gds.BookingListTransactions.PerformBookingList(new DateTime(2027, 3, 1), new DateTime(2027, 3, 31), "60", "ST-AIR/78-ALL", "A1B2"));

                Assert.Equal(1, gds.QueueTransactions.QueueCount("60").TotalNumberOnQueue);
            }
        }

        [Fact]
        public void HostErrorsComeBackAsFailures()
        {
            using (var host = new SabreHostSession())
            {
                var gds = host.Connect();

                // A failed retrieve returns false, records the host's error in
                // LastStructuredResponse, and leaves no booking open.
                Assert.False(gds.BookingFileTransactions.RetrieveSpecificBookingFile("NOSUCH", false, false, null));
                Assert.Contains("Message: PNR NOT FOUND - NOSUCH", gds.HostTransactions.LastStructuredResponse.ErrorMessages);
                Assert.False(gds.BookingFileTransactions.DoesBookingFileExist());

                Assert.False(gds.QueueTransactions.SignIntoQueue("77", "0", string.Empty, false));
                // The error text is prefixed with "Message: " and carries the queue number that
                // was asked for.
                Assert.Contains("Message: QUEUE EMPTY - 77", gds.HostTransactions.LastStructuredResponse.ErrorMessages);
                // Ignoring with a redisplay answers for itself, not with the failure before it.
                Assert.True(gds.BookingFileTransactions.IgnoreBookingFile(true, null));
            }
        }

        [Fact]
        public void TheAvailabilityScreenIsDecodedPageByPage()
        {
            // The "Availability" data folder replaces the agency data, and the GDS is reached
            // through the desktop endpoint.
            using (new SabreHostSession("Availability"))
            {
                var gds = GDSSelector.GetGDS();
                Assert.Equal("Sabre", gds.GDSName);

                var flights = gds.FlightTransactions.GetFlightsFromAvailability(2, null).AvailOrTTFlights;

                Assert.Equal(new[] { "BA11", "SQ317", "QF1" }, flights.Select(f => f.Vendor.Code + f.FlightNumber));
                // Only the time of day is compared here, because the extra day is reported
                // separately as EndDayChange.
                Assert.Equal(new DateTime(2027, 3, 11, 17, 50, 0).TimeOfDay, flights[0].EndDateTime.TimeOfDay);
                Assert.Equal(1, flights[0].EndDayChange);
                // The economy classes of SQ317 are on the line after it.
                Assert.Equal("Economy", flights[1].CustomProperties["AvailClasses1"]);
            }
        }

        [Fact]
        public void TheShoppingScreenIsDecodedWithItsContinuation()
        {
            using (new SabreHostSession("Shopping"))
            {
                var fares = GDSSelector.GetGDS().FlightTransactions.GetFlightsFromShopping();

                // The fares are read across the continued screen; the last one carries the price
                // and the operating carrier.
                Assert.Equal(3, fares.Count);
                Assert.True(fares[0].CurrentPNR);
                Assert.Equal("PRIVATE", fares[1].FareType);
                Assert.Equal(1150.00m, fares[2].FarePrice.Amount);
                Assert.Equal("SQ", fares[2].FareFlights.Single().CodeShareOperator.Code);
            }
        }

        [Fact]
        public void TheLastResponseIsCapturedWholeWhenItContinues()
        {
            using (new SabreHostSession("Shopping"))
            {
                // The capture follows the continuation, so the first and last lines come from the
                // start and the end of the whole response.
                var lines = GDSSelector.GetGDS().HostTransactions.CaptureScreenResponseFull();

                Assert.Equal("CURRENT ITINERARY", lines.First());
                Assert.Equal("GBP1150.00", lines.Last());
            }
        }

        [Fact]
        public void WithoutADesktopHostThereIsNoGDSToSelect()
        {
            // A free port has nothing listening on it, so the desktop lookup fails and GetGDS
            // throws. The endpoint stays set here until the next SabreHostSession's constructor
            // overwrites it.
            DesktopAPI.EndpointURL = "http://127.0.0.1:" + StandInServer.FreePort() + "/desktop";

            Assert.Throws<InvalidOperationException>(() => GDSSelector.GetGDS());
        }
    }
}
