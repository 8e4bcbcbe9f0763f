/*
 * Runs one inspection pass over the configured branches. It connects to the selected GDS, moves
 * into each branch's office where allowed, checks the product is authorised there, and can build a
 * booking list onto the branch queue. It then works through that queue one booking at a time.
 * Bookings with unticketed passengers stay on the queue and are recorded in EmailData; fully
 * ticketed bookings are removed. CheckPNRsForTicketing is the entry point, because it sets the
 * VModel and the fresh EmailData that ProcessQueue and ProcessQueueArea read. Its finally block
 * sends the e-mail when enabled, leaves the queue, signs off and resets the shared GDS.
 */
using Microsoft.Win32;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using DalmeVia.Authorisation;
using NorbeRel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using NorbeRel.ViewModel;
using Serilog;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Models.GDS.Queues;
using Pelvirio.ApplicationFramework.Models.GDS.Session;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace NorbeRel.Helpers
{
    internal class TicketInspectorProcess
    {
        static readonly ILogger _log = LogHelper.TicketInspectorLogger.ForContext<TicketInspectorProcess>();
        /// <summary>
        /// VModel and EmailData are set at the start of each CheckPNRsForTicketing call and only
        /// hold meaning during that run.
        /// </summary>
        MainViewModel VModel { get; set; }
        EmailDataModel EmailData { get; set; }

        public void CheckPNRsForTicketing(MainViewModel vModel, bool manualRun)
        {
            VModel = vModel;
            EmailData = new EmailDataModel();
            // These initial values matter if the run fails before GetGDSSessionInfo replaces them,
            // because the finally block reads sessionInfo for the template lookup.
            SessionInfo? sessionInfo = new SessionInfo() { HostGDS = "1G", AgencyPCC = "52A0" };
            try
            {
                // A manual run uses the dates chosen on screen. A scheduled run lists from now
                // until DaysAhead days later, or one day when DaysAhead is unset. For example, a
                // run at 08:00 with DaysAhead 3 ends at 08:00 three days later.
                DateTime PNRListStartDt = manualRun ? VModel.StartDate : DateTime.Now;
                DateTime PNRListEndDt = manualRun ? VModel.EndDate : (DateTime.Now.AddDays(VModel.todaysSchedule.DaysAhead ?? 1));
                EmailData.StartDt = PNRListStartDt;
                EmailData.EndDt = PNRListEndDt;

                // Connecting to GDS
                GDSHelper.GDSToUse = VModel.GDS.ToUpper();
                // GDSToUse is assigned just before this line because MyGDS creates the instance
                // from it on first access.
                LogHelper.AddToLog(_log, "Connecting To GDS - " + VModel.GDS, false);
                // Web-services mode configures the GDS from stored credentials. Otherwise only
                // Galileo gets an explicit sign-on, and a failed sign-on aborts the whole run.
                if (vModel.UseWebServices)
                {
                    LogHelper.AddToLog(_log, "Initialising GDS for Web Service Mode", false);
                    // set up the overides for web services
                    if (VModel.GDS == "Amadeus")
                    {
                        // For Amadeus, the URL override and a fixed map from message names to
                        // version identifiers are written into the shared credentials object
                        // before TurnOnWebServicesMode receives it.
                        vModel._mainModel.GDSDetails.WebServiceAPICredentials.WebServicesURLOverride = "https://nodeD3.production.webservices.amadeus.com/" + vModel._mainModel.GDSDetails.WebServiceAPICredentials.AmadeusWSAP;
                        vModel._mainModel.GDSDetails.WebServiceAPICredentials.AmadeusTransVers = new Dictionary<string, string>()
                        {{"AMA_TTR_DisplayTripRQ","TTR_DisplayTrip_11.0" },
                            {"Air_FlightInfo","FLIREQ_97_3_1A" },
                            {"Car_LocationList","RCLLRQ_13_1_1A" },
                            {"Hotel_Features","HFOREQ_99_1_1A" },
                            {"MiniRule_GetFromRec","TMRXRQ_18_1_1A" },
                            {"PNR_AddMultiElements","PNRADD_21_1_1A" },
                            {"PNR_Retrieve","PNRRET_21_1_1A" },
                            {"Queue_CountTotal","QCSDRQ_19_1_1A" },
                            {"Queue_MoveItem","QUQMUQ_03_1_1A" },
                            {"Queue_RemoveItem","QUQMDQ_03_1_1A" },
                            {"QueueMode_ProcessQueue","QUEREQ_09_1_IA" },
                            {"Security_SignOut","VLSSOQ_04_1_1A" },
                            {"Ticket_ProcessEDoc","TATREQ_20_1_1A" },
                            {"Ticket_ProcessETicket","TKTRES_04_1_IA" },
                            {"Ticket_DisplayTST","TTSTRQ_15_1_1A" },
                            {"Command_Cryptic","HSFREQ_07_3_1A" }
                        };
                    }
                    GDSHelper.MyGDS.TurnOnWebServicesMode(vModel._mainModel.GDSDetails.WebServiceAPICredentials);
                }
                else if (VModel.GDS == "Galileo")
                {
                    LogHelper.AddToLog(_log, "Initialising GDS (API Mode) and Signing in if required", false);
                    if (!GDSHelper.MyGDS.SessionTransactions.SignOnIfRequired(VModel.GDSUsername, VModel.GDSPword))
                    {
                        LogHelper.AddToLog(_log, "UNABLE TO SIGNON TO GDS - please check settings and try again", true);
                        LogHelper.AddToLog(_log, $"GDS RESPONSE : {Environment.NewLine}" + GDSHelper.MyGDS.GDSExceptions.GetStructuredResponse(), true);
                        // The exception is thrown rather than returned so that the outer catch
                        // logs it and the finally block still e-mails and cleans up.
                        throw new Exception("Unable to continue - emailing error report if able");
                    }
                }

                // Gettign SessionInfo so we can see where we are
                sessionInfo = GDSHelper.MyGDS.SessionTransactions.GetGDSSessionInfo();

                // Emulation is attempted when the session is a service bureau, or when emulation
                // is possible and the user chose it.
                bool attemptEmulate = (sessionInfo?.IsServiceBureau ?? false) || (vModel.isEmulatePossible && vModel.ShouldEmulate);

                // Branches are handled one after another. A return inside this lambda skips only
                // the current branch, and ProcessQueue errors are caught per branch, so the
                // remaining branches still run.
                VModel.OfficeQueueCollection.ToList().ForEach((OfficeQueueDetail branch) =>
                {
                    // The office is only switched when the branch differs from the current PCC. On
                    // success sessionInfo is refreshed, so the later comparisons and the
                    // authorisation call see the new office.
                    if (branch.OfficeOrPCC != sessionInfo?.CurrentPCC && attemptEmulate)
                    {
                        LogHelper.AddToLog(_log, "Emulating into " + branch.OfficeOrPCC, false);
                        if (!GDSHelper.MyGDS.SessionTransactions.EmulateGDSID(VModel.GDSUsername, VModel.GDSPword, branch.OfficeOrPCC, VModel.AmadeusEmulateCmd ? "CMD" : string.Empty))
                        {
                            // For Galileo the error text comes from the last cryptic response; for
                            // other GDSs it comes from the last structured response.
                            string errorResponse = VModel.GDS == "Galileo" ? GDSHelper.MyGDS.HostTransactions.LastCrypticResponse.ToString() : GDSHelper.MyGDS.HostTransactions.LastStructuredResponse.ToString();
                            LogHelper.AddToLog(_log, "UNABLE EMULATE INTO " + branch.OfficeOrPCC + " - please check settings and try again", true);
                            LogHelper.AddToLog(_log, "GDS RESPONSE : " + Environment.NewLine + errorResponse, false);
                            return;
                        }
                        else
                        {
                            sessionInfo = GDSHelper.MyGDS.SessionTransactions.GetGDSSessionInfo();
                        }
                    }
                    // Check authorisation
                    LogHelper.AddToLog(_log, "Checking Authorisation for " + branch.OfficeOrPCC, false);
                    // Authorisation is checked per branch against the current session's host GDS.
                    // A null response counts as not authorised.
                    var authorisationResponse = ProductAuthorisation.IsPCCAuthorisedWithDetails("ticketnumberinspector", branch.OfficeOrPCC, sessionInfo.HostGDS);
                    if (authorisationResponse?.IsAuthorised ?? false)
                    {
                        LogHelper.AddToLog(_log, "Authorisation Response : " + authorisationResponse?.Message, false);

                        VModel.CheckVersion(authorisationResponse.LatestVersion);

                        // In queue-only mode no booking list is built, and the queue is processed
                        // as it stands.
                        if (VModel.QueueOnly)
                            LogHelper.AddToLog(_log, "Processing Queue Only", false);
                        else
                        {
                            LogHelper.AddToLog(_log, "Performing GDS List PNR Entry.....can take up to 20mins", false);
                            // The display option depends on the GDS: empty for Amadeus, one fixed
                            // value for Galileo and another for any other GDS.
                            string searchDisplayCmd = (VModel.GDS == "Amadeus") ? string.Empty : (VModel.GDS == "Galileo") ? "ALL" : "ST-AIR/78-ALL";
                            // When not emulating, a branch other than the current PCC is targeted
                            // by passing its PCC as the queue address. Otherwise the address is
                            // empty.
                            string queueAddress = (!attemptEmulate && (branch.OfficeOrPCC != sessionInfo?.CurrentPCC)) ? branch.OfficeOrPCC : string.Empty;
                            // If the booking list fails, the last response is logged and the whole
                            // branch is skipped, including its queue.
                            if (!GDSHelper.MyGDS.BookingListTransactions.PerformBookingList(PNRListStartDt, PNRListEndDt, branch.Queue, searchDisplayCmd, queueAddress))
                            {
                                LogHelper.AddToLog(_log, "Error Occured whilst performing the Booking List commands for " + branch.Queue, true);
                                LogHelper.AddToLog(_log, $"LAST RESPONSE FROM GDS : {Environment.NewLine}" + GDSHelper.MyGDS.GDSExceptions.GetCrypticResponse(), false);
                                return;
                            }
                        }

                        try
                        {
                            ProcessQueue(branch);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.AddToLog(_log, "Issue occurred Processing " + branch.OfficeOrPCC + " :" + Environment.NewLine + ex.Message, true, ex);
                        }
                    }
                    else
                    {
                        LogHelper.AddToLog(_log, "Unable to Authorise Branch " + branch.OfficeOrPCC + " : " + authorisationResponse?.Message, true);
                    }
                });
            }
            catch (Exception ex)
            {
                // This catches run-level aborts such as the failed sign-on above. Because isError
                // is set, the message also goes into ErrorsReported for the e-mail.
                LogHelper.AddToLog(_log, "General Error caught checking PNRs - " + ex.Message, true, ex);
            }
            finally
            {
                // Cleanup errors are swallowed so CleanUpGDS always runs and the GDS instance is
                // reset for the next run. A failed e-mail still leaves the queue and signs off.
                try
                {
                    if (vModel.SendEmail)
                    {
                        // The template is looked up with the session's identifiers. Both are
                        // passed as null when sessionInfo is null.
                        string htmlEmailTemplate = ProductCustomisation.GetCustomisation(sessionInfo?.PelvirioSOAID, sessionInfo?.HostGDS, string.Empty, string.Empty, "ticketnumberinspector", "HTML");
                        EmailGeneratorHelper.SendResultsEmail(VModel._mainModel.EmailDetails, EmailData, htmlEmailTemplate);
                    }
                }
                catch (Exception) { }
                // This run's errors are reported (or not) by now, with or without an e-mail.
                EmailDataModel.ErrorsReported.Clear();
                try
                {
                    // The queue is left for every GDS. Sign-off is done only for Galileo outside
                    // web-services mode, which mirrors the only case that signed on explicitly.
                    GDSHelper.MyGDS.QueueTransactions.IgnoreBookingFileAndExitQueue();
                    if (!vModel.UseWebServices && VModel.GDS == "Galileo")
                    {
                        GDSHelper.MyGDS.SessionTransactions.SignOff();
                    }
                }
                catch (Exception) { }
                // This sits outside the try blocks so the next run always builds a new GDS
                // instance from GDSToUse.
                GDSHelper.CleanUpGDS();
            }
        }
        private void ProcessQueue(OfficeQueueDetail currentbranch)
        {
            LogHelper.AddToLog(_log, "Processing Queue : " + currentbranch.Queue, false);
            // The queue string holds a queue number and an optional category after a 'C'. "25C3"
            // gives queue "25" and category "3"; "25" gives category "0".
            string[] split = currentbranch.Queue.Split('C');
            string queueNum = split[0];
            string queueCat = split.Length > 1 ? split[1] : "0";
            // The category is looked up among the counts returned for the queue number. A category
            // that is absent is reported as an error.
            QueueCategory? qCatData = GDSHelper.MyGDS.QueueTransactions.QueueCount(split[0]).Categories
                                            .Where((QueueCategory cat) => cat.CategoryId == queueCat).FirstOrDefault();
            if (qCatData != null)
            {
                if (qCatData.NumInCategory > 0)
                {
                    LogHelper.AddToLog(_log, string.Format("{0} PNR's found to process", qCatData.NumInCategory), false);
                    // NumProcessed adds the count taken now, which includes bookings later skipped
                    // because of errors.
                    EmailData.NumProcessed += qCatData.NumInCategory;
                    ProcessQueueArea(queueNum, qCatData, currentbranch);
                }
                else
                    LogHelper.AddToLog(_log, $"No PNR's found on queue for processing", false);
            }
            else
            {
                LogHelper.AddToLog(_log, "*** ERROR - QUEUE OR CATEGORY " + currentbranch.Queue + " DOES NOT EXIST OR HAS NO BOOKINGS ***" + Environment.NewLine, true);
            }
        }

        /// <summary>
        /// Signs into the queue category, then handles exactly NumInCategory bookings from the
        /// earlier count. Every outcome acts on the current booking through the queue: problem
        /// bookings and bookings with missing tickets are ignored onto the queue, and complete
        /// bookings are removed. A failed sign-in throws to the caller, which logs it for that
        /// branch.
        /// </summary>
        private void ProcessQueueArea(string queueNum, QueueCategory qCatData, OfficeQueueDetail currentbranch)
        {
            // Sign into queue - 
            LogHelper.AddToLog(_log, "Signing into Queue " + queueNum + " Cat " + qCatData.CategoryId, false);

            if (!GDSHelper.MyGDS.QueueTransactions.SignIntoQueue(queueNum, qCatData.CategoryId, string.Empty, false))
            {
                throw new Exception($"*** FAILED TO SIGN INTO QUEUE - ERROR RESPONSE RECIEVED : {GDSHelper.MyGDS.HostTransactions.LastStructuredResponse.RawResponse}");
            }
            // Locator of the last accepted booking, used to notice when the same booking is
            // returned again.
            string prevRecloc = string.Empty;
            for (int i = 0; i < qCatData.NumInCategory; i++)
            {
                try
                {
                    LogHelper.AddToLog(_log, string.Format("Processing booking {0} of {1}", i + 1, qCatData.NumInCategory), false);
                    if (!GDSHelper.MyGDS.BookingFileTransactions.RetrieveCurrentBookingFile())
                    {
                        LogHelper.AddToLog(_log, $"*** UNABLE TO RETRIEVE PNR - ERROR RESPONSE RECEIVED : {GDSHelper.MyGDS.HostTransactions.LastStructuredResponse.RawResponse}", true);
                        GDSHelper.MyGDS.QueueTransactions.IgnoreOntoQueue();
                    }
                    else
                    {
                        GeneralInfo currentBF = GDSHelper.MyGDS.GeneralInfoTransactions.GetGeneralInfo();
                        string recloc = currentBF.RecordLocator;
                        string creatingAgent = currentBF.CreatingAgentID;
                        // An empty locator means the booking details could not be read. A repeat
                        // of the previous locator means the previous booking is still in session.
                        // Both cases are logged as errors, and the booking is ignored onto the
                        // queue.
                        if (string.IsNullOrEmpty(recloc) || recloc == prevRecloc)
                        {
                            string errorMessage = (recloc == prevRecloc) ? "*** CURRENT RECLOC EQUALS PREVIOUS RECLOC - PREVIOUS BOOKING STILL IN SESSION - IGNORING PNR ***" : "*** UNABLE TO DETERMINE RECORD LOCATOR - ERROR OCCURED RETRIEVING SESSION INFO FROM GDS ***";
                            LogHelper.AddToLog(_log, errorMessage, true);
                            GDSHelper.MyGDS.QueueTransactions.IgnoreOntoQueue();
                        }
                        else
                        {
                            prevRecloc = recloc;
                            LogHelper.AddToLog(_log, "Processing PNR : " + recloc, false);
                            // Keys are passenger numbers and values are their unticketed air
                            // segments. The three Ignore flags from the view model are passed
                            // through.
                            Dictionary<string, List<string>> missingTickets =  TicketFunctions.GetMissingTickets(GDSHelper.MyGDS, VModel.IgnoreExch, VModel.IgnoreLC, VModel.IgnoreNDC);
                            if (missingTickets.Count() > 0)
                            {
                                GDSHelper.MyGDS.QueueTransactions.IgnoreOntoQueue();
                                MissingTicketDetails missingTicketDetails = new MissingTicketDetails() {BranchCode = currentbranch.OfficeOrPCC,CreatingAgent = creatingAgent, Recloc = recloc};
                                foreach (KeyValuePair<string,List<string>> paxTicketInfo in missingTickets)
                                {
                                    // For example, key "1" with segments ["2","3"] becomes PaxNo
                                    // "1" with CommaAirSegsList "2,3".
                                    PaxAndSegNos paxAndSegs = new PaxAndSegNos() { PaxNo = paxTicketInfo.Key, CommaAirSegsList = string.Join(",", paxTicketInfo.Value.ToArray()) };
                                    missingTicketDetails.PassengerSegmentList.Add(paxAndSegs);
                                    LogHelper.AddToLog(_log, "Missing Tickets in Office: " + currentbranch.OfficeOrPCC + " for PNR: " + recloc + " - Pax:" + paxAndSegs.PaxNo + " Segs:" + paxAndSegs.CommaAirSegsList, false);
                                }
                                // There is one issue entry per booking, listing every affected
                                // passenger, so NumWithIssues counts bookings, not passengers.
                                EmailData.Issues.Add(missingTicketDetails);
                                EmailData.NumWithIssues++;
                            }
                            else
                            {
                                LogHelper.AddToLog(_log, "PNR: " + recloc + " fully ticketed or doesn't need tickets", false);
                                GDSHelper.MyGDS.QueueTransactions.RemoveFromQueue();
                            }                        
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one booking is logged, and the booking is ignored onto the
                    // queue so the loop continues. prevRecloc holds the last accepted locator,
                    // which may belong to an earlier booking.
                    LogHelper.AddToLog(_log, "Error while processing PNR " + prevRecloc + "- " + ex.Message, true, ex);
                    GDSHelper.MyGDS.QueueTransactions.IgnoreOntoQueue();
                }
            }
        }
    }
}
