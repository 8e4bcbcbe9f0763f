/*
 * Plain data holder for an account's host and GDS identifiers, office number and name, postal
 * address, main phone, fax and email, and a separate OOH phone and email pair; it has no
 * behaviour, so every property is simply read and written.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class PelvirioAccountInfo
    {
        public string HostGDS { get; set; }
        public string GDSID { get; set; }
        public string PelvirioAccountNum { get; set; }
        public string PelvirioOfficeID { get; set; }
        public string PelvirioOfficeName { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
        public string MainPhone { get; set; }
        public string MainFax { get; set; }
        public string MainEmail { get; set; }
        public string OOHPhone { get; set; }
        public string OOHEmail { get; set; }
    }
}
