/*
 * Lets the user pick which accrual calculations to run and keeps SelectedCalculations as the
 * combined CalculationSelection flags of every ticked box. The caller sets AllowRoyalty,
 * AllowWorkbook and AllowCBC before the form loads, and the Load handler enables and ticks or
 * unticks the royalty, workbook and country-by-country boxes to match. Every box change, and the
 * Clear Selection and Select All buttons through RangeSelect, lead to UpdateSelection, which
 * rebuilds the flags and enables OK only when at least one is set.
 */
using System;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
    public partial class AccCalculationSelector : AutoCloseBaseForm
    {
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(AccCalculationSelector));
        private bool allowRoyalty;
        private bool allowWorkbook;
        private bool allowCBC;

        /// <summary>
        /// Set-only from outside the form. It is read only by the Load handler, so it must be set
        /// before the dialog is shown.
        /// </summary>
        public bool AllowRoyalty { private get { return this.allowRoyalty; } set { this.allowRoyalty = value; } }
        public bool AllowWorkbook { private get { return this.allowWorkbook; } set { this.allowWorkbook = value; } }
        public bool AllowCBC { private get { return this.allowCBC; } set { this.allowCBC = value; } }

        /// <summary>
        /// Bitwise OR of the flags for the ticked boxes. Zero means nothing is selected.
        /// </summary>
        private CalculationSelection selectedCalculations;
        public CalculationSelection SelectedCalculations { get { return this.selectedCalculations; } private set { this.selectedCalculations = value; } }

        public AccCalculationSelector()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Every box starts ticked from the designer, so a false Allow value both disables and
        /// unticks its boxes. Each changed box fires cb_CheckedChanged, and the closing
        /// UpdateSelection call covers the case where no Checked value changed.
        /// </summary>
        private void AccCalculationSelector_Load(object sender, EventArgs e)
        {
            try
            {
                this.cbRTC.Enabled = this.AllowRoyalty;
                this.cbRTL.Enabled = this.AllowRoyalty;
                this.cbWorkbook.Enabled = this.AllowWorkbook;
                this.cbCBC.Enabled = this.AllowCBC;
                this.cbRTC.Checked = this.AllowRoyalty;
                this.cbRTL.Checked = this.AllowRoyalty;
                this.cbWorkbook.Checked = this.AllowWorkbook;
                this.cbCBC.Checked = this.AllowCBC;
                this.UpdateSelection();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the flags from zero rather than toggling single bits, so the result always
        /// matches the boxes. Example: with only Current Tax Calculation and Journal ticked, the
        /// value is CurrentTaxCalc | Journal and OK is enabled. With nothing ticked it is 0 and OK
        /// is disabled, so an empty selection can't be accepted.
        /// </summary>
        private void UpdateSelection()
        {
            this.SelectedCalculations = 0;
            if (this.cbCTC.Checked) this.SelectedCalculations |= CalculationSelection.CurrentTaxCalc;
            if (this.cbRTC.Checked) this.SelectedCalculations |= CalculationSelection.RoyaltyTaxCalc;
            if (this.cbDTC.Checked) this.SelectedCalculations |= CalculationSelection.DeferredTaxCalc;
            if (this.cbCTL.Checked) this.SelectedCalculations |= CalculationSelection.CurrentTaxLiability;
            if (this.cbRTL.Checked) this.SelectedCalculations |= CalculationSelection.RoyaltyTaxLiability;
            if (this.cbRecon.Checked) this.SelectedCalculations |= CalculationSelection.Reconciliation;
            if (this.cbDISBS.Checked) this.SelectedCalculations |= CalculationSelection.DISBS;
            if (this.cbDDT.Checked) this.SelectedCalculations |= CalculationSelection.DDT;
            if (this.cbJournal.Checked) this.SelectedCalculations |= CalculationSelection.Journal;
            if (this.cbGLR.Checked) this.SelectedCalculations |= CalculationSelection.GLReconciliation;
            if (this.cbCBC.Checked) this.SelectedCalculations |= CalculationSelection.CBCData;
            if (this.cbWorkbook.Checked) this.SelectedCalculations |= CalculationSelection.Workbook;
            if (this.cb_CFC.Checked) this.SelectedCalculations |= CalculationSelection.Controlled_Foreign_Companies;

            this.btnOK.Enabled = this.SelectedCalculations != 0;
        }

        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateSelection();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            this.RangeSelect(false);
        }

        /// <summary>
        /// Sets every box to DoSelect but skips disabled boxes, so Select All can't tick
        /// calculations that Load turned off. Each change already triggers UpdateSelection; the
        /// final call keeps the flags right when no box changed.
        /// </summary>
        public void RangeSelect(bool DoSelect)
        {
            this.cbCTC.Checked = DoSelect;
            if (this.cbRTC.Enabled)
            {
                this.cbRTC.Checked = DoSelect;
            }
            this.cbDTC.Checked = DoSelect;
            this.cbCTL.Checked = DoSelect;
            if (this.cbRTL.Enabled)
            {
                this.cbRTL.Checked = DoSelect;
            }
            this.cbRecon.Checked = DoSelect;
            this.cbDISBS.Checked = DoSelect;
            this.cbDDT.Checked = DoSelect;
            this.cbJournal.Checked = DoSelect;
            this.cbGLR.Checked = DoSelect;
            if (this.cbCBC.Enabled)
            {
                this.cbCBC.Checked = DoSelect;
            }
            if (this.cbWorkbook.Enabled)
            {
                this.cbWorkbook.Checked = DoSelect;
            }
            this.cb_CFC.Checked = DoSelect;
            this.UpdateSelection();
        }

        private void btnAll_Click(object sender, EventArgs e)
        {
            this.RangeSelect(true);
        }
    }
}
