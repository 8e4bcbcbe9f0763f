/*
 * Starts a booking list job over a date range with a cryptic QK entry. Once the host answers OK -
 * STARTED, it polls with U until the result shows both SPECTRA KEYS: and TOTAL - , then sends QJ
 * to place the listed records on the given queue. Both overloads share CheckForValidResponse for
 * polling and queueing; the second adds an optional branch and search criteria to the QK entry.
 * Every wait blocks the calling thread.
 */
using System;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System.Threading;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    public class BookingListTransactions : IBookingListTransactions
    {
        public bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo)
        {
            // Each date becomes a two-digit day plus month abbreviation in the
            // DateTimeConverter.DTCI culture, so the year is dropped from the range.
            var dt = $"{startDate.ToString("ddMMM", DateTimeConverter.DTCI)}-{endDate.ToString("ddMMM", DateTimeConverter.DTCI)}";
            GDSConnector.SendCrypticEntry($"QK¥SD-{dt}", true, false);

            // Case-sensitive match anywhere in the reply; without it no polling or queueing
            // happens.
            if (!GDSCache.LastCrypticResponse.RawResponse.Contains("OK - STARTED"))
            {
                return false;
            }

            if (!CheckForValidResponse(queueInfo))
            {
                return false;
            }

            return true;
        }

        public bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo, string searchCriteria, string branch)
        {
            var dt = $"{startDate.ToString("ddMMM", DateTimeConverter.DTCI)}-{endDate.ToString("ddMMM", DateTimeConverter.DTCI)}";

            // A non-blank criterion gains a leading slash unless it already has one: ABC gives
            // /ABC, and /ABC stays /ABC; null or blank is inserted unchanged.
            var sc = (!string.IsNullOrWhiteSpace(searchCriteria)) && searchCriteria.IndexOf("/") != 0 ? "/" + searchCriteria : searchCriteria;
            // A branch goes before ¥ as /branch, so branch B1 with criterion ABC gives QK/B1¥SD-
            // followed by the dates and /ABC.
            var mb = string.IsNullOrWhiteSpace(branch) ? string.Empty : "/" + branch;

            GDSConnector.SendCrypticEntry($"QK{mb}¥SD-{dt}{sc}", true, false);

            if (!GDSCache.LastCrypticResponse.RawResponse.Contains("OK - STARTED"))
            {
                return false;
            }

            if (!CheckForValidResponse(queueInfo))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Waits 5 seconds, sends U, then checks the latest reply while counter is below 5,
        /// sleeping 5 seconds and resending U after each miss. Trace: checks run at counter 0 to 4;
        /// after the fifth miss a sixth U goes out and the loop ends at counter 5 without reading
        /// it, after about 30 seconds of sleep in all.
        /// </summary>
        private bool CheckForValidResponse(string QueueToSendPNRsTo)
        {
            // first retrieve Universal Record
            string cmdUniversalRecord = "U";

            Thread.Sleep(5000);
            GDSConnector.SendCrypticEntry(cmdUniversalRecord, true, false);
            bool complete = false;
            int counter = 0;

            while (!complete && counter < 5)
            {
                string data = GDSCache.LastCrypticResponse.RawResponse;

                if (!string.IsNullOrWhiteSpace(data) && data.Contains("SPECTRA KEYS:") && data.Contains("TOTAL - "))
                {
                    complete = true;

                    // The queue string is sent exactly as given after QJ/, and placement counts as
                    // done only if the reply begins with ON Q followed by a space.
                    GDSConnector.SendCrypticEntry($"QJ/{QueueToSendPNRsTo}", true, false);

                    if (!GDSCache.LastCrypticResponse.RawResponse.StartsWith("ON Q "))
                    {
                        return false;
                    }

                    return true;
                }
                if (!complete)
                {
                    Thread.Sleep(5000);
                    GDSConnector.SendCrypticEntry(cmdUniversalRecord, true, false);
                    counter++;
                }
            }

            // Reached only after every poll missed, so this is false.
            return complete;

        }
    }
}
