/*
 * Reads one booking through the session that GalileoHostSession opens and checks how each
 * transaction group maps it onto model objects: passengers, phones, emails, remarks, flights with
 * their legs, cars, hotels, stored fares and tickets. Every test opens its own session in a using
 * block and calls RetrieveSpecificBookingFile first, because the Get methods read the booking
 * retrieved last. One test repeats the read with sessioned set to false. Another opens a second
 * booking in the same session to read a passive car.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Pelvirio.Tests.Galileo
{
    /// <summary>
    /// The booking read as 001 (DecoderSuite) and 015 (LorviNix) read it, and the remarks and end that
    /// 015 writes, through the Galileo connector in web services mode.
    /// </summary>
    public class BookingFileTests
    {
        [Fact]
        public void PassengersContactsAndRemarks()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                // Retrieval returns true when the booking is read. Later tests ignore this result
                // and rely on the reads that follow.
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty));

                var passengers = gds.PassengerTransactions.GetPassengers();
                // The title stays part of FirstName, and both passengers share the surname.
                Assert.Equal(new[] { "JOHN MR", "EMMA MISS" }, passengers.Select(p => p.Name.FirstName));
                Assert.All(passengers, p => Assert.Equal("SMITH", p.Name.Surname));
                // The second passenger is typed as a child, and its age is read as a number.
                Assert.Equal("CHD", passengers[1].Type);
                Assert.Equal(8, passengers[1].Age);

                var phones = gds.PhoneTransactions.GetPhones();
                // Free text after a phone number stays in PhoneNumber, while the city code is held
                // apart.
                Assert.Equal(new[] { "020 7946 0000 TRAVEL DESK", "07700 900123" }, phones.Select(p => p.PhoneNumber));
                Assert.Equal("LON", phones[0].CityCode);
                Assert.Equal("JOHN.SMITH@EXAMPLE.COM", gds.EmailTransactions.GetEmails().Single().EmailAddress);

                Assert.Equal("CLIENT PREFERS AISLE SEATS", gds.RemarkTransactions.GetGeneralRemarks().Single().OrigData);
                var itinerary = gds.RemarkTransactions.GetItineraryRemarks().Single();
                // The single itinerary remark in this booking is read back as associated.
                Assert.True(itinerary.IsAssociated);
                Assert.Equal("ACCT-ACME", gds.GeneralInfoTransactions.GetGeneralInfo().AccountNumber);
                // The connector chosen for this session is the GDSGalileo class.
                Assert.Equal("GDSGalileo", gds.GetType().Name);
            }
        }

        [Fact]
        public void DetailedFlightsWithLegsMileageAndCO2()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty);

                var flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
                Assert.Equal(new[] { "117", "178" }, flights.Select(f => f.FlightNumber));
                // Each flight here has exactly one leg, which carries the terminals, the
                // equipment, the mileage and an eight-hour journey time.
                var outbound = flights[0].FlightLegs.Single();
                Assert.Equal("5", outbound.StartPointTerminal);
                Assert.Equal("7", outbound.EndPointTerminal);
                Assert.Equal("777", outbound.EquipmentCode);
                Assert.Equal(3451, outbound.Mileage);
                Assert.Equal(TimeSpan.FromHours(8), outbound.LegJourneyTime);
                var inbound = flights[1].FlightLegs.Single();
                // The inbound arrival is read with its 06:30 time on the date the booking gives.
                Assert.Equal(new DateTime(2027, 1, 21, 6, 30, 0), inbound.EndDateTime);

                gds.FlightTransactions.PopulateWithCO2Details(flights);
                Assert.Equal(553, flights[0].FlightLegs[0].CO2Amounts.Single(c => c.CabinType == "Economy").Amount);
                // PopulateWithCO2Details fills per-cabin amounts on each leg and keeps the totals
                // for all flights on the first flight: 553 from the outbound plus 540 gives 1093
                // in Economy.
                Assert.Equal(553 + 540, flights[0].CO2AmountsAllFlightsTotals.Single(c => c.CabinType == "Economy").Amount);
            }
        }

        [Fact]
        public void SessionlessCredentialsReadTheBookingAndTerminalScreens()
        {
            // With sessioned set to false, the same booking and flight detail are read, and the
            // last terminal response is expected to carry no error.
            using (var host = new GalileoHostSession(sessioned: false))
            {
                var gds = host.Gds;
                Assert.True(gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty));

                var flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
                Assert.Equal(3451, flights[0].FlightLegs.Single().Mileage);
                Assert.False(gds.HostTransactions.LastCrypticResponse.ErrorReturned);
            }
        }

        [Fact]
        public void CarsAndHotelsWithTheirDescriptions()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty);

                var car = gds.CarTransactions.GetCars().Single();
                // The car is segment 3, and its own number appears among its segment associations.
                Assert.Equal(3, car.OrigNumber);
                Assert.True(car.OrigSegmentAssociation.Contains(3));
                Assert.Equal("ICAR", car.CarType.Code);
                Assert.Equal("JFK INTL AIRPORT", car.PickUpLocationDetails.LocationName);
                // Address lines are kept as separate entries, in the order the booking gives them.
                Assert.Equal(new[] { "FEDERAL CIRCLE BUILDING 305", "JAMAICA NY 11430" }, car.PickUpLocationDetails.LocationAddress.AddressData);
                Assert.Equal("718 555 0101", car.PickUpLocationDetails.LocationFax);

                var hotel = gds.HotelTransactions.GetHotels().Single();
                Assert.Equal("HOLIDAY INN MANHATTAN MIDTOWN", hotel.LongName);
                Assert.Equal(new[] { "440 WEST 57TH STREET", "NEW YORK NY 10019" }, hotel.Address.AddressData);
                // The hotel's start carries a 15:00 check-in time rather than midnight.
                Assert.Equal(new DateTime(2027, 1, 15, 15, 0, 0), hotel.StartDateTime);

                // A passive car with no end or drop-off date is past once its pick-up is.
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("XYZ789", false, false, string.Empty);
                // Retrieving a second booking replaces the one read before, so GetPassiveCars
                // reads the new one.
                var passive = gds.CarTransactions.GetPassiveCars().Single();
                // The expected value is computed from the current clock, so the assertion holds
                // whatever day the test runs.
                Assert.Equal(DateTime.Now > passive.StartDateTime, passive.IsPast);
            }
        }

        [Fact]
        public void StoredFaresAndTickets()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty);

                var fare = gds.FareTransactions.GetStoredFares().Single();
                // The only stored fare is number 1, with its plating carrier and one price point.
                Assert.Equal(1, fare.FareNumber);
                Assert.Equal("BA", fare.PlatingCarrier.Code);
                var price = fare.PricePoints.Single();
                Assert.Equal(1122.30m, price.Price.TotalPerPersonFare.Amount);
                // One fare basis code is listed for each of the two flights.
                Assert.Equal(new[] { "YOWGB", "YOWGB" }, price.FareBasisCodes.Select(f => f.CodeForGDS));
                // Reading the fares leaves the cached booking as it was.
                Assert.Single(((System.Xml.Linq.XDocument)gds.HostTransactions.ExternalCacheData).Descendants("GenQuoteDetails"));

                // The ticket number is held as ten digits. The full ticket read next lists one
                // coupon per flight and the issuing PCC.
                Assert.Equal("1234567890", gds.TicketTransactions.GetTicketNumbers().Single().TicketTenDigitNumber);
                var ticket = gds.TicketTransactions.GetTickets().Single();
                Assert.Equal("SMITH", ticket.PassengerName.Surname);
                Assert.Equal(new[] { "117", "178" }, ticket.Coupons.Select(c => c.CouponFlightSummaryDetailsFromTicketImage.FlightNumber));
                Assert.Equal("XQ1", ticket.IssuingPCC);
            }
        }
    }
}
