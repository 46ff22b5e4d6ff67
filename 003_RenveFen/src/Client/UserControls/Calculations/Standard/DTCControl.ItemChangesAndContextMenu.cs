/*
 * Handles the actions and context menu for items in the DTC grid. Five handlers follow the same
 * path: they ask for confirmation, read the DTCInfo stored under "DTInfo" in the current row's
 * LocalData, and open a dialog with the lock, company, calculation and item IDs. When that dialog
 * returns OK, they refresh this control and call Program.DoRefresh with Identity. The FCA handler
 * instead reads per-cell data and the cell value, then posts the amounts from its dialog to the
 * server. The FC toggle sets _showFC, which the adjustment dialogs and the context menu both read.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using static RenveFen.Client.Helpers.Utils;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog;
using UnitsNet;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Opens DTCRateChange with AfterCurrentYear set to true. The status-change handler below
        /// follows the same steps without that flag.
        /// </summary>
        private void currentYearTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Perform change in tax rate after current year for selected item?", "Change Tax Rate?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                // When no row is current, CurrentRow is null. When the Tag is not a Row, row is
                // null. In both cases the next line throws, and the catch block sends the
                // exception to HandleError.
                Row row = (dgvDTC.CurrentRow.Tag as Row);
                DTCInfo info = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                    info = (row.LocalData["DTInfo"] as DTCInfo);

                // A row with no "DTInfo" entry, or with an unpopulated entry, is skipped silently.
                // This happens after the user has already answered Yes.
                if (info == null || !info.IsPopulated)
                    return;

                RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCRateChange dlg = new Forms.Dialogs.Calculations.Accrual.DTC.DTCRateChange
                {
                    CurrentLockID = this.ThisLock.ID,
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalculationID = this.ThisCalculation.ID,
                    CurrentItemID = info.ID,
                    AfterCurrentYear = true
                };
                // Initialise runs after the object initializer has assigned every ID.
                dlg.Initialise();
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    // This control is refreshed first, then Program.DoRefresh is called with this
                    // control's Identity.
                    this.DoRefresh();
                    RenveFen.Client.Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                // Any exception is routed to HandleError instead of leaving the click handler,
                // including one from a missing row or from the dialog.
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Uses the same guard and refresh sequence as the tax-rate handler, but opens
        /// DTCStatusChange instead.
        /// </summary>
        private void btnStatus_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Change tax status for selected item?", "Change Tax Status?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                Row row = (dgvDTC.CurrentRow.Tag as Row);
                DTCInfo info = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                    info = (row.LocalData["DTInfo"] as DTCInfo);

                if (info == null || !info.IsPopulated)
                    return;

                RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCStatusChange dlg = new Forms.Dialogs.Calculations.Accrual.DTC.DTCStatusChange
                {
                    CurrentLockID = this.ThisLock.ID,
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalculationID = this.ThisCalculation.ID,
                    CurrentItemID = info.ID
                };
                dlg.Initialise();
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.DoRefresh();
                    RenveFen.Client.Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        /// <summary>
        /// AdjustmentType is left unset here, so the dialog uses its own default. The revaluation
        /// and intercompany handlers open the same dialog with an explicit type.
        /// </summary>
        private void pyaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Initiate prior year adjustment for selected item?", "Do Prior Year Adjustment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                Row row = (dgvDTC.CurrentRow.Tag as Row);
                DTCInfo info = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                    info = (row.LocalData["DTInfo"] as DTCInfo);

                if (info == null || !info.IsPopulated)
                    return;

                // InFC passes the current state of the FC toggle, so the dialog opens in the same
                // currency mode as the grid.
                RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCAdjustment dlg = new Forms.Dialogs.Calculations.Accrual.DTC.DTCAdjustment
                {
                    CurrentLockID = this.ThisLock.ID,
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalculationID = this.ThisCalculation.ID,
                    CurrentItemID = info.ID,
                    InFC = this._showFC
                };
                dlg.Initialise();
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.DoRefresh();
                    RenveFen.Client.Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the same DTCAdjustment dialog as the prior-year handler, with AdjustmentType set
        /// to Revaluation.
        /// </summary>
        private void revaluationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Initiate revaluation for selected item?", "Do Revaluation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                Row row = (dgvDTC.CurrentRow.Tag as Row);
                DTCInfo info = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                    info = (row.LocalData["DTInfo"] as DTCInfo);

                if (info == null || !info.IsPopulated)
                    return;

                RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCAdjustment dlg = new Forms.Dialogs.Calculations.Accrual.DTC.DTCAdjustment
                {
                    CurrentLockID = this.ThisLock.ID,
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalculationID = this.ThisCalculation.ID,
                    CurrentItemID = info.ID,
                    AdjustmentType = RenveFen.Data.DTCOBAdjustType.Revaluation,
                    InFC = this._showFC
                };
                dlg.Initialise();
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.DoRefresh();
                    RenveFen.Client.Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the same DTCAdjustment dialog, with AdjustmentType set to Intercompany.
        /// </summary>
        private void intercompanyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Initiate intercompany movement for selected item?", "Do Intercompany?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                Row row = (dgvDTC.CurrentRow.Tag as Row);
                DTCInfo info = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                    info = (row.LocalData["DTInfo"] as DTCInfo);

                if (info == null || !info.IsPopulated)
                    return;

                RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCAdjustment dlg = new Forms.Dialogs.Calculations.Accrual.DTC.DTCAdjustment
                {
                    CurrentLockID = this.ThisLock.ID,
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentCalculationID = this.ThisCalculation.ID,
                    CurrentItemID = info.ID,
                    AdjustmentType = RenveFen.Data.DTCOBAdjustType.Intercompany,
                    InFC = this._showFC
                };
                dlg.Initialise();
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.DoRefresh();
                    RenveFen.Client.Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        #region FCA

        /// <summary>
        /// Has no confirmation prompt. The item comes from the current cell's own local data rather
        /// than the row's, so the result depends on which column is selected.
        /// </summary>
        private void btnFCA_Click(object sender, EventArgs e)
        {
            try
            {
            Row row = (dgvDTC.CurrentRow.Tag as Row);
            DTFCAInfo info = null;
            // GetCellLocalData is keyed by column index, so each cell can carry its own DTFCAInfo
            // entry.
            Dictionary<string, object> local = row.GetCellLocalData(dgvDTC.CurrentCell.ColumnIndex);
            if (local.ContainsKey("DTFCAInfo"))
                info = (local["DTFCAInfo"] as DTFCAInfo);

            // A cell without a populated DTFCAInfo returns without showing anything.
            if (info == null || !info.IsPopulated)
                return;

            // The unboxing cast needs the cell to hold a boxed decimal; a null, DBNull or other
            // numeric type throws here, and the exception is passed to HandleError.
            decimal val = (decimal)dgvDTC.CurrentCell.Value;
            // VAValue is negated going into the dialog, and each amount coming back is negated
            // again before it is posted. For example, a VAValue of 100 shows as -100; if the user
            // leaves it unchanged, ValueVA is posted as 100.
            RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC.DTCFCADetails dlg = new Forms.Dialogs.Calculations.Accrual.DTC.DTCFCADetails
            {
                FCAAmount = val,
                VAAmount = -info.VAValue
            };
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // Total is the original cell value, not a sum of the dialog amounts. The string
                // result of the call is discarded.
                ServerPostCall<string>("DTC/DoFCA", new Dictionary<string, object>
                { { "CalcHeaderID", ThisCalculation.ID },
                    { "DTFCAID", info.ID },
                    { "Total", val },
                    { "ValueVA", -dlg.VAAmount },
                    { "ValueIS", -dlg.ISAmount },
                    { "ValueEquity", -dlg.EquityAmount },
                    { "ValueGoodwill", -dlg.GoodwillAmount },
                    { "LockInfo", LockInfo }
                });

                // Instead of calling DoRefresh, this handler reloads the lists and then
                // repopulates the grid before notifying other views.
                LoadLists(false);
                PopulateGrid(true);
                RenveFen.Client.Program.DoRefresh(Identity);
            }
            }
            catch (Exception ex)
            {
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        #endregion

        /// <summary>
        /// The button's checked state is flipped by hand here, and _showFC mirrors it. DoRefresh
        /// then redraws the grid using the new flag.
        /// </summary>
        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;
                DoRefresh();
            }
            catch (Exception ex)
            {
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Every menu item is reset first, so states left over from an earlier opening do not
        /// remain. View Audit Log depends only on the cell's Tag, regardless of Editable.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _mapItem.Enabled = false;
            _unmapItem.Enabled = false;
            _swapSign.Visible = false;
            _setPercentage.Visible = false;
            _rollback.Enabled = false;
            _viewAuditLog.Enabled = dgvDTC.CurrentCell?.Tag != null;

            if (Editable)
            {
                //check if mapping make sense
                DataGridViewCell cell = dgvDTC.CurrentCell;
                // With no current cell, map, unmap and rollback stay disabled, and swap sign and
                // set percentage stay hidden.
                if (cell == null)
                    return;
                Row row = dgvDTC.Rows[cell.RowIndex].Tag as Row;
                // Rows in calculation group "DTC_E" never get mapping or rollback options.
                if (row.CalculationGroupCode != "DTC_E")
                {
                    DTCInfo info = null;
                    if (row.LocalData.ContainsKey("DTInfo"))
                        info = (row.LocalData["DTInfo"] as DTCInfo);

                    if (info != null && info.IsPopulated)
                    {
                        // Rollback is enabled only for populated items, and only when
                        // NewJNMethodValid is true.
                        _rollback.Enabled = ThisCalcOptions.NewJNMethodValid;
                        long detailID = info.ID;
                        string columnName;
                        // In FC mode only the ClosingCA column maps, to code "FCCCA". Otherwise
                        // ClosingCA maps to "CCA" and ClosingTB to "CTB". Any other column returns
                        // with map and unmap still disabled.
                        if (_showFC)
                        {
                            if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                                columnName = "FCCCA";
                            else
                                return;
                        }
                        else
                        {

                            switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                            {
                                case "ClosingCA": columnName = "CCA"; break;
                                case "ClosingTB": columnName = "CTB"; break;
                                default: return;
                            }
                        }

                        // The mapping is looked up by sheet "DTC", the column code and the item
                        // ID. Map and unmap are therefore mutually exclusive: a populated mapping
                        // enables only unmap.
                        WorksheetMapping wsm = SelectHelper.SelectDetail(ThisWorksheetMappings, "DTC", columnName, detailID);
                        _mapItem.Enabled = !wsm.IsPopulated;
                        _unmapItem.Enabled = wsm.IsPopulated;
                        // Swap sign and set percentage appear only when an existing mapping can be
                        // removed.
                        _swapSign.Visible = _unmapItem.Enabled;
                        _setPercentage.Visible = _unmapItem.Enabled;
                        // A read-only cell cannot be newly mapped, but an existing mapping on it
                        // can still be unmapped.
                        if (cell.ReadOnly)
                            _mapItem.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clicking Map does not create a mapping here; it calls DisplayMapCellHelp.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            DisplayMapCellHelp();
        }
    }
}
