/*
 * Decoded record for a carrier: its codes and name, country, two link strings, type, alliance and
 * a logo identifier. LogoGuid is kept as a string, so nothing here checks that it parses as a
 * Guid.
 */
namespace DalmeVia.EncodeDecode
{
    public class CarrierInfoRespDto
    {
        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public string HostVendorCode { get; set; }
        public string AirlineTicketCode { get; set; }
        public string AirlineCountry { get; set; }
        public string AirlineBaggageLink { get; set; }
        public string AirlineCheckinLink { get; set; }
        public string CarrierType { get; set; }
        public string AllianceMembership { get; set; }
        public string LogoGuid { get; set; }
    }
}
