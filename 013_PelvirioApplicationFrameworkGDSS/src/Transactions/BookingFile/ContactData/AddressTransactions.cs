/*
 * Builds billing and mailing address models from remark elements of the cached reservation in
 * GDSCache.GDSPNR. Both methods run the same scan and differ only in the remark type they select
 * and the Type code they assign, so a change to the remark layout must be made in both.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ContactData
{
    public class AddressTransactions : IAddressTransactions
    {
        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address> GetBillingAddresses()
        {
            List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address> addressesList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address>();
            // Every Remark under Remarks must carry a type attribute, because its Value is read
            // without a null check. Only remarks of type CLIADR are kept.
            var bAddressRemarks = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "CLIADR");
            foreach (var rmk in bAddressRemarks)
            {
                // Only the Text of the first RemarkLine is taken, so each address holds a
                // one-element list even when the remark has more lines.
                var lines = new List<string> {rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Element(GDSCache.SNSGetRes + "RemarkLine").Element(GDSCache.SNSGetRes + "Text").Value};
                // The remark's index attribute becomes OrigNumber, and the billing address is
                // tagged W.
                addressesList.Add(new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address
                                            {
                                                AddressData = lines,
                                                OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                                                Type = "W"
                                            }
                                 );
            }

            return addressesList;
        }

        public List<ApplicationFramework.Models.GDS.BookingFile.ContactData.Address> GetMailingAddresses()
        {
            List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address> addressesList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address>();
            // This is the same scan as the billing method, but it selects DELADR remarks and tags
            // the results D.
            var bAddressRemarks = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Remarks").Descendants(GDSCache.SNSGetRes + "Remark").Where(rmk => rmk.Attribute("type").Value == "DELADR");
            foreach (var rmk in bAddressRemarks)
            {
                var lines = new List<string> { rmk.Element(GDSCache.SNSGetRes + "RemarkLines").Element(GDSCache.SNSGetRes + "RemarkLine").Element(GDSCache.SNSGetRes + "Text").Value };
                addressesList.Add(new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData.Address
                {
                    AddressData = lines,
                    OrigNumber = Convert.ToInt32(rmk.Attribute("index").Value),
                    Type = "D"
                }
                                 );
            }

            return addressesList;
        }
    }
}
