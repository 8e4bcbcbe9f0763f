using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    /// <summary>
    /// Start and end points of a fare. Setting either point also rebuilds its IATACode.
    /// </summary>
    public class FareStartEndPair
    {
        private string _startPoint;
        private string _endPoint;

        public string StartPoint
        {
            get { return _startPoint; }
            //OTA includes 2 char ISO country code, sometimes even 3 char city (EWR NYC in SkyLink). Max 6 chars on Ticket
            set { _startPoint = value; StartPointIATA = new IATACode(value); }
        }

        /// <summary>
        /// Overwritten whenever StartPoint is set, so a value set directly does not stay in line
        /// with StartPoint.
        /// </summary>
        public IATACode StartPointIATA { get; set; }

        public string EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; EndPointIATA = new IATACode(value); }
        }

        /// <summary>
        /// Overwritten whenever EndPoint is set.
        /// </summary>
        public IATACode EndPointIATA { get; set; }

        public int StartPointItemNumber { get; set; }
        public int EndPointItemNumber { get; set; }
    }
}
