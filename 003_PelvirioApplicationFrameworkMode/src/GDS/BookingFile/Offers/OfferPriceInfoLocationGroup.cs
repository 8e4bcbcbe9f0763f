/*
 * A location reference inside a price info: a code together with its context and its location
 * type.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers
{
    public class OfferPriceInfoLocationGroup
    {
        public string Code { get; set; }
        public string Context { get; set; }
        public string LocationType { get; set; }
    }
}
