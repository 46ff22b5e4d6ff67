/*
 * Holds a Guid ID, a name, a classifier number and a key string on an XmlObject subclass, and
 * renders them as one line of text; construction only traces.
 */
using EnumsNET;
using System;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class MCInfo : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MCInfo));

        #endregion Fields

        #region Properties

        public Guid ID;
        public string Name;
        public int ClassifierID;
        public string KeyValue;

        #endregion Properties

        #region Constructors

        public MCInfo() : base("mcInf")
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
                // The "D" format writes the Guid as 32 hex digits in hyphenated groups. With
                // ClassifierID 7 and Name "Alpha", the result is
                // "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx: 7:Alpha", and KeyValue is left out.
                returnValue = string.Format("{0}: {1}:{2}", ID.ToString("D"), ClassifierID, Name);
                return returnValue;
            }
        }

        #endregion Methods
    }
}
