/*
 * Describes a car location made of a main code, a category character and a number, along with
 * contact details and an Address. The code parts can be set one by one or parsed from a single
 * string by the second constructor, and FullLocationCode joins them back together.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class CarLocationDetails : BaseModel
    {
        public string LocationMainCode { get; set; }

        public string LocationCategory { get; set; }

        public string LocationNumber { get; set; }

        public string FullLocationCode
        {
            get
            {
                // Only the number is left-padded to two digits; the other parts are joined as they
                // are. "ABC", "T" and "1" give "ABCT01", and with no number the result is "ABCT".
                string str = string.IsNullOrEmpty(this.LocationNumber) ? string.Empty : this.LocationNumber.PadLeft(2, '0');
                return this.LocationMainCode + this.LocationCategory + str;
            }
        }

        public string LocationExpansionCode { get; set; }

        public string LocationName { get; set; }

        public string LocationCityName { get; set; }

        public Address LocationAddress { get; set; }

        public string LocationEmail { get; set; }

        public string LocationPhone { get; set; }

        public string LocationFax { get; set; }

        public string LocationEmergencyPhone { get; set; }

        public string BusinessHours { get; set; }

        public string LocationPickUpInstructions { get; set; }

        /// <summary>
        /// True when AddressData holds at least one entry. Both constructors create the Address,
        /// but if LocationAddress is later set to null this throws.
        /// </summary>
        public bool LocationAddressExists => this.LocationAddress.AddressData.Any<string>();

        public CarLocationDetails() => this.LocationAddress = new Address();

        /// <summary>
        /// Splits the input by length. Three characters become the main code alone. Seven give a
        /// five-character main code and a two-character number, with no category. Any other length
        /// is read as three characters of main code, one category character and the rest as number,
        /// so "ABCT01" becomes ABC, T and 01. Lengths 0 to 2 throw ArgumentOutOfRangeException, and
        /// null throws NullReferenceException.
        /// </summary>
        public CarLocationDetails(string sixCharCode)
        {
            this.LocationAddress = new Address();
            if (sixCharCode.Length == 3)
            {
                this.LocationMainCode = sixCharCode;
            }
            else if (sixCharCode.Length == 7)
            {
                this.LocationMainCode = sixCharCode.Substring(0, 5);
                this.LocationNumber = sixCharCode.Substring(5);
            }
            else
            {
                this.LocationMainCode = sixCharCode.Substring(0, 3);
                this.LocationCategory = sixCharCode.Substring(3, 1);
                this.LocationNumber = sixCharCode.Substring(4);
            }
        }
    }
}
