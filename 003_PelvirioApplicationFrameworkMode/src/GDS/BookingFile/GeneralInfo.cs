/*
 * Gathers the header data of a booking file, such as the record locator, creator, office, dates
 * and status flags, along with its group booking and associated bookings.
 */
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    public class GeneralInfo : BaseModel
    {
        #region private backing fields

        private string _sabreHomePCC;

        /// <summary>
        /// Both nested members start non-null, so callers can read GroupBookingInfo and add to
        /// AssociatedBookings on a new instance without checking.
        /// </summary>
        public GeneralInfo()
        {
            GroupBookingInfo = new GroupBooking();
            AssociatedBookings = new List<AssociatedBooking>();
        }

        #endregion private backing fields

        #region Public Properties

        public string AccountNumber { get; set; }

        public string CreatingAgentID { get; set; }

        public DateTime CreationDate { get; set; }

        public string CreatingSetType { get; set; }

        public bool CurrentlyInUse { get; set; }

        public GroupBooking GroupBookingInfo { get; set; }

        public DateTime LastUpdated { get; set; }

        public string PNROfficeID { get; set; }

        public string ProfileName { get; set; }

        public string ProfileNameAgency { get; set; }

        public string ReceivedFrom { get; set; }

        public string RecordLocator { get; set; }

        public bool SimultaneousUpdates { get; set; }

        public bool TicketNumbersExist { get; set; }
        public bool FaresExist { get; set; }
        public bool ReissueFaresExist { get; set; }

        /// <summary>
        /// The Sabre home PCC; falls back to the PNR office ID when not set
        /// </summary>
        public string SabreHomePCC
        {
            get => !string.IsNullOrEmpty(_sabreHomePCC) ? _sabreHomePCC : PNROfficeID;
            // Setting null or an empty string brings the PNROfficeID fallback back into force,
            // because the getter skips an empty stored value.
            set => _sabreHomePCC = value;
        }

        public List<AssociatedBooking> AssociatedBookings { get; set; }

        #endregion
    }
}
