/*
 * Retrieves, ends and ignores the current booking through GDSConnector, and keeps GDSCache.GDSPNR
 * in step with the host. After a request made with retrieve, the raw structured response becomes
 * the cached booking; otherwise the cache is reinitialised. Requests use the XML templates when
 * web-services mode is on and the JSON templates when it is off. Success is the inverse of the
 * last response's ErrorReturned flag, so callers read any error detail from
 * GDSCache.LastStructuredResponse.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
    using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.BookingFile;
    using System.Linq;
    using System.Xml.Linq;

    public class BookingFileTransactions : IBookingFileTransactions
    {
        public void InitialiseGDSPNR()
        {
            GDSCache.InitialiseGDSPNR();
        }

        /// <summary>
        /// Any exception from reinitialising or reading GDSPNR is written into
        /// LastStructuredResponse as an Error document and reported as false.
        /// </summary>
        public bool RetrieveCurrentBookingFile()
        {
            try
            {
                InitialiseGDSPNR();
                var pnrDoc = GDSCache.GDSPNR;
                return true;
            }
            catch (System.Exception ex)
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.RawResponse = XDocument.Parse($"<Error><Message><![CDATA[{ex.Message}]]></Message><StackTrace><![CDATA[{ex.StackTrace}]]>></StackTrace></Error>");
                return false;
            }
        }

        /// <summary>
        /// Returns true when the booking was retrieved, false on an error.
        /// </summary>
        public bool RetrieveSpecificBookingFile(string recLoc, bool ignoreFirst, bool branchRetrieve, string branchPCC)
        {
            try
            {
                if (ignoreFirst)
                {
                    IgnoreBookingFile(false, string.Empty);
                }

                // The locator is formatted into the XML or the JSON template, depending on the
                // mode.
                GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? string.Format(XMLQueriesStandard.RetrieveSpecificPNR, recLoc) : string.Format(JSONQueriesStandard.RetrieveSpecificPNR, recLoc));

                // The cache is overwritten before the error flag is checked, so an error response
                // also becomes the cached booking.
                GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;

                // In web-services mode, success also requires RetrieveCurrentBookingFile, which
                // reinitialises the cache that was just set.
                if (GDSConnector.WebServicesModeOn)
                {
                    if (GDSCache.LastStructuredResponse.ErrorReturned)
                        return false;
                    else
                        return RetrieveCurrentBookingFile();
                }
                else
                    return !GDSCache.LastStructuredResponse.ErrorReturned;
            }
            catch (System.Exception ex)
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                // The message is stored as element content, so markup characters in it are escaped.
                GDSCache.LastStructuredResponse.RawResponse = new XDocument(new XElement("Error", new XElement("Message", ex.Message), new XElement("StackTrace", ex.StackTrace)));
                return false;
            }
        }

        public bool EndCurrentBookingFile(bool retrieve, string receivedFromName, bool sendEmail)
        {
            // The end code sent depends only on retrieve.
            string endCriteria = retrieve ? "11" : "10";

            // With no name given, the received-from part of the request is left empty.
            string receivedFrom = string.IsNullOrEmpty(receivedFromName) ? string.Empty : string.Format(JSONQueriesStandard.EndReceivedField, receivedFromName);
            string jsonToSend = string.Format(JSONQueriesStandard.EndPNR, endCriteria, receivedFrom);

            // In web-services mode both strings are rebuilt from the XML templates, replacing the
            // JSON ones built above.
            if (GDSConnector.WebServicesModeOn)
            {
                receivedFrom = string.IsNullOrEmpty(receivedFromName) ? string.Empty : string.Format(XMLQueriesStandard.EndReceivedField, receivedFromName);
                jsonToSend = string.Format(XMLQueriesStandard.EndPNR, endCriteria, receivedFrom);
            }

            GDSConnector.SendStructuredEntry(jsonToSend);
            if (retrieve)
            {
                GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
            }
            else
            {
                InitialiseGDSPNR();
            }

            // Returns true on success, as IgnoreBookingFile does.
            return !GDSCache.LastStructuredResponse.ErrorReturned;
        }

        /// <summary>
        /// Works like EndCurrentBookingFile with its own pair of codes. Without retrieve, the cache
        /// is reinitialised afterwards.
        /// </summary>
        public bool IgnoreBookingFile(bool retrieve, string reclocForRetrieveOnGalileo)
        {
            string ignoreCriteria = retrieve ? "21" : "20";

            GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? string.Format(XMLQueriesStandard.IgnorePNR, ignoreCriteria) : string.Format(JSONQueriesStandard.IgnorePNR, ignoreCriteria));

            if (retrieve)
            {
                GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
            }
            else
            {
                InitialiseGDSPNR();
            }

            // Returns true on success.
            return !GDSCache.LastStructuredResponse.ErrorReturned;
        }

        /// <summary>
        /// The booking counts as existing when the reinitialised cache contains a pnrHeader
        /// element.
        /// </summary>
        public bool DoesBookingFileExist()
        {
            InitialiseGDSPNR();

            return GDSCache.GDSPNR.Descendants("pnrHeader").Any();
        }

        /// <summary>
        /// The queue is exited first, and the booking is then ignored without retrieve, so the
        /// cache ends up reinitialised.
        /// </summary>
        public void ClearAAA()
        {
            QueueTransactions qTrans = new QueueTransactions();
            qTrans.IgnoreBookingFileAndExitQueue();
            IgnoreBookingFile(false, string.Empty);
        }
    }
}
