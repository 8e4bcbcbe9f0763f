/*
 * Pricing detail for one quotation. It records state, use case, passenger types, the fare basis
 * split into code, primary code and ticket designator, class of service, baggage allowance, fare
 * family and loyalty data, plus PFC taxes and locations. PriceInfoIndicators, PFCTaxes and
 * Locations start empty. PassengerTypes stays null until assigned. All values are kept as strings,
 * with no parsing.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    public class OfferQuotationPriceInfo
    {
        public string PriceInfoNumber { get; set; }
        public string PriceInfoType { get; set; }
        public string PriceInfoState { get; set; }
        public string UseCaseName { get; set; }
        public string UseCaseType { get; set; }
        public string UseCaseSystemOwner { get; set; }
        public string UseCaseSystemMode { get; set; }
        public List<string> PriceInfoIndicators { get; set; } = new List<string>();
        public List<string> PassengerTypes { get; set; }
        public string FareBasisCode { get; set; }
        public string FareBasisPrimaryCode { get; set; }
        public string FareBasisTicketDesignator { get; set; }
        public string ClassOfService { get; set; }
        public string BaggageAllowanceType { get; set; }
        public string BaggageAllowanceUnit { get; set; }
        public string UpsellIndicator { get; set; }
        public string FareFamilyCode { get; set; }
        public string FareFamilyOwner { get; set; }
        public string LoyaltyProgram { get; set; }

        public List<OfferPrice> PFCTaxes { get; set; } = new List<OfferPrice>();
        public List<OfferPriceInfoLocationGroup> Locations { get; set; } = new List<OfferPriceInfoLocationGroup>();
    }
}
