/*
 * Edit and Worksheet menu handlers: print preview, undo and redo, clipboard actions, picture
 * insert, worksheet insert and delete, and a save-only index update. Handlers that touch the
 * workbook take the workbook set lock and release it in finally. Errors go to Program.HandleError
 * at medium severity. Edits that can move cells refresh the mapping cell list and redraw the
 * graphic highlights afterwards. Worksheet deletion goes through RemoveRenveFenSensitiveCells,
 * which sends mapped cells through WorkBookMappingsEditor and can cancel the delete. After the
 * workbook changes, the server mappings and integration definitions are cleaned up and the index
 * sheet is rebuilt.
 */
using SpreadsheetGear;
using System;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Forms.Base.Dialogs;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        #region Menu Strip Item Click Events

        /// <summary>
        /// Passes the current selection to CheckToolbar under the lock before the preview opens.
        /// </summary>
        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (DesignMode) return;
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    IRange range = wbMain.RangeSelection;
                    CheckToolbar(range);
                    wbMain.PrintPreview();
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// While a cell is being edited, Undo cancels that edit instead of undoing a command. Both
        /// paths run only when CanUndo is true, and both refresh mappings and highlights.
        /// </summary>
        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (wbMain.ActiveCommandManager.CanUndo)
                {
                    if (wbMain.IsEditing)
                    {
                        wbMain.CancelEdit();
                    }
                    else
                    {
                        wbMain.ActiveCommandManager.Undo();
                    }

                    LocalRefreshMappingCellList();
                    DrawWorkBookGraphicHighlights();
                }
                else
                {
                    MessageBox.Show("Cant undo.", "Cant Undo:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Redo moves cells like any other command, so mappings and highlights are refreshed
        /// afterwards.
        /// </summary>
        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (wbMain.ActiveCommandManager.CanRedo)
                {
                    wbMain.ActiveCommandManager.Redo();
                    LocalRefreshMappingCellList();
                    DrawWorkBookGraphicHighlights();
                }
                else
                {
                    MessageBox.Show("Nothing to redo.", "Cant Redo:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Cutting can move mapped cells, so the mapping list and highlights are rebuilt after the
        /// main form performs the cut.
        /// </summary>
        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ActiveWorkbookCut();
                LocalRefreshMappingCellList();
                DrawWorkBookGraphicHighlights();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Copy uses the same refresh sequence as cut and paste.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ActiveWorkbookCopy();
                LocalRefreshMappingCellList();
                DrawWorkBookGraphicHighlights();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Pasting can overwrite or shift mapped cells, so mappings and highlights are refreshed.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ActiveWorkbookPaste();
                LocalRefreshMappingCellList();
                DrawWorkBookGraphicHighlights();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The image is read only to find its size and is disposed before AddPicture reads the file
        /// again by name.
        /// </summary>
        private void pictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (ofdPicture.ShowDialog(this) == DialogResult.OK)
                {
                    System.Drawing.Image Img = System.Drawing.Image.FromFile(ofdPicture.FileName);
                    double dblWidthInMs2;
                    double dblHeightInMs2;

                    using (Img)
                    {
                        // Converts pixels to points using the image DPI. For example, 960 px wide
                        // at 96 dpi gives 960*72/96 = 720 points.
                        dblWidthInMs2 = (Img.Width * 72.0) / Img.HorizontalResolution;
                        dblHeightInMs2 = (Img.Height * 72.0) / Img.VerticalResolution;
                    }

                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        // Places the picture at the top-left corner of the active sheet at its
                        // natural size.
                        wbMain.ActiveWorkbook.ActiveWorksheet.Shapes.AddPicture(ofdPicture.FileName, 0d, 0d, dblWidthInMs2, dblHeightInMs2);
                    }
                    finally
                    {
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                    }
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        private void insertWorksheetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    // we add the added sheet to this list to so we
                    // can easily get to ALL existing sheets
                    IWorksheets Tabs = wbMain.ActiveWorkbook.Worksheets;

                    // get the reference of the last existing sheet
                    IWorksheet LastExistingSheet = Tabs[Tabs.Count - 1];

                    // generate new sheet and add it's reference to list
                    IWorksheet NewSheetAdded = Tabs.AddAfter(LastExistingSheet);

                    // Formats all cells with thousands separators and two decimals, negatives in
                    // parentheses, and positives padded by the width of ")" so the digits line up.
                    NewSheetAdded.Cells.NumberFormat = "#,##0.00_);(#,##0.00)";

                    wbMain.ActiveWorksheet = NewSheetAdded;
                }
                finally
                {
                    // The index sheet is rebuilt and values saved after the lock is released,
                    // including when adding the sheet failed.
                    wbMain.ActiveWorkbookSet.ReleaseLock();

                    // remove old and add default for the case where we didn't have one from copy
                    RenveFen.Utilities.WorkbookUtils.CreateIndexSheet(wbMain.ActiveWorkbook, ThisTaxPeriod.EndDate);

                    SaveAndUpdateValues();
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Takes the lock only if the caller did not already hold it, and releases it only in that
        /// case, on both return paths. When the cell types include tracked cells, the mappings
        /// editor is shown. Cancel returns false so the caller can abort. Otherwise the edited
        /// workbook replaces the active one, and server mappings, the grouping list, comment
        /// anchors and the mapping list are refreshed. The method returns true when there was
        /// nothing tracked or the editor was accepted.
        /// </summary>
        public bool RemoveRenveFenSensitiveCells(IRange range, RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes AffectCellTypes)
        {
            bool blnHadSelectionLock = range.WorkbookSet.HasLock;
            if (!blnHadSelectionLock) range.WorkbookSet.GetLock();

            if (RenveFen.Utilities.WorkbookUtils.DoesCellTypesContainRenveFenCells(AffectCellTypes))
            {
                IWorksheet wsMappings = RenveFen.Utilities.WorkbookUtils.GetMappingWorksheet(wbMain.ActiveWorkbook);
                IWorksheet wsGrouping = RenveFen.Utilities.WorkbookUtils.GetGroupingWorksheet(wbMain.ActiveWorkbook);
                var _thisMappingComments = CommentsController.GetCommentsForWorkbook(CalculationID);

                WorkBookMappingsEditor WBMapForm = new WorkBookMappingsEditor(
                    this,
                    range.Worksheet.Name,
                    AffectCellTypes,
                    CalculationID);

                if (WBMapForm.ShowDialog(this) == DialogResult.Cancel)
                {
                    if (!blnHadSelectionLock) range.WorkbookSet.ReleaseLock();
                    return false;
                }//-end of if(...)

                // The editor holds a DevExpress workbook. Its result is saved as xlsx bytes and
                // opened into the same workbook set as the new active workbook.
                wbMain.ActiveWorkbook = wbMain.ActiveWorkbookSet.Workbooks.OpenFromMemory(((DevExpress.Spreadsheet.Workbook)WBMapForm.workbook).SaveDocument(DevExpress.Spreadsheet.DocumentFormat.Xlsx));
                SpreadsheetHelper.CleanUpMappingsAndDeleteFromServer(wbMain.ActiveWorkbook, CalculationID, LockInfo);
                SpreadsheetHelper.CleanupGroupingList(wbMain.ActiveWorkbook, _thisGroupings);
                RefreshCommentAnchorsFromController();

                LocalRefreshMappingCellList();
            }//-end of if(...)

            if (!blnHadSelectionLock) range.WorkbookSet.ReleaseLock();

            return true;
        }

        /// <summary>
        /// A workbook is never left without sheets: with one sheet left, nothing happens. Early
        /// returns still run the finally block, which releases the lock and rebuilds the index
        /// sheet, but they skip the refresh at the end.
        /// </summary>
        private void deleteWorksheetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                IWorksheet sheetCurr = wbMain.ActiveWorkbook.ActiveWorksheet;
                string sheetName = string.Empty;

                try
                {
                    IWorkbook Workbook = wbMain.ActiveWorkbook;

                    // if 1 sheet left then exit.
                    if (wbMain.ActiveWorkbook.Worksheets.Count == 1) return;

                    sheetName = wbMain.ActiveWorksheet.Name;

                    IRange usedRng = sheetCurr.UsedRange;
                    // Deleting the used range goes through the mappings editor. If the user
                    // cancels there, the sheet is kept.
                    if (!RemoveRenveFenSensitiveCells(usedRng, RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.All))
                    {
                        return;
                    }//-end of if(...)
                    DeleteAllGroupings(sheetCurr);

                    // after valid deletion call for smart fields to update
                    SpreadsheetHelper.CleanUpMappingsAndDeleteFromServer(wbMain.ActiveWorkbook, CalculationID, LockInfo);

                    // Walks backwards so RemoveAt does not skip entries. A definition for this
                    // sheet is dropped locally only when the server confirms the soft delete.
                    for (int i = WorkBookIntegrationDefinitions.Count - 1; i >= 0; i--)
                    {
                        if ((WorkBookIntegrationDefinitions[i].SheetName == sheetName) &&
                            (Utils.ServerPostCall<bool>("DataIntegration/SoftDeleteIntegrationDefinition", WorkBookIntegrationDefinitions[i].ID)))
                            WorkBookIntegrationDefinitions.RemoveAt(i);
                    }

                    RenveFen.Utilities.WorkbookUtils.RemoveAttachedReconFormulas(wbMain.ActiveWorkbook.ActiveWorksheet);

                    wbMain.ActiveWorkbook.ActiveSheet.Delete();

                    LocalRefreshMappingCellList();
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();

                    // remove old and add default for the case where we didn't have one from copy
                    RenveFen.Utilities.WorkbookUtils.CreateIndexSheet(wbMain.ActiveWorkbook, ThisTaxPeriod.EndDate);
                }

                // this will update the sheet names in reports list
                RefreshData RData = new RefreshData("WorkbookEditor-DeleteWorksheet")
                {
                    { "UPDATE-MAPPING-VALUES" },
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() }
                };
                // Sends an UPDATE-MAPPING-VALUES refresh with the calculation type and ID, so any
                // views listing the sheet names can update.
                Program.DoRefresh(RData);
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Only saves and updates values, holding the lock for the duration.
        /// </summary>
        private void updateIndexToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    SaveAndUpdateValues();
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }
        #endregion
    }
}
