namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// Group name and seat counts of a group booking.
    /// </summary>
    public class GroupBooking : BookingFileItem
    {
        public string GroupName { get; set; }
        public int NumberOfSeatsAllowed { get; set; }
        public int NumberOfSeatsAssigned { get; set; }
        public int NumberOfSeatsRemaining { get; set; }
    }
}
