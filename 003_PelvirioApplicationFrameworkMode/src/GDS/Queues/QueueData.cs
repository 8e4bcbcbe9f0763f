using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.Queues
{
    /// <summary>
    /// A queue's count, in total and by category.
    /// </summary>
    public class QueueData : BaseModel
    {
        public QueueData()
        {
            Categories = new List<QueueCategory>();
        }

        public string QNumber { get; set; }
        public string NickName { get; set; }
        public string OfficeID { get; set; }
        public int TotalNumberOnQueue { get; set; }
        public List<QueueCategory> Categories { get; set; }
    }

    /// <summary>
    /// A queue category's count, in total and by date range.
    /// </summary>
    public class QueueCategory : BaseModel
    {
        public QueueCategory()
        {
            DateRanges = new List<QueueDateRange>();
        }

        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public int NumInCategory { get; set; }
        public List<QueueDateRange> DateRanges { get; set; }
    }

    public class QueueDateRange : BaseModel
    {
        public string DateRangeId { get; set; }
        public int NumberInDateRange { get; set; }
    }
}
