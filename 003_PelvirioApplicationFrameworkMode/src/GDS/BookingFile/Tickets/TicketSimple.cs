/*
 * Holds a short summary of a ticket: amount, confirmation number, IATA code, plating carrier,
 * ticket date, ticket number, status, and whether it was issued for a low-cost carrier.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class TicketSimple : BookingFileItem
    {
        #region Properties

        public Money Amount { get; set; }
        public string ConfirmationNumber { get; set; }
        public string IATACode { get; set; }
        public Vendor PlatingCarrier { get; set; }
        public System.DateTime TicketDate { get; set; }
        public TicketNumber TicketNumber { get; set; }
        public Status Status { get; set; }
        public bool TicketForLowCostCarrier { get; set; }

        #endregion Properties
    }
}
