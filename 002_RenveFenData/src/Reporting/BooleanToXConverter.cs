/*
 * Turns booleans into report text, with true as "X" and false as an empty string, and parses that
 * text back.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting
{
    public class BooleanToXConverter : ReportingTypeConverter
    {
        private static LoggerAdapter s_log = LogManagerAdapter.GetLogger(typeof(BooleanToXConverter));
        public override string ConvertFromSource(object value)
        {
            // Any non-Boolean, null included, throws instead of using the base ToString
            // conversion.
            if (!(value is Boolean)) throw new Exception("Cannot convert value");
            return (bool)value ? "X" : String.Empty;
        }
        public override object ConvertToSource(string value)
        {
            // Only "X" or the empty string pass, case-sensitively, so "x" throws; a null string
            // fails on Length first.
            if (value.Length > 1 || (value != "X" && value != String.Empty)) throw new Exception("Cannot convert value");
            return value == "X";
        }
    }
}
