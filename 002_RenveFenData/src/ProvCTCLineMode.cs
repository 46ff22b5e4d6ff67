/*
 * Ties a line mode string to an estimation type and calculation group, optionally narrowed to one
 * calculation item, on an XmlObject subclass, and formats these for display; construction only
 * traces.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class ProvCTCLineMode : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ProvCTCLineMode));

        #endregion Fields

        #region Properties

        public long ID;
        public int EstimationTypeID;
        public string EstimationTypeCode;
        public int CalculationGroupID;
        /// <summary>
        /// Null means no single item is set, and ToString then drops the bracketed part.
        /// </summary>
        public long? CalculationItemID;
        public string LineMode;

        #endregion Properties

        #region Constructors

        public ProvCTCLineMode() : base("provCTCLM")
        {
            using (MethodTracer methodTracer = new MethodTracer(logger))
            {
                using (new ClockedBlockTracer("Constructors", methodTracer))
                { }
            }
        }

        #endregion Constructors

        #region Methods

        public override string ToString()
        {
            using (MethodTracer mt = new MethodTracer(logger, MultiTrace.TRACE_LEVELS.ToStringLevel.ToString()))
            {
                string returnValue;
                // With code "A", group 3, item 12 and mode "X", the result is "A : 3(12) : X";
                // with no item it is "A : 3 : X". EstimationTypeID is not shown.
                returnValue = string.Format("{0} : {1}{2} : {3}",
                    EstimationTypeCode,
                    CalculationGroupID,
                    CalculationItemID.HasValue ? string.Format("({0})", CalculationItemID.Value) : string.Empty,
                    LineMode);
                return returnValue;
            }
        }

        #endregion Methods
    }
}
