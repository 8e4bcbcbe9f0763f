/*
 * Holds a location code and exposes its location, city, state, country, currency and advice-link
 * details, all filled lazily from one Decoders.GetIATAInfoFromIATACode call. Each getter checks
 * whether its value still looks unset and, if so, calls Populate. Populate copies every field from
 * the response through the public setters and then marks the instance as populated. The checks
 * differ by type: text properties test their own field, decimal properties need both an empty name
 * and a zero value, and the two flags test only the name.
 */
using System;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using DalmeVia.EncodeDecode;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class IATACode
    {
        /// <summary>
        /// Set after the first lookup whether or not it found a name, so getters that reach
        /// Populate again return without asking the decoder a second time.
        /// </summary>
        private bool HasPopulated { get; set; }

        /// <summary>
        /// Backing fields start as null, zero or false, and the getters read these defaults as not
        /// yet looked up.
        /// </summary>
        private string _name;
        private decimal _latitude;
        private decimal _longitude;
        private decimal _altitude;
        private decimal _timezoneOffset;
        private string _tzTimeZoneName;
        private string _cityCode;
        private string _cityName;
        private decimal _cityLatitude;
        private decimal _cityLongitude;
        private string _cityTZTimeZoneName;
        private string _stateCode;
        private string _metroCode;
        private string _countryTwoLetterCode;
        private string _countryThreeLetterCode;
        private string _countryNumericCode;
        private string _countryName;
        private string _countryOfficialName;
        private string _mainRegion;
        private string _subRegion;
        private bool _partOfEU;
        private bool _schengenMember;
        private string _continent;
        private string _currencyCode;
        private string _numDecimalPlaces;
        private string _currencyName;
        private string _govUKTravelAdviceLink;
        private string _etaLink;

        /// <summary>
        /// Only stores the code; nothing is looked up until a getter finds its value unset.
        /// </summary>
        public IATACode(string code)
        {
            Code = code;
        }

        /// <summary>
        /// Changing Code after a lookup has run does not refresh the other properties, because
        /// HasPopulated stays true.
        /// </summary>
        public string Code { get; set; }

        public string Name
        {
            get
            {
                // Reading Name first fills every other property in the same call, so later getters
                // either find their field set or enter Populate and return at once.
                if (string.IsNullOrEmpty(_name))
                {
                    Populate();
                }

                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public decimal Latitude
        {
            get
            {
                // Because of the empty-name test, once Name holds a value, whether from a lookup
                // or from the setter, a zero latitude is returned as it is with no lookup; the
                // other decimal properties follow the same rule.
                if (string.IsNullOrEmpty(_name) && _latitude == decimal.Zero)
                {
                    Populate();
                }

                return _latitude;
            }
            set
            {
                _latitude = value;
            }
        }

        public decimal Longitude
        {
            get
            {
                if (string.IsNullOrEmpty(_name) && _longitude == decimal.Zero)
                {
                    Populate();
                }

                return _longitude;
            }
            set
            {
                _longitude = value;
            }
        }

        public decimal Altitude
        {
            get
            {
                if (string.IsNullOrEmpty(_name) && _altitude == decimal.Zero)
                {
                    Populate();
                }

                return _altitude;
            }
            set
            {
                _altitude = value;
            }
        }

        /// <summary>
        /// Populate never assigns this property, so after a lookup it still holds whatever was set
        /// directly, zero by default.
        /// </summary>
        [Obsolete("Replaced with TZTimeZoneName")]
        public decimal TimezoneOffset
        {
            get
            {
                if (string.IsNullOrEmpty(_name) && _timezoneOffset == decimal.Zero)
                {
                    Populate();
                }

                return _timezoneOffset;
            }
            set
            {
                _timezoneOffset = value;
            }
        }

        public string TZTimeZoneName
        {
            get
            {
                // A value set by the caller is returned without a lookup, but if another getter
                // later triggers Populate and the response has a name, it is replaced by the
                // response's value.
                if (string.IsNullOrEmpty(_tzTimeZoneName))
                {
                    Populate();
                }

                return _tzTimeZoneName;
            }
            set
            {
                _tzTimeZoneName = value;
            }
        }

        public string CityCode
        {
            get
            {
                if (string.IsNullOrEmpty(_cityCode))
                {
                    Populate();
                }

                return _cityCode;
            }
            set
            {
                _cityCode = value;
            }
        }

        public string CityName
        {
            get
            {
                if (string.IsNullOrEmpty(_cityName))
                {
                    Populate();
                }

                return _cityName;
            }
            set
            {
                _cityName = value;
            }
        }

        public decimal CityLatitude
        {
            get
            {
                if (string.IsNullOrEmpty(_name) && _cityLatitude == decimal.Zero)
                {
                    Populate();
                }

                return _cityLatitude;
            }
            set
            {
                _cityLatitude = value;
            }
        }

        public decimal CityLongitude
        {
            get
            {
                if (string.IsNullOrEmpty(_name) && _cityLongitude == decimal.Zero)
                {
                    Populate();
                }

                return _cityLongitude;
            }
            set
            {
                _cityLongitude = value;
            }
        }

        public string CityTZTimeZoneName
        {
            get
            {
                if (string.IsNullOrEmpty(_cityTZTimeZoneName))
                {
                    Populate();
                }

                return _cityTZTimeZoneName;
            }
            set
            {
                _cityTZTimeZoneName = value;
            }
        }

        public string StateCode
        {
            get
            {
                // Text fields treat null and empty alike, so an empty string from the response
                // leaves the field looking unset; later reads re-enter Populate, which returns at
                // once because HasPopulated is true, and the empty value is returned.
                if (string.IsNullOrEmpty(_stateCode))
                {
                    Populate();
                }

                return _stateCode;
            }
            set
            {
                _stateCode = value;
            }
        }

        public string MetroCode
        {
            get
            {
                if (string.IsNullOrEmpty(_metroCode))
                {
                    Populate();
                }

                return _metroCode;
            }
            set
            {
                _metroCode = value;
            }
        }

        public string CountryTwoLetterCode
        {
            get
            {
                if (string.IsNullOrEmpty(_countryTwoLetterCode))
                {
                    Populate();
                }

                return _countryTwoLetterCode;
            }
            set
            {
                _countryTwoLetterCode = value;
            }
        }

        public string CountryThreeLetterCode
        {
            get
            {
                if (string.IsNullOrEmpty(_countryThreeLetterCode))
                {
                    Populate();
                }

                return _countryThreeLetterCode;
            }
            set
            {
                _countryThreeLetterCode = value;
            }
        }

        public string CountryNumericCode
        {
            get
            {
                if (string.IsNullOrEmpty(_countryNumericCode))
                {
                    Populate();
                }

                return _countryNumericCode;
            }
            set
            {
                _countryNumericCode = value;
            }
        }

        public string CountryName
        {
            get
            {
                if (string.IsNullOrEmpty(_countryName))
                {
                    Populate();
                }

                return _countryName;
            }
            set
            {
                _countryName = value;
            }
        }

        public string CountryOfficialName
        {
            get
            {
                if (string.IsNullOrEmpty(_countryOfficialName))
                {
                    Populate();
                }

                return _countryOfficialName;
            }
            set
            {
                _countryOfficialName = value;
            }
        }

        public string MainRegion
        {
            get
            {
                if (string.IsNullOrEmpty(_mainRegion))
                {
                    Populate();
                }

                return _mainRegion;
            }
            set
            {
                _mainRegion = value;
            }
        }

        public string SubRegion
        {
            get
            {
                if (string.IsNullOrEmpty(_subRegion))
                {
                    Populate();
                }

                return _subRegion;
            }
            set
            {
                _subRegion = value;
            }
        }

        public bool PartOfEU
        {
            get
            {
                // A false flag cannot be told apart from an unset one, so only the empty name
                // decides whether to look up; once Name is set, even by the caller, the flag's
                // current value is returned.
                if (string.IsNullOrEmpty(_name))
                {
                    Populate();
                }

                return _partOfEU;
            }
            set
            {
                _partOfEU = value;
            }
        }

        public bool SchengenMember
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    Populate();
                }

                return _schengenMember;
            }
            set
            {
                _schengenMember = value;
            }
        }

        public string Continent
        {
            get
            {
                if (string.IsNullOrEmpty(_continent))
                {
                    Populate();
                }

                return _continent;
            }
            set
            {
                _continent = value;
            }
        }

        public string CurrencyCode
        {
            get
            {
                if (string.IsNullOrEmpty(_currencyCode))
                {
                    Populate();
                }

                return _currencyCode;
            }
            set
            {
                _currencyCode = value;
            }
        }

        public string NumDecimalPlaces
        {
            get
            {
                if (string.IsNullOrEmpty(_numDecimalPlaces))
                {
                    Populate();
                }

                return _numDecimalPlaces;
            }
            set
            {
                _numDecimalPlaces = value;
            }
        }

        public string CurrencyName
        {
            get
            {
                if (string.IsNullOrEmpty(_currencyName))
                {
                    Populate();
                }

                return _currencyName;
            }
            set
            {
                _currencyName = value;
            }
        }

        public string GovUKTravelAdviceLink
        {
            get
            {
                if (string.IsNullOrEmpty(_govUKTravelAdviceLink))
                {
                    Populate();
                }

                return _govUKTravelAdviceLink;
            }
            set
            {
                _govUKTravelAdviceLink = value;
            }
        }
        
        public string ETALink
        {
            get
            {
                if (string.IsNullOrEmpty(_etaLink))
                {
                    Populate();
                }

                return _etaLink;
            }
            set
            {
                _etaLink = value;
            }
        }

        /// <summary>
        /// Private and called only from the getters here, so the lookup happens on the first read
        /// rather than at construction.
        /// </summary>
        private void Populate()
        {
            // The code "U/K" is never looked up and HasPopulated stays false for it; every getter
            // that finds an empty field comes back here and returns without doing anything.
            if (Code != "U/K" && !HasPopulated)
            {
                var response = Decoders.GetIATAInfoFromIATACode(Code);
                
                // A response with no name is treated as not found: nothing is copied, fields keep
                // their current or default values, and HasPopulated still prevents a retry.
                if (!string.IsNullOrEmpty(response.IATAName))
                {
                    // Writing through the setters overwrites anything the caller set before the
                    // first lookup, for every property listed here, not only the one whose getter
                    // started the call.
                    Name = response.IATAName;
                
                    // A zero coordinate from the response is returned as zero on later reads;
                    // HasPopulated stops it from causing a second lookup.
                    Latitude = response.IATALatitude;
                    Longitude = response.IATALongitude;
                    Altitude = response.IATAAltitude;
                    TZTimeZoneName = response.TZTimeZoneName;

                    CityCode = response.CityCode;
                    CityName = response.CityName;
                    CityLatitude = response.CityLatitude;
                    CityLongitude = response.CityLongitude;
                    CityTZTimeZoneName = response.CityTZTimeZoneName;

                    StateCode = response.StateCode;
                    MetroCode = response.MetroCode;

                    CountryTwoLetterCode = response.CountryCodeTwoLetter;
                    CountryThreeLetterCode = response.CountryCodeThreeLetter;
                    // The numeric country code is kept as its ToString text.
                    CountryNumericCode = response.CountryCodeNumeric.ToString();
                    CountryName = response.CountryName;
                    CountryOfficialName = response.CountryOfficialName;
                    MainRegion = response.CountryMainRegion;
                    SubRegion = response.CountrySubRegion;
                    PartOfEU = response.CountryHasEUMembership;
                    SchengenMember = response.CountryHasSchengenMembership;
                    Continent = response.CountryContinent;
                    
                    CurrencyCode = response.CurrencyCode;
                    // The decimal-places count is also kept as ToString text, so callers must
                    // parse NumDecimalPlaces to use it as a number.
                    NumDecimalPlaces = response.CurrencyDecimalPlaces.ToString();
                    CurrencyName = response.CurrencyName;
                    
                    GovUKTravelAdviceLink = response.GovUKTravelAdviceLink;
                    ETALink = response.ETALink;
                }

                // Set whatever the lookup returned, so a code that is not found costs one decoder
                // call per instance rather than one per getter.
                HasPopulated = true;
            }
        }
    }
}
