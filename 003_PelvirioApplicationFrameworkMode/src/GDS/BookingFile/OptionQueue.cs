using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// An option (queue placement on a date) held in the booking file.
    /// </summary>
    public class OptionQueue : BookingFileItem
    {
        public string GDSID { get; set; }
        public string QueueNumber { get; set; }
        public string QueueCategory { get; set; }
        public DateTime QueueDate { get; set; }
    }
}
