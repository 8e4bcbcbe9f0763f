/*
 * Starts a booking list job through cryptic entries and waits for it to finish. An LPO command is
 * built from the date range, queue and optional criteria, and the host reply must contain
 * "ACCEPTED". The code then polls the job status display until it finds today's line for that
 * command showing queued, complete or error, and removes that job with LPX.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
    using Pelvirio.ApplicationFramework.Shared;
    using System;
    using System.Threading;

    public class BookingListTransactions : IBookingListTransactions
    {
        /// <summary>
        /// Dates use the "ddMMM" pattern in the DTCI culture. Queue "12" gives a command of the
        /// shape "LPO/D(&lt;start&gt;-&lt;end&gt;)-Q12".
        /// </summary>
        public bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo)
        {

            string mpCryptic = "LPO/D(" + startDate.ToString("ddMMM", Shared.Helpers.DateTimeConverter.DTCI) + "-" + endDate.ToString("ddMMM", Shared.Helpers.DateTimeConverter.DTCI) + ")-Q" + queueInfo;

            GDSConnector.SendCrypticEntry(mpCryptic, true, false);

            if (!(GDSCache.LastCrypticResponse.RawResponse.Contains("ACCEPTED")))
            {
                return false;
            }

            if (!(CheckForValidResponse(mpCryptic)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Branch "ABC" with criteria "X/" gives "LPO/ABC/X/D(...)-Q...". The criteria are joined
        /// as given, so any separator they need must be part of them. A blank branch is left out
        /// entirely.
        /// </summary>
        public bool PerformBookingList(DateTime startDate, DateTime endDate, string queueInfo, string searchCriteria, string branch)
        {
            string branchString = System.String.IsNullOrWhiteSpace(branch) ? string.Empty : branch + "/";

            string mpCryptic = "LPO/" + branchString + searchCriteria + "D(" + startDate.ToString("ddMMM", Shared.Helpers.DateTimeConverter.DTCI) + "-" + endDate.ToString("ddMMM", Shared.Helpers.DateTimeConverter.DTCI) + ")-Q" + queueInfo;

            GDSConnector.SendCrypticEntry(mpCryptic, true, false);

            if (!(GDSCache.LastCrypticResponse.RawResponse.Contains("ACCEPTED")))
            {
                return false;
            }

            if (!(CheckForValidResponse(mpCryptic)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Polls for at most 20 passes, sleeping 60 seconds after each pass without a result, which
        /// is about 20 minutes. It returns true only when a queued or complete line was found.
        /// </summary>
        private bool CheckForValidResponse(string commandSent)
        {
            string mpCheckCommand = "LPS/PS";

            GDSConnector.SendCrypticEntry(mpCheckCommand, true, false);
            bool responseFound = false;

            //timeout after 20 mins
            int time = 0;
            while (!responseFound && time < 20)
            {
                // Only a line carrying both the uppercased command and today's date matches. A job
                // listed under an earlier day's date is not recognised.
                string currentDateString = DateTime.Now.ToString("ddMMM", Shared.Helpers.DateTimeConverter.DTCI).ToUpper();
                commandSent = commandSent.ToUpper();
                //run through the response and find out of our response and check if it has been done yet
                foreach (string mpString in GDSCache.LastCrypticResponse.ResponseLines.Values)
                {
                    if (mpString.Contains(commandSent) && mpString.Contains(currentDateString))
                    {
                        // The one or two leading digits of the matched line are taken as the job
                        // number for LPX.
                        if (mpString.Contains("QUEUED") || mpString.Contains("COMPLETE"))
                        {
                            //its found
                            string mpNumberFound = System.Text.RegularExpressions.Regex.Match(mpString, @"^\d{1,2}").Value;
                            GDSConnector.SendCrypticEntry($"LPX/{mpNumberFound}", true, false);
                            responseFound = true;
                            // continue only moves on to the next line, so the remaining lines are
                            // still checked.
                            continue;
                        }
                    }
                    // An error line also removes its job. Setting time to 20 ends polling with
                    // responseFound false.
                    if (mpString.Contains(commandSent) && mpString.Contains(currentDateString) && mpString.Contains("ERROR"))
                    {
                        string mpNumberFound = System.Text.RegularExpressions.Regex.Match(mpString, @"^\d{1,2}").Value;
                        GDSConnector.SendCrypticEntry($"LPX/{mpNumberFound}", true, false);
                        responseFound = false;
                        time = 20;
                    }
                }
                // Nothing matched, so the code waits a minute, re-reads the status display and
                // counts one pass.
                if (!responseFound)
                {
                    //cannot find our response so retry.
                    Thread.Sleep(60000); //wait one min
                    GDSConnector.SendCrypticEntry(mpCheckCommand, true, false);
                    time++;
                }
            }

            return responseFound;
        }
    }
}
