/*
 * Exposes the host connection through IHostTransactions as thin pass-throughs: sends go to
 * GDSConnector, and results are read back from the static GDSCache afterwards. Booking, fare and
 * e-ticket documents can also be supplied from outside, as XML text or as an XDocument, and
 * setting the booking or the fares reinitialises the cached booking. The response objects returned
 * are the cache's own, so they show whatever the connector stored last.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Comms;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.GDS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions
{
    public class HostTransactions : IHostTransactions
    {
        #region IHostTransactions

        /// <summary>
        /// The host screen now shown: Smartpoint's screen when it runs on the desktop, otherwise the
        /// last terminal response the connector received (in web services mode the only screen).
        /// </summary>
        public string RetrieveLastScreenResponse()
        {
            // Smartpoint's screen is read only on the desktop link; in web services mode, or with
            // Smartpoint not running, the cached terminal reply is used.
            if (!GDSConnector.WebServicesModeOn && GDSConnector.IsSmartpointRunning())
            {
                return DesktopAPI.GetLastResponseFromSmartpoint();
            }
            return GDSCache.LastCrypticResponse.ToString();
        }

        public string RetrieveLastCommand()
        {
            return GDSCache.LastCrypticResponse.LastEntrySent;
        }

        public StructuredResponse LastStructuredResponse { get { return GDSCache.LastStructuredResponse; } }
        public CrypticResponse LastCrypticResponse { get { return GDSCache.LastCrypticResponse; } }

        public object ExternalCacheData
        {
            get { return GDSCache.GDSPNR; }
            set
            {
                // A string is parsed as XML; anything else is cast to XDocument, so another type
                // throws an InvalidCastException and null is stored as null.
                GDSCache.ExternalGDSPNR = (value as string) == null ? (XDocument)value : XDocument.Parse(value as string);
                // The cache is reinitialised only after the document is stored, so the
                // reinitialisation sees the new document.
                GDSCache.InitialiseGDSPNR();
            }
        }

        public object ExternalFareData
        {
            get { return GDSCache.GDSFares; }
            set
            {
                GDSCache.ExternalGDSFares = (value as string) == null ? (XDocument)value : XDocument.Parse(value as string);
                // Fares trigger the same booking reinitialisation as the booking document does.
                GDSCache.InitialiseGDSPNR();
            }
        }

        public object ExternalETicketData
        {
            // Write-only, and it does not reinitialise anything: the e-ticket document is just
            // stored.
            set { GDSCache.ExternalGDSETickets = (value as string) == null ? (XDocument)value : XDocument.Parse(value as string); }
        }

        public StructuredResponse SendStructuredEntry(string query)
        {
            // The connector reports through the cache, so the reply is read only after the send
            // returns.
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

        public List<string> CaptureScreenResponseFull()
        {
            // Splits on line feeds and strips a trailing carriage return from each line, so CRLF
            // and LF screens both give one entry per line; a trailing newline yields a final empty
            // entry.
            return RetrieveLastScreenResponse().Split('\n').Select(x => x.TrimEnd('\r')).ToList();
        }

        public string CaptureScreenResponseFullAmadeusWebSDK(string command, string lastPageIndicator, bool sendAsHidden, string nextPageIndicator, string scrollingCommand)
        {
            // All parameters are ignored; the current screen is rejoined with the platform
            // newline.
            return string.Join(Environment.NewLine, CaptureScreenResponseFull());
        }

        public string RequestAmadeusJALRATOService(string requestName, string args)
        {
            // Ignores its arguments and always returns an empty string.
            return string.Empty;
        }

        public string GDSAndCharacter { get { return GDSCache.AssociationsAndCharacter; } }
        public int GDSMaxNumberDaysAdvanceBooking { get { return GDSCache.MaxDaysAdvanceBooking; } }

        #endregion
    }
}
