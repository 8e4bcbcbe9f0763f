/*
 * Holds one passenger's special meal request from a booking file: its code, name, vendor and
 * status.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// A special meal request for a passenger.
    /// </summary>
    public class SpecialMeal : BookingFileItem
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Vendor Vendor { get; set; }
        public Status Status { get; set; }
        public PassengerName PaxName { get; set; }
        public string SabreNameNumber { get; set; }
    }
}
