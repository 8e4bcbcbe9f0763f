/*
 * Holds one flight leg of a booking and turns its codes into readable text on demand. The class
 * and cabin getters share one decoder call that fills all four name fields at once, and the
 * equipment getters share another for the aircraft names; each result is cached in its backing
 * field and fetched again only while that field is still empty. Setting EndPoint rebuilds
 * EndPointIATA, which the obsolete end-point properties and the match key then read. EndDayChange
 * is derived from the dates on first read and kept from then on.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using Pelvirio.ApplicationFramework.Models.General;
    using System;
    using System.Collections.Generic;
    
    public class FlightLeg : Segment
    {
        /// <summary>
        /// Null until set or first read; once computed it is kept even if the dates change later.
        /// </summary>
        private int? _endDayChange;
        private string _endPoint;
        private string _equipmentDecoded;
        /// <summary>
        /// These four are filled together by one decoder call, whichever of the four getters
        /// triggers it.
        /// </summary>
        private string _bookingCabinName = string.Empty;
        private string _bookingCabinNameSentenceCase = string.Empty;
        private string _bookingClassName = string.Empty;
        private string _bookingClassNameSentenceCase = string.Empty;
        /// <summary>
        /// Equipment names cached by the equipment getters; empty means not fetched yet.
        /// </summary>
        private string _equipmentDecodedShortName = string.Empty;
        private string _equipmentDecodedShortCode = string.Empty;

        /// <summary>
        /// Creates every list up front so callers can append baggage, CO2, brand, comment, meal and
        /// service entries without null checks.
        /// </summary>
        public FlightLeg()
        {
            BaggageAllowance = new List<BaggageAllowance>();
            CO2Amounts = new List<CO2Amount>();
            FareBrandName = new List<string>();
            FlightComments = new List<FlightComment>();
            FlightMeals = new List<FlightMeal>();
            FlightServices = new List<FlightService>();
        }

        public override string ThrustCarbonMatchKey
        {
            get
            {
                // Vendor, StartPointIATA and EndPointIATA must be set. A leg with vendor XX,
                // flight 117, leaving 05 Mar at 18:30 from LHR to JFK in class Y on equipment 777
                // gives FLT:XX117 05MAR 18:30 LHRJFK Y 777 under an English culture.
                return "FLT:" + Vendor.Code + FlightNumber + " " + StartDateTime.ToString("ddMMM HH:mm").ToUpper() + " " + StartPointIATA.Code + EndPointIATA.Code + " " + BookingClass + " " + EquipmentCode;
            }
        }

        public List<BaggageAllowance> BaggageAllowance { get; set; }

        public string BookingCabinName
        {
            get
            {
                // Runs the lookup only when this name is still empty and a booking class exists; a
                // leg with no class returns empty and makes no call. The call also overwrites the
                // other three names, so a value set on one of them can be replaced when another
                // getter finds its own field empty.
                if (string.IsNullOrEmpty(_bookingCabinName) && !string.IsNullOrEmpty(BookingClass))
                {
                    // A leg without a code-share operator sends an empty operator code.
                    string operatorCode = CodeShareOperator != null ? CodeShareOperator.Code : string.Empty;
                    DalmeVia.EncodeDecode.ClassAndCabinInfoRespDto ret = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightClassAndCabinNameExtended(Vendor.Code, BookingClass, FlightNumber, operatorCode, EquipmentCode, StartPointIATA.Code, StartPointIATA.CountryTwoLetterCode, StartPointIATA.Continent, EndPointIATA.Code, EndPointIATA.CountryTwoLetterCode, EndPointIATA.Continent, StartDateTime);
                    _bookingClassName = ret.ClassName;
                    _bookingClassNameSentenceCase = ret.ClassNameSentenceCase;
                    _bookingCabinName = ret.CabinName;
                    _bookingCabinNameSentenceCase = ret.CabinSentenceCase;
                }

                return _bookingCabinName;
            }
            set
            {
                _bookingCabinName = value;
            }
        }

        public string BookingCabinNameSentenceCase
        {
            get
            {
                // Same shared lookup as BookingCabinName, triggered by this field being empty.
                if (string.IsNullOrEmpty(_bookingCabinNameSentenceCase) && !string.IsNullOrEmpty(BookingClass))
                {
                    string operatorCode = CodeShareOperator != null ? CodeShareOperator.Code : string.Empty;
                    DalmeVia.EncodeDecode.ClassAndCabinInfoRespDto ret = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightClassAndCabinNameExtended(Vendor.Code, BookingClass, FlightNumber, operatorCode, EquipmentCode, StartPointIATA.Code, StartPointIATA.CountryTwoLetterCode, StartPointIATA.Continent, EndPointIATA.Code, EndPointIATA.CountryTwoLetterCode, EndPointIATA.Continent, StartDateTime);
                    _bookingClassName = ret.ClassName;
                    _bookingClassNameSentenceCase = ret.ClassNameSentenceCase;
                    _bookingCabinName = ret.CabinName;
                    _bookingCabinNameSentenceCase = ret.CabinSentenceCase;
                }

                return _bookingCabinNameSentenceCase;
            }

            set
            {
                _bookingCabinNameSentenceCase = value;
            }
        }

        public string BookingClass { get; set; }

        public string BookingClassName
        {
            get
            {
                // Same shared lookup; once BookingClass is set, Vendor, StartPointIATA and
                // EndPointIATA must be non-null or reading this throws.
                if (string.IsNullOrEmpty(_bookingClassName) && !string.IsNullOrEmpty(BookingClass))
                {
                    string operatorCode = CodeShareOperator != null ? CodeShareOperator.Code : string.Empty;
                    DalmeVia.EncodeDecode.ClassAndCabinInfoRespDto ret = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightClassAndCabinNameExtended(Vendor.Code, BookingClass, FlightNumber, operatorCode, EquipmentCode, StartPointIATA.Code, StartPointIATA.CountryTwoLetterCode, StartPointIATA.Continent, EndPointIATA.Code, EndPointIATA.CountryTwoLetterCode, EndPointIATA.Continent, StartDateTime);
                    _bookingClassName = ret.ClassName;
                    _bookingClassNameSentenceCase = ret.ClassNameSentenceCase;
                    _bookingCabinName = ret.CabinName;
                    _bookingCabinNameSentenceCase = ret.CabinSentenceCase;
                }

                return _bookingClassName;
            }

            set
            {
                _bookingClassName = value;
            }
        }

        public string BookingClassNameSentenceCase
        {
            get
            {
                // Same shared lookup; if the service answers with an empty value for this field,
                // every read calls it again.
                if (string.IsNullOrEmpty(_bookingClassNameSentenceCase) && !string.IsNullOrEmpty(BookingClass))
                {
                    string operatorCode = CodeShareOperator != null ? CodeShareOperator.Code : string.Empty;
                    DalmeVia.EncodeDecode.ClassAndCabinInfoRespDto ret = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightClassAndCabinNameExtended(Vendor.Code, BookingClass, FlightNumber, operatorCode, EquipmentCode, StartPointIATA.Code, StartPointIATA.CountryTwoLetterCode, StartPointIATA.Continent, EndPointIATA.Code, EndPointIATA.CountryTwoLetterCode, EndPointIATA.Continent, StartDateTime);
                    _bookingClassName = ret.ClassName;
                    _bookingClassNameSentenceCase = ret.ClassNameSentenceCase;
                    _bookingCabinName = ret.CabinName;
                    _bookingCabinNameSentenceCase = ret.CabinSentenceCase;
                }

                return _bookingClassNameSentenceCase;
            }

            set
            {
                _bookingClassNameSentenceCase = value;
            }
        }

        public List<CO2Amount> CO2Amounts { get; set; }

        public string CodeShareFlightNumber { get; set; }

        public Vendor CodeShareOperator { get; set; }

        public DateTime EndDateTime { get; set; }

        public int EndDayChange
        {
            get
            {
                if (!_endDayChange.HasValue)
                {
                    // Counts calendar days between the dates and ignores clock times: leaving on
                    // the 5th at 22:00 and arriving on the 6th at 06:00 gives 1.
                    _endDayChange = (EndDateTime.Date - StartDateTime.Date).Days;
                }

                if (!_endDayChange.HasValue)
                {
                    return 0;
                }

                return _endDayChange.Value;
            }

            set
            {
                // A value set here replaces the computed one, so a day change supplied with the
                // booking wins over the date difference.
                _endDayChange = value;
            }
        }

        public string EndDayChangeInText
        {
            get
            {
                // Renders the day change for display: 0 gives an empty string, 1 gives +1 and -1
                // gives -1.
                if (EndDayChange == 0)
                {
                    return string.Empty;
                }
                else if (EndDayChange > 0)
                {
                    return string.Format("+{0}", EndDayChange);
                }
                else
                {
                    return string.Format("-{0}", -EndDayChange);
                }
            }
        }

        public string EndPoint
        {
            get
            {
                return _endPoint;
            }

            set
            {
                // Each set builds a fresh IATACode from the string, replacing EndPointIATA and
                // dropping anything written through the obsolete end-point setters before; set
                // EndPoint first.
                _endPoint = value;
                EndPointIATA = new IATACode(value);
            }
        }

        /// <summary>
        /// The obsolete end-point properties only forward to EndPointIATA and throw while it is
        /// null.
        /// </summary>
        [Obsolete]
        public string EndPointDecoded
        {
            get { return EndPointIATA.Name; }
        }

        [Obsolete]
        public string EndPointCityDecoded
        {
            get { return EndPointIATA.CityName; }
            set { EndPointIATA.CityName = value; }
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
            set { EndPointIATA.CountryName = value; }
        }

        /// <summary>
        /// Also assigned by the EndPoint setter; setting it directly leaves EndPoint unchanged.
        /// </summary>
        public IATACode EndPointIATA { get; set; }

        public string EndPointTerminal { get; set; }

        public string EquipmentCode { get; set; }

        public string EquipmentDecoded
        {
            get
            {
                // Looks up the aircraft names once an equipment code exists and caches them; with
                // no code the result is null and no call is made.
                if (string.IsNullOrEmpty(_equipmentDecoded) && !string.IsNullOrEmpty(EquipmentCode))
                {
                    DalmeVia.EncodeDecode.EquipmentInfoRespDto equipInfo = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightEquipmentDecode(EquipmentCode);
                    _equipmentDecoded = equipInfo.Name;
                    _equipmentDecodedShortName = equipInfo.ShortName;
                    _equipmentDecodedShortCode = equipInfo.ShortCode;
                }

                return _equipmentDecoded;
            }

            set
            {
                _equipmentDecoded = value;
            }
        }

        public string EquipmentDecodedShortName
        {
            get
            {
                // Uses the same equipment lookup, so after EquipmentDecoded has run this usually
                // returns the cached short name without a call.
                if (string.IsNullOrEmpty(_equipmentDecodedShortName) && !string.IsNullOrEmpty(EquipmentCode))
                {
                    DalmeVia.EncodeDecode.EquipmentInfoRespDto equipInfo = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightEquipmentDecode(EquipmentCode);
                    _equipmentDecoded = equipInfo.Name;
                    _equipmentDecodedShortName = equipInfo.ShortName;
                    _equipmentDecodedShortCode = equipInfo.ShortCode;
                }

                return _equipmentDecodedShortName;
            }
        }

        public string EquipmentDecodedShortCode
        {
            get
            {
                // Lazy lookup on the same equipment code, cached like the other equipment names.
                if (string.IsNullOrEmpty(_equipmentDecodedShortCode) && !string.IsNullOrEmpty(EquipmentCode))
                {
                    DalmeVia.EncodeDecode.EquipmentInfoRespDto equipInfo = ApplicationFramework.Shared.WebApiServices.Decoders.GetFlightEquipmentDecode(EquipmentCode);
                    _equipmentDecodedShortName = equipInfo.ShortName;
                    _equipmentDecodedShortCode = equipInfo.ShortCode;
                }

                return _equipmentDecodedShortCode;
            }
        }

        public List<string> FareBrandName { get; set; }

        public List<FlightComment> FlightComments { get; set; }

        public List<FlightMeal> FlightMeals { get; set; }

        public List<FlightService> FlightServices { get; set; }

        public string FlightNumber { get; set; }

        public TimeSpan LegGroundTime { get; set; }

        public TimeSpan LegJourneyTime { get; set; }

        public int Mileage { get; set; }

        public string StartPointTerminal { get; set; }
    }
}
