/*
 * Sends structured XML and terminal entries to a web service through an XmlSelect client built on
 * first use with Basic credentials from Credentials, writing outcomes into GDSCache. Both send
 * methods return without touching the cache when Credentials or its APIMainID is missing. In
 * sessioned mode one security token is opened on first use and reused until CleanUp ends it.
 * Otherwise structured queries are sent without a session, and each terminal entry opens and ends
 * its own session.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Galileo.TravelportGWS;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.GDS;


namespace Pelvirio.ApplicationFramework.GDS.Galileo.Comms
{
	public class WebServicesAPI
	{
		#region Public Static Properties

		public static APICredentials Credentials { get; set; }

		/// <summary>
		/// Built once: the URL is replaced by WebServicesURLOverride when that is non-empty, and a
		/// Basic credential is registered for the final URL with PreAuthenticate set. Credentials
		/// is read without a null check, so Credentials must be set before this is first reached.
		/// </summary>
		private static XmlSelect GalWS
		{
			get
			{
				if (_galWS == null)
				{
					_galWS = new XmlSelect();
					if (!string.IsNullOrEmpty(Credentials.WebServicesURLOverride))
					{
						_galWS.Url = Credentials.WebServicesURLOverride;
					}
					NetworkCredential myCreds = new NetworkCredential(Credentials.Username, Credentials.Password);
					CredentialCache myCrdCache = new CredentialCache();
					myCrdCache.Add(new Uri(_galWS.Url), "Basic", myCreds);
					_galWS.Credentials = myCrdCache;
					_galWS.PreAuthenticate = true;
				}
				return _galWS;
			}
		}

		/// <summary>
		/// Reading this begins a session when the stored token is empty and caches the token;
		/// setting it to string.Empty makes the next read begin a new session.
		/// </summary>
		private static string SecurityToken
		{
			get
			{
				if (string.IsNullOrEmpty(_securityToken))
				{
					_securityToken = GalWS.BeginSession(Credentials.APIMainID);
				}
				return _securityToken;
			}
            set { _securityToken = value; }
		}

		#endregion

		#region Public Static Methods

		public static void SendStructuredEntry(string query)
		{
			if (Credentials == null || string.IsNullOrEmpty(Credentials.APIMainID))
			{
				return;
			}

			GDSCache.LastStructuredResponse.Clear();
            XmlElement result = null;
			try
			{

                GDSCache.LastStructuredResponse.LastEntrySent = query;
                var xEntry = new XmlDocument();
                xEntry.LoadXml(query);
                var xAuth = new XmlDocument();
                // The same empty element is passed as the third argument to both submit calls.
                xAuth.LoadXml(@"<_/>");

                if (Credentials.Sessioned)
                {
                    result = GalWS.SubmitXmlOnSession(SecurityToken, xEntry.DocumentElement, xAuth.DocumentElement);
                }
                else
                {
                    result = GalWS.SubmitXml(Credentials.APIMainID, xEntry.DocumentElement, xAuth.DocumentElement);
                }
                // The reply element's OuterXml is reparsed so the cache holds an XDocument, the
                // same form as the error document.
                GDSCache.LastStructuredResponse.RawResponse = XDocument.Parse(result.OuterXml);
				GDSCache.LastStructuredResponse.ErrorReturned = false;
            }
			catch (Exception ex)
			{
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", ex.Message), new XElement("StackTrace", ex.StackTrace)));
			}
            finally
            {
                // The field is read directly rather than through SecurityToken, so recording the
                // token never opens a session.
                GDSCache.LastStructuredResponse.SecurityToken = _securityToken;
            }

            return;
		}
		public static void SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
		{
			if (Credentials == null || string.IsNullOrEmpty(Credentials.APIMainID))
			{
				return;
			}

			// clear last cryptic response
			GDSCache.LastCrypticResponse.Clear();
			try
			{
				// save request
                GDSCache.LastCrypticResponse.LastEntrySent = cryptic;

				// Terminal entries need a session: the sessioned mode's own, otherwise one opened for
				// this entry and ended after it. Without transmit nothing is sent.
				if (transmit)
				{
					string token = Credentials.Sessioned ? SecurityToken : GalWS.BeginSession(Credentials.APIMainID);
					try
					{
						string result = GalWS.SubmitTerminalTransaction(token, cryptic, string.Empty);

						GDSCache.LastCrypticResponse.RawResponse = result;
						GDSCache.LastCrypticResponse.ResponseLines = ConstructDictionary(result);
						GDSCache.LastCrypticResponse.ErrorReturned = false;
					}
					finally
					{
						// Ending the per-entry session in an inner finally closes it even when the
						// submit throws; the outer catch then records the error.
						if (!Credentials.Sessioned)
						{
							GalWS.EndSession(token);
						}
					}
				}
			}
            catch (Exception ex)
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                GDSCache.LastCrypticResponse.RawResponse = ex.Message;
				GDSCache.LastCrypticResponse.ResponseLines = new Dictionary<int, string> { { 0, ex.Message } };
			}
			finally
			{
                GDSCache.LastCrypticResponse.SecurityToken = _securityToken;
			}
		}

		/// <summary>
		/// Each cache state is copied into a new CrypticResponse before the next send clears it;
		/// ConnectionNameUsed is not copied here.
		/// </summary>
		public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
		{
			List<CrypticResponse> result = new List<CrypticResponse>();
			foreach (string cryptic in entries)
			{
				SendCrypticEntry(cryptic, true, false);
				result.Add(new CrypticResponse() { RawResponse = GDSCache.LastCrypticResponse.RawResponse, ResponseLines = GDSCache.LastCrypticResponse.ResponseLines, ErrorReturned = GDSCache.LastCrypticResponse.ErrorReturned, LastEntrySent = GDSCache.LastCrypticResponse.LastEntrySent, SecurityToken = GDSCache.LastCrypticResponse.SecurityToken });
			}

			return result;
		}

		/// <summary>
		/// Splits the raw reply with StringUtils.SplitMultiParts(response, 64) and numbers the
		/// parts from 0, so three parts become keys 0, 1 and 2.
		/// </summary>
		private static Dictionary<int, string> ConstructDictionary(string response)
		{
			Dictionary<int, string> lines = new Dictionary<int, string>();
			List<string> splitLines = Pelvirio.ApplicationFramework.Shared.Helpers.StringUtils.SplitMultiParts(response, 64);
			int index = 0;
			foreach (string line in splitLines)
			{
				lines.Add(index, line);
				index++;
			}
            return lines;
		}

		#region Private Static Fields
		private static string _securityToken = string.Empty;
		private static XmlSelect _galWS;
        #endregion

        #endregion

		/// <summary>
		/// Ends the shared session only in sessioned mode with a stored token; because the token is
		/// non-empty, the SecurityToken read returns it without beginning a new session. Errors are
		/// recorded in LastStructuredResponse. The finally block clears the token and the client,
		/// so the next send rebuilds the client from the current Credentials.
		/// </summary>
		public static void CleanUp()
		{
			try
			{
				// close session
                if (Credentials.Sessioned && !string.IsNullOrEmpty(_securityToken))
                {
                    GalWS.EndSession(SecurityToken);
                }
            }
			catch (Exception ex)
            {
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", ex.Message), new XElement("StackTrace", ex.StackTrace)));
                GDSCache.LastStructuredResponse.ErrorReturned = true;
            }
			finally
			{

				SecurityToken = string.Empty;
				_galWS = null;
			}
		}
	}
}
