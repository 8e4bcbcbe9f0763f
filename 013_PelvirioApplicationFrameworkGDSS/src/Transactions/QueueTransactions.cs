/*
 * Runs Sabre queue operations as structured requests: each builds an XML template from
 * XMLQueriesStandard with string.Format, filling the connector's security token, IPCC, a local
 * timestamp and call-specific values. After each send, the result is read from the shared
 * GDSCache.LastStructuredResponse, so every check must directly follow its own send. Operations
 * that move through a queue then reload the current booking into the cache through
 * PutNextPNRInCache. The obsolete list-based BounceToQueue overloads build QueueBounceData items
 * and delegate to the list-of-objects overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.Models.GDS.Queues;
using Pelvirio.ApplicationFramework.GDS.Sabre.Resources;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Transactions
{
    public class QueueTransactions : IQueueTransactions
    {
        /// <summary>
        /// Returns a new, empty QueueData when the host reports an error or no identifier matches
        /// queueNumber.
        /// </summary>
        public QueueData QueueCount(string queueNumber)
        {
            QueueData returnValue = new();
            // Arguments are positional: the template's placeholders expect token, IPCC, timestamp,
            // request PCC and queue number in this order. The timestamp is local time without a
            // zone.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueCountSpecificQueue, GDSConnector.SecurityToken,
                                                   GDSConnector.IPCC,
                                                   DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                                   GDSConnector.RequestPCC,
                                                   queueNumber));

            if (!GDSCache.LastStructuredResponse.ErrorReturned)
            {
                // The comparison trims the attribute but not queueNumber, and is exact and
                // case-sensitive; only the first match is used.
                var queueinfo = (from queueInfoNode in GDSCache.LastStructuredResponse.RawResponse.Descendants(GDSCache.SNS2011 + "QueueInfo").Elements(GDSCache.SNS2011 + "QueueIdentifier")
                                 where queueInfoNode.Attribute("Number")?.Value?.Trim() == queueNumber
                                 select queueInfoNode).FirstOrDefault();
                if (queueinfo != null)
                {
                    returnValue = DecipherQueueCount(queueinfo);
                }
            }
            return returnValue;
        }
        public List<QueueData> QueueCountAll()
        {
            List<QueueData> returnValue = new();
            // The same single-queue template is sent with an empty queue number in place of a
            // specific one.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueCountSpecificQueue, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       GDSConnector.RequestPCC,
                                       System.String.Empty));

            // Descendants gathers QueueIdentifier elements at any depth under QueueInfo, and each
            // becomes one QueueData.
            var queueinfos = GDSCache.LastStructuredResponse.RawResponse.Descendants(GDSCache.SNS2011 + "QueueInfo").Descendants(GDSCache.SNS2011 + "QueueIdentifier");
            if (queueinfos.Any())
            {
                foreach (var queueData in queueinfos)
                {
                    returnValue.Add(DecipherQueueCount(queueData));
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Number and Count must be present: Attribute returns null when an attribute is absent, so
        /// .Value would throw. Convert.ToInt32 throws on non-numeric counts. A missing
        /// PseudoCityCode falls back to the request PCC.
        /// </summary>
        private QueueData DecipherQueueCount(System.Xml.Linq.XElement queueInfo)
        {
            QueueData returnValue = new QueueData
            {
                QNumber = queueInfo.Attribute("Number").Value,
                OfficeID = queueInfo.Attribute("PseudoCityCode")?.Value ?? GDSConnector.RequestPCC,
                TotalNumberOnQueue = Convert.ToInt32(queueInfo.Attribute("Count").Value),
                NickName = System.String.Empty
            };

            // The whole count is filed under the synthetic category "0"; the bookings placed with a
            // prefatory instruction code are also counted under that code as their category.
            returnValue.Categories.Add(new QueueCategory() { CategoryId = "0", CategoryName = "NonCat", NumInCategory = returnValue.TotalNumberOnQueue });
            // Example: Count 12 with codes whose counts are 3 and 4 gives categories 0 (12) and
            // the two codes (3 and 4). Summing the categories therefore counts bookings twice.
            foreach (var code in queueInfo.Elements(GDSCache.SNS2011 + "PrefatoryInstructionCode"))
            {
                returnValue.Categories.Add(new QueueCategory() { CategoryId = code.Attribute("Code").Value, CategoryName = code.Attribute("Code").Value, NumInCategory = Convert.ToInt32(code.Attribute("Count").Value) });
            }
            return returnValue;
        }
        /// <summary>
        /// Only queueNumber reaches the request. On success, the booking now current on the queue
        /// is loaded into the cache.
        /// </summary>
        public bool SignIntoQueue(string queueNumber, string queueCategoryId, string queueDateRangeId, bool browsingMode)
        {
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueSignOn, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       GDSConnector.RequestPCC,
                                       queueNumber
                                ));
            
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            PutNextPNRInCache();
            return true;
        }
        public bool IgnoreBookingFileAndExitQueue()
        {
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueNavigation, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       "QXI"));
            
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            PutNextPNRInCache();
            return true;
        }
        public bool IgnoreOntoQueue()
        {
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueNavigation, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       "I"));
            
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            PutNextPNRInCache();
            return true;
        }
        public bool EndBookingFileAndExitQueue(string recievedFrom)
        {
            return InternalEndBookingOnQueue(recievedFrom, "QXE");
        }
        public bool EndBookingWhilstOnQueue(bool retrieve, string recievedFrom, bool sendEmail)
        {
            // retrieve picks the ER navigation option over E; sendEmail does not affect the
            // request.
            string endOption = (retrieve) ? "ER" : "E";
            return InternalEndBookingOnQueue(recievedFrom, endOption);
        }
        private bool InternalEndBookingOnQueue(string recievedFrom, string NavigationOption)
        {
            
            // The received-from entry goes out first, as its own cryptic entry, and its response
            // isn't checked; only the navigation result decides the return value.
            if (!string.IsNullOrWhiteSpace(recievedFrom))
            {
                GDSConnector.SendCrypticEntry($"6{recievedFrom}");
            }

            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueNavigation, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       NavigationOption));
            
            
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            PutNextPNRInCache();
            return true;
        }

        public bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber)
        {
            return MoveAllOnQueue(origQueueNumber, newQueueNumber, null);
        }

        public bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber, Models.GDS.Queues.QueueData origQueueDetails)
        {
            // QueueMove takes the new queue before the original one, so swapping these two
            // arguments reverses the move.
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueMove, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       GDSConnector.RequestPCC,
                                       newQueueNumber,origQueueNumber
                                       ));
            
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            PutNextPNRInCache();
            return true;
        }

        public bool BounceToQueue(List<QueueBounceData> bounceData)
        {
            // More than one item uses the multi-queue request type; zero or one item uses
            // QueueInfo.
            string requestType = bounceData.Count() > 1 ? "MultiQueuePlace" : "QueueInfo";
            System.Collections.Generic.List<string> items = new();
            foreach (QueueBounceData queueBounceData in bounceData)
            {
                // A missing category is set to 1 on the caller's own object, so the change is
                // visible after the call.
                if (String.IsNullOrEmpty(queueBounceData.Category))
                {
                    queueBounceData.Category = "1";
                }
                // Only QueueNumber, Category and OfficeID go into each identifier, and identifiers
                // are joined with no separator.
                items.Add(string.Format(XMLQueriesStandard.QueuePlaceIdentifier, 
                    queueBounceData.QueueNumber, 
                    queueBounceData.Category,
                    queueBounceData.OfficeID));
            }
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueuePlaceOutline, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       requestType,
                                       String.Join("",items)
                                       ));
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }

            // Unlike navigation, placement doesn't reload the booking cache.
            return true;
        }

        [Obsolete]
        public bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges)
        {
            return this.BounceToQueue(officeID, queueNumbers, categories, dateRanges, "PELVIRIO");
        }

        [Obsolete]
        public bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges, string specificReceivedFrom)
        {
            List<QueueBounceData> bounceDatas = new();
            for (int i = 0; i < queueNumbers.Count; i++)
            {
                QueueBounceData bounceData = new()
                {
                    OfficeID = officeID.Count == 0 ? String.Empty : officeID.Count == 1 ? officeID.First() : officeID[i],
                    QueueNumber = queueNumbers[i],
                    SpecificReceivedFrom = specificReceivedFrom
                };
                // Example: queues [50, 60] with categories [2] give 50 category 2; 60 gets none
                // here and is set to 1 by the called overload.
                if (categories.Count > 0 && categories.Count > i)
                {
                    bounceData.Category = categories[i];
                }
                if(dateRanges.Count > 0 && dateRanges.Count > i)
                {
                    bounceData.DateRange = dateRanges[i];
                }
                bounceDatas.Add(bounceData);
            }
            return this.BounceToQueue(bounceDatas);
        }

        public bool RemoveFromQueue()
        {
            GDSConnector.SendStructuredEntry(string.Format(XMLQueriesStandard.QueueNavigation, GDSConnector.SecurityToken,
                                       GDSConnector.IPCC,
                                       DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                                       "QR"));
            
            if (GDSCache.LastStructuredResponse.ErrorReturned)
            {
                return false;
            }
            PutNextPNRInCache();
            return true;
        }
        private void PutNextPNRInCache()
        {
            // A new BookingFileTransactions is created for each refresh; it reloads whatever
            // booking is current after the navigation.
            BookingFileTransactions bookingFiles = new();
            bookingFiles.RetrieveCurrentBookingFile();
        }
    }
}
