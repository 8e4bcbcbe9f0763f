/*
 * Holds one geocoded place with its postcode, coordinates and three levels of administrative codes
 * and names. It builds two strings from them: a semicolon-joined key for comparing admin data and
 * a readable display line.
 */
using System.Text;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class GeoCodeData
    {
        public string PostCode { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        public string AdminCode1 { get; set; }

        public string AdminName1 { get; set; }

        public string AdminCode2 { get; set; }

        public string AdminName2 { get; set; }

        public string AdminCode3 { get; set; }

        public string AdminName3 { get; set; }

        public string AdminCodeCompareString
        {
            // Null fields become empty text, so the positions never shift: "A", "B" and four nulls
            // give "A;B;;;;".
            get => this.AdminCode1 + ";" + this.AdminName1 + ";" + this.AdminCode2 + ";" + this.AdminName2 + ";" + this.AdminCode3 + ";" + this.AdminName3;
        }

        public string DisplayString
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder(this.Name);
                // AdminName1 is always added, even when empty, while levels 2 and 3 appear only
                // when set. Name "Springfield", AdminName1 "North", no AdminName2, AdminName3
                // "East" and country "US" give "Springfield, North, East (US)".
                stringBuilder.AppendFormat(", {0}", this.AdminName1);
                if (!string.IsNullOrEmpty(this.AdminName2))
                    stringBuilder.AppendFormat(", {0}", this.AdminName2);
                if (!string.IsNullOrEmpty(this.AdminName3))
                    stringBuilder.AppendFormat(", {0}", this.AdminName3);
                stringBuilder.AppendFormat(" ({0})", this.CountryCode);
                return stringBuilder.ToString();
            }
        }
    }
}
