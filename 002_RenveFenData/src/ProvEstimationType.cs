/*
 * Data record for a provision estimation type, made of an ID, a code, a description and three
 * on/off flags for accrual, estimate and projection.
 */
namespace RenveFen.Data
{
    public class ProvEstimationType : RenveFen.Utilities.XmlObject
    {
        public int ID = 0;
        public string Code = null;
        public string Description = null;
        public bool UseAccrual;
        public bool UseEstimate;
        public bool UseProjection;

        public ProvEstimationType() : base("provEstTyp") { }

        public override string ToString()
        {
            // String concatenation treats a null Code or Description as empty, so Code "A" with a
            // null Description gives "A : ".
            return Code + " : " + Description;
        }
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProvEstimationType));
    }

}
