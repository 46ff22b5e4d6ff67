using Serilog;
using RenveFen.Utilities;

namespace RenveFen.Data.CalcOptions
{
    public class GeneralCalcOptions : BaseCalcOptions
    {
        #region ctor

        public bool TBAvailable;
        public bool GLRAvailable;
        public bool CBCAvailable;
        public bool GroupCBCAvailable;
        public bool GroupsAvailable;
        public bool AllowRoyalty;
        public bool RoyaltyAvailable;
        public bool AllowFC;
        public bool NewFCValid;
        public bool RolledBack;
        public bool AllowReviewComments;
        public bool CompanyCalcIncome;
        public bool CompanyCalcIncomeStatement;
        public bool UpdateDirtyReports;
        public bool UpdateMergeInfoPerInstance;
        public bool TreatAsImportSheet;
        public bool IsDesignatedEntity;

        /// <summary>
        /// Stored under "genCalcOpt"; the calculation-specific sets (CTC, mapping, DTC, ...) derive
        /// from this one and pass their own element name through the protected constructor.
        /// </summary>
        public GeneralCalcOptions() : this("genCalcOpt")
        {
        }

        protected GeneralCalcOptions(string xmlElementName) : base(xmlElementName)
        {
        }

        #endregion
    }
}
