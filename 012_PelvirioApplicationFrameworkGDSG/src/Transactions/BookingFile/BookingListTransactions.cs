/*
 * Handles a terminal emulation response by writing it into the shared GDSCache cryptic response.
 * Text that mentions neither booking files on queue nor no matching booking files marks that
 * response as an error; the raw text and a line dictionary built from te are then stored, and
 * teResponseReceived is raised last.
 */
using Pelvirio.ApplicationFramework.GDS.Galileo.Comms;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using System;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    public partial class BookingListTransactions : IBookingListTransactions
    {
        private HostAccess.TerminalEmulation te;
        /// <summary>
        /// Set to true only after the handler has filled the cached response.
        /// </summary>
        private bool teResponseReceived { get; set; }
        private string StartDate { get; set; }
        private string EndDate { get; set; }
        private string QueueInfo { get; set; }
        private string SearchCriteria { get; set; }
        private string BranchInfo { get; set; }

        public bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo)
        {
            // Forwards to the five-argument overload with "ALL" and an empty string as the last
            // two arguments.
            return PerformBookingList(startDate, endDate, queueInfo, "ALL", string.Empty);
        }

        /// <summary>
        /// The OnResponseChange event handler.
        /// </summary>
        /// <param name="bstrResponseXML">The response data.</param>
        private void te_OnResponseChange(string bstrResponseXML)
        {
            if (!bstrResponseXML.Contains("BOOKING FILES ON QUEUE") &&
                !bstrResponseXML.Contains("NO MATCHING BOOKING FILES FOUND"))
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
            }

            GDSCache.LastCrypticResponse.RawResponse = bstrResponseXML;
            GDSCache.LastCrypticResponse.ResponseLines = DesktopAPI.ConstructDictionary(te);
            teResponseReceived = true;
        }

    }
}
