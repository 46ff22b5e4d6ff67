/*
 * Declares plain data records for annotations, calculation types, groups, items, templates,
 * comments, companies, company journals and calculations. Each class derives from XmlObject and
 * passes its own short fixed string to the base constructor. The classes hold public fields with
 * no validation or behaviour beyond ToString overrides that return Name. NextCalculation inherits
 * every CurrentCalculation field through the protected constructor and differs only in the string
 * it passes to the base.
 */
using System;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    /// <summary>
    /// Annotation Class
    /// </summary>
    public class Annotation : XmlObject
    {
        //Fields
        public bool Comments;
        /// <summary>
        /// Each permission flag has an Add counterpart; all six are independent bools, and nothing
        /// here ties an Add flag to its base flag.
        /// </summary>
        public bool AddComments;
        public bool Documents;
        public bool AddDocuments;
        public bool ReviewComments;
        public bool AddReviewComments;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Annotation()
            : base("ann")
        {
        }
    }

    /// <summary>
    /// Calculation Type Class
    /// </summary>
    public class CalcType : XmlObject
    {
        //Fields
        public string Value;
        public string Description;
        public string NumberFormat;
        public string PercentageFormat;
        public string ExchangeRateFormat;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CalcType()
            : base("calcTyp")
        {
        }
    }

    /// <summary>
    /// Calculation Group Class
    /// </summary>
    public class CalculationGroup : XmlObject
    {
        //Fields
        public int ID;
        public string Code;
        public string Name;
        public bool LinkedItems;
        public int Sequence;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CalculationGroup()
            : base("calcGrp")
        {
        }
    }

    /// <summary>
    /// Calculation Item Class
    /// </summary>
    public class CalculationItem : XmlObject
    {
        //Fields
        public long ID;
        public int GroupID;
        public string Name;
        /// <summary>
        /// Nullable, so an item with no value here is distinct from one whose value is 0; the same
        /// holds for TaxYearID below.
        /// </summary>
        public long? LinkedItemID;
        public int Sequence;
        public int? TaxYearID;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CalculationItem()
            : base("calcItm")
        {
        }
    }

    /// <summary>
    /// Calculation Template Class
    /// </summary>
    public class CalculationTemplate : XmlObject
    {
        //Fields
        public int ID;
        public string Name;
        public bool Hidden;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CalculationTemplate()
            : base("calcTem")
        {
        }

        /// <summary>
        /// Returns Name directly, so the result is null when Name was never set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Comment Class
    /// </summary>
    public class Comment : XmlObject
    {
        //Fields
        public long ID;
        public string Comments;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Comment()
            : base("cmt")
        {
        }
    }

    /// <summary>
    /// Company Class
    /// </summary>
    public class Company : XmlObject
    {
        //Fields
        public static readonly DateTime MIN_DATE = new DateTime(1900, 1, 1);

        public int ID;
        public string Name;
        public bool IsForConsolidation;
        public bool IsForeign;
        public bool IsDivision;
        /// <summary>
        /// Both dates are nullable, so a company may have no acquisition or disposal date; this
        /// class applies no bound such as MIN_DATE to them.
        /// </summary>
        public DateTime? AcquisitionDate;
        public DateTime? DisposalDate;
        /// <summary>
        /// Held as a decimal with no range check, so nothing here limits it to a percentage range.
        /// </summary>
        public decimal InclusionPercentage;
        public string CompanyReference;
        public bool UseCBC;
        /// <summary>
        /// Each lookup is held as a nullable ID plus a display string; nothing in this class keeps
        /// the pair consistent, so callers must set both.
        /// </summary>
        public int? TaxJurisdictionID;
        public string TaxJurisdiction;
        public int? IncorporatedInID;
        public string IncorporatedIn;
        public int? ClassifierTemplateID;
        public string ClassifierTemplate;
        public bool UseRoyalty;
        public bool ReviewerCalculationEditable;
        public bool ApproverCalculationEditable;
        public bool IncludeReviewStage;
        public string CompanyRegistrationNumber;
        public bool CarbonXDataProviderRegistered;
        public AssessableLossBroughtForwardInputMethod AssessableLossBroughtForwardInputMethod;
        public RoyaltyCapexRingFencingMethod RoyaltyCapexRingFencingMethod;
        public string GroupOverviewDisplayText;
        public string DbName;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Company()
            : base("cmp")
        {
        }

        /// <summary>
        /// Same pattern as CalculationTemplate: returns Name unchanged, including null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Company Journal Class
    /// </summary>
    public class CompanyJournal : XmlObject
    {
        /// <summary>
        /// Fixed description texts declared as const, so other assemblies compile the values in and
        /// need rebuilding if a text here changes.
        /// </summary>
        public const string DT_BS_JOURNAL = "Deferred tax balance sheet";
        public const string DT_IS_JOURNAL = "Deferred tax income statement";
        public const string DT_ASSOCIATE_JOURNAL = "Associate - unrealised profit inventory";
        public const string DT_INTERCOMPANY_JOURNAL = "Intercompany";
        public const string DT_GOODWILL_JOURNAL = "Goodwill";

        //Fields
        public long ID;
        public string Description;
        public string DRJournal;
        public string CRJournal;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CompanyJournal()
            : base("cmpJnl")
        {
        }
    }

    /// <summary>
    /// Current Calculation Class
    /// </summary>
    public class CurrentCalculation : XmlObject
    {
        //Fields
        public int ID;
        public int StateID;
        public string StateName;
        public bool OpeningBalancesEntered;
        public bool Editable;
        public bool AllowReviewComments;
        public int OpenReviewComments;
        /// <summary>
        /// Unlike the nullable IDs elsewhere, DelayReasonID is a plain int that defaults to 0 when
        /// unset; the DelayReason field beside it is assigned separately and not derived from it.
        /// </summary>
        public int DelayReasonID;
        public DelayReason DelayReason;
        public DateTime? ExpectedPaymentDate;
        public DateTime? ApprovedPaymentDate;
        public string StateRollbackByName;
        public bool WriteOnMisstatement;
        /// <summary>
        /// Nullable, so it carries three states: true, false, or not set.
        /// </summary>
        public bool? AllowAccept;
        public bool MappingRequired;
        public bool FirstCalculation;
        public bool NewFCValid;
        public bool RolledBack;
        public string CreatingUser;
        public string ReviewRequestedUser;
        public string ReviewedUser;
        public string ApprovalRequestedUser;
        public string ApprovalUser;
        public bool NewJNMethodValid;
        public bool CBCAvailable;
        public bool AllowCICRate;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CurrentCalculation()
            : this("curCalc")
        {

        }

        /// <summary>
        /// Constructor with an XML element name
        /// </summary>
        /// <param name="xmlElementName"></param>
        protected CurrentCalculation(string xmlElementName)
            : base(xmlElementName)
        {

        }
    }

    /// <summary>
    /// Next Calculation Class
    /// </summary>
    public class NextCalculation : CurrentCalculation
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public NextCalculation()
            : base("nc")
        {

        }
    }
}
