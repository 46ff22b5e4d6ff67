/*
 * Holds two required flags and one optional flag on an XmlObject subclass. Construction only runs
 * tracing, so Add and Delete start false and Edit starts null.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class AddDeleteColumn : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(AddDeleteColumn));

        #endregion Fields

        #region Properties

        public bool Add;
        public bool Delete;
        /// <summary>
        /// Nullable, so this flag has three states, and null (the default) is distinct from false.
        /// </summary>
        public bool? Edit;

        #endregion Properties

        #region Constructors

        public AddDeleteColumn() : base("addDelCol")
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
