/*
 * Handles the overview control's menu and toolbar actions. Quick-view items and "new period"
 * actions act on the block recorded in _rightClickTag or carried in a menu item's tag. The year
 * combos are validated into the _displayYear* fields. New tax periods are created through
 * NewTaxCalculationWizard, and on OK the new calculation is opened in the main form. Tax-year
 * lookup helpers map a period to its containing year's description.
 */
using System;
using System.Windows.Forms;
using FluentDateTime;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        /// <summary>
        /// Each quick-view item does nothing unless a right-click has first stored a block in
        /// _rightClickTag; the string passed selects which quick view SetQuickViewProps applies.
        /// </summary>
        private void combinedRTCToolStripMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (_rightClickTag != null)
                SetQuickViewProps("group>RTC");
        }

        private void rTLToolStripMenuItem_Click_1(object sender, EventArgs e)
        {

        }

        private void rTLToolStripMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (_rightClickTag != null)
                SetQuickViewProps("RTL");
        }

        private void rTCToolStripMenuItem_Click_1(object sender, EventArgs e)
        {

        }

        private void rTCToolStripMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (_rightClickTag != null)
                SetQuickViewProps("RTC");
        }

        private void bntRefreshOverview_Click(object sender, EventArgs e)
        {
            DoRefreshAndKeepFocus();
        }

        /// <summary>
        /// Both year combos call this, and it writes back to DateFilterStart; _checkingDates stops
        /// a nested call from running while one is already in progress.
        /// </summary>
        private void ValidateDatesSelection()
        {
            if (_checkingDates)
                return;
            _checkingDates = true;
            int yearStartAsInt = Convert.ToInt32(DateFilterStart.EditValue);
            int yearEndAsInt = Convert.ToInt32(DateFilterEnd.EditValue);
            // A start after the end is pulled down to the end, so start 2021 with end 2019 becomes
            // 2019 to 2019; the end year is never changed.
            if (yearStartAsInt > yearEndAsInt)
            {
                yearStartAsInt = yearEndAsInt;
                DateFilterStart.EditValue = yearStartAsInt.ToString();
            }

            _displayYearStart = yearStartAsInt;
            _displayYearEnd = yearEndAsInt;
            // The start year is also kept as 1 January of that year for date comparisons.
            _displayYearStartAsDate = new DateTime(_displayYearStart, 1, 1);

            _checkingDates = false;
        }

        private void cmbStartYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateDatesSelection();

        }

        private void cmbToYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateDatesSelection();
        }

        /// <summary>
        /// The new period starts the day after the right-clicked tax year ends, so a year ending 31
        /// Dec 2022 passes 1 Jan 2023. The wizard is shown only when CreateNewTaxPeriod returns
        /// true, and DoRefreshAndKeepFocus is handed over as its refresh callback.
        /// </summary>
        public void CreateNewTaxPeriodCalculation()
        {
            try
            {
                if (_rightClickTag != null)
                {
                    NewTaxCalculationWizard wiz = new NewTaxCalculationWizard();
                    if (wiz.CreateNewTaxPeriod(_rightClickTag.Company, _rightClickTag.TaxYear, _rightClickTag.TaxYear.EndDate.AddDays(1), DoRefreshAndKeepFocus))
                    {
                        wiz.ShowDialog(this);
                        if (wiz.DialogResult == DialogResult.OK)
                            Program.MainTCForm.ShowCTC(wiz.NewCalculationCompanyID.Value, wiz.NewCalculationID.Value, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in setup, the dialog or opening the calculation is reported at
                // medium severity instead of propagating.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }


        private void createNewPeriodToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void createNewPeriodToolStripMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Unlike the right-click path above, this path takes company, year and target period
            // from the menu item's own tag and does nothing if the tag is another type.
            TaxYearBlockDefinition tg = e.Item.Tag as TaxYearBlockDefinition;
            if (tg != null)
            {
                DateTime endDateOfNewTaxPeriod = DateTime.Parse(tg.userRightClickedPeriodToCreate);
                // The parsed period text is moved to the last day of its month, so any date in
                // March 2023 becomes 31 March 2023, and that month end is passed to the wizard.
                endDateOfNewTaxPeriod = endDateOfNewTaxPeriod.EndOfMonth();
                try
                {
                    NewTaxCalculationWizard wiz = new NewTaxCalculationWizard();

                    if (wiz.CreateNewTaxPeriod(tg.company, tg.taxYear, endDateOfNewTaxPeriod, DoRefreshAndKeepFocus))
                    {
                        wiz.ShowDialog(this);
                        if (wiz.DialogResult == DialogResult.OK)
                            Program.MainTCForm.ShowCTC(wiz.NewCalculationCompanyID.Value, wiz.NewCalculationID.Value, false);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Scans the company's tax years in order and returns the first one whose start and end
        /// both enclose the period, with both bounds inclusive; null if none does.
        /// </summary>
        private TaxYear GetTaxYearFromPeriod(TaxPeriod taxPeriod, int CompanyID)
        {
            foreach (TaxYear year in _taxYears[CompanyID])
            {
                if (taxPeriod.StartDate >= year.StartDate && taxPeriod.EndDate <= year.EndDate)
                {
                    return year;
                }
            }
            return null;
        }

        public string GetTaxYearDescription(TaxPeriod taxPeriod, int CompanyID)
        {
            if (taxPeriod == null)
            {
                // A null period gives an empty description.
                return "";
            }
            TaxYear year = GetTaxYearFromPeriod(taxPeriod, CompanyID);
            if (year == null)
            {
                // With no containing year, the period's start year is used, so a period starting 1
                // Jul 2022 gives "2022".
                return taxPeriod.StartDate.ToString("yyyy");
            }
            return year.Description;
        }


        private void deleteCalculationToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
    }
}
