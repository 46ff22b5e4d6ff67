using System.Reflection;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using System.Runtime.CompilerServices;

namespace RenveFen.Data
{
    /// <summary>
    /// Describes one JSON property reachable for quick access, serialized through XmlObject under
    /// the fixed element name passed to the base constructor.
    /// </summary>
    public class JsonQuickAccessFieldInfo : XmlObject
    {
        #region LoggerAdapter Members

        private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Json property name.
        /// </summary>
        public string PropertyName;

        /// <summary>
        /// Exta information.
        /// </summary>
        public string Data1;

        /// <summary>
        /// Position of the field in the quick access list.
        /// </summary>
        public int DisplayOrder;

        /// <summary>
        /// The base name "JsonQuickAccessFieldInfo" is fixed here, so renaming the class does not
        /// change the serialized name.
        /// </summary>
        public JsonQuickAccessFieldInfo()
            : base("JsonQuickAccessFieldInfo")
        {
            using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace5))
            {
            }
        }


    }
}
