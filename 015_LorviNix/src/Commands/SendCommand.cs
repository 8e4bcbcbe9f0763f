/*
 * Turns the booking file in the current GDS session into itinerary outputs and sends or saves
 * them. The model's settings are saved first, then the agency's authorisation is checked, then the
 * booking's segments, passengers, fares, tickets and remarks are gathered into DataDictionary and
 * rendered into HTMLString. Each selected output then builds its artefact from that HTML or data
 * into a shared field: a PDF stream, the e-mail body, a Word document or attachment, or ICS
 * streams. Afterwards the files are either saved to disk or mailed through Outlook or SMTP, and
 * remarks may be written back to the booking. Init must run before each GenerateOutput because
 * every run reuses these fields.
 */
using Pelvirio.ApplicationFramework.Common.General;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Common.ThrustCarbon;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.Helpers;
using Pelvirio.ApplicationFramework.Models.ThrustCarbon;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.PDFTools.Templating;
using Pelvirio.ApplicationFramework.Shared.Templating;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using LorviNix.Helpers;
using LorviNix.Models;
using LorviNix.Models.CustomerSpecific;
using LorviNix.Utilities;
using LorviNix.ViewModels;
using DalmeVia.Authorisation;
using NClone;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.XPath;
using Serilog;
using LorviNix.View;
using LorviNix.ViewModels.CustomerSpecific;

namespace LorviNix.Commands
{
    /// <summary>
    /// WPF command behind the Send button; in API mode the same class drives output generation
    /// without any view model.
    /// </summary>
    public class SendCommand : ICommand
    {
        /// <summary>
        /// Shared Serilog logger tagged with this class as its source context.
        /// </summary>
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<SendCommand>();
        /// <summary>
        /// Holds the user's selections, the session and GDS access used by every step; several
        /// methods write retrieved data back onto it.
        /// </summary>
        private readonly ItineraryGenerateOptions _model;
        /// <summary>
        /// Left null by the API constructor, so only the UI path may touch it; GenerateOutput
        /// guards its one use with APIMode.
        /// </summary>
        ItineraryGenerateViewModel _vModel;
        /// <summary>
        /// Set by BuildPDFStream; a non-null value is one of the conditions that sends the run down
        /// the e-mail path.
        /// </summary>
        public Stream PDFStream;
        private Microsoft.Office.Interop.Word.Application _word;
        /// <summary>
        /// True only when built with the single-argument constructor; it makes failures throw or
        /// log instead of showing dialogs, and skips the Outlook Email output.
        /// </summary>
        private bool APIMode { get; set; }

        /// <summary>
        /// Filled from FileFunctions.SaveFiles; when non-empty after a successful run, Execute
        /// shows the saved-files dialog instead of the plain message.
        /// </summary>
        public List<string> SavedFilesNames { get; set; } = new List<string>();

        public string EmailBody = string.Empty;
        public string WordDoc = string.Empty;
        public string WordAttachmentFilePath = string.Empty;
        /// <summary>
        /// Maps each ICS content stream to its attachment file name; every entry gets its own
        /// MemoryStream, so two segments with the same file name do not collide as keys.
        /// </summary>
        public Dictionary<Stream, string> ICSAttachments = new Dictionary<Stream, string>();
        public string OnlineFile = string.Empty;

        /// <summary>
        /// Passed by reference for the optional COM arguments of the Word Close call.
        /// </summary>
        object missing = System.Reflection.Missing.Value;


        /// <summary>
        /// Used without a view model, so Execute cannot be used from here; callers invoke Init and
        /// GenerateOutput directly.
        /// </summary>
        public SendCommand(ItineraryGenerateOptions model) // Constructor for API use
        {
            _model = model;
            APIMode = true;
        }

        /// <summary>
        /// UI constructor: the view model supplies the please-wait flag and the version check.
        /// </summary>
        public SendCommand(ItineraryGenerateOptions model, ItineraryGenerateViewModel vModel)
        {
            _model = model;
            _vModel = vModel;
            APIMode = false;
        }

        /// <summary>
        /// Enables Send only when the template, outputs, agent name, remark choice and recipients
        /// are complete. The try block handles exactly one selected output; with two or more,
        /// SingleOrDefault throws and the catch block applies the multi-output rules instead.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_model.SelectedTemplateDefinition == null) { return false; }
            if (!_model.SelectedTemplateDefinition.PermittedOutputs.Where(po => po.IsSelected).Any())
            {
                return false;
            }
            if (_model.SelectedTemplateDefinition.DisplayOptions.AgentNameVisible && string.IsNullOrEmpty(_model.TravelAgent))
            {
                return false;
            }

            if (_model.SelectedTemplateDefinition.DisplayOptions.RemarkSelectorVisible && _model.SelectedRemarkOption == null)
            {
                return false;
            }

            if (_model.UserRunningOutlookNew)
            {

                // The new Outlook client always needs at least one ticked recipient, whatever
                // outputs are chosen.
                if (_model.Emails == null || _model.Emails.Count() == 0 || !_model.Emails.Any(em => em.IsSelected))
                {
                    return false;
                }

            }

