using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    /// <summary>
    /// One price line in a quotation: an amount, a commission or a tax, with tax details when the
    /// line is a tax.
    /// </summary>
    public class OfferPrice
    {
        /// <summary>
        /// Specific to Amadeus - 170 = taxes, 180 = commission etc
        /// </summary>
        public string IDCode { get; set; }
        /// <summary>
        /// Money amount; CurrencyType gives the kind of currency next to it.
        /// </summary>
        public Money Amount { get; set; }
        public string CurrencyType { get; set; }
        public string Description { get; set; } //GDS - AMADEUS
        public string MiscValue { get; set; }
        public string PriceType { get; set; } //comm, comm amt, nrt, nuc, etc
        public string TaxIndicator { get; set; } //national, per person, country
        public bool TaxIsExempted { get; set; }
        public string TaxISOCode { get; set; }
        public string TaxNatureCode { get; set; }
        public string TaxRate { get; set; } //actual percentage
        public string Airport { get; set; }
        public string Bound { get; set; }
    }
}
