/*
 * Wraps one company income category for a property-grid style editor. The second constructor
 * copies each field of a CompanyIncomeCategory into a matching property. The attributes on each
 * property set its group, label and help text, and whether the grid shows it or lets users edit
 * it. Every getter and setter opens a trace scope at level "4" through one shared static logger,
 * and setters also pass the incoming value. Values are stored exactly as given, with no validation
 * and no change notification.
 */
using System.ComponentModel;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.PropertyEditor
{
    public class CompanyIncomeCategoryUI
    {
        /// <summary>
        /// Static, so all instances share one logger. Its source type comes from reflection on the
        /// method running at type initialization, which resolves to this class.
        /// </summary>
        private static LoggerAdapter CompanyIncomeCategoryUITracer = LogManagerAdapter.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        private int _companyincomecategoryid;
        /// <summary>
        /// Browsable(false) hides the ID from the grid, and ReadOnly(true) blocks editing if it is
        /// shown anyway. "Required" is only help text, since the setter accepts any int, including
        /// 0.
        /// </summary>
        [Description("This is a required field."), Category("Details"), DisplayName("Company Income Category ID"), Browsable(false), ReadOnly(true)]
        public int CompanyIncomeCategoryID
        {
            get
            {
                // The using declaration disposes the scope when the getter returns, so the trace
                // brackets the whole read.
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _companyincomecategoryid;
            }

            set
            {
                // The value is wrapped in an anonymous object so the new value is recorded in the
                // trace alongside the set.
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _companyincomecategoryid = value;
            }
        }

        private int _companyid;
        /// <summary>
        /// Hidden and locked in the grid like the category ID, but still assignable from code,
        /// which is how the copying constructor fills it.
        /// </summary>
        [Description("This is a required field."), Category("Details"), DisplayName("Company ID"), Browsable(false), ReadOnly(true)]
        public int CompanyID
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _companyid;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _companyid = value;
            }
        }

        private string _categorycode;
        /// <summary>
        /// Shown in the grid but not editable there. Only code, such as the copying constructor,
        /// changes it through the setter.
        /// </summary>
        [Description("This is a required field."), Category("Details"), DisplayName("Code"), ReadOnly(true)]
        public string CategoryCode
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _categorycode;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _categorycode = value;
            }
        }

        private string _categorydescription;
        /// <summary>
        /// The only string property the grid lets a user edit. Nothing stops an empty or null
        /// description despite the "required" text.
        /// </summary>
        [Description("This is a required field."), Category("Details"), DisplayName("Description")]
        public string CategoryDescription
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _categorydescription;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _categorydescription = value;
            }
        }

        private int _sequence;
        /// <summary>
        /// DefaultValue does not initialize the field. It only tells the grid which value counts as
        /// unchanged and what a reset restores. The int field already starts at 0.
        /// </summary>
        [Description("Sequence."), Category("Details"), DefaultValue(0)]
        public int Sequence
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _sequence;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _sequence = value;
            }
        }

        private MineTypeEnum _minetype;
        /// <summary>
        /// The field starts at the enum's zero value unless the copying constructor assigns one
        /// from the source.
        /// </summary>
        [Description("What type of mine is this?."), Category("Details"), DefaultValue(false)]
        public MineTypeEnum MineType
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _minetype;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _minetype = value;
            }
        }

        private int _minenumber;
        /// <summary>
        /// The parameterless constructor leaves this at 0, not 1. The attribute value of 1 affects
        /// only how the grid judges and resets the property.
        /// </summary>
        [Description("The mine number."), Category("Details"), DefaultValue(1)]
        public int MineNumber
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _minenumber;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _minenumber = value;
            }
        }

        private bool _isnewmine;
        [Description("Is this a new mine?."), Category("Details"), DefaultValue(false)]
        public bool IsNewMine
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _isnewmine;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _isnewmine = value;
            }
        }

        private bool _isisolated;
        [Description("Is this income category isolated?."), Category("Details"), DefaultValue(false)]
        public bool IsIsolated
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _isisolated;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _isisolated = value;
            }
        }

        /// <summary>
        /// Nullable, so it can hold a third state besides true and false. Both constructors start
        /// it at false, so it becomes null only when a caller or the source assigns null.
        /// </summary>
        private bool? _isrefined;
        [Description("Does this income category refer to refined material?."), Category("Details"), DefaultValue(false)]
        public bool? IsRefined
        {
            get
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

                return _isrefined;
            }

            set
            {
                using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { value }, level: "4");

                _isrefined = value;
            }
        }

        /// <summary>
        /// Sets both strings to empty so a fresh instance never shows null text, and sets IsRefined
        /// to false rather than null. Every other field keeps its type default.
        /// </summary>
        public CompanyIncomeCategoryUI()
        {
            using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(level: "4");

            _categorycode = string.Empty;
            _categorydescription = string.Empty;
            _isrefined = false;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor before copying, so any field the
        /// copy skips still has a defined value.
        /// </summary>
        public CompanyIncomeCategoryUI(CompanyIncomeCategory incomeCategory)
        {
            using var traceScope = CompanyIncomeCategoryUITracer.TraceLeaveScope(new { incomeCategory }, level: "4");

            _categorycode = string.Empty;
            _categorydescription = string.Empty;
            _isrefined = false;

            // Each value is copied through its property setter rather than its field, so every
            // assignment is traced. If the source Code or Description is null, that null replaces
            // the empty string set above.
            CompanyIncomeCategoryID = incomeCategory.ID;
            CompanyID = incomeCategory.CompanyID;
            CategoryCode = incomeCategory.Code;
            CategoryDescription = incomeCategory.Description;
            Sequence = incomeCategory.Sequence;
            MineType = incomeCategory.MineType;
            MineNumber = incomeCategory.MineNumber;
            IsNewMine = incomeCategory.IsNewMine;
            IsIsolated = incomeCategory.IsIsolated;
            IsRefined = incomeCategory.IsRefined;
        }
    }
}
