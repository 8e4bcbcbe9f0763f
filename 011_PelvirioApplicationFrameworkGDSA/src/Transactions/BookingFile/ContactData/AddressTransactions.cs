/*
 * Builds address models from the cached PNR XML in GDSCache.GDSPNR and from ETR address nodes. The
 * two public list methods each run the same pipeline for one pair of segment names. Elements whose
 * segment name ends in a slash carry a structuredAddress, and DecipherStructuredAddress puts its
 * coded parts into a fixed order. Elements without the slash carry one comma-delimited
 * longFreetext, which is split as it stands. Both kinds then go through BuildAddress, which adds
 * the line number, type and associations. DecipherETRAddressDetails works alone on a single node
 * passed in by the caller and never reads the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ContactData
{
    /// <summary>
    /// Holds no state; every call re-reads the shared GDSCache.GDSPNR document, so results reflect
    /// whatever PNR is cached at that moment.
    /// </summary>
    public class AddressTransactions : IAddressTransactions
    {
        /// <summary>
        /// Returns all structured billing addresses first and then all freetext ones, so list order
        /// follows the segment kind rather than PNR line order; an empty list comes back when no AB
        /// element exists.
        /// </summary>
        public List<Models.GDS.BookingFile.ContactData.Address> GetBillingAddresses()
        {
            List<Models.GDS.BookingFile.ContactData.Address> addressList = new List<Models.GDS.BookingFile.ContactData.Address>();

            //get all dataElementsIndiv elements that contain billing addresses (Segment name of AB/)
            var structuredBillingAddressLines = GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "AB/");

            //get all dataElementsIndiv elements that contain billing addresses (Segment name of AB)
            var otherDataBillingAddressLines = GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "AB");


            // The queries above are lazy, so the document is searched as this loop starts; each
            // dataElementsIndiv must have elementManagementData/segmentName, or the filter throws
            // a NullReferenceException.
            foreach (var line in structuredBillingAddressLines)
            {
                //get all the address lines
                var addressLines = line.Element("structuredAddress").Elements("address");

                //decipher the linked address filling
                var lineAddressData = DecipherStructuredAddress(addressLines);

                //get the type of the address line
                var addressType = DataTypeConverter.DecipherStructuredAddressInformationType(line);

                //add the new address to the address list
                addressList.Add(BuildAddress(line, lineAddressData, addressType));
            }

            // Split keeps spaces and empty pieces: a longFreetext of "1 HIGH ST, ,LEEDS" gives "1
            // HIGH ST", " " and "LEEDS", and joining them in BuildAddress restores the original
            // text.
            foreach (var line in otherDataBillingAddressLines)
            {
                //split the data into chunks by commas, as the address lines from amadeus are comma delimited
                var fullLines = line.Element("otherDataFreetext").Element("longFreetext").Value.Split(',').ToList();

                //get the address type
                var addressType = DataTypeConverter.DecipherOtherDataFreetextType(line);

                //add the new address to the address list
                addressList.Add(BuildAddress(line, fullLines, addressType));
            }

            return addressList;
        }

        /// <summary>
        /// Runs the same pipeline as GetBillingAddresses, keyed on AM/ and AM instead of AB/ and
        /// AB, with structured results again placed before freetext ones.
        /// </summary>
        public List<Models.GDS.BookingFile.ContactData.Address> GetMailingAddresses()
        {
            List<Models.GDS.BookingFile.ContactData.Address> addressList = new List<Models.GDS.BookingFile.ContactData.Address>();

            //get all dataElementsIndiv elements that contain mailing addresses (Segment name of AM/)
            var structuredMailingAddressLines = GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "AM/");

            //get all dataElementsIndiv elements that contain mailing addresses (Segment name of AM)
            var otherDataMailingAddressLines = GDSCache.GDSPNR.Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "AM");


            foreach (var line in structuredMailingAddressLines)
            {
                //get all the address lines
                var addressLines = line.Element("structuredAddress").Elements("address");

                //decipher the linked address filling
                var lineAddressData = DecipherStructuredAddress(addressLines);

                //get the type of the address line
                var addressType = DataTypeConverter.DecipherStructuredAddressInformationType(line);

                //add the new address to the address list
                addressList.Add(BuildAddress(line, lineAddressData, addressType));
            }

            foreach (var line in otherDataMailingAddressLines)
            {
                //split the data into chunks by commas, as the address lines from amadeus are comma delimited
                var fullLines = line.Element("otherDataFreetext").Element("longFreetext").Value.Split(',').ToList();

                //get the address type
                var addressType = DataTypeConverter.DecipherOtherDataFreetextType(line);

                //add the new address to the address list
                addressList.Add(BuildAddress(line, fullLines, addressType));
            }

            return addressList;
        }

        /// <summary>
        /// Wraps address parts that are already in order with the PNR metadata; the list passed in
        /// is stored by reference, not copied.
        /// </summary>
        private Models.GDS.BookingFile.ContactData.Address BuildAddress(XElement addressElement, List<string> addressData, string addressType)
        {
            AssociationsConverter associationsConverter = new AssociationsConverter(addressElement);

            Models.GDS.BookingFile.ContactData.Address address = new Models.GDS.BookingFile.ContactData.Address();

            // lineNumber must be a numeric string; Convert.ToInt32 throws FormatException for text
            // such as "A" and OverflowException for values beyond the int range.
            address.OrigNumber = Convert.ToInt32(addressElement.Element("elementManagementData").Element("lineNumber").Value);
            address.AddressData = addressData;
            address.Type = addressType;
            address.OrigPassengerAssociation = associationsConverter.Passengers;
            address.OrigSegmentAssociation = associationsConverter.Segments;

            // For freetext input this rebuilds the original longFreetext exactly; for structured
            // input it gives the parts in DecipherStructuredAddress order, e.g. "C1,1 HIGH
            // ST,12345".
            address.OrigData = string.Join(",", addressData.ToArray());

            return address;
        }

        /// <summary>
        /// Flattens structuredAddress/address entries into their optionText values in a fixed
        /// order: CY, NA, A1, A2, PO, CI, ST, ZP, CO; within one code the document order is kept.
        /// Entries with any other option code are dropped, and an entry lacking option throws.
        /// Example: entries ZP 12345, A1 1 HIGH ST and CY C1 give C1, 1 HIGH ST, 12345.
        /// </summary>
        private List<string> DecipherStructuredAddress(IEnumerable<XElement> addressLines)
        {
            //linked address filling
            List<string> lineAddressData = new List<string>();

            //this defines the ordering of the address line building
            var countries1 = addressLines.Where(a => a.Element("option").Value == "CY");
            var countries2 = addressLines.Where(a => a.Element("option").Value == "NA");
            var addressLines1 = addressLines.Where(a => a.Element("option").Value == "A1");
            var addressLines2 = addressLines.Where(a => a.Element("option").Value == "A2");
            var poBoxes = addressLines.Where(a => a.Element("option").Value == "PO");
            var cities1 = addressLines.Where(a => a.Element("option").Value == "CI");
            var states = addressLines.Where(a => a.Element("option").Value == "ST");
            var zips = addressLines.Where(a => a.Element("option").Value == "ZP");
            var countries3 = addressLines.Where(a => a.Element("option").Value == "CO");

            // Each Where above re-enumerates addressLines, and Any and foreach enumerate it again,
            // so the input must be re-enumerable; the Elements sequence passed by both callers is.
            if (countries1.Any())
            {
                foreach (var country in countries1)
                {
                    // Every kept entry must have optionText, or reading its Value throws.
                    lineAddressData.Add(country.Element("optionText").Value);
                }
            }

            if (countries2.Any())
            {
                foreach (var country in countries2)
                {
                    lineAddressData.Add(country.Element("optionText").Value);
                }
            }

            if (addressLines1.Any())
            {
                foreach (var line in addressLines1)
                {
                    lineAddressData.Add(line.Element("optionText").Value);
                }
            }

            if (addressLines2.Any())
            {
                foreach (var line in addressLines2)
                {
                    lineAddressData.Add(line.Element("optionText").Value);
                }
            }

            if (poBoxes.Any())
            {
                foreach (var pobox in poBoxes)
                {
                    lineAddressData.Add(pobox.Element("optionText").Value);
                }
            }

            if (cities1.Any())
            {
                foreach (var city in cities1)
                {
                    lineAddressData.Add(city.Element("optionText").Value);
                }
            }

            if (states.Any())
            {
                foreach (var state in states)
                {
                    lineAddressData.Add(state.Element("optionText").Value);
                }
            }

            if (zips.Any())
            {
                foreach (var zip in zips)
                {
                    lineAddressData.Add(zip.Element("optionText").Value);
                }
            }

            if (countries3.Any())
            {
                foreach (var country in countries3)
                {
                    lineAddressData.Add(country.Element("optionText").Value);
                }
            }

            // An empty list results when no entry carries a known code, and BuildAddress then
            // turns it into an empty OrigData.
            return lineAddressData;
        }

        /// <summary>
        /// Maps one ETR address node's attributes onto a new Address in the order line, complement,
        /// cityName, stateCode, zip, countryCode; a null node yields an Address with nothing added.
        /// Missing attributes are skipped without placeholders, so positions in AddressData are not
        /// fixed: a node with only cityName and zip gives two entries. OrigData, OrigNumber and
        /// Type are left unset here.
        /// </summary>
        public Models.GDS.BookingFile.ContactData.Address DecipherETRAddressDetails(XElement etrAddressNode, bool includeComplementAttribute)
        {
            var address = new Models.GDS.BookingFile.ContactData.Address();

            if (etrAddressNode != null)
            {
                if (etrAddressNode.Attribute("line") != null)
                {
                    // Add is called directly on AddressData, so a new Address must already hold a
                    // list there.
                    address.AddressData.Add(etrAddressNode.Attribute("line").Value);
                }
                // complement is read only when the caller asks for it; otherwise it is left out
                // even when present.
                if (includeComplementAttribute)
                {
                    if (etrAddressNode.Attribute("complement") != null)
                    {
                        address.AddressData.Add(etrAddressNode.Attribute("complement").Value);
                    }

                }
                if (etrAddressNode.Attribute("cityName") != null)
                {
                    address.AddressData.Add(etrAddressNode.Attribute("cityName").Value);
                }
                if (etrAddressNode.Attribute("stateCode") != null)
                {
                    address.AddressData.Add(etrAddressNode.Attribute("stateCode").Value);
                }
                if (etrAddressNode.Attribute("zip") != null)
                {
                    address.AddressData.Add(etrAddressNode.Attribute("zip").Value);
                    // zip is the only attribute also copied to its own property, PostCode.
                    address.PostCode = etrAddressNode.Attribute("zip").Value;
                }
                if (etrAddressNode.Attribute("countryCode") != null)
                {
                    address.AddressData.Add(etrAddressNode.Attribute("countryCode").Value);
                }
            }

            return address;
        }
    }
}
