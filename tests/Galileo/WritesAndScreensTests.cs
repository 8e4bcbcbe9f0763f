/*
 * Writes to an open booking through GalileoHostSession and reads the results back, both from the
 * connector and from the XML files the session keeps in host.Folder, named by booking locator.
 * Remarks are sent first, and EndCurrentBookingFile then stores them. A blank received-from makes
 * the end fail, and the booking's file keeps none of the unended remarks. Other tests send cryptic
 * entries for availability, timetable and shopping screens and decode the reply that the entry
 * left in the session. Each test opens and disposes its own session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Pelvirio.Tests.Galileo
{
    /// <summary>
    /// Remarks written and the booking ended as 015 does it, the history and the availability,
    /// timetable and shopping screens that 001 decodes, through the Galileo connector in web services
    /// mode.
    /// </summary>
    public class WritesAndScreensTests
    {
        [Fact]
        public void RemarksWrittenAndBookingEnded()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty);
                // Lower-case text is expected back upper-cased, with the at sign written as a
                // double slash, as the read at the end of the test shows.
                Assert.True(gds.RemarkTransactions.SendGeneralRemark(string.Empty, string.Empty, "ITINERARY SENT TO john@example.com"));
                // The itinerary remark is read back among the unassociated itinerary remarks.
                Assert.True(gds.RemarkTransactions.SendItineraryRemark("PLEASE RECONFIRM 72 HOURS BEFORE DEPARTURE", "RIR"));
                Assert.True(gds.RemarkTransactions.SendInvoiceRemarkFreeText("PAID BY CARD"));

                // The second argument is the received-from text. The remarks are read back after
                // the end, and the invoice remark is also found in the stored file.
                Assert.True(gds.BookingFileTransactions.EndCurrentBookingFile(true, "PELVIRIOITIN", false));

                Assert.Contains("ITINERARY SENT TO JOHN//EXAMPLE.COM", gds.RemarkTransactions.GetGeneralRemarks().Select(r => r.OrigData));
                Assert.Contains("PLEASE RECONFIRM 72 HOURS BEFORE DEPARTURE", gds.RemarkTransactions.GetItineraryRemarksUnassociated().Select(r => r.OrigData));
                Assert.Contains("PAID BY CARD", gds.RemarkTransactions.GetInvoiceRemarks().Select(r => r.OrigData));
                Assert.Contains("PAID BY CARD", File.ReadAllText(Path.Combine(host.Folder, "ABC123.xml")));
            }
        }

        [Fact]
        public void EndIsResentOnceOnWarningsAndRefusedWithoutReceivedFrom()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty);
                gds.RemarkTransactions.SendGeneralRemark(string.Empty, string.Empty, "NOT ENDED");
                // A received-from of one space is refused: the end returns false, and the last
                // structured response holds a single error.
                Assert.False(gds.BookingFileTransactions.EndCurrentBookingFile(false, " ", false));
                Assert.Equal("RECEIVED FROM MISSING", gds.HostTransactions.LastStructuredResponse.ErrorMessages.Single());

                // Opening another booking drops the unended remark, which the file check on ABC123
                // below confirms.
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("XYZ789", false, false, string.Empty);
                gds.RemarkTransactions.SendGeneralRemark(string.Empty, string.Empty, "OPEN JAW CHECKED");
                // With a received-from given, this booking's end succeeds and its remark reaches
                // the stored file.
                Assert.True(gds.BookingFileTransactions.EndCurrentBookingFile(false, "AGENT", false));
                Assert.Contains("OPEN JAW CHECKED", File.ReadAllText(Path.Combine(host.Folder, "XYZ789.xml")));
                Assert.DoesNotContain("NOT ENDED", File.ReadAllText(Path.Combine(host.Folder, "ABC123.xml")));
            }
        }

        [Fact]
        public void HistoryOfCreationAndLaterChanges()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.BookingFileTransactions.RetrieveSpecificBookingFile("ABC123", false, false, string.Empty);
                gds.RemarkTransactions.SendGeneralRemark(string.Empty, string.Empty, "HISTORY CHECK");
                gds.BookingFileTransactions.EndCurrentBookingFile(true, "PELVIRIO", false);

                var history = gds.BookingFileHistoryTransactions.GetBookingFileHistory();
                // Entries made when the booking was created share one reference, while the
                // received-from used at the end becomes the reference of the later change.
                var creation = history.Where(h => h.RefField == "XQ1ZAB").ToList();
                Assert.Contains(creation, h => h.MainCode == "AN" && h.Text == "SMITH/JOHN MR");
                Assert.Contains(creation, h => h.MainCode == "AS" && h.Description == "Added Segment");
                // All creation entries carry the same date stamp, with no time part.
                Assert.All(creation, h => Assert.Equal(new DateTime(2026, 12, 1), h.DateTimeStamp));
                var change = history.Single(h => h.RefField == "PELVIRIO");
                // A general remark appears in the history as its text with an NP. prefix and the
                // description Data Added.
                Assert.Equal("NP.HISTORY CHECK", change.Text);
                Assert.Equal("Data Added", change.Description);
            }
        }

        [Fact]
        public void AvailabilityPagesAndFollowOnClasses()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.HostTransactions.SendCrypticEntry("A15JANLHRJFK", true, false);

                // The six flights come in screen order across the pages read, and BA 117 is the
                // third of them.
                var flights = gds.FlightTransactions.GetFlightsFromAvailability(3).AvailOrTTFlights;
                Assert.Equal(new[] { "101", "3", "117", "4", "15", "185" }, flights.Select(f => f.FlightNumber));
                var ba117 = flights[2];
                Assert.Equal(new DateTime(2027, 1, 15, 11, 20, 0), ba117.StartDateTime);
                Assert.Equal("LHR", ba117.StartPoint);
                // For this flight a further entry was made to read its classes, and the cabin
                // names it offers are stored in CustomProperties in order.
                Assert.True(ba117.AvailabilityAdditionalClassesEntryHasBeenMade);
                Assert.Equal(new[] { "First", "Business", "Premium Economy", "Economy" }, ba117.CustomProperties.Values);
            }
        }

        [Fact]
        public void TimetableAndShopping()
        {
            using (var host = new GalileoHostSession())
            {
                var gds = host.Gds;
                gds.HostTransactions.SendCrypticEntry("TTLHRMAN15JAN", true, false);
                var timetable = gds.FlightTransactions.GetFlightsFromTimeTable(3).AvailOrTTFlights;
                // The timetable screen yields 18 flights, and a flight can carry a seven-letter
                // frequency string in CustomProperties.
                Assert.Equal(18, timetable.Count);
                Assert.Equal("YYYYYNN", timetable.Single(f => f.FlightNumber == "1380").CustomProperties["FlightFrequency"]);
                // A late-evening departure is read on the requested day.
                Assert.Equal(new DateTime(2027, 1, 15, 22, 0, 0), timetable.Single(f => f.FlightNumber == "1396").StartDateTime);

                gds.HostTransactions.SendCrypticEntry("FS15JANLHRJFK", true, false);
                var options = gds.FlightTransactions.GetFlightsFromShopping();
                // Shopping options are read in the order shown, each with its price, its flights
                // and its fare basis code.
                Assert.Equal(new[] { 489.00m, 512.30m }, options.Select(o => o.FarePrice.Amount));
                Assert.Equal("VS", options[0].FareFlights.Single().Vendor.Code);
                Assert.Equal("BOWGB", options[0].FareBasisCode);

                var replies = gds.HostTransactions.SendCrypticEntries(new List<string> { "TTLHRMAN15JAN", "FS15JANLHRJFK" });
                // SendCrypticEntries sends the entries in order and returns one reply for each,
                // tagged with the entry that produced it. The two replies are expected to differ
                // in their text.
                Assert.Equal(new[] { "TTLHRMAN15JAN", "FS15JANLHRJFK" }, replies.Select(r => r.LastEntrySent));
                Assert.NotEqual(replies[0].ToString(), replies[1].ToString());
            }
        }
    }
}
