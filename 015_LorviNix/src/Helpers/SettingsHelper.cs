/*
 * Stores the user's itinerary settings in an XML file and copies them between that file and the
 * options model. LoadSettings reads each optional element into the model with empty or false
 * defaults, restores per-template output selections and TAG location data, and logs rather than
 * throws on error. SaveSettings builds the whole document as a string, parses it and overwrites
 * the file. Both use the working directory in API mode and otherwise the path from
 * SettingsFileName.
 */
using LorviNix.Models;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Web;
using System.Text;
using System.IO;
using System.Security;

namespace LorviNix.Helpers
{
    public class SettingsHelper
    {
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<SettingsHelper>();

        /// <summary>
        /// Static, so the values are shared across the application. LoadSettings fills them from
        /// the AgentEmail, AgentBranch and AgentPhone elements, leaving them empty when an element
        /// is absent.
        /// </summary>
        public static string AgentEmail { get; set; }
        public static string AgentBranch { get; set; }
        public static string AgentPhone { get; set; }


        public static void LoadSettings(ItineraryGenerateOptions model)
        {
            try
            {
                _log.Information("Loading Settings - Start");

                var xDoc = (model.APIMode ? XDocument.Load($"ItinToXSettings.xml") : XDocument.Load(SettingsFileName));

                var root = xDoc.Element("LorviNixSettings");

                model.TravelAgent = root.Element("AgentName") != null ? root.Element("AgentName").Value : string.Empty;
                model.FromEmail = root.Element("FromEmail") != null ? HttpUtility.HtmlDecode(root.Element("FromEmail").Value) : string.Empty;
                model.BCCEmail = root.Element("BCCEmail") != null ? HttpUtility.HtmlDecode(root.Element("BCCEmail").Value) : string.Empty;
                model.EmailHeader = root.Element("HeaderDefault") != null ? HttpUtility.HtmlDecode(root.Element("HeaderDefault").Value) : string.Empty;
                model.EmailFooter = root.Element("FooterDefault") != null ? HttpUtility.HtmlDecode(root.Element("FooterDefault").Value) : string.Empty;
                // Convert.ToBoolean accepts "True" or "False" in any case, as SaveSettings writes
                // them, and throws on other text. That exception ends the load here, and fields
                // already set keep their values.
                model.UseOutlook = root.Element("UseOutlook") != null ? Convert.ToBoolean(root.Element("UseOutlook").Value) : false;
                model.SaveFilesLocation = root.Element("SaveFileLocation") != null ? root.Element("SaveFileLocation").Value : string.Empty;

                // Remembers the loaded sender so SaveSettings can write it back when the current
                // sender is just the selected template's default.
                model.FromEmail_Saved = model.FromEmail;

                // Runs after UseOutlook is read, so without SMTP settings Outlook is forced on and
                // its option hidden, whatever the file says.
                if (model.SMTPSettings == null)
                {
                    model.UseOutlook = true;
                    model.ShowOutlookOption = false;
                }

                AgentEmail = root.Element("AgentEmail") != null ? root.Element("AgentEmail").Value : string.Empty;
                AgentBranch = root.Element("AgentBranch") != null ? root.Element("AgentBranch").Value : string.Empty;
                AgentPhone = root.Element("AgentPhone") != null ? root.Element("AgentPhone").Value : string.Empty;

                if (model.AppOpts.RememberUserOutputSettings)
                {

                    if (root.Element("OutputSettings") != null)
                    {
                        // Example: a Template named "Standard" holding <Email autoselect="true"/>
                        // selects that template's permitted output whose SwitchCaseString is
                        // "Email". Entries for unknown templates or outputs are ignored.
                        foreach (var template in root.Element("OutputSettings").Descendants("Template"))
                        {
                            string currentTemplate = template.Attribute("name").Value;

                            foreach (var currentOrder in template.Descendants())
                            {
                                XName currentOutput = currentOrder.Name;
                                // A missing name or autoselect attribute makes .Value throw, and
                                // bool.Parse throws on text other than true or false; either one
                                // aborts the rest of the load.
                                string autoselect = currentOrder.Attribute("autoselect").Value;

                                var templateForSettings = model.TemplatesNOC
                                    .Where(temp => temp.DisplayName == currentTemplate)
                                    .FirstOrDefault();

                                if (templateForSettings != null)
                                {
                                    var outputOption = templateForSettings.PermittedOutputs
                                        .Where(po => (XName)po.SwitchCaseString == currentOutput)
                                        .FirstOrDefault();

                                    if (outputOption != null)
                                    {
                                        outputOption.IsSelected = bool.Parse(autoselect);
                                    }
                                }
                            }
                        }

                        model.OffersPlacedAbovePNRSegments = root.Element("OffersPlacedAbovePNRSegments") != null ? Convert.ToBoolean(root.Element("OffersPlacedAbovePNRSegments").Value) : true;
                    }
                }

                if (root.Element("TAGLocation") != null)
                {
                    if (model.TAGOfficeLocations != null)
                    {
                        model.TAGDetails = new Models.CustomerSpecific.TAGCustom();
                        model.TAGMode = true;

                        // Picks the office location whose name matches the saved text, or null if
                        // none does. TAG mode is switched on whenever the element exists and the
                        // location list is non-null.
                        model.TAGDetails.TAGOfficeLocationSelected =
                            model.TAGOfficeLocations.Where(tol =>
                                tol.LocationName == root.Element("TAGLocation").Value)
                                .FirstOrDefault();

                        if (root.Element("TAGTemplate") != null)
                        {
                            model.DefaultTemplateName = root.Element("TAGTemplate").Value;
                        }
                    }
                }

                _log.Information("Loading Settings - End");
            }
            catch (Exception ex)
            {
                // Logged as a missing file, but any exception in the load, such as a bad value,
                // lands here, and the model keeps whatever was set before it.
                _log.Error(ex, "Settings File Not Found, proceeding with empty settings");
            }
        }



