/*
 * Turns booking-file segments into Thrust Carbon request objects and calls the service for journey
 * emissions, batched emissions or lower-emission suggestions. Each public method converts its
 * segments with ConvertZENMETRASegments and serialises the request with Newtonsoft.Json. It posts
 * the request through ThrustCarbonComms.SendToThrustCarbon with the config's bearer token, keeps
 * an indented copy of the reply in LastJSONResponseFromThrustCarbon, then deserialises the reply
 * into the matching response model. The logging flag is fixed when the instance is built, and when
 * it is set each request/response pair and each caught error goes to the transaction log. Errors
 * are logged and then rethrown to the caller.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.ThrustCarbon;
using Pelvirio.ApplicationFramework.Models.ThrustCarbon.RequestModels;
using Pelvirio.ApplicationFramework.Models.ThrustCarbon.ResponseModels;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelvirio.ApplicationFramework.Common.ThrustCarbon
{
    public class ThrustCarbonAPIConsumer
    {
        /// <summary>
        /// Set once by the constructor and false by default, so logging stays off when the
        /// marker-file check throws.
        /// </summary>
        private bool ThrustCarbonLoggingOn { get; set; }
        /// <summary>
        /// Overwritten before deserialisation, so it still holds a reply whose deserialisation
        /// failed; it keeps the older reply when sending or JSON parsing fails.
        /// </summary>
        public string LastJSONResponseFromThrustCarbon { get; set; }

        //======================================================================================================
        // DESC         : Constructor to determine if this is to be logged (dev requirement only) to file
        //======================================================================================================
        public ThrustCarbonAPIConsumer()
        {
            try
            {
                var pelvirioDocLogFilePath = FilePathUtils.PelvirioFolderInDocuments + @"\ZENMETRAThrustCarbonLogOn.txt";

                // Only the file's existence matters and it is never read; the check runs once per
                // instance, so creating the file later needs a new consumer.
                this.ThrustCarbonLoggingOn = File.Exists(pelvirioDocLogFilePath);
            }
            catch (Exception)
            {
                // intentional, if the file is not accessible, it's not intended to be logging anyway
            }
        }


        /// <summary>
        /// Wraps the one segment in a list and reuses the multi-segment call, so the request and
        /// result cover that segment alone.
        /// </summary>
        public async Task<EmissionResponse> GetEmissionForSegment(Segment NAFsegment, ThrustCarbonConfig tcConfig)
        {
            List<Segment> segs = new List<Segment>(){NAFsegment};
            return await GetTotalEmissionsForSegments(segs, tcConfig);
        }

        /// <summary>
        /// Sends every converted segment, in input order, inside one EmissionRequest and
        /// deserialises the single reply; a segment that fails conversion still takes its slot as
        /// an empty SegmentBase.
        /// </summary>
        public async Task<EmissionResponse> GetTotalEmissionsForSegments(List<Segment> ZENMETRASegments, ThrustCarbonConfig tcConfig)
        {
            try
            {
                var EmissionRequestObj = new EmissionRequest();
                EmissionRequestObj.Segments = ConvertZENMETRASegments(ZENMETRASegments, tcConfig);

                var JSONToSend = JsonConvert.SerializeObject(EmissionRequestObj);
                var response = await ThrustCarbonComms.SendToThrustCarbon(JSONToSend, ThrustCarbonEndpointEnums.EndpointEnum.CalculateSegmentEmission, tcConfig.BearerToken);

                // Written only after a reply arrives; a failed send reaches the error log in the
                // catch instead.
                if (this.ThrustCarbonLoggingOn) { FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.ThrustCarbonComms, JSONToSend, response); }

                LastJSONResponseFromThrustCarbon = JToken.Parse(response).ToString(Formatting.Indented);

                return JsonConvert.DeserializeObject<EmissionResponse>(response);
            }
            catch (Exception ex)
            {
                if (this.ThrustCarbonLoggingOn) { FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Errors, "GetTotal", ex.Message, ex); }
                // Logs when enabled and rethrows, so callers still see every failure, including
                // the wrapped communication exception from ThrustCarbonComms.
                throw ex;
            }
        }


        /// <summary>
        /// Same conversion and send path as GetTotalEmissionsForSegments for one segment, but posts
        /// to the suggestions endpoint and post-processes the alternatives.
        /// </summary>
        public async Task<SuggestionResponse> GetEmissionSuggestionsForSegment(Segment NAFsegment, ThrustCarbonConfig tcConfig)
        {
            try
            {
                var EmissionRequestObj = new EmissionRequest();
                var SegList = new List<Segment>(){NAFsegment};
                EmissionRequestObj.Segments = ConvertZENMETRASegments(SegList, tcConfig);

                var JSONToSend = JsonConvert.SerializeObject(EmissionRequestObj);
                var response = await ThrustCarbonComms.SendToThrustCarbon(JSONToSend, ThrustCarbonEndpointEnums.EndpointEnum.CalculateSuggestion, tcConfig.BearerToken);

                if (this.ThrustCarbonLoggingOn) { FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.ThrustCarbonComms, JSONToSend, response); }

                LastJSONResponseFromThrustCarbon = JToken.Parse(response).ToString(Formatting.Indented);

                // Properties in the reply that the model lacks are ignored instead of failing
                // deserialisation.
                var deserializedObj = JsonConvert.DeserializeObject<SuggestionResponse>(response, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });

                // Alternatives are first read as a raw token; only a JSON object is mapped to a
                // dictionary keyed by its property names, so any other shape, such as an array,
                // leaves AlternativeSuggestions as deserialisation left it.
                if (deserializedObj.AlternativeSuggestionsJToken.Type == JTokenType.Object)
                    deserializedObj.AlternativeSuggestions = deserializedObj.AlternativeSuggestionsJToken.ToObject<Dictionary<string, AlternativeSuggestion>>();

                return deserializedObj;
            }
            catch (Exception ex)
            {
                if (this.ThrustCarbonLoggingOn) { FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Errors, "GetBatchSuggestions", ex.Message, ex); }
                throw ex;
            }
        }


        /// <summary>
        /// Unlike GetTotalEmissionsForSegments, converts each segment on its own, so BatchSegments
        /// holds one single-item list per input segment in input order; three segments give three
        /// inner lists of one item each.
        /// </summary>
        public async Task<BatchEmissionResponse> GetBatchEmissionResponse(List<Segment> ZENMETRASegments, ThrustCarbonConfig tcConfig)
        {
            BatchEmissionRequest BatchEmissionRequestObj;

            try
            {
                BatchEmissionRequestObj = new BatchEmissionRequest();

                // Each call to ConvertZENMETRASegments sees only one segment, so its list of
                // earlier results is empty and the blank-origin fallback to a previous leg's
                // destination never fires here.
                ZENMETRASegments.ForEach(seg =>
                {
                    var SegList = new List<Segment>(){seg};
                    List<SegmentBase> TCsegmentList = ConvertZENMETRASegments(SegList, tcConfig);

                    BatchEmissionRequestObj.BatchSegments.Add(TCsegmentList);
                });


                var JSONToSend = JsonConvert.SerializeObject(BatchEmissionRequestObj);
                var response = await ThrustCarbonComms.SendToThrustCarbon(JSONToSend, ThrustCarbonEndpointEnums.EndpointEnum.CalculateBatchSegmentEmission, tcConfig.BearerToken);

                if (this.ThrustCarbonLoggingOn) { FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.ThrustCarbonComms, JSONToSend, response); }

                LastJSONResponseFromThrustCarbon = JToken.Parse(response).ToString(Formatting.Indented);

                return JsonConvert.DeserializeObject<BatchEmissionResponse>(response);
            }
            catch (Exception ex)
            {
                if (this.ThrustCarbonLoggingOn) { FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Errors, "GetBatchEmmissions", ex.Message, ex); }
                throw ex;
            }
        }

        /// <summary>
        /// Returns exactly one entry per input segment, in the same order: the Add is the last
        /// statement of the try, and the catch adds an empty SegmentBase instead. A failure in one
        /// segment, such as a null vendor or an unparsable radiative forcing factor, therefore
        /// never shifts later entries. Open flights and segment types the switch doesn't match also
        /// yield a plain SegmentBase.
        /// </summary>
        private List<SegmentBase> ConvertZENMETRASegments(List<Segment> NAFsegment, ThrustCarbonConfig tcConfig)
        {
            var SegmentToSend = new SegmentBase();
            var listToReturn = new List<SegmentBase>();

            NAFsegment.ForEach(seg =>
            {
                try
                {
                    // Reset for each segment so the previous segment's object is never reused when
                    // this one matches no case or breaks early.
                    SegmentToSend = new SegmentBase();

                    switch (seg)
                    {
                        case Flight TheFlight:
                        {
                            #region AirSegment
                            // Rail type needs to be handled differently in that ThrustCarbon is a totally separate API  RAIL ==> "vendor": "VIA", "vendor":"VIARAI"
                            if (TheFlight.Vendor.VendorTypeFromSOA == "RAIL")
                            {
                                // Rail-vendor flights skip the open-ticket and codeshare handling;
                                // fewer than one seat held counts as one passenger, and a cabin of
                                // "premium economy" in any letter case is sent as "premium" while
                                // other cabin names are just lower-cased.
                                SegmentToSend = new TCRailSegment()
                                {
                                    Passengers = TheFlight.NumberOfSeatsHeld > 0 ? TheFlight.NumberOfSeatsHeld : 1,
                                    TravelClass = TheFlight.BookingCabinName.ToLower() != "premium economy" ? TheFlight.BookingCabinName.ToLower() : "premium",
                                    Supplier = TheFlight.Vendor.Code,
                                };

                                SegmentToSend.Origin.Iata = TheFlight.StartPointIATA.Code;
                                SegmentToSend.Destination.Iata = TheFlight.EndPointIATA.Code;
                                break;
                            }

                            // Cannot perform a TC query on open tkt items
                            if (TheFlight.IsOpen) { break; }

                            // Carrier defaults to the vendor code; a non-blank codeshare operator
                            // code replaces it, except the literal "Yes", which sends an empty
                            // carrier. With vendor "XX", flight 123 and operator "YY", Carrier is
                            // "YY" while FlightNumber stays "XX 123"; with operator "Yes", Carrier
                            // is "".
                            string carrier = TheFlight.Vendor.Code;
                            if (!string.IsNullOrEmpty(TheFlight.CodeShareOperator?.Code?.Trim()))
                            {
                                carrier = TheFlight.CodeShareOperator?.Code == "Yes" ? string.Empty : TheFlight.CodeShareOperator?.Code;
                            }

                            // ELSE Its a flight then!  Normal flight segment
                            SegmentToSend = new TCAirSegment()
                            {
                                AircraftType = TheFlight.EquipmentCode,
                                FlightNumber = $"{TheFlight.Vendor.Code} {TheFlight.FlightNumber}",
                                Passengers = TheFlight.NumberOfSeatsHeld > 0 ? TheFlight.NumberOfSeatsHeld : 1,
                                TravelClass = TheFlight.BookingCabinName.ToLower() != "premium economy" ? TheFlight.BookingCabinName.ToLower() : "premium",
                                Carrier = carrier,
                                MethodologyRequested = string.IsNullOrWhiteSpace(tcConfig.Methodology) ? null : tcConfig.Methodology,
                            };

                            ((TCAirSegment)SegmentToSend).Config.AirlineMealsIncluded = tcConfig.AirlineMealsIncluded;
                            ((TCAirSegment)SegmentToSend).Config.WellToTankIncluded = tcConfig.WellToTankIncluded;
                            ((TCAirSegment)SegmentToSend).Config.WellToTankMethodology = string.IsNullOrWhiteSpace(tcConfig.WellToTankMethodology) ? null : tcConfig.WellToTankMethodology;

                            // A blank factor is sent as null; any other string is parsed with
                            // Convert.ToDecimal under the current culture, and one that doesn't
                            // parse throws, so the catch adds an empty SegmentBase for this
                            // segment.
                            if (string.IsNullOrWhiteSpace(tcConfig.RadiativeForcingFactor))
                                ((TCAirSegment)SegmentToSend).Config.RadiativeForcingFactor = null;
                            else
                                ((TCAirSegment)SegmentToSend).Config.RadiativeForcingFactor = Convert.ToDecimal(tcConfig.RadiativeForcingFactor);

                            // With a blank start point and an air segment as the previous entry,
                            // the previous destination is written onto the input Flight itself, so
                            // the change stays on the caller's object; a previous leg AAA to BBB
                            // gives this leg the origin BBB.
                            if (TheFlight.StartPointIATA.Code.Trim() == string.Empty && listToReturn.Count > 0)
                            {
                                if (listToReturn.Last() is TCAirSegment)
                                {
                                    TheFlight.AvailabilityConnectingFlightStartPointIATA = new Models.General.IATACode(listToReturn.Last().Destination.Iata);
                                }
                            }

                            // A connecting start point, whether set just above or already on the
                            // flight, takes precedence over StartPointIATA.
                            var origin = TheFlight.AvailabilityConnectingFlightStartPointIATA == null ? TheFlight.StartPointIATA.Code : TheFlight.AvailabilityConnectingFlightStartPointIATA.Code;
                            SegmentToSend.Origin.Iata = origin;
                            SegmentToSend.Destination.Iata = TheFlight.EndPointIATA.Code;
                            break;
                            #endregion
                        }
                        case Hotel TheHotel:
                        {
                            #region HotelSegment

                            // A hotel has one location, sent both as Origin and as HtlLocation; no
                            // Destination is set.
                            SegmentToSend = new TCHotelSegment()
                            {
                                Rooms = TheHotel.NumberOfRooms,
                                Nights = TheHotel.NumberOfNights,
                                ChainCode = TheHotel.Vendor.Code,
                                IncludesBreakfast = TheHotel.RateMealIncludedBreakfast,
                            };

                            SegmentToSend.Origin.Iata = TheHotel.StartPointIATA.Code;
                            ((TCHotelSegment)SegmentToSend).HtlLocation.Iata = TheHotel.StartPointIATA.Code;
                            break;
                            #endregion
                        }
                        case Car TheCar:
                        {
                            #region CarSegment
                            // CarType and Vendor are read without null checks, so a missing one
                            // throws and the catch adds an empty SegmentBase.
                            SegmentToSend = new TCCarSegment
                            {
                                Days = TheCar.NumberOfDays,
                                CarType = TheCar.CarType.Code,
                                VndCode = TheCar.Vendor.Code
                            };

                            SegmentToSend.Origin.Iata = TheCar.StartPointIATA.Code;
                            SegmentToSend.Destination.Iata = TheCar.EndPointIATA.Code;
                            break;
                            #endregion
                        }
                        case Train TheTrain:
                        {
                            #region RailSegment
                            // Same passenger and cabin rules as the rail-vendor flight branch
                            // above.
                            SegmentToSend = new TCRailSegment
                            {
                                Passengers = TheTrain.NumberOfSeatsHeld > 0 ? TheTrain.NumberOfSeatsHeld : 1,
                                TravelClass = TheTrain.BookingCabinName.ToLower() != "premium economy" ? TheTrain.BookingCabinName.ToLower() : "premium",
                                Supplier = TheTrain.Vendor.Code,
                            };

                            SegmentToSend.Origin.Iata = TheTrain.StartPointIATA.Code;
                            SegmentToSend.Destination.Iata = TheTrain.EndPointIATA.Code;
                            break;
                            #endregion
                        }
                    }


                    //Ensure that the object has been assigned before settings the date
                    if (SegmentToSend.Type != null) { SegmentToSend.EmittedAt = seg.StartDateTime.ToString("yyyy-MM-dd"); }

                    listToReturn.Add(SegmentToSend);
                }
                catch (Exception)
                {
                    listToReturn.Add(new SegmentBase());
                }
            });

            return listToReturn;
        }
    }
}
