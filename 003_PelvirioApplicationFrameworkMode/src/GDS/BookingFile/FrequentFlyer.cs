/*
 * Holds a passenger's frequent flyer number, vendor and status, read from a booking file.
 */
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// A passenger's frequent flyer number with the vendors it also accrues with.
    /// </summary>
    public class FrequentFlyer : BookingFileItem
    {
        /// <summary>
        /// Both lists start empty, so readers can add to them without a null check, though the
        /// public setters can still replace them with null.
        /// </summary>
        public FrequentFlyer()
        {
            CrossAccrualVendors = new List<CrossAccrualVendor>();
            PartnershipAirlineVendorCodes = new List<string>();
        }

        public string Number { get; set; }
        public Vendor Vendor { get; set; }
        public Status Status { get; set; }
        public PassengerName PaxName { get; set; }
        public string SabreNameNumber { get; set; }
        public List<CrossAccrualVendor> CrossAccrualVendors { get; set; }
        public List<string> PartnershipAirlineVendorCodes { get; set; }
    }
}
