using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.Helpers;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments
{
    /// <summary>
    /// Reads air segments from the cached PNR, enriches them with passenger-level and segment-level
    /// data, and routes timetable, availability and shopping requests to Smartpoint or the host.
    /// </summary>
    public class FlightTransactions : IFlightTransactions
    {
        /// <summary>
        /// Gets all the Flight Segment numbers from Galileo PNR
        /// </summary>
        /// <returns>List of Flights with Segment Numbers</returns>
        public List<Flight> GetFlightSegmentNumbers()
        {
            var resultList = new List<Flight>();

            // Segment numbers come straight from SegNum and keep the PNR's order.
            var segNums = GDSCache.GDSPNR.Descendants("AirSeg").Select(airseg => airseg);
            foreach (var segNum in segNums)
            {
                resultList.Add(new Flight { OrigNumber = Convert.ToInt32(segNum.Element("SegNum").Value) });
            }

            return resultList;
        }

        /// <summary>
        /// Gets basic Flight information from GDS including:
        /// Available segment information
        /// PNR-dependant information
        /// </summary>
        /// <returns>List of Flights</returns>
        public List<FlightBasic> GetFlightsFromBookingFileBasic()
        {
            var resultList = new List<FlightBasic>();
            // Checked once per PNR and passed on to each segment, where it decides how ZK-status
            // segments are classified.
            bool NDCHeaderExists = GDSCache.GDSPNR.Descendants("HeaderLine").Any(hl => hl.Value.Contains("PNR CONTAINS NDC AIR SEGMENTS"));

            var airSegs = GDSCache.GDSPNR.Descendants("AirSeg").Select(airseg => airseg);
            foreach (var airSeg in airSegs)
            {
                FlightBasic f = GetBasicFlightInfo<FlightBasic>(airSeg, NDCHeaderExists);
                resultList.Add(f);
            }

            return resultList;
        }

        /// <summary>
        /// Gets Flight information from GDS including:
        /// Available segment information
        /// PNR-dependant information
        /// </summary>
        /// <returns>List of Flights, including data which depends on the items being saved in a PNR</returns>
        public List<Flight> GetFlightsFromBookingFile()
        {
            var resultList = new List<Flight>();
            bool NDCHeaderExists = GDSCache.GDSPNR.Descendants("HeaderLine").Any(hl => hl.Value.Contains("PNR CONTAINS NDC AIR SEGMENTS"));

            var airSegs = GDSCache.GDSPNR.Descendants("AirSeg").Select(airseg => airseg);
            foreach (var airSeg in airSegs)
            {
                // GET FLIGHT INFO

                Flight f = GetBasicFlightInfo<Flight>(airSeg, NDCHeaderExists);
                // MarriageNum is written both to the flight and to its married-data object, so
                // both read the same value.
                f.MarriageNum = airSeg.Element("MarriageNum").Value;
                f.FlightMarriedData.MarriageNum = airSeg.Element("MarriageNum").Value;
                f.SellType = airSeg.Element("SellType").Value;
                f.StatusPrevious = airSeg.Element("PrevStatusCode").Value;

                resultList.Add(f);
            }

            return resultList;
        }

        /// <summary>
        /// Gets and Populates Flight information from a PNR in GDS.
        /// </summary>
        /// <returns>List of Flights, including data which depends on the items being saved in a PNR, and all detailed Flight information</returns>
        public List<Flight> GetFlightsFromBookingFileDetailed()
        {
            // GET BASIC FLIGHT INFO
            var flights = GetFlightsFromBookingFile();

            // First throws if the PNR has no GenPNRInfo element, so a loaded PNR is required.
            string PNRRecLoc = GDSCache.GDSPNR.Descendants("GenPNRInfo").First().Element("RecLoc").Value;

            // GET VENDOR LOCATORS
            var VndLocators = new Dictionary<string, string>();
            List<XElement> vendorLocators = GDSCache.GDSPNR.Descendants("VndRecLocs").Elements("RecLocInfoAry").Elements("RecLocInfo").ToList();
            vendorLocators.Reverse(); // back to front, so the latest entry per vendor is kept
            vendorLocators.ForEach(item =>
            {
                var itemVnd = item.Element("Vnd").Value;
                // After the reverse, the first record seen per vendor wins and later duplicates
                // are ignored.
                if (!VndLocators.ContainsKey(itemVnd))
                {
                    VndLocators.Add(item.Element("Vnd").Value, item.Element("RecLoc").Value);
                }
            });

            // GET PASSENGERS BASIC (no flight info required yet)

            var tmpPaxTran = new PassengerTransactions();
            // Passengers are loaded once and shared by the frequent flyer, meal, seat and SSR
            // lookups, so each of those sees the same passenger set.
            var passengers = tmpPaxTran.GetPassengersBasic();

            // GET FREQUENT FLYERS
            var ffTran = new FrequentFlyerTransactions();
            var ffDetails = ffTran.GetFrequentFlyerDetails(passengers);
            ffTran = null;

            // GET SPECIAL MEALS
            var mealsTran = new MealTransactions();
            var mealsList = mealsTran.GetSpecialMeals(passengers);
            mealsTran = null;

            // GET SEATS
            var seatTran = new SeatTransactions();
            var seats = seatTran.GetSeats(passengers);
            seatTran = null; ;

            // GET SSRs
            var ssrTran = new Galileo.Transactions.BookingFile.ServiceRequests.SSRServiceRequestTransactions();
            var ssrList = ssrTran.GetSSRServiceRequests(passengers);
            ssrTran = null;

            // GET POP'ED FLIGHTS & populate with FLIGHT LEGS
            XDocument svcResp = GetFlightsCommon.GetServiceRequest(flights);

            flights.ForEach(item =>
            {
                // CODE-SHARE?
                var codeShareAndOperatingVendorInfo = GDSCache.GDSPNR.Descendants("AirSegOpAirV").Where(csi => csi.ElementsBeforeSelf("AirSeg").Last().Element("AirV").Value == item.Vendor.Code && csi.ElementsBeforeSelf("AirSeg").Last().Element("FltNum").Value == item.FlightNumber).ToList();
                // The operating carrier must be set here, before the frequent flyer filter below,
                // because that filter reads CodeShareOperator.
                if(codeShareAndOperatingVendorInfo.Any())
                {
                    var cs = new Vendor();
                    // Code and Name are each copied only when present, so a blank name never
                    // overwrites a default on the new Vendor.
                    if (!string.IsNullOrEmpty(codeShareAndOperatingVendorInfo.First().Descendants("AirV").First().Value))
                    {
                        cs.Code = codeShareAndOperatingVendorInfo.First().Descendants("AirV").First().Value;
                    }
                    if (!string.IsNullOrEmpty(codeShareAndOperatingVendorInfo.First().Descendants("AirVName").First().Value))
                    {
                        cs.Name = codeShareAndOperatingVendorInfo.First().Descendants("AirVName").First().Value;
                    }
                    item.CodeShareOperator = cs;
                }

                // Apollo leg parsing reads the shared SVC response, while the Galileo path works
                // without it.
                if (GDSConnector.CurrentHostIsApollo)
                {
                    GetFlightsApollo.GetFlightLegs(item, svcResp);
                    GetFlightsApollo.GetMileage(item);
                }
                else
                {
                    GetFlightsGalileo.GetFlightLegs(item);
                    GetFlightsGalileo.GetMileage(item);
                }

                if (item.FlightLegs.Any() == true)
                {
                    // The end terminal comes from the final leg and the start terminal and
                    // equipment from the first, so a multi-leg flight reports its true origin and
                    // destination details.
                    item.EndPointTerminal = item.FlightLegs.Last().EndPointTerminal; // should be the last leg
                    item.EquipmentCode = item.FlightLegs.First().EquipmentCode; // should be the first leg
                    // For example, three legs LHR-FRA, FRA-DXB and DXB-SIN give two stops.
                    item.NumberOfStops = item.FlightLegs.Count() - 1; // stops count is the number of airports aside from the origin/start and destination/end aiport
                    item.StartPointTerminal = item.FlightLegs.First().StartPointTerminal; // should be the first leg

                    // Services are fetched only for flights that have legs, since they are
                    // attached per leg.
                    GetFlightsCommon.GetFlightServices(item.FlightLegs, svcResp);
                }

                // VENDOR LOCATOR
                item.VendorLocator = VndLocators.ContainsKey(item.Vendor.Code) ? VndLocators[item.Vendor.Code] : (!string.IsNullOrEmpty(item.Vendor.HostingVendorCode) && VndLocators.ContainsKey(item.Vendor.HostingVendorCode)) ? VndLocators[item.Vendor.HostingVendorCode] : PNRRecLoc;


                // FFs: PAX LEVEL, FOR THIS TRIP
                var ffsForTheseFlights = ffDetails.Where(ff => item.Vendor.Code == ff.Vendor.Code || ((item.CodeShareOperator != null) && (item.CodeShareOperator.Code == ff.Vendor.Code || ff.CrossAccrualVendors.Any(ccv => ccv.Code == item.CodeShareOperator.Code))) || ff.CrossAccrualVendors.Any(ccv => ccv.Code == item.Vendor.Code));

                if (ffsForTheseFlights.Any())
                    item.FrequentFlyerDetails.AddRange(ffsForTheseFlights);

                // SEATS: PAX/SEG LEVEL, FOR THIS FLIGHTS
                var seatsForTheseFlights = seats.Where(seat => item.OrigSegmentAssociation.Contains(seat.OrigSegmentAssociation));

                if (seatsForTheseFlights.Any())
                    item.Seats.AddRange(seatsForTheseFlights);

                // MEALS: PAX/SEG LEVEL, FOR THESE FLIGHTS
                var mealsForTheseFlights = mealsList.Where(meal => item.OrigSegmentAssociation.Contains(meal.OrigSegmentAssociation));

                // SSRs: PAX/SEG LEVEL, FOR THESE FLIGHTS
                var ssrsForTheseFlights = ssrList.Where(ssr =>
                    ssr.OrigSegmentAssociation != null &&
                    item.OrigSegmentAssociation.Contains(ssr.OrigSegmentAssociation.StarredString, stringInNumericWithWhitespaceRequirementsPresent:true));

                if (ssrsForTheseFlights.Any())
                    item.ServiceRequests.AddRange(ssrsForTheseFlights);

                // MEALS: PAX/SEG LEVEL, FOR THESE FLIGHTS
                if (mealsForTheseFlights.Any())
                {
                    foreach (var m in mealsForTheseFlights)
                    {
                        // Each matched meal takes this flight's carrier before it is attached, so
                        // the same meal object carries the vendor of the flight it was matched to.
                        m.Vendor = item.Vendor;
                    }
                    item.SpecialMeals.AddRange(mealsForTheseFlights);
                }
            });

            // ADD FLIGHT TRANSIT TIMES
            SegmentHelpers.PopulateFlightTransitTimes(flights);

            return flights;
        }

        /// <summary>
        /// Smartpoint or GDS
        /// </summary>
        /// <param name="NumPages"></param>
        /// <returns></returns>
        public AvailOrTimetableResponse GetFlightsFromTimeTable(int NumPages)
        {
            var response = new AvailOrTimetableResponse();
            // Host-specific parsing is used only when Smartpoint is not running or returned no
            // flights.
            if (GDSConnector.IsSmartpointRunning())
            {
                response = GetFlightsSmartpoint.GetFlightsFromTimeTable(NumPages);
            }
            // An empty Smartpoint result falls through to the host, so an empty final response
            // means both sources returned nothing.
            if (response.AvailOrTTFlights.Any() == false)
            {
                if (GDSConnector.CurrentHostIsApollo)
                {
                    response = GetFlightsApollo.GetFlightsFromTimeTable(NumPages);
                }
                else
                {
                    response = GetFlightsGalileo.GetFlightsFromTimeTable(NumPages);
                }
            }

            return response;
        }

        /// <summary>
        /// Smartpoint or GDS
        /// </summary>
        /// <param name="NumPages"></param>
        /// <returns></returns>
        public AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages)
        {
            var response = new AvailOrTimetableResponse();
            if (GDSConnector.IsSmartpointRunning())
            {
                response = GetFlightsSmartpoint.GetFlightsFromAvailability(NumPages);
            }
            if (response.AvailOrTTFlights.Any() == false)
            {
                if (GDSConnector.CurrentHostIsApollo)
                {
                    response = GetFlightsApollo.GetFlightsFromAvailability(NumPages);
                }
                else
                {
                    response = GetFlightsGalileo.GetFlightsFromAvailability(NumPages);
                }
            }

            return response;
        }

        /// <summary>
        /// NOT Smartpoint
        /// </summary>
        /// <param name="NumPages"></param>
        /// <param name="RegexOverride">NOT Smartpoint</param>
        /// <returns></returns>
        public AvailOrTimetableResponse GetFlightsFromAvailability(int NumPages, string RegexOverride)
        {
            // The override is set before the call is delegated, so the following availability
            // parse uses this pattern.
            GetFlightsCommon.AvailRegexToUse = RegexOverride;
            return GetFlightsFromAvailability(NumPages);
        }

        /// <summary>
        /// Smartpoint or GDS
        /// </summary>
        /// <returns></returns>
        public List<FareWithFlights> GetFlightsFromShopping()
        {
            var responseList = new List<FareWithFlights>();
            if (GDSConnector.IsSmartpointRunning())
            {
                responseList = GetFlightsSmartpoint.GetFlightsFromShopping();
            }
            // Same fallback rule as above: the host is queried only when Smartpoint yields no
            // fares.
            if (responseList.Any() == false)
            {
                if (GDSConnector.CurrentHostIsApollo)
                {
                    responseList = GetFlightsApollo.GetFlightsFromShopping();
                }
                else
                {
                    responseList = GetFlightsGalileo.GetFlightsFromShopping();
                }
            }

            return responseList;
        }

        /// <summary>
        /// Makes a GDS SVC entry, plus populates each flight with
        /// details of awarded CO2 for that flight
        /// </summary>
        /// <param name="flights">flights (which we know are currently in a PNR and have flight leg detail available)</param>
        public void PopulateWithCO2Details(List<Flight> flights)
        {
            // With no flights, or no CO2 figures parsed, nothing is changed, and the trip-wide
            // total keeps its previous value.
            if (flights.Any())
            {
                var co2s = GetCO2Amounts();
                if (co2s.Any())
                {
                    decimal overallTotal = 0;

                    foreach (Flight f in flights)
                    {
                        // extra FlightLeg req'd for this flight to match the fare details from the GDS SVC entry (the GDS SVC does not have any connecting information, so all FlightLegs retrieved from a response will be matched against co2s)
                        if (f.FlightLegs.Any() == false)
                        {
                            f.FlightLegs.Add(new FlightLeg { StartPoint = f.StartPoint, EndPoint = f.EndPoint, StartDateTime = f.StartDateTime, EndDateTime = f.EndDateTime, Vendor = f.Vendor, FlightNumber = f.FlightNumber, BookingClass = f.BookingClass});
                        }

                        foreach (FlightLeg fl in f.FlightLegs)
                        {
                            // CO2 figures are matched to a leg only by its start and end airport,
                            // since the SVC response has no connection or flight-number
                            // information.
                            var flightCoasThisLeg = co2s.Where(co => co.StartPoint == fl.StartPoint && co.EndPoint == fl.EndPoint);
                            if (flightCoasThisLeg.Any())
                            {
                                fl.CO2Amounts.AddRange(flightCoasThisLeg);
                            }
                        }
                        // Leg figures are summed per cabin into one flight figure. For example,
                        // legs LHR-FRA 120 and FRA-DXB 300 give an Economy figure of 420 from LHR
                        // to DXB, using the first leg's unit of measure.
                        var econCoasThisFlight = f.CO2AmountsFlightLegs.Where(co => co.CabinType == "Economy");
                        if (econCoasThisFlight.Any())
                        {
                            decimal econAmt = 0;
                            econCoasThisFlight.ToList().ForEach(e => { econAmt = econAmt + e.Amount; });
                            var a = new CO2Amount
                            {
                                CabinType = "Economy",
                                StartPoint = econCoasThisFlight.First().StartPoint,
                                EndPoint = econCoasThisFlight.Last().EndPoint,
                                AmountMeasure = econCoasThisFlight.First().AmountMeasure,
                                Amount = econAmt
                            };
                            f.CO2AmountsFlight.Add(a);
                        }

                        var premCoasFlight = f.CO2AmountsFlightLegs.Where(co => co.CabinType == "Premium");
                        if (premCoasFlight.Any())
                        {
                            decimal premAmt = 0;
                            premCoasFlight.ToList().ForEach(p => { premAmt = premAmt + p.Amount; });
                            var a = new CO2Amount
                            {
                                CabinType = "Premium",
                                StartPoint = premCoasFlight.First().StartPoint,
                                EndPoint = premCoasFlight.Last().EndPoint,
                                AmountMeasure = premCoasFlight.First().AmountMeasure,
                                Amount = premAmt
                            };
                            f.CO2AmountsFlight.Add(a);
                        }

                        // add the GDSOverallTotals to the flight
                        var gdsOverallTotalCo2s = co2s.Where(co => co.IsGDSOverallTotal);
                        if (gdsOverallTotalCo2s.Any())
                        {
                            f.CO2AmountsAllFlightsTotals.AddRange(gdsOverallTotalCo2s);
                        }

                        // The running total adds each flight's applicable amount; once every
                        // flight is processed, the same total is stored on all of them.
                        overallTotal = overallTotal + f.CO2ApplicableThisFlight.Amount; // be later added to all flights in flights list
                    }

                    flights.ForEach(flt => { flt.CO2ApplicableTotalForAllFlights = overallTotal; });
                }
            }
        }
        #region Internal
        /// <summary>
        /// Travelport VERSION:
        /// RETURNS CO2 AWARDS RETURNED FROM THE GDS SVC RESPONSE - be careful: this does NOT count for round trip fares, will only show for a 1-leg fare (no, "stop"s, no connections, only the absolute once-of direct flight) 
        /// </summary>
        /// <returns></returns>
        internal List<CO2Amount> GetCO2Amounts()
        {
            var retCOList = new List<CO2Amount>();

            // The SVC entry is sent first so that the last cryptic response parsed below holds its
            // output.
            GDSConnector.SendCrypticEntry("*SVC", true, true);

            foreach (Match singleFlightResp in Regex.Matches(GDSCache.LastCrypticResponse.ToString(), ZENMETRAConfigHelper.RegExFromSOA("Travelport_ServiceCO2Amounts"), RegexOptions.Multiline))
            {
                // The Total group matches only on the summary line, which the host prints only
                // when more than one flight has figures.
                var isGDSOverallTotal = singleFlightResp.Groups["Total"].Success; // is only in a response if more than one flight awarded

                decimal econ = 0;
                decimal prem = 0;

                // A missing or unparsable amount leaves the figure at zero rather than throwing.
                decimal.TryParse(singleFlightResp.Groups["Economy"].Value, out econ);
                decimal.TryParse(singleFlightResp.Groups["Premium"].Value, out prem);

                // Every matched line yields two entries, one Economy and one Premium, even when
                // one of the amounts is zero.
                retCOList.Add(new CO2Amount
                {
                    CabinType = "Economy",
                    IsGDSOverallTotal = isGDSOverallTotal,
                    Amount = econ,
                    AmountMeasure = singleFlightResp.Groups["EconMeasure"].Value,
                    StartPoint = isGDSOverallTotal ? string.Empty : singleFlightResp.Groups["StartPt"].Value,
                    EndPoint = isGDSOverallTotal ? string.Empty : singleFlightResp.Groups["EndPt"].Value
                });

                retCOList.Add(new CO2Amount
                {
                    CabinType = "Premium",
                    IsGDSOverallTotal = isGDSOverallTotal,
                    Amount = prem,
                    AmountMeasure = singleFlightResp.Groups["PremMeasure"].Value,
                    StartPoint = isGDSOverallTotal ? string.Empty : singleFlightResp.Groups["StartPt"].Value,
                    EndPoint = isGDSOverallTotal ? string.Empty : singleFlightResp.Groups["EndPt"].Value
                });
            }

            return retCOList;
        }
        #endregion

        #region Private
        private T GetBasicFlightInfo<T>(XElement item, bool NDCHeaderExists) where T : FlightBasic, new()
        {
            var flight = new T()
            {
                OrigNumber = Convert.ToInt32(item.Element("SegNum").Value),
                OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, item.Element("SegNum").Value),
                // an AIR's Dt is the sted (start), NOT the Ddte (depart); an OTH's Dt is the ddte
                StartDateTime = DateTimeConverter.ConvertLongHostFormat(item.Element("Dt").Value, item.Element("StartTm").Value),
                StartPoint = item.Element("StartAirp").Value,
                Status = new Status { Code = item.Element("Status").Value },
                Vendor = new Vendor { Code = item.Element("AirV").Value },
                BookingClass = item.Element("BIC").Value,
                EndDateTime = DateTimeConverter.CalculateEndDateTimeFromStartDateTime(item.Element("Dt").Value, item.Element("DayChg").Value, item.Element("EndTm").Value),
                EndPoint = item.Element("EndAirp").Value,
                EndDayChange = Convert.ToInt32(item.Element("DayChg").Value),
                IsPast = item.Element("FltFlownInd").Value == "Y",
                FlightNumber = item.Element("FltNum").Value,
                NumberOfSeatsHeld = Convert.ToInt32(item.Element("NumPsgrs").Value)
            };

            // For non-ZK segments, the AirNDCInd element decides the flag; a missing element
            // leaves both flags false.
            if (flight.Status.Code != "ZK")
            {
                // for AirNDCInd element: N means NDC; L means Low Cost Flight
                flight.IsNDCFlight = item.Element("AirNDCInd")?.Value == "N";
                flight.IsLowCostFlight = item.Element("AirNDCInd")?.Value == "L";
            }
            else if(NDCHeaderExists)
            {
                // A ZK segment carries no usable indicator of its own, so the PNR-wide NDC header
                // decides how it is classified.
                flight.IsNDCFlight = true; // NDC header present, so ZK segments are treated as NDC
            }
            else
            {
                flight.IsLowCostFlight = true; // if we're still here, it must be a low cost flight that is being ZK'ed
            }

            return flight;
        }
        #endregion
    }
}
