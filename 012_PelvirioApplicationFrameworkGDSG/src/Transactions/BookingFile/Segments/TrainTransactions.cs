/*
 * Builds train segments from the cached booking-file XML. Only NonAirSeg elements of type SUR
 * whose Text begins with TRAIN are read. Of those, only texts matching the configured
 * Travelport_TrainPassiveSegments pattern become Train objects, and the rest are skipped silently.
 * Stations, times, class, confirmation, operator and train number come from regex groups, while
 * segment number, date, status and vendor code come from XML elements.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    public class TrainTransactions : ITrainTransactions
    {
        /// <summary>
        /// Returns an empty list when no segment qualifies; every train returned is marked passive.
        /// </summary>
        public List<Train> GetTrains()
        {
            List<Train> tL = new List<Train>();
            foreach (XElement x in GDSCache.GDSPNR.Descendants("PNRBFRetrieve").Descendants("NonAirSeg").Where(nas => nas.Element("Type").Value == "SUR" && nas.Element("Text") != null && nas.Element("Text").Value.StartsWith("TRAIN")))
            {
                Match m = Regex.Match(x.Element("Text").Value, ZENMETRAConfigHelper.RegExFromSOA("Travelport_TrainPassiveSegments"));
                if (m.Success)
                {
                    Train t = new Train();
                    t.OrigData = x.Element("Text").Value;
                    t.OrigNumber = Convert.ToInt32(x.Element("SegNum").Value);
                    // The segment association is built from the cached association characters and
                    // this segment's number.
                    t.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, x.Element("SegNum").Value);
                    t.IsPassive = true;
                    t.Source = m.Groups["Vendor"].Value;
                    // Both times use the segment's single StartDt; an end time earlier than the
                    // start time is moved to the following day.
                    t.StartDateTime = DateTimeConverter.ConvertLongHostFormat(x.Element("StartDt").Value, m.Groups["DepTime"].Value);
                    t.StartPoint = m.Groups["DepPoint"].Value;
                    t.StartPointDecoded = m.Groups["DepName"].Value;
                    // The same parsed name fills both the decoded and station-name fields, here
                    // and for the end point.
                    t.StartPointStationName = m.Groups["DepName"].Value;
                    t.Status = new Status { Code = x.Element("Status").Value };
                    t.Vendor = new Vendor { Code = x.Element("Vnd").Value, Name = m.Groups["Operator"].Value };
                    t.BookingClass = m.Groups["Class"].Value;
                    t.ConfirmationNumber = m.Groups["ConfirmationNumber"].Value;
                    t.EndDateTime = DateTimeConverter.ConvertLongHostFormat(x.Element("StartDt").Value, m.Groups["EndTime"].Value);
                    if (t.EndDateTime < t.StartDateTime)
                        t.EndDateTime += TimeSpan.FromDays(1);
                    t.EndPoint = m.Groups["EndPoint"].Value;
                    t.EndPointDecoded = m.Groups["EndName"].Value;
                    t.EndPointStationName = m.Groups["EndName"].Value;
                    t.TrainNumber = m.Groups["TrainNum"].Value;
                    t.StartPointIATA.Name = t.StartPointDecoded;
                    t.EndPointIATA.Name = t.EndPointDecoded;
                    // Compares the local current time with the end time, so a train counts as past
                    // only once it has arrived.
                    t.IsPast = DateTime.Now > t.EndDateTime;
                    tL.Add(t);
                }
            }
            return tL;
        }
    }
}
