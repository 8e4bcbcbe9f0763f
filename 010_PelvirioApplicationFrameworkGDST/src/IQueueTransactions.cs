/*
 * Declares queue work: counting one queue or all of them, signing into a queue with category, date
 * range and a browsing flag, ending or ignoring the booking file while on or leaving a queue,
 * removing an item, moving everything from one queue number to another, and bouncing to other
 * queues.
 */
using Pelvirio.ApplicationFramework.Models.GDS.Queues;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.GDS.Transactions
{
    public interface IQueueTransactions
    {
        QueueData QueueCount(string queueNumber);
        List<QueueData> QueueCountAll();
        bool SignIntoQueue(string queueNumber, string queueCategoryId, string queueDateRangeId, bool browsingMode);
        bool EndBookingFileAndExitQueue(string recievedFrom);
        bool IgnoreBookingFileAndExitQueue();
        bool EndBookingWhilstOnQueue(bool retrieve, string recievedFrom, bool sendEmail);
        bool IgnoreOntoQueue();
        bool RemoveFromQueue();
        bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber);
        bool MoveAllOnQueue(string origQueueNumber, string newQueueNumber, QueueData origQueueDetails);

        /// <summary>
        /// Both BounceToQueue overloads that take four separate string lists are marked obsolete;
        /// the overload taking a QueueBounceData list is the only one left unmarked.
        /// </summary>
        [System.Obsolete]
        bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges);

        [System.Obsolete]
        bool BounceToQueue(List<string> officeID, List<string> queueNumbers, List<string> categories, List<string> dateRanges, string specificRecievedFrom);
        bool BounceToQueue(List<QueueBounceData> bounceData);
    }
}
