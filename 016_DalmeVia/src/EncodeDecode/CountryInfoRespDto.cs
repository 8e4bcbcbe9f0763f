/*
 * Decoded country record that combines codes, names, regions, currency, membership flags and
 * links.
 */
namespace DalmeVia.EncodeDecode
{
    public class CountryInfoRespDto
    {
        /// <summary>
        /// NumericCode is an int, so any leading zeros in a code are not kept.
        /// </summary>
        public int NumericCode { get; set; }
        public string ThreeLetterCode { get; set; }
        public string TwoLetterCode { get; set; }
        public string CountryName { get; set; }
        public string CountryOfficialName { get; set; }
        public string MainRegion { get; set; }
        public string SubRegion { get; set; }
        public string CurrencyCode { get; set; }
        /// <summary>
        /// NumberOfDecimalPlaces and the two bools fall back to 0 and false when unset, and these
        /// cannot be told apart from real values.
        /// </summary>
        public int NumberOfDecimalPlaces { get; set; }
        public string CurrencyName { get; set; }
        public bool PartOfEU { get; set; }
        public bool SchengenMembership { get; set; }
        public string Continent { get; set; }
        public string GovUKTravelAdviceLink { get; set; }
        public string ETALink { get; set; }
    }
}
