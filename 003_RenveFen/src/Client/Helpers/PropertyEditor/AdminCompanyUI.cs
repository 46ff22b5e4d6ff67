/*
 * Extends the company property editor with three workflow flags, copied from the Company when the
 * object is built and then held in private fields that the properties read and write. Attributes
 * on each property give the label, group, tooltip text and default shown by a designer property
 * grid.
 */
namespace RenveFen.Client.Helpers.PropertyEditor
{
    using RenveFen.Tracer.Serilog;
    using RenveFen.Tracer.Serilog.Adapters;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using RenveFen.Data;

    public class AdminCompanyUI : CompanyUI
    {
        public AdminCompanyUI(Company company, string groups, TaxYear firstTaxYear)
            : base(company, groups, firstTaxYear)
        {
            // Runs after the base constructor, so these company values replace the false defaults
            // of the backing fields.
            ReviewerCalculationEditable = company.ReviewerCalculationEditable;
            ApproverCalculationEditable = company.ApproverCalculationEditable;
            IncludeReviewStage = company.IncludeReviewStage;
        }

        /// <summary>
        /// DefaultValue(true) does not initialise the field; in a property grid it only decides
        /// when the value shows as changed (bold) and what Reset restores.
        /// </summary>
        [Description("Should Reviewers be able to edit a calculation in Review Requested state.")]
        [Category("Workflow Settings")]
        [DefaultValue(true)]
        [DisplayName("Reviewer Requested Calculation Editable")]
        public bool ReviewerCalculationEditable
        {
            get => _reviewerCalculationEditable;
            set => _reviewerCalculationEditable = value;
        }

        [Description("Should Approvers be able to edit a calculation in Approval Requested state.")]
        [Category("Workflow Settings")]
        [DefaultValue(true)]
        [DisplayName("Approval Requested Calculation Editable")]
        public bool ApproverCalculationEditable
        {
            get => _approverCalculationEditable;
            set => _approverCalculationEditable = value;
        }

        [Description("Should calculations for this company be reviewed before they can be approved.")]
        [Category("Workflow Settings")]
        [DefaultValue(true)]
        [DisplayName("Include Review Stage")]
        public bool IncludeReviewStage
        {
            get { return _includeReviewStage; }
            set { _includeReviewStage = value; }
        }

        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(AdminCompanyUI));

        private bool _reviewerCalculationEditable;
        private bool _approverCalculationEditable;
        private bool _includeReviewStage;
    }
}
