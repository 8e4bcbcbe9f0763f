using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// A seat held for a passenger on a flight or train, with its attribute codes.
    /// </summary>
    public class Seat : BookingFileItem
    {
        public Seat()
        {
            Attributes = new List<SeatAttribute>();
        }

        #region Properties

        public string Location { get; set; }
        public string Type { get; set; }
        public string TrainCoach { get; set; }
        public string SSRCode { get; set; }
        public Status Status { get; set; }
        public PassengerName PaxName { get; set; }
        public string SabreNameNumber { get; set; }
        public List<SeatAttribute> Attributes { get; set; }

        #endregion
    }
}
