/*
 * Reads OP elements from the cached PNR, matches their long free text against the configured
 * Amadeus_OptionQueueText pattern, and returns one OptionQueue for each match. Elements whose text
 * does not match are skipped. The values come from the named groups OID, OPText, Queue, Category
 * and Date.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class OptionQueueTransactions : IOptionQueueTransactions
    {
        public List<OptionQueue> GetOptionQueueElements()
        {
            List<OptionQueue> optionQueues = new List<OptionQueue>();

            // Every data element must have elementManagementData/segmentName, or this filter
            // throws.
            IEnumerable<XElement> dataElementsIndivs = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "OP");
            foreach (XElement dataElementsIndiv in dataElementsIndivs)
            {
                // The pattern is fetched from configuration for each element. A group name the
                // pattern lacks yields an empty Value rather than an error.
                Match matchOP = Regex.Match(dataElementsIndiv.Element("otherDataFreetext").Element("longFreetext").Value, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_OptionQueueText"));
                if (matchOP.Success)
                {
                    AssociationsConverter associations = new AssociationsConverter(dataElementsIndiv);

                    optionQueues.Add(new OptionQueue
                    {
                        GDSID = matchOP.Groups["OID"].Value,
                        OrigNumber = Convert.ToInt32(dataElementsIndiv.Element("elementManagementData").Element("lineNumber").Value),
                        OrigData = matchOP.Groups["OPText"].Value,
                        OrigPassengerAssociation = associations.Passengers,
                        OrigSegmentAssociation = associations.Segments,
                        QueueNumber = matchOP.Groups["Queue"].Value,
                        QueueCategory = matchOP.Groups["Category"].Value,
                        QueueDate = DateTimeConverter.ConvertSpecificFormat(matchOP.Groups["Date"].Value, "ddMMM")
                    });
                }
            }

            return optionQueues;
        }
    }
}
