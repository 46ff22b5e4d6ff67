/*
 * Handles the overview's right-click menu items. Most handlers act only when _rightClickTag, the
 * row from the last right-click, is set, and pass a fixed view key to SetQuickViewProps, which
 * does the work. The period-date item instead opens the EditTaxPeriodDates wizard seeded from that
 * tag and, if the wizard returns a new calculation, opens it in the main form. The range-paint and
 * combined RTC handlers have empty bodies.
 */
using System;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using SourceGrid;
using SourceGrid.Cells.Views;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.Services;
using DevExpress.Utils;
using BarItemLinkCollection = DevExpress.XtraBars.BarItemLinkCollection;
using ItemClickEventArgs = DevExpress.XtraBars.ItemClickEventArgs;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using static RenveFen.Client.Program;
using System.Net.Http;
using Newtonsoft.Json;
using System.DirectoryServices.AccountManagement;
using RenveFen.Data;
using SourceGrid.Cells;
using static System.Net.Mime.MediaTypeNames;

namespace RenveFen.Client.UserControls.Calculations;

public partial class OverviewControl : RefreshControl, IMessageFilter
{
    private void reconToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        // The null test skips the action when no row was right-clicked, so SetQuickViewProps runs
        // here only with a tag set.
        if (_rightClickTag != null)
            SetQuickViewProps("recon");
    }

    private void gLReconToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("glrecon");
    }

    private void updatePeriodDateToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            // There is no null test on _rightClickTag here, so a null tag throws on the next line
            // and the catch reports it.
            var refiddle = new EditTaxPeriodDates();
            refiddle.PresetWizardChoices(_rightClickTag.Company, _rightClickTag.TaxPeriod, _rightClickTag.Calculation,
                _rightClickTag.ProvTaxYear, _rightClickTag.TaxYear);
            // ShowDialog blocks until the wizard closes, so the properties read below hold its
            // final result.
            refiddle.ShowDialog(this);

            // Only NewCalculationID is tested, so NewCalculationCompanyID must be set along with
            // it or its Value throws into the catch.
            if (refiddle.NewCalculationID.HasValue)
                Program.MainTCForm.ShowCTC(refiddle.NewCalculationCompanyID.Value, refiddle.NewCalculationID.Value, false);
        }
        catch (Exception exx)
        {
            // Errors are reported at Medium severity with a null third argument, so they do not
            // escape the event handler.
            Program.HandleError(exx, Program.Severity.Medium, null);
        }
    }

    private void statementToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Disclosure and group keys use the same section names, such as
        // "disclosure>income_statement" and "group>income_statement", and differ only before the
        // ">".
        if (_rightClickTag != null)
            SetQuickViewProps("disclosure>income_statement");
    }

    private void deferredTaxToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("disclosure>deferred_tax");
    }

    private void incomeStatementToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("group>income_statement");
    }

    private void deferredTaxToolStripMenuItem1_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("group>deferred_tax");
    }

    private void incomeTaxLiabilityToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("group>income_tax_liability");
    }

    private void combinedCTCToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("group>combined_CTC");
    }

    private void cbCRToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("group>CbCR");
    }

    private void journalToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("journal");
    }

    private void trialBalanceToolStripMenuItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("trial_balance");
    }

    /// <summary>
    /// The plain "CbCR" key has no prefix and is a different string from "group&gt;CbCR" above.
    /// </summary>
    private void cbCRToolStripMenuItem1_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (_rightClickTag != null)
            SetQuickViewProps("CbCR");
    }

    private void gOverview_RangePaint(GridVirtual sender, RangePaintEventArgs e)
    {
    }

    private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
    {
    }
}
