/*
 * Holds one rail segment of a booking. Class and cabin names come from a decoder lookup that fills
 * both backing fields by reference, and station and operator names fall back to StartPointIATA,
 * EndPointIATA and Vendor until set. Setting EndPoint rebuilds EndPointIATA, which the obsolete
 * properties forward to.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using Pelvirio.ApplicationFramework.Models.General;
    using System;
    using System.Collections.Generic;

    public class Train : Segment
    {
        private string _endPoint;
        private string _startPointStationName;
        private string _endPointStationName;
        private string _trainNumber;
        private string _trainOperatorName;
        private string _bookingCabinName = string.Empty;
        private string _bookingClassName = string.Empty;

        public Train()
        {
            // Seats starts empty so entries can be added straight away.
            Seats = new List<Seat>();
        }

        public override string ThrustCarbonMatchKey
        {
            get
            {
                // Vendor, StartPointIATA and EndPointIATA must be set, and TrainNumber reads its
                // stored value, which must not be null. The start time is formatted ddMMM HH:mm
                // and upper-cased.
                return "TRN:" + Vendor.Code + TrainNumber + " " + StartDateTime.ToString("ddMMM HH:mm").ToUpper() + " " + StartPointIATA.Code + EndPointIATA.Code + " " + BookingClass;
            }
        }

        public string BookingCabinName
        {
            get
            {
                // Looks up with only the vendor code and booking class; both names go by
                // reference, so one call can fill class and cabin together and a set value in
                // either may be overwritten.
                if (string.IsNullOrEmpty(_bookingCabinName) && !string.IsNullOrEmpty(BookingClass))
                {
                    ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightClassAndCabinName(Vendor.Code, BookingClass, ref _bookingClassName, ref _bookingCabinName);
                }

                return _bookingCabinName;
            }
            set
            {
                _bookingCabinName = value;
            }
        }

        public string BookingClass { get; set; }

        public string BookingClassName
        {
            get
            {
                if (string.IsNullOrEmpty(_bookingClassName) && !string.IsNullOrEmpty(BookingClass))
                {
                    ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightClassAndCabinName(Vendor.Code, BookingClass, ref _bookingClassName, ref _bookingCabinName);
                }

                return _bookingClassName;
            }
            set
            {
                _bookingClassName = value;
            }
        }

        public string ConfirmationNumber { get; set; }

        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// Stored as given; unlike the flight leg, nothing here derives it from the dates.
        /// </summary>
        public int EndDayChange { get; set; }

        public string EndPoint
        {
            get
            {
                return _endPoint;
            }

            set
            {
                _endPoint = value;
                // A fresh IATACode replaces any values set through the obsolete setters; set
                // EndPoint before them.
                EndPointIATA = new IATACode(value);
            }
        }

        /// <summary>
        /// These obsolete members forward to EndPointIATA, some read-only, and throw while it is
        /// null.
        /// </summary>
        [Obsolete]
        public string EndPointCityDecoded
        {
            get { return EndPointIATA.CityName; }
        }

        [Obsolete]
        public string EndPointCountryCode
        {
            get { return EndPointIATA.CountryTwoLetterCode; }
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
            set { EndPointIATA.Name = value; }
        }

        public IATACode EndPointIATA { get; set; }

        public Money RateQuoted { get; set; }

        public string StartPointStationName
        {
            get
            {
                // A null or empty stored name falls back to the start point's name on each read;
                // setting empty restores the fallback.
                if (string.IsNullOrEmpty(_startPointStationName))
                {
                    return StartPointIATA.Name;
                }
                else
                {
                    return _startPointStationName;
                }
            }

            set
            {
                _startPointStationName = value;
            }
        }

        public string StartPointInfo { get; set; }

        public string EndPointStationName
        {
            get
            {
                // Same fallback to the end point's name; EndPointIATA must not be null here.
                if (string.IsNullOrEmpty(_endPointStationName))
                {
                    return EndPointIATA.Name;
                }
                else
                {
                    return _endPointStationName;
                }
            }

            set
            {
                _endPointStationName = value;
            }
        }

        public string EndPointInfo { get; set; }

        public int NumberOfSeatsHeld { get; set; }

        public string TrainNumber
        {
            get
            {
                // Trims whitespace, then leading zeros: ' 0042 ' gives '42' and '000' gives an
                // empty string; reading while unset throws.
                return _trainNumber.Trim().TrimStart(new char[] { '0' });
            }

            set
            {
                _trainNumber = value;
            }
        }

        public string TrainOperatorName
        {
            get
            {
                // Falls back to the vendor name while no operator name is set.
                if (string.IsNullOrEmpty(_trainOperatorName))
                {
                    return Vendor.Name;
                }
                else
                {
                    return _trainOperatorName;
                }
            }

            set
            {
                _trainOperatorName = value;
            }
        }

        public List<Seat> Seats { get; set; }

        public string ServiceInformation { get; set; }
    }
}
