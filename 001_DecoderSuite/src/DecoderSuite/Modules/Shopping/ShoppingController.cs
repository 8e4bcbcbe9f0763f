/*
 * Builds the decoder view model for GDS shopping results. It fetches fare-with-flights items from
 * the GDS and can drop items with code-share flights. It then checks product authorisation for the
 * session and loads the HTML and text customisation templates. If the HTML template calls for
 * Thrust Carbon CO2, all flight segments go in one bulk emissions request. The items, session info
 * and calculated PNR data reach the templates through a keyed dictionary.
 */
using DecoderSuite.Properties;
using Pelvirio.ApplicationFramework.Common;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Common.ThrustCarbon;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DecoderSuite.Modules.Shopping
{
    public class ShoppingController : IModuleController
    {
        private const string PRODUCT_CODE = "dsshoppingdecoder1";

        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<ShoppingController>();

        /// <summary>
        /// Set by Run from the authorisation response, so it only has a value once Run has reached
        /// the authorisation check.
        /// </summary>
        public string LatestVersion { get; set; }
        /// <summary>
        /// When true, Run drops a whole shopping item, not just one flight, if any of its flights
        /// has a code-share operator.
        /// </summary>
        public bool ExcludeCodeShare { get; set; }

        public DecoderViewModel Run(IGDS gds)
        {
            var decoderViewModel = new DecoderViewModel();
            _log.Information("Shopping - Start");
            var shoppingItems = new List<Pelvirio.ApplicationFramework.Models.General.FareWithFlights>();

            try
            {
                _log.Information("Retrieve Flights from Shopping");
                shoppingItems = gds.FlightTransactions.GetFlightsFromShopping();
            }
            catch (Exception e)
            {
                _log.Error(e, "Error Extracting Shopping Information");
                // Hub communication failures go back to the caller. Any other failure is logged to
                // ErrorMessages, and Run goes on with the empty list, which then takes the
                // no-capture exit below.
                if (e.Message.Contains("Pelvirio Hub communication failed")) { throw e; };
                decoderViewModel.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "Flights", ErrorException = e });
            }

            // This check runs before code-share filtering. If every captured item has a code-share
            // flight, Run goes on with an empty list instead of returning here.
            if (!shoppingItems.Any())
            {
                _log.Information("Shopping Capture Failure");
                return new DecoderViewModel()
                {
                    ScreenHtml = "<html/>",
                    ScreenHtml24 = "<html/>",
                    ScreenText = "",
                    WaterMark = false,
                    AuthResponse = "Unable to capture any Shopping information, please check the GDS and try again"
                };
            }

            if (ExcludeCodeShare)
            {
                _log.Information("Excluding Code Share Flights");
                var tempShoppingItems = new List<Pelvirio.ApplicationFramework.Models.General.FareWithFlights>();
                foreach (Pelvirio.ApplicationFramework.Models.General.FareWithFlights shoppingItem in shoppingItems)
                {
                    if (!shoppingItem.FareFlights.Any(f => f.CodeShareOperator != null)) { tempShoppingItems.Add(shoppingItem); }
                }
                shoppingItems = tempShoppingItems;
            }

            _log.Information("Retrieve Session Info");
            var sessionInfo = gds.SessionTransactions.GetGDSSessionInfo();
            _log.Information("Check Authorisation using SOAID:{PelvirioSOAId} and GDS:{GDS}", sessionInfo.PelvirioSOAID, sessionInfo.HostGDS);
            var respDto = ProductAuthorisation.IsPCCAuthorisedWithDetails(PRODUCT_CODE, sessionInfo.PelvirioSOAID, sessionInfo.HostGDS);
            // Stored before the authorisation result is checked, so an unauthorised session still
            // sets LatestVersion.
            LatestVersion = respDto.LatestVersion;
            _log.Information("Authorisation Response - {PelvirioSOAId}, {@AuthResp}", sessionInfo.PelvirioSOAID, respDto);
            if (!respDto.IsAuthorised)
            {
                // Unauthorised sessions get the static resource screens with a watermark. The auth
                // message is followed on a new line by the SOAID, so the user can see which
                // account was refused.
                return new DecoderViewModel()
                {
                    ScreenHtml = Resources.ShoppingHtml,
                    ScreenText = Resources.ShoppingText,
                    WaterMark = true,
                    AuthResponse = respDto.Message + Environment.NewLine + sessionInfo.PelvirioSOAID
                };
            }

            _log.Information("Retrieve Templates with SOAID-{PelvirioSOAId} AcctNum-{AcctNum} ProfileName-{ProfileName}",
                sessionInfo.PelvirioSOAID, sessionInfo.GenPNRInfo.AccountNumber, sessionInfo.GenPNRInfo.ProfileName);
            var htmlTemplate = ProductCustomisation.GetCustomisation(sessionInfo.PelvirioSOAID, sessionInfo.HostGDS, sessionInfo.GenPNRInfo.AccountNumber,
                                                                     sessionInfo.GenPNRInfo.ProfileName, PRODUCT_CODE, "HTML");
            var textTemplate = ProductCustomisation.GetCustomisation(sessionInfo.PelvirioSOAID, sessionInfo.HostGDS, sessionInfo.GenPNRInfo.AccountNumber,
                                                                     sessionInfo.GenPNRInfo.ProfileName, PRODUCT_CODE, "TEXT");

            // First source of the CO2 flag: the HTML template holds the retrieval marker comment.
            var showTCCO2 = htmlTemplate.Contains("<!--$RetrieveCO2FromThrustCarbon-->");

            //Check for TC String existence
            var possibleTC = Regex.Match(htmlTemplate, ZENMETRAConfigHelper.RegExFromSOA("DecoderSuiteThrustCarbonKeyword"));
            // A keyword match in the template overrides the marker result. CO2 is then shown only
            // if some general remark contains the captured "Keyword" group, even when the marker
            // is present.
            if (possibleTC.Success)
            {
                showTCCO2 = gds.RemarkTransactions.GetGeneralRemarks().Any(g => g.OrigData.Contains(possibleTC.Groups["Keyword"].Value));
            }

            if (showTCCO2)
            {
                // Format to use for bulk request
                var segments = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Segment>();
                foreach (var shopping in shoppingItems)
                {
                    // Segments from every item are flattened into one list, so a single bulk call
                    // covers all of them.
                    shopping.FareFlights.ForEach(f => segments.Add(f));
                }

                try
                {
                    _log.Information("Extracting CO2 Information from Thrust Carbon for Air Segments");
                    var tc = new ThrustCarbonFunctions(sessionInfo.PelvirioSOAID, sessionInfo.HostGDS, sessionInfo.GenPNRInfo.AccountNumber,
                                                                     sessionInfo.GenPNRInfo.ProfileName);
                    tc.GetCarbonEmissionsForSegments(segments);
                }
                catch (Exception e)
                {
                    // Emission failures are logged and swallowed. The view is still built, and
                    // ShowTCCO2 keeps its true value in the dictionary.
                    _log.Error(e, "Error occurred obtaining Thrust Carbon CO2");
                }
            }

            var segCalculations = new SegmentFunctions();
            // Works on the item list after any code-share filtering, so the calculated data
            // matches what the templates list.
            var calculatedPnrData = segCalculations.CalculatePNRData(shoppingItems);

            _log.Information("Construct Dictionary");
            // These keys are the names the templates read. TimeFormat is always "12" for shopping
            // output.
            var dictionary = new Dictionary<string, object>
            {
                {"SessionInfo", sessionInfo},
                {"ShoppingItems", shoppingItems },
                {"CalculatedPNRData", calculatedPnrData},
                {"TimeFormat", "12"},
                {"ShowTCCO2", showTCCO2}
            };

            _log.Information("Shopping - End");
            decoderViewModel.Data = dictionary;
            decoderViewModel.HTMLTemplate = htmlTemplate;
            decoderViewModel.TextTemplate = textTemplate;
            // Authorised output is never watermarked, unlike the unauthorised screen above.
            decoderViewModel.WaterMark = false;
            return decoderViewModel;
        }
    }
}
