/*
 * Checks StoredFare totals and the FarePrice fallbacks using fares built in code, with no host or
 * web API involved.
 */
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares;
using Pelvirio.ApplicationFramework.Models.General;
using Xunit;

namespace Pelvirio.Tests.Models
{
    public class FareTotalTests
    {
        /// <summary>
        /// Builds a price point whose total and taxes are in the currency's smallest unit with two
        /// decimal places, so "50000" reads as 500.00 and "1050" as 10.50.
        /// </summary>
        private static PricePoint PricePoint(string passengerType, int count, string total, params string[] taxes)
        {
            var price = new FarePrice { TotalPerPersonFare = new Money(total, "GBP", "2", false), Taxes = new List<Tax>() };
            foreach (var tax in taxes)
            {
                price.Taxes.Add(new Tax { Code = "GB", Value = new Money { AmountAsString = tax, Currency = "GBP", NumDecimalPlacesForCurrency = 2 } });
            }
            return new PricePoint { PassengerDescription = passengerType, PassengerDescriptionCountOfPassengers = count, Price = price };
        }

        [Fact]
        public void StoredFareTotalsEveryPassengerOfEveryPricePoint()
        {
            var fare = new StoredFare
            {
                PricePoints = new List<PricePoint>
                {
                    PricePoint("ADT", 2, "50000", "4000", "1050"),
                    PricePoint("CNN", 1, "37500", "4000"),
                    // A count of 0 is priced as one passenger but not counted.
                    PricePoint("INF", 0, "5000")
                }
            };

            // Worked through: ADT 2 × 500.00 = 1,000, CNN 375, and INF priced once at 50, for a
            // total of 1,425. Taxes are (40 + 10.50) × 2 + 40 = 141, and the infant has none.
            Assert.Equal(1425m, fare.GrandTotal.Amount);
            Assert.Equal("GBP", fare.GrandTotal.Currency);
            Assert.Equal(141m, fare.GrandTotalTaxes.Amount);
            // The counts use the passenger counts as given, so the infant count stays 0.
            Assert.Equal(2, fare.NumberOfAdults);
            Assert.Equal(1, fare.NumberOfChildren);
            Assert.Equal(0, fare.NumberOfInfants);
        }

        [Fact]
        public void FarePriceTaxesAndCommissionFallBackToTheBaseFare()
        {
            var price = new FarePrice { BasePerPersonFare = new Money("1000.00", "GBP", "2"), TotalPerPersonFare = new Money("1200.00", "GBP", "2"), CommissionPercentage = 7 };
            // No equivalent fare set: commission is worked from the base fare.
            Assert.Equal(70m, price.TotalPerPersonCommission);
            // An empty Money set as the equivalent is ignored, and the base fare is returned in
            // its place.
            price.BasePerPersonFareEquivalent = new Money();
            Assert.Same(price.BasePerPersonFare, price.BasePerPersonFareEquivalent);
            price.BasePerPersonFareEquivalent = new Money("1500.00", "USD", "2");
            // Once an equivalent is set, commission is worked from its amount: 7% of 1,500 = 105.
            Assert.Equal(105m, price.TotalPerPersonCommission);
            price.CommissionAmount = 12m;
            // A set commission amount wins over the percentage.
            Assert.Equal(12m, price.TotalPerPersonCommission);

            // No taxes give zero in the total fare's currency.
            Assert.Equal(0m, price.TotalPerPersonTaxes.Amount);
            Assert.Equal("GBP", price.TotalPerPersonTaxes.Currency);
        }
    }
}
