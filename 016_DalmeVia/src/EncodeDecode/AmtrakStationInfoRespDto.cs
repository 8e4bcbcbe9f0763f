/*
 * Holds the decoded details for one station: its code and name, postal address, coordinates, time
 * zone name, and a type and link string.
 */
namespace DalmeVia.EncodeDecode
{
    public class AmtrakStationInfoRespDto
    {
        public string AmtrakCode { get; set; }
        public string AmtrakStationName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string CityName { get; set; }
        public string StateCode { get; set; }
        public string PostCode { get; set; }
        public string CountryCodeTwoLetter { get; set; }
        /// <summary>
        /// The coordinates are decimal rather than double, so they hold base-10 values exactly. No
        /// range check is made on them in this class.
        /// </summary>
        public decimal AmtrakStationLatitude { get; set; }
        public decimal AmtrakStationLongitude { get; set; }
        public string TZTimeZoneName { get; set; }
        public string StationType { get; set; }
        public string ETALink { get; set; }
    }
}
