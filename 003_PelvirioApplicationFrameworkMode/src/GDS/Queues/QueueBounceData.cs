namespace Pelvirio.ApplicationFramework.Models.GDS.Queues
{
    /// <summary>
    /// Where to place a booking on queue: office, queue, category and date range, with the
    /// received-from text to end it with.
    /// </summary>
    public class QueueBounceData : BaseModel
    {
        public string HostGDS { get; set; }
        public string OfficeID { get; set; }
        public string QueueNumber { get; set; }
        public string Category { get; set; }
        public string DateRange { get; set; }
        public string SpecificReceivedFrom { get; set; }
    }
}
