/*
 * Handles the DDT calculation screen's toolbar, menu and grid events for exporting, printing,
 * review comments, the valuation allowance toggle and the currency display mode. Most handlers
 * wrap their work in try/catch and pass any exception to Program.HandleError. The toggles update
 * shared fields (_showValuationAllowance, _curType, _reportingCurrencyID) and then call DoRefresh,
 * so the redraw reads the new setting. Changing the current cell enables row-action buttons from
 * flags stored in the row's LocalData, and a cell click either runs a grid button's action or
 * opens review comments.
 */
using System;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Helpers;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DDTControl : ExportableControl
    {
        #region Events

        #region Button Click

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                // The current row's Tag must hold the calculation Row. A row without a
                // CalculationGroup has nothing to attach review comments to, so the click does
                // nothing.
                Row row = dgvDDT.CurrentRow.Tag as Row;
                if (!row.CalculationGroup.HasValue)
                    return;

                Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "DDT", row.CalculationGroup.Value, row.CalculationItem);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnMapping_Click(object sender, EventArgs e)
        {
        }

        private void btnVA_Click(object sender, EventArgs e)
        {
            try
            {
                // The checked state is flipped here and then copied into _showValuationAllowance,
                // so the field matches the button before DoRefresh reads it.
                btnVA.Checked = !btnVA.Checked;

                _showValuationAllowance = btnVA.Checked;

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #endregion

        #region Currency & Rate Buttons
        private void functionalCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Functional and reporting act as an exclusive pair, and unchecking both falls
                // back to entity currency. For example, if functional is checked, a click unchecks
                // it and _curType becomes Entity.
                functionalCurrencyToolStripMenuItem.Checked = !functionalCurrencyToolStripMenuItem.Checked;
                reportingCurrencyToolStripMenuItem.Checked = false;

                if (functionalCurrencyToolStripMenuItem.Checked)
                    _curType = CurrencyType.Functional;
                else
                    _curType = CurrencyType.Entity;

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void reportingCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                reportingCurrencyToolStripMenuItem.Checked = !reportingCurrencyToolStripMenuItem.Checked;
                functionalCurrencyToolStripMenuItem.Checked = false;
                // A currency is only asked for the first time reporting mode is turned on. Later
                // toggles reuse the stored _reportingCurrencyID, and
                // changeReportingCurrencyToolStripMenuItem_Click replaces it.
                if (reportingCurrencyToolStripMenuItem.Checked)
                {
                    if (!_reportingCurrencyID.HasValue)
                    {
                        // Select currency
                        CurrencySelector frm = new CurrencySelector();
                        // Cancelling puts the menu back to the currency mode, which stays as it was.
                        if (frm.ShowDialog(this) != DialogResult.OK)
                        {
                            reportingCurrencyToolStripMenuItem.Checked = false;
                            // The functional check was cleared above, so it is restored from
                            // _curType. The menu then shows the mode that is still in effect.
                            functionalCurrencyToolStripMenuItem.Checked = _curType == CurrencyType.Functional;
                            return;
                        }
                        _reportingCurrencyID = frm.SelectedCurrency.ID;
                    }
                    _curType = CurrencyType.Reporting;
                }
                else _curType = CurrencyType.Entity;

                // After the mode changes, CanShow decides whether this control may still be
                // displayed. If it returns false, the whole window is closed by ScreenId and not
                // refreshed.
                if (!CanShow(this))
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void changeReportingCurrencyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Select currency
                CurrencySelector frm = new CurrencySelector();
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return;
                // Only the stored currency is replaced; _curType and the menu checks stay as they
                // are before the same CanShow check and refresh.
                _reportingCurrencyID = frm.SelectedCurrency.ID;

                if (!CanShow(this))
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                    return;
                }

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }
        #endregion

        private void dgvDDT_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Skipped while the grid is redrawing, so button states are not computed from rows
                // that are being rebuilt.
                if (dgvDDT.Redrawing) return;

                // Every row-action button starts disabled. Each is re-enabled only when the row's
                // LocalData holds a populated entry granting it, so a row with no entries leaves
                // them all off.
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                btnSwap.Enabled = false;
                btnReviewComment.Enabled = false;

                Row row = dgvDDT.CurrentRow.Tag as Row;
                Annotation annotation = null;
                // A missing key, or a value of another type, gives null through the as cast. The
                // ?.IsPopulated == true test then treats null the same as not populated.
                if (row.LocalData.ContainsKey("Annotation"))
                    annotation = row.LocalData["Annotation"] as Annotation;
                if (annotation?.IsPopulated == true)
                {
                    if (annotation.AddReviewComments)
                        btnReviewComment.Enabled = true;
                }
                AddDelete addDelete = null;
                if (row.LocalData.ContainsKey("AddDelete"))
                    addDelete = row.LocalData["AddDelete"] as AddDelete;
                if (addDelete?.IsPopulated == true)
                {
                    if (addDelete.Add)
                        btnAddNew.Enabled = true;
                    if (addDelete.Delete)
                        btnDelete.Enabled = true;
                }
                Move move = null;
                if (row.LocalData.ContainsKey("Move"))
                    move = row.LocalData["Move"] as Move;
                if (move?.IsPopulated == true)
                {
                    if (move.Up)
                        btnUp.Enabled = true;
                    if (move.Down)
                        btnDown.Enabled = true;
                    if (move.Swap)
                        btnSwap.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void dgvDDT_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // CheckGridButtons runs outside the try. When it returns true, the click landed on a
            // grid add, delete, up or down button and the matching handler has been called with a
            // null sender, so nothing further runs.
            if (CheckGridButtons(dgvDDT, e.RowIndex, () => btnAddNew_Click(null, EventArgs.Empty),
                () => btnDelete_Click(null, EventArgs.Empty),
                () => btnUp_Click(null, EventArgs.Empty),
                () => btnDown_Click(null, EventArgs.Empty))) return;
            try
            {
                // A direct cast is used, so a Tag of another type throws into the catch. A null
                // Tag marks a plain cell and the click is ignored.
                CellTag tag = (CellTag)dgvDDT.CurrentCell.Tag;
                if (tag != null)
                {
                    // Clicking a review-comments cell does the same as btnReviewComment_Click,
                    // including returning early when the row has no CalculationGroup.
                    if (tag.CellType == CellType.ReviewComments)
                    {
                        Row row = dgvDDT.CurrentRow.Tag as Row;
                        if (!row.CalculationGroup.HasValue)
                            return;

                        Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "DDT", row.CalculationGroup.Value, row.CalculationItem);
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }
        #endregion
    }
}
