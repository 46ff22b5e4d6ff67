/*
 * Holds a worksheet cell together with its worksheet mapping and a free-text description, so the
 * pair can be passed around as one object. Each read and write of the two properties runs inside a
 * trace scope opened on the class's shared logger.
 */
namespace RenveFen.Client.Helpers
{
    using System;
    using RenveFen.Data;

    /// <summary>
    /// Tag object pairing a worksheet cell with its mapping
    /// </summary>
    internal class CellMapTag
    {
        /// <summary>
        /// A single logger for the type, shared by all instances; both properties open their trace
        /// scopes on it at trace level 3.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger =
            RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CellMapTag));
        private WorksheetCell _cell;
        private WorksheetMapping _mapping;

        /// <summary>
        /// Gets or sets the cell.
        /// </summary>
        public WorksheetCell Cell
        {
            get
            {
                using (logger.TraceScope(
                    "get_Cell()",
                    new Tuple<string, string>("traceLevel", "3")))
                {
                    return _cell;
                }
            }

            set
            {
                // Unlike the getters, the setter also gives the scope the parameter name and the
                // incoming value, so the assigned cell is recorded with the call.
                using (logger.TraceScope(
                    "set_Cell(WorksheetCell)",
                    new Tuple<string, string>("traceLevel", "3"),
                    new string[] { "value" },
                    new object[] { value }))
                {
                    _cell = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the mapping.
        /// </summary>
        public WorksheetMapping Mapping
        {
            get
            {
                using (logger.TraceScope(
                    "get_Mapping()",
                    new Tuple<string, string>("traceLevel", "3")))
                {
                    return _mapping;
                }
            }

            set
            {
                using (logger.TraceScope(
                    "set_Mapping(WorksheetMapping)",
                    new Tuple<string, string>("traceLevel", "3"),
                    new string[] { "value" },
                    new object[] { value }))
                {
                    _mapping = value;
                }
            }
        }

        /// <summary>
        /// This is a plain public field with no tracing, unlike the properties; it starts as an
        /// empty string rather than null.
        /// </summary>
        public string Description = "";
    }
}
