using System;
using System.Globalization;
using System.Text;

namespace RenveFen.Utilities.Extensions
{
    /// <summary>
    /// String and number-text helpers the client's calculation screens use (only the client calls them, under this
    /// namespace): lenient decimal parsing of what users type or grids show, the number format of amounts, and a
    /// conditional StringBuilder append.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The display format of amounts: thousands separators, two decimals, negatives in brackets. It is valid both as
        /// a .NET custom format and as a spreadsheet number format.
        /// </summary>
        public const string RenveFenNumberFormatString = "#,##0.00;(#,##0.00)";

        /// <summary>True when the text is null or empty (whitespace is content).</summary>
        public static bool IsEmpty(this string text) => string.IsNullOrEmpty(text);

        /// <summary>
        /// The bytes of a file the user picked, read even while another program (Excel, Word) holds it open;
        /// the reading itself is RenveFen.Data's.
        /// </summary>
        public static byte[] RealAllBytesFileCanBeOpen(this string path) => RenveFen.Data.Helpers.StringExtensions.RealAllBytesFileCanBeOpen(path);

        /// <summary>
        /// Parses a number as users type or screens show it: surrounding spaces, thousands separators, a currency
        /// symbol, a leading or trailing sign or brackets for negatives; current culture first, then invariant.
        /// An empty or unparsable text gives false and null.
        /// </summary>
        public static bool CompleteTryParse(this string text, out decimal? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var trimmed = text.Trim();
            if (decimal.TryParse(trimmed, NumberStyles.Any, CultureInfo.CurrentCulture, out var parsed) ||
                decimal.TryParse(trimmed, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed))
            {
                value = parsed;
                return true;
            }
            return false;
        }
    }
}
