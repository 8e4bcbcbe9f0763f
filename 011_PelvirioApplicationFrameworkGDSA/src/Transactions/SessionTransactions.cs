/*
 * Session operations for this connector. Sign-on and sign-off answer false, and office emulation
 * goes through GDSConnector.EmulateOID. Session info combines a user-management service call,
 * skipped in web-services mode, with the general booking info. Area info is parsed from the
 * cryptic "JD" display, and every result is labelled with host "1A".
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions
{
    using Pelvirio.ApplicationFramework.GDS.Transactions;
    using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile;
    using Pelvirio.ApplicationFramework.Models.GDS.Session;
    using Pelvirio.ApplicationFramework.Shared.Helpers;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using Pelvirio.ApplicationFramework.Shared;

    public class SessionTransactions : ISessionTransactions
    {
        public bool UseTestSystem { get; set; }

        /// <summary>
        /// The agent signs in at the hub's terminal (or through web services credentials), so the
        /// connector offers no sign-on or sign-off of its own and answers false, as it does for
        /// other requests its host does not offer. The Galileo-only setting has no effect here.
        /// </summary>
        public bool UseGalileoUTADAA { get; set; }

        public bool SignOn(string agentSign, string password)
        {
            return false;
        }

        public bool SignOnIfRequired(string agentSign, string password)
        {
            return false;
        }

        public bool SignOff()
        {
            return false;
        }

        /// <summary>
        /// Only gdsID and amadeusSubType are passed on; the agent sign and password are not.
        /// </summary>
        public bool EmulateGDSID(string agentSign, string password, string gdsID, string amadeusSubType)
        {
            try
            {
                return GDSConnector.EmulateOID(gdsID, true, amadeusSubType, null, false);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public SessionInfo GetGDSSessionInfo()
        {
            // HostGDS "1A" and an empty UserID remain when the service call is skipped or returns
            // nothing.
            SessionInfo sessionInfo = new SessionInfo() { HostGDS = "1A", UserID = string.Empty };
            GDSCache.InitialiseGDSPNR();
            if (!GDSConnector.WebServicesModeOn)
            {
                string requestMessage = "usermanagement.retrieveUser";
                var responseString = GDSConnector.RequestService(requestMessage, null);
                if (!string.IsNullOrEmpty(responseString))
                {
                    try
                    {
                        var json = JObject.Parse(responseString);
                        // In guest mode the office comes from ACTIVE_OFFICE_ID rather than
                        // OFFICE_ID. Those two reads have no null check, so a missing key throws,
                        // and the exception is logged and rethrown below. The other fields simply
                        // become null when absent.
                        var isGuestMode = json["IS_GUEST_MODE"]?.ToString()?.ToLower() == "true";
                        sessionInfo.AgencyPCC = isGuestMode ? json["ACTIVE_OFFICE_ID"].ToString() : json["OFFICE_ID"].ToString();
                        sessionInfo.UserID = json["AGENT_SIGN"]?.ToString();
                        sessionInfo.UserAlias = json["USER_ALIAS"]?.ToString();
                        sessionInfo.UserFirstName = json["FIRST_NAME"]?.ToString();
                        sessionInfo.UserLastName = json["LAST_NAME"]?.ToString();
                        sessionInfo.TerminalID = string.Empty;

                        if (GDSConnector.TransactionLoggingOn)
                            FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.SessionTransaction, requestMessage, responseString);
                    }
                    catch (System.Exception ex)
                    {
                        if (GDSConnector.TransactionLoggingOn)
                            FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.SessionTransaction, requestMessage, responseString, ex);
                        // A bare throw keeps the original stack trace for the caller.
                        throw;
                    }
                }
            }

            // General booking info is read in both modes, from the cache reinitialised above.
            GeneralInfoTransactions sactions = new GeneralInfoTransactions();
            sessionInfo.GenPNRInfo = sactions.GetGeneralInfo();

            sactions = null;

            return sessionInfo;
        }

        /// <summary>
        /// The connection name is ignored, and the result is the same as the parameterless
        /// overload.
        /// </summary>
        public SessionInfo GetGDSSessionInfo(string connectionName)
        {
            return GetGDSSessionInfo();
        }

        public List<AreaInfo> GetGDSAreaInfo()
        {
            List<AreaInfo> areaData = new List<Models.GDS.Session.AreaInfo>();
            GDSConnector.SendCrypticEntry("JD", true, false);
            // Each regex match describes one area. CurrentActive is set when the InUse capture
            // equals "IN".
            foreach (System.Text.RegularExpressions.Match matches in System.Text.RegularExpressions.Regex.Matches(GDSCache.LastCrypticResponse.RawResponse, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_AreaInfo"), System.Text.RegularExpressions.RegexOptions.Multiline))
            {
                areaData.Add(new Models.GDS.Session.AreaInfo() { HostGDS = "1A", AreaID = matches.Groups["Area"].Value, CurrentActive = matches.Groups["InUse"].Value == "IN", AreaStatus = matches.Groups["Status"].Value, PNRName = matches.Groups["Name"].Value });
            }
            return areaData;
        }

        public string GetPelvirioSOAIDForToolbar()
        {
            // Runs the full session query, including the service call and the general info read,
            // to return this one value.
            return GetGDSSessionInfo().PelvirioSOAID;
        }

        /// <summary>
        /// Connection names have no effect in this connector.
        /// </summary>
        public void SetConnectionName(string connectionName)
        {
        }
    }
}
