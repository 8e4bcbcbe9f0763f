using System;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    /// <summary>
    /// Car rental segment; the end point falls back to the start point like Ancillary.
    /// </summary>
    public class CarBasic : Segment
    {
        private string _endPoint;
        private IATACode _endPointIATA;
        private int _numberOfDays;
        #region Properties

        public string ConfirmationNumber { get; set; }
        public System.DateTime EndDateTime { get; set; }

        public string EndPoint
        {
            get
            {
                if (string.IsNullOrEmpty(_endPoint))
                {
                    return StartPoint;
                }
                return _endPoint;
            }
            set
            {
                _endPoint = value;
                EndPointIATA = new IATACode(value);
            }
        }

        public IATACode EndPointIATA
        {
            get
            {
                if (_endPointIATA == null || string.IsNullOrEmpty(_endPointIATA.Code))
                {
                    return StartPointIATA;
                }
                return _endPointIATA;
            }
            set
            {
                _endPointIATA = value;
            }
        }

        public int NumberOfCars { get; set; }

        /// <summary>
        /// 0 means "compute": rental hours divided by 24 and rounded up, so 25 hours give 2 days.
        /// The result is not cached, so it follows later date changes; setting 0 restores computing.
        /// </summary>
        public int NumberOfDays
        {
            get
            {
                if (_numberOfDays == 0)
                {
                    // An unset EndDateTime before the start gives a negative count, which is not
                    // cached.
                    return Convert.ToInt32(Math.Ceiling((EndDateTime - StartDateTime).TotalHours / 24));
                }
                return _numberOfDays;
            }
            set { _numberOfDays = value; }
        }

        #endregion Properties
    }
}
