/*
 * Declares ticket reads at several levels: ticket numbers, simple tickets, full tickets
 * (optionally given flight and passenger lists), one ticket looked up by its full number string,
 * and ticket arrangements.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets
{
    public interface ITicketTransactions
    {
        List<TicketNumber> GetTicketNumbers();
        List<TicketSimple> GetTicketsSimple();
        List<Ticket> GetTickets();
        List<Ticket> GetTickets(List<Flight> flights, List<Passenger> passengers);
        Ticket GetTicketSpecificNumber(string fullTicketNumber);

        List<TicketArrangement> GetTicketArrangements();
    }
}
