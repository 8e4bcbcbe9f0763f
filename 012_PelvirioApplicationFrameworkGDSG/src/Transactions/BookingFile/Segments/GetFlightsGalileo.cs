/*
 * Reads Galileo cryptic host screens and turns them into flight models. Each method sends an entry
 * through GDSConnector (or starts from the screen already shown), then reads the shared
 * GDSCache.LastCrypticResponse and parses it with regex patterns fetched by key from
 * ZENMETRAConfigHelper.RegExFromSOA. GetFlightLegs splits a booked flight into legs, and
 * GetMileage then prices distance over those legs, so it depends on running after GetFlightLegs.
 * The timetable and availability decoders parse the current screen and page forward up to a
 * caller-given limit, while the shopping decoder sends its own entry and groups flight lines under
 * the fare lines above them. Because every parse reads the one cached last response, each read
 * must follow its own send before any other entry is made.
 */
namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    using Helpers;
    using Models.GDS.BookingFile.Segments;
    using Models.General;
    using Pelvirio.ApplicationFramework.GDS.Helpers;
    using Pelvirio.ApplicationFramework.Models.GDS;
    using Pelvirio.ApplicationFramework.Shared.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds no state of its own; all shared state lives in GDSConnector and GDSCache, which is why
    /// host entries made elsewhere between a send and its parse would change what these methods
    /// decode.
    /// </summary>
    internal static class GetFlightsGalileo
    {
        /// <summary>
        /// Builds a TT entry from vendor code, flight number, start date as day plus month
        /// abbreviation in the DTCI culture, then start and end points, and appends one FlightLeg
        /// per leg line of the reply to currentFlight.FlightLegs. That list must already exist, and
        /// it is not cleared, so a second call adds duplicate legs.
        /// </summary>
        public static void GetFlightLegs(Flight currentFlight)
        {
            string flightCrypticEntry = string.Format("TT{0}{1}/{2}{3}{4}",
                currentFlight.Vendor.Code,
                currentFlight.FlightNumber,
                currentFlight.StartDateTime.ToString("ddMMM", DateTimeConverter.DTCI),
                currentFlight.StartPoint,
                currentFlight.EndPoint);

            GDSConnector.SendCrypticEntry(flightCrypticEntry, true, true);

            // When the host rejects the entry with one of these three messages, the flight is
            // stored as a single leg copied from itself, so later steps such as GetMileage still
            // find at least one leg.
            if ((GDSCache.LastCrypticResponse).ToString().Contains("INVALID") ||
                (GDSCache.LastCrypticResponse).ToString().Contains("OUTSIDE SYSTEM RANGE")
                || (GDSCache.LastCrypticResponse).ToString().Contains("ENTER APT INSTEAD OF CITY CODE"))
            {
                // Copies the flight's schedule fields unchanged; LegJourneyTime, LegGroundTime and
                // FlightMeals are left at their defaults on this path.
                FlightLeg flightLeg = new FlightLeg
                {
                    Vendor = currentFlight.Vendor,
                    FlightNumber = currentFlight.FlightNumber,
                    BookingClass = currentFlight.BookingClass,
                    StartDateTime = currentFlight.StartDateTime,
                    StartPoint = currentFlight.StartPoint,
                    StartPointTerminal = currentFlight.StartPointTerminal,
                    EndDateTime = currentFlight.EndDateTime,
                    EndPoint = currentFlight.EndPoint,
                    EndPointTerminal = currentFlight.EndPointTerminal,
                    EndDayChange = currentFlight.EndDayChange,
                    EquipmentCode = currentFlight.EquipmentCode,
                    CodeShareOperator = currentFlight.CodeShareOperator,
                    Status = currentFlight.Status,
                };

                currentFlight.FlightLegs.Add(flightLeg);
                return;
            }

            // Every leg's dates are worked out from the flight's own start date plus that line's
            // day-change indicator; this value is never advanced inside the loop.
            DateTime currentStartDate = currentFlight.StartDateTime;

            // Multiline makes line anchors in the configured pattern apply per line, so each match
            // is one leg line of the reply.
            foreach (Match match in Regex.Matches((GDSCache.LastCrypticResponse).ToString(), ZENMETRAConfigHelper.RegExFromSOA("Travelport_TTBResponse"), RegexOptions.Multiline))
            {
                // The day-change indicators become whole-day offsets from the flight's start date,
                // one for the leg departure and one for the leg arrival.
                int StartDayChg = Convert.ToInt32(DateTimeConverter.CalculateDayChange(match.Groups["StartDayChgInd"].Value));
                int EndDayChg = Convert.ToInt32(DateTimeConverter.CalculateDayChange(match.Groups["EndDayChgInd"].Value));
                // A time-of-day group marks a 12-hour time, which is converted to 24-hour form;
                // without it the time is taken as already 24-hour.
                string StartTime = match.Groups["StartTimeOfDay"].Success ? DateTimeConverter.Convert12HrTimeTo24hrTime(match.Groups["StartTime"].Value, match.Groups["StartTimeOfDay"].Value) : match.Groups["StartTime"].Value;
                string EndTime = match.Groups["EndTimeOfDay"].Success ? DateTimeConverter.Convert12HrTimeTo24hrTime(match.Groups["EndTime"].Value, match.Groups["EndTimeOfDay"].Value) : match.Groups["EndTime"].Value;

                // Start and end both take the flight's start date and add their own offsets, so a
                // leg arriving next day has an end offset one higher than its start offset.
                DateTime startDateTime = DateTimeConverter.CalculateEndDateTimeFromStartDateTime(currentStartDate.ToString("yyyyMMdd"), StartDayChg.ToString(), StartTime);
                DateTime endDateTime = DateTimeConverter.CalculateEndDateTimeFromStartDateTime(currentStartDate.ToString("yyyyMMdd"), EndDayChg.ToString(), EndTime);

                FlightLeg flightLeg = new FlightLeg
                {
                    FlightMeals = new List<Models.General.FlightMeal>(),
                    Vendor = currentFlight.Vendor,
                    FlightNumber = currentFlight.FlightNumber,
                    BookingClass = currentFlight.BookingClass,
                    StartDateTime = startDateTime,
                    StartPoint = match.Groups["StartPoint"].Value,
                    StartPointTerminal = match.Groups["StartTerm"].Value.Trim(),
                    EndDateTime = endDateTime,
                    EndPoint = match.Groups["EndPoint"].Value,
                    EndPointTerminal = match.Groups["EndTerm"].Value.Trim(),
                    EndDayChange = EndDayChg,
                    EquipmentCode = match.Groups["EquipCode"].Value,
                    CodeShareOperator = currentFlight.CodeShareOperator,
                    Status = currentFlight.Status
                };

                // Journey time comes as hours and minutes split on a colon; for example "2:30"
                // gives 2 h 30 min, while ":45" splits to an empty hour part that is set to "0",
                // giving 45 min.
                string[] journeyTimeParts = match.Groups["JrnyTime"].Value.Trim().Split(':');
                if (journeyTimeParts[0] == "")
                {
                    journeyTimeParts[0] = "0";
                }
                flightLeg.LegJourneyTime = new TimeSpan(Convert.ToInt32(journeyTimeParts[0]), Convert.ToInt32(journeyTimeParts[1]), 0);

                // Ground time is only set when the line carries one; otherwise LegGroundTime keeps
                // its default. The same empty-hour rule applies.
                if (match.Groups["GrndTime"].Success)
                {
                    string[] groundTimeParts = match.Groups["GrndTime"].Value.Trim().Split(':');
                    if (groundTimeParts[0] == "")
                    {
                        groundTimeParts[0] = "0";
                    }
                    flightLeg.LegGroundTime = new TimeSpan(Convert.ToInt32(groundTimeParts[0]), Convert.ToInt32(groundTimeParts[1]), 0);
                }

                currentFlight.FlightLegs.Add(flightLeg);
            }
        }

        /// <summary>
        /// Sends an FL entry made of the first leg's start point followed by each leg's end point,
        /// e.g. legs AAA-BBB and BBB-CCC give "FLAAABBBCCC", and writes the mileages back onto the
        /// legs in order.
        /// </summary>
        public static void GetMileage(Flight currentFlight)
        {
            // With no legs there is nothing to price, so no entry is sent.
            if (!currentFlight.FlightLegs.Any())
            {
                return;
            }

            StringBuilder mileReq = new StringBuilder("FL");
            mileReq.Append(currentFlight.FlightLegs.First().StartPoint);
            currentFlight.FlightLegs.ForEach(fl => mileReq.Append(fl.EndPoint));

            GDSConnector.SendCrypticEntry(mileReq.ToString(), true, true);

            var match = Regex.Matches((GDSCache.LastCrypticResponse).ToString(), ZENMETRAConfigHelper.RegExFromSOA("Travelport_MileageResponse"), RegexOptions.Multiline);

            if (match.Count > 0)
            {
                // Matches are paired with legs by position: extra matches are ignored, and a leg
                // with no matching line or an empty mileage keeps its previous Mileage value.
                for (int i = 0; i < currentFlight.FlightLegs.Count; i++)
                {
                    if ((i < match.Count) && !string.IsNullOrEmpty(match[i].Groups["Mileage"].Value))
                    {
                        currentFlight.FlightLegs[i].Mileage = Convert.ToInt32(match[i].Groups["Mileage"].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes a timetable display that is already on screen, so the caller must have made the
        /// timetable request first. NumPages caps the screens parsed; each later screen is fetched
        /// with MD. With NumPages of zero or less, the last screen is still retrieved but nothing
        /// is parsed and an empty response is returned.
        /// </summary>
        public static AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages)
        {
            AvailOrTimetableResponse outbound = new AvailOrTimetableResponse();
            HostTransactions decodeLastResponse = new HostTransactions();
            string requestDate = string.Empty, untilDate = string.Empty;
            int pageCount = 0;
            // Passed by ref to HandleGalileoTimetableFlight and never reset, so group numbers keep
            // rising across pages.
            int GroupNum = 1;

            string response = decodeLastResponse.RetrieveLastScreenResponse();

            while (pageCount < NumPages)
            {
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.GDSResponse, $"Decoder-TimeTable-Page{pageCount}", response);
                }

                // On the last screen the page is still parsed, but pageCount is pushed to the
                // limit so the increment below ends the loop without sending MD.
                if (response.Contains("END OF DISPLAY"))
                {
                    pageCount = NumPages;
                }

                foreach (Match match in Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TimeTable")))
                {
                    // Header matches carry the request and until dates; they are kept in the outer
                    // variables and used for every later flight line, including those on following
                    // pages, that has no date of its own.
                    if (match.Groups["RequestDate"].Success)
                    {
                        requestDate = match.Groups["RequestDate"].Value;
                        untilDate = match.Groups["UntilDate"].Value;
                    }
                    else
                    {
                        Flight outboundTimeTableFlight = HandleGalileoTimetableFlight(match, requestDate, untilDate, ref GroupNum);
                        outbound.AvailOrTTFlights.Add(outboundTimeTableFlight);
                    }
                }

                pageCount++;

                if (pageCount < NumPages)
                {
                    GDSConnector.SendCrypticEntry("MD", true, false);
                    response = GDSCache.LastCrypticResponse.ToString();
                }
            }

            return outbound;
        }

        /// <summary>
        /// Turns one timetable line into a Flight. FlightFrequency is seven letters from Monday to
        /// Sunday, N where the day column shows "." and Y otherwise; for example dots under Tuesday
        /// and Sunday only give "YNYYYYN". A line with a blank departure point gets OrigNumber 0
        /// and leaves the counter unchanged; any other line takes the counter's value and advances
        /// it. Lines with their own month use their own dates, others fall back to the request
        /// dates passed in. NumStops of a single space means 0; any other value has to be numeric
        /// for Convert.ToInt32.
        /// </summary>
        internal static Flight HandleGalileoTimetableFlight(Match match, string currentRequestStartDate, string currentRequestEndDate, ref int groupCounter)
        {
            Flight timetableFlight;

            Flight tmpTimetableFlight = new Flight()
            {
                CustomProperties = new Dictionary<string, object>
                {
                    { "FlightFrequency",  $"{(match.Groups["Mon"].Value == "." ? "N" : "Y")}{(match.Groups["Tue"].Value == "." ? "N" : "Y")}{(match.Groups["Wed"].Value == "." ? "N" : "Y")}{(match.Groups["Thu"].Value == "." ? "N" : "Y")}{(match.Groups["Fri"].Value == "." ? "N" : "Y")}{(match.Groups["Sat"].Value == "." ? "N" : "Y")}{(match.Groups["Sun"].Value == "." ? "N" : "Y")}" }
                },
                OrigNumber = (!string.IsNullOrEmpty(match.Groups["DepPoint"].Value.Trim()) ? groupCounter++ : 0),
                StartDateTime = match.Groups["StartMth"].Success ? DateTimeConverter.ConvertHostFormat(match.Groups["StartDate"].Value, match.Groups["StartTime"].Value, true) : DateTimeConverter.ConvertHostFormat(currentRequestStartDate, match.Groups["StartTime"].Value, true),
                StartPoint = match.Groups["DepPoint"].Value,
                Vendor = new Vendor() { Code = match.Groups["Vendor"].Value },
                EndDateTime = match.Groups["EndMth"].Success ? DateTimeConverter.ConvertHostFormat(match.Groups["EndDate"].Value, match.Groups["EndTime"].Value, true) : DateTimeConverter.ConvertHostFormat(currentRequestEndDate, match.Groups["EndTime"].Value, true),
                EndDayChange = DateTimeConverter.CalculateDayChange(match.Groups["DayChgInd"].Value),
                EndPoint = match.Groups["EndPoint"].Value,
                EquipmentCode = match.Groups["EquipCode"].Value,
                FlightNumber = match.Groups["FltNum"].Value,
                NumberOfStops = match.Groups["NumStops"].Value == " " ? 0 : Convert.ToInt32(match.Groups["NumStops"].Value)
            }
            ;

            timetableFlight = tmpTimetableFlight;
            // "@" in the code-share column flags a code share; the line does not name the
            // operator, so the Vendor code "Yes" serves as the marker, as in the other decoders.
            if (match.Groups["CodeShareInd"].Value.Trim() == "@")
            {
                timetableFlight.CodeShareOperator = new Vendor() { Code = "Yes" };
            }

            return timetableFlight;
        }

        /// <summary>
        /// Decodes an availability display already on screen, page by page up to NumPages. For each
        /// page it notes the end marker and move-down command, needs request-detail lines to carry
        /// on, parses flight, additional-class and operated-by lines, then for some flights sends
        /// an A@# entry to fetch their full class list and merges it in. Pages are fetched with the
        /// remembered move-down command, "A*" unless a screen shows another.
        /// </summary>
        public static AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages)
        {
            AvailOrTimetableResponse outbound = new AvailOrTimetableResponse();
            HostTransactions decodeLastResponse = new HostTransactions();
            string origClass = string.Empty, origMth = string.Empty, requestDate = string.Empty, untilDate = string.Empty;
            int pageCount = 0;
            int GroupNum = 1;
            string moveDownCommand = "A*";

            string response = decodeLastResponse.RetrieveLastScreenResponse();

            while (pageCount < NumPages)
            {
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.GDSResponse, $"Decoder-Availability-Page{pageCount}", response);
                }

                List<Flight> availabilitySegments = new List<Flight>();

                // The last page is still parsed, but the loop will not ask for another.
                if (response.Contains("NO MORE LATER FLIGHTS"))
                {
                    pageCount = NumPages;
                }

                // A move-down command found on a screen replaces the one in use and is kept for
                // later pages.
                Match moveDown = Regex.Match(response, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityMoveDownCommand"));
                if (moveDown.Success)
                {
                    moveDownCommand = moveDown.Value;
                }

                MatchCollection availabilityRequestParams = Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityRequestDetails"));

                // Without request-detail lines the screen is not treated as an availability page:
                // nothing is parsed and paging stops.
                if (availabilityRequestParams.Count > 0)
                {
                    foreach (Match match in availabilityRequestParams)
                    {
                        // The until date starts equal to the request date, and the class and month
                        // trackers take the first two characters of the date, so the date must be
                        // at least two characters. All four are passed by ref to
                        // HandleAvailabilityNormalFlight and carry over between lines and pages.
                        if (match.Groups["RequestDate"].Success)
                        {
                            requestDate = match.Groups["RequestDate"].Value;
                            untilDate = requestDate;
                            origClass = requestDate.Substring(0, 2);
                            origMth = untilDate.Substring(0, 2);
                        }
                    }

                    MatchCollection mcAvailability = Regex.Matches(response, ZENMETRAConfigHelper.RegExFromSOA("Travelport_Availability"));

                    foreach (Match match in mcAvailability)
                    {
                        // Additional-class lines add to the AvailClasses list of the flight parsed
                        // just before them, which is assumed to hold a List<string>; such a line
                        // with no flight before it on the page is skipped.
                        if (match.Groups["AddClasses"].Success)
                        {
                            if (availabilitySegments.Count > 0)
                            {
                                List<string> addClasses = GetFlightsCommon.HandleAvailabilityAdditionalClasses(match);
                                availabilitySegments.Last().AvailabilityAdditionalClassesEntryHasBeenMade = true;
                                ((List<string>)availabilitySegments.Last().CustomProperties["AvailClasses"]).AddRange(addClasses);
                            }
                        }
                        else
                        {
                            // An operated-by line flags the flight just before it as a code share,
                            // so it expects a flight line earlier on the same page.
                            if (match.Groups["LinkOperatedBy"].Success)
                            {
                                availabilitySegments.Last().CodeShareOperator = new Vendor() { Code = "Yes" };
                            }
                            else
                            {
                                Flight availSegment = GetFlightsCommon.HandleAvailabilityNormalFlight(match, ref untilDate, ref origMth, ref requestDate, ref origClass, ref GroupNum);
                                // Lines numbered above 10 are marked as sponsored flights.
                                if (availSegment.CurrentNumber > 10)
                                {
                                    availSegment.AvailabilitySponsoredFlight = true;
                                }
                                availabilitySegments.Add(availSegment);
                            }
                        }
                    }

                    // Run once here so the class properties exist for the Economy check below, and
                    // again after the merge so replaced flights and added classes are decoded too.
                    AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(availabilitySegments);

                    for (int i = 0; i < availabilitySegments.Count(); i++)
                    {
                        Flight availabilitySegment = availabilitySegments.ElementAt(i);

                        if (!availabilitySegment.AvailabilityAdditionalClassesEntryHasBeenMade)
                        {
                            // Only flights that got no additional-class line, that have some
                            // custom property, and where no property value reads "Economy" get a
                            // follow-up A@# entry with their line number.
                            if ((availabilitySegment.CustomProperties.Count > 0) && availabilitySegment.CustomProperties.All(cp => cp.Value.ToString() != "Economy"))
                            {
                                GDSConnector.SendCrypticEntry("A@#" + availabilitySegment.CurrentNumber.ToString(), true, false);
                                int indexOfAvailSegment = i;

                                // In the follow-up reply, class lines go to the flight last
                                // matched, and a flight line replaces the stored flight with the
                                // same CurrentNumber while keeping its equipment, journey time and
                                // sponsored flag, which the follow-up line is not relied on for.
                                foreach (Match match in Regex.Matches(GDSCache.LastCrypticResponse.ToString(), ZENMETRAConfigHelper.RegExFromSOA("Travelport_Availability")))
                                {
                                    if (match.Groups["AddClasses"].Success)
                                    {
                                        List<string> addClasses = GetFlightsCommon.HandleAvailabilityAdditionalClasses(match);
                                        availabilitySegments[indexOfAvailSegment].AvailabilityAdditionalClassesEntryHasBeenMade = true;
                                        ((List<string>)availabilitySegments[indexOfAvailSegment].CustomProperties["AvailClasses"]).AddRange(addClasses);
                                    }
                                    else
                                    {
                                        Flight followOnMainFlight = GetFlightsCommon.HandleAvailabilityNormalFlight(match, ref untilDate, ref origMth, ref requestDate, ref origClass, ref GroupNum);
                                        indexOfAvailSegment = availabilitySegments.FindIndex(pf => pf.CurrentNumber == followOnMainFlight.CurrentNumber);
                                        followOnMainFlight.EquipmentCode = availabilitySegments[indexOfAvailSegment].EquipmentCode;
                                        followOnMainFlight.TotalJourneyTime = availabilitySegments[indexOfAvailSegment].TotalJourneyTime;
                                        followOnMainFlight.AvailabilitySponsoredFlight = availabilitySegments[indexOfAvailSegment].AvailabilitySponsoredFlight;
                                        availabilitySegments[indexOfAvailSegment] = followOnMainFlight;
                                    }
                                }
                            }
                        }
                    }

                    AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(availabilitySegments);
                    outbound.AvailOrTTFlights.AddRange(availabilitySegments);
                    // pageCount only rises for pages that were parsed; a page without request
                    // details ends the loop by jumping to the limit.
                    pageCount++;
                }
                else
                {
                    pageCount = NumPages;
                }

                if (pageCount < NumPages)
                {
                    GDSConnector.SendCrypticEntry(moveDownCommand, true, false);
                    response = GDSCache.LastCrypticResponse.ToString();
                }
            }

            return outbound;
        }

        /// <summary>
        /// Sends MT and groups the reply into fares: each match with a Value group opens a new
        /// fare, and every other match is a flight line added to the fare opened most recently.
        /// Singleline lets the configured pattern span line breaks.
        /// </summary>
        public static List<FareWithFlights> GetFlightsFromShopping()
        {
            List<FareWithFlights> flights = new List<FareWithFlights>();

            GDSConnector.SendCrypticEntry("MT", true, true);
            CrypticResponse response = GDSCache.LastCrypticResponse;

            if (GDSConnector.TransactionLoggingOn)
            {
                FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.GDSResponse, "Decoder-Shopping", response.RawResponse);
            }

            FareWithFlights fareWithFlights = new FareWithFlights();
            var shopItems = Regex.Matches(response.ToString(), ZENMETRAConfigHelper.RegExFromSOA("Travelport_Shopping"), RegexOptions.Singleline);

            foreach (Match match in shopItems)
            {
                if (match.Groups["Value"].Success)
                {
                    // A fare is kept when the next fare starts only if it collected at least one
                    // flight, so fare lines with no flights under them are dropped.
                    if (fareWithFlights.FareFlights != null && fareWithFlights.FareFlights.Count > 0)
                    {
                        flights.Add(fareWithFlights);
                    }
                    fareWithFlights = new FareWithFlights
                    {
                        FarePrice = new Money
                        {
                            AmountAsString = match.Groups["Value"].Value,
                            Currency = match.Groups["Currency"].Value
                        },
                        FareType = match.Groups["FareType"].Success ? match.Groups["FareType"].Value : string.Empty,
                        FareFlights = new List<Flight>()
                    };
                }
                else
                {
                    var daysChanged = DateTimeConverter.CalculateDayChange(match.Groups["DayChgInd"].Value);

                    // Each flight line overwrites the fare basis, so a fare keeps the value from
                    // its last flight line, or empty if that line has none.
                    fareWithFlights.FareBasisCode = match.Groups["FareBasis"].Success ? match.Groups["FareBasis"].Value : string.Empty;

                    Flight flight = new Flight
                    {
                        StartDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["StartDate"].Value, match.Groups["StartTime"].Value, true),
                        StartPoint = match.Groups["DepPoint"].Value,
                        Vendor = new Vendor() { Code = match.Groups["Vendor"].Value },
                        BookingClass = match.Groups["Class"].Value,
                        EndDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["StartDate"].Value, match.Groups["EndTime"].Value, true).AddDays(daysChanged),
                        EndDayChange = daysChanged,
                        EndPoint = match.Groups["EndPoint"].Value,
                        EquipmentCode = match.Groups["EquipCode"].Value,
                        FlightNumber = match.Groups["FltNum"].Value.Trim(),
                        NumberOfStops = match.Groups["NumStops"].Value.Trim() == "" ? 0 : Convert.ToInt32(match.Groups["NumStops"].Value),
                        AvailabilitySponsoredFlight = match.Groups["PricingOptionLine"].Value == "SP"
                    };

                    if (match.Groups["CodeShareInd"].Value.Trim() == "@")
                    {
                        flight.CodeShareOperator = new Vendor() { Code = "Yes" };
                    }

                    fareWithFlights.FareFlights.Add(flight);
                }
            }

            // The last fare is added even when it has no flights, unlike fares closed inside the
            // loop.
            if (fareWithFlights.FareFlights != null)
            {
                flights.Add(fareWithFlights);
            }

            return flights;
        }
    }
}
