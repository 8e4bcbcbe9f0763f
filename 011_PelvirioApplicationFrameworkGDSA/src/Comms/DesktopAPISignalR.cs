/*
 * Sends terminal entries, structured JSON queries, office switches and service requests to a
 * SignalR hub on the local machine, blocking each call until the hub replies. One static
 * connection is built lazily by the ZENMETRAHubConnection property, which reconnects whenever the
 * connection is absent or not connected. Each new connection also works out the user alias that
 * later hub calls pass, when the process runs in a terminal-server session or multi-user mode is
 * forced. SwitchToOfficeID records the office ID sent with later calls. Replies are checked
 * against known error strings and then stored in GDSCache's last structured or cryptic response;
 * cryptic replies that show paging prompts are scrolled and joined into a numbered line
 * dictionary.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms
{
    /// <summary>
    /// Every member is static, so the connection, UserAlias and SpecificOID are shared by all
    /// callers in the process.
    /// </summary>
    public class DesktopAPISignalR
    {
        /// <summary>
        /// The desktop hub on the agent's machine.
        /// </summary>
        public const string HubURL = "https://localhost:40544/nafhub";
        /// <summary>
        /// Null before first use, after a failed setup and after CleanUp; the property getter
        /// rebuilds it in each of these cases.
        /// </summary>
        private static HubConnection? _zenmetraHubConnection;
        /// <summary>
        /// Set again by every connection setup, and left empty outside multi-user mode; hub calls
        /// send it as their first argument.
        /// </summary>
        private static string UserAlias { get; set; }  = string.Empty;
        /// <summary>
        /// Empty until SwitchToOfficeID succeeds. CleanUp and reconnection leave it unchanged, so
        /// later calls keep naming the last office switched to.
        /// </summary>
        private static string SpecificOID { get; set; }  = string.Empty;
        /// <summary>
        /// Counts resends after the first send, so one entry goes out at most six times.
        /// </summary>
        private const int MaxTimeoutResends = 5;
        /// <summary>
        /// These are matched against the whole reply with List.Contains, so a reply that only
        /// includes one of these texts among other output is not treated as an error.
        /// </summary>
        private static List<string> PossibleErrors = new List<string>() { "No Active Connection Found", "Amadeus session is currently locked - please unlock and try again" };

        /// <summary>
        /// Any state other than Connected, including Connecting or Reconnecting, makes the getter
        /// build and start a fresh connection. That fresh connection reruns the multi-user check,
        /// which may show a dialog. A setup failure surfaces as an exception from the getter
        /// itself.
        /// </summary>
        private static HubConnection ZENMETRAHubConnection
        {
            get
            {

                if (_zenmetraHubConnection == null || _zenmetraHubConnection.State != HubConnectionState.Connected)
                {
                    SetUpConnection();
                }
                return _zenmetraHubConnection;
            }

        }

        private static void SetUpConnection()
        {
            try
            {
                // No automatic reconnect is configured; a dropped connection is replaced by the
                // property getter on its next use.
                _zenmetraHubConnection = new HubConnectionBuilder()
                .WithUrl(HubURL)
                .Build();


                // The start runs through RunSynchronous, so a failure to reach the hub is thrown
                // here and handled by the catch below.
                DesktopAPISignalR.RunSynchronous.Do(() => { return _zenmetraHubConnection.StartAsync(); });


                // This must follow a successful start: GetAllUserNamesFromHub goes through the
                // property, which finds the state Connected and returns the new connection instead
                // of starting another setup.
                CheckPossibleMultiUserEnvironment();
            }
            catch (Exception ex)
            {
                // Clearing the field makes the next property access try a full setup again instead
                // of reusing a half-built connection.
                _zenmetraHubConnection = null;
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Error, "Hub Connection", "Exception Connecting", ex);
                }
                // The messages built by CheckPossibleMultiUserEnvironment contain this phrase, so
                // those errors pass through unwrapped while all other failures get the generic hub
                // message.
                if (ex.Message.Contains("Multi-User environment"))
                    throw ex;
                else
                    throw new Exception($"Pelvirio Hub communication failed when connecting to hub", ex);

            }

        }


        private static void CheckPossibleMultiUserEnvironment()
        {
            // Only the existence of this file counts; its content is never read. Its presence
            // turns on multi-user handling even outside a terminal-server session.
            bool forceAmadeusMultiUser = File.Exists(Path.Combine(FilePathUtils.PelvirioMainFolder, "ForceAmadeusMultiUser.txt"));
            if (SystemInformation.TerminalServerSession | forceAmadeusMultiUser)
            {
                // The folder must exist before the alias file in it is read or written further
                // down.
                if (!Directory.Exists(FilePathUtils.PelvirioFolderInDocuments))
                {
                    Directory.CreateDirectory(FilePathUtils.PelvirioFolderInDocuments);
                }
                try
                {
                    List<string> allUserAliases = GetAllUserNamesFromHub();

                    if (allUserAliases.Any())
                    {
                        string userAliasFilePath = Path.Combine(FilePathUtils.PelvirioFolderInDocuments, "AmadeusUserAlias.txt");
                        if (File.Exists(userAliasFilePath))
                        {
                            string aliases = File.ReadAllText(userAliasFilePath);
                            // A comma list is compared with the hub's aliases exactly as written,
                            // spaces included. For example, file "A,B" with hub aliases B and C
                            // picks B without a prompt. File "A,B" with hub aliases A and B has
                            // two matches and shows the selection prompt.
                            if (aliases.Contains(","))
                            {
                                List<string> possibleResults = aliases.Split(',').ToList();

                                var intersectingUserAliases = allUserAliases.Intersect(possibleResults);
                                if (intersectingUserAliases.Count() == 1)
                                {
                                    UserAlias = intersectingUserAliases.First();
                                    return;
                                }
                                else
                                {
                                    using (AmadeusMultiUserSelectPrompt amadeusMultiUserSelect = new AmadeusMultiUserSelectPrompt())
                                    {
                                        // The prompt offers every alias from the file, not only
                                        // those the hub reports, and the choice made here is not
                                        // written back to the file.
                                        amadeusMultiUserSelect.PossibleUsers = possibleResults;
                                        amadeusMultiUserSelect.ShowDialog();
                                        UserAlias = amadeusMultiUserSelect.UserAliasSelected;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // A single stored alias is used only if the hub reports it.
                                // Otherwise control falls through to the entry prompt below, which
                                // replaces UserAlias.
                                UserAlias = aliases;
                                if (allUserAliases.Contains(UserAlias))
                                {
                                    return;
                                }
                            }
                        }

                        // Reached when there is no alias file, or when its single alias is not
                        // connected to the hub; the prompt is given the hub's aliases.
                        using (AmadeusMultiUserPrompt amadeusPrompt = new AmadeusMultiUserPrompt(allUserAliases))
                        {
                            amadeusPrompt.ShowDialog();
                            // The file keeps what was typed, a comma list included; this session
                            // uses the first alias of it that the hub reports.
                            File.WriteAllText(userAliasFilePath, amadeusPrompt.UserAliasEntered);
                            // First throws when none of the entered aliases is connected, and the
                            // catch below turns that into the multi-user error, which fails the
                            // connection setup.
                            UserAlias = amadeusPrompt.UserAliasEntered.Split(',').Intersect(allUserAliases).First();
                        }

                    }
                    else
                    {
                        // An empty list covers both a blank hub reply and an array with no
                        // entries.
                        throw new Exception("Unable to retrieve list of Users from Hub for Multi-User environment");
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Unable to retrieve list of Users from Hub for Multi-User environment - {ex.Message}", ex);
                }


            }
            else
            {
                // Clearing the alias stops a value chosen on an earlier connection from being sent
                // after reconnecting outside multi-user mode.
                UserAlias = string.Empty;
            }
        }

        private static List<string> GetAllUserNamesFromHub()
        {
            List<string> userNames = new List<string>();

            // The reply is read as a JSON array of connection objects. Each element contributes
            // the string form of its user-alias property.
            var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("GetAllHubConnections"); });

            // A null or whitespace reply returns an empty list, which the caller reports as an
            // error.
            if (!string.IsNullOrWhiteSpace(hubResponse))
            {
                dynamic connectionDetails = Newtonsoft.Json.Linq.JArray.Parse(hubResponse);
                foreach (var cnnt in connectionDetails)
                {
                    userNames.Add(cnnt.AmadeusUserAlias.ToString());
                }

            }
            return userNames;
        }
 
        /// <summary>
        /// There are three outcomes. "Success" stores the office ID and returns true. "Fail"
        /// returns false and leaves SpecificOID unchanged. Any other reply, null included, throws.
        /// That throw is caught below and wrapped again, so its message carries the prefix twice.
        /// </summary>
        public static bool SwitchToOfficeID(string OID, bool PassRecloc, string SubType, string ContentName = "", bool LaunchScript = false)
        {
            try
            {

                var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("SwitchOfficeUsingHub", UserAlias, OID, SubType, ContentName, LaunchScript, PassRecloc); });

                if (hubResponse == "Success")
                {
                    SpecificOID = OID;
                    return true;
                }
                else
                {
                    if (hubResponse == "Fail")
                        return false;
                    else
                        throw new Exception($"Pelvirio Hub communication failed to switch to office {OID} - {hubResponse}");
                }



            }
            catch (Exception ex)
            {
                throw new Exception($"Pelvirio Hub communication failed to switch to office {OID} - {ex.Message}", ex);
            }
        }

        /// <summary>
        /// The reply is returned as received, including null, unless it exactly equals one of
        /// PossibleErrors. Every failure, including connection setup, comes out wrapped in the
        /// service-failure message.
        /// </summary>
        public static string RequestService(string requestName, string args)
        {
            try
            {

                var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("RequestServiceUsingHub", UserAlias, SpecificOID, requestName, args); });

                if (PossibleErrors.Contains(hubResponse))
                {
                    throw new Exception(hubResponse);
                }
                else
                {
                    return hubResponse;
                }


            }
            catch (Exception ex)
            {
                throw new Exception($"Amadeus Request Service failed, response was {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Results go to GDSCache.LastStructuredResponse instead of a return value. A conversion
        /// failure does not throw; it leaves ErrorReturned true, fills ErrorMessages and stores an
        /// empty XML document.
        /// </summary>
        public static void SendStructuredEntry(string query)
        {
            try

            {
                // A query containing "retrieveTTR" anywhere selects the alternate key rewriting in
                // ConvertJSONStringtoXML.
                bool etrProcessing = query.Contains("retrieveTTR");

                var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("SendStructuredEntryUsingHub", UserAlias, SpecificOID, query); });

                if (PossibleErrors.Contains(hubResponse))
                {
                    throw new Exception(hubResponse);
                }
                else
                {
                    // Reset before the conversion, which sets the flag when the reply is not one
                    // JSON object with a single root.
                    GDSCache.LastStructuredResponse.ErrorReturned = false;
                    XDocument asXML = ConvertJSONStringtoXML(hubResponse, etrProcessing);

                    if (GDSConnector.TransactionLoggingOn)
                    {
                        FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.SendingSingleSibel, query, asXML);
                    }
                    // This overwrites the rewritten JSON stored during conversion, so callers see
                    // the reply exactly as the hub sent it.
                    GDSCache.LastStructuredResponse.JSONResponse = hubResponse;
                    GDSCache.LastStructuredResponse.RawResponse = asXML;
                }
            }
            catch (Exception ex)
            {
                // Hub errors and a null reply land here; earlier JSONResponse and RawResponse
                // values are left as they were.
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                throw new Exception($"Pelvirio Hub communication failed when sending Structured Query - {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Rewrites keys before handing the JSON to Json.NET's DeserializeXNode, which maps
        /// properties to elements and "@"-prefixed properties to attributes.
        /// </summary>
        private static XDocument ConvertJSONStringtoXML(string? jsonString, bool etrProcessing = false)
        {
            if (etrProcessing)
            {
                // The "-xmlns" keys are renamed first so the general rule does not turn them into
                // "@xmlns" namespace declarations. After that, for example, "\"-id\":" becomes
                // "\"@id\":" and is read as an id attribute.
                jsonString = jsonString.Replace("\"-xmlns", "\"removexlms").Replace("\"-", "\"@");
            }
            else
            {
                // Only namespace keys are renamed on this path, so "-xmlns:x" becomes
                // "-replacedxmlns-x" and no longer contains a colon; other "-" keys stay element
                // names.
                jsonString = jsonString.Replace("-xmlns:", "-replacedxmlns-");
            }
            GDSCache.LastStructuredResponse.JSONResponse = jsonString;
            // Starting from an empty document means the caller never receives null, even when
            // conversion fails.
            XDocument asXML = new XDocument();
            try
            {
                asXML = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString);
            }
            catch (Exception ex)
            {
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.SendingSingleSibel, jsonString, asXML, ex);
                }
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.ErrorMessages = new List<string>() { ex.Message };
            }
            return asXML;
        }

        /// <summary>
        /// Apart from the error-string check, the reply is ignored, and nothing is stored in the
        /// cache on success.
        /// </summary>
        public static void SendCrypticEntryToScreen(string cryptic, bool transmit)
        {
            try
            {

                var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("SendCrypticEntryToScreenUsingHub", UserAlias, SpecificOID, cryptic, transmit); });
                if (PossibleErrors.Contains(hubResponse))
                {
                    throw new Exception(hubResponse);
                }
            }
            catch (Exception ex)
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                throw new Exception($"Pelvirio Hub communication failed when sending Cryptic Entry to Screen - {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Hub errors are not thrown to the caller: the catch stores the message as the response
        /// and sets ErrorReturned. The finally block logs the entry either way.
        /// </summary>
        public static void SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
        {
            GDSCache.LastCrypticResponse.Clear();
            try
            {
                GDSCache.LastCrypticResponse.LastEntrySent = cryptic;
                if (transmit)
                {
                    string hubResponse = SendCrypticEntryInternal(cryptic);

                    // Timeouts are retried with the same entry, up to MaxTimeoutResends times; the
                    // last timeout reply is then kept as the answer.
                    for (int resend = 0; resend < MaxTimeoutResends && hubResponse.Contains("UNABLE TO PROCESS - TIMEOUT"); resend++)
                    {
                        hubResponse = SendCrypticEntryInternal(cryptic);
                    }

                    // The raw text starts with the first reply, and its lines get dictionary keys
                    // from 0 upward.
                    StringBuilder sb = new StringBuilder(hubResponse);
                    Dictionary<int, string> responseDictionary = new Dictionary<int, string>();
                    int startLineForDict = 0;
                    ConstructDictionary(responseDictionary, hubResponse, ref startLineForDict);

                    if (autoMoveDown)
                    {
                        // For MD or MDR, only the raw text drops the first reply; the dictionary
                        // still holds its lines unless a page counter below rebuilds both.
                        if (cryptic == "MDR" || cryptic =="MD")
                        {
                            sb.Clear();
                            
                        }
                        // Both start at 0, so the counter condition of the loop stays false until
                        // a counter is parsed.
                        int pageOn = 0;
                        int pagesTotal = 0;
                        // This needs ">" and "PAGE" on the same line, followed by a number or
                        // blanks, "/", and a number or blanks. For example, ">   PAGE  2/ 3" gives
                        // PageOn 2 and NumPages 3; a blank part stays 0 after TryParse.
                        var patternMatches = Regex.Match(hubResponse, @"\>.*PAGE\x20*((?<PageOn>\d+)|\x20+)\/\x20?((?<NumPages>\d+)|\x20+)", RegexOptions.Multiline);
                        if (patternMatches.Success)
                        {
                            // When a counter is present, "MT" is sent and both the raw text and
                            // the dictionary restart from its reply. For example, page 2/3 becomes
                            // a reply at 1/3, and the loop then scrolls to 3/3.
                            hubResponse = SendCrypticEntryInternal("MT");
                            patternMatches = Regex.Match(hubResponse, @"\>.*PAGE\x20*((?<PageOn>\d+)|\x20+)\/\x20?((?<NumPages>\d+)|\x20+)", RegexOptions.Multiline);
                            int.TryParse(patternMatches.Groups["PageOn"].Value, out pageOn);
                            int.TryParse(patternMatches.Groups["NumPages"].Value, out pagesTotal);
                            sb = new StringBuilder(hubResponse);
                            responseDictionary = new Dictionary<int, string>();// reset
                            startLineForDict = 0;
                            ConstructDictionary(responseDictionary, hubResponse, ref startLineForDict);
                        }
                        else if (cryptic != "MT")
                        {
                            // Without a counter, the reply to "MT" is discarded, and the original
                            // reply still decides whether the loop starts.
                            SendCrypticEntryInternal("MT");
                        }

                        var scrollCommand = cryptic.StartsWith("RTSVCC") ? "MD" : "MDR";
                        // The loop runs while a reply ends in one of the continuation prompts or
                        // the counters differ. A blank total parses to 0, so "PAGE 2/" keeps the
                        // loop going until a reply has no counter or says END OF DISPLAY.
                        while (hubResponse.EndsWith($")>{Environment.NewLine}")||
                            hubResponse.EndsWith(")>")||
                            hubResponse.EndsWith($">MD{Environment.NewLine}>") ||
                            hubResponse.EndsWith($"MD{Environment.NewLine}>") ||
                            hubResponse.EndsWith($"MORE{Environment.NewLine}>{Environment.NewLine}") ||
                            Regex.IsMatch(hubResponse, @"MORE\s*>$") || 
                            pageOn != pagesTotal) 
                        {
                            hubResponse = SendCrypticEntryInternal(scrollCommand);
                            if (hubResponse.Contains("REQUESTED DISPLAY NOT AVAILABLE"))
                            {
                                // After this fallback, every remaining scroll uses MD.
                                scrollCommand = "MD";
                                hubResponse = SendCrypticEntryInternal(scrollCommand);
                            }
                            // Matching "ne or more" catches both "One" and "one"; such a reply is
                            // sent again once with the same command.
                            if (hubResponse.Contains("ne or more errors occurred"))
                            {
                                hubResponse = SendCrypticEntryInternal(scrollCommand);
                            }
                            if (hubResponse.StartsWith("TRANSACTION CODE NOT SUPPORTED"))
                            {
                                // The original entry's reply is thrown away; only the following MD
                                // reply is appended.
                                SendCrypticEntryInternal(cryptic);
                                scrollCommand = "MD";
                                hubResponse = SendCrypticEntryInternal(scrollCommand);
                            }
                            // Pages are joined with no separator, and dictionary keys continue
                            // from the previous page. For example, a first page of three lines
                            // uses keys 0 to 2, and the next page starts at 3.
                            sb.Append(hubResponse);
                            ConstructDictionary(responseDictionary, hubResponse, ref startLineForDict);

                            patternMatches = Regex.Match(hubResponse, @"\>.*PAGE\x20*((?<PageOn>\d+)|\x20+)\/\x20?((?<NumPages>\d+)|\x20+)", RegexOptions.Multiline);
                            if (patternMatches.Success)
                            {
                                int.TryParse(patternMatches.Groups["PageOn"].Value, out pageOn);
                                int.TryParse(patternMatches.Groups["NumPages"].Value, out pagesTotal);
                            }
                            else
                            {
                                // A reply without a page counter (a failed scroll) leaves the
                                // prompt endings alone to decide.
                                pageOn = pagesTotal;
                            }
                            // "END OF DISPLAY" forces pageOn equal to pagesTotal so the counter
                            // condition no longer keeps the loop going, whatever counter the
                            // same reply shows.
                            if (hubResponse.Contains("END OF DISPLAY"))
                            {
                                pageOn = pagesTotal;
                            }
                        }
                    }


                    // The cache is written only after paging ends, so an error partway through
                    // keeps none of the collected pages.
                    GDSCache.LastCrypticResponse.RawResponse = sb.ToString();
                    GDSCache.LastCrypticResponse.ResponseLines = responseDictionary;
                    GDSCache.LastCrypticResponse.ErrorReturned = false;
                }
                else
                {
                    SendCrypticEntryToScreen(cryptic, transmit);
                }
            }
            catch (Exception ex)
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                GDSCache.LastCrypticResponse.RawResponse = ex.Message;
                // Key 0 holds the error text, so callers reading ResponseLines see the failure as
                // a single line.
                GDSCache.LastCrypticResponse.ResponseLines = new Dictionary<int, string>() { { 0, ex.Message } };
            }
            finally
            {
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.SendingSingle, GDSCache.LastCrypticResponse.LastEntrySent, GDSCache.LastCrypticResponse.RawResponse);
                }
            }

        }

        private static string SendCrypticEntryInternal(string entry)
        {
            // A null reply is returned unchanged; callers then fail at their first string check,
            // and in SendCrypticEntry that lands in its catch.
            var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("SendCrypticEntryUsingHub", UserAlias, SpecificOID, entry); });
            if (PossibleErrors.Contains(hubResponse))
            {
                throw new Exception(hubResponse);
            }

            return hubResponse;
        }

        /// <summary>
        /// Entries are sent without paging. A failing entry does not stop the loop, because
        /// SendCrypticEntry stores its errors instead of throwing.
        /// </summary>
        public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            List<CrypticResponse> returnVal = new List<CrypticResponse>();
            foreach (var entry in entries)
            {
                SendCrypticEntry(entry, true, false);
                // Each entry adds a copy of its reply: the cache object is reused by the next send.
                returnVal.Add(new CrypticResponse() { RawResponse = GDSCache.LastCrypticResponse.RawResponse, ResponseLines = GDSCache.LastCrypticResponse.ResponseLines, ErrorReturned = GDSCache.LastCrypticResponse.ErrorReturned, LastEntrySent = entry });
            }
            return returnVal;
        }


        /// <summary>
        /// The hub does the scrolling itself, using the indicators and scrolling command passed in.
        /// Unlike SendCrypticEntry, hub errors are thrown to the caller here, and LastEntrySent is
        /// not updated.
        /// </summary>
        public static void GetFullCrypticCapture(string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand)
        {
            var hubResponse = DesktopAPISignalR.RunSynchronous.Do(() => { return ZENMETRAHubConnection.InvokeAsync<string?>("GetFullCrypticCaptureUsingHub", UserAlias, SpecificOID, command, lastPageIndicator, sendAsHidden, nextPageIndicator, scrollingCommand); });
            if (PossibleErrors.Contains(hubResponse))
            {
                throw new Exception(hubResponse);
            }


            Dictionary<int, string> responseDictionary = new Dictionary<int, string>();
            int startLineForDict = 0;
            ConstructDictionary(responseDictionary, hubResponse, ref startLineForDict);

            GDSCache.LastCrypticResponse.RawResponse = hubResponse;
            GDSCache.LastCrypticResponse.ResponseLines = responseDictionary;
            GDSCache.LastCrypticResponse.ErrorReturned = false;
        }

        /// <summary>
        /// Splits only on Environment.NewLine and skips lines that are exactly ")&gt;". Keys
        /// continue from startNum, which is passed by ref so a later call appends. For example,
        /// "A\r\nB\r\n)&gt;" adds 0:A and 1:B and leaves startNum at 2, and a trailing newline adds
        /// an empty final line.
        /// </summary>
        private static void ConstructDictionary(Dictionary<int, string> respDict, string response, ref int startNum)
        {
            foreach (string ln in response.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
            {
                {
                    if (ln != ")>")
                    {
                        respDict.Add(startNum, ln);
                        startNum++;
                    }
                }
            }
        }

        /// <summary>
        /// Stops and discards the connection. The next use of ZENMETRAHubConnection reconnects and runs
        /// the multi-user check again.
        /// </summary>
        public static void CleanUp()
        {
            // UserAlias is recomputed on the next setup, but SpecificOID is kept.
            if (_zenmetraHubConnection != null)
            {
                DesktopAPISignalR.RunSynchronous.Do(() => { return _zenmetraHubConnection.StopAsync(); });

                _zenmetraHubConnection = null;
            }
        }

        #region Support

        /// <summary>
        /// Each async call runs on a thread-pool thread while the caller blocks, so its
        /// continuations never need the blocked thread. GetAwaiter().GetResult() rethrows the
        /// task's own exception instead of an AggregateException.
        /// </summary>
        public class RunSynchronous
        {
            public static void Do(Func<Task> func)
            {
                Task.Run(func).GetAwaiter().GetResult();
            }

            public static T Do<T>(Func<Task<T>> func)
            {
                return Task.Run(func).GetAwaiter().GetResult();
            }

            public static void Do(Func<ValueTask> func)
            {
                // ValueTask overloads convert to Task so they share the same blocking path.
                Do(() => func().AsTask());
            }

            public static T Do<T>(Func<ValueTask<T>> func)
            {
                return Do(() => func().AsTask());
            }
        }

        #endregion


    }
}
