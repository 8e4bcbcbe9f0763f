/*
 * Tracks an offer's creation, sending, status and validity. Any DateTime that is never set reads
 * as DateTime.MinValue.
 */
using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    public class OfferInfo
    {
        public DateTime CreationDateTime { get; set; }
        public string CreationOffice { get; set; }
        public string OfferType { get; set; }
        public DateTime SentDateTime { get; set; }
        public string SentChannel { get; set; }
        public string SentContactInfo { get; set; }
        public string Status { get; set; }
        public DateTime ValidityEnd { get; set; }
    }
}
