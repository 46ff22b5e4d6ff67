/*
 * Handles the mapping context menu and the cell events of the DISBS worksheet grid. The menu's
 * Opening handler offers mapping actions only for editable input cells that are outside the
 * LastYear column and in rows of group DISBS_C. Map, unmap, swap-sign and set-percentage each send
 * a change to the server with LockInfo. Each then reloads lists, rebuilds the grid and refreshes
 * this control's identity, and map and unmap also broadcast an UPDATE-MAPPINGS refresh. Moving to
 * another cell sets the toolbar buttons from the row's LocalData, a click opens review comments,
 * and a double-click jumps to the mapped workbook cell.
 */
using DevExpress.XtraGrid.Columns;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Objects;
using RenveFen.Tracer.Serilog;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        /// <summary>
        /// Lists only the mappings whose ItemType starts with "DISBS", and on OK moves the grid
        /// selection to the chosen mapping's ItemID through SelectCell.
        /// </summary>
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                var f = new MappingLister() { CurrentCompanyID = CurrentCompanyID, CurrentCalulationType = "TP", CurrentCalculationID = CurrentTaxPeriodID, ThisWorksheetCells = ThisWorksheetCells, DGV = this.dgvDISBS, CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("DISBS")).ToList() };
                if (f.ShowDialog(this) != DialogResult.OK)
                    return;

                this.SelectCell(f.SelectedMapping.ItemID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Map and unmap start disabled and swap and percentage start hidden, so a cell that
            // fails any check below shows none of the mapping actions.
            this._MapItem.Enabled = false;
            this._UnmapItem.Enabled = false;
            this._SetPercentage.Visible = false;
            this._SwapSign.Visible = false;
            // The audit-log item depends only on the current cell having a tag, whether or not the
            // control is Editable.
            _viewAuditLog.Enabled = this.dgvDISBS.CurrentCell?.Tag != null;

            if (Editable)
            {
                var cell = this.dgvDISBS.CurrentCell;
                // If there is no current cell, the null-conditional gives a null tag and the check
                // below fails.
                var cellTag = (CellTag)cell?.Tag;
                if (cellTag != null && cellTag.CellType == CellType.Input)
                {
                    if (dgvDISBS.Columns[cell.ColumnIndex].Name != "LastYear")
                    {
                        var xRow = dgvDISBS.Rows[cell.RowIndex].Tag as Row;
                        if (xRow.CalculationGroupCode == "DISBS_C")
                        {
                            // A tag without an ItemID is looked up as item 0.
                            var itemID = cellTag.ItemID ?? 0;

                            var detail = SelectHelper.SelectDetail(ThisWorksheetMappings, "DISBS", string.Empty, itemID);

                            // Map and unmap exclude each other: a populated detail means the cell
                            // is already mapped, so only unmapping is offered.
                            this._MapItem.Enabled = !detail.IsPopulated;
                            this._UnmapItem.Enabled = detail.IsPopulated;
                            // _SwapSign is hidden at the top of this handler and shown here only
                            // while a link exists.
                            this._SwapSign.Visible = this._UnmapItem.Enabled;
                            // Percentage follows the same rule as swap sign and appears only while
                            // a mapping exists.
                            this._SetPercentage.Visible = this._UnmapItem.Enabled;

                            // A read-only cell can still be unmapped but cannot get a new mapping.
                            if (cell.ReadOnly)
                                this._MapItem.Enabled = false;
                        }
                    }
                }
            }
        }

        private void MapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cellTag = (CellTag)this.dgvDISBS.CurrentCell.Tag;
                // A cell without a tag leaves the handler silently, with no server call.
                if (cellTag == null)
                    return;

                var itemID = cellTag.ItemID ?? 0;

                // Builds the ItemType from "DISBS" and an empty sub-code, the same pair that
                // SelectDetail uses in this file to find the mapping later.
                var tag = SelectHelper.CreateTag("DISBS", string.Empty);

                // Unlike the lister, the selector gets every worksheet mapping, not only the DISBS
                // ones.
                var f = new MappingSelector() { CurrentCompanyID = CurrentCompanyID, CurrentCalculationType = "TP", CurrentCalculationID = CurrentTaxPeriodID, CurrentMappings = ThisWorksheetMappings, WorkbookCalcID = ThisCalculation.ID };
                if (f.ShowDialog(this) != DialogResult.OK)
                    return;

                var row = f.SelectedCell;

                // The server post comes first, so the refreshes below reload data that already
                // holds the new mapping; if the post throws, nothing is refreshed.
                Utils.ServerPostCall<string>("DISBS/AddMapping", new Dictionary<string, object>() { { "TaxPeriodID", CurrentTaxPeriodID }, { "ItemType", tag }, { "ItemID", itemID }, { "Row", row.ID }, { "LockInfo", LockInfo } });

                // The broadcast carries UPDATE-MAPPINGS plus the calculation type and ID, so that
                // other open views can reload their mappings; the source name tells where it came
                // from.
                var refData = new RefreshData("DISBSEditor-MapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } };
                Program.DoRefresh(refData);

                // Lists are reloaded before PopulateGrid(true) rebuilds the grid, and the
                // control's own identity is refreshed last.
                LoadLists();
                this.PopulateGrid(true);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                var cellTag = (CellTag)this.dgvDISBS.CurrentCell.Tag;
                if (cellTag == null)
                    return;

                var itemID = cellTag.ItemID ?? 0;

                // The context menu offers unmap only when this detail is populated, so detail.ID
                // names an existing mapping.
                var detail = SelectHelper.SelectDetail(ThisWorksheetMappings, "DISBS", string.Empty, itemID);

                // Deleting goes through the Workbook endpoint by mapping ID, while adding went
                // through the DISBS endpoint by item and row.
                Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>() { { "MappingID", detail.ID }, { "LockInfo", LockInfo } });

                var refData = new RefreshData("DISBSEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } };
                Program.DoRefresh(refData);

                LoadLists();
                this.PopulateGrid(true);
                Program.DoRefresh(this.Identity);

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                var cellTag = (CellTag)this.dgvDISBS.CurrentCell.Tag;
                if (cellTag == null)
                    return;

                var itemID = cellTag.ItemID ?? 0;

                var detail = SelectHelper.SelectDetail(ThisWorksheetMappings, "DISBS", string.Empty, itemID);

                // Swapping the sign sends no UPDATE-MAPPINGS broadcast; only this control is
                // refreshed.
                Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>() { { "MappingID", detail.ID }, { "LockInfo", LockInfo } });

                LoadLists();
                this.PopulateGrid(true);
                Program.DoRefresh(this.Identity);

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                var cellTag = (CellTag)this.dgvDISBS.CurrentCell.Tag;
                if (cellTag == null)
                    return;

                var itemID = cellTag.ItemID ?? 0;

                var detail = SelectHelper.SelectDetail(ThisWorksheetMappings, "DISBS", string.Empty, itemID);

                // The dialog opens with the current percentage; if it is cancelled, nothing is
                // sent and the mapping stays as it was.
                var f = new MappingPercentage() { Percentage = detail.Percentage };
                if (f.ShowDialog(this) != DialogResult.OK)
                    return;

                // Only the percentage changes; like swap sign, it skips the mapping broadcast.
                Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>() { { "MappingID", detail.ID }, { "Percentage", f.Percentage }, { "LockInfo", LockInfo } });

                LoadLists();
                this.PopulateGrid(true);
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }



        private void dgvDISBS_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {

                // The update is skipped while the grid is redrawing, so button states are not
                // worked out in the middle of a rebuild.
                if (dgvDISBS.Redrawing == false)
                {
                    // Every row-action button starts disabled, and only a populated LocalData
                    // entry on the current row enables it.
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnReviewComment.Enabled = false;

                    if (!Editable)
                    {
                        // Add and delete are hidden in read-only mode, but the AddDelete block
                        // below shows them again when the row allows it.
                        btnAddNew.Visible = false;
                        btnDelete.Visible = false;
                    }
                    var xRow = (dgvDISBS.CurrentRow.Tag as Row);

                    var Annotation = default(Annotation);
                    // LocalData entries are optional, and a missing key or a value of another type
                    // leaves Annotation null.
                    if (xRow.LocalData.ContainsKey("Annotation"))
                        Annotation = xRow.LocalData["Annotation"] as Annotation;
                    if (Annotation != null && Annotation.IsPopulated)
                    {
                        // Review comments are enabled only when the row's annotation is populated
                        // and allows adding them.
                        if (Annotation.AddReviewComments)
                        {
                            btnReviewComment.Enabled = true;
                        }
                    }


                    var AddDelete = default(RenveFen.Data.AddDelete);
                    if (xRow.LocalData.ContainsKey("AddDelete"))
                        AddDelete = xRow.LocalData["AddDelete"] as RenveFen.Data.AddDelete;
                    if (AddDelete != null && AddDelete.IsPopulated)
                    {
                        if (AddDelete.Add)
                        {
                            btnAddNew.Enabled = true;
                            // Making the button visible undoes the hiding done above for the
                            // read-only case.
                            if (btnAddNew.Visible == false)
                                btnAddNew.Visible = true;
                        }

                        if (AddDelete.Delete)
                        {
                            btnDelete.Enabled = true;
                            if (btnDelete.Visible == false)
                                btnDelete.Visible = true;
                        }
                    }

                    // Up and down are never made visible here; they are only enabled.
                    var Move = default(Move);
                    if (xRow.LocalData.ContainsKey("Move"))
                        Move = xRow.LocalData["Move"] as Move;
                    if (Move != null && Move.IsPopulated)
                    {
                        if (Move.Up)
                            btnUp.Enabled = true;
                        if (Move.Down)
                            btnDown.Enabled = true;
                    }

                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        private void dgvDISBS_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // CheckGridButtons gets the row index and four actions that call the toolbar handlers
            // with a null sender; when it returns true, the click counts as a grid button press
            // and the comment handling below is skipped.
            if (CheckGridButtons(dgvDISBS, e.RowIndex, new Action(() => { btnAddNew_Click(null, EventArgs.Empty); }), new Action(() => { btnDelete_Click(null, EventArgs.Empty); }), new Action(() => { btnUp_Click(null, EventArgs.Empty); }), new Action(() => { btnDown_Click(null, EventArgs.Empty); })))
                return;

            try
            {
                var cellTag = (CellTag)this.dgvDISBS.CurrentCell.Tag;
                // Only cells tagged as having comments open the review-comments view.
                if (cellTag != null && cellTag.CellType == CellType.Data_CellHasComments)
                {
                    var xRow = (this.dgvDISBS.CurrentRow.Tag as Row);
                    // A row without a CalculationGroup cannot name its comments, so the click does
                    // nothing.
                    if (!xRow.CalculationGroup.HasValue)
                        return;
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "DISBS", xRow.CalculationGroup.Value, xRow.CalculationItem);
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        private void dgvDISBS_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {

                var cell = this.dgvDISBS.CurrentCell;
                var cellTag = (CellTag)cell.Tag;
                if (cellTag != null && cellTag.CellType == CellType.Input)
                {
                    // These are the same checks as the context menu, so a double-click acts only
                    // on cells that could hold a mapping.
                    if (dgvDISBS.Columns[cell.ColumnIndex].Name != "LastYear")
                    {
                        var xRow = dgvDISBS.Rows[cell.RowIndex].Tag as Row;
                        if (xRow.CalculationGroupCode == "DISBS_C")
                        {
                            var itemID = cellTag.ItemID ?? 0;

                            var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "DISBS", string.Empty, itemID);

                            if (mapping.IsPopulated)
                            {
                                // Finds the workbook cell behind the mapping: group WF_DISBS, the
                                // mapping's ItemID and Row, column FG, format DEC0 / Decimal 0,
                                // and the calculation ID and type of the first worksheet mapping.
                                var c = ThisWorksheetCells.Where(w => w.GroupCode == "WF_DISBS" && w.ItemID == mapping.ItemID && w.Row == mapping.Row && w.Column == "FG"
                                                            && w.CalculationID == ThisWorksheetMappings.First().CurrentCalculationID && w.CalculationType == ThisWorksheetMappings.First().CurrentCalculationType && w.ValueFormatCode == "DEC0" && w.ValueFormatName == "Decimal 0").FirstOrDefault();
                                // The workbook opens at the cell's SheetLocation only when a
                                // populated match exists; otherwise the double-click does nothing.
                                if (c != null && c.IsPopulated)
                                    Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, this.ThisLock.ID, c.SheetLocation);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }


        }

    }
}
