using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// One line of a booking's history, with the codes and descriptions of the change it records.
    /// </summary>
    public class BookingHistoryItem : BaseModel
    {
        public int GroupID { get; set; }
        public int LineID { get; set; }
        public DateTime DateTimeStamp { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string SubDescription { get; set; }
        public string MainCode { get; set; }
        public string SubCode { get; set; }
        public string ActionCode { get; set; }
        public string ActionDescription { get; set; }
        public string RefField { get; set; }
    }
}
