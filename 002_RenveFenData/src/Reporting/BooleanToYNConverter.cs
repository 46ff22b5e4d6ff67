/*
 * Turns booleans into "Y" or "N" for reports and parses them back, so false has a visible letter.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting
{
    public class BooleanToYNConverter : ReportingTypeConverter
    {
        private static LoggerAdapter s_log = LogManagerAdapter.GetLogger(typeof(BooleanToYNConverter));
        public override string ConvertFromSource(object value)
        {
            // Any non-Boolean, null included, throws a plain Exception.
            if (!(value is Boolean)) throw new Exception("Cannot convert value");
            return (bool)value ? "Y" : "N";
        }
        public override object ConvertToSource(string value)
        {
            // Only exactly "Y" or "N" pass, case-sensitively, so "y" or "" throw; a null string
            // fails on Length first.
            if (value.Length > 1 || (value != "Y" && value != "N")) throw new Exception("Cannot convert value");
            return value == "Y";
        }
    }
}
