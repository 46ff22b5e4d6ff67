using System;
using System.ComponentModel;
using System.Windows.Forms;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Client.Helpers.GoMenuHelper;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;

namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// The members the calculation workbook controls, the helpers and the dialogs call on the base workbook control
    /// (a SpreadsheetGear WorkbookView), built on the members the base already has.
    /// </summary>
    public partial class WorkbookControl : MappableControl
    {
        /// <summary>The Go menu built by a calculation workbook control on <see cref="GetBaseGoMenuAnchor"/>.</summary>
        protected GoMenuWinForms myGoMenu;

        /// <summary>The toolbar's Go button, which the Go menu fills.</summary>
        protected ToolStripDropDownButton GetBaseGoMenuAnchor() => btnGo;

        /// <summary>The workbook shown by the control.</summary>
        public SpreadsheetGear.IWorkbook GetWorkbookDocument() => wbMain.ActiveWorkbook;

        /// <summary>
        /// Scrolls the view so the selected cell is the first visible one when it lies outside the visible area, and gives
        /// the view the focus when asked.
        /// </summary>
        public void EnsureSelectedCellIsVisible(bool focusView)
        {
            var cell = wbMain.ActiveCell;
            if (cell != null)
            {
                var window = wbMain.ActiveWorksheetWindowInfo;
                var location = wbMain.RangeToLocation(cell);
                if (!wbMain.ClientRectangle.Contains(location.Location))
                {
                    window.ScrollRow = cell.Row;
                    window.ScrollColumn = cell.Column;
                    wbMain.Invalidate();
                }
            }
            if (focusView) wbMain.Focus();
        }

        /// <summary>Saves the workbook to the server and, when asked, has the server update all the calculation's mappings.</summary>
        public void SaveWorkbookAndUpdateCalculation(bool updateAllMappings)
        {
            ProcessSaveToServerAndUpdateCalculations(wbMain);
            if (updateAllMappings) UpdateCalculationMappings();
        }

        /// <summary>
        /// After the workbook recalculates: records the time of the calculation and redraws the cell highlights, whose
        /// values may have changed.
        /// </summary>
        protected virtual void HandleCalculate(object sender, CalculateEventArgs e)
        {
            _lastCalculateTime = DateTime.Now.ToString("T");
            DrawWorkBookGraphicHighlights();
        }

        /// <summary>Pictures and other shapes can be moved or changed only while the workbook can be edited.</summary>
        private void wbMain_ShapeAction(object sender, ShapeActionEventArgs e)
        {
            e.Cancel = !_editable;
        }

        /// <summary>
        /// Before the cell menu opens: the mapping entries follow whether the selected cell is mapped (enable on an unmapped
        /// cell; disable, rename and go-to on a mapped one), and only entries that change the workbook need it editable.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            var range = wbMain.RangeSelection;
            if (range == null)
            {
                e.Cancel = true;
                return;
            }

            bool mapped;
            wbMain.ActiveWorkbookSet.GetLock();
            try
            {
                mapped = MappingCellsReference(WorkbookUtils.RelativeAddressWithSheet(range));
            }
            finally
            {
                wbMain.ActiveWorkbookSet.ReleaseLock();
            }

            if (_enableMapping != null) _enableMapping.Visible = _editable && !mapped;
            if (_disableMapping != null) _disableMapping.Visible = _editable && mapped;
            if (_renameMapping != null) _renameMapping.Visible = _editable && mapped;
            if (_switchToMapping != null) _switchToMapping.Visible = mapped;
            if (_addComment != null) _addComment.Visible = _editable;
        }

        /// <summary>Opens the calculation item a mapping points at (public entry to <see cref="SwitchToMapping"/>).</summary>
        public void SwitchToMappingEx(Tuple<string, string> tagParts, long itemId) => SwitchToMapping(tagParts, itemId);

        /// <summary>Deletes the active datasheet after the user confirms (as the Delete Datasheet menu entry).</summary>
        public void DoDeleteDataSheet() => btnDeleteDataSheetStripMenuItem_Click(this, EventArgs.Empty);

        /// <summary>Deletes the active worksheet, asking first when it holds RenveFen cells (as the Delete Worksheet menu entry).</summary>
        public void DeleteWorksheetWithRenveFenCellConfirmation() => deleteWorksheetToolStripMenuItem_Click(this, EventArgs.Empty);

        /// <summary>Brings the view's sheet tabs in line with the workbook's sheets after they were added, renamed or reordered elsewhere.</summary>
        public void PrepSheetBar()
        {
            var active = wbMain.ActiveWorkbook.ActiveWorksheet;
            if (active != null) wbMain.ActiveWorksheet = active;
            wbMain.Invalidate();
        }

        /// <summary>Redraws the toolbars for the active sheet and selection after they were changed from outside the control.</summary>
        public void RepaintToolbarsPostExternalChange()
        {
            if (wbMain.RangeSelection != null) CheckToolbar(wbMain.RangeSelection);
            tsMain.Invalidate();
            tsWorkbook.Invalidate();
            DrawWorkBookGraphicHighlights();
        }

        /// <summary>A comment changed elsewhere: the comment cells' highlights are rebuilt.</summary>
        public void InvokeCommentCellRefresh(CommentItemDto comment)
        {
            AddNewHighlights();
            DrawWorkBookGraphicHighlights();
        }

        /// <summary>The workbook was changed from outside the control (e.g. its comments): its modified state is set and reported.</summary>
        public void SetWorkbookModifiedStatusFromExternalSource(bool newState)
        {
            UpdateWorkbookModifiedFlag(optionalModifiedFlagValue: newState);
        }

        /// <summary>
        /// Selects the cell a comment is anchored to: the comment sheet row named <paramref name="cellName"/> (column A) gives
        /// the cell (column B); a name with no row is taken as a sheet location itself.
        /// </summary>
        public void SelectWorkbookCellByCommentGUIDorName(string cellName)
        {
            SpreadsheetGear.IRange cell = null;
            wbMain.ActiveWorkbookSet.GetLock();
            try
            {
                foreach (var row in WorkbookUtils.GetCommentWorkSheet(wbMain.ActiveWorkbook).GetUsedRows())
                {
                    if (string.Equals(row[0, 0].Text.Trim(), cellName.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        cell = wbMain.ActiveWorkbook.GetCell(row[0, 1].Formula);
                        break;
                    }
                }
                if (cell == null && cellName.Contains("!")) cell = wbMain.ActiveWorkbook.GetCell(cellName);
                if (cell == null) return;
                wbMain.ActiveWorksheet = cell.Worksheet;
                cell.Select();
            }
            finally
            {
                wbMain.ActiveWorkbookSet.ReleaseLock();
            }
            EnsureSelectedCellIsVisible(false);
        }

        /// <summary>
        /// True when a recon datasheet balances: its difference cell (the definition's ReconDifferenceLocalAddress) rounds
        /// to 0, the rule the older tree's WorkbookHelper.IsReconDataSheetReady applies; a datasheet that is not a recon
        /// sheet counts as balanced.
        /// </summary>
        public bool IsReconDataSheetBalanced(IntegrationDefinition integrationDefinition, SpreadsheetGear.IWorksheet sheet)
        {
            return !integrationDefinition.IsReconSheet
                || Convert.ToInt32(sheet.Cells[integrationDefinition.ReconDifferenceLocalAddress].Value) == 0;
        }

        /// <summary>
        /// Marks a recon datasheet's tab like a legacy recon sheet's: orange while its rows do not add up to its target (or
        /// its target cell was deleted), no colour once balanced. Other datasheets are left as they are.
        /// </summary>
        private void CheckDataSheet(IntegrationDefinition definition, SpreadsheetGear.IWorksheet sheet)
        {
            if (!definition.IsReconSheet) return;
            var balanced = IsReconDataSheetBalanced(definition, sheet) && !sheet.DoesDataReconSheetHaveSourceCellError();
            sheet.Tab.Color = balanced ? SpreadsheetGear.Colors.Transparent : SpreadsheetGear.Colors.Orange;
        }
    }
}
