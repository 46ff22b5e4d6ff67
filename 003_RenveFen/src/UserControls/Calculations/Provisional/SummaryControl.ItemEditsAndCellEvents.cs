/*
 * Handles the context-menu actions and grid events of the provisional header grid on this summary
 * control. Unmap, swap sign and set percentage each resolve the current cell's tag to a worksheet
 * mapping in ThisWorksheetMappings under the "PH" key. Each then posts a change to the server
 * together with LockInfo, reloads the data, rebuilds the grid and raises a refresh with Identity.
 * A double-click uses the same lookup to open the workbook at the mapped cell's sheet location.
 * The remaining handlers enable the delete button for populated columns and commit chooser-column
 * edits at once, and every handler routes exceptions to Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A cell without a tag ends the action silently; a tag of another type would throw
                // here and reach HandleError.
                CellTag currentTag = (CellTag)this.dgvProvHeader.CurrentCell.Tag;
                if (currentTag == null) return;
                WorksheetMapping mapping = null;
                // Recommended cells are looked up by the line ID held in ItemID, all other cell
                // types by a column ID; a null ItemID becomes 0 through GetValueOrDefault.
                if (currentTag.CellType == CellType.Recommended)
                {
                    long lineID = currentTag.ItemID.GetValueOrDefault();
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), lineID);
                }
                else
                {
                    long columnID = currentTag.ItemID.GetValueOrDefault();
                    Grid.Column currentColumn = Grid.Columns[this.dgvProvHeader.CurrentCell.ColumnIndex];
                    ProvHeaderCol currentCol = null;
                    // When LocalData lacks the key, currentCol stays null and the check below
                    // returns.
                    if (currentColumn.LocalData.ContainsKey("ProvHeaderCol"))
                        currentCol = currentColumn.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                    // Comparing with true treats both a null column and a null or false
                    // IsPopulated as unpopulated, so unmapping stops for such columns.
                    if (!(currentCol?.IsPopulated == true)) return;
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), columnID);
                }
                // No mapping is found for this cell, so there is nothing to delete.
                if (mapping == null) return;
                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object> 
                    { { "MappingID", mapping.ID }, { "LockInfo", LockInfo }
                });

                // Only the unmap action broadcasts an "UPDATE-MAPPINGS" refresh carrying the
                // calculation type and ID before reloading; the swap and percentage actions skip
                // this step.
                RefreshData RD = new RefreshData("ProvSummaryEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType } };
                RD.Add("CalculationID", CalculationID.ToString());
                Program.DoRefresh(RD);
                // LoadData must run before PopulateGrid so the grid is rebuilt from the data as it
                // stands after the server change.
                LoadData();
                PopulateGrid();
                Program.DoRefresh(Identity);
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// Uses the same cell-to-mapping lookup as UnmapItem_Click, then asks the server to swap
        /// the mapping's sign.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag currentTag = (CellTag)this.dgvProvHeader.CurrentCell.Tag;
                if (currentTag == null) return;
                WorksheetMapping mapping = null;
                if (currentTag.CellType == CellType.Recommended)
                {
                    long lineID = currentTag.ItemID.GetValueOrDefault();
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), lineID);
                }
                else
                {
                    long columnID = currentTag.ItemID.GetValueOrDefault();
                    Grid.Column currentColumn = Grid.Columns[this.dgvProvHeader.CurrentCell.ColumnIndex];
                    ProvHeaderCol currentCol = null;
                    if (currentColumn.LocalData.ContainsKey("ProvHeaderCol"))
                        currentCol = currentColumn.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                    if (!(currentCol?.IsPopulated == true)) return;
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), columnID);
                }
                if (mapping == null) return;
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object> 
                    { { "MappingID", mapping.ID }, { "LockInfo", LockInfo }
                });
                LoadData();
                PopulateGrid();
                Program.DoRefresh(Identity);
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// Uses the same cell-to-mapping lookup, then lets the user edit the mapping's percentage
        /// in a dialog.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag currentTag = (CellTag)this.dgvProvHeader.CurrentCell.Tag;
                if (currentTag == null) return;
                WorksheetMapping mapping = null;
                if (currentTag.CellType == CellType.Recommended)
                {
                    long lineID = currentTag.ItemID.GetValueOrDefault();
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), lineID);
                }
                else
                {
                    long columnID = currentTag.ItemID.GetValueOrDefault();
                    Grid.Column currentColumn = Grid.Columns[this.dgvProvHeader.CurrentCell.ColumnIndex];
                    ProvHeaderCol currentCol = null;
                    if (currentColumn.LocalData.ContainsKey("ProvHeaderCol"))
                        currentCol = currentColumn.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                    if (!(currentCol?.IsPopulated == true)) return;
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), columnID);
                }
                if (mapping == null) return;
                // The dialog starts at the mapping's current percentage; the server is called only
                // when the user confirms with OK, so cancelling leaves the mapping unchanged.
                var dialog = new MappingPercentage() { Percentage = mapping.Percentage };
                if (dialog.ShowDialog(this) != DialogResult.OK) return;

                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object> 
                    { { "MappingID", mapping.ID }, { "Percentage", dialog.Percentage }, { "LockInfo", LockInfo }
                });
                LoadData();
                PopulateGrid();
                Program.DoRefresh(Identity);
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        private void dgvProvHeader_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Skips events raised while the grid is being rebuilt.
                if (dgvProvHeader.Redrawing) return;
                // Disabling the button first ensures every early return leaves it off.
                btnDelete.Enabled = false;
                DataGridViewCell currentCell = dgvProvHeader.CurrentCell;
                // Columns 0 and 1 never enable delete; from index 2 on, only a column whose
                // ProvHeaderCol is populated does.
                if (currentCell.ColumnIndex > 1)
                {
                    Grid.Column currentColumn = Grid.Columns[currentCell.ColumnIndex];
                    ProvHeaderCol currentCol = null;
                    if (currentColumn.LocalData.ContainsKey("ProvHeaderCol"))
                        currentCol = currentColumn.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                    if (!(currentCol?.IsPopulated == true)) return;
                    btnDelete.Enabled = true;
                }
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// Reads the grid's current cell rather than the row and column in e.
        /// </summary>
        private void dgvProvHeader_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                CellTag currentTag = (CellTag)this.dgvProvHeader.CurrentCell.Tag;
                if (currentTag == null) return;
                WorksheetMapping mapping = null;
                if (currentTag.CellType == CellType.Recommended)
                {
                    long lineID = currentTag.ItemID.GetValueOrDefault();
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), lineID);
                }
                else
                {
                    long columnID = currentTag.ItemID.GetValueOrDefault();
                    Grid.Column currentColumn = Grid.Columns[this.dgvProvHeader.CurrentCell.ColumnIndex];
                    ProvHeaderCol currentCol = null;
                    if (currentColumn.LocalData.ContainsKey("ProvHeaderCol"))
                        currentCol = currentColumn.LocalData["ProvHeaderCol"] as ProvHeaderCol;
                    // The populated-column check applies only when ThisProvTaxYear.UseCurrentYear
                    // is set; otherwise the lookup runs for any column.
                    if (ThisProvTaxYear.UseCurrentYear)
                    {
                        if (!(currentCol?.IsPopulated == true)) return;
                    }
                    mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PH", currentTag.CellType.ToString(), columnID);
                }
                // Requires that the mapping both exists and is populated before a worksheet cell
                // is searched for.
                if (mapping?.IsPopulated != true) return;
                // Find returns the first worksheet cell linked to this mapping, or null, in which
                // case nothing opens.
                WorksheetCell wsc = ThisWorksheetCells.Find(c => c.WorksheetMappingID == mapping.ID);
                if (wsc?.IsPopulated == true)
                    Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, wsc.SheetLocation);
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }

        /// <summary>
        /// For the two chooser columns, committing on a dirty-state change makes a new value take
        /// effect as soon as it is toggled, instead of waiting until the cell loses focus.
        /// </summary>
        private void dgvProvHeader_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (dgvProvHeader.Redrawing) return;
                DataGridViewCell currentCell = dgvProvHeader.CurrentCell;
                string columnName = dgvProvHeader.Columns[currentCell.ColumnIndex].Name;
                if (columnName == "Chooser" || columnName == "InEstimateChooser")
                {
                    if (dgvProvHeader.IsCurrentCellDirty)
                    {
                        dgvProvHeader.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                }
            }
            catch (System.Exception exc)
            {
                Program.HandleError(exc);
            }
        }
    }
}
