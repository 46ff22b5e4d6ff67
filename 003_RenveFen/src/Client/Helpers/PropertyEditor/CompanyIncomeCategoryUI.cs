/*
 * Wraps a CompanyIncomeCategory record as a flat object that a property-grid style editor can show
 * and edit. The mapping constructor copies the record's ten values into private fields. The
 * component-model attributes on each property then decide its group, label, visibility and whether
 * it can be edited. Instances made with the parameterless constructor keep the field initialisers
 * instead.
 */
#region

using System.ComponentModel;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Client.Helpers.PropertyEditor
{
    public class CompanyIncomeCategoryUI
    {
        #region Locals

        private int _companyincomecategoryid;
        private int _companyid;
        private string _categorycode = string.Empty;
        private string _categorydescription = string.Empty;
        private int _sequence;
        private MineTypeEnum _minetype;
        private int _minenumber;
        private bool _isnewmine;
        private bool _isisolated;
        /// <summary>
        /// Starts at false, so a default-constructed instance shows false rather than null; the
        /// mapping constructor can still set it to null because the type is bool?.
        /// </summary>
        private bool? _isrefined = false;

        #endregion Locals

        #region Constructor

        public CompanyIncomeCategoryUI()
        {
        }

        /// <summary>
        /// Reads each value straight from incomeCategory, so passing null throws
        /// NullReferenceException on the first read. The properties are plain field wrappers, so
        /// the copy runs no extra logic.
        /// </summary>
        public CompanyIncomeCategoryUI(CompanyIncomeCategory incomeCategory)
        {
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

        #endregion

        #region Properties

        /// <summary>
        /// Browsable(false) keeps the key out of the grid, and ReadOnly(true) stops edits if it is
        /// ever shown, so the identity of the mapped record stays fixed.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Company Income Category ID")]
        [Browsable(false), ReadOnly(true)]
        public int CompanyIncomeCategoryID {
            get => _companyincomecategoryid;
            set => _companyincomecategoryid = value;
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Company ID")]
        [Browsable(false), ReadOnly(true)]
        public int CompanyID {
            get => _companyid;
            set => _companyid = value;
        }

        /// <summary>
        /// The code is shown but cannot be edited, while the description and the properties below
        /// it have no ReadOnly attribute and stay editable.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Code")]
        [ReadOnly(true)]
        public string CategoryCode {
            get => _categorycode;
            set => _categorycode = value;
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Description")]
        public string CategoryDescription {
            get => _categorydescription;
            set => _categorydescription = value;
        }

        /// <summary>
        /// DefaultValue only tells the grid which value counts as unchanged and what Reset
        /// restores; it does not set the field's starting value.
        /// </summary>
        [Description("Sequence.")]
        [Category("Details")]
        [DefaultValue(0)]
        public int Sequence {
            get => _sequence;
            set => _sequence = value;
        }

        [Description("What type of mine is this?.")]
        [Category("Details")]
        [DefaultValue(false)]
        public MineTypeEnum MineType {
            get => _minetype;
            set => _minetype = value;
        }

        [Description("The mine number.")]
        [Category("Details")]
        [DefaultValue(1)]
        public int MineNumber {
            get => _minenumber;
            set => _minenumber = value;
        }

        [Description("Is this a new mine?.")]
        [Category("Details")]
        [DefaultValue(false)]
        public bool IsNewMine {
            get => _isnewmine;
            set => _isnewmine = value;
        }

        [Description("Is this income category isolated?.")]
        [Category("Details")]
        [DefaultValue(false)]
        public bool IsIsolated {
            get => _isisolated;
            set => _isisolated = value;
        }

        [Description("Does this income category refer to refined material?.")]
        [Category("Details")]
        [DefaultValue(false)]
        public bool? IsRefined {
            get => _isrefined;
            set => _isrefined = value;
        }

        #endregion
        #region Serilog.Tracing
        /// <summary>
        /// Static, so one logger is created for the type and shared by all instances.
        /// </summary>
        static LoggerAdapter CompanyIncomeCategoryUITracer = LogManagerAdapter.GetLogger(typeof(CompanyIncomeCategoryUI));
        #endregion

    }
}
