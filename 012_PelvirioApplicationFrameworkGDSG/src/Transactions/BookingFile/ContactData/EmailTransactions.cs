using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ContactData
{
    public class EmailTransactions : IEmailTransactions
    {
        /// <summary>
        /// The e-mail fields of the booking (Email: item number, type and data). The host keeps "@"
        /// as "//" and "_" as "--", as the remark senders write them, so both are turned back here.
        /// </summary>
        public List<Email> GetEmails()
        {
            var emails = new List<Email>();
            foreach (XElement email in GDSCache.GDSPNR.Descendants("Email"))
            {
                emails.Add(new Email
                {
                    OrigData = email.Element("Data").Value.Replace("//", "@").Replace("--", "_"),
                    OrigNumber = Convert.ToInt32(email.Element("ItemNum").Value),
                    Type = "E",
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter)
                });
            }
            return emails;
        }
    }
}
