/*
 * Builds a fixed dialog in code with three cascading combo boxes. On Load it fetches the wizard
 * data once and lists the companies sorted by name. Picking a company refills the tax years,
 * latest end date first, and empties the periods. Picking a year refills its periods in the same
 * order. OK requires all three picks, copies the chosen entries into new Company, TaxYear and
 * TaxPeriod objects and closes with OK. Cancel closes through its button's DialogResult and sets
 * no Selected property.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Lets the user pick a company, one of its tax years and one of that year's tax periods, from the data the
    /// new tax calculation wizard reads (Global/GetNewTaxCalcWizard for the signed-in user). After OK the callers
    /// read SelectedCompany, SelectedTaxYear and SelectedTaxPeriod.
    /// </summary>
    public class CompanyAndPeriodSelector : XtraForm
    {
        /// <summary>
        /// The company list holds the CompanyDto objects themselves, while the year and period
        /// lists hold Choice wrappers; the handlers' type checks on SelectedItem depend on these
        /// exact item types.
        /// </summary>
        private readonly ComboBoxEdit cmbCompany;
        private readonly ComboBoxEdit cmbTaxYear;
        private readonly ComboBoxEdit cmbTaxPeriod;

        public CompanyAndPeriodSelector()
        {
            Text = "Select Company and Tax Period";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 145);

            var lblCompany = new Label { Text = "Company:", Location = new Point(12, 15), AutoSize = true };
            cmbCompany = new ComboBoxEdit { Location = new Point(110, 12), Size = new Size(298, 20) };
            var lblTaxYear = new Label { Text = "Tax year:", Location = new Point(12, 45), AutoSize = true };
            cmbTaxYear = new ComboBoxEdit { Location = new Point(110, 42), Size = new Size(298, 20) };
            var lblTaxPeriod = new Label { Text = "Tax period:", Location = new Point(12, 75), AutoSize = true };
            cmbTaxPeriod = new ComboBoxEdit { Location = new Point(110, 72), Size = new Size(298, 20) };
            // With the text editor disabled the user can only pick a listed item, so SelectedItem
            // is either one of the added objects or null, never typed text.
            foreach (var combo in new[] { cmbCompany, cmbTaxYear, cmbTaxPeriod })
                combo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cmbCompany.SelectedIndexChanged += cmbCompany_SelectedIndexChanged;
            cmbTaxYear.SelectedIndexChanged += cmbTaxYear_SelectedIndexChanged;
            // OK has no DialogResult of its own, so btnOk_Click can keep the dialog open when a
            // pick is missing; as AcceptButton, Enter runs the same check.
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(252, 107), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 107), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblCompany, cmbCompany, lblTaxYear, cmbTaxYear, lblTaxPeriod, cmbTaxPeriod, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Load += CompanyAndPeriodSelector_Load;
        }

        public Company SelectedCompany { get; private set; }

        public TaxYear SelectedTaxYear { get; private set; }

        public TaxPeriod SelectedTaxPeriod { get; private set; }

        private void CompanyAndPeriodSelector_Load(object sender, EventArgs e)
        {
            try
            {
                // A null reply becomes an empty list, leaving the company box empty; a failed call
                // goes to Program.HandleError and the dialog stays open with nothing to choose.
                var details = Utils.ServerPostCall<TaxCalcWizardDto>("Global/GetNewTaxCalcWizard", Program.CurrentUser.ID);
                cmbCompany.Properties.Items.Clear();
                cmbCompany.Properties.Items.AddRange((details?.Companies ?? new List<TaxCalcWizardDto.CompanyDto>()).OrderBy(c => c.CompanyName).ToArray());
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void cmbCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both dependent lists are emptied first, so a year or period from the previous
            // company can never stay selectable.
            cmbTaxYear.Properties.Items.Clear();
            cmbTaxPeriod.Properties.Items.Clear();
            // With no company selected the year list stays empty; for a year ending later than
            // another, the later one is listed first.
            if (cmbCompany.SelectedItem is TaxCalcWizardDto.CompanyDto company)
                cmbTaxYear.Properties.Items.AddRange((company.TaxYears ?? new List<TaxCalcWizardDto.TaxYearDto>()).OrderByDescending(y => y.EndDate).Select(y => new Choice<TaxCalcWizardDto.TaxYearDto>(y, y.Description)).ToArray());
        }

        private void cmbTaxYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbTaxPeriod.Properties.Items.Clear();
            // The periods come from the Choice's Value, the year DTO itself; a year without
            // periods leaves the period list empty.
            if (cmbTaxYear.SelectedItem is Choice<TaxCalcWizardDto.TaxYearDto> year)
                cmbTaxPeriod.Properties.Items.AddRange((year.Value.TaxPeriods ?? new List<TaxCalcWizardDto.TaxPeriodDto>()).OrderByDescending(p => p.EndDate).Select(p => new Choice<TaxCalcWizardDto.TaxPeriodDto>(p, p.Description)).ToArray());
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // If any of the three picks is missing, a warning is shown and the dialog stays open
            // with the Selected properties unchanged.
            if (!(cmbCompany.SelectedItem is TaxCalcWizardDto.CompanyDto company) || !(cmbTaxYear.SelectedItem is Choice<TaxCalcWizardDto.TaxYearDto> year)
                || !(cmbTaxPeriod.SelectedItem is Choice<TaxCalcWizardDto.TaxPeriodDto> period))
            {
                XtraMessageBox.Show(this, "Please select a company, tax year and tax period.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            SelectedCompany = new Company { ID = company.CompanyId, Name = company.CompanyName, AcquisitionDate = company.AcquisitionDate, DisposalDate = company.DisposalDate };
            SelectedTaxYear = new TaxYear { ID = year.Value.YearId, Description = year.Value.Description, StartDate = year.Value.StartDate, EndDate = year.Value.EndDate, TaxRate = year.Value.TaxRate };
            // The period's TaxYearID is taken from the selected year, which ties the period to the
            // year object built on the line above.
            SelectedTaxPeriod = new TaxPeriod { ID = period.Value.PeriodId, TaxYearID = year.Value.YearId, Description = period.Value.Description, StartDate = period.Value.StartDate, EndDate = period.Value.EndDate, TaxRate = period.Value.TaxRate };
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>A combo entry that shows a description for its value.</summary>
        private class Choice<T>
        {
            public Choice(T value, string text)
            {
                Value = value;
                Text = text;
            }

            public T Value { get; }

            /// <summary>
            /// Text is private and only reaches the combo box through ToString, which is the text
            /// the list shows for each entry.
            /// </summary>
            private string Text { get; }

            public override string ToString() => Text;
        }
    }
}
