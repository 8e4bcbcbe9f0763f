/*
 * Reads the booking's address fields from the cached booking XML in GDSCache.GDSPNR. Each
 * element's Address text is kept whole as OrigData and also split into lines, and the passenger
 * and segment associations start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ContactData
{
    public class AddressTransactions : IAddressTransactions
    {
        /// <summary>
        /// The address field of the booking (AddrInfo), one line per "*"-separated part.
        /// </summary>
        public List<Address> GetBillingAddresses()
        {
            return GetAddresses("AddrInfo");
        }

        /// <summary>
        /// The delivery (written) address field of the booking (DeliveryAddrInfo).
        /// </summary>
        public List<Address> GetMailingAddresses()
        {
            return GetAddresses("DeliveryAddrInfo");
        }

        private static List<Address> GetAddresses(string elementName)
        {
            var addresses = new List<Address>();
            // Numbering starts at 1 in document order on every call, so billing and mailing
            // addresses each count from 1.
            int number = 1;
            foreach (XElement address in GDSCache.GDSPNR.Descendants(elementName))
            {
                // Parts are trimmed and empty ones dropped: "1 HIGH ST* *LONDON" gives two lines.
                addresses.Add(new Address
                {
                    OrigData = address.Element("Address").Value,
                    OrigNumber = number++,
                    Type = "CustomerAddress",
                    AddressData = address.Element("Address").Value.Split('*').Select(l => l.Trim()).Where(l => l.Length > 0).ToList(),
                    OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter),
                    OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter)
                });
            }
            // Empty when the booking has no element of that name.
            return addresses;
        }
    }
}
