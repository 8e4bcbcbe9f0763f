using Pelvirio.ApplicationFramework.GDS.Sabre.Comms;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Sabre
{
    // @Connector GDSConnector
    // @Description Connector class to allow the choosing between Desktop/WebServices for GDS Interaction
    public class GDSConnector : IDisposable
    {
        /// <summary>
        /// Flags whether or not to use the webservices or desktop apis
        /// </summary>
        public static bool WebServicesModeOn { get; set; }

        /// <summary>
        /// Determines if transaction logging is on or off
        /// </summary>
        public static bool TransactionLoggingOn { get; set; }

        /// <summary>
        /// Sends a request via the rest service
        /// </summary>
        /// <param name="method"></param>
        /// <param name="serviceQueryString"></param>
        /// <param name="bodyAsJson"></param>
        public static void SendRestRequest(string method, string serviceQueryString, string bodyAsJson)
        {
            // Every call is routed by the current WebServicesModeOn value, so switching mode
            // between calls sends later requests over the other link.
            if (GDSConnector.WebServicesModeOn)
                WebServicesAPI.RequestRestService(method, serviceQueryString, bodyAsJson);
            else
                DesktopAPI.RequestRestService(method, serviceQueryString, bodyAsJson);
        }

        /// <summary>
        /// Sends a structured entry
        /// </summary>
        /// <param name="query"></param>
        public static void SendStructuredEntry(string query)
        {
            // Placeholders are substituted only when a {Token} marker is present. A query with
            // {IPCC} or {CurrentDateTime} but no {Token} is sent unchanged. The time here has no
            // trailing Z.
            if (query.Contains("{Token}"))
            {
                query = query.Replace("{Token}", GDSConnector.SecurityToken).Replace("{IPCC}", GDSConnector.IPCC).Replace("{CurrentDateTime}", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            }


            if (GDSConnector.WebServicesModeOn)
                WebServicesAPI.SendStructuredEntry(query);
            else
                DesktopAPI.SendStructuredEntry(query);
        }

        // @Method SendCrypticEntryToScreen
        // @Description Sends a cryptic entry to Sabre and disregards the response
        public static void SendCrypticEntryToScreen(string cryptic, bool transmit)
        {
            // In web services mode this reuses SendCrypticEntry with automatic move-down off. Only
            // the desktop link has a separate screen-only call.
            if (GDSConnector.WebServicesModeOn)
                WebServicesAPI.SendCrypticEntry(cryptic, transmit, false);
            else
                DesktopAPI.SendCrypticEntryToScreen(cryptic, transmit);
        }

        // @Method SendCrypticEntry
        // @Description Sends a cryptic entry to Sabre
        public static void SendCrypticEntry(string cryptic, bool transmit = true, bool autoMoveDown = false)
        {
            if (GDSConnector.WebServicesModeOn)
                WebServicesAPI.SendCrypticEntry(cryptic, transmit, autoMoveDown);
            else
                DesktopAPI.SendCrypticEntry(cryptic, transmit, autoMoveDown);
        }

        /// <summary>
        /// Sends a collection of cryptic entries
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public static List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            if (GDSConnector.WebServicesModeOn)
                return WebServicesAPI.SendCrypticEntries(entries);

            // Both paths return the list produced by the chosen API, one response per entry as
            // that API defines it.
            return DesktopAPI.SendCrypticEntries(entries);
        }

        // @Method SecurityToken
        // @Description Retrieves the Token
        public static string SecurityToken
        {
            get
            {
                if (GDSConnector.WebServicesModeOn)
                    return WebServicesAPI.SecurityToken;

                else
                    return DesktopAPI.SecurityToken;
            }
        }

        // @Method IPCC
        // @Description Retrieves the IPCC
        public static string IPCC
        {
            get
            {
                // In web services mode the IPCC is the main credential ID, while the desktop link
                // uses its PCC.
                if (GDSConnector.WebServicesModeOn)
                    return WebServicesAPI.Credentials.APIMainID;

                else
                    return DesktopAPI.PCC;
            }
            set
            {
                if (WebServicesModeOn)
                    WebServicesAPI.Credentials.APIMainID = value;
                else
                    DesktopAPI.PCC = value;
            }
        }

        // @Method RequestPCC
        // @Description Retrieves the request pcc which can be different to user's actual pcc/ipcc
        public static string RequestPCC
        {
            get
            {
                // On the desktop link there is no separate override, so the request PCC and the
                // IPCC are the same value and setting either one changes both.
                if (GDSConnector.WebServicesModeOn)
                    return WebServicesAPI.Credentials.GDSPCCOverride;

                else
                    return DesktopAPI.PCC;


            }
            set
            {
                if (WebServicesModeOn)
                    WebServicesAPI.Credentials.GDSPCCOverride = value;
                else
                    DesktopAPI.PCC = value;
            }
        }

        // @Method Cleanup
        // @Description Cleans up the initial connection
        public static void CleanUp()
        {
            // Only the link for the current mode is cleaned up. If the mode was changed after
            // connecting, the other link is left as is.
            if (GDSConnector.WebServicesModeOn)
                WebServicesAPI.CleanUp();
            else
                DesktopAPI.CleanUp();
        }

        // @Method Dispose
        // @Description Clean up
        public void Dispose()
        {
            // The instance Dispose cleans up static shared state, so disposing any instance ends
            // the connection for the whole process.
            GDSConnector.CleanUp();
        }
    }
}
