/*
 * Drives the mapping and grouping navigation menus, keeps the formatting toolbar in step with the
 * selection, and draws cell highlights for balances, mapped cells and comments. The two menu
 * handlers open a selector dialog and then, while holding the workbook set lock, switch to the
 * chosen worksheet and select the chosen cell. Selection, key-up and click events all pass the
 * current selection to CheckToolbar. AddNewHighlights reads the grouping, mapping and comment
 * worksheets row by row, turns each stored formula into a cell and passes it to AddHighlight,
 * restoring the workbook's modified flag when it finishes. Each method records exceptions on a
 * trace context and rethrows them, while the inner catches report errors through
 * Program.HandleError.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Data;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations;
using AutoMapper;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.Components;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using WorkbookView = SpreadsheetGear.Windows.Forms.WorkbookView;

// ReSharper disable RedundantArgumentDefaultValue

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {

        #region Event Handlers

        /// <summary>
        /// The try block is empty, so this handler only opens and closes a trace context.
        /// </summary>
        private void updateMappedValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
            }
            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        private void listMappableCellsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
                try
                {
                    // NavigateOnly is set, so the dialog only picks a cell to jump to and its
                    // result is used for navigation alone.
                    var sel = new MappingSelector
                    {
                        Text = @"Mappable Cells",
                        CurrentCompanyID = CurrentCompanyId,
                        CurrentCalculationType = CalculationType,
                        CurrentCalculationID = CalculationID,
                        CurrentMappings = ThisWorksheetMappings,
                        WorkbookCalcID = ThisCalculation.ID,
                        NavigateOnly = true
                    };
                    // Cancelling the dialog returns before the lock is taken, so the active sheet
                    // and selection stay as they were.
                    if (sel.ShowDialog(this) != DialogResult.OK)
                        return;

                    // Changing the active worksheet and the selection happens under the workbook
                    // set lock; the finally block releases it even if GetCell or Select throws.
                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        // An empty SheetLocation means the chosen entry has no cell to go to, so
                        // nothing is selected and no lookup warning is shown.
                        if (sel.SelectedCell.SheetLocation.Length > 0)
                        {
                            var wsOutput = WorkbookUtils.GetCell(wbMain.ActiveWorkbook, sel.SelectedCell.SheetLocation);
                            wbMain.ActiveWorksheet = wsOutput.Worksheet;
                            wsOutput.Select();

                            // Lookup metadata is pipe-separated as lookup|sheet|key|status. For
                            // example, "lookup|Data|Cash|Missing" gives sheet Data, key Cash and
                            // status Missing. Contains is used rather than a prefix test. If there
                            // are fewer than four parts, the indexing throws and the inner catch
                            // passes the error to Program.HandleError.
                            if (sel.SelectedCell.Metadata.Contains("lookup|"))
                            {
                                var parts = sel.SelectedCell.Metadata.Split('|');
                                var sheet = parts[1];
                                var key = parts[2];
                                var status = parts[3];

                                // Any status other than the exact, case-sensitive "Located" raises
                                // the warning. The cell has already been selected by then, so the
                                // user sees where the lookup points.
                                if (status != "Located")
                                {
                                    MessageBox.Show(
                                        $@"The selected Lookup Key: '{key}' on datasheet [{sheet}] was not found.",
                                        @"Key not found:",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                                }
                            }
                        }
                    }
                    finally
                    {
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported to the user and not rethrown, so the outer catch only
                    // sees exceptions raised by Program.HandleError itself.
                    Program.HandleError(ex);
                }

            }

            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        private void showBalanceGroupingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
                try
                {
                    // The dialog gets this control's _thisGroupings and returns the address of the
                    // balance cell the user picked.
                    var sel = new WorkbookGroupingSelector {Groupings = _thisGroupings};

                    if (sel.ShowDialog(this) != DialogResult.OK)
                        return;

                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        // Follows the same lock-then-select pattern as the mappable-cells handler,
                        // with the address taken directly from the grouping dialog.
                        var wsOutput = WorkbookUtils.GetCell(wbMain.ActiveWorkbook, sel.SelectedCellAddress);
                        wbMain.ActiveWorksheet = wsOutput.Worksheet;
                        wsOutput.Select();
                    }
                    finally
                    {
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }

            }

            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        /// <summary>
        /// Selection changed event handler.
        /// Shows the number of values in the selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wbMain_RangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
                // Skips all workbook access while the control is in the designer.
                if (DesignMode) return;

                try
                {
                    // Refreshes attachment availability, toolbar toggles and the numeric operation
                    // display, redraws highlights, and then syncs the comment list.
                    // HighlightCommentRecord does nothing itself when more than one cell is
                    // selected.
                    CanInsertAttachmentAtActiveCell();

                    CheckToolbar(e.RangeSelection);

                    SetNumOp(e.RangeSelection);

                    DrawWorkBookGraphicHighlights();

                    HighlightCommentRecord();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }

            }

            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }


        #endregion

        #region Control Events

        /// <summary>
        /// Copies the formatting of the given range onto the toolbar toggles and the font boxes. It
        /// also shows the column insert/delete items only when whole columns are selected, and the
        /// row insert/delete and freeze-panel items only when whole rows are selected. Each menu
        /// item is null-checked because it may not have been created.
        /// </summary>
        private void CheckToolbar(IRange range)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
                tscMain.SuspendLayout();

                btnBold.Checked = range.Font.Bold;
                btnItalic.Checked = range.Font.Italic;
                // Any underline style other than None turns the Underline button on.
                btnUnderline.Checked = range.Font.Underline != UnderlineStyle.None;

                btnMerge.Checked = range.MergeCells;

                btnLeft.Checked = range.HorizontalAlignment ==
                                  HAlign.Left;
                                  
                btnCentre.Checked = range.HorizontalAlignment ==
                                    HAlign.Center;
                btnRight.Checked = range.HorizontalAlignment ==
                                   HAlign.Right;

                // The font size is written as text into the size box, and the font name is set as
                // the selected item of the font list.
                tscFontSize.Text = Convert.ToString(range.Font.Size);
                tscFont.SelectedItem = range.Font.Name;

                if (_newDeleteCol != null) _newDeleteCol.Visible = range.IsEntireColumns;
                if (_newInsertCol != null) _newInsertCol.Visible = range.IsEntireColumns;
                if (_newDelete != null) _newDelete.Visible = range.IsEntireRows;
                if (_newInsert != null) _newInsert.Visible = range.IsEntireRows;
                if (_freezePanelContextMenuItem != null) _freezePanelContextMenuItem.Visible = range.IsEntireRows;

                tscMain.ResumeLayout();
            }
            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        private void wbMain_KeyUp(object sender, KeyEventArgs e)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
                if (DesignMode)
                    return;

                try
                {
                    // The selection is read under the workbook set lock. Highlights are redrawn in
                    // the finally block after the lock is released, so they refresh even if
                    // CheckToolbar fails.
                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        var range = wbMain.RangeSelection;
                        CheckToolbar(range);
                    }
                    finally
                    {
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                        DrawWorkBookGraphicHighlights();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        private void wbMain_Click(object sender, EventArgs e)
        {
            using var traceContext = logger.TraceMethod();
            try
            {
                if (DesignMode)
                    return;

                try
                {
                    // Same as the key-up handler, except that highlights are not redrawn.
                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        var range = wbMain.RangeSelection;
                        CheckToolbar(range);
                    }
                    finally
                    {
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// The cursor is reset to Default after the inner try, which swallows every exception, so
        /// the wait cursor is cleared even when drawing fails.
        /// </summary>
        public void AddNewHighlights()//This method goes through the worksheets in a workbook displays graphical highlights according to what the Cell holds
        {
            using var traceContext = logger.TraceMethod(traceLevel: 1);
            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    // The modified flag is saved before any work and restored in the finally
                    // block, so drawing highlights does not by itself leave the workbook marked as
                    // unsaved.
                    var dirty = wbMain.ActiveWorkbook.IsModified;

                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        var wb = wbMain.ActiveWorkbook;// Current Workbook

                        // for OB and CB's in the grouping worksheet
                        var groupingWs = WorkbookUtils.GetGroupingWorksheet(wbMain.ActiveWorkbook).UsedRange;

                        // Grouping rows hold the name in column 0 and the opening and closing
                        // balance formulas in columns 1 and 2. Apostrophes are removed from the
                        // name. A cell reading "EMPTY" or a formula containing "REF!" is skipped.
                        // For example, "=Sheet1!$B$5" becomes "Sheet1!$B$5" before GetCell;
                        // Replace removes every '=', not only the leading one.
                        for (var i = 0; i < groupingWs.RowCount; i++)
                        {
                            var groupName = groupingWs.Rows[i, 0].Text.Replace(@"'", "");
                            var obF = groupingWs.Rows[i, 1].Formula;
                            var cbF = groupingWs.Rows[i, 2].Formula;

                            if (obF != "EMPTY" && !obF.Contains("REF!"))
                            {
                                var obCel = WorkbookUtils.GetCell(wb, obF.Replace(@"=", ""));
                                if (obCel != null)
                                {
                                    // Opening and closing balances both use OBState. The two calls
                                    // differ only in which boolean slot is true and in the
                                    // "/Opening Balance" or "/Closing Balance" suffix on the text.
                                    AddHighlight(obCel, RenveFen.Client.Helpers.Objects.CellState.OBState,
                                        groupName + "/Opening Balance\n",false,true,false,false,false,false,false, GetMappedCellCounts(obCel));
                                }
                            }

                            if (cbF != "EMPTY" && !cbF.Contains("REF!"))
                            {
                                var cbCel = WorkbookUtils.GetCell(wb, cbF.Replace(@"=", ""));
                                if (cbCel != null)
                                {
                                    AddHighlight(cbCel, RenveFen.Client.Helpers.Objects.CellState.OBState,
                                        groupName + "/Closing Balance\n", false, false, true,false,false,false,false, GetMappedCellCounts(cbCel));
                                }
                            }
                        }

                        // for mapping
                        var mappingWS = WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook).UsedRange;

                        for (var i = 0; i < mappingWS.RowCount; i++)
                        {
                            // Mapping rows hold the account formula in column 0 and the
                            // description in column 1. Rows whose formula contains "REF" anywhere
                            // are skipped, which is a wider test than the "REF!" check used for
                            // groupings.
                            var accStr = mappingWS.Rows[i, 0].Formula;
                            var accDesc = mappingWS.Rows[i, 1].Text;
                            var isSumIf = false;

                            if (accStr == @"EMPTY" || accStr.Contains(@"REF")) continue;
                            // A SUMIF formula points into a datasheet. The description gains the
                            // lookup column and key, for example "Cash, Lookup[Account = Total]"
                            // when the key is empty. The formula is then resolved to the linked
                            // cell's address, and an empty result is skipped below.
                            if (accStr.Contains(@"SUMIF"))
                            {
                                var sumIfparts = new SumIfFormulaParts(accStr);
                                var key = sumIfparts.KeyToLookup;
                                if (key.Length == 0)
                                {
                                    // Default record lookups to use the Total row
                                    key = "Total";
                                }

                                accDesc = accDesc + ", Lookup[" + sumIfparts.ValueLookupColumnName + " = " + key + "]";

                                accStr = WorkbookUtils.LookupLinkedCellFromDatasheet(accStr, wbMain.ActiveWorkbook);
                                isSumIf = true;
                            }

                            if (accStr.Length == 0) continue;
                            var accCel = WorkbookUtils.GetCell(wb, accStr.Replace(@"=", ""));
                            if (accCel != null)
                            {
                                // The isSumIf flag is passed to AddHighlight so that lookup-based
                                // mapped cells are marked differently from direct ones.
                                AddHighlight(accCel, RenveFen.Client.Helpers.Objects.CellState.MarkedState, accDesc + "\n",true, false, false, false, isSumIf,false,false, GetMappedCellCounts(accCel));
                            }
                        }

                        // for comments
                        var commentWS = WorkbookUtils.GetCommentWorkSheet(wbMain.ActiveWorkbook).UsedRange;

                        // Comments are fetched once for the whole calculation and then filtered
                        // per row by ItemName matching the text in column 0.
                        var commentItemDtos = CommentsController.GetCommentsForWorkbook(CalculationID);


                        for (var i = 0; i < commentWS.RowCount; i++)
                        {
                            var linkName = commentWS.Rows[i, 0].Text;
                            var linkCellStr = commentWS.Rows[i, 1].Formula;

                            // Comment rows hold the link name in column 0 and the linked cell
                            // formula in column 1. Empty, "EMPTY" and REF-containing formulas are
                            // skipped.
                            if (linkCellStr == @"EMPTY" || linkCellStr.Contains(@"REF") || linkCellStr.Length == 0)
                                continue;
                            var linkcel = WorkbookUtils.GetCell(wb, linkCellStr.Replace(@"=", ""));
                            var linkCellCommentItems = commentItemDtos.Where(c => c.ItemName == linkName).ToList();
                            var accDesc = "";
                            // allValidated starts true, so a linked cell with no comments counts
                            // as validated; a single unvalidated comment makes it false.
                            // hasListItems becomes true if any comment has checklist items.
                            var allValidated = true;
                            var hasListItems = false;
                            foreach (var commentItemDto in linkCellCommentItems)
                            {
                                var listItemPresent = false;
                                // Tooltip text is only built when the user setting is on. The
                                // validation and checklist flags are worked out either way, so the
                                // highlight state does not depend on the setting.
                                if (RenveFenUserSettings.CurrentSettings.DisplayCommentsInTooltips)
                                {
                                    accDesc = accDesc + commentItemDto.DateCreated + '\n';
                                    accDesc = accDesc + commentItemDto.CreatedByUser + @":" + '\n';
                                    accDesc = accDesc + commentItemDto.Comment.StripRichTextFormat() + '\n';


                                    if (commentItemDto.checkListItems != null && commentItemDto.checkListItems.Count > 0)
                                    {
                                        listItemPresent = true;
                                    }


                                    // "Validated" is added only for comments that have checklist
                                    // items and whose checklist is validated.
                                    if (listItemPresent && commentItemDto.CheckListValidated) accDesc += @"Validated " + '\n';
                                    accDesc += '\n';
                                }

                                if (!commentItemDto.CheckListValidated)
                                {
                                    allValidated = false;
                                }

                                if (commentItemDto.checkListItems != null && commentItemDto.checkListItems.Count > 0) hasListItems = true;

                            }

                            // A link formula that does not resolve to a cell leaves linkcel null,
                            // and that row gets no highlight.
                            if (linkcel != null)
                            {
                                AddHighlight(linkcel, RenveFen.Client.Helpers.Objects.CellState.MarkedState, accDesc ?? "",false, false, false, false, false,true,allValidated, GetMappedCellCounts(linkcel),hasListItems);
                            }

                        }
                    }
                    finally
                    {
                        // The modified flag is restored before the lock is released, so no other
                        // holder of the lock sees the change made by highlighting.
                        wbMain.ActiveWorkbook.IsModified = dirty;
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                    }
                }
                catch (Exception)
                {
                    // Ignore highlight drawing errors
                }
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }

        /// <summary>
        /// Converts the image to a byte array with ImageConverter and returns it directly. The
        /// method is static and uses no control state.
        /// </summary>
        public static byte[] GetImageBytes(Image x)
        {
            using var traceContext = logger.TraceMethod(traceLevel: 1);
            try
            {
                var conv = new ImageConverter();
                var bar = (byte[])conv.ConvertTo(x, typeof(byte[]));
                return bar;
            }
            catch (Exception ex)
            {
                traceContext.SetException(ex);
                throw;
            }
        }
    }
}
