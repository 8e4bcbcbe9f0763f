/*
 * Returns tracked fare comparisons: identifiers and a timestamp, then each source's price paired
 * with a matching Saving field. Unlike in the request, every amount here is a string. Callers must
 * therefore parse the amounts before any arithmetic, and this class guarantees no number format.
 */
using System;

namespace DalmeVia.FocusFareFinder
{
    public class FFFTrackingInfoRespDto
    {
        /// <summary>
        /// DisplayCounter defaults to 0, and DateTimeStamp defaults to DateTime.MinValue when it is
        /// not filled.
        /// </summary>
        public int DisplayCounter { get; set; }
        public string GDSID { get; set; }
        public string RecLoc { get; set; }
        public DateTime DateTimeStamp { get; set; }
        public string Currency { get; set; }
        public string StoredFare { get; set; }
        public string BestPriceSameFlight { get; set; }
        public string BestPriceSameFlightSaving { get; set; }
        public string BestPriceSameDay { get; set; }
        public string BestPriceSameDaySaving { get; set; }
        public string LowestGDSPrice { get; set; }
        public string LowestGDSPriceSaving { get; set; }
        public string ExpediaPrice { get; set; }
        public string ExpediaPriceSaving { get; set; }
        public string EbookersPrice { get; set; }
        public string EbookersPriceSaving { get; set; }
        public string OpodoPrice { get; set; }
        public string OpodoPriceSaving { get; set; }
        public string STATravelPrice { get; set; }
        public string STATravelPriceSaving { get; set; }
        public string AirlinePrice { get; set; }
        public string AirlinePriceSaving { get; set; }
        /// <summary>
        /// UserId is an independent string and is not derived from any of the price fields above.
        /// </summary>
        public string UserId { get; set; }
    }
}
