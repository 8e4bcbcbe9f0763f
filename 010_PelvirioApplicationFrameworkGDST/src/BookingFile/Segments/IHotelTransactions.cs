/*
 * Declares hotel reads (basic, full and passive lists) and three void steps that add detail,
 * cancellation or room description to a Hotel the caller passes in.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments
{
    public interface IHotelTransactions
    {
        List<HotelBasic> GetHotelsBasic();
        List<Hotel> GetHotels();

        void AddHotelDetailedInformation(Hotel hotel);
        void AddHotelCancellationInformation(Hotel hotel);
        void AddHotelRoomDescription(Hotel hotel);

        List<Hotel> GetPassiveHotels();
    }
}
