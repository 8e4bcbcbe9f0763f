/*
 * Collects email contact elements from the cached PNR XML in GDSCache.GDSPNR into Email models,
 * one per matching element, each with its line number, type and passenger and segment
 * associations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ContactData
{
    public class EmailTransactions : IEmailTransactions
    {
        public List<Models.GDS.BookingFile.ContactData.Email> GetEmails()
        {
            List<Models.GDS.BookingFile.ContactData.Email> emails = new List<Models.GDS.BookingFile.ContactData.Email>();

            //get all the dataElementsIndiv elements that are Extra Element Freetext (AP) and that have an email address (P02 in the otherDataFreetext element)
            var elements = GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(de => de.Element("elementManagementData").Element("segmentName").Value == "AP" &&
                de.Descendants("otherDataFreetext").Descendants("freetextDetail").Where(ftd => ftd.Element("type").Value == "P02").Any());

            // An AP element counts as an email if any freetextDetail type under it is P02; an
            // element that also carries another type is matched by the phone query in
            // PhoneTransactions as well.
            foreach (var element in elements)
            {
                AssociationsConverter associationsConverter = new AssociationsConverter(element);

                // Only the first otherDataFreetext and its longFreetext are read, with surrounding
                // whitespace trimmed; lineNumber must be numeric, or Convert.ToInt32 throws.
                emails.Add(new Models.GDS.BookingFile.ContactData.Email()
                {
                    OrigData = element.Element("otherDataFreetext").Element("longFreetext").Value.Trim(),
                    OrigNumber = Convert.ToInt32(element.Element("elementManagementData").Element("lineNumber").Value),
                    OrigPassengerAssociation = associationsConverter.Passengers,
                    OrigSegmentAssociation = associationsConverter.Segments,
                    Type = DataTypeConverter.DecipherOtherDataFreetextType(element)
                });
            }

            return emails;
        }
    }
}
