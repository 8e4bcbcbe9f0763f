/*
 * Sends structured and cryptic entries to Amadeus and leaves each outcome in
 * GDSCache.LastStructuredResponse or GDSCache.LastCrypticResponse, logging it when transaction
 * logging is on. The public senders return without touching the cache when no credentials are set;
 * otherwise they clear the cache and hand the message to Send. Send puts the message in its
 * version's namespace, wraps it in an envelope whose header comes from Header, posts it, and gives
 * back the body's reply without namespaces. Session id, sequence number and token are static and
 * shared by every caller; Send sets them from each reply, Header reads them, and CleanUp resets
 * them.
 */
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms
{
    /// <summary>
    /// Speaks SOAP to Amadeus Web Services. One stateful session is held for the whole process: it
    /// is opened by the first message (with the WS-Security sign-in of the credentials) and closed
    /// by CleanUp. Each message goes out under the version that Credentials.AmadeusTransVers gives
    /// for its name, and its reply is stored without namespaces, as the readers expect.
    /// </summary>
    public class WebServicesAPI
    {
        /// <summary>
        /// The SOAP 1.1 envelope namespace; Send also finds the reply's Body under it.
        /// </summary>
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// Send reads SessionId, SequenceNumber and SecurityToken from a reply's Session header in
        /// this namespace, and Header writes them back under it.
        /// </summary>
        private static readonly XNamespace Session = "http://xml.amadeus.com/2010/06/Session_v3";
        private static readonly XNamespace Addressing = "http://www.w3.org/2005/08/addressing";
        /// <summary>
        /// WS-Security namespace for the UsernameToken sign-in; Created is written under the
        /// utility namespace below.
        /// </summary>
        private static readonly XNamespace Security = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Utility = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private static readonly XNamespace HostedUser = "http://xml.amadeus.com/2010/06/Security_v1";

        /// <summary>
        /// An empty id means no session is open, so Header signs in again on the next message.
        /// </summary>
        private static string _sessionId = string.Empty;
        private static string _securityToken = string.Empty;
        /// <summary>
        /// The sequence number from the last reply; Header sends this plus one.
        /// </summary>
        private static int _sequenceNumber;

        /// <summary>
        /// Must be set before any message is sent; Send and Header read it without a null check.
        /// </summary>
        public static APICredentials Credentials { get; set; }

        /// <summary>
        /// Where messages go instead of the credentials' address (017 sets the production one): the
        /// AmadeusWebServicesURL setting, or a test's own.
        /// </summary>
        public static string WebServicesURL { get; set; } = ConfigurationManager.AppSettings["AmadeusWebServicesURL"];

        /// <summary>
        /// The ?? operator only replaces null, so an empty WebServicesURL is still used and the
        /// credentials' address is then ignored.
        /// </summary>
        private static string EndpointURL => WebServicesURL ?? Credentials.WebServicesURLOverride;

        public static void SendStructuredEntry(string query)
        {
            if (Credentials == null || string.IsNullOrEmpty(Credentials.APIMainID))
            {
                // Nothing is sent and the cache keeps its previous reply.
                return;
            }

            // Cleared first so no part of an earlier reply survives this entry.
            GDSCache.LastStructuredResponse.Clear();
            try
            {
                GDSCache.LastStructuredResponse.LastEntrySent = query;
                // The query must be the bare message element, named as in AmadeusTransVers;
                // malformed XML fails in XElement.Parse and ends in the catch like a host error.
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(Send(XElement.Parse(query)));
                GDSCache.LastStructuredResponse.ErrorReturned = false;
            }
            catch (Exception ex)
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.ErrorMessages = new List<string>() { ex.Message };
                // The failure is kept as an Error document so readers and the log always get XML.
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", ex.Message), new XElement("StackTrace", ex.StackTrace)));
            }
            finally
            {
                // Set in finally, so a failed entry still records the token of the last known
                // session.
                GDSCache.LastStructuredResponse.SecurityToken = _securityToken;
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.Structured, query, GDSCache.LastStructuredResponse.RawResponse);
                }
            }
        }

        /// <summary>
        /// Sends the entry as Command_Cryptic. With autoMoveDown, "MD" is sent while the display
        /// ends in the ")>" continuation prompt and the pages are joined.
        /// </summary>
        public static void SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
        {
            if (Credentials == null || string.IsNullOrEmpty(Credentials.APIMainID))
            {
                return;
            }

            GDSCache.LastCrypticResponse.Clear();
            try
            {
                GDSCache.LastCrypticResponse.LastEntrySent = cryptic;
                // With transmit false nothing is sent; only the entry is recorded after the clear.
                if (transmit)
                {
                    string screen = SendCryptic(cryptic);
                    var pages = new StringBuilder(screen);
                    // Each page ending in ")>" triggers one more "MD": three pages, the first two
                    // ending in the prompt, send two MD entries and are joined by "\n".
                    while (autoMoveDown && screen.TrimEnd().EndsWith(")>"))
                    {
                        screen = SendCryptic("MD");
                        pages.Append("\n").Append(screen);
                    }

                    GDSCache.LastCrypticResponse.RawResponse = pages.ToString();
                    GDSCache.LastCrypticResponse.ResponseLines = ConstructDictionary(pages.ToString());
                    GDSCache.LastCrypticResponse.ErrorReturned = false;
                }
            }
            catch (Exception ex)
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                GDSCache.LastCrypticResponse.RawResponse = ex.Message;
                GDSCache.LastCrypticResponse.ResponseLines = new Dictionary<int, string>() { { 0, ex.Message } };
            }
            finally
            {
                GDSCache.LastCrypticResponse.SecurityToken = _securityToken;
                if (GDSConnector.TransactionLoggingOn)
                {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.SendingSingle, cryptic, GDSCache.LastCrypticResponse.RawResponse);
                }
            }
        }

        /// <summary>
        /// Entries go one at a time in list order without auto move-down; a failing entry does not
        /// stop the rest.
        /// </summary>
        public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            List<CrypticResponse> responses = new List<CrypticResponse>();
            foreach (var entry in entries)
            {
                SendCrypticEntry(entry, true, false);
                // Each result is copied out of the cache at once because the next entry clears it.
                responses.Add(new CrypticResponse() { RawResponse = GDSCache.LastCrypticResponse.RawResponse, ResponseLines = GDSCache.LastCrypticResponse.ResponseLines, ErrorReturned = GDSCache.LastCrypticResponse.ErrorReturned, LastEntrySent = entry, SecurityToken = _securityToken });
            }
            return responses;
        }

        /// <summary>
        /// Signs the session out when one is open; the next message opens a new one.
        /// </summary>
        public static void CleanUp()
        {
            try
            {
                if (!string.IsNullOrEmpty(_sessionId))
                {
                    // The sign-out goes with the End status; AmadeusTransVers needs a version for
                    // Security_SignOut, or Send throws and the catch records it.
                    Send(new XElement("Security_SignOut"), true);
                }
            }
            catch (Exception ex)
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", ex.Message)));
            }
            finally
            {
                // Reset even when the sign-out fails, so the next message always opens a new
                // session.
                _sessionId = string.Empty;
                _securityToken = string.Empty;
                _sequenceNumber = 0;
            }
        }

        private static string SendCryptic(string entry)
        {
            var reply = Send(new XElement("Command_Cryptic",
                new XElement("messageAction", new XElement("messageFunctionDetails", new XElement("messageFunction", "M"))),
                new XElement("longTextString", new XElement("textStringDetails", entry))));
            // The screen is the first textStringDetails of the reply, or empty when there is none;
            // plain names work because Send strips namespaces.
            return reply.Descendants("textStringDetails").FirstOrDefault()?.Value ?? string.Empty;
        }

        /// <summary>
        /// Posts one message in a SOAP envelope and gives the body's reply without namespaces. A
        /// SOAP fault is thrown with its fault string.
        /// </summary>
        private static XElement Send(XElement message, bool endSession = false)
        {
            string name = message.Name.LocalName;
            // The version is looked up by the message's local name; a name missing from
            // AmadeusTransVers throws before anything is sent.
            if (!Credentials.AmadeusTransVers.TryGetValue(name, out string version))
            {
                throw new Exception($"No Amadeus message version is set for {name}");
            }

            XNamespace messageNamespace = "http://xml.amadeus.com/" + version;
            // Every element, nested ones included, is moved into the version's namespace; the
            // caller's element is renamed in place.
            foreach (var element in message.DescendantsAndSelf())
            {
                element.Name = messageNamespace + element.Name.LocalName;
            }

            // SOAPAction and the Action header use the same version under a second prefix.
            string action = "http://webservices.amadeus.com/" + version;
            var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap),
                new XElement(Soap + "Header", Header(action, endSession)),
                new XElement(Soap + "Body", message)));

            // A new request is built for every message; only the static session fields carry over.
            var request = (HttpWebRequest)WebRequest.Create(EndpointURL);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", action);
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            XDocument reply;
            try
            {
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    reply = XDocument.Load(stream);
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    string text = reader.ReadToEnd();
                    throw new Exception(text.Contains("faultstring") ? XDocument.Parse(text).Descendants("faultstring").First().Value : ex.Message, ex);
                }
            }

            var session = reply.Descendants(Session + "Session").FirstOrDefault();
            // Stored only for sessioned credentials; the host's values replace the old ones, so
            // the next Header continues from the host's sequence number, and a missing number
            // reads as 0.
            if (session != null && Credentials.Sessioned)
            {
                _sessionId = session.Element(Session + "SessionId")?.Value ?? string.Empty;
                _sequenceNumber = Convert.ToInt32(session.Element(Session + "SequenceNumber")?.Value ?? "0");
                _securityToken = session.Element(Session + "SecurityToken")?.Value ?? string.Empty;
            }

            // The first child of Body is the reply message itself.
            return WithoutNamespaces(reply.Root.Element(Soap + "Body").Elements().First());
        }

        /// <summary>
        /// A new session signs in with the credentials (WS-Security password digest and the hosted
        /// user's office and duty code); a running one carries on with its id, next sequence number
        /// and token.
        /// </summary>
        private static IEnumerable<XElement> Header(string action, bool endSession)
        {
            // A new MessageID on every message.
            yield return new XElement(Addressing + "MessageID", Guid.NewGuid().ToString());
            yield return new XElement(Addressing + "Action", action);
            yield return new XElement(Addressing + "To", EndpointURL);

            // A running session carries on without a new sign-in; endSession only changes the
            // status to End.
            if (Credentials.Sessioned && !string.IsNullOrEmpty(_sessionId))
            {
                // If the last reply gave sequence number 3, this message sends 4.
                yield return new XElement(Session + "Session", new XAttribute("TransactionStatusCode", endSession ? "End" : "InSeries"),
                    new XElement(Session + "SessionId", _sessionId),
                    new XElement(Session + "SequenceNumber", _sequenceNumber + 1),
                    new XElement(Session + "SecurityToken", _securityToken));
                yield break;
            }

            // No session yet: sessioned credentials ask for one with Start; unsessioned
            // credentials send no Session header and sign in on every message.
            if (Credentials.Sessioned)
            {
                yield return new XElement(Session + "Session", new XAttribute("TransactionStatusCode", "Start"));
            }

            // The nonce is the 16 bytes of a new Guid, sent base64 encoded beside the digest.
            byte[] nonce = Guid.NewGuid().ToByteArray();
            // Creation time in UTC with milliseconds; it goes into the digest and is also sent as
            // Created, so both must be the same string.
            string created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            byte[] digest;
            using (var sha1 = SHA1.Create())
            {
                byte[] passwordHash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Credentials.Password ?? string.Empty));
                // Digest = SHA-1(nonce + created + SHA-1(password)); the password itself never
                // leaves, and a null password is hashed as empty text.
                digest = sha1.ComputeHash(nonce.Concat(Encoding.UTF8.GetBytes(created)).Concat(passwordHash).ToArray());
            }

            yield return new XElement(Security + "Security",
                new XElement(Security + "UsernameToken",
                    new XElement(Security + "Username", Credentials.Username),
                    new XElement(Security + "Nonce", new XAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"), Convert.ToBase64String(nonce)),
                    new XElement(Security + "Password", new XAttribute("Type", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"), Convert.ToBase64String(digest)),
                    new XElement(Utility + "Created", created)));
            // The office comes from GDSPCCOverride and the duty code from AmadeusDutyCode.
            yield return new XElement(HostedUser + "AMA_SecurityHostedUser",
                new XElement(HostedUser + "UserID", new XAttribute("AgentDutyCode", Credentials.AmadeusDutyCode), new XAttribute("RequestorType", "U"),
                    new XAttribute("PseudoCityCode", Credentials.GDSPCCOverride), new XAttribute("POS_Type", "1")));
        }

        private static XElement WithoutNamespaces(XElement element)
        {
            // Builds a copy with local names only, drops namespace declarations, renames other
            // attributes to their local names, and keeps text and other nodes as they are.
            return new XElement(element.Name.LocalName,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new XAttribute(a.Name.LocalName, a.Value)),
                element.Nodes().Select(n => n is XElement child ? WithoutNamespaces(child) : n));
        }

        /// <summary>
        /// Lines keyed from 0 in reply order; bare ")>" prompts are left out.
        /// </summary>
        private static Dictionary<int, string> ConstructDictionary(string response)
        {
            var lines = new Dictionary<int, string>();
            // "\r" is trimmed before comparing, so prompt lines ending in "\r\n" are dropped too.
            foreach (string line in response.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l != ")>"))
            {
                // Keys follow the count, so they have no gaps: "A\n)>\nB" gives 0 "A" and 1 "B".
                lines.Add(lines.Count, line);
            }
            return lines;
        }
    }
}
