/*
 * Handles the GDS session: signing on and off, emulating another pseudo city code, and reading
 * session and area details. Entries go through GDSConnector, and results are read from GDSCache's
 * last structured or cryptic response or from GDSCache.GDSPNR, which some methods reset or
 * initialise before reading. Session details come from the SessionInfo, GenPNRInfo and AAAAreaInfo
 * elements inside GDSPNR. The public GetGDSSessionInfo overloads turn any exception into a
 * SessionInfo with SessionError set. UseGalileoUTADAA is a view over the shared
 * GDSConnector.UseLatestDFL flag, which picks the request templates in the other transaction
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.Session;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions
{
    public class SessionTransactions : ISessionTransactions
    {
        public bool UseTestSystem { get; set; } = false;

        public bool UseGalileoUTADAA
        {
            // Reading this before the flag has ever been set throws, because .Value is read on a
            // null Nullable<bool>.
            get { return GDSConnector.UseLatestDFL.Value; }
            set { GDSConnector.UseLatestDFL = new Nullable<bool>(value); }
        }

        public bool EmulateGDSID(string agentSign, string password, string gdsID, string amadeusSubType)
        {
            // In web services mode the structured EmulatePCC request is used; otherwise a cryptic
            // SEM entry is sent.
            if (GDSConnector.WebServicesModeOn)
            {
                GDSConnector.SendStructuredEntry(string.Format(Resources.XMLQueriesStandard.EmulatePCC, gdsID));
                var secm = GDSCache.LastStructuredResponse.RawResponse.Descendants("SecurityMessage");
                if (secm.Any())
                {
                    // Only the first SecurityMessage is checked, and its text must contain
                    // PROCEED/ or RESTRICTED.
                    if (secm.First().Element("Text").Value.Contains("PROCEED/")
                        || secm.First().Element("Text").Value.Contains("RESTRICTED")
                        )
                        return true;
                    GDSCache.LastStructuredResponse.ErrorReturned = true;
                    return false;
                }
                else
                {
                    // A reply with no SecurityMessage is treated as a failed emulation.
                    GDSCache.LastStructuredResponse.ErrorReturned = true;
                    return false;
                }
            }
            GDSConnector.SendCrypticEntry($"SEM/{gdsID}/AG", true);
            var cr = GDSCache.LastCrypticResponse.ToString();
            // The cryptic path searches the whole response text for the same two words.
            if (cr.Contains("PROCEED/") || cr.Contains("RESTRICTED"))
            {
                return true;
            }
            else
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                return false;
            }
        }

        public bool SignOn(string agentSign, string password)
        {
            GDSConnector.ResetGDSKeyboard();
            // A null or empty password is sent as an empty string; any other password is
            // upper-cased first.
            var pass = string.IsNullOrEmpty(password) ? string.Empty : password.ToUpper();
            GDSConnector.SendStructuredEntry(string.Format(Resources.XMLQueriesStandard.SignOn, agentSign, pass));
            // A security message number of "0" means sign-on succeeded, and a missing
            // SecurityMessage counts as a failure.
            var num = GDSCache.LastStructuredResponse.RawResponse.Descendants("SecurityMessage").FirstOrDefault()?.Element("Num")?.Value;

            if (num == "0")
                return true;
            else
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                return false;
            }

        }

        public bool SignOnIfRequired(string agentSign, string password)
        {
            GDSCache.GDSPNR = null;
            GDSConnector.ResetGDSKeyboard();
            // A TransactionErrorCode in GDSPNR after the keyboard reset triggers SignOn; otherwise
            // nothing is sent and true is returned.
            if (GDSCache.GDSPNR.Descendants("TransactionErrorCode").Any())
            {
                return this.SignOn(agentSign, password);
            }
            else
            {
                return true;
            }
        }

        public bool SignOff()
        {
            GDSConnector.SendCrypticEntry("SOF", true);
            // Sign-off succeeds only if the raw cryptic text contains SIGN-OFF COMPLETE.
            if (GDSCache.LastCrypticResponse.RawResponse.Contains("SIGN-OFF COMPLETE"))
            {
                return true;
            }
            else
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                return false;
            }
        }

        public SessionInfo GetGDSSessionInfo()
        {
            try
            {
                // Passing null keeps the current connection name unchanged.
                return GetGDSSessionInfo(null);
            }
            catch (Exception ex)
            {
                return new SessionInfo() { SessionError = true, SessionErrorDetails = ExceptionParser.GetInnerException(ex) };
            }
        }

        public SessionInfo GetGDSSessionInfo(string connectionName)
        {
            try
            {
                var session = this.GetSessionInfo(connectionName);
                var gt = new BookingFile.GeneralInfoTransactions();
                // General booking information is added after the session read, using the GDSPNR
                // that GetSessionInfo initialised.
                session.GenPNRInfo = gt.GetGeneralInfo();
                gt = null;
                return session;
            }
            catch (Exception ex)
            {
                return new SessionInfo() { SessionError = true, SessionErrorDetails = ExceptionParser.GetInnerException(ex) };
            }
        }

        private SessionInfo GetSessionInfo(string connectionName)
        {
            // GDSPNR is initialised first, because every read below is taken from it.
            GDSCache.InitialiseGDSPNR();

            if (!string.IsNullOrEmpty(connectionName))
            {
                this.SetConnectionName(connectionName);
            }

            // Error code 8222 returns early with AgencyPCC "QSB" and SessionError set, before any
            // SessionInfo element is read.
            if (GDSCache.GDSPNR.Descendants("TransactionErrorCode").Descendants("Code").Where(ec=>ec.Value =="8222").Any())
            {
                return new SessionInfo()
                {
                    AgencyPCC = "QSB",
                    SessionError = true
                };
            }

            // FirstOrDefault followed by Element throws a NullReferenceException when SessionInfo
            // is missing; the public overloads catch it.
            var hostGDS = GDSCache.GDSPNR.Descendants("SessionInfo").FirstOrDefault().Element("AreaInfoResp").Element("Sys").Value;

            var genpnr = GDSCache.GDSPNR.Descendants("GenPNRInfo").FirstOrDefault();
            // The active area is the first AAAAreaInfo whose ActiveInd is "Y".
            var area = GDSCache.GDSPNR.Descendants("SessionInfo").FirstOrDefault()
                .Element("AreaInfoResp")
                .Element("AAAAreaAry")
                .Descendants("AAAAreaInfo").Where(sie => sie.Element("ActiveInd").Value == "Y").FirstOrDefault();

            var sessionInfo = new SessionInfo()
            {
                HostGDS = hostGDS,
                CurrentlyOnQueue = genpnr.Element("QInd").Value == "Y",
                TerminalID = "",
                UserID = area.Element("AgntID").Value,
                UserAlias = area.Element("AgntInitials")?.Value,
                IsGlobalRetrievedBooking = genpnr.Element("GlobInd").Value == "Y"
            };

            var agencyPCC =
                PseudoCityCode.GetPCC(genpnr.Element("CurAgncyPCC").Value);
            // If the active area's city is QSB, the agency is reported as "QSB" and the booking's
            // PCC becomes EmulatePCC; otherwise that PCC is the agency and EmulatePCC is empty.
            if (area.Element("AAACity").Value == "QSB")
            {
                sessionInfo.AgencyPCC = "QSB";
                sessionInfo.EmulatePCC = agencyPCC;
            }
            else
            {
                sessionInfo.AgencyPCC = agencyPCC;
                sessionInfo.EmulatePCC = string.Empty;
            }

            return sessionInfo;
        }

        /// <summary>
        /// Get GDS Area Info  - reads the PCC/Agent sign in info from the session
        /// </summary>
        /// <returns></returns>
        public List<AreaInfo> GetGDSAreaInfo()
        {
            var areas = new List<AreaInfo>();

            // GDSPNR is read as it stands, without being initialised, and First throws when no
            // AreaInfoResp exists.
            var AreaInfoResp = GDSCache.GDSPNR.Descendants("SessionInfo").Descendants("AreaInfoResp");
            var hostGDS = AreaInfoResp.First().Element("Sys").Value;

            // Every AAAAreaInfo produces one AreaInfo, and all of them take the host system from
            // the first AreaInfoResp.
            foreach (var s in AreaInfoResp.Descendants("AAAAreaInfo"))
            {
                var area = new AreaInfo()
                {
                    HostGDS = hostGDS,
                    CurrentActive = s.Element("ActiveInd").Value == "Y",
                    AreaID = s.Element("AAAArea").Value,
                    PNRName = s.Element("PNRName").Value,
                    IsPNROpen = (!string.IsNullOrEmpty(s.Element("PNRName").Value)),
                    AreaStatus = s.Element("ActiveInd").Value,
                    UserInitials = s.Element("AgntInitials")?.Value,
                    UserID = s.Element("AgntID").Value,
                    AAACity = s.Element("AAACity").Value
                };
                areas.Add(area);
            }

            return areas;
        }

        public string GetPelvirioSOAIDForToolbar()
        {
            // Runs the full GetSessionInfo read, including GDSPNR initialisation, but without the
            // exception guard used by GetGDSSessionInfo.
            return this.GetSessionInfo(null).PelvirioSOAID;
        }

        public void SetConnectionName(string connectionName)
        {
            // Writes a static setting, so the new connection name applies to every caller that
            // uses it.
            Comms.ConnectionName.GDSConnectionName = connectionName;
        }
    }
}
