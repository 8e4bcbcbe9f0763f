/*
 * Builds an itinerary's routing from booking segments and works out the connection times between
 * flights. GetFullRouting sorts a copy of the segments, drops ARNK entries and walks the rest,
 * adding start and end points while skipping any point whose city code matches the point added
 * just before it. PopulateFlightTransitTimes uses the list in the order it is given and does not
 * sort it. It first fills each flight's gaps to its neighbours, then builds married-flight group
 * data from those gaps, so the first pass must come before the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;

namespace Pelvirio.ApplicationFramework.Models.Helpers
{
    public class SegmentHelpers
    {
        /// <summary>
        /// Returns the full itinerary routing for the given segments parameter
        /// </summary>
        public static List<IATACode> GetFullRouting(IEnumerable<Segment> segments)
        {
            // Sorting uses only the date part of StartDateTime, so segments on the same day are
            // ordered by OrigNumber rather than by clock time. ToList makes a new list, so the
            // RemoveAll below leaves the caller's collection unchanged.
            List<Segment> segs = segments.OrderBy(x => x.StartDateTime.Date).ThenBy(y => y.OrigNumber).ToList();

            // Remove 'ARNK' segments from the collection
            segs.RemoveAll(s => s is ARNK);

            List<IATACode> tripPoints = new List<IATACode>();

            // If every segment was ARNK, or none were passed, the result is an empty list.
            if (segs.Any() == true)
            {
                var firstSeg = segs.First();

                // add the first start point
                if (firstSeg.StartPoint == "U/K" && firstSeg is Train)
                {
                    var train = (Train)firstSeg;
                    var startPoint = string.IsNullOrEmpty(train.StartPointStationName) ? train.StartPointInfo : train.StartPointStationName;
                    tripPoints.Add(new IATACode(train.StartPointDecoded) { Name = startPoint, CityCode = train.StartPointDecoded, CityName = startPoint });
                }
                else
                {
                    if (firstSeg.StartPointIATA != null)
                    {
                        tripPoints.Add(firstSeg.StartPointIATA);
                    }
                }

                // Each point is compared only with the last point added, and by CityCode. For
                // LON→PAR then PAR→ROM the result is LON, PAR, ROM. Two airports that share a city
                // code merge into one point, while a later return to LON is still added.
                segs.ForEach(seg =>
                {

                    // Here the return only ends this lambda call, so it acts as a continue. A
                    // train's end point is added only when its EndPoint is also "U/K".
                    if (seg is Train && seg.StartPoint == "U/K")
                    {
                        var trainSeg = (Train)seg;

                        if (trainSeg.StartPoint == "U/K" && tripPoints.LastOrDefault()?.CityCode != trainSeg.StartPointDecoded)
                        {
                            var startPoint = string.IsNullOrEmpty(trainSeg.StartPointStationName) ? trainSeg.StartPointInfo : trainSeg.StartPointStationName;

                            tripPoints.Add(new IATACode(trainSeg.StartPointDecoded) { Name = startPoint, CityCode = trainSeg.StartPointDecoded, CityName = startPoint });

                        }

                        if (trainSeg.EndPoint == "U/K" && tripPoints.LastOrDefault()?.CityCode != trainSeg.EndPointDecoded)
                        {
                            var endPoint = string.IsNullOrEmpty(trainSeg.EndPointStationName) ? trainSeg.EndPointInfo : trainSeg.EndPointStationName;

                            tripPoints.Add(new IATACode(trainSeg.EndPointDecoded) { Name = endPoint, CityCode = trainSeg.EndPointDecoded, CityName = endPoint });

                        }

                        return;
                    }
                    else
                    {
                        // Segments other than flights add only their start point, so for example a
                        // hotel never adds an end point.
                        if (seg.StartPointIATA != null && string.IsNullOrEmpty(seg.StartPointIATA.Code) == false && tripPoints.LastOrDefault()?.CityCode != seg.StartPointIATA.CityCode)
                        {
                            tripPoints.Add(seg.StartPointIATA);
                        }

                        if (seg is Flight || seg is FlightBasic)
                        {
                            var fltSeg = (seg as FlightBasic);

                            if (fltSeg.EndPointIATA != null && string.IsNullOrEmpty(fltSeg.EndPointIATA.Code) == false && tripPoints.LastOrDefault()?.CityCode != fltSeg.EndPointIATA.CityCode)
                            {
                                tripPoints.Add(fltSeg.EndPointIATA);
                            }
                        }
                    }

                });
            }

            return tripPoints;
        }

        /// <summary>
        /// Does nothing for a null or empty list. The flights must already be in travel order,
        /// because neighbours are found by list index.
        /// </summary>
        public static void PopulateFlightTransitTimes(List<Flight> flights)
        {

            if (flights != null && flights.Any())
            {
                for (int f = 0; f < flights.Count(); f++)
                {
                    Flight flt = flights[f];

                    // only set next transit time if there is a next flight in list
                    if (flights.Count() > (f + 1))
                    {
                        var nextFlt = flights[f + 1];

                        // If either time is DateTime.MinValue, the gap is not set and the property
                        // keeps its old value. For a flight landing at 10:00 and the next leaving
                        // at 12:30, the first gets HoursToNextFlight 2:30 and the second gets
                        // HoursToPreviousFlight 2:30. Overlapping flights give a negative span.
                        if (nextFlt.StartDateTime != DateTime.MinValue && flt.EndDateTime != DateTime.MinValue)
                        {
                            TimeSpan ts = nextFlt.StartDateTime - flt.EndDateTime;

                            flt.HoursToNextFlight = ts;
                        }
                    }

                    // only set prev transit time if there is a previous flight in list
                    if (f > 0)
                    {
                        var prevFlt = flights[f - 1];

                        if (flt.StartDateTime != DateTime.MinValue && prevFlt.EndDateTime != DateTime.MinValue)
                        {
                            TimeSpan ts = flt.StartDateTime - prevFlt.EndDateTime;

                            flt.HoursToPreviousFlight = ts;
                        }
                    }

                }

                // popupate married group data
                var marriedFlightGroups = flights.Where(flt => flt.FlightMarriedData.IsMarriedFlight == true).GroupBy(flt => flt.FlightMarriedData.MarriageNum);

                // Groups keep the order of the list. Only flights marked as married are grouped,
                // keyed by MarriageNum.
                foreach (var fltgrp in marriedFlightGroups)
                {
                    // Every member except the last takes its HoursToNextFlight as its arrival
                    // layover. That gap is measured to the next flight in the whole list, so it
                    // equals the gap to the next group member only when the group's flights sit
                    // next to each other.
                    foreach (var mgflg in fltgrp.Take(fltgrp.Count() - 1))
                    {
                        mgflg.FlightMarriedData.LayoverTimeOnArrival = mgflg.HoursToNextFlight;
                        mgflg.FlightMarriedData.LayoverPointIATA = new IATACode(mgflg.EndPointIATA.Code);
                    }

                    // Every member except the first takes its gap to the previous flight as its
                    // layover before departure.
                    foreach (var mgflg in fltgrp.Skip(1))
                    {
                        mgflg.FlightMarriedData.LayoverTimeBeforeDepature = mgflg.HoursToPreviousFlight;
                    }

                    TimeSpan grpLayoverTime = new TimeSpan();
                    TimeSpan grpGrounTime = new TimeSpan();
                    TimeSpan grpFlightTime = new TimeSpan();
                    TimeSpan grpTotalTime = new TimeSpan();

                    //Calculate married flight group time details
                    foreach (var mgflg in fltgrp)
                    {
                        // The last member's arrival layover is not set above, so whatever value it
                        // already holds is added to the total.
                        grpLayoverTime = grpLayoverTime.Add(mgflg.FlightMarriedData.LayoverTimeOnArrival);
                        grpGrounTime = grpGrounTime.Add(mgflg.TotalJourneyGroundTimeInclMarriedLayoverTime);
                        grpFlightTime = grpFlightTime.Add(mgflg.TotalJourneyFlightTime);
                        grpTotalTime = grpTotalTime.Add(mgflg.TotalJourneyTimeInclMarriedLayoverTime);
                    }

                    // Every member of the group gets the same group totals.
                    foreach (var mgflg in fltgrp)
                    {
                        mgflg.FlightMarriedData.GroupLayoverTime = grpLayoverTime;
                        mgflg.FlightMarriedData.GroupGroundTime = grpGrounTime;
                        mgflg.FlightMarriedData.GroupFlightTime = grpFlightTime;
                        mgflg.FlightMarriedData.GroupJourneyTime = grpTotalTime;
                    }
                }
            }

        }

    }
}
