/*
 * Groups one offer's identifiers, info entries, flight, hotel, car and ancillary segments, terms,
 * and quotations. Every list stays null until assigned, so readers must check before iterating.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    public class Offer
    {
        public string OfferID { get; set; }
        public string OfferNumber { get; set; }
        public List<OfferInfo> OfferInfos { get; set; }
        public List<Segments.Flight> Flights { get; set; }
        public List<Segments.Hotel> Hotels { get; set; }
        public List<Segments.Car> Cars { get; set; }
        public List<Segments.Ancillary> Aux { get; set; }
        public List<string> TermsAndConditions { get; set; }
        public List<OfferQuotation> Quotations { get; set; }
    }
}
