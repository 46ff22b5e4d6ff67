/*
 * Handles the DISBS grid's context-menu items and its add, delete and move-up row buttons. The
 * menu items open related views through Program.MainTCForm, passing the current company, tax
 * period or tax-year range, and this control's lock ID. The row buttons decide from the cell's
 * CellTag and the row's LocalData whether the target is an income allocation split item or an
 * ordinary item. They then post to the matching DISBS server endpoint with the current view ID and
 * LockInfo, and refresh the grid. Exceptions in each handler go to Program.HandleError at medium
 * severity, except the delete confirmation, which runs outside any try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Syroot.KnownFolders;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.OData;
using RenveFen.Data.OData.RenveFen14;
using RenveFen.Data.MD;
using RenveFen.Utilities;
using RenveFen.Helpers;
using System.Net.Http;
using Newtonsoft.Json;
using RenveFen.Data.SP;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;
using Serilog.Sinks.SignalR.Extension.Hubs;
using RenveFen.Helpers.Extensions;
using Serilog;
using DevExpress.XtraRichEdit;
using MoreLinq;
using DevExpress.XtraSpreadsheet.API.Native;
using Serilog.Events;
using RenveFen.Helpers.Comments;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        #region Public Events

        /// <summary>
        /// Opens the journal for the current company and tax period under this control's lock; any
        /// exception is reported instead of escaping the click handler.
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same pattern as the journal item, opening the trial balance for the same company, period
        /// and lock.
        /// </summary>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same pattern, opening the workbook view.
        /// </summary>
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same pattern, opening the deferred tax view through ShowDDT.
        /// </summary>
        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Group views take the company's groups and a date range instead of a tax period ID: from
        /// the tax year's start to the current tax period's end, both with the time part dropped.
        /// </summary>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups,
                    ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same group arguments as the group deferred tax item, opening the group DISBS view.
        /// </summary>
        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups,
                    ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same group arguments again, opening the group ITL view.
        /// </summary>
        private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupITL(CurrentCompanyID, ThisCompanyGroups,
                    ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Adds an item beside the current cell's row, only when that cell's tag is a CellTag with
        /// an ItemID; any other cell does nothing.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag currentCellTag = (CellTag)dgvDISBS.CurrentCell.Tag;
                if (currentCellTag != null && currentCellTag.ItemID.HasValue)
                {
                    Row row = dgvDISBS.CurrentRow.Tag as Row;

                    bool isIncomeAllocationSplit = false;
                    // A COGSHeader cell always selects the split path; for any other cell, the
                    // row's LocalData decides.
                    if (currentCellTag.CellType == CellType.COGSHeader)
                    {
                        isIncomeAllocationSplit = true;
                    }
                    else
                    {
                        CalculationGroup itemCalcGroup = null;
                        CalculationItem itemCalcItem = null;

                        // Each lookup is guarded by ContainsKey and an as-cast, so a missing key
                        // or an object of another type leaves the variable null, which fails the
                        // test below and selects the ordinary item path.
                        if (row.LocalData.ContainsKey(LocalDataKeys.CalculationGroup.ToString()))
                        {
                            itemCalcGroup = row.LocalData[LocalDataKeys.CalculationGroup.ToString()] as CalculationGroup;
                        }

                        if (row.LocalData.ContainsKey(LocalDataKeys.CalculationItem.ToString()))
                        {
                            itemCalcItem = row.LocalData[LocalDataKeys.CalculationItem.ToString()] as CalculationItem;
                        }

                        // The split case needs both objects populated, group code "DISBS_A" and
                        // group sequence 1; for example, a "DISBS_A" group with Sequence 2 falls
                        // through to AddItem.
                        if (itemCalcGroup != null && itemCalcGroup.IsPopulated
                            && itemCalcItem != null && itemCalcItem.IsPopulated
                            && itemCalcGroup.Code == "DISBS_A" && itemCalcGroup.Sequence == 1)
                        {
                            isIncomeAllocationSplit = true;
                        }
                    }

                    if (isIncomeAllocationSplit)
                    {
                        int itemCalcGroupID = row.CalculationGroup.Value;
                        // The prompt starts empty, so leaving it blank or cancelling gives an
                        // empty string and the method returns before any server call or refresh.
                        string newSplitItemTitle = XtraInputBox.Show(this, "Please enter a title for the new split item:", "Add income split item", string.Empty);

                        if (string.IsNullOrEmpty(newSplitItemTitle))
                        { return; }

                        // The split request identifies its target only by view ID and title;
                        // unlike AddItem below, it sends no calculation group ID.
                        Helpers.Utils.ServerPostCall<string>("DISBS/AddSplitItem", new Dictionary<string, object> {
                                { "ViewId", ThisCalcOptions.CurrentViewId }
                                , { "ItemTitle", newSplitItemTitle }
                                , { "LockInfo", LockInfo }
                        });
                    }
                    else
                    {
                        int itemCalcGroupID = row.CalculationGroup.Value;
                        string newItemTitle = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);

                        if (string.IsNullOrEmpty(newItemTitle))
                        { return; }

                        // AddItem sends the row's calculation group ID so the new item is created
                        // in the same group as the selected row.
                        Helpers.Utils.ServerPostCall<string>("DISBS/AddItem", new Dictionary<string, object> {
                                { "ViewId", ThisCalcOptions.CurrentViewId }
                                , { "CalculationGroupID", itemCalcGroupID }
                                , { "ItemTitle", newItemTitle }
                                , { "LockInfo", LockInfo }
                        });
                    }

                    // This control is refreshed first, then Program is asked to refresh by this
                    // control's Identity.
                    DoRefresh();
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Deletes every distinct tagged cell in the selection after a Yes/No confirmation;
        /// answering No leaves everything unchanged.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (XtraMessageBox.Show("Delete selected item(s)?", "Delete Item(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            { return; }

            DataGridViewSelectedCellCollection cellCollection = dgvDISBS.SelectedCells;

            // Build a dictionary mapping cell tags to rows first,
            // 'cos as soon as you delete an item it can mess
            // up cell selection indexes etc.

            Dictionary<CellTag, Row> selectedCells = new Dictionary<CellTag, Row>();
            // Each cell has its own try with an empty catch, so a cell that is not a text box
            // cell, or whose tag is not a CellTag, is skipped silently instead of stopping the
            // collection.
            foreach (object selectedCell in cellCollection)
            {
                try
                {
                    DataGridViewTextBoxCell cell = (DataGridViewTextBoxCell)selectedCell;
                    if (cell.Tag != null)
                    {
                        CellTag tag = cell.Tag as CellTag;
                        // A tag already gathered, such as two selected cells that share one tag,
                        // is skipped so its item is deleted only once.
                        if (selectedCells.Keys.Contains(tag)) { continue; }
                        Row row = dgvDISBS.Rows[cell.RowIndex].Tag as Row;
                        selectedCells.Add(tag, row);
                    }
                }
                catch
                { }
            }

            // Now loop through the tags and delete away...

            try
            {
                // A single try wraps the whole loop, so the first failed server call stops the
                // remaining deletions and is reported once.
                foreach (KeyValuePair<CellTag, Row> kvp in selectedCells)
                {
                    CellTag tag = kvp.Key;
                    if (tag != null && tag.ItemID.HasValue)
                    {
                        Row row = kvp.Value;

                        // Same split-item test as in btnAddNew_Click, applied to the row gathered
                        // for this tag.
                        bool isIncomeAllocationSplit = false;
                        if (tag.CellType == CellType.COGSHeader)
                        {
                            isIncomeAllocationSplit = true;
                        }
                        else
                        {
                            CalculationGroup itemCalcGroup = null;
                            CalculationItem itemCalcItem = null;

                            if (row.LocalData.ContainsKey(LocalDataKeys.CalculationGroup.ToString()))
                            {
                                itemCalcGroup = row.LocalData[LocalDataKeys.CalculationGroup.ToString()] as CalculationGroup;
                            }

                            if (row.LocalData.ContainsKey(LocalDataKeys.CalculationItem.ToString()))
                            {
                                itemCalcItem = row.LocalData[LocalDataKeys.CalculationItem.ToString()] as CalculationItem;
                            }

                            if (itemCalcGroup != null && itemCalcGroup.IsPopulated
                                && itemCalcItem != null && itemCalcItem.IsPopulated
                                && itemCalcGroup.Code == "DISBS_A" && itemCalcGroup.Sequence == 1)
                            {
                                isIncomeAllocationSplit = true;
                            }
                        }

                        if (isIncomeAllocationSplit)
                        {
                            // Split items go to DeleteSplitItem under the DISBSSplitItemID key,
                            // and ordinary items go to DeleteItem under DISBSItemID; both send the
                            // ItemID cast to int.
                            Helpers.Utils.ServerPostCall<string>("DISBS/DeleteSplitItem", new Dictionary<string, object> {
                                    { "ViewId", ThisCalcOptions.CurrentViewId }
                                    , { "DISBSSplitItemID", (int)tag.ItemID.Value }
                                    , { "LockInfo", LockInfo }
                            });
                        }
                        else
                        {
                            Helpers.Utils.ServerPostCall<string>("DISBS/DeleteItem", new Dictionary<string, object> {
                                    { "ViewId", ThisCalcOptions.CurrentViewId }
                                    , { "DISBSItemID", (int)tag.ItemID.Value }
                                    , { "LockInfo", LockInfo }
                            });
                        }
                    }

                    // Comment row IDs are read from the row gathered above with this tag, not
                    // from the grid's current selection. A row with no calculation item gives 0
                    // through GetValueOrDefault.
                    var calcItemRow = kvp.Value;
                    // This step sits outside the ItemID check, so comments are cleared for every
                    // gathered entry, including tags without an ItemID.
                    if (calcItemRow != null)
                    {
                        CommentsController.DeleteCommentsByCalcItemRowId(this.CalculationID, this.CurrentCalculationType.ToString(), (int)calcItemRow.CalculationItem.GetValueOrDefault());
                    }
                    // The comment address table is rebuilt from the grid after each comment
                    // deletion.
                    CommentsController.RebuildAddressTable(dgvDISBS, Grid);

                    // Both refreshes run once per gathered entry, so three selected items mean
                    // three refresh pairs; later entries still use the rows collected before the
                    // first refresh.
                    DoRefresh();
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

        }

        /// <summary>
        /// Moves the current cell's item up through the server and refreshes only this control, not
        /// Program. A cell with a null tag does nothing, and a tag without an ItemID fails at
        /// .Value and is passed to HandleError.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvDISBS.CurrentCell.Tag != null)
                {
                    CellTag tag = (CellTag)dgvDISBS.CurrentCell.Tag;
                    Helpers.Utils.ServerPostCall<string>("DISBS/MoveItemUp", new Dictionary<string, object> {
                            { "ViewId", ThisCalcOptions.CurrentViewId }
                            , { "DISBSItemID", (int)tag.ItemID.Value }
                            , { "LockInfo", LockInfo }
                    });

                    DoRefresh();
                };
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

	}

}
