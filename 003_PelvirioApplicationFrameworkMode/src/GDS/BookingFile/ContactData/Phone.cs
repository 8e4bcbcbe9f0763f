/*
 * Holds a phone contact entry with its city code, number and remark, and looks up the city name
 * for the code through the shared decoder service.
 */
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData
{
    public class Phone : BookingFileItem
    {
        #region Properties

        public string Type { get; set; } //AgencyPhone or CustomerPhone
        public string CityCode { get; set; } //CPH,SYD
        public string PhoneNumber { get; set; }
        public string PhoneRemark { get; set; }

        public string CityCodeDecoded
        {
            get
            {
                // The decoded name is fetched once and kept. An empty result is not kept, so the
                // lookup runs again on the next read.
                if (string.IsNullOrEmpty(_cityCodeDecoded))
                {
                    _cityCodeDecoded = Decoders.GetCityNameFromCityCode(CityCode);
                }
                return _cityCodeDecoded;
            }
        }

        private string _cityCodeDecoded = string.Empty;

        #endregion Properties
    }
}
