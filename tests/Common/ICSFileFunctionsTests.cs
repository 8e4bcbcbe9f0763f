/*
 * Checks ICSFileFunctions by turning booked segments into iCalendar text and reading the VEVENTs
 * back through ReadEvents, which unfolds continuation lines and unescapes values so that the
 * assertions compare plain text. Local segment times are expected in UTC, shifted by the zone of
 * the segment's start or end point, while all-day output uses DATE values instead. Each test
 * builds fresh segments from the factory methods, so a change to one, such as the first test
 * setting the hotel's OrigNumber, leaves the other tests untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Pelvirio.ApplicationFramework.Common.General;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Common
{
    public class ICSFileFunctionsTests
    {
        public ICSFileFunctionsTests()
        {
            // xUnit creates a new instance of the class for each test, so this start call runs
            // before every test here.
            CompanyWebApi.EnsureStarted();
        }

        /// <summary>Reads the VEVENTs of iCalendar text back: unfolded, each property name (with its parameters) to its unescaped value.</summary>
        private static List<Dictionary<string, string>> ReadEvents(string ics)
        {
            var events = new List<Dictionary<string, string>>();
            // Removing each CRLF followed by a space joins folded lines before matching, and the
            // lazy Singleline match stops each event body at its own END:VEVENT. Each line is
            // split at its first colon only, so parameters stay in the key (DTSTART;VALUE=DATE)
            // and colons inside values survive. A backslash escape keeps the character after it,
            // except that \n becomes a newline. A property name repeated within one event makes
            // ToDictionary throw, and so does a line with no colon.
            foreach (Match e in Regex.Matches(ics.Replace("\r\n ", ""), "BEGIN:VEVENT\r\n(.*?)END:VEVENT", RegexOptions.Singleline))
                events.Add(e.Groups[1].Value.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(l => l.Split(new[] { ':' }, 2))
                    .ToDictionary(p => p[0], p => Regex.Replace(p[1], @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value)));
            return events;
        }

        private static Flight LondonToNewYork() => new Flight
        {
            OrigNumber = 1,
            Vendor = new Vendor("BA", Vendor.VendorType.Flight),
            FlightNumber = "117",
            BookingClass = "J",
            StartPointIATA = new IATACode("LHR"),
            EndPointIATA = new IATACode("JFK"),
            StartDateTime = new DateTime(2027, 3, 5, 10, 15, 0),
            EndDateTime = new DateTime(2027, 3, 5, 13, 5, 0),
            VendorLocator = "XYZ9KL"
        };

        private static Hotel NewYorkHotel() => new Hotel
        {
            Vendor = new Vendor("HI", Vendor.VendorType.Hotel),
            Name = "HOLIDAY INN MANHATTAN",
            StartPointIATA = new IATACode("JFK"),
            StartDateTime = new DateTime(2027, 3, 5),
            EndDateTime = new DateTime(2027, 3, 8),
            ConfirmationNumber = "C123",
            Status = new Status("HK", Status.StatusType.Status)
        };

        [Fact]
        public void FlightAndHotelBecomeEventsAtTheirUtcTimes()
        {
            var hotel = NewYorkHotel();
            hotel.OrigNumber = 2;

            // The third argument is false here and true in the all-day test, where dates replace
            // times.
            var ics = new ICSFileFunctions().CreateICSForEntirePNR(new List<Segment> { LondonToNewYork(), hotel }, "ABC123", false);

            Assert.StartsWith("BEGIN:VCALENDAR\r\nVERSION:2.0\r\n", ics);
            var events = ReadEvents(ics);
            Assert.Equal(2, events.Count);
            // London is on UTC at this time of year, so the 10:15 local departure stays 10:15Z.
            // The 13:05 arrival at JFK, five hours behind UTC, becomes 18:05Z.
            Assert.Equal("20270305T101500Z", events[0]["DTSTART"]);
            Assert.Equal("20270305T180500Z", events[0]["DTEND"]);
            // The carrier code is expected to be expanded to the airline's name after the flight
            // number and route.
            Assert.Contains("BA117 from LHR to JFK on British Airways", events[0]["SUMMARY"]);
            Assert.Contains("Agency Reference: ABC123", events[0]["DESCRIPTION"]);
            // The flight was built with OrigNumber 1, and its event is expected to carry SEQUENCE
            // 1.
            Assert.Equal("1", events[0]["SEQUENCE"]);

            // Midnight check-in and check-out become 16:00 and 10:00 in New York.
            Assert.Equal("20270305T210000Z", events[1]["DTSTART"]);
            Assert.Equal("20270308T150000Z", events[1]["DTEND"]);
            // The hotel name, given in upper case, is expected title-cased and followed by the
            // start point code.
            Assert.StartsWith("HOTEL: Holiday Inn Manhattan in JFK", events[1]["SUMMARY"]);
            // A hotel stay is expected not to block the calendar as busy time.
            Assert.Equal("FREE", events[1]["X-MICROSOFT-CDO-BUSYSTATUS"]);
        }

        [Fact]
        public void AllDayHotelCoversItsCheckOutDay()
        {
            var e = ReadEvents(new ICSFileFunctions().CreateICSForSegment(NewYorkHotel(), "ABC123", true)).Single();

            Assert.Equal("20270305", e["DTSTART;VALUE=DATE"]);
            // An iCalendar DATE end is exclusive, so a check-out on day 8 gives a DTEND on day 9
            // and the event covers the check-out day itself.
            Assert.Equal("20270309", e["DTEND;VALUE=DATE"]);
        }

        [Fact]
        public void TrainWithoutEndPointEndsInItsStartZoneRemarkBracesStayTextAndAnAncillaryNeedsNoLocation()
        {
            // With no EndPointIATA, the end time is expected to be converted in the zone of the
            // start point. The station names are set, but the expected times follow only the
            // airport's zone.
            var train = new Train
            {
                Vendor = new Vendor("2C", Vendor.VendorType.Rail),
                TrainNumber = "7015",
                StartPointIATA = new IATACode("CDG"),
                EndPointIATA = null,
                StartPointStationName = "Paris Nord",
                EndPointStationName = "Lille Europe",
                StartDateTime = new DateTime(2027, 7, 1, 9, 0, 0),
                EndDateTime = new DateTime(2027, 7, 1, 10, 2, 0)
            };
            var transfer = new Ancillary
            {
                SubType = "Transfer",
                StartPointIATA = new IATACode("CDG"),
                StartDateTime = new DateTime(2027, 7, 1, 8, 0, 0),
                EndDateTime = new DateTime(2027, 7, 1, 8, 30, 0)
            };
            transfer.AdditionalInfo.Add(new AdditionalInfo { Data = "Driver meets you {arrivals hall}" });

            var insurance = new Ancillary { SubType = "Insurance", StartDateTime = new DateTime(2027, 7, 1) };

            // Events come out in list order, not by time: the transfer starts an hour before the
            // train yet is events[1].
            var events = ReadEvents(new ICSFileFunctions().CreateICSForEntirePNR(new List<Segment> { train, transfer, insurance }, "ABC123", false));

            // Paris is two hours ahead of UTC in summer, so 09:00 and 10:02 local become 07:00Z
            // and 08:02Z.
            Assert.Equal("20270701T070000Z", events[0]["DTSTART"]);
            Assert.Equal("20270701T080200Z", events[0]["DTEND"]);
            // Carriage returns are stripped before comparing, so only the trailing newline after
            // the remark text counts. The braces are expected to come through as literal text.
            Assert.Equal("Driver meets you {arrivals hall}\n", events[1]["DESCRIPTION"].Replace("\r", ""));
            // The insurance has no start point, so the location slot in the summary is empty and
            // leaves two spaces before the bracket.
            Assert.StartsWith("Insurance: Arrangements in  (", events[2]["SUMMARY"]);
        }
    }
}
