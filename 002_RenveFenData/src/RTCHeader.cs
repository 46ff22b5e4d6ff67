/*
 * Holds eight decimal figures in Refined and Unrefined pairs, keyed by an integer ID, on an
 * XmlObject subclass; construction only traces, so all start at 0.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class RTCHeader : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTCHeader));

        #endregion Fields

        #region Properties

        public int ID;
        /// <summary>
        /// No relation among these figures is computed or enforced here, so whatever fills the
        /// fields must keep them consistent.
        /// </summary>
        public decimal RoyaltyPctExclMinRefined;
        public decimal RoyaltyPctExclMinUnrefined;
        public decimal RoyaltyPctRefined;
        public decimal RoyaltyPctUnrefined;
        public decimal TransitionalCreditRefined;
        public decimal TransitionalCreditUnrefined;
        public decimal RoyaltyRefined;
        public decimal RoyaltyUnrefined;

        #endregion Properties

        #region Constructors

        public RTCHeader() : base("rtcHdr")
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
