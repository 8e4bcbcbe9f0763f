/*
 * Checks StarString, which stores a host number list as single numbers joined by stars: it splits
 * on the separator it is given and expands hyphen ranges, then writes the list back with runs
 * collapsed into ranges. An empty list means ALL, which Contains treats as holding every number
 * unless a specific lookup is asked for. Add on ALL leaves it ALL, and removing the last number
 * gives ALL again. With the ¥ separator, GDSFareEntryString turns the numbers into the passengers'
 * SabreNameNumber values.
 */
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Xunit;

namespace Pelvirio.Tests.Models
{
    public class StarStringTests
    {
        [Fact]
        public void HostTextIsStoredAsSingleNumbersAndWrittenBackWithRanges()
        {
            // The text 1-3.5 expands to 1, 2, 3 and 5. GDSString collapses 1, 2 and 3 back into
            // 1-3 and joins 5 with the original separator.
            var association = new StarString(".", "1-3.5");
            Assert.Equal("1*2*3*5", association.StarredString);
            Assert.Equal("1-3.5", association.GDSString);
            Assert.Equal("1 to 3, 5", association.HumanReadableString);
            Assert.Equal("1-3,5", new StarString(",", "1-3,5").GDSString);
            // The repeated 3 is held once, so the written form is just the range.
            Assert.Equal("1-3", new StarString(".", "1-3.3").GDSString);
            Assert.Equal("2*4", new StarString("/", "2/4").StarredString);
            // Leading zeros are dropped.
            Assert.Equal("3", new StarString(".", "03").StarredString);
            Assert.Equal("ALL", new StarString(".", "").StarredString);
            Assert.True(new StarString(".", "1-3.5").IsSame(association.Clone()));

            // Given a count, markFirst true lists every number from 1 up to it; without markFirst,
            // only the number itself is held.
            Assert.Equal("1*2*3", new StarString(".", 3, markFirst: true).StarredString);
            Assert.Equal("3", new StarString(".", 3).StarredString);
        }

        [Fact]
        public void ContainsMatchesListedNumbersAndAllUnlessTheLookupIsSpecific()
        {
            var association = new StarString(".", "2-3");
            Assert.True(association.Contains(2));
            Assert.False(association.Contains(4));
            // ALL holds any number unless markFirst asks for a specific match.
            Assert.True(new StarString(".").Contains(4));
            Assert.False(new StarString(".").Contains(4, markFirst: true));
            Assert.True(association.Contains("3", false));

            // A starred list of several numbers matches when any of them is held.
            Assert.True(association.Contains("1*2", stringInNumericWithWhitespaceRequirementsPresent: true));
            Assert.False(association.Contains("1*4", stringInNumericWithWhitespaceRequirementsPresent: true));
            // Another StarString matches when the two share a number, here 3.
            Assert.True(association.Contains(new StarString(".", "3-4")));

            var seats = new List<Seat> { new Seat { OrigNumber = 1 }, new Seat { OrigNumber = 3 } };
            // From a list, only the items whose OrigNumber is held are returned: seat 3, but not
            // seat 1.
            Assert.Equal(new[] { seats[1] }, association.Contains(seats));
        }

        [Fact]
        public void FareEntryNamesEachStoredPassengerByItsSabreNameNumber()
        {
            var passengers = new List<Passenger>
            {
                new Passenger { AbsNameNumber = 1, SabreNameNumber = "1.1" },
                new Passenger { AbsNameNumber = 2, SabreNameNumber = "2.1" },
                new Passenger { AbsNameNumber = 3, SabreNameNumber = "3.1" }
            };
            // Each number picks the passenger with that AbsNameNumber, and the passenger's
            // SabreNameNumber is written, joined by slashes. ALL lists every passenger.
            Assert.Equal("3.1", new StarString("¥", "3").GDSFareEntryString(passengers));
            Assert.Equal("1.1/3.1", new StarString("¥", new[] { 1, 3 }).GDSFareEntryString(passengers));
            Assert.Equal("1.1/2.1/3.1", new StarString("¥").GDSFareEntryString(passengers));
            // With the dot separator the result is the range text itself.
            Assert.Equal("1-2", new StarString(".", "1-2").GDSFareEntryString(passengers));
        }

        [Fact]
        public void ListsAreChangedWithoutLosingAll()
        {
            var all = new StarString(".");
            all.Add(3);
            Assert.Equal("ALL", all.StarredString);

            var association = new StarString(".", "4");
            association.Remove(4);
            Assert.Equal("ALL", association.StarredString);

            var merged = new StarString(".", "5.1");
            merged.Merge(new StarString(".", "2-3.5"));
            // Merging 1 and 5 with 1 to 3 and 5 gives their union in ascending order, with 5 held
            // once.
            Assert.Equal("1*2*3*5", merged.StarredString);
        }
    }
}
