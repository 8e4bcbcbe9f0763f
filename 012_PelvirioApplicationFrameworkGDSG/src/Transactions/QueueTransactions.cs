/*
 * Runs Galileo queue operations by sending structured (XML) or cryptic entries through
 * GDSConnector and reading the reply back from GDSCache, which holds the last structured and
 * cryptic responses. Each structured request uses either the current or the _OldDFL template,
 * chosen by GDSConnector.UseLatestDFL. Queue counts are parsed into QueueData objects with nested
 * categories and date ranges. The sign-in, exit, bounce and removal methods judge success from
 * error elements or message text, and on success some copy the reply into GDSCache.GDSPNR. Every
 * method reads the shared cache right after its own entry, so calls must not interleave, and
 * failures are mostly reported by returning false and setting ErrorReturned on the cached
 * response.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.GDS.Queues;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Galileo.Resources;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions
{
    public class QueueTransactions : IQueueTransactions
    {
        public QueueData QueueCount(string queueNumber)
        {
            // UseLatestDFL is a nullable bool read through .Value, so it must already be set
            // (SessionTransactions.UseGalileoUTADAA sets it), or an InvalidOperationException is
            // thrown.
            if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueCountSpecificQueue, queueNumber));
            else
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueCountSpecificQueue_OldDFL, queueNumber));

            // The parser reads GDSCache.LastStructuredResponse, so it sees the reply to the entry
            // sent just above.
            var queues = this.DecipherQueueCount();
            // When no HeaderCount element came back, an empty QueueData is returned instead of
            // null, so callers such as MoveAllOnQueue always receive an object.
            if (!queues.Any()) return new QueueData();

            // Only the first parsed queue is returned, even if the reply held more than one.
            return queues.First();
        }

        public List<QueueData> QueueCountAll()
        {
            // Sends the same template as QueueCount but with an empty queue number, and returns
            // the parsed list whole, which may be empty.
            if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueCountSpecificQueue, ""));
            else
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueCountSpecificQueue_OldDFL, ""));

            return this.DecipherQueueCount();
        }

        /// <summary>
        /// The cached root must contain a QueueCount element, or the Element chain throws a
        /// NullReferenceException.
        /// </summary>
        private List<QueueData> DecipherQueueCount()
        {
            var outQueues = new List<QueueData>();

            // Category data is not nested in HeaderCount; it sits in sibling elements that follow
            // each HeaderCount, and the loop below walks those siblings.
            var queues = GDSCache.LastStructuredResponse.RawResponse.Root.Element("QueueCount").Elements("HeaderCount");
            foreach ( var q in queues )
            {
                var queue = new QueueData()
                {
                    TotalNumberOnQueue = Convert.ToInt32(q.Element("TotPNRBFCnt").Value),
                    NickName = q.Element("QTitle").Value,
                    OfficeID = q.Element("PCC").Value.Trim(),
                    QNumber = q.Element("QNum").Value
                };

                // Every queue gets a category "0" named NonCat holding QPNRBFCnt; SignIntoQueue
                // maps "0" back to an empty category id.
                queue.Categories.Add(new QueueCategory()
                {
                    CategoryId = "0",
                    CategoryName = "NonCat",
                    NumInCategory = Convert.ToInt32(q.Element("QPNRBFCnt").Value)
                });

                // TakeWhile stops at the first following sibling not named CategoryDataCount; with
                // siblings CategoryDataCount, CategoryDataCount, HeaderCount it takes two, and the
                // next HeaderCount starts its own run.
                foreach ( var cat in q.ElementsAfterSelf().TakeWhile(cdc => cdc.Name == "CategoryDataCount") )
                {
                    var category = new QueueCategory()
                    {
                        CategoryId = cat.Element("Cat").Value,
                        CategoryName = cat.Element("CatTitle").Value,
                        NumInCategory = Convert.ToInt32(cat.Element("CatPNRCnt").Value),
                        DateRanges = new List<QueueDateRange>()
                    };
                    // Date ranges are read only when the element directly after the category is
                    // DateRangeCount; otherwise DateRanges stays an empty list.
                    if (cat.ElementsAfterSelf().Any() && cat.ElementsAfterSelf().First().Name == "DateRangeCount")
                    {                        
                        // Descendants finds DtRangeInfo at any depth inside that DateRangeCount
                        // block.
                        foreach( var dr in cat.ElementsAfterSelf().First().Descendants("DtRangeInfo" ))
                        {
                            category.DateRanges.Add(new QueueDateRange()
                            {
                                DateRangeId = dr.Element("DtRange").Value,
                                NumberInDateRange = Convert.ToInt32(dr.Element("DtRangePNRCnt").Value)
                            });
                        }
                    }
                    queue.Categories.Add(category);
                }

                outQueues.Add(queue);

            }

            return outQueues;
        }

        public bool SignIntoQueue(string queueNumber, string queueCategoryId, string queueDateRangeId, bool browsingMode)
        {
            // "0" is the NonCat bucket created by DecipherQueueCount; the sign-in request is sent
            // with a blank category for it.
            if (queueCategoryId == "0")
                queueCategoryId = "";

            if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.SignIntoQueue, queueNumber, queueCategoryId, queueDateRangeId));
            else
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.SignIntoQueue_OldDFL, queueNumber, queueCategoryId, queueDateRangeId));

            // Either a QueueErrText element or an already flagged error means failure; the flag is
            // set explicitly so that the QueueErrText case is marked as well.
            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("QueueErrText").Any() || GDSCache.LastStructuredResponse.ErrorReturned )
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                return false;
            }
            // On success the queue reply becomes the current booking file held in GDSCache.GDSPNR.
            GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
            return true;
        }

        public bool IgnoreBookingFileAndExitQueue()
        {
            if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(XMLQueriesStandard.QXIFromQueue);
            else
                GDSConnector.SendStructuredEntry(XMLQueriesStandard.QXIFromQueue_OldDFL);

            // Success is read from the QueueErrText message itself, so the reply must contain
            // QueueErrText with a Txt descendant, or First throws an InvalidOperationException.
            var queueErrText = GDSCache.LastStructuredResponse.RawResponse.Descendants("QueueErrText").First();
            var textElement = queueErrText.Descendants("Txt").First();
            var message = textElement.Value;

            // Text containing IGNORED or OFF counts as success; "OFF" also matches any longer text
            // that contains it, such as "OFF QUEUE".
            if (message.Contains("IGNORED") || message.Contains("OFF"))
            {
                return true;
            }
            GDSCache.LastStructuredResponse.ErrorReturned = true;
            return false;
        }

        /// <summary>
        /// Ends the current booking file (without redisplay) and leaves the queue.
        /// </summary>
        public bool EndBookingFileAndExitQueue(string recievedFrom)
        {
            var bft = new Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.BookingFileTransactions();
            // && short-circuits, so the queue exit is sent only after the booking file has ended
            // successfully.
            return bft.EndCurrentBookingFile(false, recievedFrom, false) && this.IgnoreBookingFileAndExitQueue();
        }

        public bool IgnoreOntoQueue()
        {
            var bft = new Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.BookingFileTransactions();
            var result = bft.IgnoreBookingFile(false, string.Empty);
            // GDSPNR is replaced with the last response whether or not the ignore succeeded.
            GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
            return result;
        }

        public bool EndBookingWhilstOnQueue(bool retrieve, string recievedFrom, bool sendEmail)
        {
            var bft = new Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.BookingFileTransactions();
            var result = bft.EndCurrentBookingFile(retrieve, recievedFrom, sendEmail);
            if (result)
            {
                GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
            }
            // All returns true on an empty ErrorMessages list, so a failed end that produced no
            // messages is also reported as success.
            if (!result)
            {
                // Ending the last booking of a queue reports QUEUE EMPTY, which is still a success.
                result = GDSCache.LastStructuredResponse.ErrorMessages.All(em => em.Contains("QUEUE EMPTY"));
            }
            return result;
        }

        public bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber)
        {
            var queue = this.QueueCount(origQueueNumber);
            return MoveAllOnQueue(origQueueNumber, newQueueNumber, queue);
        }

        public bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber, QueueData origQueueDetails)
        {
            // Moves go in batches of 950; for example 2000 items gives 2000/950 = 2.105, rounded
            // up to 3 entries, while 0 items sends none and leaves the earlier cryptic response to
            // decide the result.
            var maxCount = Math.Ceiling(Convert.ToDecimal(origQueueDetails.TotalNumberOnQueue) / 950);
            for (int i = 0; i < maxCount; i++)
            {
                // The same entry text, with its 950 limit matching the divisor above, is sent
                // maxCount times.
                GDSConnector.SendCrypticEntry($"QB{origQueueNumber}/{newQueueNumber}-950", true);
            }
            // Only the last cryptic response is checked: true when the final move reported no error.
            return !GDSCache.LastCrypticResponse.ErrorReturned;
        }

        public bool BounceToQueue(List<QueueBounceData> bounceData)
        {
            var sbQEBbit = new StringBuilder();
            foreach ( var bit in bounceData)
            {
                // A missing host defaults to "1G"; this is written back into the caller's
                // QueueBounceData object.
                if (string.IsNullOrEmpty(bit.HostGDS))
                    bit.HostGDS = "1G";

                // Each item adds one QEBQueueCatArray fragment, and the fragments are concatenated
                // into a single request.
                sbQEBbit.AppendFormat(XMLQueriesStandard.QEBQueueCatArray, bit.HostGDS ,bit.OfficeID, bit.QueueNumber, bit.Category, bit.DateRange);
            }

            if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueEndAndBounce, bounceData.First().SpecificReceivedFrom, sbQEBbit));
            else
                GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueEndAndBounce_OldDFL, bounceData.First().SpecificReceivedFrom, sbQEBbit));

            var endMessages = GDSCache.LastStructuredResponse.RawResponse.Descendants("EndTransaction").Descendants("EndTransactMessage");
            var cruleErrors = GDSCache.LastStructuredResponse.RawResponse.Descendants("CustomCheckRuleExecute").Descendants("CCRuleExecute");
            var transactionErrors = GDSCache.LastStructuredResponse.RawResponse.Descendants("TransactionErrorCode");

            if ( endMessages.Any() || GDSCache.LastStructuredResponse.ErrorReturned)
            {
                // Success here needs every end message to contain OFF QUEUE, ON Q or OFF Q;
                // otherwise each message text is copied into ErrorMessages.
                if (endMessages.All(etm => etm.Element("Text").Value.Contains("OFF QUEUE") || etm.Element("Text").Value.Contains("ON Q") || etm.Element("Text").Value.Contains("OFF Q")))
                    return true;
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                foreach (var em in endMessages)
                {
                    GDSCache.LastStructuredResponse.ErrorMessages.Add(em.Element("Text").Value);
                }
                return false;
            }
            else if (cruleErrors.Any())
            {
                GDSCache.LastCrypticResponse.ErrorReturned = true;
                foreach (var em in cruleErrors)
                {
                    GDSCache.LastStructuredResponse.ErrorMessages.Add(em.Element("Msg").Value);
                }
                return false;
            }
            else if (transactionErrors.Any())
            {
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                return false;
            }

            return true;
        }

        [Obsolete]
        public bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges)
        {
            // Supplies the fixed received-from value "PELVIRIO" to the five-list overload.
            return this.BounceToQueue(officeID, queueNumbers, categories, dateRanges, "PELVIRIO");
        }

        [Obsolete]
        public bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges, string specificReceivedFrom)
        {
            var bounceData = new List<QueueBounceData>();
            for (int i = 0; i < queueNumbers.Count; i++)
            {
                var bd = new QueueBounceData()
                {
                    OfficeID = officeID.Count == 0 ? string.Empty : officeID.Count == 1 ? officeID.First() : officeID[i],
                    QueueNumber = queueNumbers[i],
                    SpecificReceivedFrom = specificReceivedFrom
                };
                // Categories and date ranges are optional per position: a list shorter than
                // queueNumbers leaves the later items unset.
                if (categories.Count > 0 && categories.Count > i)
                {
                    bd.Category = categories[i];
                }
                if (dateRanges.Count > 0 && dateRanges.Count > i)
                {
                    bd.DateRange = dateRanges[i];
                }
                bounceData.Add(bd);
            }
            return this.BounceToQueue(bounceData);
        }

        public bool RemoveFromQueue()
        {
            if (GDSConnector.UseLatestDFL.Value)
                GDSConnector.SendStructuredEntry(XMLQueriesStandard.RemoveFromQueue);
            else
                GDSConnector.SendStructuredEntry(XMLQueriesStandard.RemoveFromQueue_OldDFL);

            if (GDSCache.LastStructuredResponse.RawResponse.Descendants("QueueErrText").Any() || GDSCache.LastStructuredResponse.ErrorReturned)
            {
                // A first QueueErrText whose TextMsg/Txt is exactly "OFF QUEUE" still counts as
                // success, and GDSPNR is cleared.
                if (GDSCache.LastStructuredResponse.RawResponse.Descendants("QueueErrText").FirstOrDefault()?.Element("TextMsg")?.Element("Txt")?.Value == "OFF QUEUE")
                {
                    GDSCache.GDSPNR = null;
                    return true;
                }
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                return false;
            }
            // With no queue error, the reply becomes the current booking file.
            GDSCache.GDSPNR = GDSCache.LastStructuredResponse.RawResponse;
            return true;
        }
    }
}
