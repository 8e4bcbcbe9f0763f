/*
 * One flat record that joins a location with its city, state, metro, country and currency details.
 * The country and currency fields repeat the content of the country record in a flattened form
 * with prefixes.
 */
namespace DalmeVia.EncodeDecode
{
    public class IATAInfoRespDto
    {
        public string IATACode { get; set; }
        public string IATAName { get; set; }
        /// <summary>
        /// Latitude, longitude and altitude are decimals with no units or ranges enforced here. The
        /// city has its own coordinates and time zone name, kept separate from those of the
        /// location.
        /// </summary>
        public decimal IATALatitude { get; set; }
        public decimal IATALongitude { get; set; }
        public decimal IATAAltitude { get; set; }
        public string ICAOCode { get; set; }
        public string TZTimeZoneName { get; set; }
        public string CityCode { get; set; }
        public string CityName { get; set; }
        public string CityTZTimeZoneName { get; set; }
        public decimal CityLatitude { get; set; }
        public decimal CityLongitude { get; set; }
        public string StateCode { get; set; }
        public string MetroCode { get; set; }
        public string CountryCodeTwoLetter { get; set; }
        public string CountryCodeThreeLetter { get; set; }
        /// <summary>
        /// CountryCodeNumeric is an int, so leading zeros are not kept.
        /// </summary>
        public int CountryCodeNumeric { get; set; }
        public string CountryName { get; set; }
        public string CountryOfficialName { get; set; }
        public string CountryMainRegion { get; set; }
        public string CountrySubRegion { get; set; }
        public string CountryContinent { get; set; }
        /// <summary>
        /// The two bools and CurrencyDecimalPlaces fall back to false and 0 when unset, and these
        /// cannot be told apart from real values.
        /// </summary>
        public bool CountryHasEUMembership { get; set; }
        public bool CountryHasSchengenMembership { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencyName { get; set; }
        public int CurrencyDecimalPlaces { get; set; }
        public string GovUKTravelAdviceLink { get; set; }
        public string ETALink { get; set; }
    }
}
