/*
 * Captures flights from a GDS availability display and builds the data and templates that render
 * them as a decoded screen. Run gets the flights with GetFlights, can drop codeshare options, and
 * stops early with a placeholder result if no flights remain. It then checks product authorisation
 * and returns sample content if that fails. Next it loads the HTML and text customisations, adds
 * CO2 figures when the template asks for them, and works out the requested start and end cities.
 * It fills the view model's Data dictionary for the templates. Subclasses can override the virtual
 * members to reuse this flow for another product and screen.
 */
using DecoderSuite.Classes;
using DecoderSuite.Models;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Common.ThrustCarbon;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DecoderSuite.Modules.Availability
{
    public class AvailabilityController : IModuleController
    {
        static readonly Serilog.ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<AvailabilityController>();
        /// <summary>
        /// Default product code, used for the authorisation check and the template lookup unless
        /// ProductCode is overridden.
        /// </summary>
        const string PRODUCT_CODE = "dsavailabilitydecoder1";

        /// <summary>
        /// Set during Run from the authorisation response, including when the product is not
        /// authorised.
        /// </summary>
        public string LatestVersion { get; set; }
        public int NumPages { get; set; }
        /// <summary>
        /// When true, GetFlights passes a pattern instead of null, and Run keeps only flights that
        /// have an "AvailClasses" custom property.
        /// </summary>
        public bool IgnoreWL { get; set; }
        /// <summary>
        /// When true, Run removes every availability option in which any leg has a codeshare
        /// operator.
        /// </summary>
        public bool ExcludeCodeShare { get; set; }

        /// <summary>
        /// These virtual members let a subclass change the product code, the wording of the failure
        /// message and the unauthorised sample content, while keeping Run unchanged.
        /// </summary>
        protected virtual string ProductCode => PRODUCT_CODE;
        protected virtual string ScreenName => "Availability";
        protected virtual string SampleHtml => Properties.Resources.AvailHtml;
        protected virtual string SampleText => Properties.Resources.AvailText;

        /// <summary>
        /// Reads NumPages pages of availability. The pattern "[1-9A]" is passed only when IgnoreWL
        /// is set; otherwise the argument is null.
        /// </summary>
        protected virtual Pelvirio.ApplicationFramework.Models.General.AvailOrTimetableResponse GetFlights(IGDS gds)
        {
            return IgnoreWL
                ? gds.FlightTransactions.GetFlightsFromAvailability(NumPages, "[1-9A]")
                : gds.FlightTransactions.GetFlightsFromAvailability(NumPages, null);
        }

        /// <summary>
        /// The order is fixed: flights are fetched before authorisation, so a capture with no
        /// flights returns without an authorisation call, and templates are read only once
        /// authorisation has passed.
        /// </summary>
        public DecoderViewModel Run(IGDS gds)
        {
            var returnDVM = new DecoderViewModel();
            _log.Information("Availability - Start");

            var availResp = new Pelvirio.ApplicationFramework.Models.General.AvailOrTimetableResponse();

            try
            {
                _log.Information("Retrieve Flights From Availability");
                availResp = GetFlights(gds);

                // This second filter runs only on a successful fetch, because an exception jumps
                // past it to the catch block.
                if (IgnoreWL)
                    availResp.AvailOrTTFlights = availResp.AvailOrTTFlights.Where(flt => flt.CustomProperties.Any(cp => cp.Key.Contains("AvailClasses"))).ToList();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error Extracting Availability Information");
                // A hub communication failure is thrown to the caller. Any other error is recorded
                // under "Flights", and processing goes on to the empty-result check.
                if (ex.Message.Contains("Pelvirio Hub communication failed"))
                    throw ex;
                else returnDVM.ErrorMessages.Add(new ErrorMessages { ErrorSection = "Flights", ErrorException = ex });
            }

            // This placeholder is a new view model, so no authorisation response or templates are
            // involved in it.
            if (!availResp.AvailOrTTFlights.Any())
            {
                _log.Information("Availability Capture Failure");
                return new DecoderViewModel
                {
                    ScreenHtml = "<html/>",
                    ScreenHtml24 = "<html/>",
                    ScreenText = "",
                    WaterMark = false,
                    AuthResponse = "Unable to capture any " + ScreenName + " information, please check the GDS and try again"
                };
            }

            if (ExcludeCodeShare)
            {
                _log.Information("Excluding Code Share Flights");
                List<List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight>> legs = new List<List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight>>();
                foreach (var fltNode in availResp.AvailOrTTFlights)
                {
                    // Groups flights into options. A flight with OrigNumber 0 joins the previous
                    // group as a further leg; any other flight starts a new group. For example,
                    // OrigNumbers 3, 0, 4 give the groups [3, 0] and [4]. A leading flight with
                    // OrigNumber 0 starts its own group because legs is still empty.
                    if (fltNode.OrigNumber == 0 && legs.Any())
                        legs.Last().Add(fltNode);
                    else
                        legs.Add(new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight> { fltNode });
                }

                var noCSList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight>();

                // A group is kept or dropped as a whole. For example, in the group [A, B], if B
                // has a CodeShareOperator then A is dropped too.
                foreach (var leg in legs)
                    if (!leg.Any(f => f.CodeShareOperator != null))
                        noCSList.AddRange(leg);
                availResp.AvailOrTTFlights = noCSList;

                // Removing codeshares can leave nothing, so the empty-result placeholder is
                // checked again here.
                if (!availResp.AvailOrTTFlights.Any())
                {
                    _log.Information("Availability Capture Failure");
                    return new DecoderViewModel
                    {
                        ScreenHtml = "<html/>",
                        ScreenHtml24 = "<html/>",
                        ScreenText = "",
                        WaterMark = false,
                        AuthResponse = "Unable to capture any " + ScreenName + " information, please check the GDS and try again"
                    };
                }
            }

            _log.Information("Retrieve Session Info");
            var sessInfo = gds.SessionTransactions.GetGDSSessionInfo();
            _log.Information("Check Authorisation using SOAID:{PelvirioSOAId} and GDS:{GDS}", sessInfo.PelvirioSOAID, sessInfo.HostGDS);
            // Authorisation is keyed by product code, SOA ID and host GDS.
            var authResp = ProductAuthorisation.IsPCCAuthorisedWithDetails(ProductCode,
                                                                           sessInfo.PelvirioSOAID,
                                                                           sessInfo.HostGDS);
            LatestVersion = authResp.LatestVersion;
            _log.Information("Authorisation Response - {PelvirioSOAId}, {@AuthResp}", sessInfo.PelvirioSOAID, authResp);

            // When not authorised, the built-in sample HTML and text are shown with a watermark.
            // The message is followed by the SOA ID on a new line, and no templates or CO2 work
            // are used.
            if (!authResp.IsAuthorised)
            {
                return new DecoderViewModel
                {
                    ScreenHtml = SampleHtml,
                    ScreenText = SampleText,
                    WaterMark = true,
                    AuthResponse = authResp.Message + Environment.NewLine + sessInfo.PelvirioSOAID
                };
            }

            _log.Information("Retrieve Templates with SOAID-{PelvirioSOAId} AcctNum-{AcctNum} ProfileName-{ProfileName}",
                            sessInfo.PelvirioSOAID, sessInfo.GenPNRInfo.AccountNumber, sessInfo.GenPNRInfo.ProfileName);
            // The HTML and text customisations are found by the same keys and differ only in the
            // last argument. The HTML one also decides the CO2 behaviour below.
            string htmlTemplate = ProductCustomisation.GetCustomisation(sessInfo.PelvirioSOAID, sessInfo.HostGDS, sessInfo.GenPNRInfo.AccountNumber, sessInfo.GenPNRInfo.ProfileName, ProductCode, "HTML");
            string textTemplate = ProductCustomisation.GetCustomisation(sessInfo.PelvirioSOAID, sessInfo.HostGDS, sessInfo.GenPNRInfo.AccountNumber, sessInfo.GenPNRInfo.ProfileName, ProductCode, "TEXT");

            // GDS CO2 figures are fetched only when the template asks for them and the GDS is
            // Amadeus or AmadeusJALRATO. Other GDSs skip this without notice.
            if (htmlTemplate.Contains("<!--$RetrieveFlightsWithCO2-->"))
            {
                if (gds.GDSName == "Amadeus" || gds.GDSName == "AmadeusJALRATO")
                {
                    _log.Information("Extracting CO2 Information from GDS for {Count} flights", availResp.AvailOrTTFlights.Count());
                    gds.FlightTransactions.PopulateWithCO2Details(availResp.AvailOrTTFlights);
                }
            }

            // The marker sets an initial value. If the configured regex matches the template, that
            // value is replaced: CO2 is shown only if some general remark contains the regex's
            // "Keyword" group.
            var showTCCO2 = htmlTemplate.Contains("<!--$RetrieveCO2FromThrustCarbon-->");
            Match possibleTC = Regex.Match(htmlTemplate, ZENMETRAConfigHelper.RegExFromSOA("DecoderSuiteThrustCarbonKeyword"));
            if (possibleTC.Success)
                showTCCO2 = gds.RemarkTransactions.GetGeneralRemarks().Any(g => g.OrigData.Contains(possibleTC.Groups["Keyword"].Value));

            // Errors from the Thrust Carbon lookup are only logged per key. They are not added to
            // ErrorMessages and do not stop the render.
            if (showTCCO2)
            {
                _log.Information("Extracting CO2 Information from Thrust Carbon for {Count} flights", availResp.AvailOrTTFlights.Count());
                var tc = new ThrustCarbonFunctions(sessInfo.PelvirioSOAID, sessInfo.HostGDS, sessInfo.GenPNRInfo.AccountNumber, sessInfo.GenPNRInfo.ProfileName);
                var errors = tc.GetCarbonEmissionsForAvailabilityFlights(availResp.AvailOrTTFlights);

                foreach (var err in errors)
                    _log.Information("Error Calculating CO2 for {Key} - {Value}", err.Key, err.Value);
            }

            _log.Information("Work out Start and End City");
            // A start city missing from the response falls back to the first flight's start point.
            if (availResp.ReqStartPointIATA == null)
                availResp.ReqStartPointIATA = availResp.AvailOrTTFlights.First().StartPointIATA;

            if (availResp.ReqEndPointIATA == null)
            {
                availResp.ReqEndPointIATA = availResp.AvailOrTTFlights.First().EndPointIATA;
                // Walks the legs that follow the first flight while each one continues the first
                // option (blank StartPoint or OrigNumber 0), and moves the end city to each one's
                // end point. For example, with LHR-FRA, then FRA-JFK with OrigNumber 0, then a new
                // LHR-JFK option, the end becomes JFK and the loop stops at the third flight.
                for (int i = 1; i < availResp.AvailOrTTFlights.Count; i++)
                    if (availResp.AvailOrTTFlights[i].StartPoint.Trim() == string.Empty || availResp.AvailOrTTFlights[i].OrigNumber == 0)
                        availResp.ReqEndPointIATA = availResp.AvailOrTTFlights[i].EndPointIATA;
                    else break;
            }

            // Only the flight list is supplied; the other six inputs are passed as null.
            var calcPnrData = new SegmentFunctions().CalculatePNRData(availResp.AvailOrTTFlights, null, null, null, null, null, null);

            _log.Information("Construct Dictionary");
            // The keys are the names the templates read. The header joins the first flight's date,
            // written with a long day and month name in the current culture, to the start and end
            // city names. TimeFormat is always "12" here.
            var capContent = new Dictionary<string, object>()
                                       {
                                           { "SessionInfo", sessInfo },
                                           { "Header", $"{availResp.AvailOrTTFlights[0].StartDateTime.ToString("dddd, dd MMMM yyyy")} - {availResp.ReqStartPointIATA.CityName} to {availResp.ReqEndPointIATA.CityName}"},
                                           { "Flights", availResp.AvailOrTTFlights},
                                           { "AvailStartCityIATA", availResp.ReqStartPointIATA},
                                           { "AvailEndCityIATA", availResp.ReqEndPointIATA},
                                           { "CalculatedPNRData", calcPnrData },
                                           { "TimeFormat", "12" },
                                           { "ShowTCCO2", showTCCO2 }
                                       };

            _log.Information("Availability - End");

            // returnDVM is the model that may hold a non-fatal error recorded while fetching
            // flights, so it reaches the caller along with the data.
            returnDVM.Data = capContent;
            returnDVM.HTMLTemplate = htmlTemplate;
            returnDVM.TextTemplate = textTemplate;
            returnDVM.WaterMark = false;
            return returnDVM;
        }
    }
}
