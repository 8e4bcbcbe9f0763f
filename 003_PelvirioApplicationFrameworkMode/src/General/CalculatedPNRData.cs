/*
 * Collects figures computed across a booking: presence flags, flight distance and time totals, and
 * CO2 totals per product type. The caller sets every stored value. The read-only properties derive
 * whole hours from the TimeSpan totals and kilogram strings from the tonne totals, and they
 * recompute on every read.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class CalculatedPNRData
    {
        public bool CodeSharesExist { get; set; }

        public bool SeatsExist { get; set; }

        public bool StopsExist { get; set; }

        public bool TransitStopsExist { get; set; }

        public bool NDCFlightsExist { get; set; }

        public bool LowCostFlightsExist { get; set; }

        public int TotalMileageAllFlights { get; set; }

        public int TotalKilometersAllFlights { get; set; }

        public TimeSpan TotalFlightTimeAllFlights { get; set; }

        /// <summary>
        /// TotalHours counts every hour, whole days included, and the cast truncates toward zero.
        /// For example, 1 day 2 h 45 min is 26.75 hours, which reads as 26. The other *TotalHours
        /// properties work the same way.
        /// </summary>
        public int TotalFlightTimeAllFlightsTotalHours => (int)this.TotalFlightTimeAllFlights.TotalHours;

        public TimeSpan TotalGroundTimeAllFlights { get; set; }

        public int TotalGroundTimeAllFlightsTotalHours => (int)this.TotalGroundTimeAllFlights.TotalHours;

        public TimeSpan TotalJourneyTimeAllFlights { get; set; }

        public int TotalJourneyTimeAllFlightsTotalHours => (int)this.TotalJourneyTimeAllFlights.TotalHours;

        public TimeSpan TotalJourneyGroundTimeInclMarriedLayoverTimeAllFlights { get; set; }

        public int TotalJourneyGroundTimeInclMarriedLayoverTimeAllFlightsTotalHours => (int)this.TotalJourneyGroundTimeInclMarriedLayoverTimeAllFlights.TotalHours;

        public TimeSpan TotalJourneyTimeInclMarriedLayoverTimeAllFlights { get; set; }

        public int TotalJourneyTimeInclMarriedLayoverTimeAllFlightsTotalHours => (int)this.TotalJourneyTimeInclMarriedLayoverTimeAllFlights.TotalHours;

        public bool HotelPhoneExists { get; set; }

        public bool CarPhoneExists { get; set; }

        public bool FlightGDSCO2Exists { get; set; }

        public decimal TotalGDSCO2AllFlights { get; set; }

        public bool FlightThrustCarbonCO2Exists { get; set; }

        public bool HotelThrustCarbonCO2Exists { get; set; }

        public bool CarThrustCarbonCO2Exists { get; set; }

        public bool TrainThrustCarbonCO2Exists { get; set; }

        public decimal TotalThrustCarbonCO2TonnesAllFlights { get; set; }

        /// <summary>
        /// Multiplies tonnes by 1000 and formats with "#.00", which drops a zero integer part and
        /// uses the current culture's separator. So 1.2345 t gives "1234.50", 0.0004 t gives ".40"
        /// and zero gives ".00". The hotel, car and train strings follow the same rule.
        /// </summary>
        public string TotalThrustCarbonCO2KgsAllFlights => (this.TotalThrustCarbonCO2TonnesAllFlights * 1000M).ToString("#.00");

        public decimal TotalThrustCarbonCO2TonnesAllHotels { get; set; }

        public string TotalThrustCarbonCO2KgsAllHotels => (this.TotalThrustCarbonCO2TonnesAllHotels * 1000M).ToString("#.00");

        public decimal TotalThrustCarbonCO2TonnesAllCars { get; set; }

        public string TotalThrustCarbonCO2KgsAllCars => (this.TotalThrustCarbonCO2TonnesAllCars * 1000M).ToString("#.00");

        public decimal TotalThrustCarbonCO2TonnesAllTrains { get; set; }

        public string TotalThrustCarbonCO2KgsAllTrains => (this.TotalThrustCarbonCO2TonnesAllTrains * 1000M).ToString("#.00");

        /// <summary>
        /// Sums the four stored tonne totals on each read, so it reflects later changes to any of
        /// them. The kilogram string below formats this sum the same way.
        /// </summary>
        public decimal TotalThrustCarbonCO2TonnesEntireBooking => this.TotalThrustCarbonCO2TonnesAllFlights + this.TotalThrustCarbonCO2TonnesAllHotels + this.TotalThrustCarbonCO2TonnesAllCars + this.TotalThrustCarbonCO2TonnesAllTrains;

        public string TotalThrustCarbonCO2KgsEntireBooking => (this.TotalThrustCarbonCO2TonnesEntireBooking * 1000M).ToString("#.00");
    }
}
