/*
 * Itinerary remark that adds no members to the shared Remark base.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks
{
    public class ItineraryRmk : Remark
    {

    }
}
