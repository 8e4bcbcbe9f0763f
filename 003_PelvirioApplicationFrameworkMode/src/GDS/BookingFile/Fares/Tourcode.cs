/*
 * Booking file item holding a tour code and its type.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class Tourcode : BookingFileItem
    {
        public string TourCode { get; set; }
        public string TourType { get; set; }
    }
}
