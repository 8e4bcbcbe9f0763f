/*
 * Turns one template configuration element into a settings object for itinerary output. The
 * constructor reads attributes and child elements in a fixed sequence and fills in defaults where
 * something is absent. It also calls HandleDisplayOptions and then HandleOutputOptions, which
 * build the interface flags, the customisation flag map and the list of offered outputs. Section
 * customisation type names are only stored during construction. Each section template property
 * turns its name into template text through ProductCustomisation on first read and keeps the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using LorviNix.Helpers;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;

namespace LorviNix.Models
{
    /// <summary>
    /// Keeps no XElement field, so later edits to the source XML do not change an existing
    /// instance. Every value is read out in the constructor or in the two Handle methods it calls.
    /// </summary>
    public class TemplateDefinition
    {
        /// <summary>
        /// One static logger shared by all instances, tagged with this type as its source context
        /// through ForContext, so the constructor's stage messages can be filtered by class.
        /// </summary>
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<TemplateDefinition>();


        /// <summary>
        /// Expects the template element itself: attributes are read from it directly and most
        /// children by direct Element lookups. Steps run top to bottom, so an exception from any
        /// Convert.ToBoolean or float.Parse call ends construction. The log lines mark each stage,
        /// showing how far a failing template got.
        /// </summary>
        public TemplateDefinition(XElement templateElement)
        {
            _log.Information("Template Def - Start");
            // DisplayName is the one attribute read without a presence check. A template element
            // without it throws NullReferenceException here, before any other setting is read.
            this.DisplayName = templateElement.Attribute("DisplayName").Value;

            // Each flag follows the same rule: an absent attribute means false, and a present one
            // goes through Convert.ToBoolean. That call accepts True or False in any letter case,
            // ignores surrounding whitespace, and throws FormatException for text such as "1" or
            // "yes".
            this.RetrieveRulesSimple = templateElement.Attribute("RetrieveRulesSimple") != null ? Convert.ToBoolean(templateElement.Attribute("RetrieveRulesSimple").Value) : false;
            this.RetrieveRulesSimpleETicket = templateElement.Attribute("RetrieveRulesSimpleETicket") != null ? Convert.ToBoolean(templateElement.Attribute("RetrieveRulesSimpleETicket").Value) : false;
            this.RetrieveOffers = templateElement.Attribute("RetrieveOffers") != null ? Convert.ToBoolean(templateElement.Attribute("RetrieveOffers").Value) : false;
            this.RetrieveOffersRules = templateElement.Attribute("RetrieveOffersRules") != null ? Convert.ToBoolean(templateElement.Attribute("RetrieveOffersRules").Value) : false;

            // Head tag data and the Style element fall back to empty strings, so consumers can
            // insert them without a null check. Value returns all text inside the element,
            // including text nested in child elements.
            this.HeadTagData = templateElement.Descendants("HeadTagData").Any() ? templateElement.Element("HeadTagData").Value : string.Empty;
            this.CSSSyle = templateElement.Descendants("Style").Any() ? templateElement.Element("Style").Value : string.Empty;

            _log.Information("Template Def - Setup any Special Modes");
            this.SpecialMode = templateElement.Attribute("SpecialMode") != null ? Convert.ToBoolean(templateElement.Attribute("SpecialMode").Value) : false;
            // SpecialModeID is read only when SpecialMode parsed as true. In that case the
            // attribute becomes required and its absence throws; with SpecialMode false or absent,
            // the ID is empty whatever the XML holds.
            this.SpecialModeID = this.SpecialMode ? templateElement.Attribute("SpecialModeID").Value : string.Empty;

            // Display options are built before output options, but the second does not depend on
            // the first. FileSaveLocationVisible reads PermittedOutputs straight from the XML
            // rather than from the list HandleOutputOptions builds.
            this.HandleDisplayOptions(templateElement);
            this.HandleOutputOptions(templateElement);

            _log.Information("Template Def - Set up Email Subject");
            // The subject is stored as an unrendered template string. The fallback keeps its $!
            // placeholders as literal text, and nothing here checks that they resolve.
            this.EmailSubjectTemplate = templateElement.Descendants("EmailSubject").Any() ? templateElement.Element("EmailSubject").Value : "Itinerary for $!FirstPassenger.Name.FullName, Reference:$!SessionInfo.GenPNRInfo.RecordLocator";
            // The verbatim string doubles its inner quotes, so the stored fallback holds the date
            // pattern in plain double quotes. That pattern gives a four-digit year followed by two
            // digits each for month, day, hour, minute and second, fourteen digits in all.
            this.EmailAttachmentFileNameTemplate = templateElement.Descendants("EmailAttachmentName").Any() ? templateElement.Element("EmailAttachmentName").Value : @"$!{SessionInfo.GenPNRInfo.RecordLocator}-$!{FirstPassenger.Name.Surname}-${TodaysDate.ToString(""yyyyMMddHHmmss"")}.pdf";
            
            _log.Information("Template Def - Set up all Section Types");
            // These fields keep only the customisation type names, and an empty string marks a
            // section with no customisation. The matching template properties resolve them lazily,
            // so a name is first passed to ProductCustomisation when its property is read, not
            // here.
            this._headerCustomisationType = templateElement.Descendants("HeaderCustomisationType").Any() ? templateElement.Element("HeaderCustomisationType").Value : "";
            this._passengersCustomisationType = templateElement.Descendants("PassengersCustomisationType").Any() ? templateElement.Element("PassengersCustomisationType").Value : "";
            this._flightCustomisationType = templateElement.Descendants("FlightCustomisationType").Any() ? templateElement.Element("FlightCustomisationType").Value : "";
            this._hotelCustomisationType = templateElement.Descendants("HotelCustomisationType").Any() ? templateElement.Element("HotelCustomisationType").Value : "";
            this._carCustomisationType = templateElement.Descendants("CarCustomisationType").Any() ? templateElement.Element("CarCustomisationType").Value : "";
            this._trainCustomisationType = templateElement.Descendants("TrainCustomisationType").Any() ? templateElement.Element("TrainCustomisationType").Value : "";
            this._auxCustomisationType = templateElement.Descendants("AuxCustomisationType").Any() ? templateElement.Element("AuxCustomisationType").Value : "";
            this._faresAndTktCustomisationType = templateElement.Descendants("FaresAndTktCustomisationType").Any() ? templateElement.Element("FaresAndTktCustomisationType").Value : "";
            this._offersCustomisationType = templateElement.Descendants("OffersCustomisationType").Any() ? templateElement.Element("OffersCustomisationType").Value : "";
            this._itinRmkCustomisationType = templateElement.Descendants("ItinRmkCustomisationType").Any() ? templateElement.Element("ItinRmkCustomisationType").Value : "";
            this._etaRemarksCustomisationType = templateElement.Descendants("ETARemarksCustomisationType").Any() ? templateElement.Element("ETARemarksCustomisationType").Value : "";
            this._footerCustomisationType = templateElement.Descendants("FooterCustomisationType").Any() ? templateElement.Element("FooterCustomisationType").Value : "";
            this._emailCustomisationType = templateElement.Descendants("EmailCustomisationType").Any() ? templateElement.Element("EmailCustomisationType").Value : "";

            _log.Information("Template Def - Set up all ICS types");
           

            // ICS variants exist only for the flight, hotel, car, train and aux sections, and each
            // feeds the matching _ICS template property.
            this._flightCustomisationType_ICS = templateElement.Descendants("FlightICSCustomisationType").Any() ? templateElement.Element("FlightICSCustomisationType").Value : "";
            this._hotelCustomisationType_ICS = templateElement.Descendants("HotelICSCustomisationType").Any() ? templateElement.Element("HotelICSCustomisationType").Value : "";
            this._carCustomisationType_ICS = templateElement.Descendants("CarICSCustomisationType").Any() ? templateElement.Element("CarICSCustomisationType").Value : "";
            this._trainCustomisationType_ICS = templateElement.Descendants("TrainICSCustomisationType").Any() ? templateElement.Element("TrainICSCustomisationType").Value : "";
            this._auxCustomisationType_ICS = templateElement.Descendants("AuxICSCustomisationType").Any() ? templateElement.Element("AuxICSCustomisationType").Value : "";
            
            _log.Information("Template Def - Set up any hidden ICS types");

            // Each hide flag is true when at least one element of that name sits anywhere below
            // any HideICSOutput element. Its content is ignored, so <Flight>false</Flight> still
            // sets HideFlightICS to true.
            this.HideFlightICS = templateElement.Descendants("HideICSOutput").Descendants("Flight").Any() ? true : false;
            this.HideHotelICS = templateElement.Descendants("HideICSOutput").Descendants("Hotel").Any() ? true : false;
            this.HideCarICS = templateElement.Descendants("HideICSOutput").Descendants("Car").Any() ? true : false;
            this.HideTrainICS = templateElement.Descendants("HideICSOutput").Descendants("Train").Any() ? true : false;
            this.HideAUXICS = templateElement.Descendants("HideICSOutput").Descendants("Aux").Any() ? true : false;

            // The list is always created, even when aux output is not hidden, so callers can test
            // membership without a null check.
            this.HideAuxICSList = new List<string>();
            if (this.HideAUXICS)
            {
                // Collects the text of every AuxType below the Aux entries, in document order,
                // keeping duplicates. An Aux element with no AuxType children adds nothing but
                // still leaves HideAUXICS true.
                foreach (var tmpAuxICSList in templateElement.Descendants("HideICSOutput").Descendants("Aux").Descendants("AuxType"))
                {
                    this.HideAuxICSList.Add(tmpAuxICSList.Value);
                }
            }


            _log.Information("Template Def - Set up all Margins");
            // Without a Margins element, all four sides default to 15. Once Margins exists, each
            // of Top, Bottom, Left and Right must be a direct child of it, or a
            // NullReferenceException is thrown. Each is parsed by float.Parse under the current
            // culture, so 12.5 can fail where the decimal separator is a comma.
            this.MarginTop = templateElement.Descendants("Margins").Any() ? float.Parse(templateElement.Element("Margins").Element("Top").Value) : 15f;
            this.MarginBottom = templateElement.Descendants("Margins").Any() ? float.Parse(templateElement.Element("Margins").Element("Bottom").Value) : 15f;
            this.MarginLeft = templateElement.Descendants("Margins").Any() ? float.Parse(templateElement.Element("Margins").Element("Left").Value) : 15f;
            this.MarginRight = templateElement.Descendants("Margins").Any() ? float.Parse(templateElement.Element("Margins").Element("Right").Value) : 15f;

            _log.Information("Template Def - Set up CO2");
            // Both CO2 switches default to false. The second property is fed from the
            // RetrieveFlightsWithCO2 attribute, so its XML name and property name differ.
            this.RetrieveCO2FromThrustCarbon = templateElement.Attribute("RetrieveCO2FromThrustCarbon") != null ? Convert.ToBoolean(templateElement.Attribute("RetrieveCO2FromThrustCarbon").Value) : false;
            this.RetrieveCO2FromGDS = templateElement.Attribute("RetrieveFlightsWithCO2") != null ? Convert.ToBoolean(templateElement.Attribute("RetrieveFlightsWithCO2").Value) : false;

            _log.Information("Template Def - Set up Time Format");
            // When the attribute is present, only the exact text "24" selects 24-hour time: "24"
            // gives true, while "12" or " 24" gives false. An absent attribute gives true, so
            // 24-hour time is the default.
            this.TimeIn24HrFormat = templateElement.Attribute("TimeFormat") != null ? (templateElement.Attribute("TimeFormat").Value == "24" ? true : false) : true;
            // These are .NET custom date format strings. "hh:mm tt" turns 14:05 into "02:05 PM",
            // "HH:mm" into "14:05".
            this.TimeFormat12Hr = templateElement.Attribute("TimeFormat12") != null ? templateElement.Attribute("TimeFormat12").Value : "hh:mm tt";
            // Both patterns are kept whatever TimeIn24HrFormat says, so either can be used later
            // without rereading the template.
            this.TimeFormat24Hr = templateElement.Attribute("TimeFormat24") != null ? templateElement.Attribute("TimeFormat24").Value : "HH:mm";

            // Empty string, not null, when FromEmailOverride is missing, so a configured override
            // can be detected with string.IsNullOrEmpty.
            this.FromEmail_Template = templateElement.Attribute("FromEmailOverride") != null ? templateElement.Attribute("FromEmailOverride").Value : string.Empty;
        }

        /// <summary>
        /// Replaces DisplayOptions and CustomisationDisplayOptions with new objects on every call.
        /// Calling it again with another element discards the earlier settings instead of merging
        /// them.
        /// </summary>
        public void HandleDisplayOptions(XElement templateElement)
        {
            _log.Information("Template Def - Setup Interface settings");
            // Flags of InterfaceDisplayOptions not assigned below keep whatever values its
            // constructor gives them. When InterfaceDisplaySettings is missing, none of the nine
            // flags is touched here.
            this.DisplayOptions = new InterfaceDisplayOptions();
            if (templateElement.Descendants("InterfaceDisplaySettings").Any())
            {
                // Each visibility flag is false unless its child element exists under
                // InterfaceDisplaySettings and parses as true. Non-boolean text throws
                // FormatException out of the constructor.
                this.DisplayOptions.EmailFromVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("EmailFromVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("EmailFromVisible").Value) : false;
                this.DisplayOptions.EmailCCVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("EmailCCVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("EmailCCVisible").Value) : false;
                this.DisplayOptions.EmailBCCVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("EmailBCCVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("EmailBCCVisible").Value) : false;
                this.DisplayOptions.RemarkSelectorVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("RemarkSelectorVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("RemarkSelectorVisible").Value) : false;
                this.DisplayOptions.EstaSelectorVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("EstaSelectorVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("EstaSelectorVisible").Value) : false;
                this.DisplayOptions.EmailHeaderVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("EmailHeaderVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("EmailHeaderVisible").Value) : false;
                this.DisplayOptions.EmailFooterVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("EmailFooterVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("EmailFooterVisible").Value) : false;
                this.DisplayOptions.AgentNameVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("AgentNameVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("AgentNameVisible").Value) : false;
                this.DisplayOptions.TimeFormatVisible = templateElement.Element("InterfaceDisplaySettings").Descendants("TimeFormatVisible").Any() ? Convert.ToBoolean(templateElement.Element("InterfaceDisplaySettings").Element("TimeFormatVisible").Value) : false;

            }
            _log.Information("Template Def - Checking for Customisation Display Options");
            // Maps each child's local element name to its boolean value, so
            // <ShowLogo>true</ShowLogo> becomes key ShowLogo with value true. Namespaces are
            // dropped from the key.
            this.CustomisationDisplayOptions = new Dictionary<string, bool>();
            if (templateElement.Descendants("CustomisationDisplaySettings").Any())
            {
                // Only the first CustomisationDisplaySettings element in document order is read.
                // Only its direct children become entries; grandchildren are not visited.
                foreach (var item in templateElement.Descendants("CustomisationDisplaySettings").First().Elements())
                {
                    if (item.Name != null && item.Value != null)
                    {
                        // Dictionary.Add throws ArgumentException on a repeated element name, so
                        // two children with the same name stop construction. Keys use the default
                        // ordinal comparer, so lookups are case-sensitive.
                        this.CustomisationDisplayOptions.Add(item.Name.LocalName, Convert.ToBoolean(item.Value));
                    }
                }
            }

            // Read as HandleOutputOptions reads it (any case, spaces trimmed), so the save-location
            // field shows whenever Save Files is offered.
            this.DisplayOptions.FileSaveLocationVisible = string.Equals(templateElement.Element("PermittedOutputs")?.Element("SaveFiles")?.Value.Trim(), "true", StringComparison.OrdinalIgnoreCase);

        }

        /// <summary>
        /// Builds the ordered list of outputs offered to the user. The order of the checks below
        /// fixes the order in the list: PDF, email body, Word attachment, ICS, web, Word document,
        /// Outlook email, save files.
        /// </summary>
        public void HandleOutputOptions(XElement templateElement)
        {
            _log.Information("Template Def - Setup Ouput Options");
            // A new list is created on every call, so earlier options and their selection state
            // are discarded.
            this.PermittedOutputs = new ObservableNodeList();
            // When PermittedOutputs exists, only its enabled entries are offered. If every entry
            // is missing or false, the list stays empty rather than falling back to the two
            // defaults in the else branch.
            if (templateElement.Descendants("PermittedOutputs").Any())
            {
                // An option is added only when its element exists and its text parses as true; the
                // optional autoselect attribute then decides whether it starts selected, false
                // when absent. For example, <AttachPDF autoselect="true">true</AttachPDF> adds a
                // preselected PDF option, while <AttachPDF>false</AttachPDF> adds nothing whatever
                // autoselect says.
                if (templateElement.Element("PermittedOutputs").Descendants("AttachPDF").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("AttachPDF").Value))
                {
                    // SwitchCaseString repeats the XML element name for the option, while Title
                    // and ShortTitle are the long and short labels.
                    this.PermittedOutputs.Add(new OutputOption() { Title = "PDF Attachment", ShortTitle = "PDF",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("AttachPDF").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("AttachPDF").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "AttachPDF" });
                }
                if (templateElement.Element("PermittedOutputs").Descendants("EmailBody").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("EmailBody").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() { Title = "Email Body (As HTML)", ShortTitle = "Email",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("EmailBody").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("EmailBody").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "EmailBody" });
                }
                if (templateElement.Element("PermittedOutputs").Descendants("AttachWord").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("AttachWord").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() { Title = "Word Doc Attachment", ShortTitle = "Word",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("AttachWord").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("AttachWord").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "AttachWord"  });
                }
                if (templateElement.Element("PermittedOutputs").Descendants("AttachICS").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("AttachICS").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() {Title = "ICS Attachment (Calendar)", ShortTitle = "ICS",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("AttachICS").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("AttachICS").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "AttachICS" });
                }
                if (templateElement.Element("PermittedOutputs").Descendants("ToWeb").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("ToWeb").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() {Title = "Save Online", ShortTitle = "Web",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("ToWeb").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("ToWeb").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "ToWeb" });
                }
                if (templateElement.Element("PermittedOutputs").Descendants("ToWord").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("ToWord").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() { Title = "Create Word Document", ShortTitle = "Word Doc",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("ToWord").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("ToWord").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "ToWord" });
                }
                if (templateElement.Element("PermittedOutputs").Descendants("OutlookEmail").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("OutlookEmail").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() { Title = "Create Outlook Email", ShortTitle = "Outlook Email",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("OutlookEmail").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("OutlookEmail").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "OutlookEmail"});
                }
                // Convert.ToBoolean throws here on text other than true or false, while
                // FileSaveLocationVisible in HandleDisplayOptions compares the trimmed text
                // without throwing. For any text that parses, both give the same answer.
                if (templateElement.Element("PermittedOutputs").Descendants("SaveFiles").Any() && Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("SaveFiles").Value))
                {
                    this.PermittedOutputs.Add(new OutputOption() { Title = "Save Files", ShortTitle = "Save Files",
                        IsSelected = templateElement.Element("PermittedOutputs").Element("SaveFiles").Attribute("autoselect") != null ? Convert.ToBoolean(templateElement.Element("PermittedOutputs").Element("SaveFiles").Attribute("autoselect").Value) : false,
                        SwitchCaseString = "SaveFiles" });
                }

            }
            else
            {
                // Without any PermittedOutputs element, exactly two outputs are offered: the PDF
                // attachment preselected and the email body unselected.
                this.PermittedOutputs.Add(new OutputOption() { Title = "PDF Attachment", ShortTitle = "PDF", 
                    IsSelected = true, SwitchCaseString = "AttachPDF" });
                this.PermittedOutputs.Add(new OutputOption() { Title = "Email Body (As HTML)", ShortTitle = "Email", 
                    IsSelected = false, SwitchCaseString = "EmbeddedEmail" });
            }
        }

        public string DisplayName { get; set; }
        public bool RetrieveRulesSimple { get; set; }
        public bool RetrieveRulesSimpleETicket { get; set; }
        public bool RetrieveOffers { get; set; }
        public bool RetrieveOffersRules { get; set; }

        /// <summary>
        /// Both hold raw element text taken as-is. Nothing here checks it as HTML or CSS.
        /// </summary>
        public string HeadTagData { get; set; }
        public string CSSSyle { get; set; }


        public bool SpecialMode { get; set; }
        /// <summary>
        /// Empty unless SpecialMode is true.
        /// </summary>
        public string SpecialModeID { get; set; }


        public float MarginTop { get; set; }
        public float MarginBottom { get; set; }
        public float MarginLeft { get; set; }
        public float MarginRight { get; set; }
        public bool TimeIn24HrFormat { get; set; }
        public string TimeFormat12Hr { get; set; }
        public string TimeFormat24Hr { get; set; }

        public string FromEmail_Template { get; set; }

        /// <summary>
        /// Set by HandleDisplayOptions, so it is non-null once construction completes.
        /// </summary>
        public InterfaceDisplayOptions DisplayOptions { get; set; }

        /// <summary>
        /// Non-null once construction completes, and empty when the template has no
        /// CustomisationDisplaySettings element.
        /// </summary>
        public Dictionary<string, bool> CustomisationDisplayOptions { get; set; }

        /// <summary>
        /// Non-null once construction completes. It may be empty when PermittedOutputs is present
        /// but enables nothing.
        /// </summary>
        public ObservableNodeList PermittedOutputs { get; set; }

        public bool RetrieveCO2FromThrustCarbon { get; set; }

        /// <summary>
        /// Filled from the RetrieveFlightsWithCO2 attribute rather than one matching this
        /// property's name.
        /// </summary>
        public bool RetrieveCO2FromGDS { get; set; }

        

        #region Header

        /// <summary>
        /// Holds the customisation type name read in the constructor; the resolved template text
        /// lives in _headerTemplate.
        /// </summary>
        private string _headerCustomisationType;
        private string _headerTemplate;
        /// <summary>
        /// Resolves the header template on first read. A non-empty type name is passed to
        /// ProductCustomisation.GetCustomisationSpecificType, and an empty one gives string.Empty
        /// without a lookup. The result is cached, so later reads return the same string without
        /// another lookup. Every section template property below follows this pattern with its own
        /// pair of fields.
        /// </summary>
        public string HeaderTemplate
        {
            get
            {
                // Null means not yet resolved, while string.Empty is a resolved value meaning no
                // customisation. If the lookup itself returns null, the cache stays unset and the
                // next read repeats the lookup.
                if (_headerTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_headerCustomisationType))
                    {
                        _headerTemplate = ProductCustomisation.GetCustomisationSpecificType(_headerCustomisationType);
                    }
                    else
                    {
                        _headerTemplate = string.Empty;
                    }
                }
                return _headerTemplate;
            }
        }

        #endregion


        #region Passengers

        private string _passengersCustomisationType;
        private string _passengersTemplate;
        /// <summary>
        /// Passengers section template, resolved from PassengersCustomisationType on first read and
        /// cached.
        /// </summary>
        public string PassengersTemplate
        {
            get
            {
                if (_passengersTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_passengersCustomisationType))
                    {
                        _passengersTemplate = ProductCustomisation.GetCustomisationSpecificType(_passengersCustomisationType);
                    }
                    else
                    {
                        _passengersTemplate = string.Empty;
                    }
                }
                return _passengersTemplate;
            }
        }

        #endregion

       
        #region Flight

        private string _flightCustomisationType;
        private string _flightTemplate;
        /// <summary>
        /// Template text for the flight section. The lookup runs once per instance as long as it
        /// returns a non-null string.
        /// </summary>
        public string FlightTemplate
        {
            get
            {
                if (_flightTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_flightCustomisationType))
                    {
                        _flightTemplate = ProductCustomisation.GetCustomisationSpecificType(_flightCustomisationType);
                    }
                    else
                    {
                        _flightTemplate = string.Empty;
                    }
                }
                
                return _flightTemplate;
            }
        }

        private string _flightCustomisationType_ICS;
        private string _flightTemplate_ICS;
        /// <summary>
        /// Calendar variant of the flight template, resolved separately from FlightTemplate, so one
        /// may be customised while the other returns empty.
        /// </summary>
        public string FlightTemplate_ICS
        {
            get
            {
                if (_flightTemplate_ICS == null)
                {
                    if (!string.IsNullOrEmpty(_flightCustomisationType_ICS))
                    {
                        _flightTemplate_ICS = ProductCustomisation.GetCustomisationSpecificType(_flightCustomisationType_ICS);
                    }
                    else
                    {
                        _flightTemplate_ICS = string.Empty;
                    }
                }
                return _flightTemplate_ICS;
            }
        }

        /// <summary>
        /// Set from HideICSOutput in the constructor. Within this class it does not change what
        /// FlightTemplate_ICS returns.
        /// </summary>
        public bool HideFlightICS { get; set; }

        #endregion


        #region Hotel

        private string _hotelCustomisationType;
        private string _hotelTemplate;
        /// <summary>
        /// Hotel section template; no lookup happens until this property is first read.
        /// </summary>
        public string HotelTemplate
        {
            get
            {
                if (_hotelTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_hotelCustomisationType))
                    {
                        _hotelTemplate = ProductCustomisation.GetCustomisationSpecificType(_hotelCustomisationType);
                    }
                    else
                    {
                        _hotelTemplate = string.Empty;
                    }
                }
                return _hotelTemplate;
            }
        }

        private string _hotelCustomisationType_ICS;
        private string _hotelTemplate_ICS;
        /// <summary>
        /// Hotel calendar template, driven by the HotelICSCustomisationType element.
        /// </summary>
        public string HotelTemplate_ICS
        {
            get
            {
                if (_hotelTemplate_ICS == null)
                {
                    if (!string.IsNullOrEmpty(_hotelCustomisationType_ICS))
                    {
                        _hotelTemplate_ICS = ProductCustomisation.GetCustomisationSpecificType(_hotelCustomisationType_ICS);
                    }
                    else
                    {
                        _hotelTemplate_ICS = string.Empty;
                    }
                }
                return _hotelTemplate_ICS;
            }
        }

        /// <summary>
        /// Settable after construction, unlike the template properties, which have only getters.
        /// </summary>
        public bool HideHotelICS { get; set; }

        #endregion


        #region Car

        private string _carCustomisationType;
        private string _carTemplate;
        /// <summary>
        /// Car section template, cached after the first non-null lookup.
        /// </summary>
        public string CarTemplate
        {
            get
            {
                if (_carTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_carCustomisationType))
                    {
                        _carTemplate = ProductCustomisation.GetCustomisationSpecificType(_carCustomisationType);
                    }
                    else
                    {
                        _carTemplate = string.Empty;
                    }
                }
                return _carTemplate;
            }
        }

        private string _carCustomisationType_ICS;
        private string _carTemplate_ICS;
        /// <summary>
        /// Car calendar template; string.Empty when CarICSCustomisationType is absent or empty.
        /// </summary>
        public string CarTemplate_ICS
        {
            get
            {
                if (_carTemplate_ICS == null)
                {
                    if (!string.IsNullOrEmpty(_carCustomisationType_ICS))
                    {
                        _carTemplate_ICS = ProductCustomisation.GetCustomisationSpecificType(_carCustomisationType_ICS);
                    }
                    else
                    {
                        _carTemplate_ICS = string.Empty;
                    }
                }
                return _carTemplate_ICS;
            }
        }

        /// <summary>
        /// Like the other hide flags, set only from whether a Car element exists under
        /// HideICSOutput.
        /// </summary>
        public bool HideCarICS { get; set; }

        #endregion

        #region Train

        private string _trainCustomisationType;
        /// <summary>
        /// Backing cache for TrainTemplate. Assigning it directly replaces what the getter would
        /// resolve, and setting it to null makes the next read repeat the lookup.
        /// </summary>
        public string _trainTemplate;
        public string TrainTemplate
        {
            get
            {
                if (_trainTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_trainCustomisationType))
                    {
                        _trainTemplate = ProductCustomisation.GetCustomisationSpecificType(_trainCustomisationType);
                    }
                    else
                    {
                        _trainTemplate = string.Empty;
                    }
                }
                return _trainTemplate;
            }
        }

        private string _trainCustomisationType_ICS;
        private string _trainTemplate_ICS;
        /// <summary>
        /// Train calendar template, driven by the TrainICSCustomisationType element.
        /// </summary>
        public string TrainTemplate_ICS
        {
            get
            {
                if (_trainTemplate_ICS == null)
                {
                    if (!string.IsNullOrEmpty(_trainCustomisationType_ICS))
                    {
                        _trainTemplate_ICS = ProductCustomisation.GetCustomisationSpecificType(_trainCustomisationType_ICS);
                    }
                    else
                    {
                        _trainTemplate_ICS = string.Empty;
                    }
                }
                return _trainTemplate_ICS;
            }
        }

        public bool HideTrainICS { get; set; }

        #endregion
        #region Aux

        private string _auxCustomisationType;
        private string _auxTemplate;
        /// <summary>
        /// Aux section template, resolved from AuxCustomisationType on first read.
        /// </summary>
        public string AuxTemplate
        {
            get
            {
                if (_auxTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_auxCustomisationType))
                    {
                        _auxTemplate = ProductCustomisation.GetCustomisationSpecificType(_auxCustomisationType);
                    }
                    else
                    {
                        _auxTemplate = string.Empty;
                    }
                }
                return _auxTemplate;
            }
        }

        private string _auxCustomisationType_ICS;
        private string _auxTemplate_ICS;
        /// <summary>
        /// Aux calendar template, driven by the AuxICSCustomisationType element.
        /// </summary>
        public string AuxTemplate_ICS
        {
            get
            {
                if (_auxTemplate_ICS == null)
                {
                    if (!string.IsNullOrEmpty(_auxCustomisationType_ICS))
                    {
                        _auxTemplate_ICS = ProductCustomisation.GetCustomisationSpecificType(_auxCustomisationType_ICS);
                    }
                    else
                    {
                        _auxTemplate_ICS = string.Empty;
                    }
                }
                return _auxTemplate_ICS;
            }
        }

        /// <summary>
        /// True when HideICSOutput contains an Aux element. Only then is HideAuxICSList filled.
        /// </summary>
        public bool HideAUXICS { get; set; }

        /// <summary>
        /// AuxType texts listed under HideICSOutput/Aux. It is empty, not null, when none are
        /// given.
        /// </summary>
        public List<string> HideAuxICSList { get; set; }

        #endregion


        #region Fares/ETickets
        private string _faresAndTktCustomisationType;
        private string _faresAndTktTemplate;
        /// <summary>
        /// Fares and e-ticket section template, driven by FaresAndTktCustomisationType.
        /// </summary>
        public string FaresAndTktTemplate
        {
            get
            {
                if (_faresAndTktTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_faresAndTktCustomisationType))
                    {
                        _faresAndTktTemplate = ProductCustomisation.GetCustomisationSpecificType(_faresAndTktCustomisationType);
                    }
                    else
                    {
                        _faresAndTktTemplate = string.Empty;
                    }
                }
                return _faresAndTktTemplate;
            }
        }
        #endregion


        #region Offers
        private string _offersCustomisationType;
        private string _offersTemplate;
        /// <summary>
        /// Offers section template. Resolving it does not check RetrieveOffers, so it can return
        /// text even when that flag is false.
        /// </summary>
        public string OffersTemplate
        {
            get
            {
                if (_offersTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_offersCustomisationType))
                    {
                        _offersTemplate = ProductCustomisation.GetCustomisationSpecificType(_offersCustomisationType);
                    }
                    else
                    {
                        _offersTemplate = string.Empty;
                    }
                }
                return _offersTemplate;
            }
        }
        #endregion

        #region Remarks
        private string _itinRmkCustomisationType;
        private string _itinRmkTemplate;
        /// <summary>
        /// Itinerary remarks template, driven by ItinRmkCustomisationType.
        /// </summary>
        public string ItinRmkTemplate
        {
            get
            {
                if (_itinRmkTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_itinRmkCustomisationType))
                    {
                        _itinRmkTemplate = ProductCustomisation.GetCustomisationSpecificType(_itinRmkCustomisationType);
                    }
                    else
                    {
                        _itinRmkTemplate = string.Empty;
                    }
                }
                return _itinRmkTemplate;
            }
        }

        private string _etaRemarksCustomisationType;
        private string _etaRemarksTemplate;
        /// <summary>
        /// Template from the ETARemarksCustomisationType element, whose name uses upper-case ETA.
        /// </summary>
        public string ETARemarksTemplate
        {
            get
            {
                if (_etaRemarksTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_etaRemarksCustomisationType))
                    {
                        _etaRemarksTemplate = ProductCustomisation.GetCustomisationSpecificType(_etaRemarksCustomisationType);
                    }
                    else
                    {
                        _etaRemarksTemplate = string.Empty;
                    }
                }
                return _etaRemarksTemplate;
            }
        }

        #endregion


        #region Footer

        private string _footerCustomisationType;
        private string _footerTemplate;
        /// <summary>
        /// Footer template; string.Empty when no FooterCustomisationType is configured.
        /// </summary>
        public string FooterTemplate
        {
            get
            {
                if (_footerTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_footerCustomisationType))
                    {
                        _footerTemplate = ProductCustomisation.GetCustomisationSpecificType(_footerCustomisationType);
                    }
                    else
                    {
                        _footerTemplate = string.Empty;
                    }
                }
                return _footerTemplate;
            }
        }

        #endregion


        #region E-Mail
        private string _emailCustomisationType;
        private string _emailTemplate;
        /// <summary>
        /// Email body template from EmailCustomisationType. It is looked up lazily, unlike
        /// EmailSubjectTemplate, which is stored directly from the XML.
        /// </summary>
        public string EmailTemplate
        {
            get
            {
                if (_emailTemplate == null)
                {
                    if (!string.IsNullOrEmpty(_emailCustomisationType))
                    {
                        _emailTemplate = ProductCustomisation.GetCustomisationSpecificType(_emailCustomisationType);
                    }
                    else
                    {
                        _emailTemplate = string.Empty;
                    }
                }
                return _emailTemplate;
            }
        }

        /// <summary>
        /// Non-null after construction: either the EmailSubject element's text or the built-in
        /// placeholder subject.
        /// </summary>
        public string EmailSubjectTemplate { get; set; }

        /// <summary>
        /// Attachment file name template. Its default ends in .pdf whichever outputs are permitted.
        /// </summary>
        public string EmailAttachmentFileNameTemplate { get; set; }

        #endregion

    }

}
