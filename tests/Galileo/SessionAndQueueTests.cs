/*
 * Drives the Galileo connector's session, queue and booking-list transactions through a
 * GalileoHostSession, so each test works on its own copy of the data and queue changes do not
 * carry over. Each step is checked by what the host reports afterwards, read back through
 * GetGDSSessionInfo, QueueCount, GetGeneralInfo and the last structured or cryptic response.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Pelvirio.Tests.Galileo
{
    /// <summary>
    /// The Galileo connector's session and queue jobs as 017 (Ticket Inspector) runs them in web
    /// services mode.
    /// </summary>
    public class SessionAndQueueTests
    {
        [Fact]
        public void SessionInfoAndOfficeEmulation()
        {
            using (var host = new GalileoHostSession())
            {
                var session = host.Gds.SessionTransactions;
                Assert.True(session.SignOnIfRequired("ZAB", "SECRET"));

                var info = session.GetGDSSessionInfo();
                Assert.False(info.SessionError);
                Assert.Equal("1G", info.HostGDS);
                Assert.Equal("XQ1", info.AgencyPCC);
                Assert.False(info.CurrentlyOnQueue);

                // Emulating an office the host accepts changes the agency PCC that the session
                // reports; an office it refuses makes the call return false and leaves the error
                // in LastStructuredResponse.
                Assert.True(session.EmulateGDSID("ZAB", "SECRET", "7YB2", string.Empty));
                Assert.Equal("7YB2", session.GetGDSSessionInfo().AgencyPCC);

                Assert.False(session.EmulateGDSID("ZAB", "SECRET", "9ZZ9", string.Empty));
                Assert.True(host.Gds.HostTransactions.LastStructuredResponse.ErrorReturned);
            }
        }

        [Fact]
        public void SignOffThenSignOnIfRequiredSignsOnAgain()
        {
            using (var host = new GalileoHostSession())
            {
                var session = host.Gds.SessionTransactions;
                // After SignOff the session reports an error. SignOn with an empty password is
                // refused, and SignOnIfRequired then signs on again.
                Assert.True(session.SignOff());
                Assert.True(session.GetGDSSessionInfo().SessionError);

                Assert.False(session.SignOn("ZAB", string.Empty));
                Assert.True(session.SignOnIfRequired("ZAB", "secret"));
                Assert.False(session.GetGDSSessionInfo().SessionError);
            }
        }

        [Fact]
        public void WrongWebServicesPasswordIsReportedAsSessionError()
        {
            // The wrong password goes into the web services credentials, so the host replies with
            // an Error root element instead of session information.
            using (var host = new GalileoHostSession(password: "WRONG"))
            {
                var info = host.Gds.SessionTransactions.GetGDSSessionInfo();

                Assert.True(info.SessionError);
                Assert.True(host.Gds.HostTransactions.LastStructuredResponse.ErrorReturned);
                Assert.Equal("Error", host.Gds.HostTransactions.LastStructuredResponse.RawResponse.Root.Name.LocalName);
                // A sign-on refused with no security message is a failed sign-on.
                Assert.False(host.Gds.SessionTransactions.SignOn("ZAB", "SECRET"));
            }
        }

        [Fact]
        public void QueueCountSignInRemoveAndExit()
        {
            using (var host = new GalileoHostSession())
            {
                var queues = host.Gds.QueueTransactions;
                // Queue 70 holds two bookings, both in category 0; queue 12 is read only for its
                // category 3 count.
                var queue = queues.QueueCount("70");
                Assert.Equal(2, queue.TotalNumberOnQueue);
                Assert.Equal(2, queue.Categories.Single(c => c.CategoryId == "0").NumInCategory);
                Assert.Equal(1, queues.QueueCount("12").Categories.Single(c => c.CategoryId == "3").NumInCategory);

                // Signing into queue 70, category 0, makes the first booking current and marks the
                // session as on a queue.
                Assert.True(queues.SignIntoQueue("70", "0", string.Empty, false));
                Assert.True(host.Gds.BookingFileTransactions.RetrieveCurrentBookingFile());
                Assert.Equal("ABC123", host.Gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                Assert.True(host.Gds.SessionTransactions.GetGDSSessionInfo().CurrentlyOnQueue);

                // IgnoreOntoQueue moves to the next booking without removing the current one;
                // RemoveFromQueue then takes that next booking off, which leaves one booking on
                // queue 70.
                Assert.True(queues.IgnoreOntoQueue());
                Assert.Equal("XYZ789", host.Gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                Assert.True(queues.RemoveFromQueue());
                Assert.Equal(1, queues.QueueCount("70").TotalNumberOnQueue);

                // A second remove with no current queued booking fails. After signing in again,
                // IgnoreBookingFileAndExitQueue leaves the queue, and signing into queue 71 is
                // then refused.
                Assert.False(queues.RemoveFromQueue());
                Assert.True(queues.SignIntoQueue("70", "0", string.Empty, false));
                Assert.True(queues.IgnoreBookingFileAndExitQueue());
                Assert.False(queues.SignIntoQueue("71", "0", string.Empty, false));
            }
        }

        [Fact]
        public void EndWhilstOnQueueMovesToTheNextBookingUntilTheQueueIsEmpty()
        {
            using (var host = new GalileoHostSession())
            {
                var queues = host.Gds.QueueTransactions;
                Assert.True(queues.SignIntoQueue("70", "0", string.Empty, false));

                // A blank second argument is refused. A real value ends the booking and moves to
                // the next one, and ending the last booking leaves queue 70 empty.
                Assert.False(queues.EndBookingWhilstOnQueue(true, " ", false));
                Assert.True(queues.EndBookingWhilstOnQueue(true, "TKTINSPECT", false));
                Assert.Equal("XYZ789", host.Gds.GeneralInfoTransactions.GetGeneralInfo().RecordLocator);
                Assert.True(queues.EndBookingWhilstOnQueue(true, "TKTINSPECT", false));
                Assert.Equal(0, queues.QueueCount("70").TotalNumberOnQueue);
            }
        }

        [Fact]
        public void BookingListPlacesTheBranchBookingsOnTheQueue()
        {
            using (var host = new GalileoHostSession())
            {
                var list = host.Gds.BookingListTransactions;
                // The first date range places one branch booking on queue 80. The second range
                // finds none but still returns true, with the host's no-match message. TKTL with
                // no branch returns false.
                Assert.True(list.PerformBookingList(new DateTime(2027, 2, 1), new DateTime(2027, 2, 28), "80", "ALL", "7YB2"));
                Assert.Equal(1, host.Gds.QueueTransactions.QueueCount("80").TotalNumberOnQueue);

                Assert.True(list.PerformBookingList(new DateTime(2027, 3, 1), new DateTime(2027, 3, 31), "80", "ALL", "7YB2"));
                Assert.Contains("NO MATCHING BOOKING FILES FOUND", host.Gds.HostTransactions.LastCrypticResponse.ToString());

                Assert.False(list.PerformBookingList(new DateTime(2027, 2, 1), new DateTime(2027, 2, 28), "80", "TKTL", string.Empty));
            }
        }

        [Fact]
        public void MoveAllOnQueueReportsSuccess()
        {
            using (var host = new GalileoHostSession())
            {
                // Moving everything from queue 70 to queue 75 leaves 70 empty and 75 holding both
                // bookings.
                Assert.True(host.Gds.QueueTransactions.MoveAllOnQueue("70", "75"));
                Assert.Equal(2, host.Gds.QueueTransactions.QueueCount("75").TotalNumberOnQueue);
                Assert.Equal(0, host.Gds.QueueTransactions.QueueCount("70").TotalNumberOnQueue);
            }
        }
    }
}
