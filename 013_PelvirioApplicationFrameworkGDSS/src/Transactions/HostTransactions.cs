/*
 * Forwards host entries to the static GDSConnector and returns whatever the static GDSCache holds
 * afterwards. SendCrypticEntries is the one method that returns the connector's own result
 * instead. Each send-then-read pair has to complete before another entry replaces the cached
 * response. The External*Data setters load caller-supplied XML into the cache and accept either an
 * XDocument or its string form.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions
{
    public class HostTransactions : IHostTransactions
    {
        #region IHostTransactions
        public string RetrieveLastScreenResponse()
        {
            return Comms.DesktopAPI.LastUserResponse;
        }
        public string RetrieveLastCommand()
        {
            return Comms.DesktopAPI.LastUserCommand;
        }
        public StructuredResponse LastStructuredResponse { get { return GDSCache.LastStructuredResponse; } }     
        public CrypticResponse LastCrypticResponse { get { return GDSCache.LastCrypticResponse; } }

        public object ExternalCacheData { get { return GDSCache.GDSPNR; } 
            set 
            {
                // A string is parsed and anything else is cast. Null passes through as a null
                // document, a value that is neither a string nor an XDocument throws
                // InvalidCastException, and malformed XML throws from XDocument.Parse.
                if ((value as string) == null)
                {
                    GDSCache.ExternalGDSPNR = (XDocument)value;
                }
                else
                {
                    GDSCache.ExternalGDSPNR = XDocument.Parse(value as string);
                }

                // InitialiseGDSPNR runs after every assignment, including a null one.
                GDSCache.InitialiseGDSPNR();
            }
        }
        public object ExternalFareData { get { return GDSCache.GDSFares; }
            set
            {
                if ((value as string) == null)
                {
                    GDSCache.ExternalGDSFares = (XDocument)value;
                }
                else
                {
                    GDSCache.ExternalGDSFares = XDocument.Parse(value as string);
                }
                // Fare data ends with the same InitialiseGDSPNR call as ExternalCacheData.
                GDSCache.InitialiseGDSPNR();
            }
        }
        /// <summary>
        /// Set-only, and unlike the other two setters it stores the document without calling
        /// InitialiseGDSPNR.
        /// </summary>
        public object ExternalETicketData { set 
            {
                if ((value as string) == null)
                {
                    GDSCache.ExternalGDSETickets = (XDocument)value;
                }
                else
                {
                    GDSCache.ExternalGDSETickets = XDocument.Parse(value as string);
                }
            }
        }

        public StructuredResponse SendStructuredEntry(string query)
        {
            // The result is read from GDSCache, which this code relies on the connector to update.
            GDSConnector.SendStructuredEntry(query);
            return GDSCache.LastStructuredResponse;
        }

        public void SendCrypticEntryToScreen(string cryptic, bool transmit)
        {
            GDSConnector.SendCrypticEntryToScreen(cryptic, transmit);
        }
        public CrypticResponse SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
        {
            // As with structured entries, the cached last response is returned.
            GDSConnector.SendCrypticEntry(cryptic, transmit, autoMoveDown);
            return GDSCache.LastCrypticResponse;
        }
        
        /// <summary>
        /// Keeps every response in the batch, because the connector's list is returned directly
        /// rather than the single cached response.
        /// </summary>
        public List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            return GDSConnector.SendCrypticEntries(entries);
        }

 
        public List<string> CaptureScreenResponseFull()
        {
            string response = RetrieveLastScreenResponse();
            // When the last screen ends with the ¥ marker, with or without a trailing newline, MB
            // and then MT are sent and the lines come from the cached cryptic response. A null
            // screen response would throw here.
            if (response.EndsWith("¥") || response.EndsWith("¥\n"))
            {
                GDSConnector.SendCrypticEntry("MB", true, false);
                GDSConnector.SendCrypticEntry("MT", true, true);
                return GDSCache.LastCrypticResponse.ResponseLines.Values.Select(x => x.TrimEnd('\n')).ToList();
            }
			// Otherwise the current screen is split on newlines, so "A\nB\n" yields A, B and a
			// final empty line.
			return response.Split('\n').Select(x => x.TrimEnd('\n')).ToList(); 
        }


        public string CaptureScreenResponseFullAmadeusWebSDK(string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand)
        {
            // Joins the lines from CaptureScreenResponseFull with Environment.NewLine, so it
            // follows the same ¥-marker handling as that method.
            var resultLines = CaptureScreenResponseFull();
            return string.Join(Environment.NewLine, resultLines);
        }

        public string RequestAmadeusJALRATOService(string requestName, string args)
        {
            return string.Empty;
        }

        public StructuredResponse RequestSabreRestService(string method, string serviceQueryString, string bodyAsJson)
        {
            // As with the entry methods, the result is the cached structured response read after
            // the request.
            GDSConnector.SendRestRequest(method, serviceQueryString, bodyAsJson);
            return GDSCache.LastStructuredResponse;
        }
        public string GDSAndCharacter {  get { return GDSCache.AssociationsAndCharacter; } }
        public int GDSMaxNumberDaysAdvanceBooking { get { return GDSCache.MaxDaysAdvanceBooking; } }

        #endregion
        
    }
}
