using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// A booking split from or into the current one.
    /// </summary>
    public class AssociatedBooking : BaseModel
    {
        public string RecordLocator { get; set; }
        public DateTime DateTimeStamp { get; set; }
        public string PerformedBy { get; set; }
        public bool ChildOfCurrentPNR { get; set; }
        public bool ParentOfCurrentPNR { get; set; }
    }
}
