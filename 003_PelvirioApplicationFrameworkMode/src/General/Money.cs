using System;
using System.Globalization;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    /// <summary>
    /// An amount in a currency. The amount is held either as the text the GDS gave or as a number.
    /// Text is read into Amount on every read, so text, currency and decimal places can be set in
    /// any order. Text without a decimal point is in the currency's smallest unit when the decimal
    /// places are known ("12345" with 2 places is 123.45), unless the constructor was told that the
    /// text is already the whole amount.
    /// </summary>
    public class Money : BaseModel
    {
        private string _amountAsString;
        private decimal _amount;
        private int? _numDecimalPlacesForCurrency;
        private readonly bool _amountTextIsWholeAmount;

        public Money()
        {
        }

        public Money(string amount, string currency, string decimals) : this(amount, currency, decimals, false)
        {
        }

        /// <param name="amountTextIsWholeAmount">The text is the amount as written, so decimal places
        /// are not applied to it.</param>
        public Money(string amount, string currency, string decimals, bool amountTextIsWholeAmount)
        {
            AmountAsString = amount;
            Currency = currency;
            if (!string.IsNullOrEmpty(decimals))
            {
                NumDecimalPlacesForCurrency = Convert.ToInt32(decimals);
            }
            _amountTextIsWholeAmount = amountTextIsWholeAmount;
        }

        #region Properties

        public string Currency { get; set; }

        public string AssociatedText { get; set; }

        public string AmountAsString
        {
            get { return _amountAsString ?? _amount.ToString(CultureInfo.InvariantCulture); }
            set { _amountAsString = value; }
        }

        /// <summary>
        /// Text that is not a number (such as "EXEMPT") reads as 0. Setting the amount replaces the
        /// text.
        /// </summary>
        public decimal Amount
        {
            get
            {
                if (_amountAsString == null)
                {
                    return _amount;
                }
                var text = _amountAsString.Trim();
                decimal value;
                if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                {
                    return 0;
                }
                if (text.Contains(".") || _amountTextIsWholeAmount || !_numDecimalPlacesForCurrency.HasValue)
                {
                    return value;
                }
                return value / (decimal)Math.Pow(10, _numDecimalPlacesForCurrency.Value);
            }
            set
            {
                _amount = value;
                _amountAsString = null;
            }
        }

        /// <summary>
        /// As set, else the currency's decimal places from the decode service (2 when there is no
        /// currency). Only a set value is applied to amount text.
        /// </summary>
        public int NumDecimalPlacesForCurrency
        {
            get { return _numDecimalPlacesForCurrency ?? Decoders.GetDecimalPlacesFromCurrencyCode(Currency); }
            set { _numDecimalPlacesForCurrency = value; }
        }

        /// <summary>
        /// The amount with the currency's decimal places and thousands separators, e.g. "1,234.50".
        /// </summary>
        public string AmountFormatted
        {
            get { return Amount.ToString("N" + NumDecimalPlacesForCurrency, CultureInfo.InvariantCulture); }
        }

        #endregion
    }
}
