using Pelvirio.ApplicationFramework.GDS.Sabre.Comms.Helpers;
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Comms
{
    /// <summary>
    /// The link to the agent's desktop workspace: the same requests as web services, sent to the
    /// workspace's local endpoint, which signs them with the agent's own session; and the agent's last
    /// screen and command.
    /// </summary>
    public class DesktopAPI
    {
        private static string _endpointURL;

        /// <summary>
        /// The workspace's local endpoint (setting DesktopEndpoint unless set here)
        /// </summary>
        public static string EndpointURL
        {
            get => _endpointURL ?? (_endpointURL = Properties.Settings.Default.DesktopEndpoint);
            set => _endpointURL = value;
        }

        public static string PCC { get; set; }

        /// <summary>
        /// The workspace holds the agent's session, so no token of its own is sent.
        /// </summary>
        public static string SecurityToken => string.Empty;

        /// <summary>
        /// The agent's last screen in the workspace
        /// </summary>
        public static string LastUserResponse => ReadWorkspace("screen");

        /// <summary>
        /// The agent's last command in the workspace
        /// </summary>
        public static string LastUserCommand => ReadWorkspace("command");

        private static string ReadWorkspace(string item)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString(EndpointURL.TrimEnd('/') + "/" + item);
        }

        public static void RequestRestService(string method, string serviceQueryString, string bodyAsJson)
        {
            GDSCache.LastStructuredResponse.Clear();
            GDSCache.LastStructuredResponse.LastEntrySent = serviceQueryString;
            string json = CommonAPI.CommonPostRestQuery(method, serviceQueryString, bodyAsJson, EndpointURL, SecurityToken);
            GDSCache.LastStructuredResponse.JSONResponse = json;
            GDSCache.LastStructuredResponse.RawResponse = JSONToXMLConverter.ConvertJSONStringtoXML(json);
        }

        public static void SendStructuredEntry(string query)
        {
            try
            {
                GDSCache.LastStructuredResponse.Clear();
                GDSCache.LastStructuredResponse.LastEntrySent = query;
                GDSCache.LastStructuredResponse.RawResponse = CommonAPI.CommonSendStructuredEntry(query, EndpointURL);
            }
            catch (Exception e)
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", e.Message)));
            }
            finally
            {
                CommonAPI.ValidateStructuredResponse();
            }
        }

        /// <summary>
        /// The workspace shows the reply on the agent's screen; nothing is read back.
        /// </summary>
        public static void SendCrypticEntryToScreen(string cryptic, bool transmit)
        {
            SendCrypticEntry(cryptic, transmit, false);
        }

        public static void SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
        {
            GDSCache.LastCrypticResponse.Clear();
            GDSCache.LastCrypticResponse.LastEntrySent = cryptic;
            try
            {
                var reply = CommonAPI.CommonSendStructuredEntry(
                    string.Format(XMLQueriesStandard.CrypticCommand, SecurityToken, PCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), cryptic), EndpointURL)
                    .Descendants(GDSCache.SNSCryptic + "Response").FirstOrDefault();
                if (reply == null)
                    throw new Exception("Cryptic Error");
                GDSCache.LastCrypticResponse.RawResponse = reply.Value;
                GDSCache.LastCrypticResponse.ResponseLines = reply.Value.Split('\n').Select((line, i) => new { line, i }).ToDictionary(l => l.i, l => l.line);
            }
            catch (Exception e)
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                GDSCache.LastCrypticResponse.RawResponse = e.Message;
                GDSCache.LastCrypticResponse.ResponseLines = new Dictionary<int, string> { { 0, e.Message } };
            }
        }

        public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            var responses = new List<CrypticResponse>();
            foreach (var cryptic in entries)
            {
                SendCrypticEntry(cryptic, true, false);
                responses.Add(new CrypticResponse() { RawResponse = GDSCache.LastCrypticResponse.RawResponse, ResponseLines = GDSCache.LastCrypticResponse.ResponseLines, ErrorReturned = GDSCache.LastCrypticResponse.ErrorReturned, LastEntrySent = GDSCache.LastCrypticResponse.LastEntrySent, SecurityToken = GDSCache.LastCrypticResponse.SecurityToken });
            }
            return responses;
        }

        /// <summary>
        /// The session is the workspace's own: nothing to close.
        /// </summary>
        public static void CleanUp()
        {
        }
    }
}
