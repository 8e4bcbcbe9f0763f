/*
 * Adapts host terminal operations to the IHostTransactions contract. Most sends go to the static
 * GDSConnector, and results are read back from the static GDSCache. Those send methods return
 * whatever GDSCache holds as its last response, so they rely on the connector updating that shared
 * cache before it returns. The last command and the last screen text are fetched on demand from a
 * named service that returns JSON, and are kept in two private fields. External PNR, fare and
 * e-ticket data can be supplied either as XML strings or as XDocuments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Newtonsoft.Json.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions
{
    public class HostTransactions : IHostTransactions
    {
        private string _lastScreenResponse { get; set; }

        /// <summary>
        /// Each call queries the service again, so the text is current but costs a round trip.
        /// RetrieveLastCommand behaves the same way.
        /// </summary>
        public string RetrieveLastScreenResponse()
        {
            GetLastCommandAndResponse();
            return _lastScreenResponse;
        }

        private string _lastCommand { get; set; }
        
        public string RetrieveLastCommand()
        {
            GetLastCommandAndResponse();
            return _lastCommand;
        }

        private void GetLastCommandAndResponse()
        {
            // Both fields are reset first, so a null or empty service reply leaves them empty
            // rather than holding the previous call's values.
            _lastScreenResponse = string.Empty;
            _lastCommand = string.Empty;

            const string requestName = "commandpage.getLastCommandAndResponse";
            
            var response = GDSConnector.RequestService(requestName, null);

            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    var responseAsObject = JObject.Parse(response);

                    try
                    {
                        // A missing "command" key gives null through the null-conditional, not
                        // through the catch, so callers can receive null.
                        var command = responseAsObject["command"]?.ToString();
                        _lastCommand = command;
                    }
                    catch (Exception)
                    {
                        _lastCommand = string.Empty;
                    }

                    try
                    {
                        var responseString = responseAsObject["response"]?.ToString();
                        _lastScreenResponse = responseString;
                    }
                    catch (Exception)
                    {
                        _lastScreenResponse = string.Empty;
                    }
                    
                    // The raw JSON is logged only after it parses successfully.
                    if (GDSConnector.TransactionLoggingOn)
                    {
                        FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.TransactionLogging, requestName, response);
                    }
                }
                catch (Exception ex)
                {
                    // On a parse failure, the response and the exception are logged when logging
                    // is on, and the exception is then rethrown to the caller.
                    if (GDSConnector.TransactionLoggingOn)
                    {
                        FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.TransactionLogging, requestName, response, ex);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// These properties read straight from the shared cache, so they reflect whichever entry
        /// was sent last.
        /// </summary>
        public StructuredResponse LastStructuredResponse => GDSCache.LastStructuredResponse;

        public CrypticResponse LastCrypticResponse => GDSCache.LastCrypticResponse;

        /// <summary>
        /// The getter returns GDSCache.GDSPNR, while the setter writes ExternalGDSPNR and then
        /// calls InitialiseGDSPNR.
        /// </summary>
        public object ExternalCacheData {
            get => GDSCache.GDSPNR;
            set
            {
                // A string is parsed as XML. Any other value is cast to XDocument, so a different
                // object type throws InvalidCastException, and a null value is stored as null.
                if (value is string xmlString)
                {
                    GDSCache.ExternalGDSPNR = XDocument.Parse(xmlString);
                }
                else
                {
                    GDSCache.ExternalGDSPNR = (XDocument)(value);
                }

                GDSCache.InitialiseGDSPNR();
            }
        }
        public object ExternalFareData {
            get => GDSCache.GDSFares;
            set
            {
                if (value is string xmlString)
                {
                    GDSCache.ExternalGDSFares = XDocument.Parse(xmlString);
                }
                else
                {
                    GDSCache.ExternalGDSFares = (XDocument)(value);
                }
                // Setting fares also calls InitialiseGDSPNR, the same as setting PNR data.
                GDSCache.InitialiseGDSPNR();
            }
        }

        /// <summary>
        /// This property is write-only, and unlike the other two setters it does not call
        /// InitialiseGDSPNR.
        /// </summary>
        public object ExternalETicketData {
            set
            {
                if (value is string xmlString)
                {
                    GDSCache.ExternalGDSETickets = XDocument.Parse(xmlString);
                }
                else
                {
                    GDSCache.ExternalGDSETickets = (XDocument)(value);
                }
            }
        }
        
        public StructuredResponse SendStructuredEntry(string query)
        {
            GDSConnector.SendStructuredEntry(query);
            return GDSCache.LastStructuredResponse;
        }

        public void SendCrypticEntryToScreen(string cryptic, bool transmit)
        {
            GDSConnector.SendCrypticEntryToScreen(cryptic, transmit);
        }

        public CrypticResponse SendCrypticEntry(string cryptic, bool transmit, bool autoMoveDown)
        {
            GDSConnector.SendCrypticEntry(cryptic, transmit, autoMoveDown);
            return GDSCache.LastCrypticResponse;
        }

        public List<CrypticResponse> SendCrypticEntries(List<string> entries)
        {
            return GDSConnector.SendCrypticEntries(entries);
        }

        /// <summary>
        /// Captures the screen response full.
        /// </summary>
        public List<string> CaptureScreenResponseFull()
        {
            // The current screen is captured before MT is sent, because sending MT replaces the
            // last response.
            var screenResponse = this.RetrieveLastScreenResponse();
            GDSConnector.SendCrypticEntry("MT", true, true);

            CrypticResponse crypticResponse = GDSCache.LastCrypticResponse;

            // If the host says the display cannot scroll, the earlier screen text is used instead
            // of the MT reply.
            if (crypticResponse.RawResponse.Contains("REQUESTED DISPLAY NOT SCROLLABLE"))
            {
                // The text is split on newlines and empty entries are dropped. For example,
                // "A\n\nB\n" gives ["A","B"].
                return (screenResponse ?? string.Empty).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.TrimEnd('\n')).ToList();
            }
            else
            {

                return crypticResponse.ResponseLines.Values.Select(x => x.TrimEnd('\n')).ToList();
            }
        }

        /// <summary>
        /// The connector handles the paging, and the raw text of the resulting cached cryptic
        /// response is returned.
        /// </summary>
        public string CaptureScreenResponseFullAmadeusWebSDK(string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand)
        {
            GDSConnector.GetFullCrypticCapture(command, lastPageIndicator, sendAsHidden, nextPageIndicator, scrollingCommand);
            return GDSCache.LastCrypticResponse.RawResponse;
        }



        public string RequestAmadeusJALRATOService(string requestName, string args)
        {
            return GDSConnector.RequestService(requestName, args);
        }

        public StructuredResponse RequestSabreRestService(string method, string serviceQueryString, string bodyAsJson)
        {
            // Returns a new empty StructuredResponse without contacting any service.
            return new StructuredResponse();
        }

        public string GDSAndCharacter { get => GDSCache.AssociationsAndCharacter; }

        public int GDSMaxNumberDaysAdvanceBooking { get => GDSCache.MaxDaysAdvanceBooking; }
    }
}
