/*
 * Builds one ARNK model for each ARNK element in the cached booking XML (GDSCache.GDSPNR). Each
 * model holds the element's segment number and a start date borrowed from the nearest itinerary
 * segment numbered at or before it.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    public class ARNKTransactions : IARNKTransactions
    {
        /// <summary>
        /// Get List of ARNK Data
        /// </summary>
        public List<ARNK> GetARNKs()
        {
            List<ARNK> ARNKs = new List<ARNK>();

            var arnk = GDSCache.GDSPNR.Descendants("ARNK").Select(seg => seg);

            // This query is lazy, so the document is searched again for each ARNK.
            var nonAirSegs = GDSCache.GDSPNR.Descendants().Where(seg => seg.Name == "AirSeg" || seg.Name == "CarSeg" || seg.Name == "HtlSeg" || seg.Name == "NonAirSeg" || seg.Name == "OpenAirSeg");

            foreach (var item in arnk)
            {
                // Keeps segments whose SegNum is not greater than the ARNK's, in ascending order,
                // so the last is the nearest one. For example, ARNK 3 with segments 1, 2 and 5
                // picks 2.
                var prevSeg = nonAirSegs.Where(anySeg => anySeg.Descendants("SegNum").Any() && !(Convert.ToInt32(anySeg.Element("SegNum").Value) > Convert.ToInt32(item.Element("SegNum").Value))).OrderBy(anySeg => Convert.ToInt32(anySeg.Element("SegNum").Value));
                var lastDateTime = string.Empty;
                if (prevSeg.Any())
                {
                    var lastSeg = prevSeg.ToList().Last();
                    // Segments without a Dt element fall back to StartDt.
                    if (lastSeg.Descendants("Dt").Any())
                    {
                        lastDateTime = lastSeg.Element("Dt").Value;
                    }
                    else
                    {
                        lastDateTime = lastSeg.Element("StartDt").Value;
                    }
                }

                // With no earlier segment, StartDateTime is default(DateTime), and "0000" is
                // passed as the time.
                ARNKs.Add(new ARNK()
                {
                    OrigNumber = Convert.ToInt32(item.Element("SegNum").Value),
                    StartDateTime = !string.IsNullOrEmpty(lastDateTime) ? DateTimeConverter.ConvertLongHostFormat(lastDateTime, "0000") : new DateTime()
                });
            }

            return ARNKs;
        }
    }
}
