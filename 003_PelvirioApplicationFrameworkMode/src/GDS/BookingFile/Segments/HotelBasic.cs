namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    using System;

    /// <summary>
    /// A hotel stay segment.
    /// </summary>
    public class HotelBasic : Segment
    {
        private int _numberOfNights;

        public string ConfirmationNumber { get; set; }

        public DateTime EndDateTime { get; set; }

        public int NumberOfNights
        {
            get
            {
                // Zero is taken to mean not set, so the value is worked out from the dates on
                // each read and follows later date changes. Checking in on day 1 and out on day 4 gives 3.
                if (_numberOfNights == 0)
                {
                    return (EndDateTime.Date - StartDateTime.Date).Days;
                }

                return _numberOfNights;
            }

            set { _numberOfNights = value; }
        }

        public int NumberOfOccupants { get; set; }

        public int NumberOfRooms { get; set; }

        public string Name { get; set; }

        public string PropertyNumber { get; set; }

        public string PropertySabreCSLHotelCode { get; set; }

        public string PropertySabreCSLHotelCodeContext { get; set; }

        public string PropertySabreCSLSupplierChainCode { get; set; }

        public string PropertySabreCSLRatePlanName { get; set; }
    }
}
