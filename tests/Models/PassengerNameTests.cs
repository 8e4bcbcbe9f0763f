/*
 * Checks PassengerName formatting, value equality and containment, and that PassengerComparer
 * follows the same equality; no lookups are needed.
 */
using Pelvirio.ApplicationFramework.Models.Comparers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Xunit;

namespace Pelvirio.Tests.Models
{
    public class PassengerNameTests
    {
        [Fact]
        public void GdsFormatsJoinSurnameAndFirstName()
        {
            var name = new PassengerName { Surname = "Smith ", FirstName = "John Mr" };
            // The GDS form trims and upper-cases the parts and joins surname and first name with a
            // slash; the as-per-GDS form trims but keeps the case.
            Assert.Equal("SMITH/JOHN MR", name.FullNameGDSFormat);
            Assert.Equal("Smith/John Mr", name.FullNameGDSFormatAsPerGDS);
        }

        [Fact]
        public void NamesAreEqualByValueIgnoringCase()
        {
            var booked = new PassengerName { Surname = "SMITH", FirstName = "JOHN MR" };
            var typed = new PassengerName { Surname = "smith", FirstName = " john mr" };
            // Equality ignores case and the leading space, and the hash codes agree, so names can
            // be used as keys in sets and dictionaries.
            Assert.True(booked == typed);
            Assert.True(booked.Equals(typed));
            Assert.Equal(booked.GetHashCode(), typed.GetHashCode());
            Assert.True(booked != new PassengerName { Surname = "SMITH", FirstName = "JANE MRS" });
            // Comparing with null gives false rather than an exception.
            Assert.False(booked == null);

            var comparer = new PassengerComparer();
            Assert.True(comparer.Equals(new Passenger { Name = booked }, new Passenger { Name = typed }));
            Assert.False(comparer.Equals(new Passenger { Name = booked }, new Passenger { Name = new PassengerName { Surname = "JONES", FirstName = "JOHN MR" } }));
        }

        [Fact]
        public void ATicketNameIsFoundInTheBookedName()
        {
            var booked = new PassengerName { Surname = "SMITH", FirstName = "JOHN MR" };
            // A ticket name is contained when its surname matches in full and each first-name word
            // it gives is among the booked ones. SMITHSON fails on the surname and JANE on the
            // first name.
            Assert.True(booked.Contains(new PassengerName { Surname = "SMITH", FirstName = "MR" }));
            Assert.True(booked.Contains(new PassengerName { Surname = "Smith", FirstName = "JOHN" }));
            Assert.True(booked.Contains(new PassengerName { Surname = "SMITH" }));
            Assert.False(booked.Contains(new PassengerName { Surname = "SMITHSON", FirstName = "JOHN" }));
            Assert.False(booked.Contains(new PassengerName { Surname = "SMITH", FirstName = "JANE" }));
            // A null name is never contained.
            Assert.False(booked.Contains(null));
        }
    }
}
