/*
 * Pairs two IATACode end points with a list of Flight segments. The list starts empty, so callers
 * can add to it without a null check.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class AvailOrTimetableResponse
    {
        public IATACode ReqStartPointIATA { get; set; }

        public IATACode ReqEndPointIATA { get; set; }

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight> AvailOrTTFlights { get; set; } = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight>();
    }
}
