/*
 * Turns a value that names an EventEntry member into that member's description text during
 * composite formatting. GetFormat returns the instance itself, and Format then refuses any format
 * string and parses the argument's string form into EventEntry with EnumsNET. Apart from the
 * static logger, the formatter holds no state, so one instance can be reused.
 */
using EnumsNET;
using System;
using RenveFen.Framework.Model.ControlledForeignCompanyHistory;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls
{
    public class EventEntryFormatter : IFormatProvider, ICustomFormatter
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(EventEntryFormatter));

        public EventEntryFormatter() { using (logger.EnterMetric()) { } }

        #region IFormatProvider Members
        public object GetFormat(Type formatType) { using (logger.EnterMetric("formatType", formatType)) {
            return this;
        } }
        #endregion

        #region ICustomFormatter Members
        public string Format(string format, object arg, IFormatProvider formatProvider) { using (logger.EnterMetric("format", format, "arg", arg, "formatProvider", formatProvider)) {
            EventEntry eventId;

            // Reference: https://msdn.microsoft.com/en-us/library/system.icustomformatter.format.aspx

            // Do not accept custom format argument(s).
            if (!String.IsNullOrWhiteSpace(format))
            {
                throw new ArgumentException("This formatter does not accept format parameters.");
            }

            // Argument to format must be an Enum.
            if (!Enums.TryParse(arg.ToString(), out eventId))
            {
                throw new ArgumentException("Value cannot be parsed as an ActionEntry.");
            }

            // EnumFormat.Description reads the member's DescriptionAttribute text rather than its
            // identifier name.
            return eventId.AsString(EnumFormat.Description);
        } }
        #endregion
    }
}
