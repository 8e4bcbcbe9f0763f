using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Threading;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    public partial class BookingListTransactions
    {
        /// <summary>
        /// The longest wait for the host's list reply on the desktop (the list can take up to 20 minutes).
        /// </summary>
        private static readonly TimeSpan ListTimeout = TimeSpan.FromMinutes(20);

        /// <summary>
        /// Lists the booking files of the branch (the current office when empty) that travel between
        /// the two dates and match the search criteria onto the queue ("12", or "12C3" for a category).
        /// </summary>
        public bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo, string searchCriteria, string branch)
        {
            StartDate = startDate.ToString("ddMMMyy", DateTimeConverter.DTCI).ToUpper();
            EndDate = endDate.ToString("ddMMMyy", DateTimeConverter.DTCI).ToUpper();
            QueueInfo = queueInfo;
            SearchCriteria = searchCriteria;
            BranchInfo = string.IsNullOrEmpty(branch) ? string.Empty : "/" + branch;
            string entry = $"LD/Q{QueueInfo}/{StartDate}-{EndDate}/{SearchCriteria}{BranchInfo}";

            if (GDSConnector.WebServicesModeOn)
            {
                GDSConnector.SendCrypticEntry(entry, true, false);
                string response = GDSCache.LastCrypticResponse.ToString();
                if (!response.Contains("BOOKING FILES ON QUEUE") && !response.Contains("NO MATCHING BOOKING FILES FOUND"))
                {
                    GDSCache.LastCrypticResponse.ErrorReturned = true;
                }
                return !GDSCache.LastCrypticResponse.ErrorReturned;
            }

            GDSCache.LastCrypticResponse.Clear();
            GDSCache.LastCrypticResponse.LastEntrySent = entry;
            teResponseReceived = false;
            te = new HostAccess.TerminalEmulation();
            te.OnResponseChange += te_OnResponseChange;
            te.MakeEntry($"<FORMAT>{entry}</FORMAT>");

            DateTime giveUp = DateTime.Now.Add(ListTimeout);
            while (!teResponseReceived && DateTime.Now < giveUp)
            {
                Thread.Sleep(1000);
            }
            te.OnResponseChange -= te_OnResponseChange;
            return teResponseReceived && !GDSCache.LastCrypticResponse.ErrorReturned;
        }
    }
}
