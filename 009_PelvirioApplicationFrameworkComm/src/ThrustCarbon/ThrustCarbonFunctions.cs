/*
 * Attaches carbon emission figures from an emissions API to booking segments.
 * GetCarbonEmissionsForSegments keeps a per-instance cache keyed by each segment's match key and
 * requests only keys still lacking data, one segment per key. It copies cached results back onto
 * the segments and then writes per-type totals onto flights, hotels and cars.
 * GetCarbonEmissionsForAvailabilityFlights runs that method once per cabin and moves each result
 * into per-cabin properties. GetCarbonSuggestionForSegment fetches one segment's summary together
 * with alternative suggestions.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.ThrustCarbon;
using Pelvirio.ApplicationFramework.Models.ThrustCarbon.ResponseModels;
using System.Linq;
using System.Threading.Tasks;

namespace Pelvirio.ApplicationFramework.Common.ThrustCarbon
{
    public class ThrustCarbonFunctions
    { 
        public ThrustCarbonFunctions(ThrustCarbonConfig config)
        {
            this.ThrustCarbonConfiguration = config;
        }

        public ThrustCarbonFunctions(string gdsId, string hostGDS, string agentAccountReference, string profileId)
        {
            this.ThrustCarbonConfiguration = new ThrustCarbonConfig(gdsId, hostGDS, agentAccountReference, profileId);
        }
        /// <summary>
        /// A key that maps to null has been seen but has no emission data yet. Entries persist
        /// across calls on the same instance, so a route already answered is not requested again.
        /// </summary>
        public Dictionary<string, EmissionResponse> ThrustCarbonCache { get; set; } = new Dictionary<string, EmissionResponse>();
        public ThrustCarbonConfig ThrustCarbonConfiguration { get; set; }
        public void GetCarbonEmissionsForSegments(List<Segment> segments)
        {

            if (segments != null && segments.Any())
            {
                segments.ForEach(s =>
                {
                    // Registering every key first guarantees that the lookup near the end of this
                    // method finds each segment's key.
                    if (!this.ThrustCarbonCache.ContainsKey(s.ThrustCarbonMatchKey))
                    {
                        this.ThrustCarbonCache.Add(s.ThrustCarbonMatchKey, null);
                    }
                    // A segment that already carries data seeds the cache, replacing a null or an
                    // older value.
                    if (s.ThrustCarbonData != null)
                    {
                        this.ThrustCarbonCache[s.ThrustCarbonMatchKey] = s.ThrustCarbonData;
                    }
                });

                var missingCO2InCache = this.ThrustCarbonCache.Where(tcv => tcv.Value == null).Select(tkk => tkk.Key);
                // Grouping by key keeps the first segment of each route. For example, LHR-JFK,
                // LHR-JFK and JFK-LHR with no cached data send two segments.
                List<Segment> segmentsToSend = segments.Where(s => missingCO2InCache.Contains(s.ThrustCarbonMatchKey)).GroupBy(s => s.ThrustCarbonMatchKey).Select(s => s.First()).ToList();

                // take them out and only send the unique routes.
                if (segmentsToSend.Any())
                {
                    ThrustCarbonAPIConsumer TCAPI = new ThrustCarbonAPIConsumer();
                    // Wait blocks the caller until the continuation has stored the results. If the
                    // request fails, reading resp.Result throws, and Wait rethrows it as an
                    // AggregateException.
                    Task.Run(async () =>
                    {
                        return await TCAPI.GetBatchEmissionResponse(segmentsToSend, this.ThrustCarbonConfiguration);
                    }).ContinueWith((resp) =>
                    {
                        // Response entries are keyed "0", "1", ... in the order of segmentsToSend; a
                        // route the response omits stays without data.
                        for (int y = 0; y < segmentsToSend.Count; y++)
                        {
                            if (resp.Result.Segments.TryGetValue(y.ToString(), out EmissionResponse emission))
                            {
                                this.ThrustCarbonCache[segmentsToSend[y].ThrustCarbonMatchKey] = emission;
                            }
                        }
                    }).Wait();
                }

                // Only segments still without data are filled. One whose route the response
                // omitted receives null.
                foreach (var seg in segments.Where(s => s.ThrustCarbonData == null))
                {
                    seg.ThrustCarbonData = this.ThrustCarbonCache[seg.ThrustCarbonMatchKey];
                }

                //Flights
                var flights = segments.Where(f => f is Flight).ToList();
                if (flights.Any())
                {
                    // For example, flights with 1.2, 0.3 and no data all receive 1.5.
                    decimal totalAllFlights = 0;
                    // Every flight carries the same total for all flights; a flight without data
                    // adds nothing.
                    flights.ForEach(flt => totalAllFlights += flt.ThrustCarbonData?.TonnesOfEmissions ?? 0);
                    flights.ForEach(flt => flt.ThrustCarbonTonnesOfEmissionsTotalFlights = totalAllFlights);
                }

                //Hotels
                var hotels = segments.Where(h => h is Hotel).ToList();
                if (hotels.Any())
                {
                    decimal totalAllHotels = 0;
                    hotels.ForEach(htl => totalAllHotels += htl.ThrustCarbonData?.TonnesOfEmissions ?? 0);
                    hotels.ForEach(htl => htl.ThrustCarbonTonnesOfEmissionsTotalHotels = totalAllHotels);
                }

                //Cars
                var cars = segments.Where(c => c is Car).ToList();
                if (cars.Any())
                {
                    decimal totalAllCars = 0;
                    cars.ForEach(car => totalAllCars += car.ThrustCarbonData?.TonnesOfEmissions ?? 0);
                    cars.ForEach(car => car.ThrustCarbonTonnesOfEmissionsTotalCars = totalAllCars);
                }
            }
        }
        /// <summary>
        /// Returns at most one exception per cabin, keyed "CO2" plus the cabin name. An empty
        /// dictionary means every cabin succeeded or had no matching flights.
        /// </summary>
        public Dictionary<string, Exception> GetCarbonEmissionsForAvailabilityFlights(List<Flight> flights)
        {
            Dictionary<string, Exception> errors = new Dictionary<string, Exception>();

            if (flights != null && flights.Any())
            {
                string[] Cabins = { "First", "Business", "Premium Economy", "Economy" };
                for (int i = 0; i < Cabins.Length; i++)
                {
                    string cabin = Cabins[i];
                    List<Segment> segmentsWithoutCO2 = new List<Segment>();
                    // A flight is picked when any of its custom property values equals the cabin
                    // name. A flight offering several cabins is therefore priced once per cabin.
                    var f1 = flights.Where(flt => flt.CustomProperties.ContainsValue(cabin));
                    if (f1.Any())
                    {
                        try
                        {
                            f1.ToList().ForEach(flt =>
                            {
                                flt.BookingCabinName = cabin;
                                // Maps First to F, Business to J, Premium Economy to W and
                                // anything else to Y.
                                flt.BookingClass = cabin == "First" ? "F" : cabin == "Business" ? "J" : cabin == "Premium Economy" ? "W" : "Y";
                            });
                            segmentsWithoutCO2.AddRange(f1);
                            this.GetCarbonEmissionsForSegments(segmentsWithoutCO2);
                            segmentsWithoutCO2.ForEach(fwc =>
                            {
                                fwc.CustomProperties.Add("CO2" + cabin, fwc.ThrustCarbonData?.KgsOfEmissions);
                                fwc.ThrustCarbonDataFromAvailability.Add(cabin, fwc?.ThrustCarbonData);
                                // Clearing the data lets the next cabin's pass treat this flight
                                // as missing data. Otherwise that pass would skip it when copying
                                // from the cache.
                                fwc.ThrustCarbonData = null;
                            });
                        }
                        catch (Exception ex)
                        {
                            // Every flight in the failed cabin is marked "Error" and keeps the
                            // exception. Indexer assignment overwrites any existing value.
                            segmentsWithoutCO2.ForEach(fwc => fwc.CustomProperties["CO2" + cabin] = "Error");
                            segmentsWithoutCO2.ForEach(fwc => fwc.CustomProperties["ExceptionCO2" + cabin] = ex);
                            if (!errors.ContainsKey("CO2" + cabin))
                            {
                                errors.Add("CO2" + cabin, ex);
                            }
                        }
                    }

                }
            }
            return errors;

        }

        public void GetCarbonSuggestionForSegment(Segment seg)
        {
            // Segments that already hold emission data are left untouched and no request is made.
            if (seg != null && seg.ThrustCarbonData == null)
            {
                ThrustCarbonAPIConsumer TCAPI = new ThrustCarbonAPIConsumer();
                Task.Run(async () =>
                {
                    return await TCAPI.GetEmissionSuggestionsForSegment(seg, this.ThrustCarbonConfiguration);
                }).ContinueWith((resp) =>
                {
                    // The summary replaces the segment's data. Its suggestions become the values
                    // of the response dictionary, or an empty list when that dictionary is null.
                    seg.ThrustCarbonData = resp.Result.EmissionSummary;
                    seg.ThrustCarbonData.Suggestions = new List<AlternativeSuggestion>();
                    foreach (var sug in resp.Result.AlternativeSuggestions ?? new Dictionary<string, AlternativeSuggestion>())
                    {
                        seg.ThrustCarbonData.Suggestions.Add(sug.Value);
                    }
                }).Wait();
            }
        }
    }
}
