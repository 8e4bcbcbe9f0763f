/*
 * Holds a ticketing arrangement entry with its date, queue details, vendor and city, and decodes
 * the city code into a name through the shared decoder service.
 */
using System;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets
{
    public class TicketArrangement : BookingFileItem
    {
        #region Properties

        public System.DateTime TicketingDate { get; set; }
        public string QueueBranch { get; set; }
        public System.DateTime QueueDateTime { get; set; }
        public Vendor Vendor { get; set; }
        public string Type { get; set; }
        public string Comment { get; set; }
        public string AccountNumber { get; set; }
        public string QueueNumber { get; set; }
        public string QueueCategory { get; set; }
        public string QueueDateRange { get; set; }
        public string QueueDataAsEntered { get; set; }
        public string City { get; set; } //QNQ SYD/AUD433.00/S CHK IN BTWN

        public string CityDecoded
        {
            get
            {
                if (string.IsNullOrEmpty(_cityDecoded))
                {
                    // Fetched once and kept. An empty result is not kept, so the lookup runs again
                    // on the next read.
                    _cityDecoded = Decoders.GetIATANamefromIATACode(City);
                }
                return _cityDecoded;
            }
        }

        //Prefix that means this is a Sabre TTL
        public string SabreQueueCode { get; set; }

        private string _cityDecoded = string.Empty;

        #endregion Properties
    }
}
