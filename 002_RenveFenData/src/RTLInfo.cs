/*
 * Pairs a decimal Value with a tax year ID under a long ID on an XmlObject subclass; construction
 * only traces, leaving all three at 0.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class RTLInfo : XmlObject
    {
        #region Fields

        /// <summary>
        /// There is one logger per type, shared by all instances and created on first use of the
        /// class.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTLInfo));

        #endregion Fields

        #region Properties

        public long ID;
        public int TaxYearID;
        public decimal Value;

        #endregion Properties

        #region Constructors

        public RTLInfo() : base("rtlInf")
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
