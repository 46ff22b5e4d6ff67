/*
 * Maps an integer currency ID to that currency's code during composite formatting, for example
 * string.Format(provider, "{0}", 3). GetFormat hands back the instance itself, so the framework
 * then calls Format. Format refuses any format string, reads the argument's text as an Int32 and
 * returns the Code of the one matching entry in the sequence given to the constructor. Each call
 * runs inside a logger metric scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls
{
    public class CurrencyCodeFormatter : IFormatProvider, ICustomFormatter
    {
        private readonly IEnumerable<Currency> _currencies;

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CurrencyCodeFormatter));

        public CurrencyCodeFormatter(IEnumerable<Currency> currencies) { using (logger.EnterMetric()) {
            // The sequence is kept by reference and enumerated again on every Format call, so
            // later changes to its source show up in lookups.
            _currencies = currencies;
        } }

        #region IFormatProvider Members
        public object GetFormat(Type formatType) { using (logger.EnterMetric("formatType", formatType)) {
            // The same instance is returned for every requested type, not only ICustomFormatter.
            return this;
        } }
        #endregion

        #region ICustomFormatter Members
        public string Format(string format, object arg, IFormatProvider formatProvider) { using (logger.EnterMetric("format", format, "arg", arg, "formatProvider", formatProvider)) {
            int currencyId;

            // Reference: https://msdn.microsoft.com/en-us/library/system.icustomformatter.format.aspx

            // Do not accept custom format argument(s).
            if (!String.IsNullOrWhiteSpace(format))
            {
                throw new ArgumentException("This formatter does not accept format parameters.");
            }

            // Argument to format must be an integer.
            if (!Int32.TryParse(arg.ToString(), out currencyId))
            {
                // Both the int 5 and the string "5" pass this check, while 5.5 fails it; a null
                // arg throws NullReferenceException at ToString before this check runs.
                throw new ArgumentException($"Value {arg} cannot be parsed as an integer.");
            }

            // SingleOrDefault gives null when no ID matches and throws InvalidOperationException
            // when two currencies share the ID.
            var currency = _currencies.SingleOrDefault(x => x.ID == currencyId);

            if (currency == null)
            {
                throw new ArgumentException($"Currency with Id {currencyId} was not found in the list of currencies.");
            }

            return currency.Code;
        } }
        #endregion
    }
}
