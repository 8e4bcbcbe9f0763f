/*
 * Describes one rate period of a hotel stay with its amount, tax and surcharge, and works out the
 * number of nights from its dates.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class HotelRateBreakdown
    {
        public DateTime EffectiveDate { get; set; }

        public DateTime ExpireDate { get; set; }

        public Money RateAmount { get; set; }

        public Tax Tax { get; set; }

        public Money Surcharge { get; set; }

        /// <summary>
        /// Times are dropped before subtracting, so the 10th at 15:00 to the 13th at 11:00 gives 3
        /// nights. An unset ExpireDate (MinValue) gives 1.
        /// </summary>
        public int NumberOfNights => this.ExpireDate == DateTime.MinValue || !(this.ExpireDate != DateTime.MinValue) ? 1 : (this.ExpireDate.Date - this.EffectiveDate.Date).Days;
    }
}
