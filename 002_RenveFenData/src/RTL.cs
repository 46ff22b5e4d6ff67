/*
 * Records an opening and closing balance for a tax period, an accepted flag and the last accepted
 * tax year, if any, on an XmlObject subclass; construction only traces.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class RTL : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTL));

        #endregion Fields

        #region Properties

        public int ID;
        public int TaxPeriodID;
        public bool Accepted;
        /// <summary>
        /// Null, the default, means no tax year is recorded, and nothing here ties it to Accepted.
        /// </summary>
        public int? LastAcceptedTaxYearID;
        public decimal OpeningBalance;
        public decimal ClosingBalance;

        #endregion Properties

        #region Constructors

        public RTL() : base("rtl")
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
