/*
 * Holds one record's numeric figures, three line-mode strings and an edit flag, keyed by ID and
 * TaxPeriodID, on an XmlObject subclass. The constructor only traces, so every decimal and int
 * starts at 0, every string at null and AllowEdit at false.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class CBC : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CBC));

        #endregion Fields

        #region Properties

        public int ID;
        public int TaxPeriodID;
        public bool AllowEdit;

        /// <summary>
        /// These are free strings, and nothing here checks them against a set of allowed values.
        /// </summary>
        public string ProfitBeforeTaxLineMode;
        public string IncomeTaxPaidLineMode;
        public string IncomeTaxAccruedLineMode;

        public decimal UnrelatedParty;
        public decimal RelatedParty;
        public decimal ProfitBeforeTax;
        public decimal IncomeTaxPaid;
        public decimal IncomeTaxAccrued;
        public decimal StatedCapital;
        public decimal AccumulatedEarnings;
        public int NumberOfEmployees;
        public decimal TangibleAssets;

        #endregion Properties

        #region Constructors

        public CBC() : base("cbc")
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
