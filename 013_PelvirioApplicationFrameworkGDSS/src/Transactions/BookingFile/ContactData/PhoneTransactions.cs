/*
 * Turns each PhoneNumber element of the cached reservation into a Phone model by matching its
 * Number text against a regular expression read from configuration under the key
 * Sabre_PhoneNumbers. Elements with no Number, or whose text does not match, are skipped rather
 * than reported.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.General;


using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ContactData
{
    public class PhoneTransactions : IPhoneTransactions
    {
        public List<Phone> GetPhones()
        {
            List<Phone> phonesList = new List<Phone>();
            var phonesData = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PhoneNumbers").Descendants(GDSCache.SNSGetRes + "PhoneNumber");
            foreach (var eachPhone in phonesData)
            {
                // G stays the type whenever the pattern has no Type group or that group did not
                // match.
                string numberType = "G";
                string cityCode;
                var eachPhoneString = eachPhone.Element(GDSCache.SNSGetRes + "Number")?.Value;
                if (eachPhoneString==null)
                {
                    continue;
                }

                var match = Regex.Match(eachPhoneString, ZENMETRAConfigHelper.RegExFromSOA("Sabre_PhoneNumbers"));

                if (!match.Success)
                {
                    continue;
                }
                else
                {
                    if (match.Groups["Type"].Success)
                    {
                        var type = match.Groups["Type"].Value;
                        // Type codes are translated: A becomes T, C becomes M, HTL becomes A, and
                        // any other code passes through unchanged, so a captured X stays X.
                        numberType = type == "A" ? "T" : 
                                            type == "C" ? "M" : 
                                            type == "HTL" ? "A" : type;
                    }

                    // cityCode is always assigned here before use, because the non-matching branch
                    // continues. The CityCode element is the fallback and may leave it null.
                    cityCode = match.Groups["CityCode"].Success ? match.Groups["CityCode"].Value :
                                    eachPhone.Element(GDSCache.SNSGetRes + "CityCode")?.Value;
                }

                // An unmatched Number group yields an empty PhoneNumber and an unmatched Remark
                // group an empty remark. Both associations are left empty.
                phonesList.Add(new Phone
                {
                    CityCode = cityCode,
                    OrigData = eachPhoneString,                    
                    PhoneNumber = match.Groups["Number"].Value,
                    PhoneRemark = match.Groups["Remark"].Success ? match.Groups["Remark"].Value : string.Empty,
                    OrigNumber = Convert.ToInt32(eachPhone.Attribute("index").Value),
                    Type = numberType,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                });
            }

            return phonesList;
        }
    }
}
