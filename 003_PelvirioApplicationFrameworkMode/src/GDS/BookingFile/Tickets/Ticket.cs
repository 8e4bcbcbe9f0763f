/*
 * Models an issued ticket with its coupons, fare, payment and passenger data. It derives the
 * departure date and the exchange, void and refund states from the coupons. Each state test checks
 * the text of every coupon's status short name, so the coupon list drives all of them.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class Ticket : BookingFileItem
    {
        /// <summary>
        /// All three lists start empty rather than null, which the calculated properties rely on
        /// when they call Any on Coupons.
        /// </summary>
        public Ticket()
        {
            Endorsements = new List<FareEndorsement>();
            Coupons = new List<Coupon>();
            TicketIndicators = new List<string>();
        }

        #region Properties

        public string AgencyBillingNumber { get; set; }
        
        public List<Coupon> Coupons { get; set; }

        public System.DateTime DepartureDate
        {
            get
            {
                // Only the first coupon counts. Without coupons, fare basis or flight, the default
                // DateTime (year 1) is returned.
                if (Coupons.Any() && Coupons.First().FareBasis != null && Coupons.First().FareBasis.Flight != null)
                {
                    return Coupons.First().FareBasis.Flight.StartDateTime;
                }
                return new System.DateTime();
            }
        }
        public string DocumentType { get; set; } //ETR,EMD
        public List<FareEndorsement> Endorsements { get; set; }
        public string FareConstruction { get; set; }//CPH F/R - Fare Construction/fare through
        public FOPBase FormOfPayment { get; set; }
        public string IATANumber { get; set; }
        public string IssuingAgent { get; set; }
        public string IssuingPCC { get; set; }
        public PassengerName PassengerName { get; set; }
        public string PassengerType { get; set; }
        public Vendor PlatingCarrier { get; set; }
        public FarePrice Price { get; set; }
        public string RecordLocator { get; set; }
        public System.DateTime TicketingDate { get; set; }
        public TicketNumber TicketNumber { get; set; }
        public List<string> TicketIndicators { get; set; }
        public string TicketFareType { get; set; }
        public string TicketOfferType { get; set; }
        public string TourCode { get; set; }

        public string PreviousTicketNumber { get; set; }
        public System.DateTime PreviousTicketIssueDate { get; set; }

        #region Calculated properties on ticket

        public bool FullyExchangedTicket
        {
            get
            {
                if (Coupons.Any())
                {
                    // A coupon whose status or short name is missing fails the test, so one such
                    // coupon makes the ticket not fully exchanged. The match is a case-sensitive
                    // substring test.
                    return Coupons.TrueForAll(c => c.Status != null && !string.IsNullOrEmpty(c.Status.ShortName) && c.Status.ShortName.Contains("Exchanged"));
                }
                return false;
            }
        }

        public bool PartiallyExchangedTicket
        {
            get
            {
                if (Coupons.Any())
                {
                    // With three coupons of which two are Exchanged, this gives true. With all
                    // three Exchanged it gives false, because the ticket is fully exchanged
                    // instead.
                    return (Coupons.Any(c => c.Status != null && !string.IsNullOrEmpty(c.Status.ShortName) && c.Status.ShortName.Contains("Exchanged")) && !FullyExchangedTicket);
                }
                return false;
            }
        }

        public bool FullyVoidTicket
        {
            get
            {
                if (Coupons.Any())
                {
                    return Coupons.TrueForAll(c => c.Status != null && !string.IsNullOrEmpty(c.Status.ShortName) && c.Status.ShortName.Contains("Voided"));
                }
                return false;
            }
        }

        public bool FullyRefundedTicket
        {
            get
            {
                if (Coupons.Any())
                {
                    return Coupons.TrueForAll(c => c.Status != null && !string.IsNullOrEmpty(c.Status.ShortName) && c.Status.ShortName.Contains("Refunded"));
                }
                return false;
            }
        }

        public bool PartiallyRefundedTicket
        {
            get
            {
                if (Coupons.Any())
                {
                    // Refunds follow the same split: at least one refunded coupon, but not every
                    // one.
                    return (Coupons.Any(c => c.Status != null && !string.IsNullOrEmpty(c.Status.ShortName) && c.Status.ShortName.Contains("Refunded")) && !FullyRefundedTicket);
                }
                return false;
            }
        }

        #endregion Calculated properties on ticket

        #endregion Properties
    }
}
