/*
 * Data record for a controlled foreign company calculation that links a company and a calculation
 * header, with an optional parent header, to three exemption flags and a linked-values flag.
 */
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class ControlledForeignCompanyCalculation : XmlObject
    {
        public int ID = 0;
        public int CompanyID = 0;
        public string CFCName;
        /// <summary>
        /// Nullable, so a missing parent header is null rather than 0, unlike the other ID fields.
        /// </summary>
        public int? ParentCalcHeaderId = null;
        public int CalcHeaderId = 0;
        public bool FBEExemption1 = false;
        public bool FBEExemption2 = false;
        public bool FBEExemption3 = false;
        public bool UseLinkedCompanyValues;

        #region " Constructor "

        public ControlledForeignCompanyCalculation() : this("cfcc") { }

        /// <summary>
        /// Protected so that subclasses can give their own XML element name, while the public
        /// constructor always passes "cfcc".
        /// </summary>
        protected ControlledForeignCompanyCalculation(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion " Constructor "

        #region " Overrides "

        public override string ToString()
        {
            // Returns null when CFCName was never set.
            return CFCName;
        }
        #endregion " Overrides "

        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ControlledForeignCompanyCalculation));
    }
}
