/*
 * Summarises one country's postal codes: its code and name, how many codes exist, and the lowest
 * and highest code as strings.
 */
namespace Pelvirio.ApplicationFramework.Models.General
{
    public class GeoCodePostCodeCountry
    {
        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public int NumPostalCodes { get; set; }

        public string MinPostalCode { get; set; }

        public string MaxPostalCode { get; set; }
    }
}
