/*
 * Handles events from the workbook view: tab changes, recalculation, validation and menu clicks
 * that redraw graphic highlights or create and link reconciliation data sheets. A tab change
 * updates the current integration definition and the mapping cell list. It also redraws the
 * recon-sheet buttons without changing the workbook's modified flag. Creating a recon data sheet
 * builds a new IntegrationDefinition from one numeric selected cell, runs the designer dialog,
 * then adds and draws the new sheet. Linking writes a formula into the first worksheet that points
 * at the selected cell, then reloads the workbook's integration definitions. Workbook access here
 * is bracketed by GetLock/ReleaseLock pairs in try/finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Serilog.Context;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Workbook;
using RenveFen.Client.Forms.Integration;
using RenveFen.Framework;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Undo;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        private Guid _currentLockId;
        private bool _doNotShowMissingDataSheetDefinitionMessage;
        /// <summary>
        /// LinkToReconDataSheet_Click passes this list to GetReconDataSheetCells to build the recon
        /// cells offered in the selector, and LoadIntegrationDefinitionsForWorkbook is called after
        /// each link.
        /// </summary>
        private List<IntegrationDefinition> _workBookIntegrationDefinitions;

        public Guid CurrentLockId
        {
            get { return _currentLockId; }
            set { _currentLockId = value; }
        }

        #region Private

        private bool DoNotShowMissingDataSheetDefinitionMessage
        {
            get { return _doNotShowMissingDataSheetDefinitionMessage; }
            set { _doNotShowMissingDataSheetDefinitionMessage = value; }
        }

        #endregion

        #region New Properties

        //Integration Properties
        private int WorkBookId => (LocalData["Workbook"] as Workbook).ID;

        private List<IntegrationDefinition> WorkBookIntegrationDefinitions
        {
            get { return _workBookIntegrationDefinitions; }
            set { _workBookIntegrationDefinitions = value; }
        }

        #endregion

        #region Methods
        private void HightLightUpdate_Click(object sender, EventArgs e)
        {
            DrawWorkBookGraphicHighlights();
        }

        /// <summary>
        /// _lastActiveTab starts at -1 and is set here only on the first tab change, so later tab
        /// changes leave it as it was.
        /// </summary>
        private void WbMain_ActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            if (this._lastActiveTab == -1) this._lastActiveTab = e.TabIndex;

            // When the active workbook is named "_Index_", the current integration definition is
            // left unchanged.
            if (wbMain.ActiveWorkbook.Name != "_Index_")
            {
                //Update CurrentIntegrationDefinition if it has been
                //defined for the active worksheet
                SetCurrentIntegrationDefinitionBasedOnActiveWorkSheet();
            }

            // Mapping cells are refreshed only when a definition is current, whether it was kept
            // from before or set just above.
            if (CurrentIntegrationDefinition != null)
            {
                LocalRefreshMappingCellList();
            }

            if (WorkbookUtils.IsReconSheet(wbMain.ActiveWorksheet))
            {
                // The modified flag is saved before the buttons are redrawn and written back under
                // the lock, so switching to a recon tab on its own does not leave the workbook
                // marked as changed.
                bool modifiedFlag = wbMain.ActiveWorkbook.IsModified;

                //Update Button Visibility
                WorkbookUtils.RedrawReconSheetButtons(wbMain.ActiveWorksheet);

                wbMain.GetLock();
                wbMain.ActiveWorkbook.IsModified = modifiedFlag;
                wbMain.ReleaseLock();
            }
        }

        private void WbMain_ScrollPositionChanged(object sender, ScrollPositionChangedEventArgs e)
        {
        }

        private void WbMain_TabIndexChanged(object sender, EventArgs e)
        {
            DrawWorkBookGraphicHighlights();
        }

        private void WbMain_Validated(object sender, EventArgs e)
        {
            DrawWorkBookGraphicHighlights();
        }

        private void ActiveWorkbookSet_EndCalculate(object sender, SpreadsheetGear.EndCalculateEventArgs e)
        {
            DrawWorkBookGraphicHighlights();
        }

        /// <summary>
        /// Auto-save is suspended for the whole operation and set to false in the outer finally,
        /// even after an early return or an error; it does not restore any earlier value.
        /// </summary>
        private void ReconDataSheet_Click(object sender, EventArgs e)
        {
            try
            {
                SuspendAutoSave = true;

                DataSheetDesigner dataSheetDesigner = null;
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    var range = wbMain.RangeSelection;
                    // Only a single cell holding a number is accepted; a multi-cell selection, or
                    // a text, blank or boolean value, returns quietly, and the finally blocks
                    // still release the lock.
                    if (range.CellCount > 1) return;
                    if (!(range.Value is double)) return;
                    var reconTargetAddress = WorkbookUtils.RelativeAddressWithSheet(range);

                    // The new definition is marked as a recon sheet and stores the selected cell's
                    // sheet-qualified address as its target.
                    CurrentIntegrationDefinition = new IntegrationDefinition(WorkBookID)
                    {
                        IsReconSheet = true,
                        Settings =
                        {
                            ReconTargetAddress = reconTargetAddress,
                        }
                    };
                    dataSheetDesigner = new DataSheetDesigner(CurrentIntegrationDefinition);

                    // Cancelling the designer returns without adding a sheet; the outer finally
                    // still disposes the dialog.
                    if (dataSheetDesigner.ShowDialog(this) != DialogResult.OK) return;

                    // This second GetLock nests inside the first, and each has its own
                    // ReleaseLock, so both are released once the two finally blocks have run.
                    wbMain.ActiveWorkbookSet.GetLock();
                    try
                    {
                        // The new worksheet takes whatever SheetName the definition holds after
                        // the dialog closes, before the sheet contents are drawn from it.
                        wbMain.ActiveWorkbook.Worksheets.Add().Name = CurrentIntegrationDefinition.SheetName;

                        DrawSheetFromCurrentIntegrationDefinition(false);
                        UpdateWorkbookModifiedFlag(true);
                    }
                    finally
                    {
                        // This runs even when drawing throws, so values are saved and updated
                        // before the inner lock is released.
                        SaveAndUpdateValues();
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                    }
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                    // dataSheetDesigner is still null if the method left before the dialog was
                    // created, hence the null-conditional dispose.
                    dataSheetDesigner?.Dispose();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            finally
            {
                SuspendAutoSave = false;
            }
        }

        /// <summary>
        /// The lock is released before the selector dialog opens and taken again for the edit, so
        /// the workbook set is not held while the user chooses a cell.
        /// </summary>
        private void LinkToReconDataSheet_Click(object sender, EventArgs e)
        {
            try
            {
                string currentAddress = string.Empty;
                List<Tuple<string, string, IWorksheet>> reconDataSheetCells;
                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    var range = wbMain.RangeSelection;
                    // Only the value's type is checked here, not the number of selected cells.
                    if (!(range.Value is double)) return;
                    currentAddress = WorkbookUtils.RelativeAddressWithSheet(range);
                    reconDataSheetCells = WorkbookHelperDevX
                        .GetReconDataSheetCells(wbMain.ActiveWorkbook.Worksheets, WorkBookIntegrationDefinitions);
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                var wrcs = new WorkbookReconCellSelectorDevX { ReconCells = reconDataSheetCells };

                if (wrcs.ShowDialog(this) != DialogResult.OK) return;

                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    //Link the ReconDataSheets
                    wbMain.ActiveCommandManager.Execute(
                        new UndoIgnoringGenericCommand(wbMain.ActiveWorkbook, () =>
                        {
                            var selectedAddress = wrcs.ReconCell.Address;
                            var range = wbMain.ActiveWorkbook.Worksheets[0].Range[selectedAddress];

                            // The chosen cell on the first worksheet is set to text format,
                            // cleared of formulas and fill, given a formula pointing at the Recon
                            // sheet address, and reset to general alignment with no indent and no
                            // fill colour.
                            range.NumberFormat = "@";
                            range.Clear(RangeClearOptions.Formulas | RangeClearOptions.Interior);
                            range.FormulaR1C1 = $"=Recon!{currentAddress}";
                            range.HorizontalAlignment = HAlign.General;
                            range.HorizontalIndent = 0;
                            range.Interior.Color = System.Drawing.Color.Transparent;
                            range.Interior.ColorIndex = ColorIndex.xlColorIndexNone;

                            // The recon cell's name is mapped to an Index reference built from its
                            // address; an address of C5 gives "=Index.C5". The mapping is passed
                            // to UpdateValue with "Notes", the first worksheet's name and "COA".
                            Dictionary<string, string> updates = new Dictionary<string, string>
                            {
                                {$"{wrcs.ReconCell.Name}",$"=Index.{selectedAddress}"},
                            };

                            UpdateSpreadsheetCells.UpdateValue("Notes", updates,
                                wbMain.ActiveWorkbook.Worksheets[0].Name, true, "COA");
                        }));

                    // The integration definitions are reloaded while the lock is still held.
                    LoadIntegrationDefinitionsForWorkbook();
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        #endregion
    }
}
