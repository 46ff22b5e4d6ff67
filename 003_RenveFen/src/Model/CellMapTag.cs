/*
 * Holds a tag that links a worksheet cell to its mapping, with a free-text description, and logs
 * through the shared trace logger.
 */
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Aspects;

namespace RenveFen.Model
{
    using Data;
    
    class CellMapTag
    {
        [LogTraceAspect]
        private WorksheetCell cell;

        [LogTraceAspect]
        private WorksheetMapping map;

        [LogTraceAspect]
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logTraceAspectSource = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CellMapTag));

        /// <summary>
        /// Public field rather than property, so it is read and written directly.
        /// </summary>
        public string Description;
        
        [LogTraceAspect]
        public WorksheetCell Cell { get { return cell; } set { cell = value; } }

        [LogTraceAspect]
        public WorksheetMapping Mapping { get { return map; } set { map = value; } }


        [LogTraceAspect]
        public CellMapTag()
        {
            // Starting with an empty string means a new tag's description is never null.
            Description = "";
        }
    }
}
