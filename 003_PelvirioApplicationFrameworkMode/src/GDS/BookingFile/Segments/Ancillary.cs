/*
 * Models a non-flight segment that can carry tour, ship or vehicle, and limo details. Its end
 * point and end airport fall back to the segment's start when they are not given. Two ancillaries
 * count as equal when vendor code, ancillary type, start time and start airport code all match.
 * MatchesAncillaryAndConfirmationNum adds the confirmation number to that test.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments
{
    public class Ancillary : Segment
    {
        /// <summary>
        /// Null or empty means the end point is the same as the start, and EndPoint then reads
        /// StartPoint.
        /// </summary>
        private string _endPoint;

        private IATACode _endPointIATA;

        #region Properties

        public GeneralEnums.AncillaryTypes AncilType { get; set; }

        public string SubType { get; set; }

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

            // Setting the end point also rebuilds EndPointIATA from the same text. If EndPointIATA
            // is assigned first and EndPoint afterwards, the earlier code object is replaced.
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
                // A missing object and an object with an empty code both fall back to
                // StartPointIATA, so an ancillary at one place reports the same airport at both
                // ends.
                if (_endPointIATA == null || string.IsNullOrEmpty(_endPointIATA.Code))
                {
                    return StartPointIATA;
                }
                return _endPointIATA;
            }

            set { _endPointIATA = value; }
        }

        public int Quantity { get; set; }

        public string ConfirmationNumber { get; set; }

        public string ServiceInformation { get; set; }

        public string ShipOrVehicleName { get; set; }

        public string SpaceReserved { get; set; } //ie the deck/TOURCODE area on a cruise line i.e. CLUB

        public bool EKLimoDataAvailable { get; set; }
        public string EK_TicketingAirport { get; set; }
        public string EK_ArriveOrDepart { get; set; }
        public string EK_Info { get; set; }
        public string EK_FlightVendor { get; set; }
        public string EK_FlightNumber { get; set; }
        public IATACode EK_FlightStartPoint { get; set; }
        public IATACode EK_FlightEndPoint { get; set; }

        public string TourCode { get; set; }
        public string TourName { get; set; }
        public int TourNumberOfNights { get; set; }
        public string TourPrice { get; set; }
        public string TourRoomType { get; set; }
        public string TourCarInfo { get; set; }
        public string TourOption { get; set; }
        public string TourFeature { get; set; }
        public string TourMeal { get; set; }
        public string TourExtensionInfo { get; set; }
        public GeneralEnums.AmadeusOfferProductCategories AmadeusOfferProductCategory { get; set; }

        #endregion Properties

        #region Operator Overrides

        /// <summary>
        /// Equality ignores the confirmation number, end point, quantity and all tour and limo
        /// data. Two nulls are equal, and a null compared with an instance is not.
        /// </summary>
        public static bool operator ==(Ancillary firstAncillary, Ancillary secondAncillary)
        {
            if (firstAncillary is null && secondAncillary is null)
            {
                return true;
            }
            if (firstAncillary is null || secondAncillary is null)
            {
                return false;
            }

            return firstAncillary.Vendor.Code == secondAncillary.Vendor.Code && firstAncillary.AncilType == secondAncillary.AncilType && firstAncillary.StartDateTime == secondAncillary.StartDateTime && firstAncillary.StartPointIATA.Code == secondAncillary.StartPointIATA.Code;
        }

        public static bool operator !=(Ancillary firstAncillary, Ancillary secondAncillary)
        {
            return !(firstAncillary == secondAncillary);
        }

        public override bool Equals(object compareAncillary)
        {
            // A null argument or an object of another type returns false before the cast, so the
            // cast below cannot fail.
            if (!(compareAncillary is Ancillary))
            {
                return false;
            }

            return this == (Ancillary)compareAncillary;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Operator Overrides

        #region Methods

        public bool MatchesAncillaryAndConfirmationNum(Ancillary segment)
        {
            // Applies the four-field equality first and then requires equal confirmation numbers,
            // compared as ordinal strings, so two null numbers also match.
            return this == segment && ConfirmationNumber == segment.ConfirmationNumber;
        }

        #endregion Methods
    }
}
