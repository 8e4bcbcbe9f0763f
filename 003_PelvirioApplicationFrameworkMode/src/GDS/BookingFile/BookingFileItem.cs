using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// Base of every element read from a booking file: the text, id and number the element had when
    /// read (Orig*) and as now held (Current*), with its passenger and segment associations.
    /// </summary>
    public abstract class BookingFileItem : BaseModel
    {
        #region Properties

        public string OrigData { get; set; }
        public string OrigID { get; set; }
        public int OrigNumber { get; set; }
        public StarString OrigPassengerAssociation { get; set; }
        public StarString OrigSegmentAssociation { get; set; }

        private string _currentData;
        /// <summary>
        /// The data as it stands now: the original data until something changes it.
        /// </summary>
        public string CurrentData { get => _currentData ?? OrigData; set => _currentData = value; }
        public int CurrentNumber { get; set; }
        private StarString _currentPassengerAssociation;
        /// <summary>
        /// The passengers as now associated: the original association until something changes it
        /// (the connectors hand a ticket's coupons this after matching the ticket to its passenger).
        /// </summary>
        public StarString CurrentPassengerAssociation { get => _currentPassengerAssociation ?? OrigPassengerAssociation; set => _currentPassengerAssociation = value; }
        public StarString CurrentSegmentAssociation { get; set; }

        #endregion
    }
}
