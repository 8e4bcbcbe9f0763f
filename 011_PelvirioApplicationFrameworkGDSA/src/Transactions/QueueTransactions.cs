/*
 * Runs queue work in a GDS session: counting bookings on queues, signing in, ignoring, removing or
 * exiting, ending bookings, moving a whole queue and bouncing or placing bookings onto queues.
 * Most operations branch on GDSConnector.WebServicesModeOn. One branch sends structured XML
 * entries and the other sends cryptic command text. Each branch reads its outcome from the
 * response that GDSConnector leaves in GDSCache. After an operation leaves the session on a new
 * queue item, PutNextPNRInCache reloads the current booking into the cache. A static browsing flag
 * is set by a cryptic sign-in and cleared by exiting. While it is set, ending, bouncing and
 * removing throw WrongImplementation.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Resources;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.Exceptions;
using Pelvirio.ApplicationFramework.Models.GDS.Queues;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions
{
    public class QueueTransactions : IQueueTransactions
    {
        /// <summary>
        /// Static, so every instance of this class shares it for the life of the process. Only the
        /// cryptic path of SignIntoQueue sets it, and only IgnoreBookingFileAndExitQueue clears it.
        /// </summary>
        private static bool isInBrowsingMode;

        #region Queue Count
        /// <summary>
        /// Fetches the counts for every queue and keeps the display whose queue number text exactly
        /// equals queueNumber. If no display matches, the result has only QNumber set, with no
        /// categories and no total.
        /// </summary>
        public QueueData QueueCount(String queueNumber)
        {
            var qData = new QueueData { QNumber = queueNumber };

            GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? XMLQueriesStandard.QueueCountTotal : JSONQueriesStandard.QueueCountTotal);

            // The query is lazy, so it runs once for Any and again for First. Both runs read the
            // same cached response.
            var queueCounts = from qcd in GDSCache.LastStructuredResponse.RawResponse.Descendants("standardQueueCountDisplay")
                              where qcd.Element("queueNumber").Element("queueDetails").Element("number").Value == queueNumber
                              select qcd;

            if (queueCounts.Any())
                qData = DecipherQueueCount(queueCounts.First());

            return qData;
        }

        /// <summary>
        /// Adds one QueueData per standardQueueCountDisplay, in response order. An empty list comes
        /// back when the response has none.
        /// </summary>
        public List<QueueData> QueueCountAll()
        {
            var qData = new List<QueueData>();

            GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? XMLQueriesStandard.QueueCountTotal : JSONQueriesStandard.QueueCountTotal);

            foreach (var queue in GDSCache.LastStructuredResponse.RawResponse.Descendants("standardQueueCountDisplay"))
            {
                qData.Add(DecipherQueueCount(queue));
            }

            return qData;
        }

        /// <summary>
        /// Turns one queue display into a QueueData. Entries that share an item number merge into
        /// one category. Entries whose identification type is 1 to 4 also add a date range to that
        /// category. The total is the sum of all category counts.
        /// </summary>
        private QueueData DecipherQueueCount(XElement queueInfo)
        {
            var qData = new QueueData
            {
                QNumber = queueInfo.Element("queueNumber").Element("queueDetails").Element("number").Value,
                NickName = queueInfo.Element("queueName").Element("referenceDetails").Element("value").Value
            };

            var queueCatCounts = queueInfo.Descendants("categoryAndCount");

            // When no entry has a type starting with "C" and item number "0", an empty category
            // "0" named NonCat is added first. Later date-range entries for item 0 then merge into
            // it. Example: with no C entry, entries for item 0 of type 1 (count 3) and type 2
            // (count 2) give NonCat a count of 5 and two date ranges.
            if (!queueCatCounts.Elements("categoryAndDateRange").Elements("subQueueInfoDetails").Where(sqi => sqi.Element("identificationType")?.Value.StartsWith("C") == true && sqi.Element("itemNumber")?.Value == "0").Any())
            {
                var qCat = new QueueCategory { CategoryId = "0", CategoryName = "NonCat", NumInCategory = 0 };
                qData.Categories.Add(qCat);
            }

            foreach (var queueCatCount in queueCatCounts)
            {
                // A missing itemNumber, subQueueInfoDetails or queueCount element throws
                // NullReferenceException, and the whole count fails.
                string catNum = queueCatCount.Element("categoryAndDateRange").Element("subQueueInfoDetails").Element("itemNumber").Value;
                string catName = queueCatCount.Element("categoryAndDateRange").Element("subQueueInfoDetails").Element("itemDescription") != null ?
                    queueCatCount.Element("categoryAndDateRange").Element("subQueueInfoDetails").Element("itemDescription").Value : String.Empty;
                // Only the first queueDetails is read. Convert.ToInt32 throws FormatException on
                // non-numeric text.
                int catCount = Convert.ToInt32(queueCatCount.Element("queueCount").Elements("queueDetails").First().Element("numberOfItems").Value);

                var idType = queueCatCount.Element("categoryAndDateRange").Element("subQueueInfoDetails").Element("identificationType").Value;
                // Identification types 1 to 4 make a date range that carries this entry's count.
                // Any other type, such as one starting with "C", gives null and only adds to the
                // category count.
                QueueDateRange queueDate = (idType == "1" || idType == "2" || idType == "3" || idType == "4") ?
                        new QueueDateRange { DateRangeId = idType, NumberInDateRange = catCount } : null;

                // Merges by category id. Example: a C-typed entry for category 5 with count 10,
                // then a type 1 entry for category 5 with count 4, leave one category 5 with
                // NumInCategory 14 and one date range 1 holding 4.
                var queueCat = from qc in qData.Categories
                               where qc.CategoryId == catNum
                               select qc;
                if (queueCat.Any())
                {
                    if (queueDate != null)
                        queueCat.First().DateRanges.Add(queueDate);
                    queueCat.First().NumInCategory += catCount;
                }
                else
                {
                    // The category name comes from the first entry seen for that id. Names on
                    // later entries are ignored.
                    var qCat = new QueueCategory { CategoryId = catNum, CategoryName = catName, NumInCategory = catCount };
                    if (queueDate != null)
                        qCat.DateRanges.Add(queueDate);

                    qData.Categories.Add(qCat);
                }
            }

            // Adds each category count onto TotalNumberOnQueue, so the total matches the
            // categories built above.
            qData.Categories.ForEach(qdataCat => qData.TotalNumberOnQueue += qdataCat.NumInCategory);
            return qData;
        }

        #endregion

        #region Sign Into Queue
        /// <summary>
        /// The web-services path is taken before the browsing flag is recorded, so that path never
        /// changes the flag. The cryptic command is QS, or QSB when browsing, plus the queue
        /// number, an optional C plus category and an optional D plus date range. Example: queue
        /// "12", category "3", no date range and not browsing build "QS12C3".
        /// </summary>
        public bool SignIntoQueue(string queueNumber, string queueCategoryId, string queueDateRangeId, bool browsingMode)
        {
            if (GDSConnector.WebServicesModeOn)
                return SignIntoQueue_WS(queueNumber, queueCategoryId, queueDateRangeId, browsingMode);

            isInBrowsingMode = browsingMode;
            var cmd = new StringBuilder();
            if (browsingMode)
                cmd.AppendFormat(String.Format("QSB{0}", queueNumber));
            else
                cmd.AppendFormat(String.Format("QS{0}", queueNumber));

            if (!String.IsNullOrEmpty(queueCategoryId))
                cmd.AppendFormat("C{0}", queueCategoryId);
            if (!String.IsNullOrEmpty(queueDateRangeId))
                cmd.AppendFormat("D{0}", queueDateRangeId);

            GDSConnector.SendCrypticEntry(cmd.ToString());
            // Loads the booking now at the head of the queue. A failure here is swallowed, so the
            // result depends only on the response texts checked below.
            PutNextPNRInCache();

            // The last cryptic response may be the one from the booking retrieval rather than from
            // the QS entry.
            return !GDSCache.LastCrypticResponse.RawResponse.Contains("QUEUE CATEGORY EMPTY") && !GDSCache.LastCrypticResponse.RawResponse.Contains("QUEUE NOT ASSIGNED");
        }

        #endregion

        #region Ignore/Remove/Exit from Queue
        /// <summary>
        /// The flag is cleared before either path runs, so browsing restrictions lift even when the
        /// exit itself fails.
        /// </summary>
        public bool IgnoreBookingFileAndExitQueue()
        {
            isInBrowsingMode = false;

            if (GDSConnector.WebServicesModeOn)
                return IgnoreExitOrRemoveFromQueue_WS("Exit");

            GDSConnector.SendCrypticEntry("QI");

            // Succeeds only when the response confirms the booking was ignored and the session is
            // off the queue.
            return GDSCache.LastCrypticResponse.RawResponse.Contains("IGNORED - OFF QUEUE");
        }

        public bool IgnoreOntoQueue()
        {
            if (GDSConnector.WebServicesModeOn)
                return IgnoreExitOrRemoveFromQueue_WS("Ignore");

            // Ignores the current booking and moves on. The next booking is then cached, so the
            // response checked below may come from that retrieval.
            GDSConnector.SendCrypticEntry("IG");
            PutNextPNRInCache();

            return !GDSCache.LastCrypticResponse.RawResponse.Contains("ENTRY VALID ONLY FROM QUEUE");
        }

        #endregion

        #region End Booking

        /// <summary>
        /// Has no web-services branch and always sends cryptic entries. The received-from entry
        /// goes first when it is given. Only the QF response decides the result.
        /// </summary>
        public bool EndBookingFileAndExitQueue(string recievedFrom)
        {
            if (isInBrowsingMode)
                throw new WrongImplementation("Cannot EndBookingFileAndExitQueue when in browsing mode");

            if (!String.IsNullOrEmpty(recievedFrom))
                GDSConnector.SendCrypticEntry(String.Format("RF{0}", recievedFrom));
            GDSConnector.SendCrypticEntry("QF");
            return GDSCache.LastCrypticResponse.RawResponse.Contains(@"END OF TRANSACTION COMPLETE");
        }

        /// <summary>
        /// Delegates the end to BookingFileTransactions. Only on success is the last structured
        /// response copied into GDSCache.GDSPNR.
        /// </summary>
        public bool EndBookingWhilstOnQueue(bool retrieve, string recievedFrom, bool sendEmail)
        {
            var bft = new Transactions.BookingFile.BookingFileTransactions();
            bool success = bft.EndCurrentBookingFile(retrieve, recievedFrom, sendEmail);

            if (success)
                GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;

            return success;
        }

        #endregion

        #region Move All On Queue
        /// <summary>
        /// Moves all the bookings on a queue to the new queue number.
        /// No more than 500 bookings can be moved at once, so larger queue areas are moved in several rounds.
        /// </summary>
        public bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber)
        {
            // Reads the current counts first, so each move knows how many bookings sit in each
            // category and date range.
            var qCount = QueueCount(origQueueNumber);
            return MoveAllOnQueue(origQueueNumber, newQueueNumber, qCount);
        }

        /// <summary>
        /// Sends nothing and returns true when the total is zero. Otherwise it moves each non-empty
        /// category, one date range at a time when it has date ranges and as a whole when it has
        /// none.
        /// </summary>
        public bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber, QueueData origQueueDetails)
        {
            if (origQueueDetails.TotalNumberOnQueue > 0)
            {
                foreach (var queueCat in origQueueDetails.Categories.Where(s => s.NumInCategory > 0))
                {
                    if (queueCat.DateRanges.Count() > 0)
                    {
                        foreach (var dateRange in queueCat.DateRanges)
                        {
                            InternalMoveAllOnQueue(origQueueNumber, newQueueNumber, queueCat.CategoryId, dateRange.DateRangeId, dateRange.NumberInDateRange);
                        }
                    }
                    else
                        InternalMoveAllOnQueue(origQueueNumber, newQueueNumber, queueCat.CategoryId, null, queueCat.NumInCategory);
                }
                // Only the last structured response decides success, so failures in earlier move
                // entries are not seen here.
                if (GDSCache.LastStructuredResponse.RawResponse.Descendants("goodResponse").Any())
                    return true;
                else
                {
                    // Marks the cached response as failed so that callers who check ErrorReturned
                    // see the failure.
                    GDSCache.LastStructuredResponse.ErrorReturned = true;
                    return false;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// Moves one queue area in batches. The date-range fragment is left empty when no date
        /// range is given, so the query then covers the whole category.
        /// </summary>
        private void InternalMoveAllOnQueue(string queueFromNum, string queueToNum, string queueCategory, string queueDateRange, int totalNumOnQueueArea)
        {
            var sDateRange = String.IsNullOrEmpty(queueDateRange) ? String.Empty : GDSConnector.WebServicesModeOn ? String.Format(XMLQueriesStandard.QueueMoveDateRange, queueDateRange) : String.Format(JSONQueriesStandard.QueueMoveDateRange, queueDateRange);
            const int queueMoveMaxTransfer = 500; //only allows max of 500 to be moved at any one time

            if (totalNumOnQueueArea > queueMoveMaxTransfer)
            {
                // Decimal division keeps the fraction for Ceiling. Example: 1,234 bookings give 3
                // rounds. The loop sends 2 entries of 500, which leaves 234 for the final entry.
                decimal rounds = Math.Ceiling((decimal)totalNumOnQueueArea / queueMoveMaxTransfer);
                for (int i = 0; i < rounds - 1; i++)
                {
                    string numToMove = GDSConnector.WebServicesModeOn ? String.Format(XMLQueriesStandard.QueueMoveNumberToMove, queueMoveMaxTransfer) : String.Format(JSONQueriesStandard.QueueMoveNumberToMove, queueMoveMaxTransfer);
                    GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? String.Format(XMLQueriesStandard.QueueMove, queueFromNum, queueCategory, sDateRange, queueToNum, numToMove) : String.Format(JSONQueriesStandard.QueueMove, queueFromNum, queueCategory, sDateRange, queueToNum, numToMove));
                    totalNumOnQueueArea -= queueMoveMaxTransfer;
                }
            }
            // The final entry passes an empty number-to-move, so no explicit count is sent. For
            // areas of 500 or fewer, this is the only entry.
            GDSConnector.SendStructuredEntry(GDSConnector.WebServicesModeOn ? String.Format(XMLQueriesStandard.QueueMove, queueFromNum, queueCategory, sDateRange, queueToNum, String.Empty) : String.Format(JSONQueriesStandard.QueueMove, queueFromNum, queueCategory, sDateRange, queueToNum, String.Empty));
        }
        #endregion

        #region Bounce To Queue/Place On Queue

        /// <summary>
        /// The browsing check runs before the web-services branch, so it applies to both paths. An
        /// empty list makes First throw InvalidOperationException.
        /// </summary>
        public bool BounceToQueue(List<QueueBounceData> bounceData)
        {
            if (isInBrowsingMode)
                throw new WrongImplementation("Cannot BounceToQueue when in browsing mode");

            if (GDSConnector.WebServicesModeOn)
                return BounceToQueue_WS(bounceData);

            //this only really applies when we have multiple Bounces but we only want to send this once and not for each Queue
            if (!String.Equals(bounceData.First().SpecificReceivedFrom, "NONE", StringComparison.OrdinalIgnoreCase))
                GDSConnector.SendCrypticEntry(String.Format("RF{0}", bounceData.First().SpecificReceivedFrom));

            List<string> answers = new List<string>();
            StringBuilder cmd = new StringBuilder();

            // QE is sent for a single target and QM for several. Example: office "ABC", queue "5",
            // category "2" and date range "1" build "QE/ABC/5C2D1".
            if (bounceData.Count == 1)
                cmd.Append("QE");
            else
                cmd.Append("QM");

            foreach (var bounce in bounceData)
            {
                if (!String.IsNullOrEmpty(bounce.OfficeID))		// BounceToQueue and OfficeID specified
                    cmd.AppendFormat("/{0}/", bounce.OfficeID);

                cmd.Append(bounce.QueueNumber);
                if (!String.IsNullOrEmpty(bounce.Category))
                    cmd.AppendFormat("C{0}", bounce.Category);
                if (!String.IsNullOrEmpty(bounce.DateRange))
                    cmd.AppendFormat("D{0}", bounce.DateRange);
            }

            GDSConnector.SendCrypticEntry(cmd.ToString());

            // The entry is resent once when the first response contains WARNING.
            if (GDSCache.LastCrypticResponse.RawResponse.Contains("WARNING"))
                GDSConnector.SendCrypticEntry(cmd.ToString());

            //second Bounce to a queue that is empty causes a 'WARNING' in cryptic response to stop bouncing to unpopulated queue
            //check to see if it has happened & resend, and if still WARNING, flag the error
            if (GDSCache.LastCrypticResponse.RawResponse.Contains("WARNING"))
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
            }

            // The answers list holds at most this one response. It is filled when a warning
            // remains or when the connector already flagged an error.
            if (GDSCache.LastCrypticResponse.ErrorReturned)
                answers.Add(GDSCache.LastCrypticResponse.RawResponse);

            if (answers.Count() > 0)
            {
                // With one answer, the join leaves the raw response unchanged. The error flag is
                // set again so that the false result matches the cache.
                GDSCache.LastCrypticResponse.RawResponse = String.Join(Environment.NewLine, answers.ToArray());
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Bounce to Queue using the given Office IDs and the default received from
        /// </summary>
        [Obsolete] //use Bounce to Queue with a QueueBounceData object instead
        public bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges)
        {
            // Uses a fixed default received-from text and delegates to the overload below.
            if (isInBrowsingMode)
                throw new WrongImplementation("Cannot BounceToQueue when in browsing mode");

            return BounceToQueue(officeID, queueNumbers, categories, dateRanges, "PELVIRIO");
        }

        [Obsolete] //use Bounce to Queue with a QueueBounceData object instead
        public bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges, string specificRecievedFrom)
        {
            if (isInBrowsingMode)
                throw new WrongImplementation("Cannot BounceToQueue when in browsing mode");

            var qBounce = new List<QueueBounceData>();
            for (int i = 0; i < queueNumbers.Count(); i++)
            {
                // With no office IDs, no office is used. With one, it is shared by every queue.
                // Otherwise the office list is indexed alongside the queues and throws
                // ArgumentOutOfRangeException if it is shorter.
                var qb = new QueueBounceData { OfficeID = officeID.Count == 0 ? null : officeID.Count == 1 ? officeID.First() : officeID[i], QueueNumber = queueNumbers[i], SpecificReceivedFrom = specificRecievedFrom };
                // A category or date range is added only when its list reaches this index, so
                // shorter lists leave the later queues without one.
                if (categories.Count() > 0 && categories.Count() > i)
                    qb.Category = categories[i];
                if (dateRanges.Count() > 0 && dateRanges.Count() > i)
                    qb.DateRange = dateRanges[i];

                qBounce.Add(qb);
            }

            return BounceToQueue(qBounce);
        }

        public bool RemoveFromQueue()
        {
            if (isInBrowsingMode)
                throw new WrongImplementation("Cannot RemoveFromQueue when in browsing mode");

            if(GDSConnector.WebServicesModeOn)
                return IgnoreExitOrRemoveFromQueue_WS("Remove");

            // Removes the current booking from the queue and then caches the next one. The result
            // is false only when the response says the entry is valid only from a queue.
            GDSConnector.SendCrypticEntry("QN");
            PutNextPNRInCache();

            return !GDSCache.LastCrypticResponse.RawResponse.Contains("ENTRY ONLY VALID FROM QUEUE");
        }

        private bool IgnoreExitOrRemoveFromQueue_WS(string Action)
        {
            string actionCode = string.Empty;
            // Maps the action name to the code that the structured request expects. Any other name
            // leaves the code empty.
            switch (Action)
            {
                case "Ignore":
                    actionCode = "218";
                    break;
                case "Remove":
                    actionCode = "217";
                    break;
                case "Exit":
                    actionCode = "216";
                    break;
            }

            GDSConnector.SendStructuredEntry(String.Format(XMLQueriesStandard.QueueIgnoreOrRemove, actionCode));

            // Error code 79E returns false before any booking is cached. Any other error falls
            // through to the ErrorReturned check.
            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").Where(edg => edg.Element("errorInfo").Element("errorDetails").Element("errorCode").Value == "79E").Any())
                return false;

            // ErrorReturned is read after this retrieval runs.
            PutNextPNRInCache();

            return !GDSCache.LastStructuredResponse.ErrorReturned;
        }

        private bool SignIntoQueue_WS(string queueNumber, string queueCategoryId, string queueDateRangeId, bool browsingMode)
        {
            // Adds the sub-queue node only when a date-range id is given. A null category is
            // formatted as empty text.
            var queueDateNode = string.IsNullOrEmpty(queueDateRangeId) ? string.Empty : string.Format("<subQueueInfo><subQueueInfoDetails><identificationType>{0}</identificationType></subQueueInfoDetails></subQueueInfo>", queueDateRangeId);

            GDSConnector.SendStructuredEntry(String.Format(XMLQueriesStandard.QueueSignIn, queueNumber, queueCategoryId, queueDateNode));       //XML

            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").Any())
            {
                // Error 930 makes the sign-in resend the request once. Any other error
                // returns false.
                if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").First().Element("errorInfo").Element("errorDetails").Element("errorCode").Value == "930")
                {
                    GDSConnector.SendStructuredEntry(String.Format(XMLQueriesStandard.QueueSignIn, queueNumber, queueCategoryId, queueDateNode));
                    if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").Any())
                        return false;
                    PutNextPNRInCache();
                }
                else
                    return false;
            }
            else
                PutNextPNRInCache();

            return true;
        }

        private bool BounceToQueue_WS(List<QueueBounceData> bounceData)
        {
            // Builds one target group per bounce, each with an optional date-range node and office
            // node. All groups are wrapped into a single request.
            StringBuilder sbBounce = new StringBuilder();

            foreach (var bounce in bounceData)
            {
                // build XML query for Bounce to specified queues
                string dateRange = String.IsNullOrEmpty(bounce.DateRange) ? string.Empty : String.Format("<subQueueInfo><subQueueInfoDetails><identificationType>{0}</identificationType></subQueueInfoDetails></subQueueInfo>", bounce.DateRange);
                string officeID = String.IsNullOrEmpty(bounce.OfficeID) ? string.Empty : String.Format("<targetOffice><internalIdDetails><inhouseId>{0}</inhouseId></internalIdDetails></targetOffice>", bounce.OfficeID);
                sbBounce.AppendFormat(XMLQueriesStandard.QueueBounceQueueGroup, bounce.QueueNumber, bounce.Category, dateRange, officeID);
            }
            GDSConnector.SendStructuredEntry(String.Format(XMLQueriesStandard.QueueBounceFromQueue, sbBounce.ToString()));

            // Any error group in the response fails the whole bounce, and no booking is cached.
            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").Any())
                return false;

            PutNextPNRInCache();
            return true;
        }
        #endregion

        /// <summary>
        /// Internal, so it can be called from elsewhere in this assembly. The qualifier is 3
        /// without an office and 4 with one. The category defaults to "0". The date range is sent
        /// as a placement time mode.
        /// </summary>
        internal bool PlaceOnQueue_WS(List<QueueBounceData> bounceData)
        {
            StringBuilder sbPlace = new StringBuilder();

            foreach (var place in bounceData)
            {
                // build XML query for Place to specified queues
                string qualifier = string.IsNullOrEmpty(place.OfficeID) ? "3" : "4";
                string placingOffice = string.IsNullOrEmpty(place.OfficeID) ? String.Empty : "<originatorDetails><inHouseIdentification1>" + place.OfficeID + "</inHouseIdentification1></originatorDetails>";
                string category = string.IsNullOrEmpty(place.Category) ? "0" : place.Category;
                string dateRange = string.IsNullOrEmpty(place.DateRange) ? String.Empty : "<placementDate><timeMode>" + place.DateRange + "</timeMode></placementDate>";

                sbPlace.AppendFormat(XMLQueriesStandard.QueuePlaceTargetDetails, qualifier, placingOffice, place.QueueNumber, category, dateRange);
            }

            var generalInfo = new Transactions.BookingFile.GeneralInfoTransactions();
            // The record locator comes from the booking currently open in the session, read while
            // the request is being built.
            GDSConnector.SendStructuredEntry(String.Format(XMLQueriesStandard.QueuePlace, sbPlace.ToString(), generalInfo.GetGeneralInfo().RecordLocator));

            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("errorDetailsgroup").Any())
                return false;

            PutNextPNRInCache();
            return true;
        }

        /// <summary>
        /// Refreshes the cached booking after a queue step. Every exception is caught and ignored,
        /// because an empty queue has no booking to load and the caller's queue loop must keep
        /// running.
        /// </summary>
        private void PutNextPNRInCache()
        {
            try
            {
                //put the latest PNR into the cache
                var bft = new Transactions.BookingFile.BookingFileTransactions();
                bft.RetrieveCurrentBookingFile();
            }
            catch (Exception)
            {
                //The BF may be empty or lack sufficient information
                //This is to be expected if there are no more items to process, so catch the exception(but don't handle it) so as not to break the Queue Loop
            }
        }
    }
}
