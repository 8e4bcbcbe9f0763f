/*
 * Marks a service request as the OSI kind, adding nothing to the base request.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests
{
    public class OSI : ServiceRequest
    {
    }
}
