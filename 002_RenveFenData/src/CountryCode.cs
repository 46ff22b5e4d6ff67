/*
 * Stores a country's name, two- and three-letter codes and numeric code on an XmlObject subclass,
 * and formats the name with its three-letter code for display; construction only traces.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class CountryCode : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CountryCode));

        #endregion Fields

        #region Properties

        public int ID;
        public string TwoLetterCode;
        public string ThreeLetterCode;
        public string Country;
        public int NumericCode;

        #endregion Properties

        #region Constructors

        public CountryCode() : base("ctryCod")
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
                // For Country "France" and ThreeLetterCode "FRA" this gives "France (FRA)". A null
                // field formats as empty, so a missing code yields "France ()".
                returnValue = string.Format("{0} ({1})", Country, ThreeLetterCode);
                return returnValue;
            }
        }

        #endregion Methods
    }
}
