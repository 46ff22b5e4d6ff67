/*
 * Turns an integer currency ID into that currency's code by looking it up in the list given at
 * construction, for use in composite formatting; a format string, a value that doesn't parse as an
 * integer, or an unknown ID raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;

namespace RenveFen.Client.UserControls {
    public class CurrencyCodeFormatter : IFormatProvider, ICustomFormatter {
        private readonly IEnumerable<Currency> _currencies;

        public CurrencyCodeFormatter(IEnumerable<Currency> currencies) {
            _currencies = currencies;
        }

        /// <summary>
        /// Returns itself for every requested type, so String.Format gets this instance as its
        /// ICustomFormatter.
        /// </summary>
        public object GetFormat(Type formatType) {
            return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider) {
            if (!string.IsNullOrWhiteSpace(format)) {
                throw new ArgumentException("This formatter does not accept format parameters.");
            }

            if (!int.TryParse(arg.ToString(), out int currencyId)) {
                throw new ArgumentException($"Value {arg} cannot be parsed as an integer.");
            }

            // SingleOrDefault throws InvalidOperationException if two currencies share the ID, for
            // example two entries with ID 5.
            var currency = _currencies.SingleOrDefault(x => x.ID == currencyId);
            if (currency is null) {
                throw new ArgumentException($"Currency with Id {currencyId} was not found in the list of currencies.");
            }

            return currency.Code;
        }
    }
}
