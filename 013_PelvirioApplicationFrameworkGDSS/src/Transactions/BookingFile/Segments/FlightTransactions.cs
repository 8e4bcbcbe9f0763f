/*
 * Turns flight data from the cached booking XML and from cryptic host screens into Flight objects.
 * Booking segments come from GDSCache.GDSPNR in two shapes: classic Air elements and Product
 * elements typed AIR_NDC. Each shape has its own reader, and the results are merged and sorted by
 * segment sequence. The detailed variant adds frequent flyer, seat, meal and service request data
 * from the passenger-linked transaction classes. Availability and shopping screens are parsed with
 * configured regular expressions, with extra host entries sent for further pages. When a segment
 * has hidden stops, a structured flight details request is sent and the reply read back from
 * GDSCache is split into one leg per stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.Helpers;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments
{
    /// <summary>
    ///     Class containing functions to decode master segment response and extracts all the flight segment data
    /// </summary>
    public class FlightTransactions : IFlightTransactions
    {
        /// <summary>
        /// Backing field for AvailRegexToUse. It is static, so a value loaded from configuration or
        /// set by an override is shared by every instance. Nothing resets it, so an override stays
        /// in force for later calls that pass none.
        /// </summary>
        private static string _availRegexTouse;

        #region Public Methods

        /// <summary>
        ///     Returns a list of air segment numbers from the last master segment response
        /// </summary>
        public List<Flight> GetFlightSegmentNumbers()
        {
            // Each Flight here carries only OrigNumber, taken from the segment's sequence
            // attribute.
            var flightSegmentNumbers = new List<Flight>();

            // Classic air segments sit under PassengerReservation/Segments/Segment/Air in the
            // SNSGetRes namespace.
            var airItems = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "Air");

            // NDC air segments are Product elements under Segment, selected by the type attribute
            // of ProductDetails/ProductName in the SNSOpenRes namespace. Every Product is expected
            // to carry those nodes and the attribute, because the filter reads them without null
            // checks.
            var NDCItems = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment").Elements(GDSCache.SNSGetRes + "Product").Where(
                    el => el.Element(GDSCache.SNSOpenRes + "ProductDetails").Element(GDSCache.SNSOpenRes + "ProductName")
                              .Attribute("type").Value == "AIR_NDC");

            // Classic items come before NDC items here, so the list is grouped by kind until it is
            // sorted.
            foreach (var item in airItems.Concat(NDCItems))
                flightSegmentNumbers.Add(new Flight {OrigNumber = Convert.ToInt32(item.Attribute("sequence").Value)});

            // Sorting on the sequence number interleaves both kinds. For example, Air sequences 1
            // and 3 plus NDC sequence 2 come out as 1, 2, 3.
            return flightSegmentNumbers.OrderBy(s => s.OrigNumber).ToList();
        }

        /// <summary>
        ///     Gets a list of flight objects from the last master segment response
        /// </summary>
        /// <returns>List of Flight objects containing minimal decoded data</returns>
        public List<FlightBasic> GetFlightsFromBookingFileBasic()
        {
            // Reads the same two segment kinds as GetFlightSegmentNumbers, but fills the shared
            // FlightBasic fields through the generic readers.
            var flightObjectList = new List<FlightBasic>();

            foreach (var item in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "Air"))
                flightObjectList.Add(GetBasicFlightInfo<FlightBasic>(item));
            // NDC products are read from their ProductDetails/Air child by GetBasicNDCFlightInfo.
            // The same AIR_NDC filter selects them.
            foreach (var item in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment")
                .Elements(GDSCache.SNSGetRes + "Product").Where(el => el.Element(GDSCache.SNSOpenRes + "ProductDetails")
                                                                          .Element(GDSCache.SNSOpenRes +
                                                                                   "ProductName").Attribute("type")
                                                                          .Value == "AIR_NDC"))
                flightObjectList.Add(GetBasicNDCFlightInfo<FlightBasic>(item));
            // Orders by segment sequence so that classic and NDC segments appear in booking order.
            return flightObjectList.OrderBy(f => f.OrigNumber).ToList();
        }

        /// <summary>
        ///     Gets a list of flight objects from the last master segment response
        /// </summary>
        /// <returns>List of Flight objects containing decoded data</returns>
        public List<Flight> GetFlightsFromBookingFile()
        {
            // Builds full Flight objects. Each one starts from the basic fields and adds stops,
            // airline locator, marriage data, legs, mileage and transit flag.
            var flightObjectList = new List<Flight>();

            foreach (var item in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "Air"))
            {
                // The generic reader creates a Flight, not a FlightBasic, so the extra properties
                // set below are available on the same object.
                var flight = GetBasicFlightInfo<Flight>(item);

                // A missing StopQuantity attribute counts as zero stops.
                flight.NumberOfStops = Convert.ToInt32(item.Attribute("StopQuantity")?.Value ?? "0");
                // Prefers AirlineRefId, then OtherAirlineSign, else an empty string. If
                // AirlineRefId contains a star, only the text between the first and second star is
                // kept, so "AB*XYZ123" gives "XYZ123".
                flight.VendorLocator = item.Element(GDSCache.SNSGetRes + "AirlineRefId") != null
                    ? item.Element(GDSCache.SNSGetRes + "AirlineRefId").Value.Contains('*')
                        ? item.Element(GDSCache.SNSGetRes + "AirlineRefId").Value.Split('*')[1]
                        : item.Element(GDSCache.SNSGetRes + "AirlineRefId").Value
                    : item.Element(GDSCache.SNSGetRes + "OtherAirlineSign") != null
                        ? item.Element(GDSCache.SNSGetRes + "OtherAirlineSign").Value
                        : string.Empty;

                // The marriage group is optional. When the element is present, a missing Group or
                // Sequence child defaults to "0".
                var market = item.Element(GDSCache.SNSGetRes + "MarriageGrp");
                if (market != null)
                {
                    flight.FlightMarriedData.MarriageNum = market.Element(GDSCache.SNSGetRes + "Group")?.Value ?? "0";
                    flight.FlightMarriedData.MarriageNumSequence = market.Element(GDSCache.SNSGetRes + "Sequence")?.Value ?? "0";
                }


                // Must run before the mileage fallback below. It adds the initial leg and any
                // hidden-stop legs, and FlightLegs.First() in the detailed method relies on at
                // least one leg being present.
                GetFlightLegs(flight, item, false);
                // If TotalMileage is still zero once the legs are built, it falls back to the
                // segment's AirMilesFlown element, or 0 when that element is absent.
                if (flight.TotalMileage == 0)
                    flight.TotalMileage = Convert.ToInt32(item.Element(GDSCache.SNSGetRes + "AirMilesFlown")?.Value ?? "0");

                // The flag is true only when the outboundConnection element text is exactly
                // "true". A missing element gives false.
                flight.TransitStop = item.Element(GDSCache.SNSGetRes + "outboundConnection")?.Value == "true";

                flightObjectList.Add(flight);
            }

            foreach (var item in GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments").Descendants(GDSCache.SNSGetRes + "Segment")
                .Elements(GDSCache.SNSGetRes + "Product").Where(el => el.Element(GDSCache.SNSOpenRes + "ProductDetails")
                                                                          .Element(GDSCache.SNSOpenRes +
                                                                                   "ProductName").Attribute("type")
                                                                          .Value == "AIR_NDC"))
            {
                // The NDC fields read below live in ProductDetails/Air under the SNSOpenRes
                // namespace, not on the Product element itself.
                var nodeInfo= item.Element(GDSCache.SNSOpenRes + "ProductDetails").Element(GDSCache.SNSOpenRes + "Air");
                var flight = GetBasicNDCFlightInfo<Flight>(item);

                // The same stop, locator and star-splitting rules as the classic branch apply,
                // read from the NDC Air node.
                flight.NumberOfStops = Convert.ToInt32(nodeInfo.Element(GDSCache.SNSOpenRes + "StopQuantity")?.Value ?? "0");
                flight.VendorLocator = nodeInfo.Element(GDSCache.SNSOpenRes + "AirlineRefId") != null
                    ? nodeInfo.Element(GDSCache.SNSOpenRes + "AirlineRefId").Value.Contains('*')
                        ? nodeInfo.Element(GDSCache.SNSOpenRes + "AirlineRefId").Value.Split('*')[1]
                        : nodeInfo.Element(GDSCache.SNSOpenRes + "AirlineRefId").Value
                    : nodeInfo.Element(GDSCache.SNSOpenRes + "OtherAirlineSign") != null
                        ? nodeInfo.Element(GDSCache.SNSOpenRes + "OtherAirlineSign").Value
                        : string.Empty;

                // Passing true makes GetFlightLegs build legs with GetNDCFlightLeg and look for
                // HiddenStop elements in the SNSOpenRes namespace.
                GetFlightLegs(flight, nodeInfo, true);
                // The mileage fallback works as for classic segments. NDC segments get no marriage
                // or TransitStop data here.
                if (flight.TotalMileage == 0)
                    flight.TotalMileage = Convert.ToInt32(nodeInfo.Element(GDSCache.SNSOpenRes + "AirMilesFlown")?.Value ?? "0");

                flightObjectList.Add(flight);
            }

            // Both kinds are merged and sorted by sequence, as in the other readers.
            return flightObjectList.OrderBy(f => f.OrigNumber).ToList();
        }

        /// <summary>
        ///     Gets a list of flight objects from the last master segment response with full details including frequent
        ///     fyers, seats, special meals and service requests.
        /// </summary>
        /// <returns>List of Flight objects containing decoded data</returns>
        public List<Flight> GetFlightsFromBookingFileDetailed()
        {
            // Starts from the fully decoded flights and then attaches passenger-related data.
            // Every lookup below uses the same basic passenger list.
            var flights = GetFlightsFromBookingFile();

            var passTrans = new PassengerTransactions();
            // The basic passenger list is passed to each transaction class so they all decode
            // against the same passengers.
            var passengers = passTrans.GetPassengersBasic();

            var frequentFlyerTrans = new FrequentFlyerTransactions();
            var ffDetails = frequentFlyerTrans.GetFrequentFlyerDetails(passengers);
            frequentFlyerTrans = null;

            var seatTrans = new SeatTransactions();
            var seatsList = seatTrans.GetSeats(passengers);
            seatTrans = null;

            var mealTrans = new MealTransactions();
            var mealsList = mealTrans.GetSpecialMeals(passengers);
            mealTrans = null;

            var ssrTrans = new ServiceRequests.SSRServiceRequestTransactions();
            var ssrList = ssrTrans.GetSSRServiceRequests(passengers);
            ssrTrans = null;


            // Each flight inherits summary values from its legs: codeshare operator, equipment and
            // departure terminal from the first leg, and arrival terminal from the last leg.
            flights.ForEach(item =>
            {
                item.CodeShareOperator = item.FlightLegs.First().CodeShareOperator;
                item.EquipmentCode = item.FlightLegs.First().EquipmentCode;
                item.EndPointTerminal = item.FlightLegs.Last().EndPointTerminal;
                item.StartPointTerminal = item.FlightLegs.First().StartPointTerminal;
                // A change of gauge is flagged when the legs use more than one distinct equipment
                // code. For example, legs with 777 and 320 give true.
                item.ChangeOfGauge = item.FlightLegs.Select(s => s.EquipmentCode).Distinct().Count() > 1;

                // A frequent flyer entry attaches when its vendor equals the flight's marketing
                // vendor, or, if there is a codeshare operator, when it equals that operator or
                // lists the operator as a cross-accrual vendor. It also attaches when it lists the
                // marketing vendor as a cross-accrual vendor.
                var flightFrequentFlyers = ffDetails.Where(ff => item.Vendor.Code == ff.Vendor.Code || (item.CodeShareOperator != null &&
                                                                                                       (item.CodeShareOperator.Code == ff.Vendor.Code ||
                                                                                                        ff.CrossAccrualVendors.Any(ccv => ccv.Code ==
                                                                                                                                          item.CodeShareOperator.Code)) ||
                                                                                                       ff.CrossAccrualVendors.Any(ccv => ccv.Code == item.Vendor.Code)));
                if (flightFrequentFlyers.Any())
                    item.FrequentFlyerDetails.AddRange(flightFrequentFlyers);

                // Seats and meals attach when the flight's segment association contains their own
                // association value.
                var flightSeats = seatsList.Where(seat => item.OrigSegmentAssociation.Contains(seat.OrigSegmentAssociation));
                if (flightSeats.Any())
                    item.Seats.AddRange(flightSeats);

                var flightMeals = mealsList.Where(meal => item.OrigSegmentAssociation.Contains(meal.OrigSegmentAssociation));
                if (flightMeals.Any())
                    item.SpecialMeals.AddRange(flightMeals);

                // Service requests attach only when both sides have an association. The test
                // matches on the request's starred string through the two-argument Contains
                // overload.
                var flightSSR = ssrList.Where(ssr => ssr.OrigSegmentAssociation != null && item.OrigSegmentAssociation != null && item.OrigSegmentAssociation.Contains(ssr.OrigSegmentAssociation.StarredString, true));
                if (flightSSR.Any())
                    item.ServiceRequests.AddRange(flightSSR);
            });

            // Runs after every flight has its legs and summaries, since it operates on the
            // completed list.
            SegmentHelpers.PopulateFlightTransitTimes(flights);

            return flights;
        }

        /// <summary>
        ///     Not supported in Sabre
        /// </summary>
        public AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages)
        {
            // There is no timetable decoding for this host, so every call throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The regex used to decide which availability indicators count as an available class. It
        /// is loaded lazily from the configuration key on first use.
        /// </summary>
        private static string AvailRegexToUse
        {
            get
            {
                // A null or empty cache triggers a reload, so setting it to empty makes the next
                // read fetch the configured pattern again.
                if (string.IsNullOrEmpty(_availRegexTouse))
                    _availRegexTouse = ZENMETRAConfigHelper.RegExFromSOA("Sabre_AvailabilityAvailableClasses");
                return _availRegexTouse;
            }
            set => _availRegexTouse = value;
        }

        /// <summary>
        ///     Gets a list of flight objects from the last availability response
        /// </summary>
        /// <param name="NumPages">Number of pages to Move Up to get the read all</param>
        /// <returns>List of Flight objects containing decoded data</returns>
        public AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages)
        {
            // Parses NumPages availability screens and collects one Flight per displayed line in
            // AvailOrTTFlights. The classes considered available are stored in each flight's
            // CustomProperties under "AvailClasses".
            var availOrTTResponse = new AvailOrTimetableResponse();
            // The request date comes from the header match and is reused for every following
            // flight line, including those on later pages.
            var startDate = string.Empty;
            // Running day offset for continuation lines, meaning lines with a blank departure
            // point. It carries date shifts from one line to the next.
            var dayDiff = 0;
            // The first page is the last user response already on screen. Later pages come from
            // GDSCache after each paging entry.
            var response = Comms.DesktopAPI.LastUserResponse;
            var i = 0;

            while (i < NumPages)
            {
                if (GDSConnector.TransactionLoggingOn)
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Decoder, $"Decoder-Availability-Page{i}", response);

                // Each match is one of three cases: a header with RequestDate, a flight line, or
                // an AddClasses continuation that extends the previous flight's classes.
                foreach (Match m in Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Sabre_Availability"),
                    RegexOptions.Multiline))
                    if (m.Groups["RequestDate"].Success)
                    {
                        // Updates startDate and the requested city pair. These are optional
                        // groups, so an absent IATA group leaves any earlier value in place.
                        startDate = m.Groups["RequestDate"].Value;
                        if (m.Groups["RequestStartIATA"].Success)
                            availOrTTResponse.ReqStartPointIATA =
                                new IATACode(m.Groups["RequestStartIATA"].Value);
                        if (m.Groups["RequestEndIATA"].Success)
                            availOrTTResponse.ReqEndPointIATA =
                                new IATACode(m.Groups["RequestEndIATA"].Value);
                    }
                    else if (!m.Groups["AddClasses"].Success)
                    {
                        // The arrival day change is computed only when the EndDayChgInd group
                        // matched, otherwise it is 0.
                        var dayChange = m.Groups["EndDayChgInd"].Success
                                                    ? DateTimeConverter.CalculateDayChange(
                                                        m.Groups["EndDayChgInd"].Value,
                                                        m.Groups["EndDayChgNum"].Value)
                                                    : 0;

                        var dayPlus = 0;
                        // Free text after the line may hold a departure day shift. Its matches are
                        // checked in order, so the last minus or plus indicator found sets
                        // dayPlus.
                        if (m.Groups["RandomText"].Success)
                            foreach (Match mas in Regex.Matches(m.Groups["RandomText"].Value,
                                ZENMETRAConfigHelper.RegExFromSOA("Sabre_AvailabilityRandomText"), RegexOptions.Multiline))
                                if (mas.Groups["StartDayMinusChgInd"].Success)
                                {
                                    // A minus indicator without a number is treated as one day.
                                    var temChgNum = string.IsNullOrEmpty(mas.Groups["StartDayMinusChgNum"].Value)
                                        ? "1"
                                        : mas.Groups["StartDayMinusChgNum"].Value;
                                    dayPlus = DateTimeConverter.CalculateDayChange(
                                        mas.Groups["StartDayMinusChgInd"].Value, temChgNum);
                                }
                                else if (mas.Groups["StartDayPlusChgInd"].Success)
                                {
                                    dayPlus =
                                        DateTimeConverter.CalculateDayChange(
                                            mas.Groups["StartDayPlusChgInd"].Value,
                                            mas.Groups["StartDayPlusChgNum"].Value);
                                }

                        // Departure and arrival times are built from the header date. The AM/PM
                        // variant is used when that group matched, and the other ConvertHostFormat
                        // overload otherwise. Departure is shifted by dayPlus and arrival by
                        // dayPlus plus dayChange.
                        var flight = new Flight
                        {
                            OrigNumber = Convert.ToInt32(m.Groups["LineNum"].Value.Trim()),
                            StartDateTime = m.Groups["StartAMorPM"].Success
                                                            ? DateTimeConverter.ConvertHostFormat(startDate,
                                                                m.Groups["StartTime"].Value,
                                                                m.Groups["StartAMorPM"].Value).AddDays(dayPlus)
                                                            : DateTimeConverter.ConvertHostFormat(startDate,
                                                                m.Groups["StartTime"].Value, true).AddDays(dayPlus),
                            StartDayChange = dayPlus,
                            StartPoint = m.Groups["DepPoint"].Value,
                            Vendor = new Vendor {Code = m.Groups["Vendor"].Value},
                            EndDateTime = m.Groups["EndAMorPM"].Success
                                                          ? DateTimeConverter.ConvertHostFormat(startDate,
                                                              m.Groups["EndTime"].Value,
                                                              m.Groups["EndAMorPM"].Value).AddDays(dayPlus + dayChange)
                                                          : DateTimeConverter.ConvertHostFormat(startDate,
                                                              m.Groups["EndTime"].Value, true).AddDays(dayPlus + dayChange),
                            EndDayChange = dayChange,
                            EndPoint = m.Groups["EndPoint"].Value,
                            EquipmentCode = m.Groups["EquipCode"].Value,
                            FlightNumber = m.Groups["FltNum"].Value,
                            NumberOfStops = Convert.ToInt32(m.Groups["NumStops"].Value)
                        };
                        // A codeshare marker of "**" is stored as the code "Yes". Any other
                        // captured value is kept as the vendor code.
                        if (m.Groups["CodeShareVendor"].Success)
                            flight.CodeShareOperator =
                                new Vendor
                                {
                                    Code = m.Groups["CodeShareVendor"].Value == "**" ? "Yes" : m.Groups["CodeShareVendor"].Value
                                };

                        // A line with a blank departure point continues the previous flight. It
                        // gets OrigNumber 0, its dates are moved by the accumulated dayDiff, and
                        // its own shifts are added to dayDiff. For example, if the first line has
                        // dayChange 1, the next blank-start line moves by one day, and dayDiff
                        // becomes 1 plus that line's dayPlus and dayChange.
                        if (string.IsNullOrEmpty(flight.StartPoint.Trim()))
                        {
                            flight.OrigNumber = 0;
                            flight.StartDateTime = flight.StartDateTime.AddDays(dayDiff);
                            flight.EndDateTime = flight.EndDateTime.AddDays(dayDiff);
                            dayDiff += dayPlus + dayChange;
                        }
                        else
                        {
                            // A line with its own departure point starts a new chain, so dayDiff
                            // restarts from that line's shifts.
                            dayDiff = dayPlus + dayChange;
                        }

                        // AvailInd and Class captures are paired by index. Each class whose
                        // indicator matches AvailRegexToUse is kept.
                        var availClassesList = new List<string>();
                        for (var j = 0; j < m.Groups["AvailInd"].Captures.Count; j++)
                        {
                            var testString = m.Groups["AvailInd"].Captures[j].Value;
                            // A blank indicator is tested as "1" before the regex check.
                            if (testString == " ") testString = "1";
                            if (Regex.Match(testString, AvailRegexToUse).Success)
                                availClassesList.Add(m.Groups["Class"].Captures[j].Value);
                        }

                        flight.CustomProperties =
                            new Dictionary<string, object>
                            {
                                {"AvailClasses", availClassesList}
                            };
                        availOrTTResponse.AvailOrTTFlights.Add(flight);
                    }
                    else
                    {
                        // Continuation lines append to the class list of the last flight added, so
                        // an AddClasses match is expected to follow at least one flight line.
                        // Blank indicators are not converted here.
                        var availClassesList = (List<string>) availOrTTResponse.AvailOrTTFlights.Last().CustomProperties["AvailClasses"];
                        for (var j = 0; j < m.Groups["AvailInd"].Captures.Count; j++)
                            if (Regex.Match(m.Groups["AvailInd"].Captures[j].Value, AvailRegexToUse).Success)
                                availClassesList.Add(m.Groups["Class"].Captures[j].Value);
                        availOrTTResponse.AvailOrTTFlights.Last().CustomProperties =
                            new Dictionary<string, object>
                            {
                                {"AvailClasses", availClassesList}
                            };
                    }

                i++;
                // The paging entry is sent only between pages, so NumPages 3 sends it twice.
                // NumPages 0 or less parses nothing.
                if (i < NumPages)
                {
                    GDSConnector.SendCrypticEntry("1*", true);
                    response = GDSCache.LastCrypticResponse.RawResponse;
                }
            }

            // Runs once on all collected flights after every page is read.
            GDS.Helpers.AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(availOrTTResponse.AvailOrTTFlights);
            return availOrTTResponse;
        }
        /// <summary>
        ///     Gets a list of flight objects from the last availability response
        /// </summary>
        /// <param name="NumPages">Number of pages to Move Up to get the read all</param>
        /// <param name="RegexOverride">Overrides configured regex</param>
        /// <returns>List of Flight objects containing decoded data</returns>
        public AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages, string RegexOverride)
        {
            // A non-empty override replaces the static regex and keeps applying to later calls. A
            // null or empty value leaves the current regex in place.
            if (!string.IsNullOrEmpty(RegexOverride))
                AvailRegexToUse = RegexOverride;
            return GetFlightsFromAvailability(NumPages);
        }

        /// <summary>
        ///     Gets a list of flight objects with fare information from the last shopping response
        /// </summary>
        /// <returns>List of Flight objects decoded from shopping response</returns>
        public List<FareWithFlights> GetFlightsFromShopping()
        {
            // Groups shopping results into FareWithFlights entries. Each entry is a run of flight
            // lines opened by a CurrentType or OptionOne header match.
            var fareWithFlightList = new List<FareWithFlights>();
            var response = Comms.DesktopAPI.LastUserResponse;

            // A response ending in the yen sign, with or without a newline, gets the MD entry
            // sent, and the returned text is appended after a newline before parsing.
            if (response.EndsWith("¥") || response.EndsWith("¥\n"))
            {
                GDSConnector.SendCrypticEntry("MD", true, true);
                response = response + Environment.NewLine + GDSCache.LastCrypticResponse.RawResponse;
            }
            if (GDSConnector.TransactionLoggingOn)
                FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Decoder, "Decoder-Shopping", response);

            // The starting entry has no FareFlights list. It is added at the end only if a header
            // match created a real entry.
            var currentFare = new FareWithFlights();
            foreach (Match m in Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Sabre_WPNIJIShopping"),
                RegexOptions.Multiline))
                if (m.Groups["CurrentType"].Success || m.Groups["OptionOne"].Success)
                {
                    // A new header closes the current entry. That entry is kept only when it holds
                    // at least one flight, so empty options are dropped.
                    if (currentFare.FareFlights != null && currentFare.FareFlights.Count > 0) fareWithFlightList.Add(currentFare);
                    currentFare = new FareWithFlights
                    {
                        FareFlights = new List<Flight>(),
                        FareType=string.Empty,
                    };
                    // CurrentPNR marks the option matched by the CurrentType group rather than
                    // OptionOne.
                    if (m.Groups["CurrentType"].Success)
                        currentFare.CurrentPNR = true;
                }
                else if (m.Groups["Vendor"].Success)
                {
                    // Both times use the single StartDate group. The AM/PM overload is chosen only
                    // when the AM/PM group text is non-blank after trimming.
                    var item = new Flight
                    {
                        StartDateTime = string.IsNullOrEmpty(m.Groups["StartAMorPM"]?.Value?.Trim())
                            ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value,
                                m.Groups["StartTime"].Value, true)
                            : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value,
                                m.Groups["StartTime"].Value, m.Groups["StartAMorPM"].Value),
                        StartPoint = m.Groups["DepPoint"].Value,
                        Vendor = new Vendor {Code = m.Groups["Vendor"].Value},
                        BookingClass = m.Groups["Class"].Value,
                        EndDateTime = string.IsNullOrEmpty(m.Groups["EndAMorPM"]?.Value?.Trim())
                            ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value,
                                m.Groups["EndTime"].Value, true)
                            : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value,
                                m.Groups["EndTime"].Value, m.Groups["EndAMorPM"].Value),
                        EndPoint = m.Groups["EndPoint"].Value,
                        EquipmentCode = m.Groups["EquipCode"].Value,
                        FlightNumber = m.Groups["FltNum"].Value.Trim(),
                        NumberOfStops =
                                                    m.Groups["NumStops"].Value.Trim() == ""
                                                        ? 0
                                                        : Convert.ToInt32(m.Groups["NumStops"].Value)
                    };

                    // The first character of the codeshare capture is dropped, so a value such as
                    // "*AB" gives "AB". A blank capture leaves no codeshare operator.
                    var cs = m.Groups["CodeShareVendor"].Value.Trim();
                    var codeShareVendorCode = cs.Length > 0 ? cs.Substring(1) : null; //Removes the prefix character
                    if (codeShareVendorCode != null)
                        item.CodeShareOperator = new Vendor {Code = codeShareVendorCode};

                    currentFare.FareFlights.Add(item);
                }
                else if (m.Groups["OperatingAirlineName"].Success)
                {
                    // An operating airline line annotates the most recently added flight of the
                    // current fare.
                    currentFare.FareFlights.Last().CustomProperties.Add("CodeShareInfo",
                        m.Groups["OperatingAirlineName"].Value);
                }
                else if (m.Groups["Amount"].Success && currentFare.FarePrice == null)
                {
                    currentFare.FarePrice = new Money
                    {
                        AmountAsString = m.Groups["Amount"].Value,
                        Currency = m.Groups["Currency"].Value
                    };
                    if (m.Groups["PrivateFare"].Success)
                        currentFare.FareType = "PRIVATE";
                }

            // The final entry is added if any header was seen, even when it has no flights. This
            // differs from the Count check used for earlier entries.
            if (currentFare.FareFlights != null) fareWithFlightList.Add(currentFare);

            return fareWithFlightList;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Adds the initial leg built from the segment. If the segment lists hidden stops, it
        /// fetches structured flight details and splits the flight into one leg per stop plus one.
        /// Results are read from GDSCache.LastStructuredResponse after each send.
        /// </summary>
        private void GetFlightLegs(Flight flt, XElement segment, bool NDCSegment)
        {
            var initialleg = NDCSegment ? GetNDCFlightLeg(segment) : GetFlightLeg(segment);
            flt.FlightLegs.Add(initialleg);
            // Hidden stops and their meals are read in the same namespace as the segment, which
            // depends on whether it is NDC.
            XNamespace ns = NDCSegment ? GDSCache.SNSOpenRes : GDSCache.SNSGetRes;
            var hiddenStops = segment.Elements(ns + "HiddenStop");

            if (hiddenStops.Any())
            {
                // A departure date already in the past is moved one month later before being used
                // as the request date.
                var flightDetailsSearchdate = flt.StartDateTime < DateTime.Now ? flt.StartDateTime.AddMonths(1) : flt.StartDateTime;

                // The request template is filled positionally with token, IPCC, current timestamp,
                // month-day-time search date, flight number, arrival point, vendor code and
                // departure point. The order must match the template's placeholders.
                var flightDetailsRequest = string.Format(XMLQueriesStandard.FlightDetails,
                    GDSConnector.SecurityToken,
                    GDSConnector.IPCC,
                    DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                    flightDetailsSearchdate.ToString("MM-ddTHH:mm"),
                    flt.FlightNumber,
                    flt.EndPoint,
                    flt.Vendor.Code,
                    flt.StartPoint);
                    
                GDSConnector.SendStructuredEntry(flightDetailsRequest);
                // If the host rejects the date with that message, the request is retried once with
                // the departure date plus two months.
                if (GDSCache.LastStructuredResponse.ErrorReturned)
                    if (GDSCache.LastStructuredResponse.ErrorMessages.Any(msg =>
                        msg.Contains("REQUIRED DATE INVALID AT")))
                    {
                        flightDetailsRequest = string.Format(XMLQueriesStandard.FlightDetails,
                            GDSConnector.SecurityToken,
                            GDSConnector.IPCC,
                            DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                            flt.StartDateTime.AddMonths(2).ToString("MM-ddTHH:mm"),
                            flt.FlightNumber,
                            flt.EndPoint,
                            flt.Vendor.Code,
                            flt.StartPoint);
                        GDSConnector.SendStructuredEntry(flightDetailsRequest);
                    }

                // If any flight details text reports INFO NOT AVAIL, the request is retried once
                // using the departure date plus seven days.
                if (GDSCache.LastStructuredResponse.RawResponse
                        .Descendants(GDSCache.SNS2011 + "OriginDestinationOptions")
                        .Descendants(GDSCache.SNS2011 + "OriginDestinationOption")
                        .Descendants(GDSCache.SNS2011 + "FlightSegment").Descendants(GDSCache.SNS2011 + "FlightDetails")
                        .Descendants(GDSCache.SNS2011 + "Text").Where(v => v.Value.Contains("INFO NOT AVAIL")).Any())
                {
                    flightDetailsRequest = string.Format(XMLQueriesStandard.FlightDetails, GDSConnector.SecurityToken,
                        GDSConnector.IPCC,
                        DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                        flt.StartDateTime.AddDays(7).ToString("MM-ddTHH:mm"),
                        flt.FlightNumber,
                        flt.EndPoint,
                        flt.Vendor.Code,
                        flt.StartPoint);
                    GDSConnector.SendStructuredEntry(flightDetailsRequest);
                }

                // If information is still unavailable after the retry, the flight keeps only its
                // initial leg.
                if (GDSCache.LastStructuredResponse.RawResponse
                        .Descendants(GDSCache.SNS2011 + "OriginDestinationOptions")
                        .Descendants(GDSCache.SNS2011 + "OriginDestinationOption")
                        .Descendants(GDSCache.SNS2011 + "FlightSegment").Descendants(GDSCache.SNS2011 + "FlightDetails")
                        .Descendants(GDSCache.SNS2011 + "Text").Where(v => v.Value.Contains("INFO NOT AVAIL")).Any())
                    return;

                var flightInfo = GDSCache.LastStructuredResponse.RawResponse
                    .Descendants(GDSCache.SNS2011 + "OriginDestinationOptions")
                    .Descendants(GDSCache.SNS2011 + "OriginDestinationOption").Descendants(GDSCache.SNS2011 + "FlightSegment");

                // Segment x of the reply maps to leg x. Running to Count inclusive gives hidden
                // stops plus one legs, so one hidden stop yields x = 0 and x = 1. Missing reply
                // segments are skipped.
                if (flightInfo.Any())
                    for (var x = 0; x <= hiddenStops.Count(); x++)
                    {
                        var flightElement = flightInfo.ElementAtOrDefault(x);

                        if (flightElement == null)
                            continue;

                        var mileage = flightElement.Attribute("AirMilesFlown")?.Value ?? "0";
                        // Terminal text has "TERMINAL" removed and defaults to "Main" when absent.
                        // "TERMINAL 2" becomes " 2", keeping the space.
                        var depTerminal = flightElement.Element(GDSCache.SNS2011 + "OriginLocation")?.Attribute("Terminal")
                                              ?.Value?.Replace("TERMINAL", string.Empty) ??
                                          "Main";
                        var depPoint = flightElement.Element(GDSCache.SNS2011 + "OriginLocation")
                            ?.Attribute("LocationCode")
                            ?.Value;
                        var arrTerminal = flightElement.Element(GDSCache.SNS2011 + "DestinationLocation")
                                              ?.Attribute("Terminal")?.Value?.Replace("TERMINAL", string.Empty) ??
                                          "Main";
                        var arrPoint = flightElement.Element(GDSCache.SNS2011 + "DestinationLocation")
                            ?.Attribute("LocationCode")
                            ?.Value;
                        var arrDT = flightElement.Attribute("ArrivalDateTime")?.Value;
                        var depDT = flightElement.Attribute("DepartureDateTime")?.Value;
                        var equipType = flightElement.Element(GDSCache.SNS2011 + "Equipment")
                            ?.Attribute("AirEquipType")
                            ?.Value;

                        // ElapsedTime is read as hours.minutes, so "2.30" gives 2 hours 30 minutes
                        // and an absent value gives zero.
                        var journeyTimeElement =
                            (flightElement.Attribute("ElapsedTime")?.Value ?? "0.0").Split('.');
                        var hours = string.IsNullOrEmpty(journeyTimeElement[0]) ? "0" : journeyTimeElement[0];
                        var minutes = string.IsNullOrEmpty(journeyTimeElement[1]) ? "0" : journeyTimeElement[1];

                        // The first reply segment trims the initial leg so that it ends at the
                        // first stop, taking over its mileage, duration, arrival point, time and
                        // terminal.
                        if (x == 0)
                        {
                            flt.FlightLegs.First().Mileage = Convert.ToInt32(mileage);
                            flt.FlightLegs.First().LegJourneyTime = new TimeSpan(Convert.ToInt32(hours), Convert.ToInt32(minutes), 0);
                            flt.FlightLegs.First().EndPoint = arrPoint;
                            flt.FlightLegs.First().EndDateTime = DateTimeConverter.ConvertHostFormat(arrDT, true);
                            flt.FlightLegs.First().EndPointTerminal = arrTerminal;
                        }
                        else
                        {
                            // Hidden stop x - 1 supplies the meals for this leg, which starts at
                            // that stop.
                            var hiddenStop = hiddenStops.ElementAt(x - 1);
                            // The new leg is cloned from the segment so that vendor, class, status
                            // and flight number carry over, and the stop-specific fields are then
                            // overwritten.
                            var thisLeg = NDCSegment ? GetNDCFlightLeg(segment) : GetFlightLeg(segment);
                            thisLeg.StartDateTime = DateTimeConverter.ConvertHostFormat(depDT, true);
                            thisLeg.StartPoint = depPoint;
                            thisLeg.StartPointTerminal = depTerminal;
                            thisLeg.EquipmentCode = equipType;
                            thisLeg.FlightMeals =GetFlightMeals(hiddenStop.Elements(ns + "Meal"));
                            thisLeg.Mileage = Convert.ToInt32(mileage);
                            thisLeg.LegJourneyTime = new TimeSpan(Convert.ToInt32(hours), Convert.ToInt32(minutes), 0);
                            // Ground time is measured between this leg's departure and the arrival
                            // of the leg added just before it.
                            thisLeg.LegGroundTime = DateTimeConverter.CalculateTimeSpanBetweenTwoDates(thisLeg.StartDateTime, flt.FlightLegs.Last().EndDateTime);
                            thisLeg.EndPoint = arrPoint;
                            thisLeg.EndPointTerminal = arrTerminal;
                            thisLeg.EndDateTime = DateTimeConverter.ConvertHostFormat(arrDT, true);

                            flt.FlightLegs.Add(thisLeg);
                        }
                    }
            }
        }

        /// <summary>
        /// Builds one leg from a classic Air element. Terminals default to "Main", mileage to 0 and
        /// elapsed time to zero. MarketingClassOfService must be present because it is read without
        /// a null check.
        /// </summary>
        private FlightLeg GetFlightLeg(XElement segment)
        {
            // ElapsedTime is split on the dot into hours and minutes, so "1.45" becomes 1 hour 45
            // minutes.
            var journeyTimeElement = segment.Element(GDSCache.SNSGetRes + "ElapsedTime") != null
                ? segment.Element(GDSCache.SNSGetRes + "ElapsedTime").Value.Split('.')
                : "0.0".Split('.');

            var returnLeg = new FlightLeg
            {
                BookingClass = segment.Element(GDSCache.SNSGetRes + "MarketingClassOfService").Value,
                EndDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        segment.Element(GDSCache.SNSGetRes + "ArrivalDateTime")?.Value,
                                                        true),
                EndPoint = segment.Element(GDSCache.SNSGetRes + "ArrivalAirport")?.Value,
                EndPointTerminal = segment.Element(GDSCache.SNSGetRes + "ArrivalTerminalCode")?.Value
                                       ?.Replace("TERMINAL", string.Empty) ??
                                   "Main",
                EquipmentCode = segment.Element(GDSCache.SNSGetRes + "EquipmentType")?.Value,
                FlightNumber = segment.Element(GDSCache.SNSGetRes + "FlightNumber")?.Value,
                LegJourneyTime = new TimeSpan(Convert.ToInt32(journeyTimeElement[0]),
                                                        Convert.ToInt32(journeyTimeElement[1]), 0),
                Mileage =
                    segment.Element(GDSCache.SNSGetRes + "AirMilesFlown") != null
                        ? Convert.ToInt32(segment.Element(GDSCache.SNSGetRes + "AirMilesFlown").Value)
                        : 0,
                StartDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        segment.Element(GDSCache.SNSGetRes + "DepartureDateTime")?.Value,
                                                        true),
                StartPoint = segment.Element(GDSCache.SNSGetRes + "DepartureAirport")?.Value,
                StartPointTerminal = segment.Element(GDSCache.SNSGetRes + "DepartureTerminalCode")?.Value
                                         ?.Replace("TERMINAL", string.Empty) ??
                                     "Main",
                Vendor = new Vendor {Code = segment.Element(GDSCache.SNSGetRes + "MarketingAirlineCode")?.Value},
                Status = new Status {Code = segment.Element(GDSCache.SNSGetRes + "ActionCode")?.Value},
                FlightMeals = new List<FlightMeal>(),
            };

            var operatingItems = segment.Element(GDSCache.SNSGetRes + "OperatingAirlineCode");
            // A codeshare operator is recorded only when the operating airline differs from the
            // marketing airline, together with its short name and flight number when present.
            if (operatingItems != null && returnLeg.Vendor.Code != operatingItems.Value)
            {
                var operatingFlightName = segment.Element(GDSCache.SNSGetRes + "OperatingAirlineShortName");
                returnLeg.CodeShareOperator = new Vendor
                {
                    Code = operatingItems.Value,
                    Name = operatingFlightName != null ? operatingFlightName.Value : string.Empty
                };
                var operatingFlightElement = segment.Element(GDSCache.SNSGetRes + "OperatingFlightNumber");
                if (operatingFlightElement != null)
                    returnLeg.CodeShareFlightNumber = operatingFlightElement.Value;
            }

            // Replaces the empty meal list from the initializer with one FlightMeal per Meal
            // element.
            returnLeg.FlightMeals = GetFlightMeals(segment.Elements(GDSCache.SNSGetRes + "Meal"));
            return returnLeg;
        }

        /// <summary>
        /// Builds one leg from an NDC Air node using SNSOpenRes element names. It differs from
        /// GetFlightLeg in reading ClassOfService and MarketingFlightNumber, and in treating
        /// ElapsedTime as whole minutes.
        /// </summary>
        private FlightLeg GetNDCFlightLeg(XElement segment)
        {
            var elapsedTime = segment.Element(GDSCache.SNSOpenRes + "ElapsedTime")?.Value;

            // With ElapsedTime "150" the journey time is 2 hours 30 minutes. A missing value gives
            // zero minutes.
            var returnLeg = new FlightLeg
            {
                BookingClass = segment.Element(GDSCache.SNSOpenRes + "ClassOfService").Value,
                EndDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        segment.Element(GDSCache.SNSOpenRes + "ArrivalDateTime")?.Value,
                                                        true),
                EndPoint = segment.Element(GDSCache.SNSOpenRes + "ArrivalAirport")?.Value,
                EndPointTerminal = segment.Element(GDSCache.SNSOpenRes + "ArrivalTerminalCode")?.Value
                                       ?.Replace("TERMINAL", string.Empty) ??
                                   "Main",
                EquipmentCode = segment.Element(GDSCache.SNSOpenRes + "EquipmentType")?.Value,
                FlightNumber = segment.Element(GDSCache.SNSOpenRes + "MarketingFlightNumber")?.Value,
                LegJourneyTime = new TimeSpan(0,Convert.ToInt32(elapsedTime), 0),
                Mileage =
                    segment.Element(GDSCache.SNSOpenRes + "AirMilesFlown") != null
                        ? Convert.ToInt32(segment.Element(GDSCache.SNSOpenRes + "AirMilesFlown").Value)
                        : 0,
                StartDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        segment.Element(GDSCache.SNSOpenRes + "DepartureDateTime")?.Value,
                                                        true),
                StartPoint = segment.Element(GDSCache.SNSOpenRes + "DepartureAirport")?.Value,
                StartPointTerminal = segment.Element(GDSCache.SNSOpenRes + "DepartureTerminalCode")?.Value
                                         ?.Replace("TERMINAL", string.Empty) ??
                                     "Main",
                Vendor = new Vendor {Code = segment.Element(GDSCache.SNSOpenRes + "MarketingAirlineCode")?.Value},
                Status = new Status {Code = segment.Element(GDSCache.SNSOpenRes + "ActionCode")?.Value},
                FlightMeals = new List<FlightMeal>(),
            };

            var operatingItem = segment.Element(GDSCache.SNSOpenRes + "OperatingAirlineCode");
            // The operating carrier is recorded as codeshare only when it differs from the
            // marketing carrier, as for classic legs.
            if (operatingItem != null && returnLeg.Vendor.Code != operatingItem.Value)
            {
                var operatingFlightName = segment.Element(GDSCache.SNSOpenRes + "OperatingAirlineShortName");
                returnLeg.CodeShareOperator = new Vendor
                {
                    Code = operatingItem.Value,
                    Name = operatingFlightName != null ? operatingFlightName.Value : string.Empty
                };
                var operatingFlightNumber = segment.Element(GDSCache.SNSOpenRes + "OperatingFlightNumber");
                if (operatingFlightNumber != null)
                    returnLeg.CodeShareFlightNumber = operatingFlightNumber.Value;
            }

            returnLeg.FlightMeals = GetFlightMeals(segment.Elements(GDSCache.SNSOpenRes + "Meal"));
            return returnLeg;
        }

        /// <summary>
        /// Maps each meal node to a FlightMeal using its Code attribute. Every node is expected to
        /// carry that attribute, and no nodes gives an empty list.
        /// </summary>
        private List<FlightMeal> GetFlightMeals(IEnumerable<XElement> mealNodes)
        {
            var returnList = new List<FlightMeal>();
            foreach (var mealElement in mealNodes)
                returnList.Add(new FlightMeal
                {
                    Code = mealElement.Attribute("Code").Value,
                });
            return returnList;

        }

        /// <summary>
        /// Not Implemented in Sabre - No CO2 data in SOAP response
        /// </summary>
        public void PopulateWithCO2Details(List<Flight> flights)
        {
        }

        /// <summary>
        /// Reads the fields shared by classic flights into any FlightBasic subtype. Departure and
        /// arrival elements, vendor, status, class, flight number and the isPast attribute are
        /// required. NumberInParty defaults to 1.
        /// </summary>
        private T GetBasicFlightInfo<T>(XElement item)
            where T : FlightBasic, new()
        {
            // The sequence attribute supplies both the numeric order and the segment association
            // string built with the cached association character.
            T flight = new T
            {
                OrigNumber = Convert.ToInt32(item.Attribute("sequence").Value),
                OrigSegmentAssociation =
                    new StarString(GDSCache.AssociationsAndCharacter, item.Attribute("sequence").Value),
                StartDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        item.Element(GDSCache.SNSGetRes + "DepartureDateTime").Value,
                                                        true),
                StartPoint = item.Element(GDSCache.SNSGetRes + "DepartureAirport").Value,
                Vendor = new Vendor {Code = item.Element(GDSCache.SNSGetRes + "MarketingAirlineCode").Value},
                Status = new Status {Code = item.Element(GDSCache.SNSGetRes + "ActionCode").Value},
                IsPast = item.Attribute("isPast").Value == "true",
                BookingClass = item.Element(GDSCache.SNSGetRes + "MarketingClassOfService").Value,
                EndDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        item.Element(GDSCache.SNSGetRes + "ArrivalDateTime").Value,
                                                        true),
                EndPoint = item.Element(GDSCache.SNSGetRes + "ArrivalAirport").Value,
                FlightNumber = item.Element(GDSCache.SNSGetRes + "MarketingFlightNumber").Value.TrimStart('0'),
                NumberOfSeatsHeld = Convert.ToInt32(item.Element(GDSCache.SNSGetRes + "NumberInParty")?.Value ?? "1")
            };

            // When a Cabin element exists, its Name, or an empty string, is stored under
            // "SabreCabinName".
            XElement cabinInfo = item.Element(GDSCache.SNSGetRes + "Cabin");
            if (cabinInfo != null)
            {
                flight.CustomProperties.Add("SabreCabinName", cabinInfo.Attribute("Name")?.Value ?? string.Empty);
            }

            return flight;
        }

        /// <summary>
        /// Same as GetBasicFlightInfo but for NDC products. Sequence and IsPast come from the
        /// Product element, and all other fields come from ProductDetails/Air. The flight is
        /// flagged as NDC.
        /// </summary>
        private T GetBasicNDCFlightInfo<T>(XElement item)
            where T : FlightBasic, new()
        {
            var leg = item.Element(GDSCache.SNSOpenRes + "ProductDetails").Element(GDSCache.SNSOpenRes + "Air");

            T flight = new T
            {
                OrigNumber = Convert.ToInt32(item.Attribute("sequence").Value),
                OrigSegmentAssociation =
                    new StarString(GDSCache.AssociationsAndCharacter, item.Attribute("sequence").Value),
                StartDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        leg.Element(GDSCache.SNSOpenRes + "DepartureDateTime").Value,
                                                        true),
                StartPoint = leg.Element(GDSCache.SNSOpenRes + "DepartureAirport").Value,
                Vendor = new Vendor {Code = leg.Element(GDSCache.SNSOpenRes + "MarketingAirlineCode").Value},
                Status = new Status {Code = leg.Element(GDSCache.SNSOpenRes + "ActionCode").Value},
                IsPast = item.Attribute("IsPast").Value == "true",
                BookingClass = leg.Element(GDSCache.SNSOpenRes + "ClassOfService").Value,
                EndDateTime =
                                                    DateTimeConverter.ConvertHostFormat(
                                                        leg.Element(GDSCache.SNSOpenRes + "ArrivalDateTime").Value,
                                                        true),
                EndPoint = leg.Element(GDSCache.SNSOpenRes + "ArrivalAirport").Value,
                FlightNumber = leg.Element(GDSCache.SNSOpenRes + "MarketingFlightNumber").Value.TrimStart('0'),
                NumberOfSeatsHeld = Convert.ToInt32(leg.Element(GDSCache.SNSOpenRes + "NumberInParty")?.Value ?? "1"),
                IsNDCFlight = true,
            };
            var cabinInfo = leg.Element(GDSCache.SNSOpenRes + "Cabin");
            if (cabinInfo != null)
                flight.CustomProperties.Add("SabreCabinName", cabinInfo.Attribute("Name")?.Value ?? string.Empty);
            return flight;
        }

        #endregion Private Methods
    }
}
