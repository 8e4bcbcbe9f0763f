/*
 * Checks model getters that decode codes when read, through the company web API, which the
 * constructor makes sure is running before each test.
 */
using System.Linq;
using Pelvirio.ApplicationFramework.Models.Comparers;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.Models
{
    /// <summary>
    /// Model getters that look codes up through the company web API (the stand-in).
    /// </summary>
    public class LazyDecodeTests
    {
        /// <summary>
        /// Every test here reads a looked-up value, so the web API must be started before any
        /// getter runs.
        /// </summary>
        public LazyDecodeTests()
        {
            CompanyWebApi.EnsureStarted();
        }

        [Fact]
        public void FullNamePutsAListedTitleFirst()
        {
            // A listed title written after the first name moves to the front and the words are
            // title-cased. In MARY ANN no word is a listed title, so the order stays.
            Assert.Equal("Mr John Smith", new PassengerName { Surname = "SMITH", FirstName = "JOHN MR" }.FullName);
            Assert.Equal("Mary Ann Jones", new PassengerName { Surname = "JONES", FirstName = "MARY ANN" }.FullName);

            var passengers = new[]
            {
                new Passenger { Name = new PassengerName { Surname = "SMITH", FirstName = "JOHN MR" } },
                new Passenger { Name = new PassengerName { Surname = "Smith", FirstName = "John Mr" } }
            };
            // Two names that differ only in case count as one passenger.
            Assert.Single(passengers.Distinct(new PassengerComparer()));
        }

        [Fact]
        public void DecimalPlacesComeFromTheCurrencyUnlessSet()
        {
            var fee = new Money { AmountAsString = "1.5", Currency = "KWD" };
            // With no decimal places set, KWD gives three, so 1.5 formats as 1.500.
            Assert.Equal(3, fee.NumDecimalPlacesForCurrency);
            Assert.Equal("1.500", fee.AmountFormatted);
            // Text without decimal places given is the amount itself, whatever the currency.
            Assert.Equal(120m, new Money { AmountAsString = "120", Currency = "EUR" }.Amount);
            // JPY shows no decimal places, and thousands are grouped.
            Assert.Equal("12,000", new Money { Amount = 12000m, Currency = "JPY" }.AmountFormatted);
        }

        [Fact]
        public void VendorTypesTheConnectorsUseAreNamedByKind()
        {
            Assert.Equal("British Airways", new Vendor("BA", Vendor.VendorType.Airline).Name);
            Assert.Equal("125", new Vendor("BA", Vendor.VendorType.Airline).TicketingCode);
            Assert.Equal("Hertz", new Vendor("ZE", Vendor.VendorType.Supplier).Name);
            // Setting Code and Type after construction decodes the same way, so the lookup happens
            // when Name is read.
            Assert.Equal("Avis", new Vendor { Code = "ZI", Type = Vendor.VendorType.Rental }.Name);
            // An undefined type has no lookup, so the code itself is returned.
            Assert.Equal("BA", new Vendor("BA", Vendor.VendorType.Undefined).Name);
        }
    }
}
