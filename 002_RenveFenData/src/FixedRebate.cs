/*
 * Links a percentage to a calculation item by its long ID on an XmlObject subclass; construction
 * only traces, so both IDs and Percentage start at 0.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class FixedRebate : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(FixedRebate));

        #endregion Fields

        #region Properties

        public long ID;
        public long CalculationItemID;
        /// <summary>
        /// Stored as a decimal with no range check here.
        /// </summary>
        public decimal Percentage;

        #endregion Properties

        #region Constructors

        public FixedRebate() : base("fixReb")
        {
            using (MethodTracer methodTracer = new MethodTracer(logger))
            {
                using (new ClockedBlockTracer("Constructors", methodTracer))
                { }
            }
        }

        #endregion Constructors
    }
}
