/*
 * Runs the RTL grid's context menu and cell events. The menu's Opening handler decides which
 * mapping actions the current cell allows. The map, unmap, swap-sign and percentage handlers look
 * up the WorksheetMapping for the cell's ItemID and post the change to the server with LockInfo.
 * After a server change, LoadLists and PopulateGrid(true) rebuild the grid, and
 * Program.DoRefresh(Identity) notifies other views. Current-cell changes set the toolbar buttons
 * from row and column LocalData, and clicks or double-clicks open review comments or the mapped
 * workbook location.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using FormRefreshObject = RenveFen.Client.Helpers.Objects.RefreshData;
using static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTLControl : Base.MappableControl
    {
        #region Events

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            try
            {
                decimal total = ThisRTL.ClosingBalance;
                // The total is formatted with NumberFormat under the invariant culture, so its
                // separators do not depend on the user's locale.
                StringBuilder eBuilder = new StringBuilder().AppendFormattedLine("You opening balance total is:  {0}", total.ToString(NumberFormat, CultureInfo.InvariantCulture)).Append("Are you sure that this balance is correct?");
                // The default button is the third one (Cancel), so pressing Enter does not accept
                // the balance. Only an explicit Yes posts to the server; No and Cancel both leave
                // the schedule untouched.
                if (XtraMessageBox.Show(this,
                                        eBuilder.ToString(),
                                        "Confirm RTL Opening Balance Total",
                                        MessageBoxButtons.YesNoCancel,
                                        MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                {
                    // The server accepts the RTL for the current tax period under the held lock.
                    // DoRefresh then reloads the control so the accepted state and its edit rules
                    // show.
                    Utils.ServerPostCall<string>("RTL/AcceptRTL", new Dictionary<string, object> { { "TaxPeriodID", CurrentTaxPeriodID }, { "LockInfo", LockInfo } });
                    DoRefresh();
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        /// <summary>
        /// Every mapping action starts disabled or hidden and is turned back on only for an
        /// Value cell outside the RTL_K group, on an editable, accepted schedule.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every action is reset first, so a state set for the previously selected cell never
            // carries over to the menu for this one.
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Enabled = false;
            _SetPercentage.Visible = false;
            // The audit log depends only on the cell having a tag, not on Editable or acceptance,
            // so it stays usable on read-only schedules.
            _viewAuditLog.Enabled = (dgvRTL.CurrentCell != null) && (dgvRTL.CurrentCell.Tag != null);

            if (Editable && ThisRTL.Accepted && (dgvRTL.CurrentCell != null))
            {
                DataGridViewCell thisCell = dgvRTL.CurrentCell;
                // This is a direct cast, so a tag of another type throws here; this handler has no
                // try/catch around it.
                CellTag cellTag = (CellTag)thisCell.Tag;

                if ((cellTag != null) && (cellTag.CellType == CellType.Value))
                {
                    RenveFen.Data.Grid.Row thisRow = dgvRTL.Rows[thisCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    if (thisRow.CalculationGroupCode != "RTL_K")
                    {
                        // A missing ItemID becomes 0, so the lookup below runs for item 0 rather
                        // than being skipped.
                        long ItemID = cellTag.ItemID ?? 0;
                        // The "RTL" and empty-string arguments select this schedule's mappings.
                        // IsPopulated on the result tells whether the item is currently mapped.
                        WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("RTL", String.Empty, ItemID);

                        // Map and Unmap are mutually exclusive. For example, on a mapped cell
                        // IsPopulated is true, which leaves Map disabled, enables Unmap and
                        // SwapSign, and shows SwapSign and SetPercentage.
                        _MapItem.Enabled = !mapping.IsPopulated;
                        _UnmapItem.Enabled = mapping.IsPopulated;
                        _SwapSign.Enabled = mapping.IsPopulated;
                        _SwapSign.Visible = _UnmapItem.Enabled;
                        _SetPercentage.Visible = _UnmapItem.Enabled;

                        // A read-only cell can't take a new mapping, but an existing mapping on it
                        // can still be unmapped, swapped or re-weighted.
                        if (thisCell.ReadOnly)
                        {
                            _MapItem.Enabled = false;
                        }
                    }
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            // Mapping starts from the help display only; no server call is made here.
            DisplayMapCellHelp();
        }

        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell thisCell = dgvRTL.CurrentCell;
                CellTag cellTag = (CellTag)thisCell.Tag;

                if (cellTag != null)
                {
                    RenveFen.Data.Grid.Row row = dgvRTL.Rows[thisCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    long ItemID = cellTag.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("RTL", String.Empty, ItemID);

                    // The mapping is deleted by its ID, and LockInfo is sent so the server can
                    // check the caller still holds the lock.
                    Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object> { { "MappingID", mapping.ID }, { "LockInfo", LockInfo } });

                    // Other open forms are told to update their mappings and to focus the
                    // worksheet row the removed mapping pointed at.
                    FormRefreshObject rData = new FormRefreshObject("RTLEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CurrentTaxPeriodID.ToString() }, { "FocusMapSheetRowID", mapping.WorksheetRow.ToString() } };
                    Program.DoRefresh(rData);

                    // The lists are reloaded before the grid is repopulated, so the grid reflects
                    // the server state after the delete.
                    LoadLists();
                    PopulateGrid(true);

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell thisCell = dgvRTL.CurrentCell;
                CellTag cellTag = (CellTag)thisCell.Tag;

                if (cellTag != null)
                {
                    RenveFen.Data.Grid.Row row = dgvRTL.Rows[thisCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    long ItemID = cellTag.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("RTL", String.Empty, ItemID);

                    // The server flips the sign of the mapped value; the grid is then rebuilt from
                    // freshly loaded lists so the new sign shows.
                    Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object> { { "MappingID", mapping.ID }, { "LockInfo", LockInfo } });

                    LoadLists();
                    PopulateGrid(true);

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag cellTag = (CellTag)dgvRTL.CurrentCell.Tag;

                if (cellTag != null)
                {
                    long ItemID = cellTag.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("RTL", String.Empty, ItemID);

                    // The dialog is prefilled with the mapping's current percentage. Cancelling it
                    // sends nothing and skips the refresh.
                    MappingPercentage mappingPercentage = new MappingPercentage { Percentage = mapping.Percentage };

                    if (mappingPercentage.ShowDialog(this) == DialogResult.OK)
                    {
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object> { { "MappingID", mapping.ID }, { "Percentage", mappingPercentage.Percentage }, { "LockInfo", LockInfo } });

                        LoadLists();
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        private void dgvRTL_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Nothing runs while the grid is redrawing, so the buttons are not toggled for
                // cells that are only temporarily current during a rebuild.
                if (!dgvRTL.Redrawing)
                {
                    // All toolbar buttons start disabled, and each one is re-enabled only when the
                    // row or column metadata explicitly allows it.
                    btnAddTaxYear.Enabled = false;
                    btnDeleteTaxYear.Enabled = false;
                    btnDeleteItem.Enabled = false;
                    btnReviewComment.Enabled = false;

                    btnAddItem.Enabled = false;
                    btnDeleteItem.Enabled = false;

                    DataGridViewCell thisCell = dgvRTL.CurrentCell;
                    AddDelete addDelete = null;

                    RenveFen.Data.Grid.Row row = dgvRTL.Rows[thisCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    if (row != null)
                    {
                        Annotation annotation = null;
                        // If the key is missing or holds another type, annotation stays null and
                        // the review button stays off.
                        if (row.LocalData.ContainsKey("Annotation"))
                        {
                            annotation = row.LocalData["Annotation"] as Annotation;
                        }

                        // Review comments need an annotation that is populated and that permits
                        // adding comments.
                        if ((annotation != null) && (annotation.IsPopulated) && annotation.AddReviewComments)
                        {
                            btnReviewComment.Enabled = true;
                        }

                        if (row.LocalData.ContainsKey("AddDelete"))
                        {
                            addDelete = row.LocalData["AddDelete"] as AddDelete;
                        }

                        // Add and Delete are checked separately, so a row may allow only one of
                        // them.
                        if ((addDelete != null) && (addDelete.IsPopulated))
                        {
                            if (addDelete.Add)
                            {
                                btnAddItem.Enabled = true;
                            }

                            if (addDelete.Delete)
                            {
                                btnDeleteItem.Enabled = true;
                            }
                        }
                    }

                    // Only columns after the first two are checked for tax-year add/delete
                    // settings.
                    if (thisCell.ColumnIndex > 1)
                    {
                        // Column metadata is read from Grid.Columns at the same index as the
                        // DataGridView column, so both collections must stay in the same order.
                        Dictionary<string, object> LocalData = Grid.Columns[thisCell.ColumnIndex].LocalData;
                        AddDeleteColumn addDeleteColumn = null;

                        if (LocalData.ContainsKey("AddDeleteColumn"))
                        {
                            addDeleteColumn = LocalData["AddDeleteColumn"] as AddDeleteColumn;
                        }

                        if ((addDeleteColumn != null) && (addDeleteColumn.IsPopulated))
                        {
                            if (addDeleteColumn.Add)
                            {
                                btnAddTaxYear.Enabled = true;
                            }

                            if (addDeleteColumn.Delete)
                            {
                                btnDeleteTaxYear.Enabled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        private void dgvRTL_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                CellTag cellTag = (CellTag)dgvRTL.CurrentCell.Tag;

                // The null-conditional check means a cell without a tag compares unequal and the
                // click is ignored.
                if (cellTag?.CellType == CellType.ReviewCommentsIcon)
                {
                    RenveFen.Data.Grid.Row row = dgvRTL.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                    // Rows with no calculation group have no review-comment target, so the click
                    // does nothing.
                    if (!row.CalculationGroup.HasValue)
                    {
                        return;
                    }

                    // Review comments are keyed by company, tax period, the "RTL" schedule code,
                    // the group and the row's calculation item.
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "RTL", row.CalculationGroup.Value, row.CalculationItem);
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }

        private void dgvRTL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridViewCell thisCell = dgvRTL.CurrentCell;
                CellTag cellTag = (CellTag)thisCell.Tag;

                // Only value cells can lead to a workbook location; double-clicks on other cells
                // are ignored.
                if (cellTag?.CellType == CellType.Value)
                {
                    RenveFen.Data.Grid.Row row = dgvRTL.Rows[thisCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    long ItemID = cellTag.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("RTL", String.Empty, ItemID);
                    if (mapping.IsPopulated)
                    {
                        // The mapping's WorksheetRow holds the ID of the worksheet cell it points
                        // to, and that cell carries the sheet location.
                        WorksheetCell worksheetCell = (from t in ThisWorksheetCells
                                                       where (mapping.WorksheetRow == t.ID)
                                                       select t).FirstOrDefault();

                        if (worksheetCell.IsPopulated)
                        {
                            // The workbook opens at the mapped cell's SheetLocation under the
                            // current lock's ID.
                            Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, worksheetCell.SheetLocation, false);
                        }
                    }
                }
            }
            catch (Exception thisException)
            {
                Program.HandleError(thisException, Program.Severity.Medium );
            }
        }
        #endregion
    }
}
