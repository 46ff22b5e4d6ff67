/*
 * Pairs a left ID and description with a right ID and description, under the object's own ID and
 * description, on an XmlObject subclass. Construction only traces, so all IDs start at 0 and all
 * strings at null.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class Mapping : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Mapping));

        #endregion Fields

        #region Properties

        public long ID;
        public string Description;
        public long LeftID;
        public string LeftDescription;
        public long RightID;
        public string RightDescription;

        #endregion Properties

        #region Constructors

        public Mapping() : base("map")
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
