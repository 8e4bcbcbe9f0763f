/*
 * Represents a station known by Code and fetches its other details the first time they are needed.
 * Each getter that finds its field empty calls Populate, which asks Decoders.GetAmtrakStationInfo
 * about the code and copies all nine values in one pass. HasPopulated records a successful lookup,
 * so later reads of fields that came back empty do not query again. Only Code is needed up front,
 * and every other value can also be assigned through its setter.
 */
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class AmtrakStationInfo
    {
        private string _name;

        private string _cityName;

        private string _stateCode;

        private string _countryCodeTwoLetter;

        private string _latitude;

        private string _longitude;

        private string _cityTZTimeZoneName;

        private string _stationType;

        private string _etaLink;

        public AmtrakStationInfo(string code) => Code = code;

        public string Code { get; set; }

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name) && !string.IsNullOrEmpty(this.Code))
                    this.Populate();
                return this._name;
            }
            set => this._name = value;
        }

        public string CityName
        {
            get
            {
                if (string.IsNullOrEmpty(this._cityName) && !string.IsNullOrEmpty(this.Code))
                    this.Populate();
                return this._cityName;
            }
            set => this._cityName = value;
        }

        public string StateCode
        {
            get
            {
                if (string.IsNullOrEmpty(this._stateCode) && !string.IsNullOrEmpty(this.Code))
                    this.Populate();
                return this._stateCode;
            }
            set => this._stateCode = value;
        }

        public string CountryCodeTwoLetter
        {
            get
            {
                if (string.IsNullOrEmpty(this._countryCodeTwoLetter) && !string.IsNullOrEmpty(this.Code))
                    this.Populate();
                return this._countryCodeTwoLetter;
            }
            set => this._countryCodeTwoLetter = value;
        }

        public string Latitude
        {
            get
            {
                if (string.IsNullOrEmpty(this._latitude) && !string.IsNullOrEmpty(this.Code))
                    this.Populate();
                return this._latitude;
            }
            set => this._latitude = value;
        }

        public string Longitude
        {
            get
            {
                if (string.IsNullOrEmpty(this._longitude) && !string.IsNullOrEmpty(this.Code))
                    this.Populate();
                return this._longitude;
            }
            set => this._longitude = value;
        }

        public string CityTZTimeZoneName
        {
            get
            {
                // Unlike the first six getters, this one does not test Code. Populate checks Code
                // itself, though, so an empty code still causes no lookup.
                if (string.IsNullOrEmpty(this._cityTZTimeZoneName))
                    this.Populate();
                return this._cityTZTimeZoneName;
            }
            set => this._cityTZTimeZoneName = value;
        }

        public string StationType
        {
            get
            {
                if (string.IsNullOrEmpty(this._stationType))
                    this.Populate();
                return this._stationType;
            }
            set => this._stationType = value;
        }

        public string ETALink
        {
            get
            {
                if (string.IsNullOrEmpty(this._etaLink))
                    this.Populate();
                return this._etaLink;
            }
            set => this._etaLink = value;
        }

        private bool HasPopulated { get; set; }

        /// <summary>
        /// Populate overwrites all nine fields at once, including any the caller assigned, so a
        /// Name set before reading CityName is replaced by the looked-up name. The setters write
        /// straight to the fields and never call back into Populate, so there is no recursion.
        /// </summary>
        private void Populate()
        {
            if (this.HasPopulated)
                return;
            if (!string.IsNullOrEmpty(this.Code))
            {
                DalmeVia.EncodeDecode.AmtrakStationInfoRespDto stationInfo = Decoders.GetAmtrakStationInfo(this.Code);
                // An empty station name counts as a failed lookup. Nothing is copied and
                // HasPopulated stays false, so the next read of any empty field calls the decoder
                // again.
                if (!string.IsNullOrEmpty(stationInfo.AmtrakStationName))
                {
                    this.Name = stationInfo.AmtrakStationName;
                    this.CityName = stationInfo.CityName;
                    this.StateCode = stationInfo.StateCode;
                    this.CountryCodeTwoLetter = stationInfo.CountryCodeTwoLetter;
                    // The coordinates are stored as the string form of the decoder's values, not
                    // as numbers.
                    this.Latitude = stationInfo.AmtrakStationLatitude.ToString();
                    this.Longitude = stationInfo.AmtrakStationLongitude.ToString();
                    this.CityTZTimeZoneName = stationInfo.TZTimeZoneName;
                    this.StationType = stationInfo.StationType;
                    this.ETALink = stationInfo.ETALink;
                    this.HasPopulated = true;
                }
            }
        }
    }
}
