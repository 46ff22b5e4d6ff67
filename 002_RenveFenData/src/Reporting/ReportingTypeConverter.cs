/*
 * Default report conversion uses ToString outward, which throws on null, and returns strings
 * unchanged inward; the boolean subclasses override both directions.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting
{
    public abstract class ReportingTypeConverter
    {
        private static LoggerAdapter s_log = LogManagerAdapter.GetLogger(typeof(ReportingTypeConverter));
        public virtual string ConvertFromSource(object value) { return value.ToString(); }
        public virtual object ConvertToSource(string value) { return value; }
    }
}
