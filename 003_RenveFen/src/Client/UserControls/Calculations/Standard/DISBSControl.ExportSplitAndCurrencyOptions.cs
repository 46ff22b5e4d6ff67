/*
 * Event handlers for the DISBS calculation control's toolbar and menu items: moving an item down,
 * printing, exporting, review comments, split display and mapping, currency mode and percentage
 * display. Most handlers change one of the shared view fields (_split, _curType,
 * _reportingCurrencyID, _disbsType) and then call DoRefresh, so the grid is rebuilt from that
 * state. Item moves go to the server first and are then reread the same way. Every handler wraps
 * its work in try/catch and passes any exception to Program.HandleError at Medium severity, so a
 * failure shows an error without leaving the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Framework;
using RenveFen.Client.Helpers.GridView;
using DevExpress;
using RenveFen.Data.Grid;
using RenveFen.Data.CalcOptions;
using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using DevExpress.Data;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPrinting;
using MoreLinq;
using DevExpress.XtraGrid;
using RenveFen.Client.Forms.Dialogs.Managers;
using SourceGrid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        /// <summary>
        /// Moves the grid item under the current cell down one position on the server, scoped to
        /// the current view and sent with LockInfo, then reloads the grid so the new order shows.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                // Only cells carrying a CellTag hold an item id, so clicks on untagged cells do
                // nothing.
                if (dgvDISBS.CurrentCell.Tag != null)
                {
                    CellTag ct = (CellTag)dgvDISBS.CurrentCell.Tag;

                    // The string the server returns is not used; the refresh below rereads the
                    // order instead.
                    Utils.ServerPostCall<String>("DISBS/MoveItemDown", new Dictionary<string, object>()
                    {
                        {"ViewId", ThisCalcOptions.CurrentViewId},
                        {"DISBSItemID", (int)ct.ItemID},
                        {"LockInfo",LockInfo}
                    });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Prints only the calculation now shown; the dropdown item below lets the user pick
        /// several.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Exports the shown calculation; selectCalculationsToolStripMenuItem_Click handles
        /// exporting a chosen set.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                // this should open only comments for disbs

                var currentRow = dgvDISBS.CurrentRow.Tag as RenveFen.Data.Grid.Row;

                // Rows with no calculation group open no comments window and give no message.
                if (currentRow.CalculationGroup.HasValue)
                {
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "DISBS",
                                                                currentRow.CalculationGroup.Value, currentRow.CalculationItem, null);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void showSplitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The menu item's Checked state is read as it stands rather than flipped here,
                // unlike the currency and percentage handlers, which toggle Checked themselves.
                _split = showSplitToolStripMenuItem.Checked;
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }           
        }

        private void editSplitItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The mapping dialog is modal, and no refresh follows when it closes, so mapping
                // changes appear only at the next refresh.
                new Client.Forms.Dialogs.Calculations.Accrual.DISBS.DISBSSplitMapping()
                {
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentTaxPeriodID = this.CurrentTaxPeriodID,
                    CurrentViewID = ThisCalcOptions.CurrentViewId
                }.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void functionalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Functional and reporting currency are mutually exclusive, and clearing both
                // falls back to Source. For example, clicking Functional while it is checked
                // leaves both items unchecked and shows source amounts.
                functionalCurrencyToolStripMenuItem.Checked = !functionalCurrencyToolStripMenuItem.Checked;
                reportingCurrencyToolStripMenuItem.Checked = false;

                if (functionalCurrencyToolStripMenuItem.Checked)
                {
                    _curType = CurrencyType.Functional;
                }
                else
                {
                    _curType = CurrencyType.Source;
                }

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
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
                    // The currency selector appears only when no reporting currency has been
                    // picked yet; after that the stored id is reused, and
                    // changeReportingCurrencyToolStripMenuItem_Click picks a new one.
                    if (!_reportingCurrencyID.HasValue)
                    {
                        CurrencySelector dlg = new CurrencySelector();
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            _reportingCurrencyID = dlg.SelectedCurrency.ID;
                        }
                        else
                        {
                            // Cancelling the selector puts the menu back to the currency mode and
                            // grid, which stay as they were.
                            reportingCurrencyToolStripMenuItem.Checked = false;
                            functionalCurrencyToolStripMenuItem.Checked = _curType == CurrencyType.Functional;
                            return;
                        }
                    }

                    // Set only after a reporting currency id exists, so Reporting mode is never
                    // active without one.
                    _curType = CurrencyType.Reporting;
                }
                else
                {
                    _curType = CurrencyType.Source;
                }

                // If CanShow rejects the new settings, the window is closed instead of refreshed,
                // and _curType keeps the value set above.
                if (!CanShow(this))
                {
                    Program.MainTCForm.CloseWindowByID(this.ScreenId);
                    return;
                }

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void changeReportingCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancelling this selector changes nothing. OK replaces the stored reporting
                // currency but leaves _curType alone, so the refresh shows the new currency only
                // when Reporting mode is active.
                CurrencySelector dlg = new CurrencySelector();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    _reportingCurrencyID = dlg.SelectedCurrency.ID;

                    // The new id is stored before this check, so it stays set even when the window
                    // is closed.
                    if (!CanShow(this))
                    {
                        Program.MainTCForm.CloseWindowByID(this.ScreenId);
                        return;
                    }

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void asPercentageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggles between Percentage and Actual, and the refresh redraws the grid in the
                // chosen form.
                asPercentageToolStripMenuItem.Checked = !asPercentageToolStripMenuItem.Checked;

                if (asPercentageToolStripMenuItem.Checked)
                {
                    _disbsType = DISBSType.Percentage;
                }
                else
                {
                    _disbsType = DISBSType.Actual;
                }

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
