/*
 * Turns the latest Smartpoint terminal screen into flight objects for three kinds of display:
 * timetable, availability and fare shopping. Each method reads the host's last response, writes it
 * to the raw transaction log when logging is on, then matches it against regular expressions
 * fetched by name from configuration. Each match goes to shared, Galileo or Apollo helper methods.
 * Only the timetable reader pages by itself, sending MD entries; the other two parse just the
 * screen already shown. Shopping output without the «BOOK» marker goes to host-specific parsers
 * instead.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Comms;
using Pelvirio.ApplicationFramework.GDS.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FilePathUtils = Pelvirio.ApplicationFramework.Shared.Helpers.FilePathUtils;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    internal static class GetFlightsSmartpoint
    {
        #region Timetable
        /// <summary>
        /// Reads up to NumPages timetable screens, starting with the one already displayed, and
        /// gathers every flight into one response; a NumPages of zero or less returns an empty
        /// response without reading the screen.
        /// </summary>
        public static AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages)
        {
            AvailOrTimetableResponse availResponse = new AvailOrTimetableResponse();
            // Galileo header values, kept across matches and pages so each flight line is dated by
            // the most recent header seen before it.
            string RequestDate = string.Empty;
            string UntilDate = string.Empty;
            int PageCounter = 0;
            // Passed by ref to the flight handlers so numbering starts at 1 and carries on across
            // pages instead of restarting on each one.
            int FlightCounter = 1;
            string prevResponse = string.Empty;
            while (PageCounter < NumPages)
            {
                string ttOutput = DesktopAPI.GetLastResponseFromSmartpoint();
                var failCount = 5;
                // After an MD entry the screen may still show the echoed MD or the same page as
                // before; wait 2 seconds and re-read, at most 5 times (about 10 seconds), then
                // parse whatever is there.
                while ((ttOutput.StartsWith(">MD\r\n") || ttOutput == prevResponse) && failCount > 0)
                {
                    System.Threading.Thread.Sleep(2000);
                    ttOutput = DesktopAPI.GetLastResponseFromSmartpoint();
                    failCount--;
                }
                prevResponse = ttOutput;
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Raw, $"Decoder-TimeTable-Page{PageCounter}", ttOutput);
                }
                // Forcing PageCounter to NumPages ends the loop after this page and keeps the MD
                // at the bottom from being sent.
                if (ttOutput.Contains("END OF DISPLAY") || ttOutput.Contains("NO MORE LATER FLIGHTS")) { PageCounter = NumPages; }
                // The Galileo pattern is tried first; if it matches nowhere on the page, the
                // Apollo pattern is used, and its matches carry no separate date header.
                bool IsGalileo = Regex.IsMatch(ttOutput, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TimeTable"));
                MatchCollection mc = IsGalileo ?
                    Regex.Matches(ttOutput, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TimeTable")) :
                    Regex.Matches(ttOutput, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TimeTableApollo"));
                foreach (Match m in mc)
                {
                    if (IsGalileo)
                    {
                        // A match with RequestDate is a header line and adds no flight; it only
                        // sets the dates for the flight lines that follow.
                        if (m.Groups["RequestDate"].Success)
                        {
                            RequestDate = m.Groups["RequestDate"].Value;
                            UntilDate = m.Groups["UntilDate"].Value;
                        }
                        else
                        {
                            availResponse.AvailOrTTFlights.Add(GetFlightsGalileo.HandleGalileoTimetableFlight(m, RequestDate, UntilDate, ref FlightCounter));
                        }
                    }
                    else
                    {
                        availResponse.AvailOrTTFlights.Add(GetFlightsApollo.HandleApolloTimetableFlight(m, ref FlightCounter));
                    }
                }
                PageCounter += 1;
                // Scroll only when another page will be read, so the host is not left a page ahead
                // of what was parsed.
                if (PageCounter < NumPages) DesktopAPI.SendEntryToSmartpoint("MD");
            }
            return availResponse;
        }
        #endregion Timetable

        #region Availability
        /// <summary>
        /// Parses only the availability screen currently shown; NumPages is not used.
        /// </summary>
        public static AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages)
        {

            AvailOrTimetableResponse availResponse = new AvailOrTimetableResponse();
            string theOutput = DesktopAPI.GetLastResponseFromSmartpoint();
            if (GDSConnector.TransactionLoggingOn)
            {
                FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Raw, "Decoder-Availability", theOutput);
            }
            // Date state shared by ref with HandleAvailabilityNormalFlight, which can update it
            // from one flight line to the next.
            string prevRequestDay = string.Empty, prevRequestDate = string.Empty, yearAsString = string.Empty, tempRequestDate = string.Empty;
            int flightCounter = 1;
            // Get the date of the request first
            foreach (Match m in Regex.Matches(theOutput, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityRequestDetails")))
            {
                // If several matches carry a RequestDate, the last one wins; the day is taken from
                // its first two characters.
                if (m.Groups["RequestDate"].Success)
                {
                    prevRequestDate = m.Groups["RequestDate"].Value;
                    tempRequestDate = prevRequestDate;
                    prevRequestDay = prevRequestDate.Substring(0, 2);
                    yearAsString = tempRequestDate.Substring(0, 2);
                }
            }

            // Now check to determine what's being displayed for availability.
            MatchCollection matches = Regex.Matches(theOutput, ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilitySmartpoint"));
            // The older Travelport_Availability pattern is used only when the Smartpoint pattern
            // finds no line at all.
            if (matches.Count > 0)
            {
                foreach (Match m in matches)
                {
                    // A continuation line of extra booking classes belongs to the flight parsed
                    // just before it; if no flight has been parsed yet, it is dropped.
                    if (m.Groups["AddClasses"].Success)
                    {
                        if (availResponse.AvailOrTTFlights.Count > 0)
                        {
                            var moreClasses = GetFlightsCommon.HandleAvailabilityAdditionalClasses(m);
                            // The cast below expects that flight's CustomProperties to hold a
                            // List<string> under AvailClasses.
                            availResponse.AvailOrTTFlights.Last().AvailabilityAdditionalClassesEntryHasBeenMade = true;
                            ((List<string>)availResponse.AvailOrTTFlights.Last().CustomProperties["AvailClasses"]).AddRange(moreClasses);
                        }
                    }
                    else if (m.Groups["LinkOperatedBy"].Success)
                    {
                        // An operated-by line flags the preceding flight as a codeshare; the
                        // operator is recorded only as the marker code Yes.
                        availResponse.AvailOrTTFlights.Last().CodeShareOperator = new Vendor { Code = "Yes" };
                    }
                    else
                    {
                        var newFlight = GetFlightsCommon.HandleAvailabilityNormalFlight(m, ref tempRequestDate, ref yearAsString, ref prevRequestDate, ref prevRequestDay, ref flightCounter);
                        // In this format a CurrentNumber above 910 marks a sponsored flight, so
                        // 911 does and 910 does not.
                        if (newFlight.CurrentNumber > 910) { newFlight.AvailabilitySponsoredFlight = true; }
                        availResponse.AvailOrTTFlights.Add(newFlight);
                    }
                }
            }
            else
            {
                foreach (Match m in Regex.Matches(theOutput, ZENMETRAConfigHelper.RegExFromSOA("Travelport_Availability")))
                {
                    if (m.Groups["AddClasses"].Success)
                    {
                        if (availResponse.AvailOrTTFlights.Count > 0)
                        {
                            var moreClasses = GetFlightsCommon.HandleAvailabilityAdditionalClasses(m);
                            availResponse.AvailOrTTFlights.Last().AvailabilityAdditionalClassesEntryHasBeenMade = true;
                            ((List<string>)availResponse.AvailOrTTFlights.Last().CustomProperties["AvailClasses"]).AddRange(moreClasses);
                        }
                    }
                    else if (m.Groups["LinkOperatedBy"].Success)
                    {
                        availResponse.AvailOrTTFlights.Last().CodeShareOperator = new Vendor { Code = "Yes" };
                    }
                    else
                    {
                        var newFlight = GetFlightsCommon.HandleAvailabilityNormalFlight(m, ref tempRequestDate, ref yearAsString, ref prevRequestDate, ref prevRequestDay, ref flightCounter);
                        // In this format the cut-off is 10: a CurrentNumber of 11 marks a
                        // sponsored flight, 10 does not.
                        if (newFlight.CurrentNumber > 10) { newFlight.AvailabilitySponsoredFlight = true; }
                        availResponse.AvailOrTTFlights.Add(newFlight);
                    }
                }
            }
            // Class decoding runs once, after all lines, including added classes, have been
            // attached to their flights.
            AvailabilityClassesHelper.DecodeAvailabilityClassesExtended(availResponse.AvailOrTTFlights);
            return availResponse;
        }
        #endregion Availability

        #region BFS
        /// <summary>
        /// Returns one FareWithFlights per fare option, each holding the option's price, fare type
        /// and the flights listed under it.
        /// </summary>
        public static List<FareWithFlights> GetFlightsFromShopping()
        {
            List<FareWithFlights> fwfL = new List<FareWithFlights>();
            string responseFromHost = DesktopAPI.GetLastResponseFromSmartpoint();
            if (GDSConnector.TransactionLoggingOn)
            {
                FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Raw, "Decoder-Shopping", responseFromHost);
            }
            // The «BOOK» marker identifies the Smartpoint shopping layout parsed here; other
            // output falls through to the host-specific parsers below.
            if (responseFromHost.Contains("«BOOK»"))
            {
                FareWithFlights fwf = new FareWithFlights();
                MatchCollection matchFirstRegEx = Regex.Matches(responseFromHost, ZENMETRAConfigHelper.RegExFromSOA("Travelport_ShoppingSmartpoint"), RegexOptions.Singleline);

                // Set from each price line and copied to every flight below it until the next
                // price line.
                bool isPro = false;

                foreach (Match m in matchFirstRegEx)
                {
                    if (m.Groups["Value"].Success) // This is a cost.
                    {
                        // A price line starts a new option, so the option being built is stored
                        // first, but only if it already has flights.
                        if (fwf.FareFlights != null && fwf.FareFlights.Count > 0) // Is it the first parse, or not?
                        {
                            fwfL.Add(fwf);
                        }
                        fwf = new FareWithFlights(); // reset it (on the first run of these, it shouldn't do anything)
                        fwf.FarePrice = new Money { AmountAsString = m.Groups["Value"].Value, Currency = m.Groups["Currency"].Value };
                        fwf.FareType = (m.Groups["FareType"].Success ? m.Groups["FareType"].Value : "");
                        // An asterisk in place of the option number marks the whole option as
                        // sponsored.
                        isPro = m.Groups["OptionCounter"].Value == "*";
                        fwf.FareFlights = new List<Flight>(); // reset it here.
                    }
                    else // This is a flight line, so parse out the data needed.
                    {
                        // Arrival day offset taken from DayChgInd; the end time is built on the
                        // departure date and shifted by it, so a 2200 departure arriving at 0600
                        // with an offset of 1 lands on the next day.
                        int dayChange = DateTimeConverter.CalculateDayChange(m.Groups["DayChgInd"].Value, string.Empty);

                        // Each time uses the ConvertHostFormat overload that takes a time-of-day
                        // part when that group is not blank, and the shorter one otherwise.
                        Flight currentFlight = new Flight
                        {
                            StartDateTime = (string.IsNullOrEmpty(m.Groups["StartTimeOfDay"].Value.Trim()) ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["StartTime"].Value, true) : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["StartTime"].Value, m.Groups["StartTimeOfDay"].Value, true)),
                            StartPoint = m.Groups["DepPoint"].Value,
                            Vendor = new Vendor() { Code = m.Groups["Vendor"].Value },
                            BookingClass = m.Groups["Class"].Value,
                            EndDateTime = (string.IsNullOrEmpty(m.Groups["EndTimeOfDay"].Value.Trim()) ? DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["EndTime"].Value, true).AddDays(dayChange) : DateTimeConverter.ConvertHostFormat(m.Groups["StartDate"].Value, m.Groups["EndTime"].Value, m.Groups["EndTimeOfDay"].Value, true).AddDays(dayChange)),
                            EndDayChange = dayChange,
                            EndPoint = m.Groups["EndPoint"].Value,
                            EquipmentCode = m.Groups["EquipCode"].Value,
                            FlightNumber = m.Groups["FltNum"].Value.Trim(),
                            NumberOfStops = m.Groups["NumStops"].Value.Trim() == "" ? 0 : Convert.ToInt32(m.Groups["NumStops"].Value),
                            IsLowCostFlight = m.Groups["LowCostInd"].Value.Trim() == "#" ? true : false,
                            AvailabilitySponsoredFlight = isPro
                        };

                        // An @ marks a codeshare; as in availability, only the marker code Yes is
                        // stored.
                        if (m.Groups["CodeShareInd"].Value.Trim() == "@")
                        {
                            currentFlight.CodeShareOperator = new Vendor { Code = "Yes" };
                        }
                        fwf.FareFlights.Add(currentFlight);
                    }
                }
                // The last option is added after the loop, since no later price line comes to
                // store it.
                if (fwf.FareFlights != null) // Shouldn't just be adding nothing
                {
                    fwfL.Add(fwf);
                }
                return fwfL;
            }
            // The current host decides whether the Apollo or Galileo shopping parser reads the
            // screen.
            if (GDSConnector.CurrentHostIsApollo)
            {
                fwfL = GetFlightsApollo.GetFlightsFromShopping();
            }
            else
            {
                fwfL = GetFlightsGalileo.GetFlightsFromShopping();
            }
            return fwfL;
        }
        #endregion BFS
    }

}
