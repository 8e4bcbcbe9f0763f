/*
 * Conversion rate between two codes. Each side is described by a code, a context and a type, and
 * the rate itself is kept as an unparsed string.
 */
namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    public class OfferQuotationConvertRate
    {
        public string Rate { get; set; }
        public string ConvertRateType { get; set; }
        public string FromCode { get; set; }
        public string FromContext { get; set; }
        public string FromType { get; set; }
        public string ToCode { get; set; }
        public string ToContext { get; set; }
        public string ToType { get; set; }
    }
}
