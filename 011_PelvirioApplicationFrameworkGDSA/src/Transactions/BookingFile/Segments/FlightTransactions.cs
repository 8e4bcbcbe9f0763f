/*
 * Turns Amadeus booking and display data into Flight models. Booking-file methods filter the
 * cached PNR XML in GDSCache.GDSPNR down to AIR itinerary items and build each one through
 * GetBasicFlightInfo. The detailed variant then calls GetFlightLegs, which sends a
 * flight-information entry and reads legs, meals, CO2 and services from
 * GDSCache.LastStructuredResponse, before attaching passenger-linked data, marriage groups and
 * totals. Timetable, availability and shopping methods parse cryptic screens with regexes loaded
 * from configuration, paging with "MD". Each entry overwrites GDSCache's last responses, so every
 * response is read right after the entry that produced it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Helpers;
using Pelvirio.ApplicationFramework.Models.Helpers;
using SegmentHelpers = Pelvirio.ApplicationFramework.Models.Helpers.SegmentHelpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments
{
    /// <summary>
    /// Holds no per-instance state; the only field is the static availability regex cache. Every
    /// method reads GDSCache or drives GDSConnector, so results depend on what the host session
    /// currently holds.
    /// </summary>
    public class FlightTransactions : IFlightTransactions
    {
        /// <summary>
        /// Returns only line numbers and a past flag for each AIR segment, without building dates,
        /// vendors or legs.
        /// </summary>
        public List<Flight> GetFlightSegmentNumbers()
        {
            var allFlights = new List<Flight>();
            // The outer Any() only skips the query when the PNR has no itinerary. The Where filter
            // keeps AIR items whose product identification is not ARNK, the same filter used by
            // the other two booking-file lists.
            if (GDSCache.GDSPNR.Descendants("originDestinationDetails").Any())
                foreach (var item in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii =>
                    ii.Element("elementManagementItinerary").Element("segmentName").Value == "AIR" &&
                    ii.Element("travelProduct").Element("productDetails").Element("identification").Value != "ARNK"))
                {
                    // Past-ness here is judged from arrival date and time, not from the status
                    // codes that GetBasicFlightInfo uses. A missing arrTime is treated as "0000",
                    // midnight at the start of the arrival day.
                    var flightProduct = item.Element("travelProduct").Element("product");
                    var flightDate = flightProduct?.Element("arrDate") == null
                        ? (DateTime?)null
                        : DateTimeConverter.ConvertHostFormat(flightProduct.Element("arrDate").Value,
                            flightProduct.Element("arrTime")?.Value ?? "0000", true);

                    // When flightDate is null, the lifted comparison DateTime.Now > null is false,
                    // so a segment without arrDate is never flagged as past.
                    allFlights.Add(new Flight
                    {
                        OrigNumber = Convert.ToInt32(item.Element("elementManagementItinerary").Element("lineNumber").Value),
                        IsPast = DateTime.Now > flightDate
                    });
                }
            return allFlights;
        }

        /// <summary>
        /// Builds FlightBasic objects straight from the XML; no host entries are sent and no legs,
        /// marriage data or passenger links are added.
        /// </summary>
        public List<FlightBasic> GetFlightsFromBookingFileBasic()
        {
            var flights = new List<FlightBasic>();
            if (GDSCache.GDSPNR.Descendants("originDestinationDetails").Any())
                foreach (var item in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii =>
                    ii.Element("elementManagementItinerary").Element("segmentName").Value == "AIR" &&
                    ii.Element("travelProduct").Element("productDetails").Element("identification").Value != "ARNK"))
                {
                    var flightInfo = GetBasicFlightInfo<FlightBasic>(item);
                    flights.Add(flightInfo);
                }
            return flights;
        }

        /// <summary>
        /// Builds the same segments as the basic list, but typed as Flight so AddFlightMarriageData
        /// can set marriage numbers on them; still no host entries are sent.
        /// </summary>
        public List<Flight> GetFlightsFromBookingFile()
        {
            var flights = new List<Flight>();
            if (GDSCache.GDSPNR.Descendants("originDestinationDetails").Any())
                foreach (var item in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii =>
                    ii.Element("elementManagementItinerary").Element("segmentName").Value == "AIR" &&
                    ii.Element("travelProduct").Element("productDetails").Element("identification").Value != "ARNK"))
                {
                    var flightInfo = GetBasicFlightInfo<Flight>(item);
                    flights.Add(flightInfo);
                }

            // Marriage numbers are matched by OrigID, so this must run after every segment has
            // been built.
            AddFlightMarriageData(flights);
            return flights;
        }

        /// <summary>
        /// Produces fully detailed flights: one structured flight-information entry per segment
        /// (plus RTSVI entries), passenger-linked seats, meals, SSRs and frequent flyer data,
        /// marriage groups, CO2 totals and transit times. If the PNR has no
        /// originDestinationDetails, an empty list is returned without touching the host.
        /// </summary>
        public List<Flight> GetFlightsFromBookingFileDetailed()
        {
            var flights = new List<Flight>();
            if (GDSCache.GDSPNR.Descendants("originDestinationDetails").Any())
            {
                // First() expects at least one reservation element under the PNR header. If it has
                // no controlNumber, the fallback locator is an empty string.
                var reservation = GDSCache.GDSPNR.Descendants("pnrHeader").Descendants("reservationInfo").Descendants("reservation").First()
                    .Descendants("controlNumber");
                var controlNumber = reservation.Any() ? reservation.First().Value : string.Empty;

                // The query is deferred and is enumerated once by the foreach below.
                var airItems = GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo")
                    .Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "AIR" &&
                                 ii.Element("travelProduct").Element("productDetails").Element("identification").Value != "ARNK");

                // Passenger-linked collections are fetched once before the loop and then filtered
                // per flight by segment association, so each helper runs a single time however
                // many segments there are.
                var passengerTransactions = new PassengerTransactions();
                var passengers = passengerTransactions.GetPassengersBasic();

                var frequentFlyerTransactions = new FrequentFlyerTransactions();
                var frequentFlyers = frequentFlyerTransactions.GetFrequentFlyerDetails(passengers);

                var mealTransactions = new MealTransactions();
                var meals = mealTransactions.GetSpecialMeals(passengers);

                var seatTransactions = new SeatTransactions();
                var seats = seatTransactions.GetSeats(passengers);

                var ssrServiceRequestTransactions = new SSRServiceRequestTransactions();
                var ssrs = ssrServiceRequestTransactions.GetSSRServiceRequests(passengers);

                foreach (var item in airItems)
                {
                    // The flightDetail element supplies stops, terminals and equipment that
                    // GetBasicFlightInfo does not read. Without it these keep their defaults.
                    var detailedFlight = GetBasicFlightInfo<Flight>(item);
                    var flightDetail = item.Element("flightDetail");
                    if (flightDetail != null)
                    {
                        // A missing numOfStops is treated as nonstop. NumberOfStops then decides
                        // whether GetFlightLegs sends the multi-stop or the nonstop query, and it
                        // also sets TimeTableStopID below.
                        detailedFlight.NumberOfStops = flightDetail.Element("productDetails").Element("numOfStops") != null
                            ? Convert.ToInt32(flightDetail.Element("productDetails").Element("numOfStops").Value)
                            : 0;

                        // Terminals are only assigned when their parent element exists, so a
                        // segment without departureInformation or arrivalStationInfo keeps its
                        // default terminal values.
                        if (flightDetail.Element("departureInformation") != null)
                            detailedFlight.StartPointTerminal =
                                flightDetail.Element("departureInformation").Element("departTerminal").Value;
                        if (flightDetail.Element("arrivalStationInfo") != null)
                            detailedFlight.EndPointTerminal = flightDetail.Element("arrivalStationInfo").Element("terminal").Value;

                        detailedFlight.EquipmentCode = flightDetail.Element("productDetails")?.Element("equipment")?.Value;
                    }

                    // This sends a structured entry and, for booking segments, one or two cryptic
                    // RTSVI entries, so GDSCache's last responses change on every pass of this
                    // loop.
                    GetFlightLegs(detailedFlight);
                    // GetFlightLegs always leaves at least one leg, either a copy of the segment
                    // or the parsed legs, so First() relies on that.
                    var firstFlightLeg = detailedFlight.FlightLegs.First();
                    // The segment's code-share operator is taken from its first leg only; later
                    // legs may carry their own operators in FlightLegs.
                    detailedFlight.CodeShareOperator = firstFlightLeg.CodeShareOperator;

                    detailedFlight.TimeTableStopID = detailedFlight.NumberOfStops > 0;
                    // Journey time is the sum of the legs' flying times only; LegGroundTime is not
                    // added. For example, legs of 1:35 and 2:10 give 3:45.
                    var tempJourneyTime = new TimeSpan(0);
                    detailedFlight.FlightLegs.ForEach(fl => { tempJourneyTime = tempJourneyTime.Add(fl.LegJourneyTime); });
                    detailedFlight.TotalJourneyFlightTime = tempJourneyTime;

                    // Each segment can carry its own airline locator. The first control number
                    // that is not "NOSYNC" wins; otherwise the booking header's control number is
                    // used.
                    var flightReservation = item.Descendants("itineraryReservationInfo")
                        .Descendants("reservation").Descendants("controlNumber").Where(cn => cn.Value != "NOSYNC");
                    detailedFlight.VendorLocator = flightReservation.Any() ? flightReservation.First().Value : controlNumber;

                    // A frequent flyer record matches when its vendor is the flight's vendor, or
                    // the code-share operator's code is its vendor or one of its cross-accrual
                    // vendors, or the flight's vendor is a cross-accrual vendor. For example, a
                    // flight sold by XX is matched by a YY account that lists XX as cross-accrual.
                    var matchingFreqFlyer = frequentFlyers.Where(ff =>
                    {
                        if (detailedFlight.Vendor.Code == ff.Vendor.Code)
                            return true;

                        return (detailedFlight.CodeShareOperator != null &&
                                (detailedFlight.CodeShareOperator.Code == ff.Vendor.Code ||
                                 ff.CrossAccrualVendors.Any(ccv => ccv.Code == detailedFlight.CodeShareOperator.Code))) ||
                               ff.CrossAccrualVendors.Any(ccv => ccv.Code == detailedFlight.Vendor.Code);
                    });
                    if (matchingFreqFlyer.Any())
                        detailedFlight.FrequentFlyerDetails.AddRange(matchingFreqFlyer);

                    // The containment directions differ: a seat matches when its association
                    // contains the flight's, while a meal matches when the flight's association
                    // contains the meal's.
                    var matchingSeats = seats.Where(seat => seat.OrigSegmentAssociation.Contains(detailedFlight.OrigSegmentAssociation));
                    if (matchingSeats.Any())
                        detailedFlight.Seats.AddRange(matchingSeats);

                    var matchingMeals = meals.Where(meal => detailedFlight.OrigSegmentAssociation.Contains(meal.OrigSegmentAssociation));
                    if (matchingMeals.Any())
                        detailedFlight.SpecialMeals.AddRange(matchingMeals);

                    // SSRs are matched by the flight association's starred string, unlike seats
                    // and meals, which compare the association objects themselves.
                    var matchingSSRs = ssrs.Where(ssr => ssr.OrigSegmentAssociation.Contains(detailedFlight.OrigSegmentAssociation.StarredString, true));
                    if (matchingSSRs.Any())
                        detailedFlight.ServiceRequests.AddRange(matchingSSRs);

                    flights.Add(detailedFlight);
                }

                // Runs on the finished list so marriage groups can reference any segment, whatever
                // its position in the list.
                AddFlightMarriageData(flights);

                // This runs after every flight has gone through GetFlightLegs, which is where leg
                // and flight CO2 amounts are added.
                PopulateCO2ForAllFlights(flights);
                SegmentHelpers.PopulateFlightTransitTimes(flights);
            }

            return flights;
        }

        /// <summary>
        /// Parses up to NumPages of the timetable display into flights. The first page must already
        /// be on screen, because the loop reads the screen before sending anything.
        /// </summary>
        public AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages)
        {
            AvailOrTimetableResponse returnFlights = new AvailOrTimetableResponse();

            var hostTrans = new HostTransactions();
            int pageCount = 0;
            // Each pass reads, logs and parses the current screen, then scrolls with "MD" only if
            // another page is still allowed.
            while (pageCount < NumPages)
            {
                string response = hostTrans.RetrieveLastScreenResponse();
                if (GDSConnector.TransactionLoggingOn)
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.TransactionLogs,
                        $"Decoder-TimeTable-Page{pageCount}", response);
                // The end markers only stop further paging. The current page is still parsed, and
                // pageCount then ends above NumPages, so no "MD" is sent.
                if (response.Contains("NO MORE FLIGHTS") || response.Contains("REQUESTED DISPLAY NOT SCROLLABLE"))
                    pageCount = NumPages;

                // One regex matches both the request header and the flight lines; which named
                // groups succeeded tells the two apart.
                MatchCollection matches = Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_TimeTable"), RegexOptions.Multiline);

                foreach (Match m in matches)
                {
                    // A header match only records the requested end point and produces no flight.
                    if (m.Groups["RequestEndIATA"].Success)
                    {
                        returnFlights.ReqEndPointIATA = new IATACode(m.Groups["RequestEndIATA"].Value);
                    }
                    else
                    {
                        //timeTable
                        string flightJourneyTime = m.Groups["JrnyTime"].Value;
                        // StartDateTime converts date plus time when StartMth matched, otherwise
                        // time only, using the AM/PM overload whenever that group has text;
                        // EndDateTime makes the same choice with the End groups. NumberOfStops is
                        // read only when StartDate matched, and TimeTableStopID marks lines whose
                        // StartDate text is CONNECT. JrnyTime is hours and minutes split on ':',
                        // so "3:05" gives 3 h 5 min, and an empty value gives zero. The line
                        // number defaults to 0 when blank.
                        var flight = new Flight
                        {
                            CustomProperties = CalculateFlightFrequency(m.Groups["Frequency"].Value),
                            OrigNumber = string.IsNullOrEmpty(m.Groups["LineNum"].Value.Trim()) ? 0 : Convert.ToInt32(m.Groups["LineNum"].Value),
                            StartDateTime = m.Groups["StartMth"].Success ? !string.IsNullOrEmpty(m.Groups["StartAMorPM"].Value) ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["StartTime"].Value, m.Groups["StartAMorPM"].Value) : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["StartTime"].Value) : !string.IsNullOrEmpty(m.Groups["StartAMorPM"].Value) ? DateTimeConverter.ConvertTimeOnly(m.Groups["StartTime"].Value, m.Groups["StartAMorPM"].Value) : DateTimeConverter.ConvertTimeOnly(m.Groups["StartTime"].Value),
                            StartPoint = m.Groups["DepPoint"].Value,
                            Vendor = new Vendor {Code = m.Groups["Vendor"].Value},
                            AmadeusSkipRTSVI = true,
                            EndDateTime = m.Groups["EndMth"].Success ? !string.IsNullOrEmpty(m.Groups["EndAMorPM"].Value) ? DateTimeConverter.ConvertHostFormat(m.Groups["EndDate"].Value, m.Groups["EndTime"].Value, m.Groups["EndAMorPM"].Value) : DateTimeConverter.ConvertHostFormat(m.Groups["EndDate"].Value, m.Groups["EndTime"].Value) : !string.IsNullOrEmpty(m.Groups["EndAMorPM"].Value) ? DateTimeConverter.ConvertTimeOnly(m.Groups["EndTime"].Value, m.Groups["EndAMorPM"].Value) : DateTimeConverter.ConvertTimeOnly(m.Groups["EndTime"].Value),
                            EndDayChange = DateTimeConverter.CalculateDayChange(m.Groups["dayChgInd"].Value, m.Groups["EndDayChgNum"].Value),
                            EndPoint = m.Groups["EndPoint"].Value,
                            EquipmentCode = m.Groups["EquipCode"].Value,
                            FlightNumber = m.Groups["FltNum"].Value,

                            NumberOfStops = m.Groups["StartDate"].Success ? Convert.ToInt32(m.Groups["NumStops"].Value) : 0,
                            TimeTableStopID = (m.Groups["StartDate"].Value == "CONNECT"),

                            TotalJourneyTime = flightJourneyTime.Length > 0 ? new TimeSpan(Convert.ToInt32(flightJourneyTime.Split(':')[0]), Convert.ToInt32(flightJourneyTime.Split(':')[1]), 0) : new TimeSpan(),
                        };
                        // The code-share operator is only set when that group has non-blank text.
                        // Otherwise CodeShareOperator keeps its default.
                        if (!string.IsNullOrEmpty(m.Groups["CodeShareVendor"]?.Value?.Trim()))
                            flight.CodeShareOperator = new Vendor { Code = m.Groups["CodeShareVendor"].Value };

                        returnFlights.AvailOrTTFlights.Add(flight);
                    }
                }
                // With NumPages 3 and no end marker, pages 0 and 1 are each followed by "MD" and
                // page 2 is not, so exactly three screens are read.
                pageCount += 1;
                if (pageCount < NumPages)
                    GDSConnector.SendCrypticEntryToScreen("MD", true);
            }

            hostTrans = null;
            return returnFlights;
        }

        /// <summary>
        /// Backing store for the availability-class regex. It is static, so it is shared by all
        /// instances and survives between calls.
        /// </summary>
        private static string _availRegexTouse;
        /// <summary>
        /// Loads the configured pattern on first read, and again whenever the stored value is null
        /// or empty.
        /// </summary>
        private static string AvailRegexToUse
        {
            get
            {
                if (string.IsNullOrEmpty(_availRegexTouse))
                    _availRegexTouse = ZENMETRAConfigHelper.RegExFromSOA("Amadeus_AvailabilityAvailableClasses");
                return _availRegexTouse;
            }
            set => _availRegexTouse = value;
        }

        /// <summary>
        /// A non-empty override replaces the cached pattern for this call and, because the cache is
        /// static, for every later availability call too. A null or empty override keeps the
        /// current pattern.
        /// </summary>
        public AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages, string RegexOverride)
        {
            if (!string.IsNullOrEmpty(RegexOverride))
                AvailRegexToUse = RegexOverride;
            return GetFlightsFromAvailability(NumPages);
        }

        /// <summary>
        /// Parses up to NumPages of the availability display into flights, each carrying an
        /// "AvailClasses" list. As with the timetable, the first page must already be on screen.
        /// </summary>
        public AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages)
        {
            AvailOrTimetableResponse returnFlights = new AvailOrTimetableResponse();

            var hostTrans = new HostTransactions();
            // Holds the date from the most recent header line. All flight lines that follow are
            // dated from it until the next header appears, including across pages.
            string flightDate = string.Empty;

            int pageCount = 0;
            while (pageCount < NumPages)
            {
                string response = hostTrans.RetrieveLastScreenResponse();
                if (GDSConnector.TransactionLoggingOn)
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.TransactionLogs,
                        $"Decoder-Availability-Page{pageCount}", response);
                // As in the timetable, an end marker stops paging after this page has been parsed.
                if (response.Contains("NO LATER FLTS") || response.Contains("REQUESTED DISPLAY NOT SCROLLABLE"))
                    pageCount = NumPages;

                // The line regex is read from configuration on every page, while the
                // class-indicator regex comes from the cached AvailRegexToUse.
                MatchCollection matches = Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_Availability"), RegexOptions.Multiline);

                foreach (Match m in matches)
                {
                    // A match is one of three kinds: a header (RequestDate), a continuation of
                    // classes for the previous flight (Classes2), or a flight line.
                    if (m.Groups["RequestDate"].Success)
                    {
                        flightDate = m.Groups["RequestDate"].Value;
                        if (m.Groups["RequestEndIATA"].Success)
                        {
                            returnFlights.ReqEndPointIATA = new IATACode(m.Groups["RequestEndIATA"].Value);
                        }
                    }
                    else if (m.Groups["Classes2"].Success)
                    {
                        // A continuation line appends its classes to the list already stored on
                        // the most recently added flight, then stores that list again as the only
                        // entry of a new dictionary.
                        List<string> classesList = (List<string>)returnFlights.AvailOrTTFlights.Last().CustomProperties["AvailClasses"];
                        // AvailInd2 and Class2 captures are paired by index, so capture i of the
                        // indicator decides whether capture i of the class is kept.
                        for (int i = 0; i < m.Groups["AvailInd2"].Captures.Count; i++)
                        {
                            if (Regex.Match(m.Groups["AvailInd2"].Captures[i].Value, AvailRegexToUse).Success)
                            {
                                classesList.Add(m.Groups["Class2"].Captures[i].Value);
                            }
                        }
                        returnFlights.AvailOrTTFlights.Last().CustomProperties = new Dictionary<string, object>
                        {
                            { "AvailClasses", classesList }
                        };
                    }
                    else
                    {
                        //availability
                        int startDayChgNum = DateTimeConverter.CalculateDayChange(m.Groups["StartDayChgInd"].Value, m.Groups["StartDayChgNum"].Value);
                        // Day changes become whole days added to the header date. If
                        // CalculateDayChange returns 1 for the end groups, an arrival at 0140
                        // lands at 01:40 on the day after the header date.
                        int endDayChgNum = DateTimeConverter.CalculateDayChange(m.Groups["EndDayChgInd"].Value, m.Groups["EndDayChgNum"].Value);
                        string flightJourneyTime = m.Groups["JrnyTime"].Value;
                        // Departure and arrival both start from flightDate plus their own day
                        // offsets, using the AM/PM overload when that group has text. Terminals
                        // are trimmed, and NumStops must hold a number. JrnyTime is split on ':'
                        // as in the timetable.
                        var flight = new Flight
                        {
                            OrigNumber = string.IsNullOrEmpty(m.Groups["LineNum"].Value.Trim()) ? 0 : Convert.ToInt32(m.Groups["LineNum"].Value),
                            StartDateTime = !string.IsNullOrEmpty(m.Groups["StartAMorPM"].Value) ? DateTimeConverter.ConvertHostFormat(flightDate, m.Groups["StartTime"].Value, m.Groups["StartAMorPM"].Value, true).AddDays(startDayChgNum) : DateTimeConverter.ConvertHostFormat(flightDate, m.Groups["StartTime"].Value, true).AddDays(startDayChgNum),
                            StartPoint = m.Groups["DepPoint"].Value,
                            Vendor = new Vendor { Code = m.Groups["Vendor"].Value },
                            AmadeusSkipRTSVI = true,
                            EndDateTime = !string.IsNullOrEmpty(m.Groups["EndAMorPM"].Value) ? DateTimeConverter.ConvertHostFormat(flightDate, m.Groups["EndTime"].Value, m.Groups["EndAMorPM"].Value, true).AddDays(endDayChgNum) : DateTimeConverter.ConvertHostFormat(flightDate, m.Groups["EndTime"].Value, true).AddDays(endDayChgNum),
                            EndDayChange = endDayChgNum,
                            EndPoint = m.Groups["EndPoint"].Value,
                            EndPointTerminal = m.Groups["EndTerm"].Value.Trim(),
                            EquipmentCode = m.Groups["EquipCode"].Value,
                            FlightNumber = m.Groups["FltNum"].Value,
                            NumberOfStops = Convert.ToInt32(m.Groups["NumStops"].Value),
                            StartPointTerminal = m.Groups["DepTerm"].Value.Trim(),
                            TotalJourneyTime = flightJourneyTime.Length > 0 ? new TimeSpan(Convert.ToInt32(flightJourneyTime.Split(':')[0]), Convert.ToInt32(flightJourneyTime.Split(':')[1]), 0) : new TimeSpan()
                        };
                        if (!string.IsNullOrEmpty(m.Groups["CodeShareVendor"]?.Value?.Trim()))
                            flight.CodeShareOperator = new Vendor { Code = m.Groups["CodeShareVendor"].Value };

                        // Only classes whose indicator matches AvailRegexToUse are kept, paired by
                        // capture index as in the continuation branch. A flight whose indicators
                        // all fail still gets an empty list.
                        List<string> classesList = new List<string>();
                        for (int i = 0; i < m.Groups["AvailInd"].Captures.Count; i++)
                        {
                            if (Regex.Match(m.Groups["AvailInd"].Captures[i].Value, AvailRegexToUse).Success)
                            {
                                classesList.Add(m.Groups["Class"].Captures[i].Value);
                            }
                        }
                        flight.CustomProperties = new Dictionary<string, object>
                        {
                            { "AvailClasses", classesList }
                        };

                        // Flights are appended in display order, so Last() in the continuation
                        // branch refers to the flight line just above it.
                        returnFlights.AvailOrTTFlights.Add(flight);
                    }
                }
                pageCount += 1;
                if (pageCount < NumPages)
                    GDSConnector.SendCrypticEntryToScreen("MD", true);
            }
            // Runs once on the complete list, after all pages and continuation lines have been
            // merged.
            AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(returnFlights.AvailOrTTFlights);

            return returnFlights;
        }

        /// <summary>
        /// Parses the shopping display into fare groups, each holding a fare basis, prices and the
        /// flights priced under it.
        /// </summary>
        public List<FareWithFlights> GetFlightsFromShopping()
        {
            var fareWithFlights = new List<FareWithFlights>();
            StringBuilder workTransaction = new StringBuilder();

            // Captures the full output of the "MT" entry into GDSCache.LastCrypticResponse. The
            // ")>" marker passed here is stripped from the raw text below before matching.
            GDSConnector.GetFullCrypticCapture("MT", "", false, ")>", "MDR");
            if (GDSConnector.TransactionLoggingOn)
                FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.TransactionLogs,
                    "Decoder-Shopping", GDSCache.LastCrypticResponse.RawResponse);

            if (GDSCache.LastCrypticResponse.RawResponse.Length > 0)
            {
                // Option blocks are extracted first and joined in order with no separator. Only
                // this combined text is parsed by the shopping regex, so anything outside these
                // matches is ignored. An empty response leaves it empty, and the result then holds
                // at most one fare group with no flights.
                var shoppingFXD2PlusMatches =
                    Regex.Matches(GDSCache.LastCrypticResponse.RawResponse.Replace(")>", ""), ZENMETRAConfigHelper.RegExFromSOA("Amadeus_ShoppingOptionsFXD"));
                foreach (Match m in shoppingFXD2PlusMatches)
                {
                    workTransaction.Append(m);
                }
            }
            // The current group collects lines until the next FareBasis line starts a new group.
            FareWithFlights currentFareFlights = new FareWithFlights();
            MatchCollection matches = Regex.Matches(workTransaction.ToString(), ZENMETRAConfigHelper.RegExFromSOA("Amadeus_Shopping"), RegexOptions.Multiline);

            foreach (Match m in matches)
            {
                // A FareBasis line closes the previous group only if it holds flights. A group
                // with no flights is not kept; its object is reused and its fare basis is
                // overwritten.
                if (m.Groups["FareBasis"].Success)
                {
                    if (currentFareFlights.FareFlights != null && currentFareFlights.FareFlights.Any())
                    {
                        fareWithFlights.Add(currentFareFlights);
                        currentFareFlights = new FareWithFlights();
                    }

                    currentFareFlights.FareBasisCode = m.Groups["FareBasis"].Value;

                    if (m.Groups["NetFare"].Success)
                    {
                        currentFareFlights.FareType = m.Groups["NetFare"].Value;
                    }
                }
                else if (m.Groups["Currency"].Success)
                {
                    // Amounts are kept as trimmed strings in the line's currency. A missing tax
                    // group is recorded as "0".
                    currentFareFlights.FarePrice = new Money { AmountAsString = m.Groups["TotalPrice"].Value.Trim(), Currency = m.Groups["Currency"].Value };
                    currentFareFlights.FareTotalTax = new Money { AmountAsString = m.Groups["TotalTax"].Success ? m.Groups["TotalTax"].Value.Trim() : "0", Currency = m.Groups["Currency"].Value };

                    if (m.Groups["CurrentPNR"].Success)
                    {
                        currentFareFlights.CurrentPNR = true;
                    }

                    // The Currency line opens the flight list for the current fare. Flight lines
                    // that follow are added to it until the next FareBasis line.
                    currentFareFlights.FareFlights = new List<Flight>();
                }
                else
                {
                    // Flight lines carry no line number; the booking class comes from the line
                    // itself.
                    int endDayChgNum = DateTimeConverter.CalculateDayChange(m.Groups["EndDayChgInd"].Value, m.Groups["EndDayChgNum"].Value);
                    string flightJourneyTime = m.Groups["JrnyTime"].Value;
                    // Arrival is built from the departure date plus EndTime and the day change, so
                    // a 2230 departure arriving at 0140 with a day change of 1 lands at 01:40 on
                    // the next day. JrnyTime here is HHMM without a colon: "0315" gives 3 h 15
                    // min.
                    var flight = new Flight
                    {
                        StartDateTime = !string.IsNullOrEmpty(m.Groups["StartAMorPM"].Value) ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["StartTime"].Value, m.Groups["StartAMorPM"].Value, true) : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["StartTime"].Value, true),
                        StartPoint = m.Groups["DepPoint"].Value,
                        Vendor = new Vendor { Code = m.Groups["Vendor"].Value },
                        AmadeusSkipRTSVI = true,
                        BookingClass = m.Groups["Class"].Value,
                        EndDateTime = !string.IsNullOrEmpty(m.Groups["EndAMorPM"].Value) ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["EndTime"].Value, m.Groups["EndAMorPM"].Value, true).AddDays(endDayChgNum) : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["EndTime"].Value, true).AddDays(endDayChgNum),
                        EndDayChange = endDayChgNum,
                        EndPoint = m.Groups["EndPoint"].Value,
                        EndPointTerminal = m.Groups["EndTerm"].Value.Trim(),
                        EquipmentCode = m.Groups["EquipCode"].Value,
                        FlightNumber = m.Groups["FltNum"].Value,
                        NumberOfStops = Convert.ToInt32(m.Groups["NumStops"].Value),
                        StartPointTerminal = m.Groups["DepTerm"].Value.Trim(),
                        TotalJourneyTime = flightJourneyTime.Length > 0 ? new TimeSpan(Convert.ToInt32(flightJourneyTime.Substring(0, 2)), Convert.ToInt32(flightJourneyTime.Substring(2)), 0) : new TimeSpan()
                    };

                    if (!string.IsNullOrEmpty(m.Groups["CodeShareVendor"]?.Value?.Trim()))
                        flight.CodeShareOperator = new Vendor { Code = m.Groups["CodeShareVendor"].Value };

                    currentFareFlights.FareFlights.Add(flight);
                }
            }

            // The last group is kept whenever a Currency line created its list, even if no flight
            // lines followed; earlier groups are kept only when they hold flights.
            if (currentFareFlights.FareFlights != null)
                fareWithFlights.Add(currentFareFlights);

            return fareWithFlights;
        }

        /// <summary>
        /// Rebuilds currentFlight.FlightLegs and attaches meals, CO2, services, mileage and
        /// operator details. It relies on the segment's start and end points, vendor, flight
        /// number, stops and start date already being set.
        /// </summary>
        private void GetFlightLegs(Flight currentFlight)
        {
            currentFlight.FlightLegs = new List<FlightLeg>();
            // Open segments are not queried; the segment is copied into a single leg with zero
            // mileage and no meals.
            if (currentFlight.IsOpen)
            {
                currentFlight.FlightLegs.Add(new FlightLeg
                {
                    BookingClass = currentFlight.BookingClass,
                    EndDateTime = currentFlight.EndDateTime,
                    EndDayChange = currentFlight.EndDayChange,
                    EndPoint = currentFlight.EndPoint,
                    EndPointTerminal = currentFlight.EndPointTerminal,
                    EquipmentCode = currentFlight.EquipmentCode,
                    FlightNumber = currentFlight.FlightNumber,
                    FlightMeals = new List<FlightMeal>(),
                    Mileage = 0,
                    Status = currentFlight.Status,
                    StartDateTime = currentFlight.StartDateTime,
                    StartPoint = currentFlight.StartPoint,
                    StartPointTerminal = currentFlight.StartPointTerminal,
                    Vendor = currentFlight.Vendor
                });
                return;
            }

            // Multi-stop queries carry the date, carrier and flight number, while nonstop queries
            // also carry the start and end IATA codes. WebServicesModeOn selects the XML template,
            // otherwise the JSON one. The date is written as ddMMyy.
            if (currentFlight.NumberOfStops != 0)
            {
                var qCode = !GDSConnector.WebServicesModeOn ?
                    string.Format(JSONQueriesStandard.AirFlightInfoMultiStop, currentFlight.StartDateTime.ToString("ddMMyy"),
                        currentFlight.Vendor.Code, currentFlight.FlightNumber) :
                    string.Format(XMLQueriesStandard.FlightInformationMultiStop, currentFlight.StartDateTime.ToString("ddMMyy"),
                        currentFlight.Vendor.Code, currentFlight.FlightNumber);
                GDSConnector.SendStructuredEntry(qCode);
            }
            else
            {
                var qCode = !GDSConnector.WebServicesModeOn ?
                    string.Format(JSONQueriesStandard.AirFlightInfo, currentFlight.StartDateTime.ToString("ddMMyy"),
                        currentFlight.StartPointIATA.Code, currentFlight.EndPointIATA.Code, currentFlight.Vendor.Code,
                        currentFlight.FlightNumber) :
                    string.Format(XMLQueriesStandard.FlightInformation, currentFlight.StartDateTime.ToString("ddMMyy"),
                        currentFlight.StartPointIATA.Code, currentFlight.EndPointIATA.Code, currentFlight.Vendor.Code,
                        currentFlight.FlightNumber);
                GDSConnector.SendStructuredEntry(qCode);
            }

            // Both response layouts are handled by collecting their point nodes in document order.
            // A list is needed because the loop below indexes by position.
            var transactionLegs = GDSCache.LastStructuredResponse.RawResponse.Descendants().Where(n =>
                n.Name == "boardPointAndOffPointDetails" || n.Name == "group4").ToList();

            // The first node boarding at the segment's start and the last node landing at its end
            // bound the legs. A route passing the same point twice therefore takes the widest
            // span.
            var startLeg = transactionLegs.Where(bod =>
                    bod.Element("generalFlightInfo")?.Element("boardPointDetails")?.Element("trueLocationId").Value ==
                    currentFlight.StartPoint)
                .FirstOrDefault();

            // Null-conditional access skips nodes without generalFlightInfo, boardPointDetails or
            // offPointDetails instead of failing on them.
            var endLeg = transactionLegs.Where(bod =>
                    bod.Element("generalFlightInfo")?.Element("offPointDetails")?.Element("trueLocationId").Value ==
                    currentFlight.EndPoint)
                .LastOrDefault();

            // When the response has neither schedule layout, or no leg boards at the segment's start
            // point or lands at its end point, the segment itself is used as its only leg.
            if ((!GDSCache.LastStructuredResponse.RawResponse.Descendants("flightScheduleDetails").Any() &&
                !GDSCache.LastStructuredResponse.RawResponse.Descendants("group2").Any()) ||
                startLeg == null || endLeg == null)
            {
                currentFlight.FlightLegs.Add(new FlightLeg
                {
                    BookingClass = currentFlight.BookingClass,
                    EndDateTime = currentFlight.EndDateTime,
                    EndDayChange = currentFlight.EndDayChange,
                    EndPoint = currentFlight.EndPoint,
                    EndPointTerminal = currentFlight.EndPointTerminal,
                    EquipmentCode = currentFlight.EquipmentCode,
                    FlightNumber = currentFlight.FlightNumber,
                    FlightMeals = new List<FlightMeal>(),
                    Mileage = 0,
                    Status = currentFlight.Status,
                    StartDateTime = currentFlight.StartDateTime,
                    StartPoint = currentFlight.StartPoint,
                    StartPointTerminal = currentFlight.StartPointTerminal,
                    Vendor = currentFlight.Vendor
                });
                return;
            }

            // The range from startLeg to endLeg is inclusive. Each node can close the leg opened
            // by an earlier node and open a new one.
            for (var i = transactionLegs.IndexOf(startLeg); i <= transactionLegs.IndexOf(endLeg); i++)
            {
                var currentObj = transactionLegs.ElementAt(i);
                var genFlightDetails = currentObj.Element("generalFlightInfo");
                var additionalProductDetails = currentObj.Element("additionalProductDetails");

                // A node with an arrival date closes the most recent leg. The first node in range
                // never closes anything, because no leg exists yet.
                if (currentFlight.FlightLegs.Any() &&
                    genFlightDetails.Descendants("flightDate").Descendants("arrivalDate").Any())
                {
                    var newFlightLeg = currentFlight.FlightLegs.Last();
                    newFlightLeg.EndDateTime = DateTimeConverter.ConvertHostFormat(genFlightDetails.Element("flightDate").Element("arrivalDate").Value,
                        genFlightDetails.Element("flightDate").Element("arrivalTime").Value, true);
                    newFlightLeg.EndPoint = genFlightDetails.Element("offPointDetails").Element("trueLocationId").Value;
                    // The day change is counted in calendar days between departure and arrival:
                    // departing 23:10 and arriving 06:20 the next day gives 1.
                    newFlightLeg.EndDayChange = (newFlightLeg.EndDateTime.Date - newFlightLeg.StartDateTime.Date).Days;

                    // When the same node also holds a departure and is not the end node, its
                    // departure is the next leg's start, so the ground time for the leg just
                    // closed is computed from that pair.
                    if (genFlightDetails.Descendants("flightDate").Descendants("departureDate").Any() && i < transactionLegs.IndexOf(endLeg))
                    {
                        var nextLegDepDate =
                            DateTimeConverter.ConvertHostFormat(genFlightDetails.Element("flightDate")
                                .Element("departureDate").Value, genFlightDetails.Element("flightDate").Element("departureTime").Value, true);
                        newFlightLeg.LegGroundTime =
                            DateTimeConverter.CalculateTimeSpanBetweenTwoDates(nextLegDepDate, newFlightLeg.EndDateTime);
                    }
                }
                // A node with a departure opens a new leg unless it is the end node. Trace for a
                // segment A–B–C with nodes 0..2, where node 1 holds both an arrival and a
                // departure: node 0 opens A; node 1 closes A at B and opens B; node 2 closes B at
                // C.
                if (genFlightDetails.Descendants("flightDate").Descendants("departureDate").Any() && i < transactionLegs.IndexOf(endLeg))
                {
                    // The duration is read as HHMM: "0135" gives 1 h 35 min. A missing duration
                    // gives zero.
                    var legJourneyTime = additionalProductDetails.Descendants("legDetails").Descendants("duration").Any() ? additionalProductDetails.Descendants("legDetails").First().Element("duration").Value : "0000";

                    // Each leg keeps the segment's booking class, status and flight number. Its
                    // vendor is the node's marketing company when companyDetails is present,
                    // otherwise the segment's vendor. End time and end point are filled in later,
                    // when a following node closes the leg.
                    var newFlightLeg = new FlightLeg
                    {
                        BookingClass = currentFlight.BookingClass,
                        EquipmentCode = additionalProductDetails.Element("legDetails").Element("equipment").Value,
                        FlightNumber = currentFlight.FlightNumber,
                        LegJourneyTime = new TimeSpan(Convert.ToInt32(legJourneyTime.Substring(0, 2)), Convert.ToInt32(legJourneyTime.Substring(2)), 0),
                        FlightMeals = new List<FlightMeal>(),
                        Mileage = 0,
                        Status = currentFlight.Status,
                        StartDateTime = DateTimeConverter.ConvertHostFormat(genFlightDetails.Element("flightDate").Element("departureDate").Value,
                            genFlightDetails.Element("flightDate").Element("departureTime").Value, true),
                        StartPoint = genFlightDetails.Element("boardPointDetails").Element("trueLocationId").Value,
                        StartPointTerminal = additionalProductDetails.Element("departureStationInfo") != null ? additionalProductDetails.Element("departureStationInfo").Element("terminal").Value : string.Empty,
                        EndPointTerminal = additionalProductDetails.Element("arrivalStationInfo") != null ? additionalProductDetails.Element("arrivalStationInfo").Element("terminal").Value : string.Empty,
                        Vendor = genFlightDetails.Element("companyDetails") == null ? currentFlight.Vendor : new Vendor
                        {
                            Code = genFlightDetails.Element("companyDetails").Element("marketingCompany").Value
                        }
                    };

                    // The operating company, when present, becomes the leg's code-share operator.
                    // The detailed builder copies this from the first leg to the segment.
                    if (genFlightDetails.Descendants("companyDetails").Descendants("operatingCompany").Any())
                        newFlightLeg.CodeShareOperator = new Vendor
                        {
                            Code = genFlightDetails.Element("companyDetails").Element("operatingCompany").Value
                        };

                    var productInfo = currentObj.Element("productInfo");
                    if (productInfo != null)
                    {
                        // Meals come from the bookingClassDetails entry whose designator equals
                        // the leg's booking class. Each character of specialService becomes one
                        // meal code, so "LD" yields two meals.
                        var bookingClassDetail = productInfo.Elements("bookingClassDetails")
                            .FirstOrDefault(bcd => bcd.Element("designator").Value == newFlightLeg.BookingClass);

                        // A missing class entry or specialService yields a single meal with code
                        // "N". When productInfo itself is absent, no meals are added.
                        var bookingDetailMeals = bookingClassDetail?.Element("specialService")?.Value ?? "N";
                        for (var mealIdx = 0; mealIdx < bookingDetailMeals.Length; mealIdx++)
                        {
                            var currentMeal = bookingDetailMeals[mealIdx];
                            newFlightLeg.FlightMeals.Add(new FlightMeal
                            {
                                Code = currentMeal.ToString()
                            });
                        }
                    }

                    currentFlight.FlightLegs.Add(newFlightLeg);
                }
            }

            // All free-text lines of the structured response are joined with newlines. CO2 figures
            // and in-flight services are then parsed from that text.
            var freeTextPieces = GDSCache.LastStructuredResponse.RawResponse.Descendants("interactiveFreeText").Select(t => t.Element("freeText").Value).ToArray();
            if (freeTextPieces.Length != 0)
            {
                var respData = string.Join(Environment.NewLine, freeTextPieces);
                // A leg receives every CO2 amount whose start and end points equal its own, and
                // the segment receives those whose points equal the segment's. On a one-leg
                // segment the same amounts therefore go into both lists.
                var co2List = GetCO2Amounts(respData);
                if (co2List.Any())
                {
                    //FlightLeg co2
                    currentFlight.FlightLegs.ForEach(fl =>
                    {
                        var mtchCO2s = co2List.Where(co =>
                            co.StartPoint == fl.StartPoint && co.EndPoint == fl.EndPoint);
                        if (mtchCO2s.Any())
                            fl.CO2Amounts.AddRange(mtchCO2s);
                    });

                    //Flight co2
                    var mtchFlight = co2List.Where(co =>
                        co.StartPoint == currentFlight.StartPoint && co.EndPoint == currentFlight.EndPoint);
                    if (mtchFlight.Any())
                        currentFlight.CO2AmountsFlight.AddRange(mtchFlight);
                }

                //FlightLeg FltSvcs
                foreach (Match m in Regex.Matches(respData, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_DOFlightsInFltSvc"), RegexOptions.Multiline))
                {
                    // Each service match carries a code and either an entire-flight marker or a
                    // start and end point.
                    string svcCode = m.Groups["SvcNum"].Value;
                    bool entireFlight = m.Groups["EntireFlt"].Success;
                    string svcStart = m.Groups["StartPt"].Value;
                    string svcEnd = m.Groups["EndPt"].Value;

                    // The service is added to every leg when it is marked for the entire flight or
                    // when its points equal the whole segment's points. The check compares against
                    // the segment, not against each leg.
                    currentFlight.FlightLegs.ForEach(fl =>
                    {
                        if (entireFlight || (svcStart == currentFlight.StartPoint &&
                                             svcEnd == currentFlight.EndPoint))
                            fl.FlightServices.Add(new FlightService()
                            {
                                Code = svcCode
                            });
                    });
                }
            }

            // Flights built by the display parsers in this class set AmadeusSkipRTSVI, so they
            // stop here without any cryptic entry.
            if (currentFlight.AmadeusSkipRTSVI)
                return;

            // A successful RTSVI display starts with this prefix, which differs in web-services
            // mode; any other response counts as a failure.
            var successPreFix = GDSConnector.WebServicesModeOn ? "/$RP/" : "RP/";
            // The segment-qualified form is tried first and the bare form only if it fails. The
            // response of the last attempt is the one parsed.
            GDSConnector.SendCrypticEntry($"RTSVI/S{currentFlight.OrigNumber}", true, flushSynchroniousResponse: true);
            var rtsvi = GDSCache.LastCrypticResponse.RawResponse;

            if (!rtsvi.StartsWith(successPreFix))
            {
                GDSConnector.SendCrypticEntry($"RTSVI{currentFlight.OrigNumber}", true, flushSynchroniousResponse: true);
                rtsvi = GDSCache.LastCrypticResponse.RawResponse;
            }

            if (rtsvi.StartsWith(successPreFix))
            {
                // Each match describes one leg of the RTSVI display. It sets that leg's mileage
                // and, where the display shows it, the operating carrier.
                foreach (Match m in Regex.Matches(rtsvi, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_RTSVIFlights"), RegexOptions.Multiline))
                {
                    // The leg is found by its departure point. A match without DepPoint looks for
                    // a leg with an empty start point, and Distance defaults to 0 when absent.
                    var flightLeg = currentFlight.FlightLegs.FirstOrDefault(fl => fl.StartPoint == (m.Groups["DepPoint"].Success ? m.Groups["DepPoint"].Value : string.Empty));
                    if (flightLeg != null)
                        flightLeg.Mileage = m.Groups["Distance"].Success ? Convert.ToInt32(m.Groups["Distance"].Value) : 0;

                    // The leg's start and end codes are prefixed to the configured pattern, so a
                    // leg XXX→YYY searches for "XXXYYY" followed by that pattern. No entry has
                    // been sent since RTSVI, so the text searched is the RTSVI response.
                    var operatedByReg = $"{flightLeg?.StartPoint}{flightLeg?.EndPoint}{ZENMETRAConfigHelper.RegExFromSOA("Amadeus_RTSVIOperatedBy")}";
                    var operatedByMatch = Regex.Match(GDSCache.LastCrypticResponse.RawResponse, operatedByReg, RegexOptions.Multiline);
                    if (operatedByMatch.Success && flightLeg != null)
                    {
                        // An operator code already taken from the structured response is kept.
                        // Otherwise only the decoded carrier name is stored, with no code.
                        if (flightLeg.CodeShareOperator == null || string.IsNullOrEmpty(flightLeg.CodeShareOperator.Code))
                            flightLeg.CodeShareOperator = new Vendor() { Name = operatedByMatch.Groups["DecodedCarrier"].Value.Trim() };
                        if (operatedByMatch.Groups["Vendor"].Success)
                            flightLeg.CodeShareFlightNumber = operatedByMatch.Groups["FltNum"].Value.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Converts a frequency field into a seven-character day mask stored under
        /// "FlightFrequency", with positions 1 to 7 from left to right.
        /// </summary>
        private Dictionary<string, object> CalculateFlightFrequency(string frequencyOfFlights)
        {
            // A leading "D" means every day and gives "YYYYYYY".
            if (frequencyOfFlights.StartsWith("D"))
                return new Dictionary<string, object>
                {
                    { "FlightFrequency", "YYYYYYY" }
                };

            var daysOfWeek = new StringBuilder();
            var notThose = false;

            // A leading "X" lists the days the flight does not run, so the mask is inverted after
            // the prefix is removed.
            if (frequencyOfFlights.StartsWith("X"))
            {
                notThose = true;
                frequencyOfFlights = frequencyOfFlights.Remove(0, 1);
            }

            // Each day number present in the text gives "Y", or "N" when inverted. For example,
            // "135" gives "YNYNYNN", and "X67" gives "YYYYYNN".
            for (var i = 1; i < 8; i++)
            {
                daysOfWeek.Append(frequencyOfFlights.Contains(i.ToString()) ? (notThose ? "N" : "Y") : (notThose ? "Y" : "N"));
            }
            return new Dictionary<string, object>
            {
                { "FlightFrequency", daysOfWeek.ToString() }
            };
        }

        /// <summary>
        /// Numbers each CNX grouping in document order from 1 and each segment within it from 1,
        /// writing both as strings into FlightMarriedData.
        /// </summary>
        private void AddFlightMarriageData(List<Flight> flights)
        {
            var marriageGroupingInfo = GDSCache.GDSPNR.Descendants("segmentGroupingInfo").Where(sgi => sgi.Element("groupingCode")?.Value == "CNX");

            if (marriageGroupingInfo.Any())
            {
                var marriageNum = 1;
                foreach (var marriageGrp in marriageGroupingInfo)
                {
                    var marriageSeq = 1;
                    foreach (var marriageDetail in marriageGrp.Elements("marriageDetail"))
                    {
                        var tatooNum = marriageDetail.Element("tatooNum")?.Value;
                        // Segments are located by OrigID, the itinerary reference number. A tattoo
                        // with no matching flight is skipped but still uses up its sequence
                        // number.
                        var flight = flights.Where(flt => flt.OrigID == tatooNum)
                            .FirstOrDefault();
                        if (flight != null)
                        {
                            flight.FlightMarriedData.MarriageNum = marriageNum.ToString();
                            flight.FlightMarriedData.MarriageNumSequence = marriageSeq.ToString();
                        }

                        // For example, a second group listing tattoos A and B gives A "2"/"1" and
                        // B "2"/"2". If A is absent, B still gets sequence "2".
                        marriageSeq++;
                    }

                    marriageNum++;
                }
            }
        }

        /// <summary>
        /// Fetches legs, and with them the CO2 and service data, for every flight through
        /// GetFlightLegs. This happens only when the first flight's leg list exists and is empty; a
        /// null list makes Count() null, so the comparison fails and nothing is fetched.
        /// </summary>
        public void PopulateWithCO2Details(List<Flight> flights)
        {
            if (flights.Any())
            {
                if (flights.First().FlightLegs?.Count() == 0)
                {
                    flights.ForEach(flt => { GetFlightLegs(flt); });
                }
            }
        }

        /// <summary>
        /// Returns one CO2Amount per cabin group matched in the free text. A single match can yield
        /// up to four amounts, all with the same start and end points.
        /// </summary>
        private List<CO2Amount> GetCO2Amounts(string doResp)
        {
            var returnList = new List<CO2Amount>();
            // A response stating the flight is not operational yields an empty list without
            // running the regex.
            if (!doResp.Contains("FLIGHT NOT OPERATIONAL"))
                foreach (Match m in Regex.Matches(doResp, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_DOFlightsCO2MultiCabin"), RegexOptions.Multiline))
                {
                    if (m.Groups["Economy"].Success)
                    {
                        decimal amnt = new decimal();
                        // TryParse uses the current culture, and on failure amnt ends as 0, so
                        // unparsable figures are recorded as zero rather than skipped.
                        decimal.TryParse(m.Groups["Economy"].Value, out amnt);
                        returnList.Add(new CO2Amount()
                        {
                            CabinType = "Economy",
                            Amount = amnt,
                            AmountMeasure = m.Groups["EconMeasure"].Value,
                            StartPoint = m.Groups["StartPt"].Value,
                            EndPoint = m.Groups["EndPt"].Value
                        });
                    }
                    if (m.Groups["Premium"].Success)
                    {
                        decimal amnt = new decimal();
                        decimal.TryParse(m.Groups["Premium"].Value, out amnt);
                        returnList.Add(new CO2Amount()
                        {
                            CabinType = "Premium",
                            Amount = amnt,
                            AmountMeasure = m.Groups["PremMeasure"].Value,
                            StartPoint = m.Groups["StartPt"].Value,
                            EndPoint = m.Groups["EndPt"].Value
                        });
                    }
                    if (m.Groups["Business"].Success)
                    {
                        decimal amnt = new decimal();
                        decimal.TryParse(m.Groups["Business"].Value, out amnt);
                        returnList.Add(new CO2Amount()
                        {
                            CabinType = "Business",
                            Amount = amnt,
                            AmountMeasure = m.Groups["BusMeasure"].Value,
                            StartPoint = m.Groups["StartPt"].Value,
                            EndPoint = m.Groups["EndPt"].Value
                        });
                    }
                    if (m.Groups["First"].Success)
                    {
                        decimal amnt = new decimal();
                        decimal.TryParse(m.Groups["First"].Value, out amnt);
                        returnList.Add(new CO2Amount()
                        {
                            CabinType = "First",
                            Amount = amnt,
                            AmountMeasure = m.Groups["FirstMeasure"].Value,
                            StartPoint = m.Groups["StartPt"].Value,
                            EndPoint = m.Groups["EndPt"].Value
                        });
                    }
                }

            return returnList;
        }

        /// <summary>
        /// Sums the leg CO2 amounts of all flights per cabin and stores the same totals on every
        /// flight. Any exception is caught and discarded, so the caller continues.
        /// </summary>
        private void PopulateCO2ForAllFlights(List<Flight> returnFlights)
        {
            try
            {
                // The accumulators live outside the flight loop, so each total covers every flight
                // in the list.
                decimal econAmt = new decimal();
                string econMeasure = string.Empty;
                decimal premAmt = new decimal();
                string premMeasure = string.Empty;
                decimal busAmt = new decimal();
                string busMeasure = string.Empty;
                decimal firstAmt = new decimal();
                string firstMeasure = string.Empty;
                decimal overallTotal = new decimal();

                foreach (var item in returnFlights)
                {
                    var econMatches = item.CO2AmountsFlightLegs.Where(co => co.CabinType == "Economy");
                    if (econMatches.Any())
                    {
                        econMatches.ToList().ForEach(e => { econAmt += e.Amount; });
                        // The measure is overwritten by each later flight that has that cabin, so
                        // the last such flight's measure is used. A cabin absent everywhere ends
                        // with 0 and an empty measure.
                        econMeasure = econMatches.First().AmountMeasure;
                    }

                    var premMatches = item.CO2AmountsFlightLegs.Where(co => co.CabinType == "Premium");
                    if (premMatches.Any())
                    {
                        premMatches.ToList().ForEach(p => { premAmt += p.Amount; });
                        premMeasure = premMatches.First().AmountMeasure;
                    }

                    var busMatches = item.CO2AmountsFlightLegs.Where(co => co.CabinType == "Business");
                    if (busMatches.Any())
                    {
                        busMatches.ToList().ForEach(b => { busAmt += b.Amount; });
                        busMeasure = busMatches.First().AmountMeasure;
                    }

                    var firstMatches = item.CO2AmountsFlightLegs.Where(co => co.CabinType == "First");
                    if (firstMatches.Any())
                    {
                        firstMatches.ToList().ForEach(f => { firstAmt += f.Amount; });
                        firstMeasure = firstMatches.First().AmountMeasure;
                    }

                    // The overall total sums each flight's applicable amount and is copied
                    // unchanged to every flight.
                    overallTotal += item.CO2ApplicableThisFlight.Amount;
                }

                // Exactly four total items are created and flagged as overall totals, including
                // cabins that had no data.
                var econItem = new CO2Amount()
                {
                    CabinType = "Economy",
                    IsGDSOverallTotal = true,
                    AmountMeasure = econMeasure,
                    Amount = econAmt
                };
                var premItem = new CO2Amount()
                {
                    CabinType = "Premium",
                    IsGDSOverallTotal = true,
                    AmountMeasure = premMeasure,
                    Amount = premAmt
                };
                var busItem = new CO2Amount()
                {
                    CabinType = "Business",
                    IsGDSOverallTotal = true,
                    AmountMeasure = busMeasure,
                    Amount = busAmt
                };
                var firstItem = new CO2Amount()
                {
                    CabinType = "First",
                    IsGDSOverallTotal = true,
                    AmountMeasure = firstMeasure,
                    Amount = firstAmt
                };
                // The same four instances are added to every flight, so a change to one is seen on
                // all. Add appends, so each call adds four more entries to each flight's list.
                returnFlights.ForEach(rf =>
                {
                    rf.CO2AmountsAllFlightsTotals.Add(econItem);
                    rf.CO2AmountsAllFlightsTotals.Add(premItem);
                    rf.CO2AmountsAllFlightsTotals.Add(busItem);
                    rf.CO2AmountsAllFlightsTotals.Add(firstItem);
                    rf.CO2ApplicableTotalForAllFlights = overallTotal;
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the common fields shared by FlightBasic and Flight from one itineraryInfo
        /// element. The generic constraint lets the same parser serve both the basic and the
        /// detailed lists.
        /// </summary>
        private T GetBasicFlightInfo<T>(XElement item) where T : FlightBasic, new()
        {
            var travelProduct = item.Element("travelProduct");
            var product = travelProduct.Element("product");
            var productId = travelProduct.Element("productDetails").Element("identification");

            // OrigID may be null when the reference has no number, and AddFlightMarriageData
            // matches tattoos against it. The line number supplies both OrigNumber and the segment
            // association.
            var flight = new T()
            {
                OrigID = item.Element("elementManagementItinerary").Element("reference").Element("number")?.Value,
                OrigNumber = Convert.ToInt32(item.Element("elementManagementItinerary").Element("lineNumber").Value),
                OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, item.Element("elementManagementItinerary").Element("lineNumber").Value),

                StartPoint = travelProduct.Element("boardpointDetail").Element("cityCode").Value,
                Vendor = new Vendor
                {
                    Code = travelProduct.Element("companyDetail").Element("identification").Value
                },
                BookingClass = travelProduct.Element("productDetails").Element("classOfService").Value,
                EndPoint = travelProduct.Element("offpointDetail").Element("cityCode").Value,
                FlightNumber = productId.Value
            };

            // Dates are only set when the product element holds them. A missing time defaults to
            // "0000", midnight on that date.
            if (product != null)
            {
                if (product.Element("depDate") != null)
                {
                    flight.StartDateTime = product.Element("depTime") != null
                        ? DateTimeConverter.ConvertHostFormat(product.Element("depDate").Value,
                            product.Element("depTime").Value, true)
                        : DateTimeConverter.ConvertHostFormat(product.Element("depDate").Value, "0000", true);
                }

                if (product.Element("arrDate") != null)
                {
                    flight.EndDateTime = product.Element("arrTime") != null
                        ? DateTimeConverter.ConvertHostFormat(product.Element("arrDate").Value, product.Element("arrTime").Value, true)
                        : DateTimeConverter.ConvertHostFormat(product.Element("arrDate").Value, "0000", true);
                }

                // The day change is read as an integer from dayChangeIndicator when present;
                // otherwise EndDayChange keeps its default.
                if (product.Element("dayChangeIndicator") != null)
                {
                    flight.EndDayChange = Convert.ToInt32(product.Element("dayChangeIndicator").Value);
                }
            }

            // The first status element becomes the segment status. Seat count defaults to 1 when
            // quantity is absent.
            var relProduct = item.Element("relatedProduct");
            if (relProduct != null)
            {
                flight.Status = new Status
                { Code = relProduct.Elements("status").First().Value };
                flight.NumberOfSeatsHeld = Convert.ToInt32(relProduct.Element("quantity")?.Value ?? "1");
                // Past-ness is taken from the status codes: any status equal to "B" marks the
                // segment as past.
                flight.IsPast = relProduct.Elements("status").Any(s => s.Value == "B");
            }
            else
            {
                // Without relatedProduct the segment gets status "NO", one seat, and is treated as
                // not past.
                flight.Status = new Status { Code = "NO" };
                flight.NumberOfSeatsHeld = 1;
                flight.IsPast = false;
            }

            // OPEN segments get IsOpen, which makes GetFlightLegs skip the host query and copy the
            // segment as its only leg.
            if (productId != null)
                if (productId.Value == "OPEN")
                    flight.IsOpen = true;

            // Both flags keep their defaults when distributionMethod or methodCode is absent;
            // otherwise "N" sets IsNDCFlight and "L" sets IsLowCostFlight.
            var methCode = item.Element("distributionMethod")?.Element("methodCode");
            if (methCode != null)
            {
                flight.IsNDCFlight = methCode?.Value == "N";
                flight.IsLowCostFlight = methCode?.Value == "L";
            }

            return flight;
        }
    }
}
