/*
 * Holds one priced fare with its flights and applies an optional markup, either a percentage or a
 * flat amount. It produces two derived prices: one marks up the whole FarePrice, the other marks
 * up only the part left after FareTotalTax. Both are cached in private fields. Each input's setter
 * clears the cached values it feeds, but only when the new value differs. A markup of zero
 * bypasses both caches and returns FarePrice.
 */
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class FareWithFlights : BaseModel
    {
        private decimal _fareMarkupValue;

        private bool _fareMarkUpIsPercentage;

        private Money _farePriceWithMarkup;

        private Money _farePriceWithMarkupOnBaseFare;

        private Money _farePrice;

        private Money _fareTotalTax;

        public Money FarePrice
        {
            get => this._farePrice;
            // Clearing both caches keeps the derived prices in step with a new price. Changing
            // Amount on the same Money instance does not go through this setter, so the cached
            // markups are not recomputed in that case.
            set
            {
                if (this._farePrice == value)
                    return;
                this._farePriceWithMarkup = (Money)null;
                this._farePriceWithMarkupOnBaseFare = (Money)null;
                this._farePrice = value;
            }
        }

        public Money FareTotalTax
        {
            get => this._fareTotalTax;
            // Tax feeds only the base-fare calculation, so only that cache is cleared.
            set
            {
                if (this._fareTotalTax == value)
                    return;
                this._farePriceWithMarkupOnBaseFare = (Money)null;
                this._fareTotalTax = value;
            }
        }

        public List<Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments.Flight> FareFlights { get; set; }

        public string FareType { get; set; }

        public string FareBasisCode { get; set; }

        public bool CurrentPNR { get; set; }

        public CalculatedPNRData CalculatedPNRData { get; set; } = new CalculatedPNRData();

        public decimal FareMarkupValue
        {
            get => this._fareMarkupValue;
            set
            {
                if (this._fareMarkupValue == value)
                    return;
                this._farePriceWithMarkup = (Money)null;
                this._farePriceWithMarkupOnBaseFare = (Money)null;
                this._fareMarkupValue = value;
            }
        }

        public bool FareMarkUpIsPercentage
        {
            get => this._fareMarkUpIsPercentage;
            set
            {
                if (this._fareMarkUpIsPercentage == value)
                    return;
                this._farePriceWithMarkup = (Money)null;
                this._farePriceWithMarkupOnBaseFare = (Money)null;
                this._fareMarkUpIsPercentage = value;
            }
        }

        public Money FarePriceWithMarkup
        {
            get
            {
                // With no markup, the FarePrice instance itself is returned rather than a copy,
                // and any value stored through the setter is ignored. A non-zero markup needs
                // FarePrice to be set, because its Currency and Amount are read below.
                if (this.FareMarkupValue == 0M)
                    return this.FarePrice;
                // With FarePrice 200, a 10 percent markup gives 220 and a flat 10 gives 210. The
                // result is cached until the markup or the price changes.
                if (this._farePriceWithMarkup == null)
                    this._farePriceWithMarkup = this.FareMarkUpIsPercentage ? new Money()
                    {
                        Currency = this.FarePrice.Currency,
                        Amount = this.FarePrice.Amount + this.FarePrice.Amount * this.FareMarkupValue / 100M
                    } : new Money()
                    {
                        Currency = this.FarePrice.Currency,
                        Amount = this.FarePrice.Amount + this.FareMarkupValue
                    };
                return this._farePriceWithMarkup;
            }
            // An assigned value is returned as it is until a price or markup change clears it.
            // Assigning null makes the next read recompute.
            set => this._farePriceWithMarkup = value;
        }

        public Money FarePriceWithMarkupOnBaseFare
        {
            get
            {
                if (this.FareMarkupValue == 0M)
                    return this.FarePrice;
                // Percentage mode marks up only the fare without tax and then adds the tax back.
                // Price 200 with tax 50 and a 10 percent markup gives 150 + 15 + 50 = 215, where
                // FarePriceWithMarkup gives 220. In flat mode the tax cancels out, so a flat 10
                // gives 210 either way.
                if (this._farePriceWithMarkupOnBaseFare == null)
                {
                    // Without a tax value this reuses FarePriceWithMarkup, so both properties then
                    // hold the same Money instance.
                    if (this.FareTotalTax == null)
                        this._farePriceWithMarkupOnBaseFare = this.FarePriceWithMarkup;
                    else
                        this._farePriceWithMarkupOnBaseFare = this.FareMarkUpIsPercentage ? new Money()
                        {
                            Currency = this.FarePrice.Currency,
                            Amount = this.FarePrice.Amount - this.FareTotalTax.Amount + (this.FarePrice.Amount - this.FareTotalTax.Amount) * this.FareMarkupValue / 100M + this.FareTotalTax.Amount
                        } : new Money()
                        {
                            Currency = this.FarePrice.Currency,
                            Amount = this.FarePrice.Amount - this.FareTotalTax.Amount + this.FareMarkupValue + this.FareTotalTax.Amount
                        };
                }
                return this._farePriceWithMarkupOnBaseFare;
            }
            set => this._farePriceWithMarkupOnBaseFare = value;
        }
    }
}
