/*
 * Context-menu click handlers for the calculation overview. Each quick-view handler reads
 * _rightClickTag, does nothing when it is null, and otherwise passes a fixed view key to
 * SetQuickViewProps. The new-calculation handler instead opens a wizard preset from the same tag.
 * Keys containing '>' pair a section prefix with a sub-view.
 */
using System;
using System.Windows.Forms;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        private void cTCToolStripMenuItem_View_CTC_Click(object sender, EventArgs e)
        {
            // The null check means a click with no tag held never reaches SetQuickViewProps.
            if (_rightClickTag != null)
            {
                // The CTC item passes an empty string as its key rather than a name.
                this.SetQuickViewProps("");
            }
        }

        private void dTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("dtc");
            }
        }

        private void iTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("itl");
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("recon");
            }
        }

        private void gLReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("glrecon");
            }
        }

        private void newCalcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var wizard = new Forms.Wizards.TaxCalculationWizard();
                // The wizard is preset with the tag's Company, Calculation, ProvTaxYear and
                // TaxReturnYear.
                wizard.PresetWizardChoices(_rightClickTag.Company, _rightClickTag.Calculation, _rightClickTag.ProvTaxYear,
                    _rightClickTag.TaxReturnYear);
                // ShowDialog blocks until the wizard closes, so NewCalculationID is read only
                // after the user finishes or cancels it.
                wizard.ShowDialog(this);
                // When NewCalculationID stays null, ShowCTC is not called and nothing more opens.
                if (wizard.NewCalculationID != null)
                {
                    // The new calculation is opened in the main form by its company ID and
                    // calculation ID, both cast to int.
                    Program.MainTCForm.ShowCTC((int)wizard.NewCalculationCompanyID, (int)wizard.NewCalculationID);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building, presetting or showing the wizard, or from opening
                // the result, is reported with medium severity instead of leaving the click
                // handler.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        private void statementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                // Both the disclosure and group sections have income_statement and deferred_tax
                // sub-views, and the prefix keeps them apart.
                this.SetQuickViewProps("disclosure>income_statement");
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("disclosure>deferred_tax");
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("group>income_statement");
            }
        }

        private void deferredTaxToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("group>deferred_tax");
            }
        }

        private void incomeTaxLiabilityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("group>income_tax_liability");
            }
        }

        private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("group>combined_CTC");
            }
        }

        private void cbCRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                // The group>CbCR key differs from the plain CbCR key used by
                // cbCRToolStripMenuItem1_Click.
                this.SetQuickViewProps("group>CbCR");
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                // The journal, trial_balance and CbCR keys carry no section prefix.
                this.SetQuickViewProps("journal");
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("trial_balance");
            }
        }

        private void cbCRToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (_rightClickTag != null)
            {
                this.SetQuickViewProps("CbCR");
            }
        }
    }
}
