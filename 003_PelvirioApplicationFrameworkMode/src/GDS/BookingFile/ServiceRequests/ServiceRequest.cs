/*
 * Base for the service request kinds, adding the vendor, status and number required to the common
 * booking-file item data.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests
{
    public abstract class ServiceRequest : BookingFileItem
    {
        #region Properties

        public Vendor Vendor { get; set; }
        public Status Status { get; set; }
        public int NumberRequired { get; set; }

        #endregion Properties
    }
}
