/*
 * Pairs an integer ID with a free-text Note on an XmlObject subclass; construction only traces,
 * leaving ID at 0 and Note null.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class CBCNote : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CBCNote));

        #endregion Fields

        #region Properties

        public int ID;
        public string Note;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The empty using block only opens and closes a timed tracer under the method tracer.
        /// </summary>
        public CBCNote() : base("cbcNote")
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
