/*
 * Event handlers for the deferred tax grid: mapping menu actions (unmap, swap sign, set
 * percentage), item rollback, and current-cell, click and double-click handling. The three mapping
 * actions and the double-click handler all work the same way: they pick a closing type from the
 * current column name and the _showFC flag, then look up the cell's WorksheetMapping with
 * SelectHelper.SelectDetail under the "DTC" key. Actions that change data post to a server
 * endpoint with LockInfo, then call LoadLists(false) and PopulateGrid(true), then
 * Program.DoRefresh(Identity). The current-cell handler disables the toolbar buttons and then
 * re-enables them from the row's and cell's LocalData entries. Exceptions raised inside the
 * handlers' try blocks are passed to Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using MoreLinq;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using Tracer = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>
    /// Deferred Tax Calculator.
    /// </summary>
    /// <seealso cref="RenveFen.Client.UserControls.Base.MappableControl" />
    public partial class DTCControl : MappableControl
    {
        #region Private Event Handlers

        /// <summary>
        /// Handles the Click event of the UnmapItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            // The lookup, server call and reload share one try block, so a failure at any step is
            // reported through Program.HandleError instead of escaping the menu click.
            try
            {
                DataGridViewCell currentCell = dgvDTC.CurrentCell;

                // The explicit cast lets a null Tag through, and the pattern then fails, so the
                // click does nothing. A Tag of another type makes the cast throw
                // InvalidCastException, which the catch below handles.
                if ((CellTag)currentCell.Tag is CellTag cellTag)
                {
                    // A cell whose tag has no item ID is looked up with item ID 0.
                    long itemID = cellTag.ItemID.GetValueOrDefault(0L);

                    // Only ClosingCA, and ClosingTB when not in FC mode, produce a closing type;
                    // any other column leaves it empty. For example, _showFC false on ClosingTB
                    // gives "CTB", but _showFC true on ClosingTB leaves it empty.
                    string closingType = string.Empty;
                    if (_showFC == true)
                    {
                        if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                        {
                            closingType = "FCCCA";
                        }
                    }
                    else
                    {
                        if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                        {
                            closingType = "CCA";
                        }
                        else if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingTB")
                        {
                            closingType = "CTB";
                        }
                    }

                    // The mapping is chosen by calculation key "DTC", the closing type and the
                    // item ID; its ID and WorksheetRow are used below.
                    WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "DTC", closingType, itemID);

                    // The server deletes the mapping under the current lock; the string result is
                    // not used.
                    Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
                    {
                        {"MappingID", mapping.ID },
                        {"LockInfo", LockInfo }
                    });

                    // The broadcast is tagged with this handler's name and carries the
                    // UPDATE-MAPPINGS marker, this calculation's type and ID, and the worksheet
                    // row of the mapping just deleted.
                    RefreshData data = new RefreshData("DTCEditor-UnmapItem")
                    {
                        { "UPDATE-MAPPINGS" },
                        { "CalculationType", CalculationType },
                        { "CalculationID", CalculationID.ToString() },
                        { "FocusMapSheetRowID", mapping.WorksheetRow.ToString() }
                    };

                    // The mapping broadcast is sent before this control reloads its own lists.
                    Program.DoRefresh(data);

                    // LoadLists runs before PopulateGrid, so the grid is rebuilt after the lists
                    // are reloaded.
                    LoadLists(false);
                    PopulateGrid(true);

                    // A second refresh is raised under this control's Identity once its own grid
                    // is rebuilt.
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the SwapSign control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                // The current cell is the one whose context menu was used; its tag identifies the
                // mapped item.
                DataGridViewCell currentCell = dgvDTC.CurrentCell;

                // Same tag check as UnmapItem_Click: a null Tag is skipped and a Tag of another
                // type throws into the catch.
                if ((CellTag)currentCell.Tag is CellTag cellTag)
                {
                    long itemID = cellTag.ItemID.GetValueOrDefault(0L);

                    // Same closing type rule as UnmapItem_Click: FC mode maps only ClosingCA, to
                    // "FCCCA".
                    string closingType = string.Empty;
                    if (_showFC == true)
                    {
                        if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                        {
                            closingType = "FCCCA";
                        }
                    }
                    else
                    {
                        if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                        {
                            closingType = "CCA";
                        }
                        else if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingTB")
                        {
                            closingType = "CTB";
                        }
                    }

                    WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "DTC", closingType, itemID);

                    // The server flips the sign of this one mapping; the response is ignored.
                    Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                    {
                        {"MappingID", mapping.ID },
                        {"LockInfo", LockInfo }
                    });

                    // Unlike the unmap action, no mapping broadcast is sent here; the map bank is
                    // refreshed directly after the grid reloads.
                    LoadLists(false);
                    PopulateGrid(true);

                    // ThisWorksheetMappings is read after LoadLists, while the worksheet row comes
                    // from the mapping found before the swap.
                    CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the SetPercentage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell currentCell = dgvDTC.CurrentCell;

                // Same tag check as the other mapping actions.
                if ((CellTag)currentCell.Tag is CellTag cellTag)
                {
                    long itemID = cellTag.ItemID.GetValueOrDefault(0L);

                    string closingType = string.Empty;
                    // Same closing type rule as UnmapItem_Click.
                    if (_showFC == true)
                    {
                        if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                        {
                            closingType = "FCCCA";
                        }
                    }
                    else
                    {
                        if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                        {
                            closingType = "CCA";
                        }
                        else if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingTB")
                        {
                            closingType = "CTB";
                        }
                    }

                    WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "DTC", closingType, itemID);

                    // The dialog starts with the mapping's current percentage, so confirming
                    // without edits posts the same value back.
                    MappingPercentage editor = new MappingPercentage()
                    {
                        Percentage = mapping.Percentage
                    };

                    // Any result other than OK posts nothing and skips the reload and refresh.
                    if (editor.ShowDialog(this) == DialogResult.OK)
                    {
                        // The edited percentage is sent with the mapping ID and the lock details.
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                        {
                            {"MappingID", mapping.ID },
                            {"Percentage", editor.Percentage },
                            {"LockInfo", LockInfo }
                        }
                        );

                        LoadLists(false);
                        PopulateGrid(true);

                        // As in SwapSign_Click, the map bank refresh uses the mappings list as it
                        // stands after the reload.
                        CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, mapping.WorksheetRow);

                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the Rollback control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Rollback_Click(object sender, EventArgs e)
        {
            try
            {
                // A current row whose Tag is not a Row gives null here, and the ContainsKey call
                // below then throws into the catch.
                Row row = dgvDTC.CurrentRow.Tag as Row;

                DTCInfo info = null;
                // The "as" cast leaves info null if the stored value is not a DTCInfo, which the
                // next check treats like a missing entry.
                if (row.LocalData.ContainsKey("DTInfo"))
                    info = row.LocalData["DTInfo"] as DTCInfo;

                // Rows with no populated DTInfo entry ignore the rollback command.
                if (info != null && info.IsPopulated)
                {
                    // The default button is the third one, Cancel, so pressing Enter does not roll
                    // back; both No and Cancel leave the item untouched.
                    if (XtraMessageBox.Show(this, "Are you sure that you want to rollback this item to the state it was in at the start of this calculation?", "Rollback Item", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
                    {
                        // The rollback is keyed by the DTC calculation item ID from the row's
                        // DTInfo, not by a grid cell tag.
                        Utils.ServerPostCall<string>("DTC/RollbackItem", new Dictionary<string, object>
                        {
                            { "DTCalculationItemID", info.ID },
                            { "LockInfo", LockInfo }
                        });

                        // The grid is rebuilt from reloaded lists so the rolled-back values show.
                        LoadLists(false);
                        PopulateGrid(true);

                        Program.DoRefresh(Identity);
                    }
                } 
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvDTC_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Button states are not recalculated while the grid is redrawing.
                if (dgvDTC.Redrawing == false)
                {
                    // Buttons start disabled and are re-enabled only by a matching populated
                    // LocalData entry, so a row with none of these entries leaves them all off.
                    btnAddNew.Enabled = false;
                    btnDelete.Enabled = false;
                    btnSwap.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnNM.Enabled = false;

                    btnReviewComment.Enabled = false;
                    btnRate.Enabled = false;
                    currentYearTaxRateToolStripMenuItem.Enabled = false;
                    normalTaxRateToolStripMenuItem.Enabled = false;
                    btnStatus.Enabled = false;
                    btnAdjustment.Enabled = false;
                    pyaToolStripMenuItem.Enabled = false;
                    revaluationToolStripMenuItem.Enabled = false;
                    intercompanyToolStripMenuItem.Enabled = false;

                    // btnFCA depends on the current cell's data, not the row's, and is settled at
                    // the end.
                    btnFCA.Enabled = false;

                    // As in Rollback_Click, a Row tag is assumed; a missing one throws on the next
                    // line and is caught.
                    Row row = dgvDTC.CurrentRow.Tag as Row;

                    Annotation annotation = null;
                    if (row.LocalData.ContainsKey("Annotation"))
                        annotation = row.LocalData["Annotation"] as Annotation;

                    // The review comment button needs a populated Annotation entry that has
                    // AddReviewComments set.
                    if (annotation != null && annotation.IsPopulated == true)
                    {
                        if (annotation.AddReviewComments == true)
                        {
                            btnReviewComment.Enabled = true;
                        }
                    }

                    AddDelete addDelete = null;
                    if (row.LocalData.ContainsKey("AddDelete"))
                        addDelete = row.LocalData["AddDelete"] as AddDelete;

                    // Add and Delete are granted separately, so a row may allow one without the
                    // other.
                    if (addDelete != null && addDelete.IsPopulated == true)
                    {
                        if (addDelete.Add == true)
                        {
                            btnAddNew.Enabled = true;
                        }

                        if (addDelete.Delete == true)
                        {
                            btnDelete.Enabled = true;
                        }
                    }
                    
                    Move move = null;
                    if (row.LocalData.ContainsKey("Move"))
                        move = row.LocalData["Move"] as Move;

                    // Up, Down and Swap are each enabled only by their own flag on a populated
                    // Move entry.
                    if (move != null && move.IsPopulated == true)
                    {
                        if (move.Up == true)
                        {
                            btnUp.Enabled = true;
                        }

                        if (move.Down == true)
                        {
                            btnDown.Enabled = true;
                        }

                        if (move.Swap == true)
                        {
                            btnSwap.Enabled = true;
                        }
                    }

                    DTCInfo dTCInfo = null;
                    if (row.LocalData.ContainsKey("DTInfo"))
                        dTCInfo = row.LocalData["DTInfo"] as DTCInfo;

                    if (dTCInfo!= null && dTCInfo.IsPopulated == true)
                    {
                        // btnNM is enabled for any populated DTInfo, and its checked state mirrors
                        // IsNonMonetary.
                        btnNM.Enabled = true;
                        if (dTCInfo.IsNonMonetary == true)
                        {
                            btnNM.Checked = true;
                        }
                        else
                        {
                            btnNM.Checked = false;
                        }
                        
                        // The adjustment button opens if any of the three flags is set, and each
                        // submenu item follows its own flag. For example, PYA true with
                        // Revaluation and Intercompany false enables btnAdjustment and only the
                        // PYA item.
                        if(dTCInfo.PYA==true || dTCInfo.Revaluation==true || dTCInfo.Intercompany==true)
                        {
                            btnAdjustment.Enabled = true;
                            if (dTCInfo.PYA == true)
                            {
                                pyaToolStripMenuItem.Enabled = true;
                            }
                            
                            if(dTCInfo.Revaluation==true)
                            {
                                revaluationToolStripMenuItem.Enabled = true;
                            }

                            if (dTCInfo.Intercompany == true)
                            {
                                intercompanyToolStripMenuItem.Enabled = true;
                            }
                        }

                        if(dTCInfo.TaxStatus==true)
                        {
                            btnStatus.Enabled = true;
                        }

                        // btnRate is the parent; its two submenu items are enabled separately by
                        // RateChangeACY and RateChangeDCY.
                        if(dTCInfo.TaxRate==true)
                        {
                            btnRate.Enabled = true;
                            if (dTCInfo.RateChangeACY == true)
                            {
                                currentYearTaxRateToolStripMenuItem.Enabled = true;
                            }

                            if (dTCInfo.RateChangeDCY == true)
                            {                                
                                normalTaxRateToolStripMenuItem.Enabled = true;
                            }

                            // The tooltip is cleared when the normal rate item is enabled and set
                            // to an explanation when it is disabled; it is only touched when
                            // TaxRate is set.
                            normalTaxRateToolStripMenuItem.ToolTipText = normalTaxRateToolStripMenuItem.Enabled ? null : "Change in tax rate during current is disabled, as the item is disabled, or the item already has a change in tax rate after current year applied. Please roll back the item if you need to change the tax rate operation.";
                        }
                    }

                    // The cell-level data is looked up by the current cell's column index within
                    // the row.
                    var cellLocalData = row.GetCellLocalData(dgvDTC.CurrentCell.ColumnIndex);
                    if(cellLocalData.ContainsKey("DTFCAInfo"))
                    {
                        // btnFCA needs a populated DTFCAInfo on this particular cell.
                        DTFCAInfo dtFCAInfo = cellLocalData["DTFCAInfo"] as DTFCAInfo;
                        if (dtFCAInfo != null && dtFCAInfo.IsPopulated==true)
                        {
                            btnFCA.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvDTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // CheckGridButtons runs outside the try block; when it returns true, the click was
            // handled as one of the row's add, delete, up or down buttons and nothing else
            // happens. The button handlers are called with a null sender and empty event
            // arguments.
            if (CheckGridButtons(dgvDTC, e.RowIndex, () => { btnAddNew_Click(null, System.EventArgs.Empty); }, () => { btnDelete_Click(null, System.EventArgs.Empty); }, () => { btnUp_Click(null, System.EventArgs.Empty); }, () => { btnDown_Click(null, System.EventArgs.Empty); }) == true) return;

            try
            {
                // A null tag passes the cast and is skipped below; a Tag of another type throws
                // into the catch.
                CellTag cellTag = (CellTag)dgvDTC.CurrentCell.Tag;

                if (cellTag != null)
                {
                    if (cellTag.CellType == CellType.OpeningBalance)
                    {
                        // Opening balance cells open the DTC opening balance view for the current
                        // company, tax period and lock.
                        Program.MainTCForm.ShowDTCOB(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
                    }
                    else if(cellTag.CellType==CellType.Journal)
                    {
                        // Journal cells with no item ID do nothing.
                        if(cellTag.ItemID.HasValue)
                        {
                            // The editor gets the lock, company, calculation and item before
                            // Initialise, which is called before the dialog is shown.
                            DTCJournalEditor editor =
                            new DTCJournalEditor()
                            {
                                CurrentLockID = ThisLock.ID,
                                CurrentCompanyID = CurrentCompanyID,
                                CurrentCalculationID = ThisCalculation.ID,
                                CurrentItemID = cellTag.ItemID.Value
                            };
                            editor.Initialise();
                            editor.ShowDialog(this);

                            // This control and its listeners are refreshed after the journal
                            // dialog closes, whatever its result.
                            DoRefresh();
                            Program.DoRefresh(Identity);
                        }
                    }
                    else if (cellTag.CellType == CellType.ReviewComments)
                    {
                        Row row = dgvDTC.CurrentRow.Tag as Row;
                        // Review comment cells on rows with no calculation group are ignored.
                        if (row.CalculationGroup != null)
                        {
                            Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "DTC", row.CalculationGroup.Value, row.CalculationItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvDTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The handler works from the grid's CurrentCell rather than the event's row and
                // column indexes.
                DataGridViewCell currentCell = dgvDTC.CurrentCell;

                CellTag tag = (CellTag)currentCell.Tag;

                if (tag != null)
                {
                    // Closing CA/TB cells (Formula) on rows in the DTC_E group do not open the worksheet.
                    if (tag.CellType == CellType.Formula && (dgvDTC.Rows[currentCell.RowIndex].Tag as Row).CalculationGroupCode != "DTC_E")
                    {
                        // As in the mapping actions, a missing item ID falls back to 0.
                        long itemID = tag.ItemID.GetValueOrDefault(0L);

                        string closingType = string.Empty;
                        // Same closing type rule as UnmapItem_Click, so only ClosingCA, and
                        // ClosingTB outside FC mode, can find a mapping.
                        if (_showFC == true)
                        {
                            if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                            {
                                closingType = "FCCCA";
                            }
                        }
                        else
                        {
                            if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingCA")
                            {
                                closingType = "CCA";
                            }
                            else if (dgvDTC.Columns[currentCell.ColumnIndex].Name == "ClosingTB")
                            {
                                closingType = "CTB";
                            }
                        }

                        WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "DTC", closingType, itemID);

                        // Nothing opens unless a populated mapping exists for this cell.
                        if (mapping.IsPopulated)
                        {
                            // The worksheet cell is found by matching its ID to the mapping's
                            // WorksheetRow; FirstOrDefault returns the default value when nothing
                            // matches.
                            WorksheetCell sheetCell = ThisWorksheetCells.Where(wsc => wsc.ID == mapping.WorksheetRow).FirstOrDefault();

                            if (sheetCell.IsPopulated)
                            {
                                // The workbook opens at the mapped cell's SheetLocation for the
                                // current company, tax period and lock.
                                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, sheetCell.SheetLocation, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Lookup or navigation failures are reported rather than thrown out of the
                // double-click.
                Program.HandleError(ex);
            }
        }
        #endregion Private Event Handlers
    }
}
