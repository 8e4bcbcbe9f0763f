using Newtonsoft.Json;
using System;

namespace Pelvirio.ApplicationFramework.Models.ThrustCarbon.RequestModels
{
    /// <summary>
    /// Base for every segment type. Each subclass constructor sets Type, and subclass fields are
    /// written because Newtonsoft serializes each element by its runtime type.
    /// </summary>
    public class SegmentBase
    {
        /// <summary>
        /// Type of Segment 
        /// Available types: air, hotel, family-hotel, car, ferry, rail
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Date display offer was generated in format - YYYY-MM-DD
        /// </summary>
        [JsonProperty("emitted_at")]
        public string EmittedAt { get; set; }
        [JsonProperty("origin")]
        public Location Origin { get; set; }
        [JsonProperty("destination")]
        public Location Destination { get; set; }
        /// <summary>
        /// Non-nullable, so an unset price is sent as 0.
        /// </summary>
        [JsonProperty("price")]
        public decimal Price { get; set; }
        [JsonProperty("price_currency")]
        public string PriceCurrency { get; set; }

        /// <summary>
        /// Origin and Destination start as empty Locations, so they serialize as objects with null
        /// fields rather than as null.
        /// </summary>
        public SegmentBase()
        {
            Origin = new Location();
            Destination = new Location();
        }
    }

    public class Location
    {
        [JsonProperty("city_code")]
        public string CityCode { get; set; }
        [JsonProperty("country_code")]
        public string CountryCode { get; set; }
        [JsonProperty("city_name")]
        public string CityName { get; set; }
        [JsonProperty("region")]
        public string Region { get; set; }
        [JsonProperty("iata")]
        public string Iata { get; set; }
        [JsonProperty("uic")]
        public string Uic { get; set; }
        [JsonProperty("sncf")]
        public string Sncf { get; set; }
        [JsonProperty("coordinates")]
        public Coordinates Coordinates { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        [JsonProperty("trainline_normalized_code")]
        public string TrainlineNormalizedCode { get; set; }

    }
    /// <summary>
    /// Both values are non-nullable, so a Coordinates object left unset sends 0,0; leave
    /// Coordinates null when the position is unknown.
    /// </summary>
    public class Coordinates
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }

    #region AIR
    /// <summary>
    /// Air Segment
    /// Type: air, aircraft_code, flight_number, travel_class, carrier_code
    /// </summary>
    public class TCAirSegment : SegmentBase
    {
        /// <summary>
        /// Defaults to 0 passengers when not set.
        /// </summary>
        [JsonProperty("passengers")]
        public int Passengers { get; set; }

        [JsonProperty("travel_class")]
        public string TravelClass { get; set; }

        [JsonProperty("carrier")]
        public string Carrier { get; set; }

        [JsonProperty("aircraft_type")]
        public string AircraftType { get; set; }

        [JsonProperty("flight_number")]
        public string FlightNumber { get; set; }

        [JsonProperty("config")]
        public TCAirConfig Config { get; set; }

        /// <summary>
        /// Methodology to be used. This field takes precedence over the others not being overwritten by other fields in the object.
        /// </summary>
        [JsonProperty("methodology_requested")]
        public string MethodologyRequested { get; set; } = "icao_plus";

        /// <summary>
        /// Type is fixed to "air". MethodologyRequested defaults to icao_plus on its own and is not
        /// read from ThrustCarbonConfig here.
        /// </summary>
        public TCAirSegment() : base()
        {
            this.Type = "air";
            Config = new TCAirConfig();
        }
    }

    /// <summary>
    /// WellToTankIncluded defaults to true here, whereas a blank config value gives null; copying
    /// the config value across can replace true with null.
    /// </summary>
    public class TCAirConfig
    {
        /// <summary>
        /// Specifies whether the meals been included or not on the flight.
        /// </summary>
        [JsonProperty("airline_meals_included")]
        public bool? AirlineMealsIncluded { get; set; }

        /// <summary>
        ///Specifies the evaluation of the level of impact of the other gases released during the flight.
        /// </summary>
        [JsonProperty("radiative_forcing_factor")]
        public decimal? RadiativeForcingFactor { get; set; }

        /// <summary>
        /// Specifies the methodology to calculate further upstream emissions in the fuel supply chain
        /// </summary>
        [JsonProperty("well_to_tank_methodology")]
        public string WellToTankMethodology { get; set; }

        /// <summary>
        /// Specifies the accounting of further upstream emissions in the fuel supply chain
        /// </summary>
        [JsonProperty("well_to_tank_included")]
        public bool? WellToTankIncluded { get; set; } = true;
    }
    #endregion

    #region CAR
    /// <summary>
    /// Car Segment 
    /// </summary>
    public class TCCarSegment : SegmentBase
    {
        /// <summary>
        /// Days and distance are ints that default to 0 when unset.
        /// </summary>
        [JsonProperty("days")]
        public int Days { get; set; }

        [JsonProperty("car_type")]
        public string CarType { get; set; }

        [JsonProperty("distance")]
        public int Distance { get; set; }

        /// <summary>
        /// Serialized as vendor_code whatever the property name.
        /// </summary>
        [JsonProperty("vendor_code")]
        public string VndCode { get; set; }

        public TCCarSegment() : base()
        {
            this.Type = "car";
        }
    }
    #endregion
    #region FERRY
    /// <summary>
    /// Ferry Segment
    /// </summary>
    public class TCFerrySegment : SegmentBase
    {
        [JsonProperty("distance")]
        public int Distance { get; set; }

        [JsonProperty("passengers")]
        public int Passengers { get; set; }

        [JsonProperty("ferry_passenger_type")]
        public string FerryPassengerType { get; set; }

        public TCFerrySegment() : base()
        {
            this.Type = "ferry";
        }
    }
    #endregion
    #region HOTEL
    /// <summary>
    /// Hotel Segment  with no hotels attached
    /// </summary>
    public class TCHotelSegment : SegmentBase
    {
        [JsonProperty("rooms")]
        public int Rooms { get; set; }
        [JsonProperty("nights")]
        public int Nights { get; set; }
        [JsonProperty("rating")]
        public int? Rating { get; set; }
        [JsonProperty("chain_code")]
        public string ChainCode { get; set; }
        /// <summary>
        /// Serialized as "location", separate from the inherited origin and destination, which are
        /// still sent.
        /// </summary>
        [JsonProperty("location")]
        public Location HtlLocation { get; set; }
        [JsonProperty("room_size_sqm")]
        public int? RoomSize { get; set; }
        [JsonProperty("includes_breakfast")]
        public bool? IncludesBreakfast { get; set; }

        public TCHotelSegment() : base()
        {
            Type = "hotel";
            this.HtlLocation = new Location();
            
        }
    }
    #endregion
    #region RAIL
    /// <summary>
    /// Rail Segment
    /// </summary>
    public class TCRailSegment : SegmentBase
    {
        /// <summary>
        /// Distance and passengers are ints that default to 0 when unset.
        /// </summary>
        [JsonProperty("distance")]
        public int Distance { get; set; }

        [JsonProperty("passengers")]
        public int Passengers { get; set; }

        [JsonProperty("rail_type")]
        public string RailType { get; set; }

        [JsonProperty("travel_class")]
        public string TravelClass { get; set; }

        [JsonProperty("supplier")]
        public string Supplier { get; set; }

        public TCRailSegment() : base()
        {
            this.Type = "rail";
        }
    }
    #endregion
}
