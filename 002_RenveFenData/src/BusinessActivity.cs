/*
 * Pairs an integer ID with an activity name on an XmlObject subclass and shows only the name when
 * converted to text; the constructor does no work beyond tracing.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class BusinessActivity : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(BusinessActivity));

        #endregion Fields

        #region Properties

        public int ID;
        public string ActivityName;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Passes a fixed short string to the XmlObject base constructor, then only opens and
        /// disposes the tracers, so ID starts at 0 and ActivityName at null.
        /// </summary>
        public BusinessActivity() : base("busAct")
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
                returnValue = ActivityName;
                return returnValue;
            }
        }

        #endregion Methods
    }
}
