/*
 * Models one booked flight segment that can span several flight legs, layered on FlightBasic with
 * lazily computed display and journey data. Cabin and class names, equipment names and total times
 * and mileage are worked out on first read from the Decoders lookups or by summing FlightLegs,
 * then held in private fields. An empty string or a zero TimeSpan or mileage in those fields means
 * "not yet computed", so a getter recomputes whenever it finds that value. CO2 data is attached
 * from outside and picked by booked cabin. Flights count as equal when carrier, flight number,
 * route and departure roughly match, and class is compared separately.
 */
using Pelvirio.ApplicationFramework.Models.Comparers;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Shared.Helpers.Extensions;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    public class Flight : FlightBasic
    {
        #region Properties
        /// <summary>
        /// Explicitly set terminal values. When they are empty, the terminal getters fall back to
        /// the first or last leg and then to "Main", and do not store the fallback here.
        /// </summary>
        private string _endPointTerminal;
        private string _startPointTerminal;
        /// <summary>
        /// For these TimeSpan fields and _totalMileage, zero means not computed yet. The getters
        /// then sum leg values into the field, so assigning zero through a setter makes the next
        /// read recompute.
        /// </summary>
        private TimeSpan _totalJourneyFlightTime;
        private TimeSpan _totalJourneyGroundTime;
        private TimeSpan _totalJourneyTime;
        private TimeSpan _totalJourneyGroundTimeInclMarriedLayoverTime;
        private TimeSpan _totalJourneyTimeInclMarriedLayoverTime;
        private int _totalMileage;
        //Cached properties which get calculated on request
        private string _bookingCabinName = string.Empty;
        private string _bookingCabinNameSentenceCase = string.Empty;
        private string _bookingCabinNameForAvailabilityDecoder = string.Empty;
        private string _bookingClassName = string.Empty;
        private string _bookingClassNameSentenceCase = string.Empty;
        private string _equipmentDecoded = string.Empty;
        private string _equipmentDecodedShortName = string.Empty;
        private string _equipmentDecodedShortCode = string.Empty;

        /// <summary>
        /// Every collection and FlightMarriedData start non-null. Several getters below call Any,
        /// ForEach or LayoverTimeOnArrival on them without a null check.
        /// </summary>
        public Flight() : base()
        {
            BaggageAllowances = new List<BaggageAllowance>();

            CO2AmountsFlight = new List<CO2Amount>();
            CO2AmountsAllFlightsTotals = new List<CO2Amount>();

            FareBrandNames = new List<String>();

            FlightLegs = new List<FlightLeg>();

            FlightMarriedData = new FlightMarriedData();

            FrequentFlyerDetails = new List<FrequentFlyer>();

            Seats = new List<Seat>();

            ServiceRequests = new List<SSR>();

            SpecialMeals = new List<SpecialMeal>();
        }

        public override string ThrustCarbonMatchKey
        {
            get
            {
                // Builds a key such as "FLT:XY123 05MAR 14:30 AAABBB Y 320" from vendor, flight
                // number, upper-cased departure, the two airport codes, booking class and
                // equipment. The month abbreviation follows the current culture. Vendor,
                // StartPointIATA and EndPointIATA must be non-null.
                return "FLT:" + Vendor.Code + FlightNumber + " " + StartDateTime.ToString("ddMMM HH:mm").ToUpper() + " " + StartPointIATA.Code + EndPointIATA.Code + " " + this.BookingClass + " " + EquipmentCode;
            }
        }

        public bool AmadeusSkipRTSVI { get; set; }

        public List<BaggageAllowance> BaggageAllowances { get; set; }

        /// <summary>
        /// Joins each allowance's BagAllowance text. For example "1PC" and "2PC" joined with ", "
        /// give "1PC, 2PC". With no allowances the result is an empty string rather than null.
        /// </summary>
        public string BaggageAllowanceText(string separator)
        {
            if (BaggageAllowances.Any())
                return string.Join(separator, BaggageAllowances.Select(b => b.BagAllowance));
            return string.Empty;
        }

        public string BookingCabinName
        {
            get
            {
                // A single decoder call fills all four class and cabin fields, so reading any one
                // of them primes the others. When BookingClass is empty nothing is looked up and
                // the stored value (normally empty) is returned.
                if (string.IsNullOrEmpty(_bookingCabinName) && !string.IsNullOrEmpty(BookingClass))
                    PopulateBookingClassAndCabin();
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
                if (string.IsNullOrEmpty(_bookingCabinNameSentenceCase) && !string.IsNullOrEmpty(BookingClass))
                    PopulateBookingClassAndCabin();
                return _bookingCabinNameSentenceCase;
            }
            set
            {
                _bookingCabinNameSentenceCase = value;
            }
        }

        public string BookingCabinNameForAvailabilityDecoder
        {
            get
            {
                // Uses the availability variant of the decoder and keeps only its CabinName.
                // Unlike the other cabin getters it does not check BookingClass and leaves the
                // class-name fields untouched. If the decoder gives back an empty name, every read
                // repeats the lookup.
                if (string.IsNullOrEmpty(_bookingCabinNameForAvailabilityDecoder))
                {
                    // A missing code-share operator is passed as an empty code. Vendor and
                    // StartPointIATA are dereferenced directly, while the end airport fields use
                    // ?. and may arrive as null.
                    var codeShareOperatorCode = this.CodeShareOperator != null ? this.CodeShareOperator.Code : string.Empty;
                    var cabinInfo = Decoders.GetFlightClassAndCabinNameExtendedForAvailabilityDecoder(this.Vendor.Code, this.BookingClass, this.FlightNumber, codeShareOperatorCode, this.EquipmentCode,
                                                                           this.StartPointIATA.Code, this.StartPointIATA.CountryTwoLetterCode, this.StartPointIATA.Continent,
                                                                           this.EndPointIATA?.Code, this.EndPointIATA?.CountryTwoLetterCode, this.EndPointIATA?.Continent,
                                                                           this.StartDateTime);
                    _bookingCabinNameForAvailabilityDecoder = cabinInfo.CabinName;
                }
                return _bookingCabinNameForAvailabilityDecoder;
            }
            set
            {
                _bookingCabinNameForAvailabilityDecoder = value;
            }
        }

        public string BookingClassName
        {
            get
            {
                if (string.IsNullOrEmpty(_bookingClassName) && !string.IsNullOrEmpty(BookingClass))
                    PopulateBookingClassAndCabin();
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
                if (string.IsNullOrEmpty(_bookingClassNameSentenceCase) && !string.IsNullOrEmpty(BookingClass))
                    PopulateBookingClassAndCabin();
                return _bookingClassNameSentenceCase;
            }
            set
            {
                _bookingClassNameSentenceCase = value;
            }
        }

        /// <summary>
        /// Shared loader for the four class and cabin name fields. It overwrites all four at once,
        /// including any value assigned earlier through their setters. It has the same null rules
        /// as the availability lookup: Vendor and StartPointIATA are required, and EndPointIATA is
        /// optional.
        /// </summary>
        private void PopulateBookingClassAndCabin()
        {
            var codeShareOperatorCode = this.CodeShareOperator != null ? this.CodeShareOperator.Code : string.Empty;
            var cabinInfo = Decoders.GetFlightClassAndCabinNameExtended(this.Vendor.Code, this.BookingClass, this.FlightNumber, codeShareOperatorCode, this.EquipmentCode,
                                                                       this.StartPointIATA.Code, this.StartPointIATA.CountryTwoLetterCode, this.StartPointIATA.Continent,
                                                                       this.EndPointIATA?.Code, this.EndPointIATA?.CountryTwoLetterCode, this.EndPointIATA?.Continent,
                                                                       this.StartDateTime);
            _bookingClassName = cabinInfo.ClassName;
            _bookingClassNameSentenceCase = cabinInfo.ClassNameSentenceCase;
            _bookingCabinName = cabinInfo.CabinName;
            _bookingCabinNameSentenceCase = cabinInfo.CabinSentenceCase;
        }

        public bool ChangeOfGauge { get; set; }

        public List<CO2Amount> CO2AmountsFlightLegs
        {
            get
            {
                // Builds a new list on each read by concatenating every leg's CO2Amounts in leg
                // order and skipping legs whose list is null. Adding to the returned list changes
                // no leg.
                List<CO2Amount> allCO2 = new List<CO2Amount>();
                if (FlightLegs.Any())
                    FlightLegs.ForEach(fl =>
                    {
                        if (fl.CO2Amounts != null)
                            allCO2.AddRange(fl.CO2Amounts);
                    });
                return allCO2;
            }
        }

        /// <summary>
        /// Populated with the *all* Thrust Carbon data for this flight regardless the cabin class booked.
        /// Should already be aggregated on CO2 Type and unit.
        /// </summary>
        public List<CO2Amount> CO2AmountsFlight { get; set; }

        /// <summary>
        /// Populated with the applicable Thrust Carbon totals for all flights.
        /// Each flight in the list has the same list.
        /// </summary>
        public List<CO2Amount> CO2AmountsAllFlightsTotals { get; set; }

        /// <summary>
        /// Populated with the Thrust Carbon data for this flight and the cabin class booked
        /// </summary>
        public CO2Amount CO2ApplicableThisFlight
        {
            get
            {
                // Picks the CO2 row for the booked cabin and steps down only to lower cabins.
                // FIRST tries First, then Business, then Premium. BUSINESS tries Business, then
                // Premium. PREMIUM ECONOMY tries Premium. ECONOMY tries Economy. A FIRST booking
                // with only Economy data therefore gets an empty CO2Amount. Cabin names are
                // matched upper case, while CabinType values are matched in title case.
                if (!String.IsNullOrEmpty(BookingClass))
                {
                    // Try for First first, but need to check if Business, Premium or Economy available
                    CO2Amount result = null;
                    // Reading BookingCabinName here can trigger the decoder lookup the first time.
                    if (BookingCabinName == "FIRST")
                    {
                        result = CO2AmountsFlight.FirstOrDefault(tf => tf.CabinType == "First");
                    }
                    if (result == null)
                    {
                        if (BookingCabinName == "BUSINESS" || BookingCabinName == "FIRST")
                        {
                            result = CO2AmountsFlight.FirstOrDefault(tf => tf.CabinType == "Business");
                        }
                    }
                    if (result == null)
                    {
                        if (BookingCabinName == "PREMIUM ECONOMY" || BookingCabinName == "BUSINESS" || BookingCabinName == "FIRST")
                        {
                            result = CO2AmountsFlight.FirstOrDefault(tf => tf.CabinType == "Premium");
                        }
                    }
                    if (result == null)
                    {
                        if (BookingCabinName == "ECONOMY")
                        {
                            result = CO2AmountsFlight.FirstOrDefault(tf => tf.CabinType == "Economy");
                        }
                    }
                    // Any unmatched cabin name, or missing data, yields a new empty CO2Amount
                    // instead of null, so callers can read its members directly.
                    return result ?? new CO2Amount();
                }
                return new CO2Amount();
            }
        }

        /// <summary>
        /// Populated with the Thrust Carbon data for all flights from CO2AmountsAllFlightsTotals based on the cabin class booked
        /// </summary>
        public decimal CO2ApplicableTotalForAllFlights
        {
            get;
            set;
        }

        public Vendor CodeShareOperator { get; set; }

        public string ConnectionType { get; set; }
        public string EndPointTerminal
        {
            get
            {
                // An explicit terminal wins. Otherwise the last leg's arrival terminal is used
                // when it is not blank, and "Main" is the final default.
                if (string.IsNullOrEmpty(_endPointTerminal))
                {
                    if (FlightLegs.Any())
                    {
                        var endTerminal = FlightLegs.Last().EndPointTerminal;
                        if (!string.IsNullOrWhiteSpace(endTerminal))
                            return endTerminal;
                    }
                    return "Main";
                }
                return _endPointTerminal;
            }
            set
            {
                _endPointTerminal = value;
            }
        }

        public string EquipmentCode { get; set; }

        public string EquipmentDecoded
        {
            get
            {
                // Any of the three equipment getters fills all three fields from one lookup. If
                // the decoded value it returns is empty, the lookup runs again on every read. An
                // empty EquipmentCode skips the lookup and returns the stored value.
                if (string.IsNullOrEmpty(_equipmentDecoded) && !string.IsNullOrEmpty(this.EquipmentCode))
                {
                    var equipmentInfo = Decoders.GetFlightEquipmentDecode(this.EquipmentCode);
                    _equipmentDecoded = equipmentInfo.Name;
                    _equipmentDecodedShortName = equipmentInfo.ShortName;
                    _equipmentDecodedShortCode = equipmentInfo.ShortCode;
                }
                return _equipmentDecoded;
            }
        }

        public string EquipmentDecodedShortName
        {
            get
            {
                if (string.IsNullOrEmpty(_equipmentDecodedShortName) && !string.IsNullOrEmpty(this.EquipmentCode))
                {
                    var equipmentInfo = Decoders.GetFlightEquipmentDecode(this.EquipmentCode);
                    _equipmentDecoded = equipmentInfo.Name;
                    _equipmentDecodedShortName = equipmentInfo.ShortName;
                    _equipmentDecodedShortCode = equipmentInfo.ShortCode;
                }
                return _equipmentDecodedShortName;
            }
        }

        public string EquipmentDecodedShortCode
        {
            get
            {
                if (string.IsNullOrEmpty(_equipmentDecodedShortCode) && !string.IsNullOrEmpty(this.EquipmentCode))
                {
                    var equipmentInfo = Decoders.GetFlightEquipmentDecode(this.EquipmentCode);
                    _equipmentDecoded = equipmentInfo.Name;
                    _equipmentDecodedShortName = equipmentInfo.ShortName;
                    _equipmentDecodedShortCode = equipmentInfo.ShortCode;
                }
                return _equipmentDecodedShortCode;
            }
        }

        public List<String> FareBrandNames { get; set; }

        public List<FlightLeg> FlightLegs { get; set; }

        public FlightMarriedData FlightMarriedData { get; set; }

        public List<FlightMeal> FlightMeals
        {
            get
            {
                // With several legs, returns the union of all legs' meals, reduced to distinct
                // entries by FlightMealComparer, as a new list. With one leg it returns that leg's
                // own list, so changes to it affect the leg. With no legs it returns a new empty
                // list.
                if (this.FlightLegs.Any())
                {
                    if (this.FlightLegs.Count > 1)
                    {
                        return this.FlightLegs
                            .SelectMany(fl => fl.FlightMeals, (fl, meal) => meal)
                            .Distinct(new FlightMealComparer())
                            .ToList();
                    }
                    else
                    {
                        return this.FlightLegs.FirstOrDefault().FlightMeals;
                    }
                }
                else
                {
                    return new List<FlightMeal>();
                }
            }
        }

        public List<FlightService> FlightServices
        {
            get
            {
                if (this.FlightLegs.Any())
                {
                    if (this.FlightLegs.Count > 1)
                    {
                        // With several legs, keeps only services whose Code occurs on every leg,
                        // so it acts as an intersection by code. For example, if leg 1 has A and B
                        // and leg 2 has B and C, only B is kept. The result is sorted by code,
                        // deduplicated with FlightServiceComparer and returned as a new list. With
                        // one leg it returns that leg's list itself.
                        return this.FlightLegs
                            .SelectMany(fl => fl.FlightServices, (fl, option) => new { fl, option })
                            .Where(b =>
                                this.FlightLegs.All(l =>
                                    l.FlightServices.Any(o =>
                                        o.Code == b.option.Code
                                    )
                                ))
                            .OrderBy(b => b.option.Code)
                            .Select(b => b.option)
                            .Distinct(new FlightServiceComparer())
                            .ToList();
                    }
                    else
                    {
                        return this.FlightLegs.FirstOrDefault().FlightServices;
                    }
                }
                else
                {
                    return new List<FlightService>();
                }
            }
        }

        public List<FrequentFlyer> FrequentFlyerDetails { get; set; }

        public TimeSpan HoursToNextFlight { get; set; }

        public TimeSpan HoursToPreviousFlight { get; set; }

        [Obsolete("Here for Galileo backward compatibility, please use FlightMarriageData instead")]
        public string MarriageNum { get; set; }

        public int NumberOfStops { get; set; }

        public List<Seat> Seats { get; set; }

        public string SellType { get; set; }

        public List<SSR> ServiceRequests { get; set; }

        public List<SpecialMeal> SpecialMeals { get; set; }

        public int StartDayChange { get; set; }

        public string StartPointTerminal
        {
            get
            {
                // Same fallback as EndPointTerminal, but it takes the first leg's departure
                // terminal.
                if (string.IsNullOrEmpty(_startPointTerminal))
                {
                    if (FlightLegs.Any())
                    {
                        var startTerminal = FlightLegs.First().StartPointTerminal;
                        if (!string.IsNullOrWhiteSpace(startTerminal))
                            return startTerminal;
                    }
                    return "Main";
                }
                return _startPointTerminal;
            }
            set
            {
                _startPointTerminal = value;
            }
        }

        public string StatusPrevious { get; set; }

        public bool TimeTableStopID { get; set; }

        public bool TransitStop { get; set; }

        public TimeSpan TotalJourneyFlightTime
        {
            get
            {
                // Comparing the string form with "00:00:00" is true exactly for a zero TimeSpan.
                // In that case each leg's LegJourneyTime is added in order, so legs of 2:00 and
                // 1:30 give 3:30. With no legs, or only zero legs, the value stays zero and is
                // summed again on every read.
                if (_totalJourneyFlightTime.ToString() == "00:00:00")
                {
                    this.FlightLegs.ForEach(fl =>
                    {
                        _totalJourneyFlightTime = _totalJourneyFlightTime.Add(fl.LegJourneyTime);
                    });
                }
                return _totalJourneyFlightTime;
            }
            set
            {
                _totalJourneyFlightTime = value;
            }
        }

        public TimeSpan TotalJourneyGroundTime
        {
            get
            {
                // Sums each leg's LegGroundTime into the field under the same
                // zero-means-uncomputed rule as flight time.
                if (_totalJourneyGroundTime.ToString() == "00:00:00")
                {
                    this.FlightLegs.ForEach(fl =>
                    {
                        _totalJourneyGroundTime = _totalJourneyGroundTime.Add(fl.LegGroundTime);
                    });
                }
                return _totalJourneyGroundTime;
            }
            set
            {
                _totalJourneyGroundTime = value;
            }
        }

        public TimeSpan TotalJourneyTime
        {
            get
            {
                // When not set, the total is flight time plus ground time. Reading it also fills
                // those two caches. With 3:30 flying and 0:45 ground it yields 4:15. A value
                // assigned earlier to either part is used as is.
                if (_totalJourneyTime.ToString() == "00:00:00")
                {
                    _totalJourneyTime = _totalJourneyTime.Add(this.TotalJourneyFlightTime);
                    _totalJourneyTime = _totalJourneyTime.Add(this.TotalJourneyGroundTime);
                }
                return _totalJourneyTime;
            }
            set
            {
                _totalJourneyTime = value;
            }
        }

        public TimeSpan TotalJourneyGroundTimeInclMarriedLayoverTime
        {
            get
            {
                // Adds the married-segment layover on arrival to the ground total.
                // FlightMarriedData must not have been set to null.
                if (_totalJourneyGroundTimeInclMarriedLayoverTime.ToString() == "00:00:00")
                {
                    _totalJourneyGroundTimeInclMarriedLayoverTime = this.TotalJourneyGroundTime.Add(this.FlightMarriedData.LayoverTimeOnArrival);
                }
                return _totalJourneyGroundTimeInclMarriedLayoverTime;
            }
            set
            {
                _totalJourneyGroundTimeInclMarriedLayoverTime = value;
            }
        }
        public TimeSpan TotalJourneyTimeInclMarriedLayoverTime
        {
            get
            {
                // Builds on TotalJourneyTime and then adds the same arrival layover. For example,
                // 4:15 of journey time plus a 1:00 layover gives 5:15. It does not reuse
                // TotalJourneyGroundTimeInclMarriedLayoverTime.
                if (_totalJourneyTimeInclMarriedLayoverTime.ToString() == "00:00:00")
                {
                    _totalJourneyTimeInclMarriedLayoverTime = _totalJourneyTimeInclMarriedLayoverTime.Add(this.TotalJourneyTime);
                    _totalJourneyTimeInclMarriedLayoverTime = _totalJourneyTimeInclMarriedLayoverTime.Add(this.FlightMarriedData.LayoverTimeOnArrival);
                }
                return _totalJourneyTimeInclMarriedLayoverTime;
            }
            set
            {
                _totalJourneyTimeInclMarriedLayoverTime = value;
            }
        }

        public int TotalMileage
        {
            get
            {
                // Sums leg mileages only while the cached total is zero. Legs of 300 and 450 give
                // 750, which is kept for later reads. If all legs report zero, the sum is redone
                // on each read and still gives zero.
                if (_totalMileage == 0)
                    this.FlightLegs.ForEach(fl => _totalMileage += fl.Mileage);
                return _totalMileage;
            }
            set
            {
                _totalMileage = value;
            }
        }

        public int TotalKilometers
        {
            get
            {
                // Converts miles at 1.609 km per mile. Convert.ToInt32 rounds the double to the
                // nearest integer, with ties to even, so 100 miles becomes 160.9 and returns 161.
                double km = this.TotalMileage * 1.609;
                Math.Round(km);
                return Convert.ToInt32(km);
            }
        }

        public string VendorLocator { get; set; }
        #endregion

        #region Helper functions
        /// <summary>
        /// Defines equality for segments without looking at booking class. Vendor code, flight
        /// number and StartPoint must match, and departures must be close in time. EndPoint is
        /// compared only when both flights have one. Vendor is dereferenced on both sides, so it
        /// must be non-null once both flights are non-null.
        /// </summary>
        public static bool operator ==(Flight firstFlight, Flight secondFlight)
        {
            // 1.) if firstFlight is nil and secondFlight is nil, then they are equal
            if (ReferenceEquals(firstFlight, null) && ReferenceEquals(secondFlight, null))
                return true;

            // 2.) if one of them is nil and the other isnt, they are not equal
            if (ReferenceEquals(firstFlight, null) || ReferenceEquals(secondFlight, null))
                return false;

            // When either departure time reads 00:00, the flights count as close in time whenever
            // they share the same calendar date. This lets a flight with an unknown time match the
            // same flight with a real time on that day.
            bool zeroDepartureTime = false;
            if (firstFlight.StartDateTime.ToString("HHmm") == "0000" || secondFlight.StartDateTime.ToString("HHmm") == "0000")
            {
                zeroDepartureTime = firstFlight.StartDateTime.Date == secondFlight.StartDateTime.Date;
            }

            if (string.IsNullOrEmpty(firstFlight.EndPoint) || string.IsNullOrEmpty(secondFlight.EndPoint))
            {
                // Times are compared with IsWithinXMinsOf at 45 minutes. The first flight's
                // departure is also tried shifted back one year, so a first flight dated one year
                // after the second still matches.
                if (firstFlight.Vendor.Code == secondFlight.Vendor.Code &&
                    firstFlight.FlightNumber == secondFlight.FlightNumber &&
                    firstFlight.StartPoint == secondFlight.StartPoint &&
                    ((firstFlight.StartDateTime.IsWithinXMinsOf(secondFlight.StartDateTime, 45d) ||
                    firstFlight.StartDateTime.AddYears(-1).IsWithinXMinsOf(secondFlight.StartDateTime, 45d))
                    || zeroDepartureTime)
                    )
                    return true;
            }
            else
            {
                if (firstFlight.Vendor.Code == secondFlight.Vendor.Code &&
                    firstFlight.FlightNumber == secondFlight.FlightNumber &&
                    firstFlight.StartPoint == secondFlight.StartPoint && firstFlight.EndPoint == secondFlight.EndPoint &&
                    ((firstFlight.StartDateTime.IsWithinXMinsOf(secondFlight.StartDateTime, 45d) ||
                    firstFlight.StartDateTime.AddYears(-1).IsWithinXMinsOf(secondFlight.StartDateTime, 45d))
                    || zeroDepartureTime)
                    )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Defined as the negation of ==, so both operators always agree, including for null
        /// operands.
        /// </summary>
        public static bool operator !=(Flight firstFlight, Flight secondFlight)
        {
            return !(firstFlight == secondFlight);
        }

        /// <summary>
        /// Non-Flight or null arguments give false. Everything else defers to the == operator, so
        /// Equals is as loose in time and route as == is.
        /// </summary>
        public override bool Equals(object compareFlight)
        {
            // If parameter is null or is not an instance of flight return false. 
            if (compareFlight == null || !(compareFlight is Flight))
                return false;

            // Return true if the fields match 
            return this == (Flight)compareFlight;
        }

        /// <summary>
        /// If this method is not overriden, everytime a Footnote, Service option 
        /// or Flight is added to the ObservableList, methods from Object and IOrderedEqualityComparer are called.
        /// One such method is GetHashCode and for performance reasons, it is implemented as below.
        /// </summary>
        /// <returns>Integer which represents a HashCode</returns>
        public override int GetHashCode()
        {
            // Returns the base class hash code and does not combine any of the fields that ==
            // compares.
            return base.GetHashCode();
        }

        public bool MatchesFlightAndClass(Flight segment)
        {
            // Combines segment equality with an exact BookingClass match. A null segment makes ==
            // return false first, so segment.BookingClass is never read in that case.
            return this == segment && this.BookingClass == segment.BookingClass;
        }

        #endregion
    }//Flight
}
