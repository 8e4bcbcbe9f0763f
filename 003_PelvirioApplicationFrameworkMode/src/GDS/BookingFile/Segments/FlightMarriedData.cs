/*
 * Holds the marriage number and sequence tying a flight to its group, with layover, ground, flight
 * and journey times stored as given.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using Pelvirio.ApplicationFramework.Models.General;
    using System;

    public class FlightMarriedData
    {
        public bool IsMarriedFlight
        {
            get
            {
                // Blank, null and 0 mean not married; 12 means married, and so does 00.
                return     !string.IsNullOrWhiteSpace(this.MarriageNum) && this.MarriageNum != "0";
            }
        }

        public string MarriageNum { get; set; }

        public string MarriageNumSequence { get; set; }

        public IATACode LayoverPointIATA { get; set; }

        public TimeSpan LayoverTimeOnArrival { get; set; }

        public TimeSpan LayoverTimeBeforeDepature { get; set; }

        public TimeSpan GroupLayoverTime { get; set; }

        public TimeSpan GroupGroundTime { get; set; }

        public TimeSpan GroupFlightTime { get; set; }

        public TimeSpan GroupJourneyTime { get; set; }
    }
}
