/*
 * Checks how DateTimeConverter reads host date and time forms, day-change signs, and dates found
 * in free text, and how EmailHelper pulls an address out of text. Dates given without a year take
 * the current year, so those expected values are built from DateTime.Now.Year.
 */
using System;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Xunit;

namespace Pelvirio.Tests.Shared
{
    public class DateTimeConverterTests
    {
        [Fact]
        public void ConvertsTheHostDateForms()
        {
            var shortDate = DateTimeConverter.ConvertHostFormat("02MAY", "1355");
            Assert.Equal(new DateTime(DateTime.Now.Year, 5, 2, 13, 55, 0), shortDate);
            // "155" with "P" reads as 1:55 pm, the same moment as "1355".
            Assert.Equal(new DateTime(DateTime.Now.Year, 5, 2, 13, 55, 0), DateTimeConverter.ConvertHostFormat("02MAY", "155", "P", false));
            Assert.Equal(new DateTime(2005, 12, 3), DateTimeConverter.ConvertLongHostFormat("20051203"));
            Assert.Equal(new DateTime(2025, 11, 18, 7, 5, 0), DateTimeConverter.ConvertHostFormat("2025-11-18T07:05:00"));
            // A date it cannot read gives DateTime.MinValue rather than throwing.
            Assert.Equal(DateTime.MinValue, DateTimeConverter.ConvertHostFormat("99XYZ", "1355"));
        }

        [Fact]
        public void DayChangeIndicatorsGiveDays()
        {
            Assert.Equal(1, DateTimeConverter.CalculateDayChange("+"));
            Assert.Equal(-1, DateTimeConverter.CalculateDayChange("-"));
            Assert.Equal(2, DateTimeConverter.CalculateDayChange("*"));
            // With a count of "2" passed, "<" gives -2.
            Assert.Equal(-2, DateTimeConverter.CalculateDayChange("<", "2"));
        }

        [Fact]
        public void FindsDatesTimesAndAddressesInFreeText()
        {
            // For a range, only the first date and time is returned, 18:00 on 18 NOV.
            Assert.Equal(new DateTime(DateTime.Now.Year, 11, 18, 18, 0, 0), DateTimeConverter.GetDateTimeFromString("18NOV1800-25NOV1000"));
            // "630P" reads as 6:30 pm, so 18:30.
            Assert.Equal(new DateTime(DateTime.Now.Year, 11, 18, 18, 30, 0), DateTimeConverter.GetDateTimeFromString("CHECK IN 18NOV 630P"));
            // The two-digit year 80 reads as 1980.
            Assert.Equal(new DateTime(1980, 5, 12), DateTimeConverter.GetDateOfBirth("SMITH/JOHN MR(DOB 12MAY80)"));
            Assert.Equal("john.smith@example.com", EmailHelper.ExtractEmailAddress("EMAIL: john.smith@example.com (OFFICE)"));
        }
    }
}