            // No output selected was already rejected above, so an exception here comes from
            // SingleOrDefault meeting several selected outputs.
            try
            {
                //Outlook set and not selected and no recipients
                var outputOption = _model.SelectedTemplateDefinition.PermittedOutputs.SingleOrDefault(po => po.IsSelected);
                // A Word Doc output alone needs no recipients; any other single output, except a
                // sole Outlook Email, needs at least one ticked e-mail.
                if (outputOption.ShortTitle != "Word Doc")
                {
                    if (outputOption.ShortTitle == "Outlook Email")
                    {
                        if (_model.SelectedTemplateDefinition.PermittedOutputs.Where(po => po.IsSelected).Count() == 1)
                        {
                            //Only one option selected and it is outlook email ...so no need to check for recipients
                            return false;
                        }
                    }

                    if (_model.Emails == null || _model.Emails.Count() == 0 || !_model.Emails.Any(em => em.IsSelected))
                    {
                        return false;
                    }
                }

            }
            catch (Exception)
            {
                //Selected item most users will default to Email instead of Outlook so no need for message
                if (_model.SelectedTemplateDefinition.PermittedOutputs.FirstOrDefault(po => po.IsSelected && po.ShortTitle == "Outlook Email") == null)
                {
                    // With several outputs and Outlook Email among them, no further check applies.
                    // Without it, the rules depend on whether Save Files is one of them.
                    if (_model.SelectedTemplateDefinition.PermittedOutputs.FirstOrDefault(po => po.IsSelected && po.ShortTitle == "Save Files") == null)
                    //if Save Files is not specified 
                    {
                        // Example: PDF plus Email with no ticked address returns false here.
                        if (_model.Emails == null || _model.Emails.Count() == 0 || !_model.Emails.Any(em => em.IsSelected))
                        {
                            return false;
                        }
                    }
                    // if save files is specified then check if pdf and ICS are specified to allowCanExecute
                    else
                    {
                        // Saving needs something to save: PDF plus Save Files passes, Email plus
                        // Save Files alone does not.
                        var pdfSelected = _model.SelectedTemplateDefinition.PermittedOutputs.FirstOrDefault(po => po.IsSelected && po.ShortTitle == "PDF");
                        var icsSelected = _model.SelectedTemplateDefinition.PermittedOutputs.FirstOrDefault(po => po.IsSelected && po.ShortTitle == "ICS");
                        if (pdfSelected == null && icsSelected == null)
                        {
                            return false;
                        }
                        // Example: PDF plus Save Files with a location set leaves the method
                        // returning true.
                        if (string.IsNullOrEmpty(_model.SaveFilesLocation))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tied to CommandManager.RequerySuggested, so WPF re-runs CanExecute on its own input and
        /// focus events rather than on model changes raised from here.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        //this is the button click for Send
        public async void Execute(object parameter)
        {
            
            // Clears what the last click produced, so streams, attachments and dialog text are
            // never reused between runs.
            Init();
            _vModel.ShowPleaseWait = true;

            var result1 = false;
            // GenerateOutput does GDS calls, PDF and Word work and mail sending, so it runs on a
            // thread-pool thread while the please-wait indicator shows.
            await Task.Run(() => result1 = GenerateOutput());

            _vModel.ShowPleaseWait = false;

            if (result1)
            {
                // A save run leaves DialogText unset and reports through the file list instead.
                if (SavedFilesNames.Any())
                {

                    FileSaveConfirmationView confirmView = new FileSaveConfirmationView();
                    confirmView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    confirmView.tbSaveFileLocation.Content = _model.SaveFilesLocation;
                    confirmView.tbFileNames.Text = String.Join("\r\n", SavedFilesNames);
                    confirmView.ShowDialog();
                }
                else
                {
                    // DialogText is set by the mail or Word branches, for example "Emails sent
                    // successfully".
                    MessageBox.Show(DialogText, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
            }
            else
            {
                // A false result with no error text, as after a failed authorisation that already
                // showed its own dialog, shows nothing more.
                if (DialogErrorText.Any())
                {
                    string errorsString = string.Join(Environment.NewLine, DialogErrorText.ToArray());
                    MessageBox.Show($"The following errors occurred {Environment.NewLine}{errorsString}", "Error Occurred", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }



        /// <summary>
        /// Resets all per-run output state; GenerateOutput adds to DialogErrorText and
        /// ICSAttachments, so it assumes they were recreated here.
        /// </summary>
        public void Init()
        {
            DialogText = String.Empty;
            DialogErrorText = new List<string>();
            HTMLString = String.Empty;
            PDFStream = null;
            EmailBody = String.Empty;
            WordDoc = String.Empty;
            WordAttachmentFilePath = String.Empty;
            ICSAttachments = new Dictionary<Stream, string>();

            OnlineFile = String.Empty;
            SavedFilesNames.Clear();

            _model.CheckOutlookVersion(); // we want to check this at this point - as it may prevent sending or appear to cause issues - but in fact is to inform the user of an issue early.
                                          //this has been moved from the constructor because at the time of the constructor being called the outlook security settings dialog is not up
                                          // and outlook is not yet connected.

        }

        /// <summary>
        /// Success message shown by Execute when no files were saved; the last branch to set it
        /// wins.
        /// </summary>
        public string DialogText { get; set; }

        /// <summary>
        /// Collects one line per failure; in UI mode any entry stops the output loop, and Execute
        /// joins them into a single error dialog.
        /// </summary>
        public List<string> DialogErrorText { get; set; }

        /// <summary>
        /// Runs one send: settings, authorisation, data and HTML, each selected output, then save
        /// or mail, and finally the booking remarks. Returns false with DialogErrorText filled on
        /// UI failures; in API mode exceptions are rethrown.
        /// </summary>
        public bool GenerateOutput()
        {
            try
            {
                _log.Information("GenerateOutput - Start");

                // Settings are persisted before anything can fail, so the user's choices survive
                // an error.
                SettingsHelper.SaveSettings(_model);

                // Authorisation is checked by the product code and the session's agency id on the
                // host GDS.
                AuthorisationRespDto authResp = ProductAuthorisation.IsPCCAuthorisedWithDetails(_model.ProductCode, _model.SessionInfo.PelvirioSOAID, _model.SessionInfo.HostGDS);
                _log.Information("Authorisation Resp {PelvirioSoaId}, {@AuthResp}", _model.SessionInfo.PelvirioSOAID, authResp);

                if (!authResp.IsAuthorised)
                {
                    // An empty message gets a default text, and the agency id is appended on its
                    // own line.
                    if (string.IsNullOrEmpty(authResp.Message)) { authResp.Message = "Not Authorised, Please contact Pelvirio Solutions to authorise your Agency"; }
                    authResp.Message = authResp.Message + Environment.NewLine + _model.SessionInfo.PelvirioSOAID;
                    if (APIMode)
                    {
                        _log.Information(authResp.Message);
                    }
                    else
                    {
                        MessageBox.Show(authResp.Message, "Authentication Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return false;
                }

                // Only the UI has a view model to tell about a newer version.
                if (!APIMode) { _vModel.CheckVersion(authResp.LatestVersion); }
               
                // Every output builder below reads HTMLString, DataDictionary or CurrentSegments,
                // so this must run first.
                CreateDataDictionaryAndHTMLString();

                var displayOutlook = false;
                var saveFiles = false;

                // Outputs run in the order the template lists them; the builders share fields, so
                // a Word attachment that fails throws out to the outer catch, while a Word Doc
                // failure only changes DialogText.
                foreach (var ooft in _model.OutputOptionsForTemplate.Where(ooft => ooft.IsSelected))
                {
                    // Titles are upper-cased here, so "Email" and "EMAIL" select the same case;
                    // unknown titles do nothing.
                    switch (ooft.ShortTitle.ToUpper())
                    {
                        case "PDF":
                            BuildPDFStream();
                            break;
                        case "EMAIL":
                            BuildEmailString();
                            break;
                        case "OUTLOOK EMAIL":
                            // An interactive Outlook window makes no sense without a user, so the
                            // option is ignored in API mode.
                            if (APIMode) { break; }
                            displayOutlook = true;
                            break;
                        case "WORD DOC":
                            BuildWordDocumentString();
                            break;
                        case "WORD":
                            BuildWordAttachmentString();
                            break;
                        case "ICS":
                            BuildICSAttachments();
                            break;
                        case "SAVE FILES":
                            saveFiles = true;
                            break;
                        default:
                            break;
                    }
                    //no need to move on if DialogErrorText      
                    if (!APIMode && DialogErrorText.Any()) { return false; }
                }
                try
                {
                    // Saving takes precedence over mailing: when Save Files is selected nothing is
                    // e-mailed, even if e-mail outputs are also chosen.
                    if (saveFiles)
                    { 
                        // Replaces the list with the names actually written, which Execute then
                        // shows in the confirmation dialog.
                        SavedFilesNames = FileFunctions.SaveFiles(_model, PDFStream, ICSAttachments, DataDictionary);
                        UpdatePNRWithRemarkForSavedFiles();
                    }
                    else if (PDFStream != null || !string.IsNullOrEmpty(WordAttachmentFilePath) || _model.OutputOptionsForTemplate.Any(ooft => (ooft.ShortTitle == "Email" || ooft.ShortTitle == "ICS") && ooft.IsSelected))
                    {
                        // Reached when there is a PDF, a Word attachment path, or a selected Email
                        // or ICS output; the mailer takes all built attachments and the data for
                        // its templates.
                        var mailer = new EmailFunctions(_model, PDFStream, WordAttachmentFilePath, ICSAttachments, DataDictionary);
                        var mailSent = true;
                        // A non-short-circuit OR, so either the user option or the selected
                        // Outlook Email output routes the mail through Outlook.
                        if (_model.UseOutlook | displayOutlook)
                        {
                            // Neither client is running: the bare throw jumps to the catch below,
                            // which adds its own generic line after this one.
                            if (!_model.UserRunningOutlookClassic && !_model.UserRunningOutlookNew)
                            {
                                DialogErrorText.Add("Outlook not running, please start Outlook and try again");
                                throw new Exception();
                            }

                            // Classic Outlook either sends directly or, for the Outlook Email
                            // output, only opens the mail for the user to finish.
                            if (_model.UserRunningOutlookClassic)
                            {
                                mailer.SendEmailUsingOutlook(displayOutlook);

                                if (displayOutlook)
                                {
                                    DialogText = "Email created in Outlook";
                                    mailSent = false;
                                }
                                else
                                {
                                    DialogText = "Emails sent successfully using Outlook";
                                }
                            }
                            else 
                            { 
                                // The new Outlook client is only ever given a mail to open, so no
                                // remark is written for it.
                                mailer.SendEmailUsingOutlookNew();
                                DialogText = "Email opened in Outlook";
                                mailSent = false;
                            }
                        }
                        else
                        {

                            // The SMTP send is async; it is blocked on here because this method is
                            // synchronous and already runs off the UI thread.
                            Task.Run(async () => { await mailer.SendEmailViaSMTP(); }).Wait();
                            DialogText = "Emails sent successfully";
                        }

                        // Booking remarks are written only after a send returns without throwing.
                        // A failed send, or a mail only opened for the user, leaves the booking
                        // unchanged.
                        if (mailSent) { UpdatePNRWithRemark(); }
                    }
                }
                catch (Exception exe)
                {
                    _log.Error(exe, "Error sending emails");
                    // API callers get the exception itself; the UI gets a dialog line built from
                    // the innermost exception.
                    if (APIMode) { throw exe; }
                    var innerEx = ExceptionParser.GetInnerException(exe);
                    DialogErrorText.Add("An error occurred processing itinerary: " + innerEx);
                    return false;
                }

                _log.Information("GenerateOutput - End (waiting user input)");
                return true;
            }
            catch (Exception ex)
            {
                // In API mode the caller handles the error, so no dialog text is built.
                if (APIMode) { throw ex; }
                string msg = ex.Message;
                // The Hub hint is added only for AmadeusJALRATO. For every other GDS the GDS name is
                // appended to the message instead.
                if (msg.StartsWith("Pelvirio Hub communication failed") && _model.gds.GDSName == "AmadeusJALRATO")
                {
                    msg += Environment.NewLine + Environment.NewLine + "Please ensure the Pelvirio Hub is running and try again." + Environment.NewLine + "If problem persists, please report to Pelvirio Solutions via support@vendor-support.example";
                }
                else
                {
                    msg += " from " + _model.gds.GDSName + Environment.NewLine + Environment.NewLine + "Please report to Pelvirio Solutions";
                }
                DialogErrorText.Add($"General Execute Error:{Environment.NewLine}{Environment.NewLine}{msg}");

                _log.Error(ex, "General Execute Error");

                return false;
            }
        }

        /// <summary>
        /// The full rendered document; BuildPDFStream, BuildEmailString and the Word builders all
        /// take their content from it.
        /// </summary>
        public string HTMLString { get; set; }

        /// <summary>
        /// Named values the templates render from; rebuilt on every run, which is why later steps
        /// can use Add for keys such as "HTMLContents" without hitting a key left from an earlier
        /// run.
        /// </summary>
        public Dictionary<string, object> DataDictionary { get; set; }

        /// <summary>
        /// Segments after the past-date and specific-segment filters, as returned by GetSegments;
        /// the HTML, ICS and routing steps use them.
        /// </summary>
        List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Segment> CurrentSegments { get; set; }
        /// <summary>
        /// Snapshot of every segment, departed ones included, taken before filtering so ETA links
        /// can still see the whole journey.
        /// </summary>
        List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Segment> AllSegmentsIncludingPastDateForETALinksCalculations { get; set; }


        /// <summary>
        /// Segments must be fetched before the dictionary is built, and the dictionary must exist
        /// before any template is rendered.
        /// </summary>
        private void CreateDataDictionaryAndHTMLString()
        {
            // Stored in the field as well, because BuildRouting and BuildICSAttachments read
            // CurrentSegments rather than a parameter.
            CurrentSegments = GetSegments();

            BuildDataDictionary(CurrentSegments);
            HTMLString = BuildHTMLString(CurrentSegments);

        }

        /// <summary>
        /// Renders the template's sections with DataDictionary into one HTML document: header,
        /// passengers, offers (above or below the segments), one section per segment by its type
        /// (the segment under the key "Segment"), fares and tickets, itinerary remarks, ETA
        /// remarks, the selected remark and the footer. The bare body tag is what
        /// BuildEmailString cuts the e-mail body at.
        /// </summary>
        private string BuildHTMLString(List<Segment> segments)
        {
            _log.Information("Building HTML - Start");
            var template = _model.SelectedTemplateDefinition;
            var html = new StringBuilder();
            // Head data and CSS come from the template; the bare body tag here is what
            // BuildEmailString searches for.
            html.Append("<html><head>").Append(template.HeadTagData).Append("<style>").Append(template.CSSSyle).Append("</style></head><body>");
            html.Append(TemplateGenerator.Generate(DataDictionary, template.HeaderTemplate));
            html.Append(TemplateGenerator.Generate(DataDictionary, template.PassengersTemplate));
            if (_model.OffersPlacedAbovePNRSegments) { html.Append(TemplateGenerator.Generate(DataDictionary, template.OffersTemplate)); }

            foreach (var seg in segments)
            {
                // Segment types outside these five get an empty template, so they add whatever
                // TemplateGenerator makes of an empty string.
                string sectionTemplate = seg is Flight ? template.FlightTemplate : seg is Hotel ? template.HotelTemplate : seg is Car ? template.CarTemplate
                    : seg is Train ? template.TrainTemplate : seg is Ancillary ? template.AuxTemplate : string.Empty;
                // The indexer adds or overwrites, so each pass replaces the previous segment under
                // the same key.
                DataDictionary["Segment"] = seg;
                html.Append(TemplateGenerator.Generate(DataDictionary, sectionTemplate));
            }
            // Removed after the loop so later sections and the mailer do not see the last segment
            // as a stray value.
            DataDictionary.Remove("Segment");

            if (!_model.OffersPlacedAbovePNRSegments) { html.Append(TemplateGenerator.Generate(DataDictionary, template.OffersTemplate)); }
            html.Append(TemplateGenerator.Generate(DataDictionary, template.FaresAndTktTemplate));
            html.Append(TemplateGenerator.Generate(DataDictionary, template.ItinRmkTemplate));
            html.Append(TemplateGenerator.Generate(DataDictionary, template.ETARemarksTemplate));
            // The free-text remark is HTML-encoded, so characters such as angle brackets show
            // literally rather than as markup.
            if (template.DisplayOptions.RemarkSelectorVisible && _model.SelectedRemarkOption != null)
            {
                html.Append("<p>").Append(System.Web.HttpUtility.HtmlEncode(_model.SelectedRemarkOption.RemarkContents)).Append("</p>");
            }
            html.Append(TemplateGenerator.Generate(DataDictionary, template.FooterTemplate));
            html.Append("</body></html>");

            _log.Information("Building HTML - End");
            return html.ToString();
        }

        /// <summary>
        /// Collects and enriches the segments to show. In order: CO2 from the GDS if any flight
        /// lacks it, date ordering, an optional PNR-order sort, the unfiltered ETA snapshot, past
        /// and specific-segment filters, hotel details, carbon data and associated remarks; the
        /// result is a cloned graph.
        /// </summary>
        private List<Segment> GetSegments()
        {
            _log.Information("Building Segments - Start");

            // The GDS call is made only when at least one flight has no CO2 amounts, and then
            // covers all flights.
            if (_model.SelectedTemplateDefinition.RetrieveCO2FromGDS)
            {
                if (_model.Flights.Any(f => !f.CO2AmountsFlight.Any()))
                {
                    _log.Information("Extracting CO2 Information from GDS for {Count} flights", _model.Flights.Count());
                    _model.gds.FlightTransactions.PopulateWithCO2Details(_model.Flights);
                }
            }

            List<Segment> segments = new List<Segment>();

            _log.Information("Sorting Segments in Date order");

            SegmentFunctions segFuncs = new SegmentFunctions { BookingFileFlights = _model.Flights };

            List<Segment> AllSegments = segFuncs.GetAllSegmentsInDateOrder(_model.gds, false);

            _log.Information("Found {Count} segments in PNR - now filtering", AllSegments.Count);

            //For the Low Cost Line API (which uses the itin tool via Pelvirio WebApi)
            //we need to keep the elements in Sequence order in the PNR for the send sequence to be in the correct order
            if (_model.KeepSegmentOrder)
            {
                // A stable sort by original PNR element number replaces the date order entirely
                // when this flag is set.
                AllSegments = AllSegments.OrderBy(seg => seg.OrigNumber).ToList();
            }


            // Copied before the past filter so ETA link calculations still include departed
            // segments.
            AllSegmentsIncludingPastDateForETALinksCalculations = AllSegments.ToList();

            // Departed segments are dropped unless the options keep them.
            if (!_model.AppOpts.ShowDepartedSegmentsAutoSelected)
            {
                //remove segments with a departure date before today - can be overridden by rule definition
                AllSegments = AllSegments.Where(ts => ts.IsPast == false).ToList();
            }

            _log.Information("Looking for Specific Segments if entered - {Segments}", _model.SpecificSegments);

            if (!String.IsNullOrEmpty(_model.SpecificSegments))
            {

                // Keeps only segments whose OrigNumber appears in the entered list; an entered
                // number matching nothing simply gives fewer segments, not an error.
                var notRequired = AllSegments.Where(ts => !_model.SpecificSegmentsSS.Contains(ts.OrigNumber, true)).ToList();

                segments = AllSegments.Except(notRequired).ToList();

            }
            else
            {
                segments = AllSegments;
            }

            _log.Information("Retrieving additional Hotel Information");
            // Room and cancellation details are fetched per hotel, one pair of GDS calls for each.
            segments.ForEach(seg =>
            {
                if (seg is Hotel)
                {
                    _model.gds.HotelTransactions.AddHotelRoomDescription(seg as Hotel);
                    _model.gds.HotelTransactions.AddHotelCancellationInformation(seg as Hotel);
                }
            });

            // Carbon data is optional: any failure, including building the configuration, is
            // logged and the segments go on without it.
            if (_model.SelectedTemplateDefinition.RetrieveCO2FromThrustCarbon)
            {
                try
                {
                    // Built once from the session and stored on the options, so later runs reuse
                    // it.
                    if (_model.AppOpts.ThrustCarbonConfiguration == null)
                    {
                        _model.AppOpts.ThrustCarbonConfiguration =
                            new ThrustCarbonConfig
                            (
                                _model.SessionInfo.PelvirioSOAID,
                                _model.SessionInfo.HostGDS,
                                _model.SessionInfo.GenPNRInfo.AccountNumber,
                                _model.SessionInfo.GenPNRInfo.ProfileName
                            );
                    }
                    ThrustCarbonFunctions tcFunctions = new ThrustCarbonFunctions(_model.AppOpts.ThrustCarbonConfiguration);
                    tcFunctions.GetCarbonEmissionsForSegments(segments);
                }
                catch (Exception exe)
                {
                    _log.Error(exe, "Error occured getting Thrust Carbon Data");
                }
            }
            _log.Information("Retrieving Associated Remarks");
            // Adds remarks tied to the segments; BuildDataDictionary later lists only the
            // unassociated itinerary remarks.
            RemarkFunctions.AddAssociatedRemarks(segments, _model.gds);

            _log.Information("Returning {Count} segments", segments.Count);
            _log.Information("Building Segments - End");

            // NClone's deep copy, so the segments returned here form a separate object graph from
            // AllSegmentsIncludingPastDateForETALinksCalculations.
            return Clone.ObjectGraph(segments);
        }

        /// <summary>
        /// Fills DataDictionary from the filtered segments. Passengers are filtered first because
        /// GetFares narrows ticket numbers to _model.Passengers; optional rules, offers and ETA
        /// links follow, then customer-specific values, a fresh total and the routing.
        /// </summary>
        private void BuildDataDictionary(List<Segment> segments)
        {
            _log.Information("Building Data Dictionary - Start");

            // Also trims seats, meals and service requests on the flight segments to the kept
            // passengers.
            RetrieveAndFilterPassengers(segments);
            if (_model.AppOpts.RetrieveFares)
            {
                // Fares and tickets stay at their earlier model values when their options are off.
                _model.Fares = GetFares();
                _log.Information("Retrieved {Count} Fares", _model.Fares.Count);
            }
            if (_model.AppOpts.RetrieveETickets)
            {
                _model.Tickets = GetTickets();
                _log.Information("Retrieved {Count} ETickets", _model.Tickets.Count);
            }
            _model.ItinRmks = _model.gds.RemarkTransactions.GetItineraryRemarks();
            _log.Information("Retrieved {Count} Itin Rmks", _model.ItinRmks.Count);
            _model.InvRmks = _model.gds.RemarkTransactions.GetInvoiceRemarks();
            _log.Information("Retrieved {Count} Invoice Rmks", _model.InvRmks.Count);

            _model.TicketArrangements = _model.gds.TicketTransactions.GetTicketArrangements();
            _log.Information("Retrieved {Count} Ticket Arrangements", _model.TicketArrangements.Count);

            // Account details come from the current office or from the office that owns the
            // booking, as the options choose.
            var accountInfo = _model.AppOpts.AccountInfoUseCurrentLocation ?
                ProductAuthorisation.GetAccountInfo(_model.SessionInfo.CurrentPCC,_model.SessionInfo.HostGDS) : 
                ProductAuthorisation.GetAccountInfo(_model.SessionInfo.GenPNRInfo.PNROfficeID, _model.SessionInfo.HostGDS);
            
            _log.Information("Retrieved Account Information - Pelvirio Acct Num: {acctNum}", accountInfo.PelvirioAccountNum);

            SegmentFunctions segFuncs = new SegmentFunctions();

            // Derived totals and summaries from segments, fares, tickets and passengers, exposed
            // to templates as "CalculatedPNRData".
            CalculatedPNRData calcPNRData = segFuncs.CalculatePNRData(segments, _model.Fares, _model.Tickets, _model.Passengers);

            _log.Information("Construct DataDictionary");

            //Add the relevant objects to the data dictionary
            Segment firstSegment = segments.FirstOrDefault(s => !(s is ARNK));
            // Departure values come from the first segment that is not an ARNK; with none, the
            // date is DateTime.MinValue, the texts are empty and the Schengen flag is false.
            var dictionary = new Dictionary<string, object>
            {
                { "SessionInfo", _model.SessionInfo },
                { "AccountInfo", accountInfo },
                { "RecordLocator", _model.SessionInfo.GenPNRInfo.RecordLocator },
                { "TravelAgent", _model.TravelAgent },
                { "Passengers", _model.Passengers },
                { "TotalCost", GetTotalCost(_model.Fares)},
                { "Fares", _model.Fares },
                { "Tickets", _model.Tickets },
                { "ItinRmks", _model.ItinRmks.Where(i => !i.IsAssociated).ToList() },
                { "InvRmks", _model.InvRmks },
                { "TktTimeLimit", _model.TicketArrangements },
                { "DepartureDate", firstSegment == null ? default(DateTime) : firstSegment.StartDateTime },
                { "DeparturePointDecoded", firstSegment == null? string.Empty : firstSegment.StartPointIATA.Name  },
                { "DepartureCity", firstSegment == null? string.Empty : firstSegment.StartPointIATA.CityName },
                { "DepartureCountryCode",firstSegment == null? string.Empty: firstSegment.StartPointIATA.CountryTwoLetterCode },
                { "DepartureCountryInSchengenArea", firstSegment == null ? false : firstSegment.StartPointIATA.SchengenMember },
                { "FirstPNRSegmentNumber", firstSegment == null? string.Empty : firstSegment.OrigNumber.ToString() },
                { "FirstPassenger", _model.Passengers.FirstOrDefault() == null ? new Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Passenger() : _model.Passengers.First()},
                { "Flights", segments.Where(seg => seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight).ToList() },
                { "Hotels", segments.Where(seg => seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel).ToList() },
                { "Cars", segments.Where(seg => seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Car).ToList() },
                { "Trains", segments.Where(seg => seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Train).ToList() },
                { "Ancillaries", segments.Where(seg => seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Ancillary).ToList() },
                { "FromEmail", _model.FromEmail },
                { "BCCEmail", _model.BCCEmail },
                { "ToEmail", _model.Emails },
                { "TodaysDate", DateTime.Now},
                { "TemplateName", _model.SelectedTemplateDefinition.DisplayName },
                { "CalculatedPNRData", calcPNRData },
                { "TimeFormat", _model.TimeIn24Hour ? _model.SelectedTemplateDefinition.TimeFormat24Hr : _model.SelectedTemplateDefinition.TimeFormat12Hr },
                { "EnglishCulture", new CultureInfo("en-US") }
            };

            // Templates and later steps see this instance; keys below are added to it directly.
            DataDictionary = dictionary;

            var rules = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Rules.RuleSimple>();
            var offers = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Offers.Offer>();


            // Rule and offer lookups are each guarded: a failure is logged and the output goes on
            // without them.
            if (_model.SelectedTemplateDefinition.RetrieveRulesSimple)
            {
                try
                {
                    _log.Information("Retrieve Rules Simple from PNR");
                    var pnrRules = _model.gds.RuleTransactions.GetRulesSimpleFromPNR();

                    //check that we actually have some rules in here
                    if (pnrRules.Any())
                    {
                        // PNR rules and offer rules share one list, published as "RulesSimple".
                        rules.AddRange(pnrRules);
                    }
                }
                catch (Exception exe)
                {
                    _log.Error(exe, "Error occured retrieving Rules Simple from PNR");
                }
            }

            if (_model.SelectedTemplateDefinition.RetrieveOffers)
            {
                try
                {

                    _log.Information("Retrieve Offers");
                    offers = _model.gds.OfferTransactions.GetOffers();
                    if (offers.Any())
                    {
                        // "Offers", "RulesSimple" and "ETALinks" are added only when non-empty, so
                        // templates and UpdatePNRWithRemark have to check for the key first.
                        DataDictionary.Add("Offers", offers);
                        if (_model.SelectedTemplateDefinition.RetrieveOffersRules)
                        {
                            _log.Information("Retrieve Rules Simple from Offers");
                            // Offer rules are requested only when offers exist, using the "OF"
                            // argument.
                            var offRules = _model.gds.RuleTransactions.GetRulesSimpleFromPNR("OF");
                            if (offRules.Any())
                            {
                                rules.AddRange(offRules);
                            }
                        }
                    }
                }
                catch (Exception exe)
                {

                    _log.Error(exe, "Error occured retrieving Offers");
                }
            }

            if (rules.Any())
            {
                DataDictionary.Add("RulesSimple", rules);
            }

            _log.Information("Retrieving ETA Link information");
            // ETA links use the unfiltered snapshot plus any offers; offers stay empty when
            // retrieval is off or fails.
            _model.ETALinks = segFuncs.GetETALinks(AllSegmentsIncludingPastDateForETALinksCalculations, offers);
            if (_model.ETALinks.Any())
            {
                DataDictionary.Add("ETALinks", _model.ETALinks);
            }

            segFuncs = null;

            // Runs after the standard keys exist, so customer builders can read or overwrite them.
            BuildDataDictionaryCustomerSpecific(segments);
            // Customer builders may mark up the fares, so the total is taken again after them.
            DataDictionary["TotalCost"] = GetTotalCost(_model.Fares);

            // Needs CurrentSegments, which CreateDataDictionaryAndHTMLString set before calling
            // this method.
            BuildRouting();




            _log.Information("Building Data Dictionary - End");

        }

        /// <summary>
        /// Lets one customer mode add or change dictionary values for its templates.
        /// </summary>
        private void BuildDataDictionaryCustomerSpecific(List<Segment> segments)
        {
            _log.Information("Adding Customer Specific Fields to DataDictionary");
            if (_model.TAGMode)
            {
                _log.Information("Performing TAG custom logic");
                // Only the first enabled mode applies, in this order: TAG, ValleNexLetter, TPE,
                // Zalrevio.
                _model.TAGDetails.BuildDataDictionaryCustomerSpecific(segments, DataDictionary,_model);

            }
            else if (_model.ValleNexLetterMode)
            {
                _model.ValleNexLetterDetails.BuildDataDictionaryCustomerSpecific(segments, DataDictionary, _model);
            }
            else if (_model.TPEMode)
            {
                _log.Information("Performing SoldaRix custom logic");

                if (APIMode)
                {
                    // In API mode a new SoldaRixCustom instance is created for the run before it
                    // builds its values.
                    _model.TPEDetails = new SoldaRixCustom();
                }
                _model.TPEDetails.BuildDataDictionaryCustomerSpecific(segments, DataDictionary, _model);

            }
            else if (_model.ZalrevioLetterMode)
            {
                _log.Information("Performing Zalrevio Letter custom logic");
                _model.ZalrevioLetterDetails.BuildDataDictionaryCustomerSpecific(segments, DataDictionary, _model);

                // Warnings from the data extraction are shown to the user but do not stop the
                // send.
                if (_model.ZalrevioLetterDetails.MissingDataWarnings.Any())
                {
                    string dataErrors = string.Join(Environment.NewLine, _model.ZalrevioLetterDetails.MissingDataWarnings);
                    MessageBox.Show("The following issue were encountered extracting certain data from the PNR, which may impact the output:" + Environment.NewLine + dataErrors
                        , "Missing Data Warning", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Sets _model.AllPassengers from the GDS and _model.Passengers to either all of them or
        /// the entered subset, trimming flight seats, meals and service requests to that subset.
        /// </summary>
        private void RetrieveAndFilterPassengers(List<Segment> segments)
        {
            _log.Information("Retrieve and Filter Passengers - Start");

            _model.AllPassengers = _model.gds.PassengerTransactions.GetPassengers();
            _log.Information("Found {Count} passengers in PNR - now filtering", _model.AllPassengers.Count);

            _log.Information("Looking for Specific Passengers if entered - {SpecificPassegnerSS}", _model.SpecificPassengersSS);

            // A null list means no passenger filter; a list that matches nobody is an error rather
            // than an empty result.
            if (_model.SpecificPassengersSS != null)
            {
                // Lazy query, re-evaluated by each Any below and by the final ToList.
                var passengersToKeep = _model.AllPassengers.Where(pax => _model.SpecificPassengersSS.Contains(pax.AbsNameNumber, true));
                if (passengersToKeep.Any())
                {

                    foreach (var seg in segments)
                    {
                        if (seg is Flight)
                        {
                            var flightSegment = seg as Flight;

                            // A meal stays when its passenger association names any kept
                            // passenger; if none do, the list becomes empty rather than keeping
                            // the others.
                            var spMeal = flightSegment.SpecialMeals.Where(meal => passengersToKeep.Any(ptk => meal.OrigPassengerAssociation.Contains(ptk.AbsNameNumber, true)));

                            if (spMeal.Any())
                            {
                                flightSegment.SpecialMeals = spMeal.ToList();
                            }
                            else
                            {
                                flightSegment.SpecialMeals = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.SpecialMeal>();
                            }

                            var seat = flightSegment.Seats.Where(seat1 => passengersToKeep.Any(ptk => seat1.OrigPassengerAssociation.Contains(ptk.AbsNameNumber, true)));

                            if (seat.Any())
                            {
                                flightSegment.Seats = seat.ToList();
                            }
                            else
                            {
                                flightSegment.Seats = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Seat>();
                            }

                            var ssrs = flightSegment.ServiceRequests.Where(ssr => passengersToKeep.Any(ptk => ssr.OrigPassengerAssociation.Contains(ptk.AbsNameNumber, true)));

                            if (ssrs.Any())
                            {
                                flightSegment.ServiceRequests = ssrs.ToList();
                            }
                            else
                            {
                                flightSegment.ServiceRequests = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests.SSR>();
                            }

                        }
                    }

                    // Everything later, including GetFares' ticket trimming, works from this
                    // filtered list.
                    _model.Passengers = passengersToKeep.ToList();
                }
                else
                {
                    // Thrown so the whole run stops with this message instead of producing an
                    // itinerary for no one.
                    throw new Exception("Passenger(s) specified could not be found, please check and try again");
                }
            }

            else
            {
                // The same list instance as AllPassengers, not a copy.
                _model.Passengers = _model.AllPassengers;
            }

            _log.Information("Retrieve and Filter Passengers - End - returning {Count} passengers", _model.Passengers.Count);
        }


        /// <summary>
        /// Returns the booking's stored fares, narrowed first by the entered passengers and then by
        /// the entered segments; with neither entered, all fares are returned.
        /// </summary>
        private List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares.StoredFare> GetFares()
        {
            _log.Information("Retrieve Fares - Start");
            List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares.StoredFare> filteredList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares.StoredFare>();

            // Fares are fetched against the model's flight list, not the filtered segments.
            var existingPNRFares = _model.gds.FareTransactions.GetStoredFares(_model.Flights);

            _log.Information("Found {Count} fares in PNR - now filtering", existingPNRFares.Count);

            _log.Information("Looking for Specific Passengers and Segments if entered - {Passengers}, {Segments}", _model.SpecificPassengers, _model.SpecificSegments);

            // Filtering keys off the entered strings, not the parsed lists.
            if (String.IsNullOrEmpty(_model.SpecificPassengers) && String.IsNullOrEmpty(_model.SpecificSegments))
            {
                //no need for further filtering
                filteredList = existingPNRFares;
            }
            else
            {
                var paxFilteredList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares.StoredFare>();
                //filter specific passenger if one is chosen
                if (!String.IsNullOrEmpty(_model.SpecificPassengers))
                {

                    // A fare is kept once if any of its price points' passenger associations
                    // contains the entered passenger list; price points with no association are
                    // skipped.
                    foreach (var sfare in existingPNRFares)
                    {
                        bool fareExists = false;

                        foreach (var pip in sfare.PricePoints)
                        {
                            if (pip.OrigPassengerAssociation != null)
                            {
                                // The flag stops one fare being added again when several of its
                                // price points match.
                                if (!fareExists)
                                {
                                    if (pip.OrigPassengerAssociation.Contains(_model.SpecificPassengersSS))
                                    {
                                        paxFilteredList.Add(sfare);
                                        fareExists = true;
                                    }
                                }
                            }
                        }

                        // Runs for every fare, kept or not: ticket numbers shrink to those of the
                        // filtered passengers, and stay untouched when none match.
                        var tkts = sfare.TicketNumbers.Where(tkt => _model.Passengers.Any(pip => tkt.OrigPassengerAssociation.Contains(pip.AbsNameNumber, true)));
                        if (tkts.Any())
                        {
                            sfare.TicketNumbers = tkts.ToList();
                        }
                    }
                }
                else
                {
                    paxFilteredList = existingPNRFares;
                }

                // The segment filter works on the result of the passenger step, so both must match
                // when both are entered.
                if (!string.IsNullOrEmpty(_model.SpecificSegments))
                {
                    var segFilteredList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares.StoredFare>();
                    bool fareExistsInSegListAlready = false;

                    foreach (var sfare in paxFilteredList)
                    {

                        // Reset for each fare, so one fare's match does not carry over to the
                        // next.
                        fareExistsInSegListAlready = false;

                        foreach (var pip in sfare.PricePoints)
                        {
                            if (pip.OrigSegmentAssociation != null)
                            {
                                if (!fareExistsInSegListAlready)
                                {

                                    if (pip.OrigSegmentAssociation.Contains(_model.SpecificSegmentsSS))
                                    {
                                        
                                        segFilteredList.Add(sfare);
                                        fareExistsInSegListAlready = true;
                                    }
                                }
                            }
                        }

                    }

                    // Fares with no matching segment association are dropped, even when the
                    // passenger step kept them.
                    filteredList = segFilteredList;
                }
                else
                {
                    filteredList = paxFilteredList;
                }
            }


            _log.Information("Retrieve Fares - End - returning {Count} fares", filteredList.Count);
            return filteredList;
        }

        /// <summary>
        /// Returns the booking's tickets without void coupons, dropping tickets whose coupons are
        /// all void, then narrows by entered passengers and segments the same way as GetFares.
        /// </summary>
        private List<Ticket> GetTickets()
        {
            _log.Information("Retrieve Tickets - Start");
            List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets.Ticket> filteredList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets.Ticket>();

            // Tickets are looked up against all passengers, not the filtered ones; only the
            // entered-passenger step below narrows them.
            var existingPNRTickets = _model.gds.TicketTransactions.GetTickets(_model.Flights, _model.AllPassengers);

            _log.Information("Found {Count} tickets in PNR - now filtering", existingPNRTickets.Count);

            // A ticket is removed when its count of VOID coupons equals its total, so a ticket
            // with 4 of 4 void goes, and so does one with no coupons at all (0 equals 0).
            var toRemoveFromExisting = from tt in existingPNRTickets
                                       where (from cp in tt.Coupons
                                              where cp.Status.Code == "VOID"
                                              select cp).ToList().Count == tt.Coupons.Count
                                       select tt;

            if (toRemoveFromExisting.Any())
            {
                // The lazy query is evaluated here against the list before reassignment, so the
                // removal set is fixed.
                existingPNRTickets = existingPNRTickets.Except(toRemoveFromExisting).ToList();
            }

            foreach (var tt in existingPNRTickets)
            {
                // Example: a ticket with 4 coupons, 1 of them VOID, stays with the 3 others.
                var couponsToRemove = from cp in tt.Coupons
                                      where cp.Status.Code == "VOID"
                                      select cp;

                if (couponsToRemove.Any())
                {
                    tt.Coupons = tt.Coupons.Except(couponsToRemove).ToList();
                }

            }

            _log.Information("Looking for Specific Passengers and Segments if entered - {Passengers}, {Segments}", _model.SpecificPassengers, _model.SpecificSegments);
            // As in GetFares, the checks use the entered strings rather than the parsed lists.
            if (string.IsNullOrEmpty(_model.SpecificPassengers) && String.IsNullOrEmpty(_model.SpecificSegments))
            {
                //no need for further filtering
                filteredList = existingPNRTickets;
            }
            else
            {
                var pippedList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets.Ticket>();
                //filter specific passenger if one is chosen
                if (!String.IsNullOrEmpty(_model.SpecificPassengers))
                {

                    // Tickets without a passenger association are dropped when passengers are
                    // entered.
                    foreach (var tt in existingPNRTickets)
                    {
                        if (tt.OrigPassengerAssociation != null)
                        {
                            if (tt.OrigPassengerAssociation.Contains(_model.SpecificPassengersSS))
                            {
                                pippedList.Add(tt);
                            }
                        }
                    }
                }
                else
                {
                    pippedList = existingPNRTickets;
                }

                if (!string.IsNullOrEmpty(_model.SpecificSegments))
                {
                    var secSpecList = new List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets.Ticket>();
                    foreach (var tt in pippedList)
                    {
                        if (tt.OrigSegmentAssociation != null)
                        {
                            // Applied to the passenger-filtered list, so both conditions hold when
                            // both filters are entered.
                            if (tt.OrigSegmentAssociation.Contains(_model.SpecificSegmentsSS))
                            {
                                secSpecList.Add(tt);
                            }
                        }
                    }

                    filteredList = secSpecList;
                }
                else
                {
                    filteredList = pippedList;
                }
            }

            _log.Information("Retrieve Tickets - End - returning {Count} Tickets", filteredList.Count);
            return filteredList;
        }

        /// <summary>
        /// Routing is built from CurrentSegments and added under "Routing"; as a plain Add, it runs
        /// once per freshly built dictionary.
        /// </summary>
        private void BuildRouting()
        {
            _model.Routing = SegmentHelpers.GetFullRouting(CurrentSegments);
            DataDictionary.Add("Routing", _model.Routing);
        }

        /// <summary>
        /// Builds the same data and HTML as a send for the preview window, but produces no outputs
        /// and writes nothing back to the booking.
        /// </summary>
        public void GenerateHTMLforPreview()
        {
            try
            {
                _log.Information("Preview - Create HTML for preview window");
                // Any failure is shown in a dialog here instead of propagating.
                CreateDataDictionaryAndHTMLString();
            }
            catch (Exception exe)
            {
                _log.Error(exe, "Retrieve PNR and Preview HTML Error");
                MessageBox.Show($"An error occured while extracting Segments and generating HTML{Environment.NewLine}{exe.Message}", "Error Generating Preview", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Renders HTMLString to a PDF with the template's margins; a null result is recorded as an
        /// error, which stops the remaining outputs in UI mode.
        /// </summary>
        private void BuildPDFStream()
        {
            _log.Information("PDF - Generate Stream");
            PDFStream = PDFGenerator.Build(HTMLString, _model.SelectedTemplateDefinition.MarginLeft, _model.SelectedTemplateDefinition.MarginRight, _model.SelectedTemplateDefinition.MarginTop, _model.SelectedTemplateDefinition.MarginBottom);

            // Without a stream the mail branch in GenerateOutput has no PDF to attach.
            if (PDFStream == null)
            {
                DialogErrorText.Add($"PDF file could not be created");
                _log.Information($"PDF file could not be created");
            }

        }

        /// <summary>
        /// Puts the HTML between the body tags under "HTMLContents" for the mail templates.
        /// Example:
        /// "&lt;html&gt;&lt;head&gt;&lt;/head&gt;&lt;body&gt;&lt;p&gt;X&lt;/p&gt;&lt;/body&gt;&lt;/html&gt;"
        /// yields "&lt;p&gt;X&lt;/p&gt;"; the 6 skipped characters are the length of
        /// "&lt;body&gt;".
        /// </summary>
        private void BuildEmailString()
        {
            _log.Information("Email - Generate Email Content");

            //get whats in the body tags - with paragraph markers
            var inBodyOnly = HTMLString.Substring(HTMLString.IndexOf("<body>") + 6, HTMLString.IndexOf("</body>") - HTMLString.IndexOf("<body>") - 6);

            DataDictionary.Add("HTMLContents", inBodyOnly);
        }

        /// <summary>
        /// Creates a Word application on first read; setting it to null drops the reference, so the
        /// next read starts a new instance.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application oWord
        {
            get
            {
                if (_word == null)
                {
                    _word = new Microsoft.Office.Interop.Word.Application();
                }
                return _word;
            }

            set
            {
                _word = value;
            }
        }

        /// <summary>
        /// Opens the itinerary as a visible Word document for the user; failures are logged and
        /// reported only through DialogText, so the run still succeeds.
        /// </summary>
        private void BuildWordDocumentString()
        {
            try
            {
                _log.Information("Word - Generate Word Document");
                // Visible, so the user sees and keeps the document; nothing is saved or closed
                // here.
                BuildWordCommonString(true);

                DialogText = "Document Opened in Word";
            }
            catch (Exception exe)
            {
                _log.Error(exe, "Error Creating Word Document String");
                // This text is what Execute shows, since errors here do not reach DialogErrorText.
                DialogText = "Document could not be created in Word, Check Log File for details";
            }
            finally
            {
                if (oWord != null)
                {
                    oWord = null;
                }
            }
        }

        /// <summary>
        /// Builds a hidden Word copy of the itinerary, saves it as a .doc file and records its path
        /// for the mailer; failures are rethrown to GenerateOutput.
        /// </summary>
        private void BuildWordAttachmentString()
        {
            try
            {
                _log.Information("Word - Generate Word Attachment Content");
                // Hidden, because the document only exists to be saved as an attachment.
                BuildWordCommonString(false);

                //change the file name from PDF to doc
                var tempFileName = TemplateGenerator.Generate(DataDictionary, _model.SelectedTemplateDefinition.EmailAttachmentFileNameTemplate).Replace("\n", "").Replace("\t", "");
                // Only a lowercase ".pdf" at the very end is replaced: "Itinerary ABC123.pdf"
                // becomes "Itinerary ABC123.doc".
                tempFileName = Regex.Replace(tempFileName, @"\.pdf$", ".doc");
                // Any other name gets the extension appended: "Itinerary" becomes "Itinerary.doc"
                // and "Trip.PDF" becomes "Trip.PDF.doc".
                if (!tempFileName.EndsWith(".doc")) { tempFileName += ".doc"; }
                // A non-empty path here is enough to send the run down the e-mail branch in
                // GenerateOutput.
                WordAttachmentFilePath = FilePathUtils.BuildFullFilePath(tempFileName);
                // The document is saved and closed before the reference is dropped, so the file is
                // complete when the mailer attaches it.
                oWord.ActiveDocument.SaveAs2(WordAttachmentFilePath);
                oWord.ActiveDocument.Close(ref missing, ref missing, ref missing);
            }
            catch (Exception exe)
            {
                _log.Error(exe, "Errror Creating Word Attachment String");
                // Rethrown so the outer catch in GenerateOutput reports it as a general error.
                throw;
            }
            finally
            {
                if (oWord != null)
                {
                    oWord = null;
                }
            }
        }

        /// <summary>
        /// Writes HTMLString to a file, inserts that file into a new Word document, then applies
        /// the template's margins and tight paragraph spacing; callers save or show the result.
        /// </summary>
        private void BuildWordCommonString(bool visible)
        {
            _log.Information("Word - Generate Word Common Content");
            // A full path built from an empty name, used only to hand the HTML to Word.
            var tempFileName = FilePathUtils.BuildFullFilePath(string.Empty);

            _log.Information("The Tempfilename is {TempFileName}", tempFileName);

            // Word imports the HTML from disk, so the file must be complete before InsertFile.
            File.WriteAllText(tempFileName, HTMLString);

            // True for the Word Doc output, false for the attachment.
            oWord.Visible = visible;

            oWord.Documents.Add();

            oWord.Selection.Find.Execute();
            oWord.Selection.InsertFile(tempFileName);

            // Word page setup takes the template's margin values as given, with no unit conversion
            // here.
            oWord.ActiveDocument.PageSetup.BottomMargin = _model.SelectedTemplateDefinition.MarginBottom;
            oWord.ActiveDocument.PageSetup.TopMargin = _model.SelectedTemplateDefinition.MarginTop;
            oWord.ActiveDocument.PageSetup.LeftMargin = _model.SelectedTemplateDefinition.MarginLeft;
            oWord.ActiveDocument.PageSetup.RightMargin = _model.SelectedTemplateDefinition.MarginRight;
            // Zero space before and after and single line spacing keep the Word layout closer to
            // the HTML.
            oWord.ActiveDocument.Paragraphs.SpaceAfter = 0;
            oWord.ActiveDocument.Paragraphs.SpaceBefore = 0;
            // LinesToPoints(1) turns one line into its point value, giving single spacing.
            oWord.ActiveDocument.Paragraphs.LineSpacing = oWord.LinesToPoints(1);
        }

        /// <summary>
        /// Adds one ICS file per segment whose type has a non-empty template and whose hide flag is
        /// off; segments of other types get none.
        /// </summary>
        private void BuildICSAttachments()
        {
            _log.Information("ICS - Generate ICS Content");

            var icsFunctions = new ICSFileFunctions();
            string recLoc = _model.SessionInfo.GenPNRInfo.RecordLocator;
            // CurrentSegments is the filtered, cloned list, so departed or unselected segments get
            // no calendar entry.
            foreach (var seg in CurrentSegments)
            {
                if (seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight && !String.IsNullOrEmpty(_model.SelectedTemplateDefinition.FlightTemplate))
                {
                    if (!_model.SelectedTemplateDefinition.HideFlightICS)
                    {
                        AddICSAttachment(seg, icsFunctions, recLoc);
                    }
                }
                else if (seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Hotel && !String.IsNullOrEmpty(_model.SelectedTemplateDefinition.HotelTemplate))
                {
                    if (!_model.SelectedTemplateDefinition.HideHotelICS)
                    {
                        AddICSAttachment(seg, icsFunctions, recLoc);
                    }
                }
                else if (seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Car && !String.IsNullOrEmpty(_model.SelectedTemplateDefinition.CarTemplate))
                {
                    if (!_model.SelectedTemplateDefinition.HideCarICS)
                    {
                        AddICSAttachment(seg, icsFunctions, recLoc);
                    }
                }
                else if (seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Train && !String.IsNullOrEmpty(_model.SelectedTemplateDefinition.TrainTemplate))
                {
                    if (!_model.SelectedTemplateDefinition.HideTrainICS)
                    {
                        AddICSAttachment(seg, icsFunctions, recLoc);
                    }
                }
                else if (seg is Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Ancillary && !String.IsNullOrEmpty(_model.SelectedTemplateDefinition.AuxTemplate))
                {
                    // When the hide flag is set, an empty HideAuxICSList hides every ancillary; a
                    // non-empty one hides only ancillaries whose SubType or AncilType text is
                    // listed.
                    if (_model.SelectedTemplateDefinition.HideAUXICS)
                    {
                        if (_model.SelectedTemplateDefinition.HideAuxICSList.Any())
                        {
                            var aux = (Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Ancillary)seg;
                            // Both the subtype and the type name must be absent from the list for
                            // the ICS to be added.
                            if (!_model.SelectedTemplateDefinition.HideAuxICSList.Contains(aux.SubType))
                            {
                                if (!_model.SelectedTemplateDefinition.HideAuxICSList.Contains(aux.AncilType.ToString()))
                                {
                                    AddICSAttachment(seg, icsFunctions, recLoc);
                                }
                            }

                        }
                    }
                    else
                    {
                        AddICSAttachment(seg, icsFunctions, recLoc);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one segment's calendar entry and adds it as a UTF-8 stream under a file name; an
        /// empty ICS string adds nothing.
        /// </summary>
        private void AddICSAttachment(Segment seg, ICSFileFunctions icsFunctions, string recLoc)
        {
            // The options decide whether hotels and cars become all-day events.
            var ICS = icsFunctions.CreateICSForSegment(seg, recLoc, _model.AppOpts.HotelAndCarShouldBeAllDayEventsInICS);
            if (!string.IsNullOrEmpty(ICS))
            {
                // The last part of the runtime type name, for example "Flight" from a name ending
                // in ".Segments.Flight".
                var segType = seg.GetType().ToString().Split('.').Last();
                // A segment whose vendor code is "9F" is named "Train" in the file name, whatever
                // its type.
                segType = seg.Vendor.Code == "9F" ? "Train" : segType;

                if (!String.IsNullOrEmpty(seg.ICSFileName))
                {
                    // A name supplied by the segment is used as is, with ".ics" added only when it
                    // does not already end that way, ignoring case.
                    var icsName = seg.ICSFileName.EndsWith(".ics", StringComparison.OrdinalIgnoreCase) ? seg.ICSFileName : seg.ICSFileName + ".ics";

                    ICSAttachments.Add(new MemoryStream(Encoding.UTF8.GetBytes(ICS)), icsName);
                }
                else
                {
                    if (seg.StartPointIATA != null)
                    {
                        // Example: record locator ABC123, segment 2, a Flight starting at LHR
                        // gives "ABC123-2 Flight ddMMM LHR.ics", with the start date in
                        // day-and-abbreviated-month form by the current culture.
                        ICSAttachments.Add(new MemoryStream(Encoding.UTF8.GetBytes(ICS)), $"{recLoc}-{seg.OrigNumber} {segType} {seg.StartDateTime.ToString("ddMMM")} {seg.StartPointIATA.Code}.ics");
                    }
                    else
                    {
                        ICSAttachments.Add(new MemoryStream(Encoding.UTF8.GetBytes(ICS)), $"{recLoc}-{seg.OrigNumber} {segType} {seg.StartDateTime.ToString("ddMMM")}.ics");
                    }

                }

            }
        }

        private void BuildOnlineString()
        {
            _log.Information("Online - Generate Online Content");
        }

        /// <summary>
        /// After files are saved, writes one general remark unless remarks are turned off, then
        /// ends the booking file if the options ask for it.
        /// </summary>
        private void UpdatePNRWithRemarkForSavedFiles()
        {
            var DTCI = new CultureInfo("en-US");
            //Update PNR with File Saved Remark

            if (!_model.AppOpts.PNRRemarkTurnedOff)
            {
                _log.Information("Adding General Remark to PNR for File Saved");

                // Day and month use en-US names and the time is 24-hour HHmm, so the remark text
                // does not depend on the machine's culture.
                var rmkText1 = $"{_model.SelectedTemplateDefinition.DisplayName} SAVED TO FILES ON {DateTime.Now.ToString("ddMMM", DTCI)} AT {DateTime.Now.ToString("HHmm", DTCI)}";
                _model.gds.RemarkTransactions.SendGeneralRemark(_model.AppOpts.PNRRemarkFirstQualifier, _model.AppOpts.PNRRemarkSecondQualifier, rmkText1);
            }

            // Ending the booking file is independent of the remark switch and runs even when no
            // remark was written.
            if (_model.AppOpts.AutoEndPNR)
            {
                _log.Information("Ending Booking File");
                _model.gds.BookingFileTransactions.EndCurrentBookingFile(true, "PELVIRIOITIN", false);
            }
        }

        /// <summary>
        /// After a completed send, writes one general remark per ticked recipient and, in TPE mode,
        /// CC, resend, header and lowest-fare remarks, then optionally ends the booking file.
        /// </summary>
        private void UpdatePNRWithRemark()
        {
            var DTCI = new CultureInfo("en-US");
            //Update PNR with Email Remark

            if (!_model.AppOpts.PNRRemarkTurnedOff)
            {
                _log.Information("Adding General Remark to PNR");
                // One remark per ticked address, each taking its own timestamp from DateTime.Now.
                _model.Emails.Where(em => em.IsSelected).ToList().ForEach(eml =>
                {
                    var rmkText1 = $"{_model.SelectedTemplateDefinition.DisplayName} SENT TO {eml.Email} ON {DateTime.Now.ToString("ddMMM", DTCI)} AT {DateTime.Now.ToString("HHmm", DTCI)}";
                    _model.gds.RemarkTransactions.SendGeneralRemark(_model.AppOpts.PNRRemarkFirstQualifier, _model.AppOpts.PNRRemarkSecondQualifier, rmkText1);
                });

                if (_model.TPEMode)
                {
                    _log.Information("Adding TPE CCemail remarks to PNR");
                    if (!string.IsNullOrEmpty(_model.CCEmail))
                    {
                        // CC addresses are split on semicolons and trimmed; an empty piece, as
                        // after a trailing ';', still yields a remark with nothing after "CC'D
                        // TO".
                        _model.CCEmail.Split(';').ToList().ForEach(cc =>
                        {
                            var rmkText1 = $"{_model.SelectedTemplateDefinition.DisplayName} CC'D TO {cc.Trim()} ON {DateTime.Now.ToString("ddMMM", DTCI)} AT {DateTime.Now.ToString("HHmm", DTCI)}";
                            _model.gds.RemarkTransactions.SendGeneralRemark(_model.AppOpts.PNRRemarkFirstQualifier, _model.AppOpts.PNRRemarkSecondQualifier, rmkText1);
                        });
                    }

                    if (!string.IsNullOrEmpty(_model.TPEDetails.SoldaRixResendReasons))
                    {
                        // Splitting on both CR and LF leaves empty pieces between them, for
                        // example "A\r\nB" gives "A", "" and "B"; the empty one is skipped, so two
                        // remarks are written.
                        foreach (string s in _model.TPEDetails.SoldaRixResendReasons.Split(Environment.NewLine.ToCharArray()))
                        {

                            if (!string.IsNullOrEmpty(s))
                            {
                                _model.gds.RemarkTransactions.SendItineraryRemark(s, "RIR");
                            }

                        }
                    }
                    // Header lines go in as itinerary remarks only outside the model's API mode,
                    // and blank or whitespace-only lines are skipped.
                    if (!string.IsNullOrWhiteSpace(_model.EmailHeader) && !_model.APIMode)
                    {
                        foreach (string s in _model.EmailHeader.Split(Environment.NewLine.ToCharArray()))
                        {
                            if (!string.IsNullOrWhiteSpace(s))
                            {
                                _model.gds.RemarkTransactions.SendItineraryRemark(s, "RII");
                            }

                        }
                    }
                    //TPE Automation Requested Lowest Fare Remarks
                    if (DataDictionary.ContainsKey("Offers"))
                    {
                        // Picks the flights of the cheapest offer that has any flights, ranked by
                        // its first quotation's first price; an offer missing either yields null,
                        // which sorts ahead of any amount.
                        var flights = ((List<Offer>)DataDictionary["Offers"]).Where(of => of.Flights?.Count > 0).OrderBy(op => op.Quotations.FirstOrDefault()?.Prices.FirstOrDefault()?.Amount.Amount).FirstOrDefault()?.Flights;
                        if (flights != null)
                        {
                            string offerRmkText = $"LOWEST FARE INFO {flights.First().Vendor.Code}";
                            flights.ForEach(flt =>
                            {
                                // Each flight adds vendor and flight number, from and to codes,
                                // booking class and departure time, for example "LOWEST FARE INFO
                                // XX XX123 LHR JFK Y 0930".
                                offerRmkText += " " + $"{flt.Vendor.Code}{flt.FlightNumber} {flt.StartPointIATA.Code} {flt.EndPointIATA.Code} {flt.BookingClass} {flt.StartDateTime.ToString("HHmm")}";
                            });

                            // Skipped when an invoice remark with exactly this text already
                            // exists, so re-sending does not add a duplicate.
                            if (!_model.InvRmks.Any(inv => inv.OrigData == offerRmkText))
                            {
                                _model.gds.RemarkTransactions.SendInvoiceRemarkFreeText(offerRmkText);
                            }

                        }
                    }

                }
            }

            // Runs even when remarks are turned off, as in the saved-files variant.
            if (_model.AppOpts.AutoEndPNR)
            {
                _log.Information("Ending Booking File");
                _model.gds.BookingFileTransactions.EndCurrentBookingFile(true, "PELVIRIOITIN", false);
            }

        }

        /// <summary>
        /// Formats the sum of the fares' grand totals with the first fare's currency; an empty
        /// string for null or no fares.
        /// </summary>
        private string GetTotalCost(List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares.StoredFare> tickets)
        {
            _log.Information("Getting Total Cost");
            if (tickets == null || tickets.Count == 0)
            {
                return string.Empty;
            }
            // Amounts are summed regardless of each fare's currency and formatted n2 in the
            // current culture, for example GBP 1000.5 and 234 give "GBP 1,234.50" under en-US.
            return $"{tickets[0].GrandTotal.Currency} {tickets.Sum(t => t.GrandTotal.Amount):n2}";
        }


    }
}
