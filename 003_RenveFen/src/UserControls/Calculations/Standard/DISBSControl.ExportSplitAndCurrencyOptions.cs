/*
 * Event handlers for the DISBS calculation control's toolbar buttons and menu items. Each handler
 * wraps its work in a try block and passes any exception to Program.HandleError at medium
 * severity. Display options are kept in the fields _split, _curType, _reportingCurrencyID and
 * _disbsType. A handler changes one of these fields and then calls DoRefresh. The functional and
 * reporting currency items behave as an exclusive pair, and Entity currency is used when neither
 * is checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.UserControls.Base;
using RenveFen.Helpers.GridView;
using RenveFen.Forms.Dialogs;
using RenveFen.Data.Grid;
using RenveFen.Helpers;
using Syroot.KnownFolders;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                // Only a cell with a Tag identifies an item, so clicking on a cell without a Tag
                // does nothing.
                if (dgvDISBS.CurrentCell.Tag != null)
                {
                    CellTag t = (CellTag)dgvDISBS.CurrentCell.Tag;
                    // The post names the item by the cell's ItemID within the current view and
                    // sends LockInfo with it. The string reply is not used.
                    var url = "DISBS/MoveItemDown";
                    var args = new Dictionary<string, object>
                    {
                        { "ViewId", ThisCalcOptions.CurrentViewId },
                        { "DISBSItemID", (int)t.ItemID },
                        { "LockInfo", LockInfo }
                    };

                    Utils.ServerPostCall<string>(url, args);
                    // The grid is reloaded only after the post returns. If the call throws,
                    // control jumps to the catch and no refresh happens.
                    DoRefresh();
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                Row selRow = dgvDISBS.CurrentRow.Tag as Row;

                // Review comments open only for rows that belong to a calculation group. The click
                // does nothing on other rows.
                if (selRow.CalculationGroup.HasValue)
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "DISBS", selRow.CalculationGroup.Value, selRow.CalculationItem);
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
        }

        private void showSplitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This copies the item's Checked state as it is when the click fires instead of
                // flipping it, unlike the currency and percentage items below.
                _split = showSplitToolStripMenuItem.Checked;
                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void editSplitItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog gets the same company, tax period and view this control shows. The
                // grid is not refreshed when the dialog closes.
                DISBSSplitMapping dlg = new DISBSSplitMapping();
                dlg.CurrentCompanyID = CurrentCompanyID;
                dlg.CurrentTaxPeriodID = CurrentTaxPeriodID;

                dlg.CurrentViewID = ThisCalcOptions.CurrentViewId;

                dlg.ShowDialog(this);
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void functionalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing the reporting item keeps at most one currency item checked. Unchecking
                // functional falls back to Entity currency.
                functionalCurrencyToolStripMenuItem.Checked = !functionalCurrencyToolStripMenuItem.Checked;

                reportingCurrencyToolStripMenuItem.Checked = false;

                if (functionalCurrencyToolStripMenuItem.Checked)
                    _curType = CurrencyType.Functional;
                else
                    _curType = CurrencyType.Entity;

                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void reportingCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                reportingCurrencyToolStripMenuItem.Checked = !reportingCurrencyToolStripMenuItem.Checked;

                functionalCurrencyToolStripMenuItem.Checked = false;

                if (reportingCurrencyToolStripMenuItem.Checked)
                {
                    // The currency is asked for only the first time reporting is switched on.
                    // Later toggles reuse the stored ID, which only the change-currency item
                    // replaces.
                    if (!_reportingCurrencyID.HasValue)
                    {
                        var curDlg = new CurrencySelector();

                        if (curDlg.ShowDialog(this) == DialogResult.OK)
                            _reportingCurrencyID = curDlg.SelectedCurrency.ID;
                        else
                        {
                            // On cancel, the earlier state is restored, because the functional
                            // check was already cleared above. For example, if functional was
                            // active and the user picks reporting and then cancels, functional is
                            // checked again, _curType stays Functional, and nothing is refreshed.
                            reportingCurrencyToolStripMenuItem.Checked = false;
                            functionalCurrencyToolStripMenuItem.Checked = _curType == CurrencyType.Functional;
                            return;
                        }
                    }

                    _curType = CurrencyType.Reporting;
                }
                else
                    _curType = CurrencyType.Entity;

                // This runs after _curType and the reporting ID are updated. If it fails, the
                // whole window is closed by ScreenId and the refresh is skipped.
                if(!CanShow(this)) // check if reporting curreny is supported
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }

                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void changeReportingCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The user is always asked here and the stored currency is replaced, but _curType
                // and the menu checks stay as they are. Cancelling leaves every field unchanged.
                var curDlg = new CurrencySelector();

                if (curDlg.ShowDialog(this) == DialogResult.OK)
                    _reportingCurrencyID = curDlg.SelectedCurrency.ID;
                else
                    return;

                // The same check as in the toggle handler applies, because a newly chosen currency
                // can also make the screen unshowable.
                if (!CanShow(this)) // check if reporting curreny is supported
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }


                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void asPercentageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The checked state selects Percentage and the cleared state selects Value, so
                // each click alternates between the two.
                asPercentageToolStripMenuItem.Checked = !asPercentageToolStripMenuItem.Checked;

                if (asPercentageToolStripMenuItem.Checked)
                    _disbsType = Data.DISBSType.Percentage;
                else
                    _disbsType = Data.DISBSType.Value;

                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }
    }
}
