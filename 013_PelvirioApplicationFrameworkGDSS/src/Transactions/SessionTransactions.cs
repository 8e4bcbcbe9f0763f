/*
 * Answers session queries for the Sabre connection, whose host code is 1S. Session and area
 * details come from the BBSESSION and *S* cryptic responses, parsed with regexes from
 * configuration. Parsing BBSESSION also overwrites GDSConnector.IPCC, which later structured
 * requests send. Sign-on and sign-off throw NotSupportedException, and UseTestSystem is derived
 * once from the security token unless it is set.
 */
using System;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS.Session;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions
{
    public class SessionTransactions : ISessionTransactions
    {
        private bool? _useTestSystem;
        public bool EmulateGDSID(string agentSign, string password, string gdsID, string amadeusSubType)
        {
            // Only gdsID is sent. A raw response starting with ¥ counts as failure.
            GDSConnector.SendCrypticEntry("AAA" + gdsID);
            return (!GDSCache.LastCrypticResponse.RawResponse.StartsWith("¥"));
        }
        public bool SignOn(string agentSign, string password)
        {
            throw new System.NotSupportedException();
        }
        public bool SignOnIfRequired(string agentSign, string password)
        {
            throw new System.NotSupportedException();
        }
        public bool SignOff()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// A Galileo setting: kept, not used here.
        /// </summary>
        public bool UseGalileoUTADAA { get; set; }

        public bool UseTestSystem
        {
            get
            {
                // The first get stores whether the token contains /CRT.; a value set earlier skips
                // that check, and later token changes are not seen.
                if (!_useTestSystem.HasValue)
                {
                    _useTestSystem = GDSConnector.SecurityToken.Contains("/CRT.");
                }
                return _useTestSystem.Value;
            }
            set
            {
                _useTestSystem = value;
            }
        }

        public SessionInfo GetGDSSessionInfo()
        {
            
            try
            {
                SessionInfo returnValue = this.GetSessionInfo();
                GeneralInfoTransactions generalInfoTransactions = new();
                returnValue.GenPNRInfo = generalInfoTransactions.GetGeneralInfo();
                generalInfoTransactions = null;
                // An office ID equal to the literal xxxx is replaced with the session's
                // CurrentPCC.
                if (returnValue.GenPNRInfo.PNROfficeID == "xxxx")
                {
                    returnValue.GenPNRInfo.PNROfficeID = returnValue.CurrentPCC;
                }
                return returnValue;
            }
            catch (Exception exception)
            {
                // Any failure, including one in the host entry, comes back as a SessionInfo
                // flagged with SessionError instead of an exception.
                return new SessionInfo() { SessionError = true, SessionErrorDetails = ExceptionParser.GetInnerException(exception) };
            }
        }

        public SessionInfo GetGDSSessionInfo(string connectionName)
        {
            // connectionName is ignored; every call uses the single Sabre connection.
            return GetGDSSessionInfo();
        }

        private SessionInfo GetSessionInfo()
        {
            SessionInfo returnValue = new() { HostGDS = "1S" };
            // The booking cache is initialised before the host entry is sent.
            GDSCache.InitialiseGDSPNR();
            if (!GDSConnector.WebServicesModeOn)
            {
                GDSConnector.SendCrypticEntry("BBSESSION");
                // Every match is applied in order, so when a group appears in several lines the
                // last one wins.
                MatchCollection matches = Regex.Matches(GDSCache.LastCrypticResponse.RawResponse, ZENMETRAConfigHelper.RegExFromSOA("Sabre_BBSession"), RegexOptions.Multiline);
                foreach (Match matchItem in matches)
                {
                    if (matchItem.Groups["UserId"].Success)
                    {
                        returnValue.UserID = matchItem.Groups["UserId"].Value;
                    }
                    if (matchItem.Groups["LNIATA"].Success)
                    {
                        returnValue.TerminalID = matchItem.Groups["LNIATA"].Value;
                    }
                    if (matchItem.Groups["CurrentPCC"].Success)
                    {
                        returnValue.EmulatePCC = matchItem.Groups["CurrentPCC"].Value;
                        // CurrentPCC is copied into GDSConnector.IPCC, so later requests that pass
                        // IPCC use this PCC.
                        GDSConnector.IPCC = matchItem.Groups["CurrentPCC"].Value;
                    }
                    if (matchItem.Groups["HomePCC"].Success)
                    {
                        returnValue.AgencyPCC = matchItem.Groups["HomePCC"].Value;
                    }
                    if (matchItem.Groups["AgentSign"].Success)
                    {
                        returnValue.UserAlias = matchItem.Groups["AgentSign"].Value;
                    }
                }
                return returnValue;
            }
            else
            {
                // In web services mode no entry is sent, and only AgencyPCC is set, from the
                // request PCC.
                returnValue.AgencyPCC = GDSConnector.RequestPCC;
            }
            return returnValue;
        }
        #region Area stuff
        public List<AreaInfo> GetGDSAreaInfo()
        {
            List<AreaInfo> returnValue = new();
            // The first pass reads only the user ID and active area ID; the last match wins for
            // each.
            GDSConnector.SendCrypticEntry("BBSESSION", true, true);
            MatchCollection matches = Regex.Matches(GDSCache.LastCrypticResponse.RawResponse, ZENMETRAConfigHelper.RegExFromSOA("Sabre_BBSession"), RegexOptions.Multiline);
            string currentUser = string.Empty;
            string activeArea = string.Empty;
            foreach (Match matchItem in matches)
            {
                if (matchItem.Groups["UserId"].Success)
                {
                    currentUser = matchItem.Groups["UserId"].Value;
                }
                if (matchItem.Groups["ActiveArea"].Success)
                {
                    activeArea = matchItem.Groups["ActiveArea"].Value;
                }
            }
            GDSConnector.SendCrypticEntry("*S*", true, true);
            matches = Regex.Matches(GDSCache.LastCrypticResponse.RawResponse, ZENMETRAConfigHelper.RegExFromSOA("Sabre_AreaInfo"), RegexOptions.Multiline);
            foreach (Match matchItem in matches)
            {
                AreaInfo areaInfo = new() { HostGDS = "1S" };
                if (matchItem.Groups["AgentInitials"].Success)
                {
                    areaInfo.UserInitials = matchItem.Groups["AgentInitials"].Value;
                }
                if (matchItem.Groups["AreaID"].Success)
                {
                    areaInfo.AreaID = matchItem.Groups["AreaID"].Value;
                    // An area is active only if its ID equals the one from BBSESSION; an area
                    // without a captured ID stays inactive.
                    areaInfo.CurrentActive = areaInfo.AreaID == activeArea;
                }
                // Any non-empty InUse capture marks the area as having an open booking.
                if (matchItem.Groups["InUse"].Success && !string.IsNullOrEmpty(matchItem.Groups["InUse"].Value))
                {
                    areaInfo.IsPNROpen = true;
                }
                // Every area gets the same user ID from the first pass.
                areaInfo.UserID = currentUser;
                returnValue.Add(areaInfo);
            }
            return returnValue;
        }
        #endregion
        public string GetPelvirioSOAIDForToolbar()
        {
            // Runs the full GetSessionInfo, including its host entry and IPCC update, and returns
            // only PelvirioSOAID.
            return GetSessionInfo().PelvirioSOAID;
        }

        public void SetConnectionName(string connectionName)
        {
            //do nothing dummy it's Sabre
        }
    }

}
