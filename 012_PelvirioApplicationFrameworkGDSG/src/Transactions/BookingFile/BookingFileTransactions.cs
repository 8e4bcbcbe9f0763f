using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All BookingFile methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IBookingFile;
    /// </summary>
    public class BookingFileTransactions : GDS.Transactions.BookingFile.BookingFile.IBookingFileTransactions
    {
        /// <summary>
        /// Initialises a new set of GDS caches ready for a new PNR 
        /// </summary>
        public void InitialiseGDSPNR()
        {
            GDSCache.InitialiseGDSPNR();
        }

        /// <summary>
        /// If there already is an open Booking File, retrieve it and put it in the cache
        /// </summary>
        /// <returns></returns>
        public bool RetrieveCurrentBookingFile()
        {
            // The cache is reset and then only read back, so this always returns true and never
            // sends an entry to the host.
            InitialiseGDSPNR();

            var retstring = GDSCache.GDSPNR;

            return true;
        }

        /// <summary>
        /// Should need no changes to other entries unless DFL still being used, it will then need a parameter to tell the system which DFL to use
        /// </summary>
        /// <param name="recLoc">The locator of the booking file to retrieve</param>
        /// <param name="ignoreFirst">Should the current open booking file be ignored first</param>
        /// <param name="branchRetrieve">Should this booking file be considered a Branch booking file?</param>
        /// <param name="branchPCC">The Branch PCC for this booking file, used only if it is a Branch booking file</param>
        /// <returns></returns>
        public bool RetrieveSpecificBookingFile(string recLoc, bool ignoreFirst, bool branchRetrieve, string branchPCC)
        {
            InitialiseGDSPNR();

            // Ignoring first clears any open booking so the retrieve below is not mixed into it;
            // this also re-initialises the cache.
            if (ignoreFirst)
                IgnoreBookingFile(false, string.Empty);

            // The target system code depends on whether the current host is Apollo: "1A" for
            // Apollo, otherwise "1G".
            var targetSystem = GDSConnector.CurrentHostIsApollo ? "1A" : "1G";
            var branchRetrievalString = branchRetrieve ? "Y" : "N";

            // Both query templates take the same four arguments in the same order, so a change to
            // one must be matched in the other.
            GDSConnector.SendStructuredEntry(GDSConnector.UseLatestDFL.Value ? string.Format(XMLQueriesStandard.RetrieveSpecificBookingFileWithFares, recLoc, targetSystem, branchRetrievalString, branchPCC) : string.Format(XMLQueriesStandard.RetrieveSpecificBookingFileWithFares_OldDFL, recLoc, targetSystem, branchRetrievalString, branchPCC));
            // On an error the cached PNR stays as InitialiseGDSPNR left it, not as the booking
            // that was asked for.
            if (GDSCache.LastStructuredResponse.ErrorReturned)
                return false;

            GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;

            return true;
        }

        /// <summary>
        /// Whether now or later - this method is essential to any booking file.<para/>
        /// NOTE: if 3007 remarks other remarks are required the code to delete them would go here, before the EndTransaction happens
        /// </summary>
        /// <param name="retrieve">Whether or not the PNR should be retrieved after ending</param>
        /// <param name="receivedFromName">Added input for Galileo only</param>
        /// <param name="sendEmail">Added input for Galileo only</param>
        public bool EndCurrentBookingFile(bool retrieve, string receivedFromName, bool sendEmail)
        {
            var retOrEnd = retrieve ? "R" : "E";

            var emailInput = sendEmail ? "A" : string.Empty;

            GDSConnector.SendStructuredEntry(GDSConnector.UseLatestDFL.Value ? string.Format(XMLQueriesStandard.EndCurrentPNR, retOrEnd, emailInput, receivedFromName) : string.Format(XMLQueriesStandard.EndCurrentPNR_OldDFL, retOrEnd, emailInput, receivedFromName));

            // ValidatePNREnd can call EndCurrentBookingFile again, so one end request may resend
            // the entry once when custom checks or only warnings come back.
            var badErrors = ValidatePNREnd(retrieve, receivedFromName, sendEmail);
            if (badErrors.Any())
            {
                // The error list replaces the connector's own messages, so callers see the rule or
                // end-transaction texts.
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.ErrorMessages = badErrors;
                return false;
            }
            else
            {
                // The raw response is cached as the PNR only when the end entry asked for a
                // retrieve ("R").
                if (retrieve)
                    GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;

                return true;
            }
        }

        /// <summary>
        /// Ignore the current booking file - this will leave it and let others edit it
        /// </summary>
        /// <param name="retrieve">Whether or not to retrieve after the ignoring</param>
        /// <param name="reclocForRetrieveOnGalileo">The record locator for the Related Booking File to be retrieved.</param>
        public bool IgnoreBookingFile(bool retrieve, string reclocForRetrieveOnGalileo)
        {
            if (retrieve)
                GDSConnector.SendStructuredEntry(GDSConnector.UseLatestDFL.Value ? string.Format(XMLQueriesStandard.IgnoreAndRetrieveBooking, reclocForRetrieveOnGalileo) : string.Format(XMLQueriesStandard.IgnoreAndRetrieveBooking_OldDFL, reclocForRetrieveOnGalileo));
            else if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(XMLQueriesStandard.IgnoreBooking);
            else
                GDSConnector.SendStructuredEntry(XMLQueriesStandard.IgnoreBooking_OldDFL);

            // A reply with no "Ignore" element counts as failure, even if the host sent no error.
            if (!GDSCache.LastStructuredResponse.RawResponse.Descendants("Ignore").Any())
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                return false;
            }
            else
            {
                // After a successful ignore the cache is re-initialised, so any previously cached
                // PNR is dropped.
                RetrieveCurrentBookingFile();
                return true;
            }
        }

        /// <summary>
        /// Checks cached opened PNR current session for the last response to existence of a valid PNR
        /// </summary>
        /// <returns>True if PNR exists, else False</returns>
        public bool DoesBookingFileExist()
        {
            InitialiseGDSPNR();

            var st = new SessionTransactions();
            // First() throws if no area is marked current-active.
            return st.GetGDSAreaInfo().Where(ai => ai.CurrentActive).First().IsPNROpen;
        }

        public void ClearAAA()
        {
            // The queue is left before the booking file is ignored, so the session ends with no
            // queue and no open booking.
            var _queueTransaction = new QueueTransactions();
            _queueTransaction.IgnoreBookingFileAndExitQueue();
            this.IgnoreBookingFile(false, string.Empty);
        }

        /// <summary>
        /// True while an end is being repeated, so that it goes out twice at most.
        /// </summary>
        private bool _resending;

        /// <summary>
        /// Sends the end again (the host takes a repeated end as accepting its warnings and custom
        /// checks) and returns that end's errors.
        /// </summary>
        private List<string> ResendEnd(bool retrieve, string receivedFromName, bool sendEmail)
        {
            _resending = true;
            try
            {
                return EndCurrentBookingFile(retrieve, receivedFromName, sendEmail) ? new List<string>() : GDSCache.LastStructuredResponse.ErrorMessages;
            }
            finally
            {
                _resending = false;
            }
        }

        /// <summary>
        /// Checks the response to an end transaction for custom check rule messages and end transaction messages
        /// </summary>
        /// <returns>The error messages that stop the booking file from being ended</returns>
        private List<string> ValidatePNREnd(bool retrieve, string receivedFromName, bool sendEmail)
        {
            var errors = new List<string>();
            var response = GDSCache.LastStructuredResponse.RawResponse;

            // Only the first CustomCheckRuleExecute block is read for rule messages.
            var customChecks = response.Descendants("CustomCheckRuleExecute");
            if (customChecks.Any())
            {
                var ruleMessages = customChecks.First().Descendants("CCRuleExecute").Descendants("Msg");
                // If any rule message contains "RULE - END MANDATORY", every message from that
                // block is returned and the end is blocked.
                if (ruleMessages.Where(text => text.Value.Contains("RULE - END MANDATORY")).Any())
                {
                    foreach (var ruleMessage in ruleMessages)
                        errors.Add(ruleMessage.Value);

                    return errors;
                }

                // Other custom check messages lead to one more end entry, whose errors are the
                // result.
                if (!_resending)
                    return ResendEnd(retrieve, receivedFromName, sendEmail);
            }

            var endMessages = response.Descendants("EndTransaction").Descendants("EndTransactMessage");
            if (endMessages.Any())
            {
                // When every message is a warning ("W") the end is sent once more; warnings on the
                // repeated end, or any other type, return all message texts as errors.
                if (endMessages.All(msg => msg.Element("TypeInd").Value == "W") && !_resending)
                {
                    return ResendEnd(retrieve, receivedFromName, sendEmail);
                }
                else
                {
                    foreach (var endMessage in endMessages)
                        errors.Add(endMessage.Element("Text").Value);

                    return errors;
                }
            }

            return errors;
        }
    }
}
