/*
 * Models a flight segment whose start and end texts drive both an IATA airport code object and an
 * Amtrak station object, which are rebuilt on every assignment. Day change and open status are
 * computed on first read and kept until they are set. The flight number is normalised on each
 * read, and several obsolete members only pass through to EndPointIATA.
 */
using System;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    public class FlightBasic : Segment
    {
        /// <summary>
        /// Null until EndDayChange is first read or set.
        /// </summary>
        private int? _endDayChange;
        private string _endPoint;

        private string _flightNumber;

        /// <summary>
        /// Null until IsOpen is first read or set.
        /// </summary>
        private bool? _isOpen;

        private string _startPoint;

        #region Properties

        private string AAASummary
        {
            get
            {
                // Origin number 3, vendor code XX, flight 12, 5 March 14:30, CPH to SYD in class Y
                // give "S3: XX12 05MAR 14:30 CPHSYD Y". The start and end points run together, and
                // the month name comes from the current culture, upper-cased.
                return string.Format(
                        "S{0}: {1}{2} {3} {4}{5} {6}", OrigNumber, Vendor.Code, FlightNumber,
                        StartDateTime.ToString("ddMMM HH:mm").ToUpper(), StartPoint, EndPoint, BookingClass);
            }
        }

        public bool AvailabilityAdditionalClassesEntryHasBeenMade { get; set; }
        public bool AvailabilitySponsoredFlight { get; set; }
        public bool AvailabilityFlightCancelled { get; set; }
        public string BookingClass { get; set; }
        public System.DateTime EndDateTime { get; set; }

        public int EndDayChange
        {
            get
            {
                if (!_endDayChange.HasValue)
                {
                    // Only calendar dates are compared, so 22:00 on 10 March to 06:00 on 11 March
                    // gives 1, and an unset end time gives 0. The result is kept, so later date
                    // changes do not alter it unless a value is set.
                    _endDayChange = EndDateTime != DateTime.MinValue ? (EndDateTime.Date - StartDateTime.Date).Days : 0;
                }
                return _endDayChange ?? 0;
            }

            set { _endDayChange = value; }
        }

        public string EndDayChangeInText
        {
            get
            {
                // A change of 0 shows nothing, positive values get a plus sign ("+1"), and
                // negative values keep their own minus ("-1").
                if (EndDayChange == 0)
                {
                    return string.Empty;
                }
                if (EndDayChange > 0)
                {
                    return string.Format("+{0}", EndDayChange);
                }
                return string.Format("{0}", EndDayChange);
            }
        }

        public string EndPoint
        {
            get { return _endPoint; }
            // Each assignment replaces EndPointIATA and EndPointAmtrak with objects built from the
            // new text, discarding any that were set directly before.
            set
            {
                _endPoint = value;
                EndPointIATA = new IATACode(value);
                EndPointAmtrak = new AmtrakStationInfo(value);
            }
        }

        [Obsolete]
        public string EndPointCityDecoded
        {
            get { return EndPointIATA.CityName; }
        }

        [Obsolete]
        public string EndPointCountryCode
        {
            get { return EndPointIATA.CountryTwoLetterCode; }
            // Writes into the current EndPointIATA object, so a later EndPoint assignment replaces
            // that object and drops this country code.
            set { EndPointIATA.CountryTwoLetterCode = value; }
        }

        [Obsolete]
        public string EndPointCountryName
        {
            get { return EndPointIATA.CountryName; }
        }

        [Obsolete]
        public string EndPointDecoded
        {
            get { return EndPointIATA.Name; }
        }

        public IATACode EndPointIATA { get; set; }
        public AmtrakStationInfo EndPointAmtrak { get; set; }

        [Obsolete(
            "This was originally only set on Flights - but have moved it to Segment now, so this is a pass through to IsPast on Segment object")]
        public bool FlightFlown
        {
            get { return IsPast; }
            set { IsPast = value; }
        }

        public string FlightNumber
        {
            // Trims spaces and leading zeros, so "0012" reads "12"; empty if never set.
            get { return (_flightNumber ?? string.Empty).Trim().TrimStart('0'); }
            set { _flightNumber = value; }
        }
        public bool IsLowCostFlight { get; set; }
        public bool IsNDCFlight { get; set; }

        public bool IsOpen
        {
            get
            {
                if (!_isOpen.HasValue)
                {
                    // Evaluates as (Status code is NO) or (trimmed flight number is OPEN). The
                    // result is kept until it is set, so a later status change does not alter it.
                    _isOpen = Status != null && Status.Code == "NO" || FlightNumber == "OPEN";
                }
                return (bool)_isOpen;
            }

            set { _isOpen = value; }
        }

        public int NumberOfSeatsHeld { get; set; }

        public override string StartPoint
        {
            get { return _startPoint; }
            set
            {
                // Overrides the base start point so that StartPointIATA and StartPointAmtrak are
                // rebuilt from the same text on each assignment.
                _startPoint = value;
                StartPointIATA = new IATACode(value);
                StartPointAmtrak = new AmtrakStationInfo(value);
            }
        }

        public AmtrakStationInfo StartPointAmtrak { get; set; }

        #endregion Properties
    }
}
