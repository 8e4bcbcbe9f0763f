/*
 * Holds a request that records a fare comparison for a booking.
 */
using System.ComponentModel.DataAnnotations;

namespace DalmeVia.FocusFareFinder
{
    public class FFFTrackingInfoReqDto
    {
        [Required]
        public string GDSID { get; set; }
        public string RecLoc { get; set; }
        public string UserID { get; set; }
        [Required]
        public string Currency { get; set; }
        /// <summary>
        /// Required has no effect on decimal, which cannot be null. An omitted StoredFare or
        /// LowestGDSPrice binds as 0 and passes, and the two best-price fields also default to 0.
        /// </summary>
        [Required]
        public decimal StoredFare { get; set; }
        public decimal BestPriceSameFlight { get; set; }
        public decimal BestPriceSameDay { get; set; }
        [Required]
        public decimal LowestGDSPrice { get; set; }
    }
}
