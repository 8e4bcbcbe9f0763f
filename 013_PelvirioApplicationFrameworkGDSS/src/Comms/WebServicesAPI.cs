using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.Models.GDS;
using Newtonsoft.Json;
using System;
using Pelvirio.ApplicationFramework.GDS.Sabre.Comms.Helpers;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Comms
{
    /// <summary>
    /// Holds one session for the whole process: the token, credentials and endpoint are static, so
    /// every caller shares the same session and the same cached responses.
    /// </summary>
    public class WebServicesAPI
    {
        private static readonly string WebServiceURL = "https://webservices.platform.sabre.com";

        private static string _securityToken = string.Empty;

        public static APICredentials Credentials { get; set; }

        /// <summary>
        /// Gets or sets the session's security token, creating a session when no token is held
        /// </summary>
        public static string SecurityToken
        {
            get
            {
                // Attempt to log in if we do not have a security token
                if (string.IsNullOrEmpty(_securityToken))
                {
                    // Build the query string
                    string query = string.IsNullOrEmpty(Credentials.SabreClientID) ?
                        string.Format(XMLQueriesStandard.SessionCreate, Credentials.Username, Credentials.Password, Credentials.APIMainID, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")) :
                        string.Format(XMLQueriesStandard.SessionCreateWithClientID, Credentials.Username, Credentials.Password, Credentials.APIMainID, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), Credentials.SabreClientID, Credentials.SabreClientIDSecret);

                    // Attempt to get a session token
                    SendStructuredEntry(query);

                    // set namespace
                    XNamespace wsse = "http://schemas.xmlsoap.org/ws/2002/12/secext";

                    // Save the instance for later use
                    XElement token = CommonAPI.FullSabreResponse.Descendants(wsse + "BinarySecurityToken").FirstOrDefault();
                    // An empty token here means the session request failed or returned no token;
                    // the next read of SecurityToken tries to log in again.
                    _securityToken = token != null ? token.Value : string.Empty;
                }

                // return the token
                return _securityToken;
            }
            // Setting an empty string makes the next read open a new session.
            set
            {
                // Set the stored value
                _securityToken = value;
            }
        }

        /// <summary>
        /// The JSON reply is kept as-is and also turned into XML so that callers reading
        /// RawResponse see the same shape as with structured entries.
        /// </summary>
        public static void RequestRestService(string method, string serviceQueryString, string bodyAsJson)
        {
            
            try
            {
                // The cache is cleared before the call so that a failure never leaves the previous
                // response looking current.
                GDSCache.LastStructuredResponse.Clear();
                GDSCache.LastStructuredResponse.LastEntrySent = serviceQueryString;
                
                // The override wins; otherwise a token containing "/CRT." selects the certification
                // host. Reading SecurityToken may itself open a session first.
                string url = !string.IsNullOrEmpty(Credentials.RestServicesURLOverride) ? Credentials.RestServicesURLOverride
                    : (SecurityToken.Contains("/CRT.")) ? "https://api.cert.platform.sabre.com" : "https://api.platform.sabre.com";

                string json = CommonAPI.CommonPostRestQuery(method, serviceQueryString, bodyAsJson, url, SecurityToken);

                XDocument response = JSONToXMLConverter.ConvertJSONStringtoXML(json);

                if (GDSConnector.TransactionLoggingOn) {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.GDSPNR, $"URL:{serviceQueryString}, BODY:{bodyAsJson}", response);
                }

                GDSCache.LastStructuredResponse.JSONResponse = json;
                GDSCache.LastStructuredResponse.RawResponse = response;

            }catch(Exception e) {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                // The cache is flagged before rethrowing, so callers that catch the exception
                // still see ErrorReturned set.
                throw new Exception("Communication failed when sending Rest Request [ " + e.Message, e);
            }
        }

        /// <summary>
        /// Sends off an XML-formatted request to Sabre and gets a response
        /// </summary>
        /// <param name="query">Query containing the request - must match correct format</param>
        public static void SendStructuredEntry(string query)
        {
            // Exit in case we do not have the credentials required to make the call
            if (Credentials == null || string.IsNullOrEmpty(Credentials.APIMainID))
            {
                // Without credentials the cache is left untouched, so LastStructuredResponse still
                // holds whatever the previous call stored.
                return;
            }

            // Either get the WS URL override or the default WebserviceURL
            string tempWebServiceURL = string.IsNullOrEmpty(Credentials.WebServicesURLOverride)
                                           ? WebServiceURL
                                           : Credentials.WebServicesURLOverride;

            // Errors are not rethrown: they are stored as an Error document so that validation in
            // the finally block always has a response to inspect.
            try
            {
                GDSCache.LastStructuredResponse.Clear();
                GDSCache.LastStructuredResponse.LastEntrySent = query;

                // Get a response
                GDSCache.LastStructuredResponse.RawResponse = CommonAPI.CommonSendStructuredEntry(query, tempWebServiceURL);
            }
            catch (Exception e)
            {
                // Message and stack trace are stored as element content, so markup characters in
                // them are escaped; a message that is an XML document is kept as its elements.
                GDSCache.LastStructuredResponse.ErrorReturned = true;

                // Store the error's message
                var responseMessage = e.Message;

                // Check if the exception message itself is actually an XML document (which means that the status is "Error")
                object message = responseMessage.Contains("<?xml") ? (object)XDocument.Parse(responseMessage).Root : responseMessage;

                // Save the exception's message as the raw response
                GDSCache.LastStructuredResponse.RawResponse =
                    new XDocument(new XElement("Error", new XElement("Message", message), new XElement("StackTrace", e.StackTrace)));
            }
            finally
            {
                // Ensure that we record the current SecurityToken on the cache
                GDSCache.LastStructuredResponse.SecurityToken = _securityToken;

                // run validations on the response
                CommonAPI.ValidateStructuredResponse();
            }
        }

        /// <summary>
        /// Sends of a single cryptic request
        /// </summary>
        /// <param name="cryptic">Cryptic string to send</param>
        /// <param name="transmit">Should the transaction be channeled through the Crypticx interface to issue an end transaction?</param>
        /// <param name="autoMoveDown">Should we press the actual MD key rather than using MD0?</param>
        public static void SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
        {
            // Exit in case we do not have the credentials required to make the call
            if (Credentials == null || string.IsNullOrEmpty(Credentials.APIMainID))
            {
                // As with structured entries, a missing APIMainID leaves the previous cryptic
                // response in place.
                return;
            }

            // Either get the WS URL override or the default WebserviceURL
            string tempWebServiceURL = string.IsNullOrEmpty(Credentials.WebServicesURLOverride)
                                           ? WebServiceURL
                                           : Credentials.WebServicesURLOverride;

            try
            {
                // Cleared first so that an exception leaves only this entry's error in the cache.
                GDSCache.LastCrypticResponse.Clear();

                GDSCache.LastCrypticResponse.LastEntrySent = cryptic;

                // Pass the query off as a structured entry
                var sabreResponse = CommonAPI.CommonSendStructuredEntry(
                    string.Format(
                        XMLQueriesStandard.CrypticCommand,
                        SecurityToken, Credentials.APIMainID,
                        DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), cryptic),
                    tempWebServiceURL);

                // check the response's status
                if (sabreResponse.Descendants(GDSCache.SNSCryptic + "SabreCommandLLSRS").Any())
                {
                    // get the results storage
                    string responseValue = sabreResponse.Descendants(GDSCache.SNSCryptic + "SabreCommandLLSRS").First().Element(GDSCache.SNSCryptic + "Response").Value;

                    // store raw response
                    GDSCache.LastCrypticResponse.RawResponse = responseValue;
                    // Lines are keyed from 0 in reply order, e.g. "A\nB" becomes {0:"A", 1:"B"}.
                    GDSCache.LastCrypticResponse.ResponseLines = ConstructDictionary(responseValue);
                }
                else
                {
                    // A reply without SabreCommandLLSRS is treated as a failure and ends up in the
                    // catch below.
                    throw new Exception("Cryptic Error");
                }
            }
            catch (Exception e)
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;

                // save the exception's message as the raw response
                GDSCache.LastCrypticResponse.RawResponse = e.Message;

                // update the response lines to contain just a single response with the exception's message
                GDSCache.LastCrypticResponse.ResponseLines = new Dictionary<int, string>() { { 0, e.Message } };
            }
            finally
            {
                // Ensure that we record the current SecurityToken on the cache
                GDSCache.LastCrypticResponse.SecurityToken = _securityToken;
            }
        }

        /// <summary>
        /// Entries are sent in order and each is sent even if an earlier one failed. The list holds
        /// a copy of LastCrypticResponse after each send, since Clear reuses one object.
        /// </summary>
        public static List<CrypticResponse> SendCrypticEntries(List<string> entries) 
        {
            List<CrypticResponse> responses = new List<CrypticResponse>();
            foreach(var cryptic in entries) 
            {
                SendCrypticEntry(cryptic, true, false);
                responses.Add(new CrypticResponse() { RawResponse = GDSCache.LastCrypticResponse.RawResponse, ResponseLines = GDSCache.LastCrypticResponse.ResponseLines, ErrorReturned = GDSCache.LastCrypticResponse.ErrorReturned, LastEntrySent = GDSCache.LastCrypticResponse.LastEntrySent, SecurityToken = GDSCache.LastCrypticResponse.SecurityToken });
            }
            return responses;
        }

        /// <summary>
        /// Splits only on '\n', so a '\r' from "\r\n" line endings stays at the end of each line.
        /// An empty reply yields a single empty line.
        /// </summary>
        private static Dictionary<int, string> ConstructDictionary(string actualResp)
        {
            var dict = new Dictionary<int, string>();
            var respArray = actualResp.Split('\n');
            for (int i = 0; i < respArray.Count(); i++)
            {
                dict.Add(i, respArray[i]);
            }
            return dict;
        }

        /// <summary>
        /// Executes the cleanup functionality
        /// </summary>
        public static void CleanUp()
        {
            // Sign out of the current session if we hold a security token
            if (!string.IsNullOrEmpty(_securityToken))
            {
                // SecurityToken is read here rather than _securityToken, so this check must stay
                // in front to avoid creating a session just to close it.
                SendStructuredEntry(string.Format(XMLQueriesStandard.SessionClose, SecurityToken, Credentials.APIMainID,
                                             DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")));
                // Cleared even if closing failed, so the next use starts a fresh session.
                SecurityToken = string.Empty;
            }
        }
    }
}
