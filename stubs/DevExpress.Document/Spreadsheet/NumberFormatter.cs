// Stand-in for the DevExpress library (DevExpress.Spreadsheet): display text of a value under a number format.
using System.Globalization;

namespace DevExpress.Spreadsheet
{
    internal static class NumberFormatter
    {
        public static string Format(CellValue value, string numberFormat)
        {
            if (value == null || value.IsEmpty) return string.Empty;
            if (!value.IsNumeric) return value.ToString();
            if (string.IsNullOrEmpty(numberFormat) || numberFormat == "General")
                return value.IsDateTime ? value.DateTimeValue.ToString(CultureInfo.CurrentCulture) : value.NumericValue.ToString(CultureInfo.CurrentCulture);
            var format = new ExcelNumberFormat.NumberFormat(numberFormat);
            if (!format.IsValid) return value.NumericValue.ToString(CultureInfo.CurrentCulture);
            object v = format.IsDateTimeFormat ? (object)value.DateTimeValue : value.NumericValue;
            return format.Format(v, CultureInfo.CurrentCulture);
        }
    }
}
