using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Shared.Resources;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// A helper class in end-to-end application to convert date and time formats used for Admitted Patients.
    /// </summary>
    public class DateTimeConverter
    {
        #region Supported formats

        // Arranged in/by most commonly used/expected
        private static readonly string[] PossibleDateFormats =
        {
            // Short dates with time
            "ddMMM",        // 02MAY
            "ddMMMHHmm",    // 02MAY1355
            "yyyyMMdd",     // 20051203
            "yyyyMMddHHmm", // 200512031355
            // Long dates without time
            "ddMMMyy",      // 02MAY09
            "ddMMMyyyy",     // 02MAY2009
            // Long dates with time
            "ddMMMyyHHmm",  // 02MAY091355
            "ddMMyyyy",       // 02052009 for DOB
            "ddMMyyyyHHmm",     // 020520091355
            "ddMMMyyyyHHmm",  // 02MAY20091355
            "ddMMyy",       // 020509 for DOB
            "ddMMyyHHmm",   // 0205091355
            // Accomodate PatientRetrieval Service
            "yyyyMMddTHHmm", // 20130312T0000
        };

        #endregion Supported formats

        #region Date Time Constants

        /// <summary>
        /// Lazily created caches; creation is not locked, so two threads may both build them.
        /// </summary>
        private static CultureInfo _DTCI;
        private static Dictionary<string, int> _monthNameToInt;
        private static Dictionary<int, string> _monthIntToName;

        public static CultureInfo DTCI
        {
            get
            {
                if (_DTCI == null) _DTCI = new CultureInfo("en-US");
                return _DTCI;
            }
        }

        public static Dictionary<string, int> MonthNameToInt
        {
            get
            {
                if (_monthNameToInt == null)
                {
                    _monthNameToInt = new Dictionary<string, int>();
                    _monthNameToInt.Add("JANUARY", 1);
                    _monthNameToInt.Add("FEBRUARY", 2);
                    _monthNameToInt.Add("MARCH", 3);
                    _monthNameToInt.Add("APRIL", 4);
                    _monthNameToInt.Add("MAY", 5);
                    _monthNameToInt.Add("JUNE", 6);
                    _monthNameToInt.Add("JULY", 7);
                    _monthNameToInt.Add("AUGUST", 8);
                    _monthNameToInt.Add("SEPTEMBER", 9);
                    _monthNameToInt.Add("OCTOBER", 10);
                    _monthNameToInt.Add("NOVEMBER", 11);
                    _monthNameToInt.Add("DECEMBER", 12);
                }
                return _monthNameToInt;
            }
        }

        public static Dictionary<int, string> MonthIntToName
        {
            get
            {
                if (_monthIntToName == null)
                {
                    _monthIntToName = new Dictionary<int, string>();
                    _monthIntToName.Add(1, "JANUARY");
                    _monthIntToName.Add(2, "FEBRUARY");
                    _monthIntToName.Add(3, "MARCH");
                    _monthIntToName.Add(4, "APRIL");
                    _monthIntToName.Add(5, "MAY");
                    _monthIntToName.Add(6, "JUNE");
                    _monthIntToName.Add(7, "JULY");
                    _monthIntToName.Add(8, "AUGUST");
                    _monthIntToName.Add(9, "SEPTEMBER");
                    _monthIntToName.Add(10, "OCTOBER");
                    _monthIntToName.Add(11, "NOVEMBER");
                    _monthIntToName.Add(12, "DECEMBER");
                }

                return _monthIntToName;
            }
        }

        #endregion Date Time Constants

        #region Conversion methods

        /// <summary>
        /// Converts a 12-hour end time to 24-hour first, then applies the same day change as the
        /// overload below.
        /// </summary>
        public static DateTime CalculateEndDateTimeFromStartDateTime(string startDateText, string dayChangeText, string endTimeText, string endTimeIndicator)
        {
            endTimeText = Convert12HrTimeTo24hrTime(endTimeText, endTimeIndicator);

            return CalculateEndDateTimeFromStartDateTime(startDateText, dayChangeText, endTimeText);
        }

        public static DateTime CalculateEndDateTimeFromStartDateTime(string startDateText, string dayChangeText, string endTimeText)
        {
            // Pads to four digits so "930" becomes "0930" and matches the HHmm formats.
            endTimeText = FilterNonDigitsOutOfTime(endTimeText);
            dayChangeText = dayChangeText.Trim();

            DateTime result;
            var startDateAndEndTime = string.Format("{0}{1}", startDateText, endTimeText);
            // On a failed parse result stays DateTime.MinValue and the day change is skipped; an
            // empty day change returns the parsed date unchanged.
            if (DateTime.TryParseExact(startDateAndEndTime, PossibleDateFormats, DTCI, DateTimeStyles.None, out result) && !string.IsNullOrEmpty(dayChangeText))
            {
                // Only -1 to +2 days is accepted; for example 02MAY and 1355 with day change 1
                // gives 03 May 13:55. Non-numeric text throws from Convert.
                var dayChange = Convert.ToInt32(dayChangeText);
                if (dayChange < -1 || dayChange > 2) throw new FormatException(string.Format("Day change of '{0}' is not supported.", dayChange));

                result = result.AddDays(dayChange);
            }

            return result;
        }

        public static DateTime ConvertLongHostFormat(string longFormatDateOnly, string matchingTime = "")
        {
            if (string.IsNullOrEmpty(longFormatDateOnly)) { return System.DateTime.Now; }

            matchingTime = FilterNonDigitsOutOfTime(matchingTime);
            // hostDate must be yyyyMMdd; an empty date returns the current time rather than
            // MinValue.
            return System.DateTime.ParseExact(longFormatDateOnly + matchingTime.PadLeft(4, '0'), "yyyyMMddHHmm", DTCI);
        }

        /// <summary>
        /// Converts the host format.
        /// </summary>
        /// <param name="hostDate">The host date.</param>
        /// <param name="matchingTime">The matching time.</param>
        /// <param name="calculateIfDateInFuture">The calculateIfDateInFuture flag - Calculates additional year *IF* date is in the future and dates not factual.</param>
        ///         E.g. 3 of 04Sep16 - Would better be 3 of 04Sep Year?Sep as ReferredEndDateTime not factual yet. - Would then default to same year. Caters for testing Years.
        /// <param name="calculatingDOB">The flag determining if this is for DateOfBirth - Assumes new CultureInfo("en-US").</param>
        /// <returns></returns>
        public static DateTime ConvertHostFormat(string hostDate, string matchingTime, bool calculateIfDateInFuture = false, bool calculatingDOB = false)
        {
            try
            {
                // A time without a date gives today's date at that time.
                if (string.IsNullOrEmpty(hostDate) && !string.IsNullOrEmpty(matchingTime)) { return ConvertTimeOnly(matchingTime);}

                if (string.IsNullOrEmpty(hostDate)) { return System.DateTime.MinValue;}

                matchingTime = FilterNonDigitsOutOfTime(matchingTime);
                // 2400 cannot be parsed by HH, so it becomes 23:59 on the same day.
                if (matchingTime == "2400") { matchingTime = "2359"; }

                // Nomatchs, Nominations and soon to be admitted patients should be able to enter into the future.
                var cultureInfo = DTCI;
                if (calculatingDOB)
                {
                    // Setting the DTCI to new CultureInfo("en-US").
                    // As we are calculating DOB - We want to calculate the DOB to the max possible date (To Include newborn).
                    cultureInfo = new CultureInfo("en-US");

                    // We have to set the Two-Digit year max to next year.
                    // So two-digit years up to next year will be in the 2000s, anything later will be in the 1900s.

                    // NB: This only works if the date we are calculating is DD-mm(m)-YY. (When time is set it DOESN'T factor in the yy as year - So we still work with hostDate and matchingTime combined).
                    cultureInfo.Calendar.TwoDigitYearMax = System.DateTime.Now.AddYears(1).Year;
                }
                
                DateTime result;
                // Formats are tried against the date and time joined, so "02MAY" plus "1355"
                // matches ddMMMHHmm.
                if (!System.DateTime.TryParseExact(string.Format("{0}{1}", hostDate, matchingTime), PossibleDateFormats, cultureInfo, DateTimeStyles.None, out result))
                {
                    // The date could not be converted assuming year 2000 as the default, set the large year and try again.
                    var setToFutureYear = System.DateTime.Now.AddYears(1);
                    // Take only the leading 5bytes, the remaining DDMMM are used
                    if (hostDate.Length > 5) { hostDate = hostDate.Substring(0, 5); }

                    // Retries as ddMMMyy plus time using next year's two-digit year, for dates
                    // such as 29FEB that are valid only in some years.
                    if (!System.DateTime.TryParseExact(string.Format("{0}{1}{2}", hostDate, setToFutureYear.ToString("yy"), matchingTime), PossibleDateFormats, cultureInfo, DateTimeStyles.None, out result))
                    {
                        throw new FormatException(string.Format("Unable to determine Date Time Format from {0}-{1}", hostDate, matchingTime));
                    }
                }

                // We know this is a future date. If it appears to be older than 10days in the past, then we must be dealing with a next year time entry. 
                // Do not modify infants date to next year as this is the result that is expected by the EndToEnd Tests - Older times in a previous scenario.
                if (calculateIfDateInFuture && hostDate.Length == 5 && DateTime.Compare(result, DateTime.Today.AddDays(-10)) == -1) result = result.AddYears(1);

                return result;
            }
            catch (Exception)
            {
                // Any failure, including the FormatException above, is reported as MinValue, never
                // thrown.
                return System.DateTime.MinValue;
            }
        }

        public static DateTime ConvertHostFormat(string hostDate, string matchingTime, string timeIndicator, bool calculateIfDateInFuture = true)
        {
            matchingTime = Convert12HrTimeTo24hrTime(matchingTime, timeIndicator);
            return ConvertHostFormat(hostDate, matchingTime, calculateIfDateInFuture, false);
        }

        /// <summary>
        /// Converts the host format.
        /// </summary>
        /// <param name="hostDateAndTime">24hour time ddMMMHHmm separated by a T</param>
        /// <param name="calculateIfDateInFuture">Should additional year be calculated *IF* it is in the future.</param>
        /// <returns>Date</returns>
        public static DateTime ConvertHostFormat(string hostDateAndTime, bool calculateIfDateInFuture = false)
        {
            if (string.IsNullOrEmpty(hostDateAndTime)) { return System.DateTime.MinValue; }

            string[] hostDateAndTimeSplit = hostDateAndTime.Split('T');
            // A five-character date part such as "02MAY" gets the current year prefixed, giving
            // "2024-02MAY" for TryParse.
            if (hostDateAndTimeSplit[0].Length == 5)
            {
                hostDateAndTime = string.Format("{0}-{1}", System.DateTime.Now.Year, hostDateAndTime);
            }

            DateTime result = default (DateTime);
            if (DateTime.TryParse(hostDateAndTime, out result))
            {
                // We know this is a future date. If it appears to be older than 10days in the past, then we must be dealing with a next year time entry. 
                // Do not modify infants date to next year as this is the result that is expected by the EndToEnd Tests - Older times in a previous scenario.
                if (calculateIfDateInFuture && hostDateAndTimeSplit[0].Length == 5 && DateTime.Compare(result, DateTime.Today.AddDays(-10)) == -1) result = result.AddYears(1);

                return result;
            }

            // This runs after the year may have been prefixed, so a five-character date can no
            // longer match these formats.
            if (DateTime.TryParseExact(hostDateAndTime, PossibleDateFormats, DTCI, DateTimeStyles.None, out result))
            {
                return result;
            }

            // Unparseable text returns the current time, not MinValue.
            return System.DateTime.Now;
        }

        public static DateTime ConvertHostFormatWithDateTimeOffset(string hostDateAndTime, bool calculateIfDateInFuture = false)
        {
            if (string.IsNullOrEmpty(hostDateAndTime)) { return System.DateTime.MinValue; }

            string[] hostDateAndTimeSplit = hostDateAndTime.Split('T');
            if (hostDateAndTimeSplit[0].Length == 5)
            {
                hostDateAndTime = string.Format("{0}-{1}", System.DateTime.Now.Year, hostDateAndTime);
            }

            DateTimeOffset resultOffset;
            if (DateTimeOffset.TryParse(hostDateAndTime, out resultOffset))
            {
                // We know this is a future date. If it appears to be older than 10days in the past, then we must be dealing with a next year time entry. 
                // Do not modify infants date to next year as this is the result that is expected by the EndToEnd Tests - Older times in a previous scenario.
                if (calculateIfDateInFuture && hostDateAndTimeSplit[0].Length == 5 && DateTime.Compare(resultOffset.DateTime, DateTime.Today.AddDays(-10)) == -1) resultOffset = resultOffset.AddYears(1);

                // Returns the offset's clock time; the offset itself is dropped.
                return resultOffset.DateTime;
            }

            return System.DateTime.Now;
        }

        /// <summary>
        /// Convert the string with a format to DateTime
        /// </summary>
        /// <param name="strToConvert">date time string</param>
        /// <param name="format">pre-determined format</param>
        /// <returns></returns>
        public static DateTime ConvertSpecificFormat(string strToConvert, string format)
        {
            if (string.IsNullOrEmpty(strToConvert)) { return DateTime.MinValue; }

            return DateTime.ParseExact(strToConvert, format, DTCI);
        }

        /// <summary>
        /// Converts time ("hhmm" or "hh:mm") to datetime.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public static DateTime ConvertTimeOnly(string time)
        {
            time = FilterNonDigitsOutOfTime(time);
            return DateTime.ParseExact(time, "HHmm", DTCI);
        }

        public static DateTime ConvertTimeOnly(string time, string timeIndicator) 
        {
            time = Convert12HrTimeTo24hrTime(time, timeIndicator);
            return ConvertTimeOnly(time);
        }

        /// <summary>
        /// Calculates the time span from total minutes.
        /// </summary>
        /// <param name="times">The list of times e.g. 525 hrs, 1805 hrs.</param>
        /// <returns></returns>
        public static TimeSpan CalculateTimeSpanFromTotalMinutes(List<string> times)
        {
            int hours = 0, minutes = 0;
            int temphours = 0, tempminutes = 0;

            times.ForEach(time =>
            {
                // Times are hhmm text: for example "525" is 5 h 25 m, and "45" is 45 minutes.
                if (time.Length <= 2)
                {
                    tempminutes = Convert.ToInt32(time);
                    temphours = 0;
                }
                else
                {
                    tempminutes = Convert.ToInt32(time.Substring(time.Length - 2));
                    temphours = Convert.ToInt32(time.Substring(0, time.Length - 2));
                }

                hours = hours + temphours;
                minutes = minutes + tempminutes;
            });

            // Carries whole hours from the summed minutes: 25 + 05 minutes stays 30, 50 + 30
            // becomes 1 h 20 m.
            while (minutes >= 60)
            {
                hours++;
                minutes = minutes - 60;
            }

            return new TimeSpan(hours, minutes, 0);
        }

        /// <summary>
        /// Calculates the number of days between two dates.
        /// </summary>
        /// <param name="firstDate">The first date.</param>
        /// <param name="secondDate">The second date.</param>
        /// <returns></returns>
        public static int CalculateNumberOfDaysBetweenTwoDates(DateTime firstDate, DateTime secondDate)
        {
            return firstDate.Date.Subtract(secondDate.Date).Days;
        }

        /// <summary>
        /// Calculates the time span between two dates.
        /// </summary>
        /// <param name="firstDate">The first date.</param>
        /// <param name="secondDate">The second date.</param>
        /// <returns></returns>
        public static TimeSpan CalculateTimeSpanBetweenTwoDates(DateTime firstDate, DateTime secondDate)
        {
            var diff = firstDate - secondDate;
            // Drops fractions of a second from the difference.
            return new TimeSpan(diff.Days, diff.Hours, diff.Minutes, diff.Seconds);
        }

        public static DateTime GetDateOfBirth(string nameRemark)
        {
            if (string.IsNullOrEmpty(nameRemark)) { return DateTime.MinValue; }

            var match = Regex.Match(nameRemark, RegularExpressions.DateOfBirth);
            if (match.Success) 
            {
                var day = match.Groups["Day"].Value.PadLeft(2, '0');
                var month = match.Groups["Month"].Value;
                // A four-digit year keeps only its last two digits so it parses as ddMMMyy with
                // the DOB cutoff; a missing year leaves ddMMM.
                var year = match.Groups["Year"].Success ? match.Groups["Year"].Length == 4 ? match.Groups["Year"].ToString().Substring(2) : match.Groups["Year"].Value : string.Empty;

                return ConvertHostFormat(string.Format("{0}{1}{2}", day, month, year), string.Empty, false, true);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Gets the date time from string where the the string has qualified date and time from host
        /// or For details e.g. 18NOV1800-25NOV1000
        /// if not return default(DateTime).
        /// </summary>
        /// <param name="stringToSearch">The string to search.</param>
        /// <returns></returns>
        public static DateTime GetDateTimeFromString(string stringToSearch)
        {
            return GetDateTimeFromString(stringToSearch, false);
        }

        public static DateTime GetDateTimeFromString(string stringToSearch, bool calculateIfDateInFuture)
        {
            if (string.IsNullOrEmpty(stringToSearch)) { return default(DateTime); }

            var pattern = RegularExpressions.QualifiedDate;
            var detailedPattern = RegularExpressions.DetailedTime;
            var qualifiedDateMatch = Regex.Match(stringToSearch, pattern);
            var detailedDateMatch = Regex.Matches(stringToSearch, detailedPattern);
            if (qualifiedDateMatch.Success || detailedDateMatch.Count > 0)
            {
                var dateText = qualifiedDateMatch.Success ? qualifiedDateMatch.Value : string.Empty;

                var timeText = string.Empty;
                if (detailedDateMatch.Count > 0) 
                {
                    // A match with a full time is preferred over earlier matches that hold only
                    // parts.
                    var matchingFullTimes = from Match x in detailedDateMatch
                                            where x.Groups["FullTime"].Success
                                            select x;
                    if (matchingFullTimes.Count() > 0) 
                    {
                        timeText = matchingFullTimes.First().Groups["FullTime"].Value;
                    }
                    else 
                    {
                        var possibleMatches = detailedDateMatch[0];
                        if (possibleMatches.Groups["FullTime"].Success)
                        {
                            timeText = possibleMatches.Groups["FullTime"].Value;
                        }
                        else if (possibleMatches.Groups["Hours"].Success)
                        {
                            timeText = string.Format("{0}{1}", possibleMatches.Groups["Hours"].Value, possibleMatches.Groups["Mins"].Value);
                        }
                        else if (possibleMatches.Groups["TimeIndicator"].Success)
                        {
                            timeText = Convert12HrTimeTo24hrTime(possibleMatches.Groups["Time"].Value, possibleMatches.Groups["TimeIndicator"].Value);
                        }
                    }
                }

                return DateTimeConverter.ConvertHostFormat(dateText, timeText, calculateIfDateInFuture);
            }

            return default(DateTime);
        }

        /// <summary>
        /// Converts the 12 hr time to 24hr time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="timeIndicator">The time indicator.</param>
        /// <returns></returns>
        public static string Convert12HrTimeTo24hrTime(string time, string timeIndicator)
        {
            time = time.Trim();
            if (!string.IsNullOrEmpty(timeIndicator?.Trim()))
            {
                // A bare hour such as "9" becomes "900", then "0900" after padding.
                if (time.Length == 1 || time.Length == 2) time += "00";
                DateTime dateTime;
                time = FilterNonDigitsOutOfTime(time);
                // Indicators must match exactly; an unknown one gives the current time.
                switch (timeIndicator)
                {
                    case "A":
                    case "AM":
                    case "M":
                        // "hh" only accepts 01 to 12, so "0000" with AM throws a FormatException.
                        dateTime = DateTime.ParseExact(time + "AM", "hhmmtt", DTCI);
                        break;
                    case "P":
                    case "PM":
                    case "N":
                        dateTime = DateTime.ParseExact(time + "PM", "hhmmtt", DTCI);
                        break;
                    default:
                        dateTime = DateTime.Now;
                        break;
                }

                time = dateTime.ToString("HHmm");
            }

            return time;
        }

        /// <summary>
        /// Converts the 12 hr time to 24hr time.
        /// </summary>
        /// <param name="timeIncludingIndicator">The time including indicator e.g. AM or PM or following A, M, P</param>
        /// <returns>String representation</returns>
        public static string Convert12HrTimeTo24hrTime(string timeIncludingIndicator)
        {
            // Single letters come after AM and PM in the alternation so that "PM" is not matched
            // as "P".
            var match = Regex.Match(timeIncludingIndicator, @"(?<Time>\d*)(?<TimeIndicator>(AM|PM|A|P|N|M))");
            if (match.Success)
            {
                return Convert12HrTimeTo24hrTime(match.Groups["Time"].Value, match.Groups["TimeIndicator"].Value);
            }

            return timeIncludingIndicator;
        }

        // Removes anything except digits, then pads with zeroes to 4 digits.
        /// <summary>
        /// Filters the non digits out of time and pads on left with '0'
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public static string FilterNonDigitsOutOfTime(string time)
        {
            // Longer input is not cut down: "12:305" gives "12305".
            return Regex.Replace(time, @"\D", string.Empty).PadLeft(4, '0');
        }

        /// <summary>
        /// Calculates the day change based on the dayChgInd is '-', then negate the dayChgNum, else if '+','#',"|" leave as is and if '*','2' multiple by 2.
        /// </summary>
        /// <param name="dayChgInd">The day CHG ind.</param>
        /// <param name="dayChgNum">The day CHG num.</param>
        /// <returns></returns>
        public static int CalculateDayChange(string dayChgInd, string dayChgNum = "")
        {
            // "<" and "¥" are treated as "-" and "+" with dayChgNum kept; this skips the
            // empty-number defaults below, so an empty number then throws in Convert.
            if (dayChgInd == "<") dayChgInd = "-";
            else if (dayChgInd == "¥") dayChgInd = "+";

            // NdayChgNum may be empty (look for the previous days events). 
            else if (string.IsNullOrEmpty(dayChgNum))
            {
                if (dayChgInd == "-") dayChgNum = "1";
                if (dayChgInd == "+" || dayChgInd == "#" || dayChgInd == "|") { dayChgInd = "+"; dayChgNum = "1"; }
                if (dayChgInd == "*" || dayChgInd == "2") { dayChgInd = "+"; dayChgNum = "2"; }
            }

            // For example "-" with "2" gives -2; "+" with "3" gives 3; any other indicator gives
            // 0.
            if (dayChgInd == "-") return Convert.ToInt32(string.Format("{0}{1}", dayChgInd, dayChgNum));
            else if (dayChgInd == "+") return Convert.ToInt32(dayChgNum);
            else return 0;
        }
        #endregion
    }
}
