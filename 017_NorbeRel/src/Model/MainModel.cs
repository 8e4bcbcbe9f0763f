/*
 * Loads the program's settings from a JSON file and saves them back. The path is a file in the
 * ClickOnce data directory when the program is network-deployed, and a fixed path otherwise.
 * Populate deserializes that file. If reading or parsing fails, it builds a default model, copies
 * values from the older application Settings into it, and writes the result as JSON, so later
 * starts read the file. The constructor creates every section so that consumers can dereference
 * them at once. JsonPropertyName pins each JSON key to the property name, so renaming a property
 * does not change the file format.
 */
using NorbeRel.Helpers;
using Pelvirio.ApplicationFramework.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Deployment.Application;
using System.IO;
using System.Runtime.CompilerServices;
using NorbeRel.Properties;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace NorbeRel.Model
{
    public class MainModel
    {
        private readonly static Serilog.ILogger _log = LogHelper.TicketInspectorLogger.ForContext<MainModel>();
        [JsonPropertyName("GDSDetails")]
        public GDSDetails GDSDetails { get; set; }
        [JsonPropertyName("EmailDetails")]
        public EmailDetails EmailDetails { get; set; }
        [JsonPropertyName("Schedule")]
        public Schedule Schedule { get; set; }
        [JsonPropertyName("ProcessingDetails")]
        public ProcessingDetails ProcessingDetails { get; set; }

        /// <summary>
        /// The static initializer runs once, on first use of MainModel, so the path is fixed for
        /// the life of the process. The fallback applies whenever the ClickOnce lookup returns
        /// null.
        /// </summary>
        public static readonly string configFilePath = ClickOnceConfigFilePath() ?? @"C:\Pelvirio\NorbeRel\TicketInspectorConfig.json";

        /// <summary>
        /// Null when not a ClickOnce install, or where System.Deployment has no ApplicationDeployment
        /// (Mono): that TypeLoadException is raised when the lookup below is compiled, so it is caught here.
        /// </summary>
        private static string ClickOnceConfigFilePath()
        {
            try
            {
                return ClickOnceDataConfigFilePath();
            }
            catch (TypeLoadException)
            {
                return null;
            }
        }

        /// <summary>
        /// NoInlining keeps this body a separate method, so its JIT compilation, and any type-load
        /// failure it raises, happens at the call inside the try above rather than when the calling
        /// method itself is compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ClickOnceDataConfigFilePath()
        {
            // Returns the data-directory path only for a network-deployed install, and null
            // otherwise, which makes configFilePath use the fixed path.
            return ApplicationDeployment.IsNetworkDeployed ? String.Concat(ApplicationDeployment.CurrentDeployment.DataDirectory, "\\TicketingInspectorConfig.json") : null;
        }
        
        
        /// <summary>
        /// Both the JSON deserializer and the fallback path use this constructor. It fills every
        /// section before any JSON values are applied, so a section whose key is missing from the
        /// file stays as the default created here. A section present in the JSON replaces the
        /// default object.
        /// </summary>
        [JsonConstructor]
        public MainModel()
        {
            try
            {
                LogHelper.AddToLog(_log, "Initating Main Model");
                this.GDSDetails = new GDSDetails();
                this.EmailDetails = new EmailDetails();
                this.Schedule = new Schedule();
                this.ProcessingDetails = new ProcessingDetails();
                ProcessingDetails.OfficeQueueDetails = new List<OfficeQueueDetail>();
                ProcessingDetails.ProcessSettings = new ProcessSettings();
                // The single blank row gives the office grid a first entry to edit. Until someone
                // fills it in, settings validation reports its missing office and queue.
                ProcessingDetails.OfficeQueueDetails.Add(new OfficeQueueDetail() { OfficeOrPCC = "", Queue = "" });
            }
            catch (Exception ex)
            {
                LogHelper.AddToLog(_log, "Error initiating Main Model", isError: true, ex: ex);
            }
        }

        /// <summary>
        /// Any exception counts as a bad or absent file and leads to the fallback below: a missing
        /// file, unreadable JSON, or a type mismatch in the JSON.
        /// </summary>
        public static MainModel Populate()
        {
            try
            {
                return JsonSerializer.Deserialize<MainModel>(File.ReadAllText(configFilePath));
            }
            catch (Exception ex)
            {
                LogHelper.AddToLog(_log, "Issue occured populating Main Model", isError: true, ex: ex);
                //trouble serializing / bad file, blank config handling
                MainModel mainMod = new MainModel();
                //code to setup from static - move to json regardless - will be overwritten on primary save after settings updated etc.
                try
                {
                    // The legacy values are copied one at a time. If one throws, the catch below
                    // logs it, the later assignments are skipped and are not saved, and the partly
                    // filled model is still returned.
                    mainMod.GDSDetails.GDSUserName = Settings.Default.GDSUserName;
                    mainMod.GDSDetails.GDSPassword = Settings.Default.GDSPassword;
                    mainMod.Schedule.ScheduleEnabled = Settings.Default.ScheduleEnabled;
                    mainMod.EmailDetails.SMTPServer = Settings.Default.EmailServer;
                    mainMod.EmailDetails.SMTPUserName = Settings.Default.EmailUName;
                    mainMod.EmailDetails.SMTPPassword = Settings.Default.EmailPWord;
                    if (!String.IsNullOrWhiteSpace(Settings.Default.EmailPort))
                    {
                        // int.Parse throws on text that is not a number, such as "25a".
                        // Whitespace-only text is skipped, which leaves SMTPPort null.
                        mainMod.EmailDetails.SMTPPort = int.Parse(Settings.Default.EmailPort);
                    }
                    mainMod.EmailDetails.UseSSL = Settings.Default.EmailSSL;
                    mainMod.EmailDetails.EmailTo = Settings.Default.EmailTo;
                    mainMod.EmailDetails.EmailFrom = Settings.Default.EmailFrom;
                    mainMod.ProcessingDetails.AmadeusEmulateToCmd = Settings.Default.AmadeusEmulateIntoCommand;
                    mainMod.ProcessingDetails.ProcessSettings.IgnoreExchange = Settings.Default.IgnoreExchange;

                    // SaveToConfig logs failures and returns false instead of throwing, so even an
                    // unwritable location still gives back a working in-memory model.
                    mainMod.SaveToConfig(); //save to .json
                }
                catch (Exception mainModSettingsEx)
                {

                    LogHelper.AddToLog(_log, "Failed to use old config in settings to populate Main Model", isError: true, ex: mainModSettingsEx);
                }
                return mainMod;
            }
        }
        /// <summary>
        /// Serializes the whole model as indented JSON and overwrites the file. It returns true or
        /// false rather than throwing, which lets callers choose how to tell the user.
        /// </summary>
        public bool SaveToConfig()
        {
            try
            {
                var jsonModel = JsonSerializer.Serialize(this, new JsonSerializerOptions() { WriteIndented = true });
                // The directory must exist before writing. CreateDirectory does nothing when the
                // directory is already there, and GetFullPath lets GetDirectoryName work on a
                // relative path too.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(configFilePath)));
                File.WriteAllText(configFilePath, jsonModel);
                LogHelper.AddToLog(_log ,"Settings Saved");
                //settings saved as part of main model
                return true;
            }
            catch (Exception saveConfigEx)
            {
                LogHelper.AddToLog(_log, "Failed saving Configuration File", isError: true, ex: saveConfigEx);
                return false;
            }
        }
    }

    public class EmailDetails
    {
        [JsonPropertyName("SendEmail")]
        public bool SendEmail { get; set; }
        [JsonPropertyName("SMTPServer")]
        public string SMTPServer { get; set; }
        [JsonPropertyName("SMTPUserName")]
        public string SMTPUserName { get; set; }
        [JsonPropertyName("SMTPPassword")]
        public string SMTPPassword { get; set; }
        [JsonPropertyName("SMTPPort")]
        public int? SMTPPort { get; set; }
        [JsonPropertyName("UseSSL")]
        public bool UseSSL { get; set; }
        [JsonPropertyName("EmailTo")]
        public string EmailTo { get; set; }
        [JsonPropertyName("EmailFrom")]
        public string EmailFrom { get; set; }
    }

    public class GDSDetails
    {
        [JsonPropertyName("GDS")]
        public string GDS { get; set; }
        [JsonPropertyName("GDSUserName")]
        public string GDSUserName { get; set; }
        [JsonPropertyName("GDSPassword")]
        public string GDSPassword { get; set; }
        [JsonPropertyName("UseWebServices")]
        public bool UseWebServices { get; set; }
        [JsonPropertyName("WebServiceAPICredentials")]
        public APICredentials WebServiceAPICredentials { get; set; }

        /// <summary>
        /// The credentials object is created up front, so the view model's web-service properties
        /// can reach its fields without a null check. Deserialized JSON replaces it when the key is
        /// present.
        /// </summary>
        public GDSDetails()
        {
            WebServiceAPICredentials = new APICredentials();
        }
    }    
    
    public class OfficeQueueDetail
    {
        [JsonPropertyName("OfficeOrPCC")]
        public string OfficeOrPCC { get; set; }
        [JsonPropertyName("Queue")]
        public string Queue { get; set; }
    }

    /// <summary>
    /// There is no constructor here, so OfficeQueueDetails and ProcessSettings are null unless
    /// MainModel's constructor or the JSON supplies them.
    /// </summary>
    public class ProcessingDetails
    {
        [JsonPropertyName("ShouldEmulate")]
        public bool ShouldEmulate { get; set; }
        [JsonPropertyName("AmadeusEmulateToCmd")]
        public bool AmadeusEmulateToCmd { get; set; }
        [JsonPropertyName("OfficeQueueDetails")]
        public List<OfficeQueueDetail> OfficeQueueDetails { get; set; }
        [JsonPropertyName("ProcessSettings")]
        public ProcessSettings ProcessSettings { get; set; }
    }

}
