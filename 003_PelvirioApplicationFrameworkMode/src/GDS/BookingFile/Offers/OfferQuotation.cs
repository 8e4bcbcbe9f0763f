/*
 * One priced quotation of an offer for a passenger type, with flags, price lines, tax lines,
 * conversion rates and points. Flags, Prices, Taxes and Points start as empty lists. PricingInfos
 * and ConvertRates start as null. Taxes reuses the OfferPrice type, so tax lines carry the same
 * fields as price lines.
 */
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    public class OfferQuotation
    {
        public string QuoteID { get; set; }
        public string QuoteRefID { get; set; }
        public List<string> Flags { get; set; } = new List<string>();
        public string PaxType { get; set; }
        public string QuoteType { get; set; }
        public string QuoteTypeDescription { get; set; }
        public string QuoteTypeDecriptionText { get; set; }
        public List<OfferQuotationPriceInfo> PricingInfos { get; set; }
        public List<OfferPrice> Prices { get; set; } = new List<OfferPrice>();
        public List<OfferPrice> Taxes { get; set; } = new List<OfferPrice>();
        public List<OfferQuotationConvertRate> ConvertRates { get; set; }
        public List<string> Points { get; set; } = new List<string>();
    }
}
