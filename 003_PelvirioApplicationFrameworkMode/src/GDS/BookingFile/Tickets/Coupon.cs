/*
 * Describes one ticket coupon: its number, status in text and coded form, involuntary flag, fare
 * basis, and the flight summary read from the ticket image.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class Coupon : BookingFileItem
    {
        #region Properties

        public int Number { get; set; } //1
        public Status Status { get; set; } //OPEN FOR USE
        public string CodedStatus { get; set; } //O
        public string InvoluntaryIndicator { get; set; } //Y=Yes
        public FareBasis FareBasis { get; set; } //Nested class - FareBasis
		public bool CouponIsForACurrentFlight { get; set; } //internal use
		public Flight CouponFlightSummaryDetailsFromTicketImage { get; set; }


		#endregion Properties
	}
}
