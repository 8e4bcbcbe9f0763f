/*
 * Decoded rail vendor record shaped like the carrier record: codes, name, country, two link
 * strings, type and a logo identifier stored as a string rather than a Guid.
 */
namespace DalmeVia.EncodeDecode
{
    public class RailVendorInfoRespDto
    {
        public string VendorCode { get; set; }
        public string VendorName { get; set; }
        public string IATATicketCode { get; set; }
        public string RailwayCountry { get; set; }
        public string RailBaggageLink { get; set; }
        public string RailCheckinLink { get; set; }
        public string VendorType { get; set; }
        public string LogoGuid { get; set; }
    }
}
