/*
 * A simple booking-file fare with its price, ticketing deadline and issued tickets, held as
 * settable properties without validation.
 */
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class FareSimple : BookingFileItem
    {
        public Money Amount { get; set; }
        public DateTime LastDateToTicket { get; set; }
        public Vendor PlatingCarrier { get; set; }
        public string QuoteType { get; set; }
        public DateTime TicketDate { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public List<TicketNumber> TicketNumber { get; set; }
        public Status Status { get; set; }
    }
}
