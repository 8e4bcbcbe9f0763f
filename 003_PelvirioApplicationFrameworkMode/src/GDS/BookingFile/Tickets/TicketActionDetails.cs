/*
 * Records one action on a ticket: identifiers, transaction indicator, agency location, agent sine
 * and timestamp, plus a status and void and refund flags, each flag with its own timestamp.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class TicketActionDetails
    {
        #region Properties

        public string ID { get; set; }
        public string Index { get; set; }
        public string TransactionIndicator { get; set; }
        public string AgencyLocation { get; set; }
        public string AgentSine { get; set; }
        public DateTime TimeStamp { get; set; }

        public string Status { get; set; }
        public bool VoidIndicator { get; set; }
        public DateTime VoidTimeStamp { get; set; }

        public bool RefundedIndicator { get; set; }
        public DateTime RefundedTimeStamp { get; set; }

        #endregion Properties
    }
}
