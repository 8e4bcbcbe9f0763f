/*
 * Turns the AIR entries of the cached booking whose product identification is ARNK into ARNK
 * models, one per entry in document order. Input comes from the shared GDSCache rather than from
 * parameters: GDSPNR supplies the entries, and AssociationsAndCharacter is passed to each segment
 * association.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments
{
    public class ARNKTransactions : IARNKTransactions
    {
        public List<ARNK> GetARNKs()
        {
            var arnks = new List<ARNK>();
            // segmentName is read on every itineraryInfo, and productDetails identification only
            // on AIR ones because of the short-circuit, so any entry missing those paths makes the
            // query throw a NullReferenceException.
            foreach (XElement itinerary in GDSCache.GDSPNR.Descendants("originDestinationDetails").Descendants("itineraryInfo").Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "AIR" && ii.Element("travelProduct").Element("productDetails").Element("identification").Value == "ARNK"))
            {
                XElement travelProduct = itinerary.Element("travelProduct");
                XElement elementManamgementItinerary = itinerary.Element("elementManagementItinerary");
                // lineNumber feeds both OrigNumber, where a non-integer throws FormatException,
                // and the segment association. Without a product element, StartDateTime stays
                // DateTime.MinValue.
                arnks.Add(
                    new ARNK()
                    {
                        OrigData = travelProduct.Element("productDetails").Element("identification").Value,
                        OrigNumber = Convert.ToInt32(elementManamgementItinerary.Element("lineNumber").Value),
                        OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, elementManamgementItinerary.Element("lineNumber").Value),
                        StartDateTime = travelProduct.Element("product") != null ? DateTimeConverter.ConvertHostFormat(travelProduct.Element("product").Element("depDate").Value, string.Empty, true, false) : default(DateTime)
                    });
            }
            return arnks;
        }
    }
}
