using System;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting
{
    /// <summary>
    /// Names the converter a field uses for report text. The type is stored as given, with no check
    /// that it derives from ReportingTypeConverter.
    /// </summary>
    public class ReportingTypeConverterAttribute : System.Attribute
    {
        private static LoggerAdapter s_log = LogManagerAdapter.GetLogger(typeof(ReportingTypeConverterAttribute));
        private readonly Type _typeConverter;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReportingTypeConverterAttribute(Type typeConverter) { _typeConverter = typeConverter; }

        /// <summary>
        /// Type converter. This type does not necessarily have to be derived from <see cref="ReportingTypeConverter"/>.
        /// </summary>
        public Type TypeConverter { get { return _typeConverter; } }
    }
}
