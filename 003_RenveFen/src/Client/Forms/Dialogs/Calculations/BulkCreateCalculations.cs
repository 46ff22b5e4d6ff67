/*
 * Clones a source company into several new companies, each with its own first calculation. The
 * user picks a company, tax year and tax period through CompanyAndPeriodSelector. That choice
 * enables the flag checkboxes and the grid, and it sets the default dates and tax rate for each
 * grid row. Every edit to a row's dates passes through NormalizeCompanyDates, which snaps the
 * dates to month boundaries and keeps the tax period end inside the year. On OK, ValidateCompanies
 * rechecks those same rules, the user confirms, and one server call sends the source company, its
 * edited flags and the new rows.
 */
namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Views.Grid;
    using Exceptionless.DateTimeExtensions;
    using RenveFen.Client.Forms.Dialogs.General;
    using RenveFen.Client.Helpers;
    using RenveFen.Client.Helpers.Objects;
    using RenveFen.Data;
    using RenveFen.Utilities.WaitOperations;
    using Utils = RenveFen.Client.Helpers.Utils;

    public partial class BulkCreateCalculations : XtraForm
    {
        /// <summary>
        /// Set together by btnSelectCompany_Click from the selector dialog; the date defaults and
        /// the new-row rate read these three fields.
        /// </summary>
        private Company SelectedCompany;
        private TaxYear SelectedCompanyTaxYear;
        private TaxPeriod SelectedCompanyTaxPeriod;
        /// <summary>
        /// Bound as the grid's data source in BulkCreateCalculations_Load, so rows added in the
        /// grid's new-item row land here through NewCompanies_AddingNew.
        /// </summary>
        private BindingList<CompanyInfo> NewCompanies;
        /// <summary>
        /// Changes only through checkEditGenerateCTL_CheckStateChanged; that checkbox's layout item
        /// is set to never show, so the flag stays false unless its check state is changed.
        /// </summary>
        private bool GenCTL_RTLCalcs;

        public BulkCreateCalculations()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws a ValidationException at the first row that breaks a rule, and btnOK_Click
        /// reports it and keeps the dialog open; with no rows it passes.
        /// </summary>
        private void ValidateCompanies()
        {
            List<string> newCompanyNames = new List<string>();

            foreach (CompanyInfo company in this.NewCompanies)
            {
                if (string.IsNullOrEmpty(company.Name))
                {
                    throw new ValidationException("All companies must have a name.");
                }

                if (String.IsNullOrEmpty(company.TaxPeriodDescription))
                {
                    throw new ValidationException($"{company.Name}: The tax period must have a description.");
                }

                // Normalization already enforces these checks on grid edits; they are repeated
                // here as the final gate before anything is sent.
                if (company.TaxPeriodStart != company.TaxPeriodStart.StartOfMonth())
                {
                    throw new ValidationException($"{company.Name}: The financial year start must be the first day of a month.");
                }

                if (company.TaxPeriodEnd != company.TaxPeriodEnd.EndOfMonth())
                {
                    throw new ValidationException($"{company.Name}: The tax period end must be the last day of a month.");
                }

                // The allowed window runs from the end of the start month to one day short of a
                // year later: a start of 1 Apr 2023 allows ends from 30 Apr 2023 through 31 Mar
                // 2024.
                if (company.TaxPeriodEnd < company.TaxPeriodStart.EndOfMonth() ||
                    company.TaxPeriodEnd > company.TaxPeriodStart.AddYears(1).AddDays(-1))
                {
                    throw new ValidationException($"{company.Name}: The tax period end must be within twelve months of the financial year start.");
                }

                // Names are compared lower-cased invariantly, so "Acme" and "ACME" count as
                // duplicates; only names within this batch are compared.
                if (newCompanyNames.Contains(company.Name.ToLowerInvariant()))
                {
                    throw new ValidationException("Duplicate name: " + company.Name);
                }
                else
                {
                    newCompanyNames.Add(company.Name.ToLowerInvariant());
                }
            }
        }

        private void BulkCreateCalculations_Load(object sender, EventArgs e)
        {
            try
            {
                // The AddingNew handler is attached before binding so that rows the grid creates
                // get defaults instead of an empty CompanyInfo.
                this.NewCompanies = new BindingList<CompanyInfo>();
                this.NewCompanies.AddingNew += this.NewCompanies_AddingNew;
                this.gcCompanies.DataSource = this.NewCompanies;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Supplies defaults for each row added through the grid's new-item row. This reads
        /// SelectedCompanyTaxPeriod without a null check. The grid's layout item starts disabled and
        /// is only enabled after a company is selected, which keeps this from running before then.
        /// </summary>
        private void NewCompanies_AddingNew(object sender, AddingNewEventArgs e)
        {
            DateTime defaultFYStart = GetDefaultFinancialYearStart();
            DateTime defaultTPEnd = GetDefaultTaxPeriodEnd();

            CompanyInfo newCompanyInfo = new CompanyInfo
            {
                TaxPeriodStart = defaultFYStart,
                TaxPeriodEnd = defaultTPEnd,
                TaxPeriodRate = this.SelectedCompanyTaxPeriod.TaxRate
            };
            // Run here so that TaxPeriodDescription is filled in even before the user touches the
            // row.
            NormalizeCompanyDates(newCompanyInfo);

            e.NewObject = newCompanyInfo;
        }

        private void btnSelectCompany_Click(object sender, EventArgs e)
        {
            try
            {
                CompanyAndPeriodSelector dlg = new CompanyAndPeriodSelector();
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    // On cancel the grid control and OK are disabled, but fields from any earlier
                    // successful selection are kept.
                    this.txtCompany.Text = string.Empty;
                    this.btnOK.Enabled = false;
                    this.gcCompanies.Enabled = false;
                    return;
                }

                this.SelectedCompany = dlg.SelectedCompany;
                this.SelectedCompanyTaxYear = dlg.SelectedTaxYear;
                this.SelectedCompanyTaxPeriod = dlg.SelectedTaxPeriod;

                this.lcTaxPeriodEnd.Enabled = true;
                this.lcConsolidation.Enabled = true;
                this.lcRoyalties.Enabled = true;
                this.lcDivision.Enabled = true;
                this.lcCBC.Enabled = true;
                this.lcForeign.Enabled = true;
                this.lcNewCompanies.Enabled = true;

                this.txtCompany.Text = this.SelectedCompany.Name;
                DateTime defaultTPEnd = GetDefaultTaxPeriodEnd();
                this.dtTaxPeriodEnd.EditValue = defaultTPEnd;
                // The date editor and the grid's tax-period-end editor share these bounds, from
                // the day after the tax year starts to the tax year end.
                this.dtTaxPeriodEnd.Properties.MinValue = this.SelectedCompanyTaxYear.StartDate.AddDays(1);
                this.dtTaxPeriodEnd.Properties.MaxValue = this.SelectedCompanyTaxYear.EndDate;
                this.repositoryItemDateEdit.MinValue = this.dtTaxPeriodEnd.Properties.MinValue;
                this.repositoryItemDateEdit.MaxValue = this.dtTaxPeriodEnd.Properties.MaxValue;
                
                this.chkConsolidation.Checked = this.SelectedCompany.IsForConsolidation;
                this.chkDivision.Checked = this.SelectedCompany.IsDivision;
                this.chkForeign.Checked = this.SelectedCompany.IsForeign;
                this.chkRoyalties.Checked = this.SelectedCompany.UseRoyalty;
                // Once the source company uses royalties, the box is locked, so that flag cannot
                // be cleared for the clone.
                if (this.chkRoyalties.Checked == true) this.chkRoyalties.Enabled = false;
                this.chkCBC.Checked = this.SelectedCompany.UseCBC;
                
                this.btnOK.Enabled = true;

                // Rows entered before a new selection have their rate and both dates reset to the
                // new source's defaults, which overwrites any edits to those values.
                foreach (CompanyInfo company in this.NewCompanies)
                {
                    company.TaxPeriodRate = this.SelectedCompanyTaxPeriod.TaxRate;
                    ApplyDefaultDates(company);
                }

                this.gvCompanies.RefreshData();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Pushes the header tax period end onto every row; setting EditValue in
        /// btnSelectCompany_Click also fires this.
        /// </summary>
        private void dtTaxPeriodEnd_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (CompanyInfo company in this.NewCompanies)
                {
                   company.TaxPeriodEnd =this.dtTaxPeriodEnd.DateTime;
                   NormalizeCompanyDates(company);
                }

                this.gvCompanies.RefreshData();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void gvCompanies_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                GridView grid = sender as GridView;

                // Matches the designer's column Name values, not field names, so renaming either
                // column in the designer stops normalization for it.
                if (e.Column.Name == "grcFYStartDate" || e.Column.Name == "grcTPEndDate")
                {
                    NormalizeCompanyDates((CompanyInfo)grid.GetRow(e.RowHandle), e.Column.Name);
                    // Refreshing the row shows the clamped dates and the recomputed description,
                    // which were changed on the object behind the grid's back.
                    grid.RefreshRow(e.RowHandle);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                ValidateCompanies();

                // Button2 makes No the default, so pressing Enter does not start creation.
                if (DevExpress.XtraEditors.XtraMessageBox.Show(this,
                    "Are you sure that you want to go ahead with creation of these companies using these options?",
                    "Confirm Company Creation",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2
                ) != DialogResult.Yes)
                {
                    return;
                }

                WaitOperationManager.Instance.StartBlockingWaitOperation(
                    parentForm: this,
                    initialState: null,
                    work: (controller) =>
                    {
                        // The checkbox states are copied onto the source company, which travels in
                        // the same request, so the server receives the edited flags.
                        SelectedCompany.IsForConsolidation = chkConsolidation.Checked;
                        SelectedCompany.IsDivision = chkDivision.Checked;
                        SelectedCompany.IsForeign = chkForeign.Checked;
                        SelectedCompany.UseRoyalty = chkRoyalties.Checked;
                        SelectedCompany.UseCBC = chkCBC.Checked;

                        LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Companies", 1L, "BulkNewCo", true);
                        // The dictionary keys make up the request body the server action reads; a
                        // renamed key means that value is no longer sent under the expected name.
                        Utils.ServerPostCall<string>("Company/AddCompaniesAndCalculations", new Dictionary<string, object>(){
                                { "Company", SelectedCompany },
                                { "NewCompanies", this.NewCompanies.ToList() },
                                {"GenCTLCalcs",GenCTL_RTLCalcs },
                                { "LockInfo", lockInfo }
                            });

                        // Tells other open views that company data changed, so they reload.
                        Program.DoRefresh(new RefreshData("NewCompany-BulkCreate") { "COMPANY-UPDATED" });
                    }
                );

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void checkEditGenerateCTL_CheckStateChanged(object sender, EventArgs e)
        {
            GenCTL_RTLCalcs = checkEditGenerateCTL.Checked;
        }

        /// <summary>
        /// Uses the month holding the selected tax year's start; before any selection it falls back
        /// to today, so 17 Sep gives 1 Sep.
        /// </summary>
        private DateTime GetDefaultFinancialYearStart()
        {
            DateTime startOfTaxYear = this.SelectedCompanyTaxYear == null ? DateTime.Today : this.SelectedCompanyTaxYear.StartDate;
            return startOfTaxYear.StartOfMonth();
        }

        /// <summary>
        /// Falls back to the end of the default financial-year start month when no period is
        /// selected, giving a one-month period.
        /// </summary>
        private DateTime GetDefaultTaxPeriodEnd()
        {
            DateTime endOfTaxPeriod = this.SelectedCompanyTaxPeriod == null
                ? GetDefaultFinancialYearStart()
                : this.SelectedCompanyTaxPeriod.EndDate;

            return endOfTaxPeriod.EndOfMonth();
        }

        private void ApplyDefaultDates(CompanyInfo company)
        {
            company.TaxPeriodStart = GetDefaultFinancialYearStart();
            company.TaxPeriodEnd = GetDefaultTaxPeriodEnd();
            NormalizeCompanyDates(company); // ensures the tax period description is populated
        }

        /// <summary>
        /// Snaps the start to day one of its month and the end to its month end, then clamps the
        /// end into the allowed window. For example, a start of 15 Mar 2023 and an end of 10 Jun
        /// 2024 become 1 Mar 2023 and 29 Feb 2024. The description is then rebuilt from the end
        /// date.
        /// </summary>
        private static void NormalizeCompanyDates(CompanyInfo company, string changedColumnName = null)
        {
            DateTime normalizedFYStart = company.TaxPeriodStart.StartOfMonth();
            DateTime fyStartMonthEnd = normalizedFYStart.EndOfMonth();
            // One day short of a year after the normalized start; .Date keeps this bound at
            // midnight.
            DateTime maxTaxPeriodEnd = normalizedFYStart.AddYears(1).AddDays(-1).Date;
            DateTime normalizedTaxPeriodEnd = company.TaxPeriodEnd.EndOfMonth();

            if (normalizedTaxPeriodEnd < fyStartMonthEnd)
            {
                normalizedTaxPeriodEnd = fyStartMonthEnd;
            }
            else if (normalizedTaxPeriodEnd > maxTaxPeriodEnd)
            {
                normalizedTaxPeriodEnd = maxTaxPeriodEnd;
            }

            company.TaxPeriodStart = normalizedFYStart;
            company.TaxPeriodEnd = normalizedTaxPeriodEnd;
            // The description follows the "MMM yyyy" format under the current culture, so it
            // changes whenever the end date is normalized.
            company.TaxPeriodDescription = normalizedTaxPeriodEnd.ToString("MMM yyyy");
        }
    }
}
