/*
 * Extends the company property-editor view with three workflow flags for administrators, copying
 * their starting values from the given company. The System.ComponentModel attributes give a
 * property grid each flag's description, category, default and label. DefaultValue(true) only
 * marks the default for such editors and never sets a field, so the constructor's copy decides
 * each starting value.
 */
using System.ComponentModel;
using RenveFen.Data;

namespace RenveFen.Helpers.PropertyEditor
{
	public class AdminCompanyUI : CompanyUI
	{
		private bool _reviewerCalculationEditable;
		private bool _approverCalculationEditable;
		private bool _includeReviewStage;

		/// <summary>
		/// The base constructor runs first; company must not be null, because its three flags are
		/// read here afterwards.
		/// </summary>
		public AdminCompanyUI(RenveFen.Data.Company company, string groups, TaxYear firstTaxYear)
			: base(company, groups, firstTaxYear)
		{
			ReviewerCalculationEditable = company.ReviewerCalculationEditable;
			ApproverCalculationEditable = company.ApproverCalculationEditable;
			IncludeReviewStage = company.IncludeReviewStage;
		}

		[Description("Should Reviewers be able to edit a calculation in Review Requested state.")]
		[Category("Workflow Settings")]
		[DefaultValue(true)]
		[DisplayName("Reviewer Requested Calculation Editable")]
		public bool ReviewerCalculationEditable { get => _reviewerCalculationEditable; set => _reviewerCalculationEditable = value; }
		
		[Description("Should Approvers be able to edit a calculation in Approval Requested state.")]
		[Category("Workflow Settings")]
		[DefaultValue(true)]
		[DisplayName("Approval Requested Calculation Editable")]
		public bool ApproverCalculationEditable { get => _approverCalculationEditable; set => _approverCalculationEditable = value; }
		
		/// <summary>
		/// This flag is only stored; nothing in this class ties it to the two editable flags above.
		/// </summary>
		[Description("Should calculations for this company be reviewed before they can be approved.")]
		[Category("Workflow Settings")]
		[DefaultValue(true)]
		[DisplayName("Include Review Stage")]
		public bool IncludeReviewStage { get => _includeReviewStage; set => _includeReviewStage = value; }
	}
}
