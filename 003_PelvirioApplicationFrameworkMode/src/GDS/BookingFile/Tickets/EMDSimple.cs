/*
 * Holds a short summary of an EMD document: amount, confirmation number, IATA code, plating
 * carrier, ticket date, ticket number and status.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class EMDSimple : BookingFileItem
    {
        #region Properties

        public Money Amount { get; set; }
        public string ConfirmationNumber { get; set; }
        public string IATACode { get; set; }
        public Vendor PlatingCarrier { get; set; }
        public System.DateTime TicketDate { get; set; }
        public TicketNumber TicketNumber { get; set; }
        public Status Status { get; set; }

        #endregion Properties
    }
}