        /// <summary>
        /// Has no catch, so parse and file errors reach the caller, and it requires
        /// SelectedTemplateDefinition to be non-null.
        /// </summary>
        public static void SaveSettings(ItineraryGenerateOptions model)
        {
            _log.Information("Saving Settings - Start");

            StringBuilder sb = new StringBuilder();

            sb.Append("<LorviNixSettings>");

            // If the sender still equals the template's default, the sender loaded from the file
            // is written instead, so a template default is not saved as the user's choice.
            string emailFrom = model.FromEmail == model.SelectedTemplateDefinition.FromEmail_Template ? model.FromEmail_Saved : model.FromEmail;

            sb.AppendFormat("<AgentName>{0}</AgentName>", SecurityElement.Escape(model.TravelAgent));
            // Values are escaped so the concatenated markup parses. XDocument.Parse then decodes
            // that layer and Save re-escapes on output, while LoadSettings applies HtmlDecode to
            // the text it reads.
            sb.AppendFormat("<FromEmail>{0}</FromEmail>", HttpUtility.HtmlEncode(emailFrom));
            sb.AppendFormat("<BCCEmail>{0}</BCCEmail>", HttpUtility.HtmlEncode(model.BCCEmail));
            sb.AppendFormat("<HeaderDefault>{0}</HeaderDefault>", HttpUtility.HtmlEncode(model.EmailHeader));
            sb.AppendFormat("<FooterDefault>{0}</FooterDefault>", HttpUtility.HtmlEncode(model.EmailFooter));
            sb.AppendFormat("<UseOutlook>{0}</UseOutlook>", model.UseOutlook);
            sb.AppendFormat("<SaveFileLocation><![CDATA[{0}]]></SaveFileLocation>", model.SaveFilesLocation);


            if (model.AppOpts.RememberUserOutputSettings)
            {
                sb.Append("<OutputSettings>");

                foreach (TemplateDefinition template in model.TemplateDefinitions)
                {
                    sb.AppendFormat("<Template name=\"{0}\">", SecurityElement.Escape(template.DisplayName));
                    foreach (OutputOption outputOption in template.PermittedOutputs)
                    {
                        // SwitchCaseString becomes an element name, which LoadSettings matches
                        // back through XName; a value that is not a valid XML name makes
                        // XDocument.Parse throw.
                        sb.AppendFormat("<{0} autoselect=\"{1}\"/>", outputOption.SwitchCaseString, outputOption.IsSelected);
                    }
                    sb.AppendFormat("</Template>", template.DisplayName);
                }

                sb.Append("</OutputSettings>");

                sb.AppendFormat("<OffersPlacedAbovePNRSegments>{0}</OffersPlacedAbovePNRSegments>", model.OffersPlacedAbovePNRSegments);
            }

            // TAG mode needs TAGDetails; without a selected location its default location is saved.
            if (model.TAGMode)
            {
                sb.AppendFormat("<TAGLocation>{0}</TAGLocation>", SecurityElement.Escape(model.TAGDetails.TAGLocation));
                sb.AppendFormat("<TAGTemplate>{0}</TAGTemplate>", SecurityElement.Escape(model.SelectedTemplateDefinition.DisplayName));
            }


            sb.Append("</LorviNixSettings>");

            // Parsing the built text checks that it is well-formed before anything is written, so
            // a bad document leaves the existing file untouched.
            XDocument xdSettings = XDocument.Parse(sb.ToString());

            string settingsFileLocation = model.APIMode ? $"ItinToXSettings.xml" : SettingsFileName;

            xdSettings.Save(settingsFileLocation);

            _log.Information("Saving Settings - End");
        }

        private static string SettingsFileName => Path.Combine(FilePathUtils.PelvirioFolderInDocuments, "ItinToXSettings.xml");

    }
}
