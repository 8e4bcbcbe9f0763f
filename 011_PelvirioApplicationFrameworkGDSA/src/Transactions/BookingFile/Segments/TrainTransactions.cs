/*
 * Reads train bookings out of the cached booking record XML, keeping only itinerary entries with
 * segment name "RU" whose first long free text begins with "-TRAIN". That free text is parsed with
 * a regular expression loaded from configuration, and its named groups, together with the entry's
 * line number, departure date, status and company code, fill one Train per match. Entries whose
 * text does not match are skipped without error, and results follow the document order of the
 * itinerary entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments
{
    public class TrainTransactions : ITrainTransactions
    {
        #region Methods: Public

        public List<Train> GetTrains()
        {
            List<Train> lstTrains = new List<Train>();
            // Descendants searches at any depth, so itineraryInfo nodes nested anywhere below
            // originDestinationDetails are found; each is expected to carry
            // elementManagementItinerary with a segmentName.
            IEnumerable<XElement> Elements = GDSCache.GDSPNR
                .Descendants("originDestinationDetails")
                .Descendants("itineraryInfo")
                .Where(ii => ii.Element("elementManagementItinerary").Element("segmentName").Value == "RU");
            foreach (XElement Element in Elements)
            {
                XElement elementTP = Element.Element("travelProduct");
                IEnumerable<XElement> Element1Info = Element.Descendants("itineraryFreetext")
                    .Descendants("longFreetext");
                // Only the first longFreetext is examined; any later free text on the same entry
                // is ignored.
                if (Element1Info.Any())
                {
                    string PassiveXML = Element1Info.First().Value;
                    if (PassiveXML.StartsWith("-TRAIN"))
                    {
                        // The pattern is looked up by key for each entry; a group name absent from
                        // it yields an empty string value below rather than an exception.
                        Match match =
                            Regex.Match(PassiveXML,
                                Shared.Helpers.ZENMETRAConfigHelper.RegExFromSOA("Amadeus_TrainPassiveSegmentXML"));
                        if (match.Success)
                        {
                            // Start and end times are both combined with the single depDate of the
                            // entry, because the free text carries only times of day.
                            Train Train = new Train
                            {
                                OrigData = PassiveXML,
                                OrigNumber = Convert.ToInt32(Element.Element("elementManagementItinerary").Element("lineNumber").Value),
                                OrigSegmentAssociation =
                                        new StarString(GDSCache.AssociationsAndCharacter,
                                            Element.Element("elementManagementItinerary").Element("lineNumber").Value),
                                IsPassive = true,
                                Source = match.Groups["Vendor"].Value,
                                StartDateTime =
                                    DateTimeConverter.ConvertHostFormat(
                                        Element.Element("travelProduct").Element("product").Element("depDate").Value,
                                        match.Groups["DepTime"].Value),
                                StartPoint = match.Groups["DepPoint"].Value,
                                StartPointDecoded = match.Groups["DepName"].Value,
                                Status = new Status
                                {
                                    Code = Element.Element("relatedProduct").Element("status").Value
                                },
                                Vendor = new Vendor
                                {
                                    Code = elementTP.Element("companyDetail").Element("identification").Value,
                                    Name = match.Groups["Operator"].Value
                                },
                                BookingClass = match.Groups["Class"].Value,
                                ConfirmationNumber = match.Groups["ConfirmationNumber"].Value,
                                EndDateTime =
                                    DateTimeConverter.ConvertHostFormat(
                                        Element.Element("travelProduct").Element("product").Element("depDate").Value,
                                        match.Groups["EndTime"].Value),
                                EndPoint = match.Groups["EndPoint"].Value,
                                EndPointDecoded = match.Groups["EndName"].Value,
                                TrainNumber = match.Groups["TrainNum"].Value,
                            };
                            // An arrival clock time earlier than departure means the trip crossed
                            // midnight: departing 23:30 and arriving 01:15 on the same date gives
                            // an end before the start, so one day is added to make it 01:15 the
                            // following day; only one crossing is handled.
                            if (Train.EndDateTime < Train.StartDateTime)
                            {
                                Train.EndDateTime = Train.EndDateTime + TimeSpan.FromDays(1);
                            }
                            // Compared against local time with no time zone adjustment, so a trip
                            // counts as past once its arrival is earlier
                            // than the machine's clock.
                            Train.IsPast = DateTime.Now > Train.EndDateTime;
                            lstTrains.Add(Train);
                        }
                    }
                }
            }
            // Empty when no entry matches, never null.
            return lstTrains;
        }

        #endregion
    }
}
