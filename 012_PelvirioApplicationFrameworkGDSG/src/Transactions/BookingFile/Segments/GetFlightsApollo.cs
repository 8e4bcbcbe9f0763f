/*
 * Builds flight data from host replies. It splits a booked flight into legs by matching an XML
 * reply against a supplementary flight-info reply, and looks up leg mileages with a cryptic entry.
 * It also reads timetable, availability and shopping screens into Flight objects, using regular
 * expressions fetched from configuration. Leg building fills currentFlight.FlightLegs, which
 * GetMileage then reads, so legs must exist before mileage is requested. The timetable and
 * availability readers parse each page and send a move-down entry for the next, numbering flights
 * through a counter passed by reference so numbering runs on across pages. Cryptic entries go
 * through GDSConnector.SendCrypticEntry and are read back from GDSCache.LastCrypticResponse.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    internal static class GetFlightsApollo
    {
        #region Flight Leg Info

        /// <summary>
        /// Adds legs to currentFlight.FlightLegs and never replaces legs already there. Detailed
        /// legs are kept only when the XML reply holds the flight and each of its legs is found in
        /// the supplementary reply. If the flight is missing, the supplementary reply is empty or
        /// any leg fails to match, one leg copied from the flight itself is added instead.
        /// </summary>
        public static void GetFlightLegs(Flight currentFlight, XDocument ServiceResp)
        {
            // A FltData block counts as this flight when its first AirV, FltNum and StartDt values
            // equal the flight's vendor code, number and start date as yyyyMMdd (for example
            // 20231010). The first InFltLegData sibling after the block must also start at the
            // flight's StartPoint. The query is lazy, so the filter runs again each time elements
            // is enumerated.
            IEnumerable<XElement> elements = ServiceResp.Descendants("FltData")
                   .Where(cfsi => cfsi.Descendants("AirV").First().Value == currentFlight.Vendor.Code
                   && cfsi.Descendants("FltNum").First().Value == currentFlight.FlightNumber
                   && cfsi.Descendants("StartDt").First().Value == currentFlight.StartDateTime.ToString("yyyyMMdd")
                   && cfsi.ElementsAfterSelf("InFltLegData").First().Element("StartCity").Value == currentFlight.StartPoint);
            if (elements.Any())
            {
                // For each matching block, its legs are the next NumLegs InFltLegData siblings
                // after it; with NumLegs 2, the first two following InFltLegData elements are
                // taken. This is evaluated only when the loops below enumerate it.
                IEnumerable<IEnumerable<XElement>> flightLegs = elements.Select(
                    ifld => ifld.ElementsAfterSelf("InFltLegData")
                    .Take(Convert.ToInt32(ifld.Element("NumLegs").Value)));
                // The supplementary reply is fetched once per call and searched again for every
                // leg below.
                XDocument SuppInfoResp = GetFlightsCommon.GetFlightInfoRequest(currentFlight);
                // If the supplementary reply has no items, the whole flight is added as one leg,
                // as in the branch below.
                int legsBefore = currentFlight.FlightLegs.Count;
                // Set when any leg lacks a departure or an arrival item; all detailed legs added
                // by this call are then discarded after the loop.
                bool legUnmatched = false;
                if (SuppInfoResp.Descendants("FltInfo").Descendants("ItemAry").Descendants("Item").Any())
                {
                    foreach (IEnumerable<XElement> fl in flightLegs)
                    {
                        foreach (XElement il in fl)
                        {
                            // Last City - A
                            //  First City - D

                            // Check each leg exists in the Flight info responses
                            string startCity = il.Element("StartCity").Value;
                            string endCity = il.Element("EndCity").Value;
                            // The departure item for a leg is the first Item anywhere in the
                            // supplementary reply with DataBlkInd C, StartEndInd D and the leg's
                            // start city. If a city appears more than once, only its first such
                            // item is used.
                            XElement il_start =
                                SuppInfoResp.Descendants("Item")
                                .Where(item => item.Element("DataBlkInd").Value == "C"
                                    && item.Element("CityQual").Element("StartEndInd").Value == "D"
                                    && item.Element("CityQual").Element("City").Value == startCity).FirstOrDefault();
                            if (il_start != null)
                            {
                                // Departure date, time and meal indicator are read from the
                                // StartQual of the departure item.
                                XElement st_start = il_start.Element("CityQual").Element("StartQual");
                                // The arrival item is found the same way, with StartEndInd A and
                                // the leg's end city, and its EndQual supplies the arrival date
                                // and time. For a leg SYD to ADL, SYD must appear as a D item and
                                // ADL as an A item.
                                XElement il_end = SuppInfoResp.Descendants("Item")
                                    .Where(item => item.Element("DataBlkInd").Value == "C"
                                        && item.Element("CityQual").Element("StartEndInd").Value == "A"
                                        && item.Element("CityQual").Element("City").Value == endCity).FirstOrDefault();
                                if (il_end != null)
                                {
                                    XElement st_end = il_end.Element("CityQual").Element("EndQual");
                                    // Carrier, number, class, code-share operator and status come
                                    // from the whole flight, and times and meal from the
                                    // supplementary items. Terminals, equipment and journey time
                                    // come from the leg's own InFltLegData. The meal list holds a
                                    // single entry, taken from the departure item only.
                                    FlightLeg newFlightLeg = new FlightLeg
                                    {
                                        FlightMeals = new List<FlightMeal> { new FlightMeal { Code = st_start.Element("MealInd").Value } },
                                        Vendor = currentFlight.Vendor,
                                        FlightNumber = currentFlight.FlightNumber,
                                        BookingClass = currentFlight.BookingClass,
                                        StartDateTime = DateTimeConverter.ConvertHostFormat(st_start.Element("Dt").Value, st_start.Element("Tm").Value, false, false),
                                        StartPoint = startCity,
                                        EndDateTime = DateTimeConverter.ConvertHostFormat(st_end.Element("Dt").Value, st_end.Element("Tm").Value, false, false),
                                        EndPoint = endCity,
                                        StartPointTerminal = il.Element("StTerm").Value,
                                        EndPointTerminal = il.Element("EndTerm").Value,
                                        EquipmentCode = il.Element("Equip").Value,
                                        LegJourneyTime = DateTimeConverter.CalculateTimeSpanFromTotalMinutes(new List<string> { il.Element("JrnyTm").Value }),
                                        CodeShareOperator = currentFlight.CodeShareOperator,
                                        Status = currentFlight.Status
                                    };



                                    // Legs are added as soon as they match, so they may still be
                                    // removed if a later leg fails.
                                    currentFlight.FlightLegs.Add(newFlightLeg);
                                }
                                else //AAA-BBB only
                                {
                                    // An unmatched leg makes the flight fall back to a single
                                    // whole-flight leg, added once after the loop.
                                    legUnmatched = true;
                                }
                            }
                            else //AAA-BBB only
                            {
                                legUnmatched = true;
                            }
                        }
                    }
                    if (legUnmatched)
                    {
                        // Only legs added by this call are removed. With one leg already present
                        // and two detailed legs added, legsBefore is 1 and RemoveRange(1, 2) keeps
                        // the original leg before the whole-flight leg is appended.
                        currentFlight.FlightLegs.RemoveRange(legsBefore, currentFlight.FlightLegs.Count - legsBefore);
                        AddCurrentFlightAsLeg(currentFlight);
                    }
                }
                else //AAA-BBB only
                {
                    // Without supplementary items there is no leg detail to match, so the flight
                    // becomes one leg.
                    AddCurrentFlightAsLeg(currentFlight);
                }
            }
            else //AAA-BBB only
            {
                // The flight is absent from the XML reply, so it becomes one leg.
                AddCurrentFlightAsLeg(currentFlight);
            }
        }

        /// <summary>
        /// Builds one leg spanning the whole flight from its own endpoints, times, terminals and
        /// equipment. Unlike detailed legs, it carries EndDayChange but no meals or journey time.
        /// </summary>
        private static void AddCurrentFlightAsLeg(Flight currentFlight)
        {
            FlightLeg fl = new FlightLeg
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
                Status = currentFlight.Status
                                   };

            currentFlight.FlightLegs.Add(fl);
        }

        #endregion

        #region Mileage
        /*
         {Apollo Decode}
        [MILEAGE [001] [022] [TOTAL]
        [SYD ]  567  ADL   567                          567

        Galileo:
        MILEAGE [001] [024] [043] [053] [081] [TOTAL]
        [ACC ]  798  BCN  1370  BSL   568  ATH  1383  DUB  2159 TYO  5478  2984
         */
        public static void GetMileage(Flight currentFlight)
        {
            // With no legs there is no route to send, so no host entry is made.
            if (!currentFlight.FlightLegs.Any()) { return; }

            // The route is the first leg's start followed by every leg's end, so legs SYD-ADL and
            // ADL-PER give $LMSYD/ADL/PER. This relies on each leg starting where the previous one
            // ends.
            StringBuilder mileReq = new StringBuilder("$LM");
            mileReq.Append(currentFlight.FlightLegs.First().StartPoint);
            currentFlight.FlightLegs.ForEach(fl =>
            {
                mileReq.Append("/" + fl.EndPoint);
            });
            GDSConnector.SendCrypticEntry(mileReq.ToString(), true, true);

            // Each match of the configured mileage pattern is paired with a leg by position, so
            // the first match gives the first leg's mileage.
            MatchCollection matches = Regex.Matches(GDSCache.LastCrypticResponse.ToString(),
                ZENMETRAConfigHelper.RegExFromSOA("Travelport_MileageResponse"), RegexOptions.Multiline);
            if (matches.Count > 0)
            {
                for (int i = 0; i < currentFlight.FlightLegs.Count; i++)
                {
                    // Legs beyond the number of matches, or whose Mileage group is empty, keep
                    // their existing mileage. A non-numeric group makes Convert.ToInt32 throw.
                    if (i < matches.Count && !string.IsNullOrEmpty(matches[i].Groups["Mileage"].Value))
                    {
                        currentFlight.FlightLegs[i].Mileage = Convert.ToInt32(matches[i].Groups["Mileage"].Value);
                    }
                }
            }
        }
        #endregion

        #region TimeTable
        //*FA TLVMEL/23MAR*DL40,78*DL33,52
        public static Models.General.AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages)
        {
            // Reads up to NumPages timetable pages, starting from the screen already on display. A
            // NumPages of zero or less returns an empty result without any host entry.
            Models.General.AvailOrTimetableResponse fc = new Models.General.AvailOrTimetableResponse();

            HostTransactions ht = new HostTransactions();
            // groupCounter counts pages read. groupsCounter numbers flights from 1 across all
            // pages through the ref parameter of HandleApolloTimetableFlight.
            int groupCounter = 0;
            int groupsCounter = 1;
            var resp = ht.RetrieveLastScreenResponse();
            while (groupCounter < NumPages)
            {
                // Decoder startup recording data capture
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Decoder, string.Format("Decoder-TimeTable-Page{0}", groupCounter), resp);
                }

                // The final page is still parsed, but setting the counter to NumPages ends the
                // loop afterwards and keeps MD from being sent.
                if (resp.Contains("NO MORE LATER FLIGHTS"))
                {
                    groupCounter = NumPages;
                }

                Regex startRegEx = new Regex(ZENMETRAConfigHelper.RegExFromSOA("Travelport_TimeTableApollo"));
                MatchCollection matches = startRegEx.Matches(resp);
                foreach (Match match in matches)
                {
                    // Each match of the configured timetable pattern becomes one Flight, in screen
                    // order.
                    Flight f = HandleApolloTimetableFlight(match, ref groupsCounter);
                    fc.AvailOrTTFlights.Add(f);
                }
                groupCounter++;
                if (groupCounter < NumPages)
                {
                    // MD moves down one page, and its reply becomes the text parsed on the next
                    // pass.
                    GDSConnector.SendCrypticEntry("MD", true, false);
                    resp = GDSCache.LastCrypticResponse.ToString();
                }
            }

            return fc;
        }

        /*  
        G CHCPER
        CCY-C CHENNAI          SRT-H PRTH                 R-1
 23OCT  TUE  47.90

            A<SN  PERTH TO  SENAI  A0 D22  OC CODESHARE   21:20 11:20+1            SQ  1 D1 W# E            223

        *FA TLVMEL/23MAR*DL40,78*DL33,52

        Galileo:
         SYD-IOE-SYD 56Y 278/7A 065 T3 DXB W2A/B TS 56Y 279/7A 089 T3 IOE W6A/C F1A/C A380 19:25 19:10+2                0   000
        10/09/23                                   16:15 15:45  DYXN                                             #220  E  105
         */
        internal static Flight HandleApolloTimetableFlight(Match match, ref int groupCounter)
        {
            // Days of operation become a seven-character string from Monday to Sunday, with Y
            // where the day's group holds its letter: groups M, blank, W, blank, F, blank, blank
            // give YNYNYNN. OrigNumber takes the shared counter and advances it only when the line
            // has a departure point; a blank one gets 0 and leaves the counter unchanged. Dates
            // stay at DateTime's default when the month groups did not match.
            Flight flight = new Flight()
            {
                CustomProperties = new Dictionary<string, Object>()
                {
                    ["FlightFrequency"] = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                        match.Groups["Mon"].Value == "M" ? "Y" : "N", match.Groups["Tue"].Value == "T" ? "Y" : "N",
                        match.Groups["Wed"].Value == "W" ? "Y" : "N", match.Groups["Thu"].Value == "T" ? "Y" : "N",
                        match.Groups["Fri"].Value == "F" ? "Y" : "N", match.Groups["Sat"].Value == "S" ? "Y" : "N",
                        match.Groups["Sun"].Value == "S" ? "Y" : "N")
                },
                OrigNumber = string.IsNullOrEmpty(match.Groups["DepPoint"].Value.Trim()) ? 0 : groupCounter++,
                StartDateTime = !match.Groups["StartMth"].Success ? default(DateTime) :
                    DateTimeConverter.ConvertHostFormat(match.Groups["StartDate"].Value,
                    match.Groups["StartTime"].Value, match.Groups["StartTimeOfDay"].Value, true),
                StartPoint = match.Groups["DepPoint"].Value,
                Vendor = new Vendor { Code = match.Groups["Vendor"].Value },
                // blank if not a CodeShare flight
                CodeShareOperator = new Vendor
                {
                    Code = match.Groups["CodeShareInd"].Value.Trim() == "*" ? "Yes" : ""
                },
                EndDateTime = !match.Groups["EndMth"].Success ? default(DateTime) :
                    DateTimeConverter.ConvertHostFormat(match.Groups["EndDate"].Value,
                    match.Groups["EndTime"].Value, match.Groups["EndTimeOfDay"].Value, true),
                EndDayChange = DateTimeConverter.CalculateDayChange(match.Groups["EndDayChgInd"].Value, string.Empty),
                EndPoint = match.Groups["EndPoint"].Value,
                EquipmentCode = match.Groups["EquipCode"].Value,
                FlightNumber = match.Groups["FltNum"].Value,
                NumberOfStops = Convert.ToInt32(match.Groups["NumStops"].Value),
                StartDayChange = DateTimeConverter.CalculateDayChange(match.Groups["StartDayChgInd"].Value, string.Empty)
            };

            // CodeShareOperator is always created; its code is Yes only when the indicator is an
            // asterisk. CurrentNumber is not set for timetable flights.
            return flight;
        }
        #endregion

        #region Availability
        /// <summary>
        /// Reads up to NumPages availability pages from the screen on display. Each page's flights
        /// are added once their classes are decoded and, where needed, refreshed by a follow-up
        /// entry per flight.
        /// </summary>
        public static Models.General.AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages)
        {
            Models.General.AvailOrTimetableResponse fc = new Models.General.AvailOrTimetableResponse();

            HostTransactions ht = new HostTransactions();
            // Flight-line dates are relative to the latest request-date line. Until one is parsed,
            // today's date is used, and the value carries over to later pages and follow-up
            // replies.
            DateTime currentRequestStartDate = DateTime.Now;
            // Default move-down entry, replaced by whatever text the configured move-down pattern
            // finds on each page.
            string availMoveDownCommand = "A*";
            int groupCounter = 0;
            int groupsCounter = 1;
            string resp = ht.RetrieveLastScreenResponse();
            while (groupCounter < NumPages)
            {
                // Decoder startup recording data capture
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Decoder, string.Format("Decoder-Availability-Page{0}", groupCounter), resp);
                }

                List<Flight> flightsInPage = new List<Flight>();
                // As with the timetable, the final page is still parsed and then ends the loop.
                if (resp.Contains("NO MORE LATER FLIGHTS"))
                {
                    groupCounter = NumPages;
                }

                var matchCommand = Regex.Match(resp, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityMoveDownCommandApollo"));
                if (matchCommand.Success)
                {
                    availMoveDownCommand = matchCommand.Value;
                }

                MatchCollection matches = Regex.Matches(resp,
                    ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityApollo"));

                foreach (Match match in matches)
                {
                    // Each match is one of three kinds, told apart by which group succeeded: a
                    // request date, an additional-classes line or a main flight line.
                    if (match.Groups["RequestDate"].Success)
                    {
                        currentRequestStartDate = DateTimeConverter.ConvertHostFormat(
                            match.Groups["RequestDate"].Value, string.Empty, true, false);
                    }
                    else if (match.Groups["AddClasses"].Success)
                    {
                        // Additional classes belong to the flight parsed just before them, and a
                        // classes line before any flight on the page is dropped. The cast relies
                        // on AvailClasses holding the List<string> that HandleNormalFlight stores.
                        if (flightsInPage.Count > 0)
                        {
                            List<string> addClasses = GetFlightsCommon.HandleAvailabilityAdditionalClasses(match);
                            flightsInPage.Last().AvailabilityAdditionalClassesEntryHasBeenMade = true;
                            ((List<string>)flightsInPage.Last().CustomProperties["AvailClasses"]).AddRange(addClasses);
                        }
                    }
                    else
                    {
                        Flight f = HandleNormalFlight(match, currentRequestStartDate, ref groupsCounter);
                        flightsInPage.Add(f);
                    }
                }

                // Decode Availability Classes on the masked elements and re-scan the results to fill in any missing classes.
                AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(flightsInPage);

                // Count is read on each pass. Flights are only replaced in place, never added or
                // removed, so indexes stay stable.
                for (int i = 0; i < flightsInPage.Count(); i++)
                {
                    var flight = flightsInPage.ElementAt(i);
                    // Flights that already got an additional-classes line, on the first scan or
                    // from an earlier follow-up reply, need no extra entry.
                    if (flight.AvailabilityAdditionalClassesEntryHasBeenMade) { continue; }

                    // As on Galileo, this is true when the decoded cabins hold no "Economy".
                    bool springResult = flight.CustomProperties.Count > 0 && flight.CustomProperties.All(cp => cp.Value.ToString() != "Economy");

                    if (springResult)
                    {
                        // Only run when we have flights that have unmatched classes on the previous scrape
                        // has to be run one by one because the command A*C0L can only accept a number from 1 to 9
                        string availFollowClassChange = $"A*C0{flight.CurrentNumber}";
                        GDSConnector.SendCrypticEntry(availFollowClassChange, true, false);
                        // Re-process the set
                        int origMatchFlight = i;
                        // The follow-up reply is parsed with the same pattern and the same three
                        // kinds of line as the page itself.
                        foreach (Match match in Regex.Matches(GDSCache.LastCrypticResponse.ToString(),
                                     ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityApollo")))
                        {
                            if (match.Groups["RequestDate"].Success)
                            {
                                currentRequestStartDate = DateTimeConverter.ConvertHostFormat(
                                    match.Groups["RequestDate"].Value, string.Empty, true, false);
                            }
                            else if (match.Groups["AddClasses"].Success)
                            {
                                // Classes go to the flight of the latest main line in this reply,
                                // or to flight i if none has appeared yet. They also mark that
                                // flight so the outer loop skips it when it gets there.
                                List<string> addClasses = GetFlightsCommon.HandleAvailabilityAdditionalClasses(match);
                                // origMatchFlight starts at the flight the entry was made for and
                                // is moved by a main flight line.
                                flightsInPage[origMatchFlight].AvailabilityAdditionalClassesEntryHasBeenMade = true;
                                ((List<string>)flightsInPage[origMatchFlight].CustomProperties["AvailClasses"]).AddRange(addClasses);
                            }
                            else
                            {
                                // A main line here replaces the page's flight with the same line
                                // number and keeps the old equipment code and journey time. When
                                // the line has a departure point, the re-parse advances
                                // groupsCounter again, so the replacement gets a new OrigNumber.
                                Flight followOnMainFlight =
                                    HandleNormalFlight(match, currentRequestStartDate, ref groupsCounter);
                                origMatchFlight = flightsInPage.FindIndex(
                                    pf => pf.CurrentNumber == followOnMainFlight.CurrentNumber);
                                followOnMainFlight.EquipmentCode = flightsInPage[origMatchFlight].EquipmentCode;
                                followOnMainFlight.TotalJourneyTime = flightsInPage[origMatchFlight].TotalJourneyTime;
                                flightsInPage[origMatchFlight] = followOnMainFlight;
                            }
                        }
                    }
                }

                // Decoding runs again so classes added or replaced by follow-up replies are
                // decoded before the page joins the result.
                AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(flightsInPage);
                groupCounter++;
                fc.AvailOrTTFlights.AddRange(flightsInPage);
                if (groupCounter < NumPages)
                {
                    // The move-down entry is the one found on this page, or the previous one if
                    // this page had none.
                    GDSConnector.SendCrypticEntry(availMoveDownCommand, true, false);
                    resp = GDSCache.LastCrypticResponse.ToString();
                }
            }

            return fc;
        }

        /// <summary>
        /// Builds a Flight from a main availability line. Dates are requestStartDate moved by the
        /// day-change indicators, formatted as ddMMMyy and combined with the line's times.
        /// groupCounter supplies OrigNumber and advances only for lines with a departure point.
        /// </summary>
        private static Flight HandleNormalFlight(Match match, DateTime requestStartDate, ref int groupCounter)
        {
            // NB Availability will not give you a time change in SSR/CAIRO vs Toronto (probably due to the way that it 
            // reports the time). 
            int startDate = DateTimeConverter.CalculateDayChange(match.Groups["StartDayChgInd"].Value, string.Empty);
            int endDate = DateTimeConverter.CalculateDayChange(match.Groups["EndDayChgInd"].Value, string.Empty);
            DateTime startTime = requestStartDate.AddDays(startDate);
            DateTime endTime = requestStartDate.AddDays(endDate);
            // Journey time is left-padded to five characters so hours and minutes sit at fixed
            // positions. For example, 2:35 becomes 02:35: hours come from characters 0-1 and
            // minutes from character 3 on, giving a TimeSpan of 2 h 35 min. A missing group gives
            // a zero TimeSpan.
            string journeyTime = match.Groups["JrnyTime"].Success
                ? match.Groups["JrnyTime"].Value.Trim().PadLeft(5, '0')
                : string.Empty;

            // NumberOfStops is 0 only when the group is exactly one space; any other value must be
            // numeric. AvailClasses starts with the classes on the main line and can grow with
            // later additional-classes lines.
            Flight flight = new Flight
            {
                OrigNumber = string.IsNullOrEmpty(match.Groups["DepPoint"].Value.Trim()) ? 0 : groupCounter++,
                CurrentNumber = Convert.ToInt32(match.Groups["LineNumber"].Value),
                StartDateTime = DateTimeConverter.ConvertHostFormat(startTime.ToString("ddMMMyy"),
                    match.Groups["StartTime"].Value, match.Groups["StartTimeOfDay"].Value, true),
                StartPoint = match.Groups["DepPoint"].Value,
                Vendor = new Vendor { Code = match.Groups["Vendor"].Value },
                // blank if not a CodeShare flight
                CodeShareOperator = new Vendor
                {
                    Code = match.Groups["CodeShareInd"].Value.Trim() == "*" ? "Yes" : ""
                },
                EndDateTime = DateTimeConverter.ConvertHostFormat(endTime.ToString("ddMMMyy"),
                    match.Groups["EndTime"].Value, match.Groups["EndTimeOfDay"].Value, true),
                EndDayChange = endDate,
                StartDayChange = startDate,
                EndPoint = match.Groups["EndPoint"].Value,
                EquipmentCode = match.Groups["EquipCode"].Value,
                FlightNumber = match.Groups["FltNum"].Value,
                NumberOfStops = match.Groups["NumStops"].Value == " "
                    ? 0
                    : Convert.ToInt32(match.Groups["NumStops"].Value),
                TotalJourneyTime = journeyTime.Length > 0
                    ? new TimeSpan(Convert.ToInt32(journeyTime.Substring(0, 2)), Convert.ToInt32(journeyTime.Substring(3)), 0)
                    : new TimeSpan(),
                CustomProperties = new Dictionary<string, Object>()
                {
                    {"AvailClasses", GetFlightsCommon.HandleAvailabilityAdditionalClasses(match)}
                }
            };
            return flight;
        }
        #endregion

        #region Shopping
        /// <summary>
        /// Sends MT and groups the reply's lines into fares, each fare line followed by the flight
        /// lines priced under it.
        /// </summary>
        public static List<FareWithFlights> GetFlightsFromShopping()
        {
            List<FareWithFlights> returnList = new List<FareWithFlights>();

            GDSConnector.SendCrypticEntry("MT", true, true);
            CrypticResponse cr = GDSCache.LastCrypticResponse;
            #region Logging
            // Decoder startup recording data capture
            if (GDSConnector.TransactionLoggingOn)
            {
                FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Decoder, "Decoder-Shopping", cr.RawResponse);
            }
            #endregion


            // Holds the fare being filled until the next fare line replaces it.
            FareWithFlights currentFare = new FareWithFlights();
            MatchCollection matches = Regex.Matches(cr.ToString(),
                ZENMETRAConfigHelper.RegExFromSOA("Travelport_ShoppingApollo"));
            foreach (Match match in matches)
            {
                // A fare line closes the previous fare, which is kept only if it holds at least
                // one flight.
                if (match.Groups["Value"].Success)
                {
                    if ((currentFare.FareFlights != null) && (currentFare.FareFlights.Count > 0))
                    {
                        returnList.Add(currentFare);
                    }

                    // Price amount and currency are kept as raw text, and fare type is empty when
                    // its group did not match.
                    currentFare = new FareWithFlights();
                    currentFare.FarePrice = new Money
                    {
                        AmountAsString = match.Groups["Value"].Value,
                        Currency = match.Groups["Currency"].Value
                    };
                    currentFare.FareType = match.Groups["FareType"].Success ? match.Groups["FareType"].Value : "";
                    currentFare.FareFlights = new List<Flight>();
                }
                else
                {
                    // Both dates start from the line's StartDate; an end day change of 1 puts the
                    // arrival one day after that date.
                    int endDate = DateTimeConverter.CalculateDayChange(match.Groups["EndDayChgInd"].Value, string.Empty);
                    int startDate = DateTimeConverter.CalculateDayChange(match.Groups["StartDayChgInd"].Value, string.Empty);

                    // Here a code share is marked by @, not by the asterisk used on timetable and
                    // availability screens. A stop count that is blank after trimming gives 0.
                    currentFare.FareFlights.Add(new Flight
                    {
                        StartDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["StartDate"].Value,
                            match.Groups["StartTime"].Value, match.Groups["StartTimeOfDay"].Value, true)
                            .AddDays(startDate),
                        StartPoint = match.Groups["DepPoint"].Value,
                        Vendor = new Vendor { Code = match.Groups["Vendor"].Value },
                        BookingClass = match.Groups["Class"].Value,
                        // blank if not a CodeShare flight
                        CodeShareOperator = new Vendor
                        {
                            Code = match.Groups["CodeShareInd"].Value.Trim() == "@" ? "Yes" : ""
                        },
                        EndDateTime = DateTimeConverter.ConvertHostFormat(match.Groups["StartDate"].Value,
                            match.Groups["EndTime"].Value, match.Groups["EndTimeOfDay"].Value, true)
                            .AddDays(endDate),
                        EndDayChange = endDate,
                        StartDayChange = startDate,
                        EndPoint = match.Groups["EndPoint"].Value,
                        EquipmentCode = match.Groups["EquipCode"].Value,
                        FlightNumber = match.Groups["FltNum"].Value.Trim(),
                        NumberOfStops = match.Groups["NumStops"].Value.Trim() == ""
                            ? 0
                            : Convert.ToInt32(match.Groups["NumStops"].Value)
                    });
                }
            }
            // Unlike earlier fares, the last fare is added whenever its flight list exists, even
            // if it is empty.
            if (currentFare.FareFlights != null)
            {
                returnList.Add(currentFare);
            }

            return returnList;
        }
        #endregion
    }
}
