/*
 * Turns regex matches of availability display lines into Flight objects, and adds in-flight meals,
 * service codes and comments from a structured service response to flight legs.
 * HandleAvailabilityNormalFlight is called once per matched line. Its ref arguments carry the
 * running request date, the day and a group counter from one line to the next, so the caller must
 * keep them between calls and pass lines in display order. It attaches the classes found by
 * HandleAvailabilityAdditionalClasses. GetServiceRequest and GetFlightInfoRequest send a
 * structured entry and then read the reply from GDSCache's last structured response, and
 * GetFlightServices consumes such a reply.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using Pelvirio.ApplicationFramework.Models.Comparers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    /// <summary>
    /// Stateless static helpers, except for the cached availability pattern shared by every caller
    /// in the process.
    /// </summary>
    public class GetFlightsCommon
    {
        /// <summary>
        /// Holds the regex applied to each availability indicator; it is loaded on first use and
        /// reused afterwards.
        /// </summary>
        private static string _availRegexTouse;

        public static string AvailRegexToUse
        {
            get
            {
                // Null or empty both trigger a reload from configuration, so assigning an empty
                // string makes the next read fetch the configured pattern again.
                if (string.IsNullOrEmpty(_availRegexTouse))
                {
                    _availRegexTouse = ZENMETRAConfigHelper.RegExFromSOA("Travelport_AvailabilityAvailableClasses");
                }
                return _availRegexTouse;
            }
            set
            {
                _availRegexTouse = value;
            }
        }

        internal static List<string> HandleAvailabilityAdditionalClasses(Match match)
        {
            var availableClasses = new List<string>();

            // Without any availability indicators, every captured class counts as available.
            // Otherwise each indicator capture is paired by index with the Class capture at the
            // same position, so Class must have at least as many captures as AvailInd.
            if (!match.Groups["AvailInd"].Success && match.Groups["Class"].Success)
            {
                foreach (var capture in match.Groups["Class"].Captures)
                    availableClasses.Add(capture.ToString());
            }
            else
            {
                for (int i = 0; i < match.Groups["AvailInd"].Captures.Count; i++)
                {
                    if (Regex.Match(match.Groups["AvailInd"].Captures[i].Value, AvailRegexToUse).Success)
                    {
                        availableClasses.Add(match.Groups["Class"].Captures[i].Value);
                    }
                }
            }
            return availableClasses;
        }

        /// <summary>
        /// Builds one Flight from a display line. When the line shows a new departure day, the ref
        /// date state is moved to the matching date before the times are converted. groupCounter
        /// grows only for lines that have a departure point.
        /// </summary>
        internal static Flight HandleAvailabilityNormalFlight(Match match, ref string currentRequestDate, ref string currentRequestDay, ref string originalRequestDate, ref string originalRequestDay, ref int groupCounter)
        {
            if (match.Groups["DepDay"].Success)
            {
                // Pads the day to two digits, so "5" becomes "05" and can be compared with the
                // "dd" format used below.
                string newDay = match.Groups["DepDay"].Value.PadLeft(2, '0');
                if (currentRequestDay != newDay)
                {
                    // Returning to the originally requested day restores that date directly
                    // instead of searching for it.
                    if (newDay == originalRequestDay)
                    {
                        currentRequestDate = originalRequestDate;
                    }
                    else
                    {
                        // Steps forward one day at a time, five times at most, until the day of
                        // the month matches. For example, from day 30 of a 31-day month, a newDay
                        // of "02" is reached on the third step.
                        bool foundOK = false;
                        int retries = 0;
                        DateTime oldDate = DateTimeConverter.ConvertHostFormat(currentRequestDate, string.Empty, true);
                        while ((!foundOK) && retries <= 4)
                        {
                            oldDate = oldDate.AddDays(1);
                            if (oldDate.ToString("dd") == newDay)
                            {
                                foundOK = true;
                            }
                            retries++;
                        }
                        // Forward search failed, so it repeats the five-step search backwards from
                        // the current date. If neither search matches, oldDate is left five days
                        // earlier and that value is still stored.
                        if (!foundOK)
                        {
                            retries = 0;
                            oldDate = DateTimeConverter.ConvertHostFormat(currentRequestDate, string.Empty, true);
                            while ((!foundOK) && retries <= 4)
                            {
                                oldDate = oldDate.AddDays(-1);
                                if (oldDate.ToString("dd") == newDay)
                                {
                                    foundOK = true;
                                }
                                retries++;
                            }
                        }
                        // Written back in ddMMMyy, the same host format that ConvertHostFormat
                        // parses on the next line.
                        currentRequestDate = oldDate.ToString("ddMMMyy");
                    }
                    currentRequestDay = newDay;
                }
            }
            // The day-change indicator is added to the arrival time only, so an arrival after
            // midnight falls on the following date.
            int dayChange = DateTimeConverter.CalculateDayChange(match.Groups["DayChgInd"].Value, string.Empty);
            string journeyTime = match.Groups["JrnyTime"].Success ? match.Groups["JrnyTime"].Value.Trim() : string.Empty;
            // OrigNumber takes the counter before it is incremented. Lines with a blank departure
            // point get 0 and leave the counter unchanged. A blank NumStops means 0 stops. A
            // journey time such as "0215" becomes 2 hours 15 minutes, while "----" or an empty
            // value gives a zero TimeSpan.
            var newFlight = new Flight
            {
                CurrentNumber = Convert.ToInt32(match.Groups["LineNumber"].Value),
                OrigNumber = !string.IsNullOrEmpty(match.Groups["DepPoint"].Value.Trim()) ? groupCounter++ : 0,
                StartDateTime = string.IsNullOrEmpty(match.Groups["StartTimeOfDay"].Value.Trim()) ?
                    DateTimeConverter.ConvertHostFormat(currentRequestDate, match.Groups["StartTime"].Value, true) :
                    DateTimeConverter.ConvertHostFormat(currentRequestDate, match.Groups["StartTime"].Value, match.Groups["StartTimeOfDay"].Value, true),
                StartPoint = match.Groups["DepPoint"].Value,
                Vendor = new Vendor { Code = match.Groups["Vendor"].Value },
                EndDateTime = string.IsNullOrEmpty(match.Groups["EndTimeOfDay"].Value.Trim()) ?
                    DateTimeConverter.ConvertHostFormat(currentRequestDate, match.Groups["EndTime"].Value, true).AddDays(dayChange) :
                    DateTimeConverter.ConvertHostFormat(currentRequestDate, match.Groups["EndTime"].Value, match.Groups["EndTimeOfDay"].Value, true).AddDays(dayChange),
                EndDayChange = dayChange,
                EndPoint = match.Groups["EndPoint"].Value,
                EquipmentCode = match.Groups["EquipCode"].Value,
                FlightNumber = match.Groups["FltNum"].Value,
                NumberOfStops = match.Groups["NumStops"].Value == " " ? 0 : Convert.ToInt32(match.Groups["NumStops"].Value),
                TotalJourneyTime = (journeyTime == "----" || string.IsNullOrEmpty(journeyTime)) ? new TimeSpan() : new TimeSpan(Convert.ToInt32(journeyTime.Substring(0, 2)), Convert.ToInt32(journeyTime.Substring(2)), 0),
                AvailabilityFlightCancelled = match.Groups["FltXLD"].Success,
            };
            // An "@" marks a code share. The operator's code is set to the literal "Yes" as a
            // flag, not to a carrier code.
            if (match.Groups["CodeShareInd"].Value.Trim() == "@")
            {
                newFlight.CodeShareOperator = new Vendor { Code = "Yes" };
            }

            //build the class matches of available based on the selling class of the current leg
            newFlight.CustomProperties = new Dictionary<string, object> {
                {"AvailClasses", HandleAvailabilityAdditionalClasses(match)} };
            return newFlight;
        }

        /// <summary>
        /// Removes duplicates as judged by FlightComparer and drops past flights. It then fills one
        /// fragment per remaining flight and wraps all fragments in the outline template as a
        /// single request.
        /// </summary>
        internal static XDocument GetServiceRequest(List<Flight> returnFlights)
        {
            var distinctFlights = returnFlights.Distinct(new FlightComparer());

            var serviceRequest = new StringBuilder();
            
            distinctFlights.Where(flt => !flt.IsPast).ToList().ForEach(item => 
            {
                serviceRequest.AppendFormat(XMLQueriesStandard.FlightServiceEachFlight, 
                    item.Vendor.Code, 
                    item.FlightNumber,
                    item.StartDateTime.ToString("yyyyMMdd"),
                    item.StartPoint,
                    item.EndPoint,
                    item.BookingClass);
            });
            // The reply is not returned by the send call; it is read afterwards from the cache,
            // which the send is expected to have refreshed.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.FlightServiceOutline, serviceRequest));
            return GDSCache.LastStructuredResponse.RawResponse;
        }

        /// <summary>
        /// Sends one flight-information entry built from carrier, route, flight number and
        /// departure date, and returns the reply from the cache.
        /// </summary>
        internal static XDocument GetFlightInfoRequest(Flight currentFlight)
        {
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.FlightInfo, 
                currentFlight.Vendor.Code, 
                currentFlight.StartPoint, 
                currentFlight.EndPoint, 
                currentFlight.FlightNumber, 
                currentFlight.StartDateTime.ToString("yyyyMMdd")));
            return GDSCache.LastStructuredResponse.RawResponse;
        }

        /// <summary>
        /// For each leg, only response elements whose start and end cities equal the leg's points
        /// are used.
        /// </summary>
        internal static void GetFlightServices(List<FlightLeg> flightLegs, XDocument svcResp)
        {
            foreach (var item in flightLegs)
            {
                var mealinfo = from omfd in svcResp.Descendants("InFltLegData")
                               where omfd.Element("StartCity").Value == item.StartPoint && omfd.Element("EndCity").Value == item.EndPoint
                               select omfd.Element("Meals");

                // A service code has no cities of its own. It is assigned to the nearest
                // InFltLegData sibling before it, and Last() throws if no such sibling exists.
                var codeinfo = from ifsc in svcResp.Descendants("InFltServiceCode")
                               where ifsc.ElementsBeforeSelf("InFltLegData").Last().Element("StartCity").Value == item.StartPoint &&
                                     ifsc.ElementsBeforeSelf("InFltLegData").Last().Element("EndCity").Value == item.EndPoint
                               select ifsc;

                var serviceinfo = from ifcd in svcResp.Descendants("CommentInfo")
                                  where ifcd.Element("StartCity").Value == item.StartPoint && ifcd.Element("EndCity").Value == item.EndPoint
                                  select ifcd;

                foreach (var meal in mealinfo)
                {
                    //add the meal codes if it has some
                    if (!string.IsNullOrEmpty(meal.Value))
                    {
                        // Each character is a separate meal code, so "BL" yields the codes B and
                        // L. Codes the list already contains, by FlightMeal's equality, are
                        // skipped.
                        var mealarr = meal.Value.ToCharArray();
                        foreach (var mealitem in mealarr)
                        {
                            var newmeal = new FlightMeal { Code = mealitem.ToString() };
                            if (!item.FlightMeals.Contains(newmeal))
                            {
                                item.FlightMeals.Add(newmeal);
                            }
                        }
                    }
                }

                foreach (var code in codeinfo)
                {
                    var newcode = code.Element("Code").Value;

                    // Unlike meals, service codes are added with no duplicate check.
                    item.FlightServices.Add(new FlightService { Code = newcode });
                }
                foreach (var serviceinfoitem in serviceinfo)
                {
                    item.FlightComments.Add(new FlightComment
                    {
                        CommentID = serviceinfoitem.Element("InfoID").Value,
                        CommentText = serviceinfoitem.Element("InfoTxt").Value
                    });
                }
            }
        }
    }
}
