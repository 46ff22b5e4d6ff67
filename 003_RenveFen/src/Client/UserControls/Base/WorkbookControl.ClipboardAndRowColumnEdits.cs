/*
 * Keeps the workbook view's derived state in step with edits: highlight rebuilding, mapping lookup
 * and grouping cell references. The same code overrides row and column insert and delete, passes
 * clipboard commands through, selects comment cells and handles the control's load, create and
 * close. Every insert and delete holds the view lock, runs through the command manager, and in
 * finally releases the lock and rebuilds highlights; the insert handlers and the column delete
 * also refresh groupings there. Deleting a range that holds RenveFen cells first asks the user
 * through RemoveRenveFenSensitiveCells. It then cleans up grouping and mapping records, mappings
 * also on the server, and offers to save and refresh the calculation.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using RenveFen.Data.CalcOptions;
using RenveFen.Framework;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Undo;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        public void LocalRefreshMappingCellList()
        {
            // While _suspendHighlights is set nothing is rebuilt; otherwise the highlight
            // dictionaries are emptied, refilled by AddNewHighlights and then drawn, in that
            // order.
            if(_suspendHighlights) return;
            ClearHighlights();
            AddNewHighlights();
            DrawWorkBookGraphicHighlights();
        }

        /// <summary>
        /// True when a row in column A of the mapping sheet refers to cellAddress. Rows holding
        /// EMPTY or a REF! reference are skipped. The stored formula loses =, _ and quotes, and the
        /// address loses quotes and $, before an exact comparison; e.g. 'Sheet1'!$A$1 matches
        /// =Sheet1!A1.
        /// </summary>
        public bool MappingCellsReference(string cellAddress)
        {
            IRange qryMapping = WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook).UsedRange;
            for (var r = 0; r < qryMapping.RowCount; r++)
            {
                string tempReport = qryMapping.Rows[r, 0].Formula;
                if (tempReport != "EMPTY" && !tempReport.Contains("REF!"))
                {
                    if (tempReport.Replace("=", "").Replace("_", "").Replace("'", "")
                            .Equals(cellAddress.Replace("'", "").Replace("$", "")))
                    {
                        return true;
                    }
                }

            }

            return false;
        }

        //Override deletes
        private void NewDeleteCol_Click(object sender, EventArgs e)
        {
            // The view lock is held for the whole delete, and finally releases it, refreshes
            // groupings and redraws highlights, also when the user declines.
            wbMain.GetLock();
            try
            {
                //check if we have actuals, if so pop up the warning
                if (WorkbookUtils.DoesCellTypesContainRenveFenCells((GetRenveFenCellTypesInRange(wbMain.RangeSelection))) == true)
                {
                    //show the prompt if they click continue then continue with the delete
                    if (RemoveRenveFenSensitiveCells(wbMain.RangeSelection,
                            WorkbookUtils.RenveFenWorksheetCellTypes
                                .NonMappableCells) == false)
                    {
                        // The user declined, so nothing is deleted; the finally block still runs.
                        return;
                    }
                    else
                    {
                        // The workbook is flagged modified, and the flag reported, as soon as the
                        // user agrees to remove RenveFen cells.
                        wbMain.ActiveWorkbook.IsModified = true;
                        UpdateWorkbookModifiedFlag(true);
                    }

                    // The delete goes through the command manager. Grouping and mapping records
                    // that pointed at the removed cells are then cleaned up, mappings also on the
                    // server under LockInfo, and highlights are rebuilt before the save prompt.
                    Command deleteCols = wbMain.ActiveCommandManager.CreateCommandDelete(wbMain.RangeSelection);
                    wbMain.ActiveCommandManager.Execute(deleteCols);
                    SpreadsheetHelper.CleanupGroupingList(wbMain.ActiveWorkbook, _thisGroupings);
                    SpreadsheetHelper.CleanUpMappingsAndDeleteFromServer(wbMain.ActiveWorkbook, CalculationID, LockInfo);
                    LocalRefreshMappingCellList();
                    if (DevExpress.XtraEditors.XtraMessageBox.Show(this,
                            "Save and Update?\n\nCalculations have been affected.\n\nDo you want to save your workbook now and update any affected calculations?\n",
                            "Save and Update:", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button3) ==
                        DialogResult.Yes)
                    {
                        // Yes saves and refreshes the calculation; No leaves the workbook modified
                        // but unsaved.
                        SaveAndUpdateValues();
                        Program.DoCalculationRefresh(CalculationType, CalculationID);
                    }
                    return;
                }
                else
                {
                    // A selection with no RenveFen cells is deleted directly, with no prompt and
                    // no cleanup.
                    Command deleteCols = wbMain.ActiveCommandManager.CreateCommandDelete(wbMain.RangeSelection);
                    wbMain.ActiveCommandManager.Execute(deleteCols);
                }
                
            }
            finally
            {
                UpdateGroupingsList();
                wbMain.ReleaseLock();
                LocalRefreshMappingCellList();
            }
        }

        private void NewDeleteRow_Click(object sender, EventArgs e)
        {
            wbMain.GetLock();
            try
            {
                //check if we have actuals, if so pop up the warning
                if (WorkbookUtils.DoesCellTypesContainRenveFenCells((GetRenveFenCellTypesInRange(wbMain.RangeSelection))) == true)
                {
                    //show the prompt if they click continue then continue with the delete
                    if (RemoveRenveFenSensitiveCells(wbMain.RangeSelection,
                            WorkbookUtils.RenveFenWorksheetCellTypes
                                .NonMappableCells) == false)
                    {
                        return;
                    }
                    else
                    {
                        wbMain.ActiveWorkbook.IsModified = true;
                        UpdateWorkbookModifiedFlag(true);
                    }

                    Command deleteRows = wbMain.ActiveCommandManager.CreateCommandDelete(wbMain.RangeSelection);
                    wbMain.ActiveCommandManager.Execute(deleteRows);
                    SpreadsheetHelper.CleanupGroupingList(wbMain.ActiveWorkbook, _thisGroupings);
                    SpreadsheetHelper.CleanUpMappingsAndDeleteFromServer(wbMain.ActiveWorkbook, CalculationID, LockInfo);
                    LocalRefreshMappingCellList();

                    if (DevExpress.XtraEditors.XtraMessageBox.Show(this,
                            "Save and Update?\n\nCalculations have been affected.\n\nDo you want to save your workbook now and update any affected calculations?\n",
                            "Save and Update:", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button3) ==
                        DialogResult.Yes)
                    {
                        // Yes saves this workbook through WorkbookManager, then refreshes the
                        // calculation.
                        WorkbookManager.SaveSingleWorkbook(this);
                        Program.DoCalculationRefresh(CalculationType, CalculationID);
                    }
                }
                else
                {
                    Command deleteRows = wbMain.ActiveCommandManager.CreateCommandDelete(wbMain.RangeSelection);
                    wbMain.ActiveCommandManager.Execute(deleteRows);
                }

                // Unlike the column delete, this is skipped when the user cancels and after an
                // exception, since it sits inside try rather than finally.
                UpdateGroupingsList();
            }
            catch
            {
                // Any exception during the delete is shown in a plain message box; the lock is
                // still released and highlights redrawn.
                MessageBox.Show("Error trying to delete row.", "Error:", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            finally
            {
                wbMain.ReleaseLock();
                LocalRefreshMappingCellList();
            }
        }

        //Override inserts
        private void NewInsertCol_Click(object sender, EventArgs e)
        {
            wbMain.GetLock();
            try
            {
                // Inserts need no RenveFen check; groupings and highlights are refreshed
                // afterwards because inserted rows or columns shift the cells they refer to.
                Command insertCols = wbMain.ActiveCommandManager.CreateCommandInsert(wbMain.RangeSelection);
                wbMain.ActiveCommandManager.Execute(insertCols);

            }
            finally
            {
                UpdateGroupingsList();
                wbMain.ReleaseLock();
                LocalRefreshMappingCellList();
            }
        }

        private void NewInsertRow_Click(object sender, EventArgs e)
        {
            wbMain.GetLock();
            try
            {
                Command insertRows = wbMain.ActiveCommandManager.CreateCommandInsert(wbMain.RangeSelection);
                wbMain.ActiveCommandManager.Execute(insertRows);
            }
            finally
            {
                UpdateGroupingsList();
                wbMain.ReleaseLock();
                LocalRefreshMappingCellList();
            }
        }

        public void UpdateGroupingsList()
        {
            // Runs as an UndoIgnoringGenericCommand through the view's command manager. It copies
            // each grouping's current OBCell and CBCell references from the grouping sheet back
            // into _thisGroupings, so they follow cells that an insert or delete moved.
            wbMain.ActiveCommandManager.Execute(new UndoIgnoringGenericCommand(wbMain.ActiveWorkbook, () =>
            {
                // With no groupings in memory the grouping sheet is neither read nor unprotected.
                if(_thisGroupings.Count == 0) 
                    return;

                var currentGroupingsWorksheet = WorkbookUtils.GetGroupingWorksheet(wbMain.ActiveWorkbook);
                // Whether the sheet was protected is remembered, so protection is put back only in
                // that case.
                var isSheetProtected = WorkbookUtils.UnprotectSheet(currentGroupingsWorksheet);

                IRange qryGroupings = currentGroupingsWorksheet.UsedRange;
                // A used range of exactly one cell, which is what an empty sheet reports, is
                // treated as having no grouping rows.
                if (qryGroupings.RowCount != 1 || qryGroupings.ColumnCount != 1)
                {
                    foreach (IRange row in qryGroupings.Rows)
                    {
                        //Iterate all existing groupings and update their obcell and cbcell
                        if (row.Cells[0, 0].Value == null)
                            continue;

                        // Rows are matched by exact grouping name in column A, and columns B and C
                        // give the references with = stripped. A row with an empty name is
                        // skipped, and a name with no matching grouping changes nothing.
                        string groupingName = row.Cells[0, 0].Value.ToString();
                        foreach (var grouping in _thisGroupings)
                        {
                            if (groupingName != grouping.GroupingName)
                                continue;
                            grouping.OBCell = row.Cells[0, 1].Formula.Replace("=", "");
                            grouping.CBCell = row.Cells[0, 2].Formula.Replace("=", "");
                        }
                    }
                }

                if (isSheetProtected)
                {
                    WorkbookUtils.ProtectSheet(currentGroupingsWorksheet);
                }
            }));
        }

        public void ClipboardCut()
        {
            wbMain.Cut();
        }

        public void ClipboardCopy()
        {
            wbMain.Copy();
        }

        public void ClipboardPaste()
        {
            wbMain.Paste();
        }

        public void SelectCellByName(string cellName)
        {
            wbMain.GetLock();
            try
            {
                // cellName is looked up with an exact, case-sensitive match in column A of the
                // comment sheet. Column B holds a formula such as ='Tax Calc'!B5, which splits
                // into sheet Tax Calc and cell B5.
                IRange qryComt = WorkbookUtils.GetCommentWorkSheet(wbMain.ActiveWorkbook).UsedRange;
                for (var r = 0; r < qryComt.RowCount; r++)
                {
                    if (qryComt[r, 0].Value != null && qryComt[r, 0].Value.ToString() == cellName)
                    {
                        string[] splitCell = qryComt[r, 1].Formula.ToString().Replace("=", "").Trim().Split('!');
                        var sheet = wbMain.ActiveWorkbook.Sheets[splitCell[0].Replace("'", "")];
                        if (sheet != null)
                        {
                            // The cell is taken from ActiveWorksheet, so this relies on the
                            // sheet's Select making that sheet active.
                            sheet.Select();
                            wbMain.ActiveWorksheet.Cells[splitCell[1]].Select();
                            return;
                        }
                        // A matching name whose sheet no longer exists ends the search without
                        // selecting anything.
                        break;
                    }
                }
            }
            finally
            {
                wbMain.ReleaseLock();
            }
        }

        /// <summary>
        /// Closes the connection for the comments components (MUST BE CALLED IN Form's ON_CLOSE METHOD!)
        /// </summary>
        public override void OnClose()
        {
            try
            {
                // A flash task that has not been cancelled is cancelled through its token before
                // the control is unregistered.
                if (_highlightFlashTask != null && !_highlightFlashTask.IsCanceled)
                {
                    _highlightFlashCancelToken.Cancel();
                }

                // The control unregisters from comments and from WorkbookManager and drops its
                // settings event handler, so the closed control no longer receives that event. An
                // exception in any of these steps skips the rest, base.OnClose included, and is
                // reported.
                CommentsController.UnRegisterWorkbook(CalculationID, this);
                WorkbookManager.UnregisterWorkbook(this);

                RenveFenUserSettings.CurrentSettings.DisplayCommentsInTooltipsOptionChanged -=
                    CurrentSettings_DisplayCommentsInTooltipsOptionChanged;

                base.OnClose();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        protected override void OnCreateControl()
        {
            try
            {
                base.OnCreateControl();
                // Nothing runs in the designer. Otherwise a read-only workbook is announced once,
                // when the control is first created.
                if (DesignMode) return;

                //Show Not Editable Message
                if (!_editable)
                {
                    XtraMessageBox.Show(this,
                        "Please note that this workbook will not allow saving changes, as the calculation is not editable.",
                        "Workbook Not Editable", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // In the designer base.OnLoad is not called either, so the Load event is not raised
            // there.
            if (DesignMode) return;
            try
            {
                base.OnLoad(e);
                ToggleRefreshVisibility(true);
                // LockInfo is set to the company scope with the current company id before
                // FormSetup and DoRefresh run.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyId;
                FormSetup();
                DoRefresh(); //Worksheets
                // Context menu entries are added first; the workbook then registers with the
                // comments controller for this calculation and its options, and comment anchors
                // are checked last.
                AddContextMenuItems(); //Add Comments
                CommentsController.RegisterWorkbook(CalculationID, ThisCalcOptions, this);
                CheckCommentAnchors();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }
    }
}
