using System.Collections.Generic;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using TraceAttribute = RenveFen.Tracer.Serilog.TraceAttribute;

namespace RenveFen.Data.DTO.CFC
{
    /// <summary>
    /// Data holder for one controlled foreign company's calculation. Every property accessor is
    /// traced with structure extraction, so reading or writing any value through a property also
    /// produces a trace entry; the private fields bypass that tracing.
    /// </summary>
    public class ControlledForeignCompanyCalculationStatus
    {
       /// <summary>
       /// Fifteen-digit sentinel used where a value has no upper bound. It fits well within decimal
       /// range, so arithmetic near it does not overflow decimal.
       /// </summary>
       public const decimal InfiniteValue = 999_999_999_999_999;
        private int companyId;
        private int cfcId;
        private string cfcName;
        /// <summary>
        /// Nullable because the parent header may not exist yet. Unlike the non-nullable ids, a
        /// missing value stays null rather than defaulting to zero.
        /// </summary>
        private int? parentCtcCalcHeaderId;
        /// <summary>
        /// Nullable for the same reason: no tax year may be set, and null is distinct from year id
        /// zero.
        /// </summary>
        private int? taxReturnYearId;
        private int cfcCalcHeaderId;
        private bool fbeExemption1;
        private bool fbeExemption2;
        private bool fbeExemption3;
        private bool useLinkedCompanyValues;
        private bool linkedToForeignCompany;
        private int currencyId;
        private decimal imputationAmount;
        private decimal rebateAmount;
        /// <summary>
        /// Despite the name, this holds a decimal balance, not a status code.
        /// </summary>
        private decimal hteCalcStatus;
        private decimal hteThreshold;
        /// <summary>
        /// Starts as null, not as an empty sequence, until a caller assigns it. Readers must check
        /// for null before enumerating.
        /// </summary>
        private IEnumerable<ControlledForeignCompanyHistoryEntry> history;
        /// <summary>
        /// No range is enforced on assignment. Whether this holds a fraction or a whole percentage
        /// depends on the callers.
        /// </summary>
        private decimal currentOwnershipPercentage;
        /// <summary>
        /// Shared by all instances of the class.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ControlledForeignCompanyCalculationStatus));

        /// <summary>
        /// Controlled foreign company calculation status id.
        /// </summary>
        public int Id {
            
            // Id is the only property whose backing field is declared after it. It behaves like
            // the others.
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return id;}
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { id = value; }
        } private int id;

        /// <summary>
        /// Mandatory field containing the id of the company to which the values pertain.
        /// </summary>
        public int CompanyId
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return companyId; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { companyId = value; }
        }
        /// <summary>
        /// Mandatory field containing the id of the company to which the values pertain.
        /// </summary>
        public int CfcId
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return cfcId; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { cfcId = value; }
        }
        /// <summary>
        /// Mandatory field containing the name of the company to calculate the values for.
        /// </summary>
        public string CfcName
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return cfcName; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { cfcName = value; }
        }
        /// <summary>
        /// Mandatory field containing the id of the controlled taxpayer's real time income calculation header.
        /// </summary>
        public int? ParentCtcCalcHeaderId {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return parentCtcCalcHeaderId; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { parentCtcCalcHeaderId = value; }
        }

        /// <summary>
        /// Mandatory field containing the id of the current tax year.
        /// </summary>
        public int? TaxReturnYearId {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return taxReturnYearId; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { taxReturnYearId = value; }
        }

        /// <summary>
        /// Mandatory field containing the id of the record containing the lines.
        /// </summary>
        public int CfcCalcHeaderId {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return cfcCalcHeaderId; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { cfcCalcHeaderId = value; }
        }

        /// <summary>
        /// True if Foreign Business Establishment exempt under section 10E(2)
        /// </summary>
        public bool FbeExemption1
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return fbeExemption1; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { fbeExemption1 = value; }
        }

        /// <summary>
        ///  True if Foreign Business Establishment exempt under section 10E(3)
        /// </summary>
        public bool FbeExemption2
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return fbeExemption2; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { fbeExemption2 = value; }
        }

        /// <summary>
        /// True if Foreign Business Establishment exempt under section 10E(4)(b).
        /// </summary>
        public bool FbeExemption3
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return fbeExemption3; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { fbeExemption3 = value; }
        }
        /// <summary>
        /// True if companyId is linked to a foreign company.  Will increase number of 
        /// years before the value of HTE resets to zero.
        /// </summary>
        public bool UseLinkedCompanyValues
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return useLinkedCompanyValues; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { useLinkedCompanyValues = value; }
        }
        /// <summary>
        /// True if the the company via effective management rejects section 9D (unbundling effect)
        /// </summary>
        public bool LinkedToForeignCompany
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return linkedToForeignCompany; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { linkedToForeignCompany = value; }
        }
        /// <summary>
        ///  Foreign functional currency. 
        /// </summary>
        public int CurrencyId
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return currencyId; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { currencyId = value; }
        }

        /// <summary>
        /// Amount of foreign tax liability (in foreign currency).
        /// </summary>
        public decimal ImputationAmount
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return imputationAmount; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { imputationAmount = value; }
        }

        /// <summary>
        /// The amount of foreign rebate (in foreign currency).
        /// </summary>
        public decimal RebateAmount
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return rebateAmount; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { rebateAmount = value; }
        }

        /// <summary>
        ///  High Tax Exemption balance available
        /// </summary>
        public decimal HteCalcStatus
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return hteCalcStatus; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { hteCalcStatus = value; }
        }

        /// <summary>
        ///  High Tax Exemption rate.
        /// </summary>
        public decimal HteThreshold
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return hteThreshold; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { hteThreshold = value; }
        }

        /// <summary>
        /// Derived value with no setter. It is computed from the three flags on every read, so it
        /// cannot drift from them and is not stored separately.
        /// </summary>
        public string FbeStatus
        { 
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get {
                var result = string.Empty;

                // All three exemption flags must be set for "Full". Adding a fourth flag means
                // extending both this test and the "None" test below, or a company with only the
                // new flag set would still report "Partial".
                if (FbeExemption1 && FbeExemption2 && FbeExemption3)
                {
                    // These literals are the only values this property can yield. Callers
                    // comparing against them must match case and spelling exactly.
                    result = "Full";
                }
                else if(!FbeExemption1 && !FbeExemption2 && !FbeExemption3)
                {
                    result = "None";
                }
                else
                {
                    result = "Partial";
                }

                return result;
            }
        }

        /// <summary>
        /// List of the history records
        /// </summary>
        public IEnumerable<ControlledForeignCompanyHistoryEntry> History
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return history; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { history = value; }
        }

        public decimal CurrentOwnershipPercentage
        {
            [Trace(TraceLevel.TraceAndExtractStructure)]
            get { return currentOwnershipPercentage; }
            [Trace(TraceLevel.TraceAndExtractStructure)]
            set { currentOwnershipPercentage = value; }
        }

    }
}
