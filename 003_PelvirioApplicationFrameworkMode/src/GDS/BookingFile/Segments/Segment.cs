namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
    using Pelvirio.ApplicationFramework.Models.General;
    using Pelvirio.ApplicationFramework.Models.ThrustCarbon.ResponseModels;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public abstract class Segment : BookingFileItem
    {
        public Segment()
        {
            this.AdditionalInfo = new List<AdditionalInfo>();
            this.AssociatedRemarks = new List<string>();
            this.ThrustCarbonDataFromAvailability = new Dictionary<string, EmissionResponse>();
        }

        /// <summary>
        /// Holds additional info for the Segment
        /// </summary>
        /// <value>The additional info.</value>
        public List<AdditionalInfo> AdditionalInfo { get; set; }

        /// <summary>
        /// Associated Numbers
        /// </summary>
        public List<string> AssociatedRemarks { get; set; }

        /// <summary>
        /// Status indicates a segment as being passive
        /// </summary>
        private bool? _isPassive;
        public bool? IsPassive
        {
            // The passive state is worked out once from Status and then stored. Changing Status
            // later does not update it unless IsPassive is set to null first.
            get { return this._isPassive ?? (this._isPassive = (this.Status != null && this.Status.StatusGroup == "Passive")); }
            set { this._isPassive = value; }
        }

        /// <summary>
        /// Status indicates a segment as being past
        /// </summary>
        public bool IsPast { get; set; }

        /// <summary>
        /// Holds what source the segment has been selected from. Like Sabre or Cache.
        /// </summary>
        /// <value>The source.</value>
        private string _source;
        public string Source
        {
            // If a source is not defined, return GDS

            get
            {
                if (string.IsNullOrEmpty(this._source))
                {
                    // Assigning null or empty stores "GDS" on the next read, so a source can never
                    // read as empty.
                    this._source = "GDS";
                }

                return this._source;
            }
            set { this._source = value; }
        }

        /// <summary>
        /// The date of the booking part.
        /// </summary>
        /// <value>The datetime info.</value>
        public DateTime StartDateTime { get; set; }

        private string _startPoint;

        public virtual String StartPoint
        {
            get
            {
                return this._startPoint;
            }
            set
            {
                this._startPoint = value;
                // Every assignment replaces StartPointIATA, which discards any country or name set
                // through the obsolete wrappers below.
                this.StartPointIATA = new IATACode(value);
            }
        }

        [Obsolete]
        public string StartPointCityDecoded
        {
            get
            {
                return this.StartPointIATA.CityName;
            }
        }
        [Obsolete]
        public string StartPointCountryCode
        {
            get
            {
                return this.StartPointIATA.CountryTwoLetterCode;
            }
            set
            {
                this.StartPointIATA.CountryTwoLetterCode = value;
            }
        }
        [Obsolete]
        public string StartPointCountryName
        {
            get
            {
                return this.StartPointIATA.CountryName;
            }
        }
        [Obsolete]
        public string StartPointDecoded
        {
            get
            {
                return this.StartPointIATA.Name;
            }
            set
            {
                this.StartPointIATA.Name = value;
            }
        }

        /// <summary>
        /// Holds the Status information
        /// </summary>
        /// <value>The status.</value>
        public Status Status { get; set; }

        /// <summary>
        /// Holds the Vendor information
        /// </summary>
        /// <value>The vendor.</value>
        public Vendor Vendor { get; set; }

        /// <summary>
        /// Gets the start point of the current segment as an IATA code.
        /// </summary>
        /// <value>The start point.</value>
        public IATACode StartPointIATA { get; set; }


        /// <summary>
        /// A stored startpoint for an availability request.
        /// </summary>
        public IATACode AvailabilityConnectingFlightStartPointIATA { get; set; }


        // Calendar (ICS) Properties

        public string ICSFileName { get; set; }
        public string ICSSubjectText { get; set; }
        public string ICSLocationText { get; set; }
        public string ICSDescriptionText { get; set; }
        public string ICSHTMLText { get; set; }

        // ThrustCarbon data

        /// <summary>
        /// Key used to match carbon emission data to this segment.
        /// </summary>
        public virtual string ThrustCarbonMatchKey
        {
            get
            {
                // The base key is vendor, upper-cased day and month, and start point, for example
                // "XX 05MAR LON". Vendor and StartPointIATA must be set or this throws.
                return this.Vendor.Code + " " + this.StartDateTime.ToString("ddMMM").ToUpper() + " " + this.StartPointIATA.Code;
            }
        }

        public EmissionResponse ThrustCarbonData { get; set; }

        /// <summary>
        /// Emission data calculated during availability, keyed by match key.
        /// </summary>
        public Dictionary<string, EmissionResponse> ThrustCarbonDataFromAvailability { get; set; }

        [Obsolete("Please use Calculated PNR Data model instead")]
        public decimal ThrustCarbonTonnesOfEmissionsTotalFlights { get; set; }
        [Obsolete("Please use Calculated PNR Data model instead")]
        public string ThrustCarbonKgsOfEmissionsTotalFlights
        {
            get
            {
                // Converts tonnes to kilograms. The "#.00" format drops the leading zero, so
                // 0.0005 tonnes shows as ".50", and zero shows as ".00".
                return (this.ThrustCarbonTonnesOfEmissionsTotalFlights * 1000).ToString("#.00");
            }
        }

        [Obsolete("Please use Calculated PNR Data model instead")]
        public decimal ThrustCarbonTonnesOfEmissionsTotalHotels { get; set; }
        [Obsolete("Please use Calculated PNR Data model instead")]
        public string ThrustCarbonKgsOfEmissionsTotalHotels
        {
            get
            {
                return (this.ThrustCarbonTonnesOfEmissionsTotalHotels * 1000).ToString("#.00");
            }
        }


        [Obsolete("Please use Calculated PNR Data model instead")]
        public decimal ThrustCarbonTonnesOfEmissionsTotalCars { get; set; }
        [Obsolete("Please use Calculated PNR Data model instead")]
        public string ThrustCarbonKgsOfEmissionsTotalCars
        {
            get
            {
                return (this.ThrustCarbonTonnesOfEmissionsTotalCars * 1000).ToString("#.00");
            }
        }
    }
}
