/*
 * Captures the full last host screen response as a list of lines and renders it with fixed inline
 * HTML and text templates instead of customisations. There is no authorisation check and no
 * empty-result branch. If capture fails with anything other than a hub communication failure, the
 * error is recorded under "LastResp" and an empty Response list is rendered.
 */
using DecoderSuite.Classes;
using DecoderSuite.Models;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DecoderSuite.Modules.LastResponse
{
    public class LastRespController : IModuleController
    {
        static readonly Serilog.ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<LastRespController>();

        public string LatestVersion { get; set; }

        public DecoderViewModel Run(IGDS gds)
        {
            var returnDVM = new DecoderViewModel();
            _log.Information("Last Response - Start");
            var lastResp = new List<string>();
            try
            {
                // If this throws, lastResp stays the empty list created above, so the templates
                // still receive a list.
                lastResp = gds.HostTransactions.CaptureScreenResponseFull();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error Capturing Last Response");
                if (ex.Message.Contains("Pelvirio Hub communication failed"))
                    throw ex;
                else returnDVM.ErrorMessages.Add(new ErrorMessages { ErrorSection = "LastResp", ErrorException = ex });
            }
            _log.Information("Last Response - End");
            // "Response" must match the variable that both inline templates loop over.
            var capContent = new Dictionary<string, object>()
                                 {
                                     { "Response", lastResp }
                                 };
            returnDVM.Data = capContent;
            // Each captured line becomes its own table row inside an inline pre element with a
            // monospace font, so the screen's spacing and column alignment are kept.
            returnDVM.HTMLTemplate = "<html><head><meta http-equiv='Content-Type' content='text/html;charset=utf-8' /></head><body><table>#foreach($rl in $Response)<tr><td><pre style=\"font-family: 'Consolas', 'Courier New', Courier, monospace; display: inline;\">$rl</pre></td></tr>#end</table></body></html>";
            // Writes each line followed by a carriage return and line feed, which gives a
            // plain-text copy of the screen.
            returnDVM.TextTemplate = "#foreach($rl in $Response)$rl\r\n#end";
            returnDVM.WaterMark = false;
            return returnDVM;
        }
    }
}
