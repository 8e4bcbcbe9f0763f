/*
 * Sends every GDS request over one of two static links, WebServicesAPI or DesktopAPISignalR, and
 * picks the link on each call from the static WebServicesModeOn flag, which all callers share.
 * Some operations exist only on the desktop link; in web services mode they return an empty value,
 * false, or nothing, and send nothing. Dispose only calls CleanUp, so disposing any instance tears
 * down the shared link for every caller.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms;
using Pelvirio.ApplicationFramework.Models.GDS;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO
{
    public class GDSConnector : IDisposable
    {
        public static bool WebServicesModeOn { get; set; }
        public static bool TransactionLoggingOn { get; set; }

        public static string RequestService(string requestName, string args)
        {
            // Web services mode returns an empty string rather than null, so callers cannot tell
            // it apart from an empty desktop reply.
            if (WebServicesModeOn) return string.Empty;

            return DesktopAPISignalR.RequestService(requestName, args);
        }

        public static void SendStructuredEntry(string query)
        {

            if (WebServicesModeOn)
                WebServicesAPI.SendStructuredEntry(query);
            else
                DesktopAPISignalR.SendStructuredEntry(query);
        }

        public static void SendCrypticEntryToScreen(string cryptic, bool transmit)
        {
            // The web link always gets true as its third argument here, whereas SendCrypticEntry
            // passes autoMoveDown in that position.
            if (WebServicesModeOn)
                WebServicesAPI.SendCrypticEntry(cryptic, transmit, true);
            else
                DesktopAPISignalR.SendCrypticEntryToScreen(cryptic, transmit);
        }

        /// <summary>
        /// One form for every caller: a bare entry is transmitted without paging. Both links give
        /// the whole reply of the entry and keep the agent's display, so ignoreMore, makeVisible
        /// and flushSynchroniousResponse change nothing.
        /// </summary>
        public static void SendCrypticEntry(string cryptic, bool transmit = true, bool autoMoveDown = false, bool ignoreMore = false, bool makeVisible = false, bool flushSynchroniousResponse = false)
        {
            if (WebServicesModeOn)
                WebServicesAPI.SendCrypticEntry(cryptic, transmit, autoMoveDown);
            else
                DesktopAPISignalR.SendCrypticEntry(cryptic, transmit, autoMoveDown);
        }

        public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            if (WebServicesModeOn)
                return WebServicesAPI.SendCrypticEntries(entries);

            return DesktopAPISignalR.SendCrypticEntries(entries);

        }

        /// <summary>
        /// Returns nothing in either mode; in web services mode the request is dropped.
        /// </summary>
        public static void GetFullCrypticCapture(string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand)
        {
            if (WebServicesModeOn) return;

            DesktopAPISignalR.GetFullCrypticCapture(command, lastPageIndicator, sendAsHidden, nextPageIndicator,
                scrollingCommand);
        }

        public static bool EmulateOID(string OID, bool PassRecloc, string TaskType, string ContentName = null, bool LaunchScript = false)
        {
            // Returns false in web services mode without trying the switch, so callers cannot tell
            // that case apart from a false result from the desktop link.
            if (WebServicesModeOn) return false;

            return DesktopAPISignalR.SwitchToOfficeID(OID, PassRecloc, TaskType, ContentName, LaunchScript);
        }

        public static void CleanUp()
        {
            if (WebServicesModeOn)
                WebServicesAPI.CleanUp();
            else
                DesktopAPISignalR.CleanUp();
        }

        public void Dispose()
        {
            CleanUp();
        }
    }
}
