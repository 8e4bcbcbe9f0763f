/*
 * Reads the phone entries of the cached booking XML into Phone models, one for each PhoneInfo
 * element, in document order. Each call walks GDSCache.GDSPNR afresh, so it reflects whatever
 * booking the cache holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ContactData
{
    public class PhoneTransactions : IPhoneTransactions
    {
        /// <summary>
        /// The phone fields of the booking (PhoneInfo: field number, city, type and number).
        /// </summary>
        public List<Phone> GetPhones()
        {
            var phones = new List<Phone>();
            foreach (XElement phone in GDSCache.GDSPNR.Descendants("PhoneInfo"))
            {
                // The Phone text fills both OrigData and PhoneNumber. A missing child element or a
                // non-numeric PhoneFldNum throws rather than being skipped. Both associations are
                // built from the association character alone, with no segment list.
                phones.Add(new Phone
                {
                    OrigData = phone.Element("Phone").Value,
                    OrigNumber = Convert.ToInt32(phone.Element("PhoneFldNum").Value),
                    CityCode = phone.Element("Pt").Value,
                    PhoneNumber = phone.Element("Phone").Value,
                    PhoneRemark = string.Empty,
                    Type = phone.Element("Type").Value,
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter)
                });
            }
            return phones;
        }
    }
}
