/*
 * Shows a decimal as a rounded percentage, with 0 shown as "Incomplete" and 999,999,999,999,999
 * shown as "∞"; the format string gives the number of decimal places and defaults to 2.
 */
using System;

namespace RenveFen.Client.UserControls {
    public class HighTaxExemptionSummaryFormatter : IFormatProvider, ICustomFormatter {
        public string Format(string format, object arg, IFormatProvider formatProvider) {
            if (string.IsNullOrWhiteSpace(format)) {
                format = "2";
            }

            if (!int.TryParse(format, out int formatSpecifier)) {
                throw new ArgumentException("Format specifier should be integer value specifying the number of decimal places", nameof(format));
            }

            if (!decimal.TryParse(arg.ToString(), out decimal decimalValue)) {
                throw new ArgumentException("Expected decimal value", nameof(arg));
            }

            if (decimalValue == 0) {
                return "Incomplete";
            } else if (decimalValue == 999_999_999_999_999m) {
                return "∞";
            } else {
                // Math.Round rounds halves to even, so 12.345 with the default "2" becomes
                // "12.34%"; the decimal separator follows the current culture.
                return string.Format("{0}%", Math.Round(decimalValue, formatSpecifier));
            }
        }

        public object GetFormat(Type formatType) {
            return this;
        }
    }
}
