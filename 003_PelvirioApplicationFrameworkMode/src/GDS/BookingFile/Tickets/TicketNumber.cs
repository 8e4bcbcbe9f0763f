/*
 * Splits a ticket number into a three-digit airline code and a ten-digit part, and joins them back
 * into the full number, optionally with the conjunction end range. The airline vendor is built
 * from the padded code on demand unless one has been set.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class TicketNumber : BookingFileItem
    {
        #region Backing Fields

        private string _airlineTicketCode;

        private Vendor _airlineVendor;

        #endregion Backing Fields

        #region Properties

        public string TicketTenDigitNumber { get; set; }

        public string AirlineTicketCode
        {
            get
            {
                // Codes shorter than three characters get leading zeros, so "16" reads as "016".
                // Null or empty reads as an empty string.
                return !string.IsNullOrEmpty(_airlineTicketCode) ? _airlineTicketCode.PadLeft(3, '0') : "";
            }
            set => _airlineTicketCode = value;
        }

        public Vendor AirlineVendor
        {
            get
            {
                // Built once from the padded code and then kept. With no code it stays null.
                if (_airlineVendor == null && !string.IsNullOrEmpty(AirlineTicketCode))
                {
                    _airlineVendor = new Vendor(AirlineTicketCode);
                }
                return _airlineVendor;
            }
            set => _airlineVendor = value;
        }

        public string TicketConjunctionEndRange { get; set; }

        public string TicketPassengerType { get; set; } //ADT

        /// <summary>
        /// Code "016" and number "1234567890" give "0161234567890".
        /// </summary>
        public string FullTicketNumber => AirlineTicketCode + TicketTenDigitNumber;

        /// <summary>
        /// The slash is always added, so a missing end range leaves the number ending in "/".
        /// </summary>
        public string FullTicketNumberInclConjunction => AirlineTicketCode + TicketTenDigitNumber + "/" + TicketConjunctionEndRange;

        public string TicketNumberStatusInternalUseOnly { get; set; }
        public string SabreShortPaxNameOnTicket { get; set; }

        #region Refund Data Save

        public bool UnMatchedOrigPassengers { get; set; }
        public bool UnMatchedOrigSegments { get; set; }
        #endregion Refund Data Save

        #endregion Properties

        public TicketActionDetails TicketActionDetails { get; set; }
    }
}
