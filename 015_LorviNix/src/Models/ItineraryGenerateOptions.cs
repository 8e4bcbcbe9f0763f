/*
 * Gathers the current booking file, its configuration and the user's choices for producing an
 * itinerary. The constructor picks the GDS connection, creates the collections, checks which
 * Outlook processes are running and starts RefreshStart. RefreshStart runs Refresh, on a
 * thread-pool task unless in API mode, and then CallRedraw. Refresh reads the session, flights and
 * email addresses, clears the customer details and filters, and calls PopulateSettings to load the
 * XML configuration into the plain NOC lists and AppOpts. CallRedraw copies those lists into the
 * observable collections and raises events naming the defaults. CustomSelectedTemplateChanged
 * applies a template's customer-specific mode and must follow a successful Refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.DependancyManager;
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.GDS.Session;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.General.EmailSending;
using Pelvirio.ApplicationFramework.Shared.EmailTools;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.PDFTools;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using LorviNix.Constants;
using LorviNix.Helpers;
using LorviNix.Models.CustomerSpecific;
using Serilog;

namespace LorviNix.Models
{
    /// <summary>
    /// The plain lists ending in NOC are filled during Refresh. The observable collections shown to
    /// the user are only refilled from them in CallRedraw, so the refresh work never touches the
    /// observable collections directly.
    /// </summary>
    public class ItineraryGenerateOptions
    {
        public Dictionary<string, string> ETALinks { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Raised by CallRedraw with DefaultTemplateName once TemplateDefinitions has been
        /// refilled.
        /// </summary>
        public event SelectDefaultTemplateEventHandler SelectDefaultTemplate;
        /// <summary>
        /// Raised by CallRedraw with DefaultRemarkName once RemarkOptions has been refilled.
        /// </summary>
        public event SelectDefaultRemarkEventHandler SelectDefaultRemark;
        /// <summary>
        /// Raised at the end of CallRedraw, and only when APIMode is false.
        /// </summary>
        public event CallRedrawFinishedEventHandler CallRedrawFinished;

        #region Members

        #region User Input

        /// <summary>
        /// Refilled from EmailsNOC by CallRedraw. In SoldaRix mode, CustomSelectedTemplateChanged
        /// replaces its items with addresses taken from BK- remarks.
        /// </summary>
        public ObservableCollection<EmailAddress> Emails { get; set; }
        /// <summary>
        /// Built by Refresh from the booking file's email addresses, lowercased, each preselected
        /// according to AppOpts.EmailAddressAutoSelected.
        /// </summary>
        private List<EmailAddress> EmailsNOC { get; set; }
        public string EmailAddressToAdd { get; set; }

        public ObservableCollection<TemplateDefinition> TemplateDefinitions { get; set; }
        /// <summary>
        /// Filled by PopulateSettings with one TemplateDefinition per Template element and copied
        /// into TemplateDefinitions by CallRedraw.
        /// </summary>
        public List<TemplateDefinition> TemplatesNOC { get; set; }
        public TemplateDefinition SelectedTemplateDefinition { get; set; }
        /// <summary>
        /// Taken from the Default attribute of the Templates element. It keeps its earlier value
        /// when a configuration lacks that attribute.
        /// </summary>
        public string DefaultTemplateName { get; set; }

        public ObservableCollection<RemarkDefinition> RemarkOptions { get; set; }
        /// <summary>
        /// Filled by PopulateSettings from the Remark elements and copied into RemarkOptions by
        /// CallRedraw.
        /// </summary>
        private List<RemarkDefinition> RemarksNOC { get; set; }
        public RemarkDefinition SelectedRemarkOption { get; set; }
        /// <summary>
        /// Taken from the Default attribute of the Remarks element, and left unchanged when that
        /// attribute is absent.
        /// </summary>
        public string DefaultRemarkName { get; set; }

        public ObservableCollection<Hotel> Hotels { get; set; }
        public Hotel SelectedHotel { get; set; }

        /// <summary>
        /// Created in the constructor and overwritten by PopulateApplicationOptions. It stays as
        /// constructed when the configuration has no ApplicationOptions element.
        /// </summary>
        public ApplicationOptions AppOpts { get; set; }

        public ObservableNodeList OutputOptionsForTemplate { get; set; }

        /// <summary>
        /// Set by Refresh: true when any flight's end point has a non-blank ETA link.
        /// </summary>
        public bool ETADestination { get; set; }

        /// <summary>
        /// Built from the first EmailSMTP element in the configuration.
        /// </summary>
        public SMTPDefinition SMTPSettings { get; set; }
        /// <summary>
        /// Set to false when the configuration has no EmailSMTP element and when SoldaRix mode is
        /// set up.
        /// </summary>
        public bool ShowOutlookOption { get; set; } = true;
        public bool UseOutlook { get; set; }
        /// <summary>
        /// Both flags come from CheckOutlookVersion, and both can be true at the same time.
        /// </summary>
        public bool UserRunningOutlookClassic { get; set; }
        public bool UserRunningOutlookNew { get; set; }

        public string SaveFilesLocation { get; set; }

        public string FromEmail { get; set; }
        public string FromEmail_Saved { get; set; }
        public string CCEmail { get; set; }
        public string BCCEmail { get; set; }

        public string TravelAgent { get; set; }

        /// <summary>
        /// Raw filter text. SpecificPassengersSS exposes its parsed form.
        /// </summary>
        public string SpecificPassengers { get; set; }
        private StarString _specificPassengersSS;
        /// <summary>
        /// Holds the text the cached StarString was built from. A mismatch with SpecificPassengers
        /// makes the getter rebuild.
        /// </summary>
        private string _specificPassengersSSText;
        /// <summary>
        /// Follows SpecificPassengers: rebuilt when the text changes, null once it is cleared.
        /// </summary>
        public StarString SpecificPassengersSS
        {
            get
            {
                // Plain string equality, so any change rebuilds the cache, including a change to
                // null or to empty.
                if (_specificPassengersSSText != SpecificPassengers)
                {
                    // Null and empty text both give null, so an empty filter never produces a
                    // StarString.
                    _specificPassengersSS = string.IsNullOrEmpty(SpecificPassengers) ? null : new StarString(gds.HostTransactions.GDSAndCharacter, SpecificPassengers);
                    _specificPassengersSSText = SpecificPassengers;
                }
                return _specificPassengersSS;
            }
            set
            {
                _specificPassengersSS = value;
                // Marks the assigned value as current for the present text. It is returned until
                // SpecificPassengers changes, even if it does not match that text.
                _specificPassengersSSText = SpecificPassengers;
            }
        }

        public string SpecificSegments { get; set; }
        /// <summary>
        /// Cache for SpecificSegmentsSS, working the same way as the passenger filter cache.
        /// </summary>
        private StarString _specificSegmentsSS;
        private string _specificSegmentsSSText;
        /// <summary>
        /// Follows SpecificSegments: rebuilt when the text changes, null once it is cleared.
        /// </summary>
        public StarString SpecificSegmentsSS
        {
            get
            {
                // Any change to SpecificSegments, including to null, makes the next read rebuild.
                if (_specificSegmentsSSText != SpecificSegments)
                {
                    _specificSegmentsSS = string.IsNullOrEmpty(SpecificSegments) ? null : new StarString(gds.HostTransactions.GDSAndCharacter, SpecificSegments);
                    _specificSegmentsSSText = SpecificSegments;
                }
                return _specificSegmentsSS;
            }
            set
            {
                _specificSegmentsSS = value;
                // An assigned value is kept until SpecificSegments next changes.
                _specificSegmentsSSText = SpecificSegments;
            }
        }

        public bool TimeIn24Hour { get; set; }
        public bool KeepSegmentOrder { get; set; }

        public string EmailHeader { get; set; }
        public string EmailFooter { get; set; }
        #endregion User Input

        #region Backgound
        /// <summary>
        /// Set by Refresh. PopulateSettings and the ValleNex branch of
        /// CustomSelectedTemplateChanged read it, so both depend on a Refresh that got this far.
        /// </summary>
        public SessionInfo SessionInfo { get; set; }
        public List<Flight> Flights { get; set; }
        public List<Passenger> Passengers { get; set; }
        public List<Passenger> AllPassengers { get; set; }
        public List<ItineraryRmk> ItinRmks { get; set; }
        public List<InvoiceRmk> InvRmks { get; set; }
        public List<StoredFare> Fares { get; set; }
        public List<Ticket> Tickets { get; set; }
        public List<FOPBase> FOP { get; set; }
        public List<IATACode> Routing { get; set; }
        public List<TicketArrangement> TicketArrangements { get; set; }
        /// <summary>
        /// Assigned in the constructor, and replaced in Refresh while TPEMode is on.
        /// </summary>
        public IGDS gds { get; set; }

        public bool OffersPlacedAbovePNRSegments { get; set; } = true;
        
        #endregion Backgound

        #region Properties

        /// <summary>
        /// Passed to ProductCustomisation.GetCustomisation to choose which product's configuration
        /// is fetched.
        /// </summary>
        public string ProductCode { get => _productCode; set => _productCode = value; }
        private string _productCode = "lorvinix";

        /// <summary>
        /// True when the constructor receives a GDS. Refresh then runs synchronously and
        /// CallRedrawFinished is not raised.
        /// </summary>
        public bool APIMode { get; set; }

        public CustomerSpecific.TAGCustom TAGDetails { get; set; }
        /// <summary>
        /// Compared with SelectedTemplateDefinition.SpecialModeID in CustomSelectedTemplateChanged;
        /// each mode ID field below works the same way.
        /// </summary>
        public string TAGSpecialModeID = "TAG";

        public List<TAGOfficeLocation> TAGOfficeLocations { get; set; }

        public bool TAGMode { get; set; }

        public CustomerSpecific.ValleNexCustom ValleNexLetterDetails { get; set; }
        public string BMLetterSpecialModeID = "ValleNexLetter";

        public bool ValleNexLetterMode { get; set; }

        public CustomerSpecific.SoldaRixCustom TPEDetails { get; set; }
        public string TPEModeID = "SoldaRix";
        /// <summary>
        /// Trimmed text of the TPEResendReasons element, or null when it is absent.
        /// </summary>
        public string TPEDefaultResendReasonText { get; set; }
        public bool TPEMode { get; set; }

        public CustomerSpecific.ZalrevioCustom ZalrevioLetterDetails { get; set; }
        public string ZalrevioLetterModeID = "ZalrevioLetter";

        public bool ZalrevioLetterMode { get; set; }
        /// <summary>
        /// Trimmed text of the ZalrevioMarineLetterDataFile element, or null when it is absent.
        /// </summary>
        public string ZalrevioMarineLetterDataLocation { get; set; }

        #endregion

        #endregion

        // Logging
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<LorviNix.Models.ItineraryGenerateOptions>();

        #region Methods

        /// <summary>
        /// Sets up the customer-specific mode for the chosen template's SpecialModeID; the modes of
        /// the other customers are switched off. The TAG, SoldaRix and ValleNex branches do nothing
        /// more when their details object already exists, so reselecting the template keeps what
        /// was entered. Zalrevio is a separate if, so its details are recreated on every call.
        /// </summary>
        public void CustomSelectedTemplateChanged()
        {
            _log.Information("Start Custom Selected Template Changed");
            // SelectedTemplateDefinition must not be null. A template whose SpecialModeID matches
            // none of the IDs clears all four flags, and with the default IDs at most one flag
            // ends up true.
            TAGMode = SelectedTemplateDefinition.SpecialModeID == TAGSpecialModeID;
            TPEMode = SelectedTemplateDefinition.SpecialModeID == TPEModeID;
            ValleNexLetterMode = SelectedTemplateDefinition.SpecialModeID == BMLetterSpecialModeID;
            ZalrevioLetterMode = SelectedTemplateDefinition.SpecialModeID == ZalrevioLetterModeID;

            if (SelectedTemplateDefinition.SpecialModeID == TAGSpecialModeID)
            {
                _log.Information("Contoso Travel Specific - Creating Class");
                // Returning keeps the existing details; TAGMode is already set above.
                if (TAGDetails != null)
                    return;
                TAGDetails = new CustomerSpecific.TAGCustom();
                TAGMode = true;
            }
            else if (SelectedTemplateDefinition.SpecialModeID == TPEModeID)
            {
                if (TPEDetails != null)
                    return;
                TPEDetails = new CustomerSpecific.SoldaRixCustom();
                TPEMode = true;
                _log.Information("SoldaRix Specific = Creating Class");
                // SoldaRix mode sends only through SMTP: Outlook is switched off and its option
                // hidden, and the email header is cleared.
                UseOutlook = false;
                ShowOutlookOption = false;
                EmailHeader = string.Empty;
                // Only general remarks with first qualifier "I" are kept. The Where is deferred,
                // so each of the two queries below filters the fetched remarks again.
                IEnumerable<GeneralRmk> genRmks = gds.RemarkTransactions.GetGeneralRemarks().Where(rm => rm.QualifierFirst == "I");
                string[] ccEmails = genRmks.Where(rmi => rmi.OrigData.StartsWith("CC-")).Select(rmi => rmi.OrigData.Substring(3).ToLower()).ToArray();
                if (ccEmails != null)
                    CCEmail = string.Join(";", ccEmails);

                // Replaces the addresses CallRedraw copied from EmailsNOC with the BK- remark
                // addresses, each preselected. EmailsNOC is untouched, so the next CallRedraw
                // shows the booking file's addresses again.
                Emails.Clear();
                foreach (GeneralRmk emailRmk in genRmks.Where(rmi => rmi.OrigData.StartsWith("BK-")))
                {
                    this.Emails.Add(new EmailAddress() { IsSelected = true, Email = emailRmk.OrigData.Substring(3).ToLower() });
                }
            }
            else if (SelectedTemplateDefinition.SpecialModeID == BMLetterSpecialModeID)
            {                
                _log.Information("ValleNex Letter Specific = Creating Class");
                if (ValleNexLetterDetails != null)
                    return;
                // The booking reference is the record locator read during Refresh.
                ValleNexLetterDetails = new CustomerSpecific.ValleNexCustom() { BookingRef = SessionInfo.GenPNRInfo.RecordLocator };
                ValleNexLetterMode = true;

                // Get info from booking file
                List<Passenger> passengers = gds.PassengerTransactions.GetPassengers();
                List<TicketNumber> tikNumbers = this.gds.TicketTransactions.GetTicketNumbers();
                List<GeneralRmk> genRmks = this.gds.RemarkTransactions.GetGeneralRemarks();
                List<InvoiceRmk> invRmks = this.gds.RemarkTransactions.GetInvoiceRemarks();

                // Takes the first remark starting with "PAX RANK :" or "PAX RANK:" and keeps the
                // trimmed text between its first and second colon. "PAX RANK: CAPTAIN" gives
                // "CAPTAIN". Rank is null when no such remark exists.
                ValleNexLetterDetails.Rank = genRmks.FirstOrDefault(rmk => !string.IsNullOrEmpty(rmk.OrigData) && (rmk.OrigData.StartsWith("PAX RANK :") || rmk.OrigData.StartsWith("PAX RANK:")))?.OrigData.Split(':')[1].Trim();
                // The first ticket number, or null when the booking has none.
                ValleNexLetterDetails.ETicketRef = tikNumbers.FirstOrDefault()?.FullTicketNumber;

                // Only the first passenger is used. With no passengers these fields stay at their
                // initial values.
                if (passengers.Any())
                {
                    ValleNexLetterDetails.CrewName = passengers.First().Name.FullName;
                    // A missing date of birth, stored as DateTime.MinValue, is replaced with the
                    // current time.
                    ValleNexLetterDetails.PaxDOB = passengers.First().DateOfBirth == DateTime.MinValue ? DateTime.Now : passengers.First().DateOfBirth;
                    // Passport details come from the first travel document with type code "P". A
                    // missing expiry date falls back to the current time.
                    ValleNexLetterDetails.PassportNum = passengers.First().TravelDocuments.FirstOrDefault(td => td.DocumentType.Code == "P")?.DocumentNumber;
                    ValleNexLetterDetails.PassportExpiryDate = passengers.First().TravelDocuments.FirstOrDefault(td => td.DocumentType.Code == "P")?.ExpiryDate ?? DateTime.Now;
                    ValleNexLetterDetails.Nationality = passengers.First().Nationality?.Name;
                }

                // The first invoice remark starting with "VESSEL / " supplies the name with that
                // prefix removed. The registration country is found the same way with "REGD / ".
                // Each is null when no remark matches.
                ValleNexLetterDetails.YachtName = invRmks.FirstOrDefault(r => r.CurrentData.StartsWith("VESSEL / "))?.OrigData.Replace("VESSEL / ", "");
                ValleNexLetterDetails.YachtCountry = invRmks.FirstOrDefault(r => r.CurrentData.StartsWith("REGD / "))?.OrigData.Replace("REGD / ", "");
            }

            if (SelectedTemplateDefinition.SpecialModeID == ZalrevioLetterModeID)
            {
                _log.Information("Zalrevio Travel Specific - Creating Class");
                ZalrevioLetterDetails = new CustomerSpecific.ZalrevioCustom();
                ZalrevioLetterMode = true;
            }
        }

        /// <summary>
        /// A supplied GDS switches on API mode. Without one, GDSSelector provides the connection.
        /// </summary>
        public ItineraryGenerateOptions(IGDS APIGDS = null)
        {
            #region GDS and Logger

            if (APIGDS == null)
            {
                _log.Information("Getting GDS");
                // Get GDS
                gds = GDSSelector.GetGDS();
            }
            else
            {
                gds = APIGDS;
                APIMode = true;
            }

            _log.Information("GDS is - {GDSName}", gds.GDSName);

            _log.Information("Initialising all Observable Collections and Variables");
            // The collections and AppOpts must exist before RefreshStart, because Refresh fills
            // EmailsNOC and PopulateSettings writes AppOpts and the NOC lists.
            this.Emails = new ObservableCollection<EmailAddress>();
            this.EmailsNOC = new List<EmailAddress>();
            this.TemplateDefinitions = new ObservableCollection<TemplateDefinition>();
            this.TemplatesNOC = new List<TemplateDefinition>();
            this.RemarkOptions = new ObservableCollection<RemarkDefinition>();
            this.RemarksNOC = new List<RemarkDefinition>();
            this.Hotels = new ObservableCollection<Hotel>();
            this.AppOpts = new ApplicationOptions();
            // Run once, at construction. The flags are not updated if Outlook starts or stops
            // afterwards.
            CheckOutlookVersion();

            // Get initial data
            RefreshStart();
            #endregion
        }

        // Need to go Async so that progress can be shown to the user while selecting OK
        public async void RefreshStart()
        {
            // In API mode the constructor returns with the booking already loaded. Otherwise it
            // returns while Refresh is still running, and CallRedrawFinished signals when the data
            // is ready.
            if (APIMode)
            {
                Refresh();
            }
            else
            {
                await Task.Run(() =>
                {
                    Refresh();
                });
            }
            // Runs only after Refresh has finished. It runs even when Refresh reported an error,
            // so the screen then shows whatever the lists hold.
            CallRedraw();
        }

        public void Refresh()
        {
            // Every failure is logged and shown in a message box, and Refresh returns normally.
            // Fields set before the failure keep their new values. The message box is shown in API
            // mode too.
            try
            {
                _log.Information("Refresh - Start");
                // In SoldaRix mode the GDS connection is cleaned up and replaced before each
                // retrieve. The CC list built from the previous booking is cleared here so it does
                // not carry over.
                if (this.TPEMode)
                {
                    _log.Information("Getting GDS for TPE");
                    gds.CleanUpGDS();
                    gds = null;
                    // Get GDS
                    gds = GDSSelector.GetGDS();
                    CCEmail = string.Empty;
                }

                #region GDS
                // Runs first so that the session, flight and email calls below act on the booking
                // file that is current now.
                gds.BookingFileTransactions.RetrieveCurrentBookingFile();

                _log.Information("Retrieving Session Information");
                SessionInfo = gds.SessionTransactions.GetGDSSessionInfo();

                // Both checks throw into the catch below, so a missing session ID or PNR office
                // stops the refresh before any settings are loaded.
                if (string.IsNullOrEmpty(SessionInfo.PelvirioSOAID))
                    throw new Exception("Failed to get Session details");

                if (string.IsNullOrEmpty(SessionInfo.GenPNRInfo.PNROfficeID))
                    throw new Exception("Unable to retrieve PNR from GDS");

                _log.Information("Processing PNR {RecLoc} owned by {OfficeId} using {PelvirioSOAID}", SessionInfo.GenPNRInfo.RecordLocator, SessionInfo.GenPNRInfo.PNROfficeID, SessionInfo.PelvirioSOAID);

                _log.Information("Retrieving Flights from PNR");
                Flights = gds.FlightTransactions.GetFlightsFromBookingFileDetailed();
                // The passenger and segment filters of the previous booking are cleared.
                this.SpecificPassengersSS = null;
                this.SpecificSegmentsSS = null;
                // The SS properties were set to null above while the old text was still in place.
                // Clearing the text now makes the next read see a mismatch and return null.
                this.SpecificPassengers = null;
                this.SpecificSegments = null;

                _log.Information("Determining if ESTA/ETA destination");
                // && binds tighter than ||. Flights with vendor "2V" are checked against their
                // Amtrak end point link and all other flights against their IATA end point link.
                // An empty flight list gives false.
                ETADestination = Flights.Any(flt => flt.Vendor.Code != "2V" && !string.IsNullOrWhiteSpace(flt.EndPointIATA?.ETALink) || flt.Vendor.Code == "2V" && !string.IsNullOrWhiteSpace(flt.EndPointAmtrak?.ETALink));

                _log.Information("Retrieving Emails from PNR");
                // The addresses are fetched here but only turned into EmailsNOC after
                // PopulateSettings, so their preselection follows this booking's
                // AppOpts.EmailAddressAutoSelected.
                List<Email> retrievedEmails = gds.EmailTransactions.GetEmails();
                #endregion GDS

                #region Customer Specific Setup
                _log.Information("START CUSTOMER SPECIFIC SETUP CODE");
                // Clearing these lets CustomSelectedTemplateChanged build fresh details for the
                // new booking, because it returns early when the details already exist.
                // ZalrevioLetterDetails is not cleared here, but that branch recreates it every
                // time.
                this.TAGDetails = null;
                this.ValleNexLetterDetails = null;
                this.TPEDetails = null;
                _log.Information("END CUSTOMER SPECIFIC SETUP CODE");
                #endregion

                // Needs SessionInfo from above, since the configuration is looked up by its
                // session and account values.
                PopulateSettings();

                #region Object Setup
                _log.Information("Set up Email Address List");
                // Cleared first so that repeated refreshes do not accumulate addresses.
                this.EmailsNOC.Clear();
                retrievedEmails.ForEach(email => this.EmailsNOC.Add(new EmailAddress() { IsSelected = AppOpts.EmailAddressAutoSelected, Email = email.EmailAddress.ToLower() }));
                #endregion

                _log.Information("Refresh - End (waiting user input)");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Refresh Error");
                // The message tells the user to retrieve the booking file again and includes the
                // exception text.
                MessageBox.Show($"An error occurred when accessing the current booking file.{Environment.NewLine}{Environment.NewLine}Ensure that the current booking file is retrieved and retry.{Environment.NewLine}{Environment.NewLine}Error Message is:{Environment.NewLine}{ex.Message}", "Itinerary to X - Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Replaces the whole contents of each observable collection with its NOC list. This
        /// discards changes made to Emails since the last redraw, such as the SoldaRix addresses.
        /// </summary>
        public void CallRedraw()
        {
            _log.Information("Redrawing Screen");
            #region Object Setup
            this.Emails.Clear();
            this.EmailsNOC.ForEach(item => this.Emails.Add(item));
            this.TemplateDefinitions.Clear();
            this.TemplatesNOC.ForEach(item => this.TemplateDefinitions.Add(item));
            this.RemarkOptions.Clear();
            this.RemarksNOC.ForEach(item => this.RemarkOptions.Add(item));

            // The events are raised only when something has subscribed. The name passed may be
            // null, or left over from an earlier configuration.
            if (SelectDefaultTemplate != null)
            {
                SelectDefaultTemplate(this, new DefaultTemplateEventArgs(DefaultTemplateName));
            }
            if (SelectDefaultRemark != null)
            {
                SelectDefaultRemark(this, new DefaultRemarkEventArgs(DefaultRemarkName));
            }
            #endregion
            if (!APIMode)
            {
                CallRedrawFinished(this, new CallRedrawFinishedEventArgs());
            }
        }

        public void PopulateSettings()
        {
            _log.Information("Settings - Start");
            #region Setupfiles
            // Cleared even when no configuration is found, so a booking without configuration ends
            // up with empty template and remark lists.
            TemplatesNOC.Clear();
            RemarksNOC.Clear();

            _log.Information("Retrieving all Configurations from SOA");
            // The configuration is chosen by session ID, host GDS, account number, profile name,
            // ProductCode and the name "ItinToPDFConfiguration".
            string configData = ProductCustomisation.GetCustomisation(SessionInfo.PelvirioSOAID, this.SessionInfo.HostGDS, SessionInfo.GenPNRInfo.AccountNumber, SessionInfo.GenPNRInfo.ProfileName, this.ProductCode, "ItinToPDFConfiguration");

            if (string.IsNullOrEmpty(configData))
            {
                // An empty result also skips the SMTP setup and SettingsHelper.LoadSettings.
                return;
            }
            XDocument configXML = XDocument.Parse(configData);

            // Each options section is read only when present, so AppOpts and the custom values
            // keep their earlier state otherwise.
            if (configXML.Descendants("ApplicationOptions").Any())
                PopulateApplicationOptions(configXML);

            if (configXML.Descendants("CustomOptions").Any())
                PopulateCustomOptions(configXML);


            _log.Information("Get template elements");
            // A configuration without a Templates element makes First throw. Refresh catches and
            // reports that.
            XElement templates = configXML.Descendants("Templates").First();
            templates.Elements("Template").ToList().ForEach(template => TemplatesNOC.Add(new TemplateDefinition(template)));
            _log.Information("Get remark elements");
            XElement remarks = configXML.Descendants("Remarks").FirstOrDefault();
            remarks.Elements("Remark").ToList().ForEach(remark => RemarksNOC.Add(new RemarkDefinition(remark)));
            _log.Information("Set up default and any special mode");
            // Each default is overwritten only when its attribute is present.
            if (templates.Attribute("Default") != null)
                DefaultTemplateName = templates.Attribute("Default").Value;
            if (remarks.Attribute("Default") != null)
                DefaultRemarkName = remarks.Attribute("Default").Value;

            _log.Information("Get SMTP elements");
            IEnumerable<XElement> emailSMTPConfig = configXML.Descendants("EmailSMTP");
            // Only the first EmailSMTP element is used. Without any, sending is forced through
            // Outlook and the choice is hidden.
            if (emailSMTPConfig.Any())
            {
                SMTPSettings = new SMTPDefinition(emailSMTPConfig.First());
            }
            else
            {
                UseOutlook = true;
                this.ShowOutlookOption = false;
            }
            #endregion Setupfiles

            _log.Information("Retrieving Saved Properties information");
            // Runs last, after the configuration-derived values are in place.
            SettingsHelper.LoadSettings(this);
        }

        public void PopulateApplicationOptions(XDocument configXML)
        {
            _log.Information("Populating Application Options");
            // Each option is read from the ApplicationOptions element directly under the
            // ItinToPDFConfiguration root. When its element is present, the text is parsed with
            // Convert.ToBoolean, which accepts "true" or "false" in any case and throws on other
            // text. When its element is absent, the default shown is used, so a missing
            // RetrieveFareDetails leaves RetrieveFares true.
            XElement appConfig = configXML.Element("ItinToPDFConfiguration").Element("ApplicationOptions");

            this.AppOpts.EmailAddressAutoSelected = appConfig.Descendants("EmailAddressAutoSelect").Any() ? Convert.ToBoolean(appConfig.Element("EmailAddressAutoSelect").Value) : true;
            this.AppOpts.RetrieveETickets = appConfig.Descendants("RetrieveETicketDetails").Any() ? Convert.ToBoolean(appConfig.Element("RetrieveETicketDetails").Value) : true;
            this.AppOpts.RetrieveFares = appConfig.Descendants("RetrieveFareDetails").Any() ? Convert.ToBoolean(appConfig.Element("RetrieveFareDetails").Value) : true;
            this.AppOpts.AllowedToCopyFromPreview = appConfig.Descendants("AllowedToCopyFromPreview").Any() ? Convert.ToBoolean(appConfig.Element("AllowedToCopyFromPreview").Value) : false;

            // The qualifiers are kept as text. The defaults are "I" for the first qualifier and
            // empty for the second.
            this.AppOpts.PNRRemarkFirstQualifier = appConfig.Descendants("PNRRemarkFirstQualifier").Any() ? appConfig.Element("PNRRemarkFirstQualifier").Value : "I";
            this.AppOpts.PNRRemarkSecondQualifier = appConfig.Descendants("PNRRemarkSecondQualifier").Any() ? appConfig.Element("PNRRemarkSecondQualifier").Value : string.Empty;
            this.AppOpts.PNRRemarkTurnedOff = appConfig.Descendants("PNRRemarkTurnedOff").Any() ? Convert.ToBoolean(appConfig.Element("PNRRemarkTurnedOff").Value) : false;
            this.AppOpts.RememberUserOutputSettings = appConfig.Descendants("RememberUserOutputOptions").Any() ? Convert.ToBoolean(appConfig.Element("RememberUserOutputOptions").Value) : false;

            this.AppOpts.ShowDepartedSegmentsAutoSelected = appConfig.Descendants("ShowDepartedSegmentsAutoSelect").Any() ? Convert.ToBoolean(appConfig.Element("ShowDepartedSegmentsAutoSelect").Value) : true;
            this.AppOpts.AutoEndPNR = appConfig.Descendants("AutoEndBookingFile").Any() ? Convert.ToBoolean(appConfig.Element("AutoEndBookingFile").Value) : true;

            this.AppOpts.HotelAndCarShouldBeAllDayEventsInICS = appConfig.Descendants("HotelAndCarAllDayEventInICS").Any() ? Convert.ToBoolean(appConfig.Element("HotelAndCarAllDayEventInICS").Value) : false;
            this.AppOpts.AccountInfoUseCurrentLocation = appConfig.Descendants("AccountInfoUseCurrentLocation").Any() ? Convert.ToBoolean(appConfig.Element("AccountInfoUseCurrentLocation").Value) : false;
        }

        public void PopulateCustomOptions(XDocument configXML)
        {
            _log.Information("Populating Custom Options");
            // The CustomOptions element is read directly under the root. The null check leaves
            // every custom value unchanged when it is absent.
            XElement customConfig = configXML.Element("ItinToPDFConfiguration").Element("CustomOptions");
            if (customConfig != null)
            {
                XElement locations = customConfig.Element("OfficeLocations");
                if (locations != null)
                {
                    // A new list replaces any earlier one. Without an OfficeLocations element the
                    // previous list is kept.
                    TAGOfficeLocations = new List<TAGOfficeLocation>();
                    foreach (XElement location in locations.Elements("Location"))
                    {
                        // The element text becomes the location name. Use24HourClock is true only
                        // for the exact attribute value "true", so "True" gives false.
                        TAGOfficeLocations.Add(new TAGOfficeLocation() { LocationName = location.Value, Use24HourClock = (location.Attribute("Use24HourClock")?.Value == "true") });
                    }
                }

                XElement resendReasons = customConfig.Element("TPEResendReasons");

                TPEDefaultResendReasonText = resendReasons != null ? resendReasons.Value.Trim() : null;

                XElement mrDataFile = customConfig.Element("ZalrevioMarineLetterDataFile");
                ZalrevioMarineLetterDataLocation = mrDataFile?.Value.Trim();

            }
        }

        /// <summary>
        /// Each flag is true when at least one process with that name, given without ".exe", is
        /// running for the check.
        /// </summary>
        public void CheckOutlookVersion()
        {
            //User has Outlook Classic open
            UserRunningOutlookClassic = Process.GetProcessesByName("OUTLOOK").Any();
            //User has Outlook New open
            UserRunningOutlookNew = Process.GetProcessesByName("olk").Any();
        }

        #endregion

        /// <summary>
        /// Signatures for the three events this class raises from CallRedraw.
        /// </summary>
        public delegate void CallRedrawFinishedEventHandler(object sender, CallRedrawFinishedEventArgs e);
        public delegate void SelectDefaultRemarkEventHandler(object sender, DefaultRemarkEventArgs e);
        public delegate void SelectDefaultTemplateEventHandler(object sender, DefaultTemplateEventArgs e);
    }
}
