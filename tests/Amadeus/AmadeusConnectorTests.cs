/*
 * Runs the connector from GDSSelector end to end against a hub process that serves a private copy
 * of the data folder. Each test opens its own AmadeusHubSession, which copies the data and starts
 * the host, and in desktop mode also holds a machine-wide lock on the fixed port. The test then
 * calls Connect or ConnectWebServices to get an IGDS and drives its transaction groups. Tests that
 * write to a booking check the result by rereading the saved PNR_Retrieve.json in DataFolder, so
 * one test's writes never reach another. Disposing the session cleans up the GDS, stops the host
 * and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelvirio.ApplicationFramework.DependancyManager;
using Xunit;

namespace Pelvirio.Tests.Amadeus
{
    /// <summary>
    /// The Amadeus connector as the programs get it from GDSSelector, against the stand-in of the agent's
    /// desktop hub (and of Amadeus web services for 017), holding the bookings and screens of Amadeus/Data.
    /// </summary>
    public class AmadeusConnectorTests
    {
        /// <summary>
        /// No booking is retrieved first, so the record locator, ticket flag and last-update time
        /// all come from the booking the hub already shows when the connector attaches.
        /// </summary>
        [Fact]
        public void SessionInfoComesFromTheHubUserAndTheBookingOnScreen()
        {
            // Dispose runs even when an assertion throws, and its finally block stops the host,
            // releases the port lock and deletes the data copy even if CleanUpGDS fails.
            using (var hub = new AmadeusHubSession())
            {
                // Connect passes no name, so GDSSelector picks whichever desktop host answers; the
                // expected GDSName confirms that this hub was the one found.
                var gds = hub.Connect();
                Assert.Equal("AmadeusJALRATO", gds.GDSName);

                var info = gds.SessionTransactions.GetGDSSessionInfo();
                Assert.Equal("1A", info.HostGDS);
                Assert.Equal("LONPV2100", info.AgencyPCC);
                Assert.Equal("1234AA", info.UserID);
                Assert.Equal("JSMITH", info.UserAlias);
                Assert.Equal("ABC123", info.GenPNRInfo.RecordLocator);
                Assert.Equal("JANE", info.GenPNRInfo.ReceivedFrom);
                Assert.True(info.GenPNRInfo.TicketNumbersExist);
                Assert.Equal(new DateTime(2026, 12, 10, 9, 30, 0), info.GenPNRInfo.LastUpdated);
            }
        }

        [Fact]
        public void TheBookingReadsAsTheItineraryProgramsReadIt()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // Returns false on failure rather than throwing, so the reads below rely on this
                // assertion having loaded the booking.
                Assert.True(gds.BookingFileTransactions.RetrieveCurrentBookingFile());

                // The passport SSR of passenger 1 gives the date of birth and the nationality.
                var passengers = gds.PassengerTransactions.GetPassengers();
                // The title stays on the first name, so FirstName plus a space plus Surname yields
                // first name, title and surname, e.g. "JOHN MR" + " " + "SMITH".
                Assert.Equal(new[] { "JOHN MR SMITH", "MARY MRS SMITH" }, passengers.Select(p => p.Name.FirstName + " " + p.Name.Surname));
                Assert.Equal("123456789", passengers[0].TravelDocuments.Single().DocumentNumber);
                Assert.Equal(new DateTime(1980, 7, 12), passengers[0].DateOfBirth);
                Assert.Equal("GB", passengers[0].Nationality.TwoLetterCode);
                // Only passenger 1 has a passport SSR, so passenger 2 gets an empty document list
                // rather than null, and Assert.Empty relies on that.
                Assert.Empty(passengers[1].TravelDocuments);

                var phone = gds.PhoneTransactions.GetPhones().Single();
                Assert.Equal("LON", phone.CityCode);
                Assert.Equal("02079460000", phone.PhoneNumber);
                Assert.Equal("B", phone.Type);

                // The e-mail is associated with passenger tattoo 2, shown as line 1.
                var email = gds.EmailTransactions.GetEmails().Single();
                Assert.Equal("JOHN.SMITH@EXAMPLE.COM", email.OrigData);
                Assert.Equal("1", email.OrigPassengerAssociation.StarredString);

                var flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
                // Flights come back in booking order, each reduced here to "start-end", so the
                // outbound leg is First() and the return is Last().
                Assert.Equal(new[] { "LHR-JFK", "JFK-LHR" }, flights.Select(f => f.StartPoint + "-" + f.EndPoint));
                var outbound = flights.First().FlightLegs.Single();
                Assert.Equal(3451, outbound.Mileage);
                Assert.Equal("5", outbound.StartPointTerminal);
                Assert.Equal("American Airlines", outbound.CodeShareOperator.Name);
                Assert.Equal(new TimeSpan(7, 55, 0), outbound.LegJourneyTime);
                // The return flight has no separate operating carrier, so CodeShareOperator is
                // null rather than an empty carrier object.
                Assert.Null(flights.Last().FlightLegs.Single().CodeShareOperator);

                Assert.Equal(new[] { "CLIENT PREFERS AISLE SEATS", "COST CENTRE 1200" }, gds.RemarkTransactions.GetGeneralRemarks().Select(r => r.OrigData));
                Assert.Equal("PLEASE ARRIVE 3 HOURS BEFORE DEPARTURE", gds.RemarkTransactions.GetItineraryRemarks().Single().OrigData);

                // Each FA element gives a ticket for its passenger, on both segments.
                var tickets = gds.TicketTransactions.GetTicketNumbers();
                Assert.Equal(new[] { "1234567890", "1234567891" }, tickets.Select(t => t.TicketTenDigitNumber));
                Assert.Equal(new[] { "1", "2" }, tickets.Select(t => t.OrigPassengerAssociation.StarredString));
                // Every ticket carries the same segment association string, so both FA elements
                // cover both flights.
                Assert.All(tickets, t => Assert.Equal("3-4", t.OrigSegmentAssociation.GDSString));
            }
        }

        [Fact]
        public void TheStoredFareItsRulesAndTheOffersOfTheBooking()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // The flights are read first because GetStoredFares takes them; this is how each
                // fare basis code gets a Flight object, which the check on FlightNumber "117"
                // depends on.
                var flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();

                // One stored fare for both passengers over both flights.
                var fare = gds.FareTransactions.GetStoredFares(flights).Single();
                Assert.Equal(new DateTime(2026, 12, 13), fare.LastDateToTicket);
                Assert.Equal("BA", fare.PlatingCarrier.Code);
                var price = fare.PricePoints.Single();
                // A single price point with association "1-2" means one price applies to
                // passengers 1 through 2, not one price point per passenger.
                Assert.Equal("1-2", price.OrigPassengerAssociation.GDSString);
                Assert.Equal(512.40m, price.Price.TotalPerPersonFare.Amount);
                Assert.Equal(new[] { "GB", "YQ" }, price.Price.Taxes.Select(t => t.Code));
                Assert.Equal(new[] { "1 PC", "1 PC" }, price.FareBasisCodes.Select(f => f.BaggageAllowance));
                Assert.Equal("117", price.FareBasisCodes.First().Flight.FlightNumber);
                Assert.Equal("CASH", fare.FormOfPayment.CrypticCode);

                // Mini-rules of the stored fare: changes before departure for a fee, no refund.
                var rules = gds.RuleTransactions.GetRulesSimpleFromPNR("OF", "");
                var rule = rules.Single();
                Assert.Equal("1-2", rule.CurrentPassengerAssociation.GDSString);
                Assert.True(rule.ChangesCategory.Single().BeforeDeparture.ReissueAllowed);
                Assert.False(rule.ChangesCategory.Single().AfterDeparture.ReissueAllowed);
                Assert.Equal(150m, rule.ChangesCategory.Single().BeforeDeparture.ReissuePricing.PenaltyMaxTicket.Amount);
                Assert.False(rule.RefundsCategory.Single().BeforeDeparture.RefundAllowed);
                Assert.Equal("Minimum stay", rule.MinStayCategory.Single().BasicDates.Single().Description);
                // Rules are also kept per fare component, and two entries are expected alongside
                // the single combined rule set.
                Assert.Equal(2, rule.RulesByFareComponent.Count);

                // The offers come in the order they were made.
                var offers = gds.OfferTransactions.GetOffers();
                Assert.Equal(new[] { "1", "2" }, offers.Select(o => o.OfferNumber));
                // The offer's journey time is its own 8:00 value, separate from the 7:55 leg time
                // read from the booking's outbound flight.
                Assert.Equal(new TimeSpan(8, 0, 0), offers.First().Flights.Single().TotalJourneyFlightTime);
            }
        }

        [Fact]
        public void CarsAndHotelsOfTheBookingWithTheirServiceDetails()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();

                var car = gds.CarTransactions.GetCars().Single();
                Assert.Equal("ZE", car.Vendor.Code);
                Assert.Equal(new DateTime(2027, 1, 15, 12, 30, 0), car.StartDateTime);
                Assert.Equal(45m, car.Rate.Amount);
                Assert.Equal("BEST", car.RateCode);
                // AddressData is a list of lines, so Contains checks that one line matches rather
                // than comparing the whole address.
                Assert.Contains("JFK INTERNATIONAL AIRPORT", car.PickUpLocationDetails.LocationAddress.AddressData);
                Assert.Contains("COV CDW INCLUDED", car.AdditionalInfo.Single().Data);

                // Passive segments carry their details in their free text.
                var passiveCar = gds.CarTransactions.GetPassiveCars().Single();
                Assert.Equal("XYZ123", passiveCar.ConfirmationNumber);
                Assert.Equal(45m, passiveCar.RateQuoted.Amount);
                // The passive car parses to the same 45 and "BEST" as the active car, so both read
                // paths are checked against identical values.
                Assert.Equal("BEST", passiveCar.RateCode);
                var passiveHotel = gds.HotelTransactions.GetPassiveHotels().Single();
                Assert.Equal("THE LENOX", passiveHotel.Name);
                Assert.Equal(new[] { "61 EXETER STREET", "BOSTON" }, passiveHotel.Address.AddressData);
                Assert.Equal("LX12345", passiveHotel.ConfirmationNumber);
                Assert.Equal(650m, passiveHotel.RateQuoted.Amount);

                var hotel = gds.HotelTransactions.GetHotels().Single();
                Assert.Equal("HOLIDAY INN TIMES SQUARE", hotel.Name);
                Assert.Equal(new DateTime(2027, 1, 15, 15, 0, 0), hotel.StartDateTime);
                Assert.Equal(new[] { "123 WEST 44TH STREET", "NEW YORK NY 10036" }, hotel.Address.AddressData);
                // RateBreakdown holds one entry per rate period in order, here 189 then 209.
                Assert.Equal(new[] { 189m, 209m }, hotel.RateBreakdown.Select(r => r.RateAmount.Amount));
                Assert.True(hotel.RateMealIncludedBreakfast);
                Assert.Equal("CANCEL BY 4PM DAY OF ARRIVAL", hotel.ServiceCancellationInformation.First());
                // 001 and 015 ask for the cancellation text and room description of a hotel that lacks them.
                hotel.ServiceCancellationInformation.Clear();
                hotel.RoomDescription.Clear();
                gds.HotelTransactions.AddHotelCancellationInformation(hotel);
                gds.HotelTransactions.AddHotelRoomDescription(hotel);
                Assert.Equal(2, hotel.ServiceCancellationInformation.Count);
                Assert.Equal("KING ROOM CITY VIEW", hotel.RoomDescription.Single());
                // The breakdown still has its two entries, so neither Add call rebuilds or clears
                // the rates.
                Assert.Equal(2, hotel.RateBreakdown.Count);
            }
        }

        [Fact]
        public void RemarksAreWrittenAndTheBookingEndedWithReceivedFrom()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // The remark goes into the open booking only; it reaches the saved file only
                // through the EndCurrentBookingFile call that follows.
                Assert.True(gds.RemarkTransactions.SendGeneralRemark(string.Empty, "Z", "ITINERARY SENT TO CLIENT"));
                Assert.True(gds.RemarkTransactions.SendItineraryRemark("HAVE A GOOD TRIP", "RII"));
                // The second argument is the received-from text, and ending the booking is the
                // step that writes the remarks and that text to the data copy.
                Assert.True(gds.BookingFileTransactions.EndCurrentBookingFile(true, "PELVIRIOITIN", false));

                // The end saved the booking: retrieved again, it holds the remarks and the received-from.
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", true, false, null));
                Assert.Contains("ITINERARY SENT TO CLIENT", gds.RemarkTransactions.GetGeneralRemarks().Select(r => r.OrigData));
                Assert.Contains("HAVE A GOOD TRIP", gds.RemarkTransactions.GetItineraryRemarks().Select(r => r.OrigData));
                // The received-from is checked in the saved file itself, because the connector
                // reads are not used to get it back here.
                Assert.Contains("PELVIRIOITIN", File.ReadAllText(Path.Combine(hub.DataFolder, "bookings", "ABC123", "PNR_Retrieve.json")));
            }
        }

        [Fact]
        public void EndingTheBookingOnTheQueueSavesTheReceivedFrom()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // Signing into queue "50", category "0", presents QUE111, which is why the saved
                // file checked below is QUE111's rather than ABC123's.
                Assert.True(gds.QueueTransactions.SignIntoQueue("50", "0", string.Empty, false));
                // One call both saves with the given received-from and leaves the queue, as the
                // file check on the next line confirms.
                Assert.True(gds.QueueTransactions.EndBookingFileAndExitQueue("PELVIRIOQ"));
                Assert.Contains("PELVIRIOQ", File.ReadAllText(Path.Combine(hub.DataFolder, "bookings", "QUE111", "PNR_Retrieve.json")));
            }
        }

        [Fact]
        public void HistoryIsReadPageByPageUntilNoItemsAreLeft()
        {
            using (var hub = new AmadeusHubSession())
            {
                // GetBookingFileHistory keeps requesting pages until one returns no items, then
                // returns all collected items as one list, 7 in total here.
                var history = hub.Connect().BookingFileHistoryTransactions.GetBookingFileHistory();

                Assert.Equal(7, history.Count);
                Assert.Equal("1SMITH/JOHN MR", history.First().Text);
                // Group IDs mark the change blocks, so Distinct giving 0 and 1 means the 7 items
                // fall into two commits.
                Assert.Equal(new[] { 0, 1 }, history.Select(h => h.GroupID).Distinct());
                // Each item carries the received-from and time of the commit that closed its block.
                Assert.Equal("JANE/1234AA", history.First().RefField);
                Assert.Equal(new TimeSpan(10, 15, 0), history.Last().DateTimeStamp.TimeOfDay);
            }
        }

        [Fact]
        public void WithoutStructuredHistoryTheHistoryScreenIsRead()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // QUE111 has no structured history, so retrieving it makes the history read fall
                // back to parsing the history screen.
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("QUE111", true, false, null));

                var history = gds.BookingFileHistoryTransactions.GetBookingFileHistory();

                // Each parsed screen line supplies its element code as MainCode, in screen order.
                Assert.Equal(new[] { "NM", "SS", "FA" }, history.Select(h => h.MainCode));
                // The screen line's text is kept whole, ticket prefix, amount and office included.
                Assert.Equal("PAX 125-2234567890/ETBA/GBP412.40/10DEC26/LONPV2100/91212345", history.Last().Text);
                Assert.Equal("JANE/1234AA", history.Last().RefField);
            }
        }

        [Fact]
        public void LastResponseIsTheAgentsLastEntryAndScreen()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // Sending to the screen sets both the last command and the last screen, which the
                // two retrievals below return.
                gds.HostTransactions.SendCrypticEntryToScreen("RTSVI/S3", true);

                Assert.Equal("RTSVI/S3", gds.HostTransactions.RetrieveLastCommand());
                Assert.Contains("3451 MILES", gds.HostTransactions.RetrieveLastScreenResponse());
            }
        }

        [Fact]
        public void TheWholeScreenIsCapturedAcrossItsPages()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // The entry's display spans more than one page, so a full capture has to page
                // through it.
                gds.HostTransactions.SendCrypticEntryToScreen("FXDLHRJFK/D15JAN", true);

                var lines = gds.HostTransactions.CaptureScreenResponseFull();

                // 22 lines across all pages; the ")>" page-continuation line is dropped, and the
                // first line is the entry as echoed, with a space after FXD.
                Assert.Equal(22, lines.Count);
                Assert.Equal("FXD LHRJFK/D15JAN", lines.First());
                Assert.DoesNotContain(")>", lines);
            }
        }

        [Fact]
        public void APageCounterThatIsBlankOnOneSideOrNeverReachedStillEndsTheCapture()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                gds.HostTransactions.SendCrypticEntryToScreen("GP COUNTED", true);
                // The counted display gives 25 lines even though one side of its page counter is
                // blank.
                Assert.Equal(25, gds.HostTransactions.CaptureScreenResponseFull().Count);

                // The counter says three pages but the display scrolls only once.
                gds.HostTransactions.SendCrypticEntryToScreen("GP SHORT", true);
                // Capture stops when the display stops scrolling, even though the counter still
                // reads page 1 of 3, and it returns what was read.
                Assert.Equal(">GP SHORT                      PAGE  1/ 3", gds.HostTransactions.CaptureScreenResponseFull().First());
            }
        }

        [Fact]
        public void EntriesSentTogetherKeepTheirOwnRepliesAndTimeoutsAreNotResentForever()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();

                // Replies come back in the order the entries were given, so index 0 belongs to S3
                // (LHRJFK) and index 1 to S4 (JFKLHR).
                var replies = gds.HostTransactions.SendCrypticEntries(new List<string> { "RTSVI/S3", "RTSVI/S4" });
                Assert.Contains("LHRJFK", replies[0].RawResponse);
                Assert.Contains("JFKLHR", replies[1].RawResponse);

                // The host keeps timing out: after a few resends the timeout is the answer.
                Assert.Equal("UNABLE TO PROCESS - TIMEOUT", gds.HostTransactions.SendCrypticEntry("DAC LON", true, false).RawResponse);
            }
        }

        [Fact]
        public void AStructuredReplyThatIsNotOneJsonObjectIsAnError()
        {
            using (var hub = new AmadeusHubSession())
            {
                // The request body is JSON; the reply fails to parse as a single JSON object.
                var response = hub.Connect().HostTransactions.SendStructuredEntry("{\"Fare_CheckRules\":{}}");

                Assert.True(response.ErrorReturned);
                // On such an error the response has no root element, so callers must check
                // ErrorReturned before reading RawResponse.Root.
                Assert.Null(response.RawResponse.Root);
            }
        }

        [Fact]
        public void AvailabilityIsDecodedFromTheScreenOnDisplay()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                gds.HostTransactions.SendCrypticEntryToScreen("AN15JANLHRJFK", true);

                // Availability is decoded from the screen that the AN entry left on display, not
                // from a new request.
                var availability = gds.FlightTransactions.GetFlightsFromAvailability(2);

                Assert.Equal("JFK", availability.ReqEndPointIATA.Code);
                Assert.Equal(new[] { "BA117", "BA6143", "VS3" }, availability.AvailOrTTFlights.Select(f => f.Vendor.Code + f.FlightNumber));
                // Index 1 is BA6143, the codeshare flight, which is why it has an operating
                // carrier.
                Assert.Equal("AA", availability.AvailOrTTFlights[1].CodeShareOperator.Code);
                Assert.Equal(new DateTime(2027, 1, 15, 8, 20, 0), availability.AvailOrTTFlights[0].StartDateTime);
            }
        }

        [Fact]
        public void ShoppingIsDecodedFromTheWholeDisplayThatTheHubPages()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                gds.HostTransactions.SendCrypticEntryToScreen("FXDLHRJFK/D15JAN", true);

                // Seven options fill two pages of the display; the capture reads both.
                var options = gds.FlightTransactions.GetFlightsFromShopping();

                Assert.Equal(7, options.Count);
                // The first option is the one flagged as matching the current booking.
                Assert.True(options.First().CurrentPNR);
                Assert.Equal(412m, options.First().FarePrice.Amount);
                Assert.Equal("BA117", options.First().FareFlights.Single().Vendor.Code + options.First().FareFlights.Single().FlightNumber);
                Assert.Equal("NET", options.Last().FareType);
                Assert.Equal(new TimeSpan(7, 55, 0), options.Last().FareFlights.Single().TotalJourneyTime);
            }
        }

        [Fact]
        public void OfficeEmulationSwitchesTheHubToAnOfficeItKnows()
        {
            using (var hub = new AmadeusHubSession())
            {
                var gds = hub.Connect();
                // PARPV2100 is refused and returns false, while MANPV2100 is accepted.
                Assert.False(gds.SessionTransactions.EmulateGDSID(null, null, "PARPV2100", "CMD"));
                Assert.True(gds.SessionTransactions.EmulateGDSID(null, null, "MANPV2100", "CMD"));

                // The switch lasts: session info read afterwards reports the emulated office as
                // the agency PCC.
                Assert.Equal("MANPV2100", gds.SessionTransactions.GetGDSSessionInfo().AgencyPCC);
            }
        }

        [Fact]
        public void WithTheHubDownTheConnectorReportsHubCommunicationFailed()
        {
            // HubPort takes only the port lock and runs the certificate script, so nothing is
            // listening on the hub's address while the block runs.
            using (AmadeusHubSession.HubPort())
            {
                // The GDS is named explicitly, because probing for an answering host would find
                // none.
                var gds = GDSSelector.GetGDS("AMADEUS");

                Assert.False(gds.BookingFileTransactions.RetrieveCurrentBookingFile());
                Assert.True(gds.HostTransactions.LastStructuredResponse.ErrorReturned);
                Assert.StartsWith("Pelvirio Hub communication failed", gds.HostTransactions.LastStructuredResponse.RawResponse.Root.Element("Message").Value);
                // A second, different call fails the same way, so every call reports the hub
                // failure, not only the first one.
                Assert.False(gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, null));
                Assert.StartsWith("Pelvirio Hub communication failed", gds.HostTransactions.LastStructuredResponse.RawResponse.Root.Element("Message").Value);
            }
        }

        [Fact]
        public void QueueWorkOf017RunsInWebServicesMode()
        {
            // webServices: true starts the host on a free port and takes no port lock;
            // ConnectWebServices points the web services URL at that host.
            using (var hub = new AmadeusHubSession(webServices: true))
            {
                var gds = hub.ConnectWebServices();

                var info = gds.SessionTransactions.GetGDSSessionInfo();
                Assert.Equal("ABC123", info.GenPNRInfo.RecordLocator);
                // Office switching is a desktop service: in web services mode emulation is refused.
                Assert.False(gds.SessionTransactions.EmulateGDSID(null, null, "MANPV2100", "CMD"));
                // The booking list covers today through tomorrow for queue "50" and returns true
                // on success.
                Assert.True(gds.BookingListTransactions.PerformBookingList(DateTime.Today, DateTime.Today.AddDays(1), "50", string.Empty, string.Empty));

                var category = gds.QueueTransactions.QueueCount("50").Categories.Single(c => c.CategoryId == "0");
                // Category "0" starts with two bookings; the final check expects one.
                Assert.Equal(2, category.NumInCategory);
                Assert.True(gds.QueueTransactions.SignIntoQueue("50", "0", string.Empty, false));

                // After sign-in the current booking is the first queued one, QUE111, not the
                // ABC123 that session info reported.
                Assert.True(gds.BookingFileTransactions.RetrieveCurrentBookingFile());
                Assert.Equal("QUE111", gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                // 017's check for missing tickets: the ticket's coupon covers the booked flight.
                var ticket = gds.TicketTransactions.GetTickets().Single();
                // The ten-digit number leaves out the three-digit prefix of "125-2234567890", the
                // form shown in the history line.
                Assert.Equal("2234567890", ticket.TicketNumber.TicketTenDigitNumber);
                Assert.Equal(412.40m, ticket.Price.TotalPerPersonFare.Amount);
                Assert.True(ticket.Coupons.Single().CouponIsForACurrentFlight);
                Assert.Equal(new[] { 1 }, gds.PassengerTransactions.GetPassengerNumbers().Select(p => p.AbsNameNumber));
                // Removing QUE111 takes it off the queue and presents the next booking, QUE222,
                // which GetGeneralInfo then reads without a retrieval.
                Assert.True(gds.QueueTransactions.RemoveFromQueue());

                // QUE222's header has a date and no time: its general info is still read in full.
                var general = gds.GeneralInfoTransactions.GetGeneralInfo();
                Assert.Equal("QUE222", general.RecordLocator);
                Assert.Equal("JANE", general.ReceivedFrom);
                Assert.Equal("LONPV2100", general.PNROfficeID);
                // Ignoring the last booking leaves the queue with no next one to present.
                Assert.False(gds.QueueTransactions.IgnoreOntoQueue());
                Assert.True(gds.QueueTransactions.IgnoreBookingFileAndExitQueue());

                // The count drops from 2 to 1: the removal took QUE111 out, while ignoring QUE222
                // left it on the queue.
                Assert.Equal(1, gds.QueueTransactions.QueueCount("50").Categories.Single(c => c.CategoryId == "0").NumInCategory);
            }
        }
    }
}
