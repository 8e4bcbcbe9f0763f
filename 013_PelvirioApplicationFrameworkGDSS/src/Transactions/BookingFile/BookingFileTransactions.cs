/*
 * Manages the booking file held in the current GDS session: reading it into the cache, retrieving
 * one by record locator, ending or ignoring it, testing whether one is present, and clearing the
 * work area. Each command goes out through GDSConnector, either as a cryptic entry or as a
 * structured XML request built from a resource template. Success is judged from the ErrorReturned
 * flag of the matching last response in GDSCache. GDSCache.GDSPNR is the shared copy that other
 * transaction classes parse, so it is re-initialised after an ignore and overwritten after a
 * successful specific retrieve.
 */
namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.BookingFile;
    using System.Linq;
    using System.Xml.Linq;
    using System;
    using Pelvirio.ApplicationFramework.Shared.Helpers;

    public class BookingFileTransactions : IBookingFileTransactions
    {
        /// <summary>
        /// Called by the retrieve, ignore and existence methods below, before or after they touch
        /// GDSCache.GDSPNR.
        /// </summary>
        public void InitialiseGDSPNR()
        {
            GDSCache.InitialiseGDSPNR();
        }

        /// <summary>
        /// Returns true in every case once the cache has been initialised; reading GDSPNR here does
        /// not affect the result.
        /// </summary>
        public bool RetrieveCurrentBookingFile()
        {
            InitialiseGDSPNR();

            var pnr = GDSCache.GDSPNR;

            return true;
        }

        /// <summary>
        /// Can first ignore the current booking through the structured ignore, then requests the
        /// given record locator; on failure GDSPNR is left as the initialisation calls set it, not
        /// replaced.
        /// </summary>
        public bool RetrieveSpecificBookingFile(string recLoc, bool ignoreFirst, bool branchRetrieve, string branchPCC)
        {
            InitialiseGDSPNR();

            if (ignoreFirst)
            {
                IgnoreBookingFile(false, string.Empty);
            }

            // Template arguments fill {0} to {3} in order: security token, pseudo city (IPCC),
            // local time in yyyy-MM-ddTHH:mm:ss form with no offset, and the record locator.
            GDSConnector.SendStructuredEntry(String.Format(Sabre.Resources.XMLQueriesStandard.RetrievePNR_Specific_GetReservation_v1_19_0,
                GDSConnector.SecurityToken,
                GDSConnector.IPCC,
                DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                recLoc));

            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            else
            {
                // Storing the raw response makes it the PNR that the frequent flyer, general info
                // and group booking readers parse.
                GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
                return true;
            }
        }

        /// <summary>
        /// With retrieve set, ends the record with a cryptic ER entry and re-reads it; without it,
        /// sends the structured EndPNR request with receivedFromName as its fourth argument.
        /// </summary>
        public bool EndCurrentBookingFile(bool retrieve, string receivedFromName, bool sendEmail)
        {
            
            if (retrieve)
            {
                // A received-from name is sent as a 6 entry joined to ER by §, so AGENT gives
                // 6AGENT§ER; null or empty sends plain ER.
                var cmd = String.IsNullOrEmpty(receivedFromName) ? "ER" : $"6{receivedFromName}§ER";
                GDSConnector.SendCrypticEntry(cmd, true, false);
                if (GDSCache.LastCrypticResponse.ErrorReturned)
                {
                    return false;
                }
                RetrieveCurrentBookingFile();
            }
            else
            {
                GDSConnector.SendStructuredEntry(String.Format(Sabre.Resources.XMLQueriesStandard.EndPNR, GDSConnector.SecurityToken, GDSConnector.IPCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),receivedFromName));
            }
            
            // Both branches end on the structured response flag; in the retrieve branch that flag
            // belongs to whichever structured request ran last, since the ER path sends only a
            // cryptic entry.
            return !GDSCache.LastStructuredResponse.ErrorReturned;
        }

        /// <summary>
        /// With retrieve set, sends the cryptic IR entry and returns false only if that entry
        /// reports an error; otherwise sends the structured IgnorePNR request and reports its flag.
        /// </summary>
        public bool IgnoreBookingFile(bool retrieve, string reclocForRetrieveOnGalileo)
        {
            if (retrieve)
            {
                GDSConnector.SendCrypticEntry("IR", true, false);
                if (GDSCache.LastCrypticResponse.ErrorReturned)
                {
                    return false;
                }
            }
            else
            {
                GDSConnector.SendStructuredEntry(String.Format(Sabre.Resources.XMLQueriesStandard.IgnorePNR, GDSConnector.SecurityToken, GDSConnector.IPCC, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")));
            }
            
            // Runs on both branches once the ignore has been sent, but not when IR returned an
            // error.
            InitialiseGDSPNR();
            // A true retrieve short-circuits to true here because its error case already returned
            // above.
            return retrieve || !GDSCache.LastStructuredResponse.ErrorReturned;
        }

        /// <summary>
        /// Returns false only when an Errors/Error/Message node reads exactly No PNR in AAA; any
        /// other error text, or none at all, counts as a booking being present.
        /// </summary>
        public bool DoesBookingFileExist()
        {
            InitialiseGDSPNR();
            if (GDSCache.GDSPNR.Descendants(GDSCache.SNSGetRes + "Errors")
                .Descendants(GDSCache.SNSGetRes + "Error")
                .Descendants(GDSCache.SNSGetRes + "Message").Any(msg => msg.Value == "No PNR in AAA"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Leaves the queue through QueueTransactions first, then sends the structured ignore.
        /// </summary>
        public void ClearAAA()
        {
            var qt = new QueueTransactions();
            qt.IgnoreBookingFileAndExitQueue();
            IgnoreBookingFile(false, string.Empty);
        }
    }
}
