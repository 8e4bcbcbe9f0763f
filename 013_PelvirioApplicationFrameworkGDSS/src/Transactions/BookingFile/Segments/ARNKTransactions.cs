/*
 * Builds one ARNK model for every Arunk element in the cached PNR XML held by GDSCache. Each
 * model's start date is copied from whatever comes just before the Arunk in sequence order. For
 * sequence 1, that is the first Poc element's Departure. For any later sequence, it is the segment
 * whose sequence is one lower.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments
{
    public class ARNKTransactions : IARNKTransactions
    {
        public List<ARNK> GetARNKs()
        {
            List<ARNK> parsedARNKs = new List<ARNK>();

            // Descendants walks the tree in document order, so the returned list follows the order
            // of the Arunk elements in the PNR XML.
            IEnumerable<XElement> parsedSegments = GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                .Descendants(GDSCache.SNSGetRes + "Segments")
                .Descendants(GDSCache.SNSGetRes + "Segment")
                .Descendants(GDSCache.SNSGetRes + "Arunk");

            foreach (XElement parsedARNK in parsedSegments)
            {
                // Stays at DateTime.MinValue when no earlier POC or segment supplies a date, so
                // callers see that value rather than null.
                DateTime segmentDateTime = new DateTime();
                // The sequence attribute must be present and numeric, or this line throws and the
                // whole parse stops.
                int segmentNumber = Convert.ToInt32(parsedARNK.Attribute("sequence").Value);

                // if its the first arunk a POC will be the only segment
                if (segmentNumber == 1)
                {
                    IEnumerable<XElement> pocList =
                        GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                            .Descendants(GDSCache.SNSGetRes + "Segments")
                        .Descendants(GDSCache.SNSGetRes + "Poc");

                    if (pocList.Any())
                    {
                        // Only the first Poc is consulted. A missing Departure child leaves the
                        // date at its default.
                        XElement pocDepartDate = pocList.First().Element(GDSCache.SNSGetRes + "Departure");

                        if (pocDepartDate != null)
                        {
                            segmentDateTime = DateTimeConverter.ConvertHostFormat(pocDepartDate.Value, false);
                        }
                    }
                }
                else
                {
                    // The attribute values are compared as strings, so an Arunk with sequence 3
                    // looks for the Segment whose sequence attribute is exactly "2".
                    string segmentBefore = (segmentNumber - 1).ToString();
                    IEnumerable<XElement> segments =
                        GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "PassengerReservation")
                            .Descendants(GDSCache.SNSGetRes + "Segments")
                            .Descendants(GDSCache.SNSGetRes + "Segment")
                            .Where(seg => seg.Attribute("sequence").Value == segmentBefore);

                    if (segments.Any())
                    {
                        // Only the first child element of the preceding Segment decides which date
                        // field is read, by its element name.
                        XElement segment = segments.First().Elements().First();

                        switch (segment.Name.LocalName)
                        {
                            case "Air":
                            case "Open":
                                {
                                    segmentDateTime = DateTimeConverter.ConvertHostFormat(segment.Element(GDSCache.SNSGetRes + "DepartureDateTime").Value, false);
                                    break;
                                }
                            case "Hotel":
                                {
                                    // Hotel dates are read through the SNSOpenRes namespace, while
                                    // the other segment kinds use SNSGetRes.
                                    segmentDateTime = DateTimeConverter.ConvertHostFormat(segment.Element(GDSCache.SNSOpenRes + "Reservation").Element(GDSCache.SNSOpenRes + "TimeSpanStart").Value, false);
                                    break;
                                }
                            case "Vehicle":
                                {
                                    segmentDateTime = DateTimeConverter.ConvertHostFormat(segment.Element(GDSCache.SNSGetRes + "PickUpDateTime").Value, false);
                                    break;
                                }
                            case "General":
                                {
                                    segmentDateTime = DateTimeConverter.ConvertHostFormat(segment.Element(GDSCache.SNSGetRes + "DateTime").Value, false);
                                    break;
                                }
                            // Any other segment kind leaves the date at its default.
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }

                // The association text combines GDSCache.AssociationsAndCharacter with the Arunk's
                // own sequence number.
                parsedARNKs.Add(new ARNK
                {
                    OrigNumber = segmentNumber,
                    OrigSegmentAssociation = new Pelvirio.ApplicationFramework.Models.General.StarString(GDSCache.AssociationsAndCharacter, segmentNumber.ToString()),
                    StartDateTime = segmentDateTime
                });
            }

            // An empty list is returned when the PNR contains no Arunk elements.
            return parsedARNKs;
        }
    }
}
