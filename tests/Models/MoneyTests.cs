using Pelvirio.ApplicationFramework.Models.General;
using Xunit;

namespace Pelvirio.Tests.Models
{
    public class MoneyTests
    {
        [Fact]
        public void AmountIsReadFromGdsTextWhateverOrderItsPartsAreSetIn()
        {
            // Structured Galileo amounts come in the currency's smallest unit with their decimal places.
            Assert.Equal(123.45m, new Money("12345", "GBP", "2", false).Amount);
            Assert.Equal(123.45m, new Money("12345", "GBP", "2").Amount);
            // Text that carries its decimal point is taken as written.
            Assert.Equal(123.45m, new Money("123.45", "USD", "2").Amount);
            // Whole-amount text (passive hotel rates) is never scaled.
            Assert.Equal(150m, new Money("150", "USD", "2", true).Amount);
            // Decimal places set after the text still apply.
            var tax = new Money { AmountAsString = "1234", Currency = "GBP" };
            tax.NumDecimalPlacesForCurrency = 2;
            Assert.Equal(12.34m, tax.Amount);
            // Text that is no number reads as 0.
            Assert.Equal(0m, new Money { AmountAsString = "EXEMPT" }.Amount);
        }

        [Fact]
        public void SettingTheAmountReplacesTheTextAndFormatsWithTheCurrencyDecimals()
        {
            var fare = new Money("12345", "GBP", "2");
            fare.Amount += 10m;
            Assert.Equal(133.45m, fare.Amount);
            Assert.Equal("133.45", fare.AmountAsString);

            Assert.Equal("1,234.50", new Money { Amount = 1234.5m, Currency = "GBP", NumDecimalPlacesForCurrency = 2 }.AmountFormatted);
            Assert.Equal("12,000", new Money("12000", "JPY", "0").AmountFormatted);
        }
    }
}
