/*
 * Queries the GeoNames web service over plain HTTP GET and turns its XML replies into lists of
 * model objects. Each method builds a URL from the shared base address and an endpoint name, plus
 * a query string that always ends with the account username fragment. It sends the request through
 * SOAPHelper.SimpleGetRequest, parses the reply with XDocument and maps each matching element to
 * one result. Each child element a result needs must be present in the reply; a missing one makes
 * .Value throw.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.Common.General
{
    /// <summary>
    /// GeoCoding/GeoNames functions
    /// https://geonames.org/
    /// </summary>
    public class GeoCodingFunctions
    {
        private const string geoNamesBaseURL = "http://api.geonames.org/";
        /// <summary>
        /// The leading "&amp;" lets this fragment follow other parameters. GetPostalCodeCountries
        /// sends it as the whole parameter string.
        /// </summary>
        private const string geoUserName = "&username=YOUR_GEONAMES_USERNAME";

        /// <summary>
        /// Lookup a postal code
        /// </summary>
        /// <param name="postCode"></param>
        /// <param name="countryCode"></param>
        /// <returns></returns>
        public static List<GeoCodeData> LookUpPostCode(string postCode, string countryCode)
        {
            List<GeoCodeData> geoCodeDataList = new List<GeoCodeData>();
            // A null or empty postcode returns an empty list without contacting the service.
            if (string.IsNullOrEmpty(postCode)) { return geoCodeDataList; }

            string urlString = string.Format("{0}{1}", geoNamesBaseURL, "postalCodeSearch");
            StringBuilder sbParameters = new StringBuilder();
            // The postcode and country code are inserted exactly as given, without URL encoding.
            sbParameters.AppendFormat("postalcode={0}", postCode);
            if (!string.IsNullOrEmpty(countryCode))
            {
                sbParameters.AppendFormat("&country={0}", countryCode);
            }
            // Caps the reply at 10 matches. For postCode "SW1A" and countryCode "GB" the string
            // becomes "postalcode=SW1A&country=GB&maxRows=10&username=…".
            sbParameters.AppendFormat("&maxRows={0}{1}", "10", geoUserName);

            XDocument xDoc = XDocument.Parse(SOAPHelper.SimpleGetRequest(sbParameters.ToString(), urlString));
            // Descendants finds every "code" element at any depth, so each one becomes one result,
            // in document order.
            foreach (XElement xElement in xDoc.Descendants("code"))
            {
                geoCodeDataList.Add( new GeoCodeData()
                {
                    PostCode = xElement.Element("postalcode").Value,
                    Name = xElement.Element("name").Value,
                    CountryCode = xElement.Element("countryCode").Value,
                    Latitude = decimal.Parse(xElement.Element("lat").Value, CultureInfo.InvariantCulture),
                    Longitude = decimal.Parse(xElement.Element("lng").Value, CultureInfo.InvariantCulture),
                    AdminCode1 = xElement.Element("adminCode1").Value,
                    AdminName1 = xElement.Element("adminName1").Value,
                    AdminCode2 = xElement.Element("adminCode2").Value,
                    AdminName2 = xElement.Element("adminName2").Value,
                    AdminCode3 = xElement.Element("adminCode3").Value,
                    AdminName3 = xElement.Element("adminName3").Value,
                });
            }
            return geoCodeDataList;
        }
        /// <summary>
        /// Lists the countries for which the service holds postal code data, one entry per
        /// "country" element in the reply.
        /// </summary>
        public static List<GeoCodePostCodeCountry> GetPostalCodeCountries()
        {
            List<GeoCodePostCodeCountry> geoCodePostCodeCountryList = new List<GeoCodePostCodeCountry>();

            string urlString = string.Format("{0}{1}", geoNamesBaseURL, "postalCodeCountryInfo");
            // This endpoint takes no search parameters, so only the username fragment is sent.
            XDocument xDoc = XDocument.Parse(SOAPHelper.SimpleGetRequest(geoUserName, urlString));
            foreach (XElement xElement in xDoc.Descendants("country"))
            {
                geoCodePostCodeCountryList.Add( new GeoCodePostCodeCountry()
                {
                    CountryCode = xElement.Element("countryCode").Value,
                    CountryName = xElement.Element("countryName").Value,
                    NumPostalCodes = Convert.ToInt32(xElement.Element("numPostalCodes").Value),
                    MinPostalCode = xElement.Element("minPostalCode").Value,
                    MaxPostalCode = xElement.Element("maxPostalCode").Value,
                });
            }
            return geoCodePostCodeCountryList;
        }
          
       
    }
}
