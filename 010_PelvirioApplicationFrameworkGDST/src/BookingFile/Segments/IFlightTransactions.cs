/*
 * Declares flight reads from the booking file at four levels (segment numbers, basic, normal,
 * detailed), page-counted reads from timetable and availability with an optional regex override, a
 * shopping read pairing fares with flights, and a CO2 step that takes a caller's flight list and
 * returns nothing.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments
{
    public interface IFlightTransactions
    {
        List<Flight> GetFlightSegmentNumbers();
        List<FlightBasic> GetFlightsFromBookingFileBasic();
        List<Flight> GetFlightsFromBookingFile();
        List<Flight> GetFlightsFromBookingFileDetailed();
        AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages);

        AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages);
        AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages, string RegexOverride);

        List<FareWithFlights> GetFlightsFromShopping();

        void PopulateWithCO2Details(List<Flight> flights);
    }
}
