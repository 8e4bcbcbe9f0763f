using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ContactData
{
    /// <summary>
    /// Reads phone numbers from AP elements that have at least one freetextDetail type other than
    /// P02.
    /// </summary>
    public class PhoneTransactions : IPhoneTransactions
    {
        public List<Models.GDS.BookingFile.ContactData.Phone> GetPhones()
        {
            List<Models.GDS.BookingFile.ContactData.Phone> phones = new List<Models.GDS.BookingFile.ContactData.Phone>();

            //get all the dataElementsIndiv elements that are Extra Element Freetext (AP) and that 
            //have a phone number (anything but P02 in the otherDataFreetext element)
            var elements = GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(de => de.Element("elementManagementData").Element("segmentName").Value == "AP" &&
                de.Descendants("otherDataFreetext").Descendants("freetextDetail").Where(ftd => ftd.Element("type").Value != "P02").Any());

            foreach (var element in elements)
            {
                AssociationsConverter associationsConverter = new AssociationsConverter(element);

                var phoneText = element.Element("otherDataFreetext").Element("longFreetext").Value;

                //extract the 2 or 3 letter city code from the phone number if it is there
                var cityCode = Regex.Match(phoneText, @"\b[A-Z]{2,3}(?=(\s|[0-9]+))");

                //strip out anything that is not a number or a plus sign from the phone text
                var phoneNumber = Regex.Replace(phoneText, @"[^\+\d]", string.Empty);

                var type = DataTypeConverter.DecipherOtherDataFreetextType(element);

                //handle edge style extra description types
                if (phoneText.EndsWith("-B")) type = "B";
                if (phoneText.EndsWith("-A")) type = "T";
                if (phoneText.EndsWith("-H")) type = "H";
                if (phoneText.EndsWith("-F")) type = "F";

                phones.Add(new Models.GDS.BookingFile.ContactData.Phone()
                {
                    OrigData = cityCode.Success ? phoneText.Replace(cityCode.Value, string.Empty).Trim() : phoneText,
                    CityCode = cityCode.Success ? cityCode.Value : string.Empty,
                    PhoneNumber = phoneNumber,
                    OrigNumber = Convert.ToInt32(element.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = associationsConverter.Passengers,
                    OrigSegmentAssociation = associationsConverter.Segments,
                    Type = type
                });
            }

            return phones;
        }
    }
}
