/*
 * Describes one linked entry with its office, account number, host, ID and country, all as plain
 * strings with no defaults.
 */
namespace DalmeVia.Authorisation
{
    public class LinkedGDSIDRespDto
    {
        public string OfficeID { get; set; }
        public string PelvirioAcctNum { get; set; }
        public string HostGDS { get; set; }
        public string GDSID { get; set; }
        public string Country { get; set; }
    }
}
