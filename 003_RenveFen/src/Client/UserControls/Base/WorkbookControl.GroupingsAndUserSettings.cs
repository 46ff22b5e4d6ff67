/*
 * Manages OB/CB cell groupings, the visibility of the attachment button, per-user highlight
 * settings, a debug key shortcut, data-sheet renaming and save-all for the workbook control. A
 * grouping is built in two steps that share instance state. ReMarkOpening_Click stores
 * _groupingName and the selected cell address in _obCellAddress. MarkClosing_Click later pairs
 * them with the selected closing cell, writes the grouping into the workbook, adds it to the
 * _thisGroupings cache and clears both fields. Workbook reads and writes are bracketed by GetLock
 * and ReleaseLock. Highlight options round-trip through a four-character flag string in the user
 * settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;


using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl: MappableControl
    {
        /// <summary>
        /// The dialog is prefilled with any pending grouping name so an opening can be re-marked.
        /// Cancel leaves the pending state untouched, while confirming with an empty name discards
        /// both the pending name and the opening address.
        /// </summary>
        [TpEntryAndExit]
        private void ReMarkOpening_Click(object sender, EventArgs e)
        {
            try
            {
                //Show the name of the grouping frame...
                var groupingForm = new RenveFen.Client.Forms.Dialogs.WorkbookAddGrouping
                {
                    GroupingName = _groupingName //Useful for re-marking open if user made a mistake
                };
                if (groupingForm.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) return;

                if (string.IsNullOrEmpty(groupingForm.GroupingName))
                {
                    _groupingName = string.Empty;
                    _obCellAddress = string.Empty;
                    return;
                }

                //Remember things for marking the closing...
                _groupingName = groupingForm.GroupingName;

                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    var selectedCell = wbMain.RangeSelection;
                    // CountGroupings and DeleteAllGroupings later read the sheet name from the
                    // part of this address before the first '!'.
                    _obCellAddress = RenveFen.Utilities.WorkbookUtils.RelativeAddressWithSheet(selectedCell);
                }
                finally
                {
                    // This finally block marks the workbook modified and redraws the highlights
                    // even if reading the address failed, and the highlight calls run only after
                    // ReleaseLock.
                    wbMain.ActiveWorkbook.IsModified = true;
                    wbMain.ActiveWorkbookSet.ReleaseLock();

                    //Remind the user what is grouped...
                    ClearHighlights();
                    AddNewHighlights();
                    DrawWorkBookGraphicHighlights();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Depends on an earlier ReMarkOpening_Click having set _groupingName and _obCellAddress.
        /// The lock is taken twice: once to read both cells for the confirmation dialog, and again
        /// after OK to write the grouping. No lock is held while the modal dialog is open.
        /// </summary>
        [TpEntryAndExit]
        private void MarkClosing_Click(object sender, EventArgs e)
        {
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();
                string cbCellAddress;
                string obValue;
                string cbValue;
                try
                {
                    var cbCell = wbMain.RangeSelection;
                    cbCellAddress = RenveFen.Utilities.WorkbookUtils.RelativeAddressWithSheet(cbCell);

                    //Do we need to show the OB value or CB value?
                    var workbook = wbMain.ActiveWorkbook;
                    // The opening cell is shown by its Entry, the content as entered such as a
                    // formula, while the closing cell is shown by its computed Value.
                    obValue = Convert.ToString(RenveFen.Utilities.WorkbookUtils.GetCell(workbook, _obCellAddress).Entry);
                    cbValue = Convert.ToString(RenveFen.Utilities.WorkbookUtils.GetCell(workbook, cbCellAddress).Value);
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                //Ask the user to confirm the details of this new Open-CB grouping
                var buyerNameDialog = new RenveFen.Client.Forms.Dialogs.WorkbookGroupingDetails
                {
                    GroupingName = _groupingName,
                    OBValue = obValue,
                    CBValue = cbValue
                };

                var buyerDialogDialog = buyerNameDialog.ShowDialog(this);
                if (buyerDialogDialog != System.Windows.Forms.DialogResult.OK) return;

                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    // The cache entry is added only after AddGrouping returns. If AddGrouping
                    // throws, _thisGroupings is unchanged, but the finally block still marks the
                    // workbook modified.
                    RenveFen.Client.Helpers.SpreadsheetHelper.AddGrouping(wbMain.ActiveWorkbook, _groupingName, _obCellAddress, cbCellAddress);

                    //Store grouping in memory cache
                    _thisGroupings.Add(new RenveFen.Data.WorksheetGrouping
                    {
                        CBCell = cbCellAddress,
                        GroupingName = _groupingName,
                        OBCell = _obCellAddress
                    });
                }
                finally
                {
                    wbMain.ActiveWorkbook.IsModified = true;
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                // Clearing the pending fields ends the two-step flow, so another
                // ReMarkOpening_Click is needed before the next closing can be marked.
                _groupingName = string.Empty;
                _obCellAddress = string.Empty;
                LocalRefreshMappingCellList();
                UpdateWorkbookModifiedFlag(true);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The selected address is captured under the lock, which is released before
        /// DeleteGroupings takes its own lock. There is no catch here, so exceptions leave the
        /// event handler.
        /// </summary>
        [TpEntryAndExit]
        private void DeleteGrouping_Click(object sender, EventArgs e)
        {
            wbMain.ActiveWorkbookSet.GetLock();
            string selectedCellAddress;
            try
            {
                var selectedCell = wbMain.RangeSelection;
                selectedCellAddress = RenveFen.Utilities.WorkbookUtils.RelativeAddressWithSheet(selectedCell);
            }
            finally
            {
                wbMain.ActiveWorkbookSet.ReleaseLock();
            }

            DeleteGroupings(selectedCellAddress);
            LocalRefreshMappingCellList();
        }

        [TpEntryAndExit]
        private int CountGroupings(SpreadsheetGear.IWorksheet forSheet)
        {
            // Matches on the sheet-name prefix of each cached OBCell: "Data!B4" splits to "Data",
            // so it counts for a sheet named Data. An OBCell without '!' is compared whole.
            var groupingsInSheet = (from grouping in _thisGroupings let splitOB = grouping.OBCell.Split(new[] { '!' }) where splitOB[0] == forSheet.Name select grouping).Count();
            return groupingsInSheet;
        }

        [TpEntryAndExit]
        private void DeleteAllGroupings(SpreadsheetGear.IWorksheet forSheet)
        {
            // Each matching grouping is removed by its opening address. Afterwards the workbook is
            // marked modified even when no grouping matched.
            foreach (var grouping in (from grouping in _thisGroupings let splitOB = grouping.OBCell.Split(new[] { '!' }) where splitOB[0] == forSheet.Name select grouping))
                DeleteGroupings(grouping.OBCell);

            //We also need to mark the file dirty again:
            var lockHeld = false;
            // HasLock is checked so that a caller already holding the lock keeps it. The lock is
            // released here only if this method took it.
            if (wbMain.ActiveWorkbookSet.HasLock)
                lockHeld = true;
            else
                wbMain.ActiveWorkbookSet.GetLock();

            wbMain.ActiveWorkbook.IsModified = true;

            if (!lockHeld)
                wbMain.ActiveWorkbookSet.ReleaseLock();

            LocalRefreshMappingCellList();
        }


        [TpEntryAndExit]
        private void DeleteGroupings(string groupingAddress)
        {
            // Takes the view's lock and releases it in both branches. The workbook's modified
            // state is updated only when RemoveRenveFenSensitiveCells returns true for the cell at
            // the given address with the OBCB cell type.
            wbMain.GetLock();
            
            if (RemoveRenveFenSensitiveCells(RenveFen.Utilities.WorkbookUtils.GetCell(wbMain.ActiveWorkbook, groupingAddress), RenveFen.Utilities.WorkbookUtils.RenveFenWorksheetCellTypes.OBCB))
            {
                wbMain.ActiveWorkbook.IsModified = true;
                
                //Update other stuff
                UpdateWorkbookModifiedFlag(true);
                wbMain.ReleaseLock();
            }
            else
            {
                wbMain.ReleaseLock();
            }
        }

        /// <summary>
        /// The attachments button and the attachment panel are hidden first and shown again only
        /// when the selected cell qualifies, so any other selection leaves them hidden.
        /// </summary>
        [TpEntryAndExit(TraceLevel = 5)]
        private void CanInsertAttachmentAtActiveCell()
        {
            btnShowAttachments.Visible = false;
            if (_attachment != null) _attachment.Visible = false;

            wbMain.ActiveWorkbookSet.GetLock();
            var selectedCell = wbMain.RangeSelection;

            //Has integration definitions?
            if (CurrentIntegrationDefinition != null)
            {
                var dataFirstRow = CurrentIntegrationDefinition.Settings.DataStartRow;
                var lastRenderedRow = wbMain.ActiveWorksheet.UsedRange.RowCount; //We can't allow editing in rows that haven't been rendered yet...
                // Row + 1 turns SpreadsheetGear's zero-based row into the number compared with
                // DataStartRow and the used row count. With DataStartRow 3 and ten used rows,
                // selected rows 3 through 10 qualify and row 11 does not.
                if (selectedCell.Row + 1 >= dataFirstRow && selectedCell.Row + 1 <= lastRenderedRow)
                {
                    //Check column
                    for (var iterColumns = 0; iterColumns < CurrentIntegrationDefinition.Columns.Count; iterColumns++)
                    {
                        // A column qualifies when the definition's column at the same zero-based
                        // index as the selected column has type ATTACHMENTS. When _attachment is
                        // null, only the button is shown.
                        if (CurrentIntegrationDefinition.Columns[iterColumns].Type == RenveFen.Data.DataIntegration.IntegrationColumnType.ATTACHMENTS && iterColumns == selectedCell.Column)
                        {
                            btnShowAttachments.Visible = true;
                            if (_attachment == null) break;
                            _attachment.Visible = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Without an integration definition, WorkbookUtils.CanAttachToRow decides whether
                // the selected row can take an attachment.
                if (RenveFen.Utilities.WorkbookUtils.CanAttachToRow(selectedCell))
                {
                    btnShowAttachments.Visible = true;
                    if (_attachment != null) _attachment.Visible = true;
                }
            }

            wbMain.ActiveWorkbookSet.ReleaseLock();
        }

        [TpEntryAndExit]
        private void GetUserPersonalSettings()
        {
            //There should be four characters in this string, eg:"0100"
            var mapCellHighlight = RenveFen.Utilities.RenveFenUserSettings.CurrentSettings.MapCellHighlight;
            if (string.IsNullOrWhiteSpace(mapCellHighlight))
                mapCellHighlight = "0100";

            // Each character is one flag in a fixed order: background, borders, icons, flash. '1'
            // means on and any other character means off, so the "0100" fallback for a blank
            // setting turns on borders only.
            _showHighlightBackground = mapCellHighlight[0] == '1';
            _showHighlightBorders = mapCellHighlight[1] == '1';
            _showHighlightIconsOption = mapCellHighlight[2] == '1';
            _flashHighlightsOption = mapCellHighlight[3] == '1';
            drawHighlightBackgroundToolStripMenuItem.Checked = _showHighlightBackground;
            highlightBordersToolStripMenuItem.Checked = _showHighlightBorders;
            flashHighlightsToolStripMenuItem.Checked = _flashHighlightsOption;
            showIconsToolStripMenuItem.Checked = _showHighlightIconsOption;
        }

        /// <summary>
        /// Rebuilds the four-character code in the order GetUserPersonalSettings reads it, then
        /// persists it with SaveSettings. For example, background and flash on with borders and
        /// icons off gives "1001".
        /// </summary>
        [TpEntryAndExit]
        private void SaveUserPersonalSettings()
        {
            var setting1 = _showHighlightBackground ? "1" : "0";
            var setting2 = _showHighlightBorders ? "1" : "0";
            var setting3 = _showHighlightIconsOption ? "1" : "0";
            var setting4 = _flashHighlightsOption ? "1" : "0";
            var mapCellHighlightCode = setting1 + setting2 + setting3 + setting4;

            RenveFen.Utilities.RenveFenUserSettings.CurrentSettings.MapCellHighlight = mapCellHighlightCode;
            RenveFen.Utilities.RenveFenUserSettings.SaveSettings();
        }

        [TpEntryAndExit]
        private void wbMain_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Ctrl+Shift+F11 flips admin debug mode, which also lets SaveAndUpdateValues save
            // workbooks that are not editable or not modified.
            if (e.Control && e.Shift && e.KeyCode == Keys.F11)
                ToggleDebugMode(!_adminDebugMode);
        }

        [TpEntryAndExit]
        private void btnRenameDataSheetStripMenuItem_Click(object sender, EventArgs e)
        {
            // The rename does nothing unless the control has a current integration definition.
            if (CurrentIntegrationDefinition == null)
                return;

            var form = new Forms.Dialogs.Integration.RenameDatasheet(this, CurrentIntegrationDefinition);
            if (form.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // After the dialog is confirmed, auto-save is suspended for the whole rename
                    // and turned back on in the finally block.
                    SuspendAutoSave = true;
                    var oldSheetNameForRollback = CurrentIntegrationDefinition.SheetName;
                    var newSheetName = form.NewSheetName;
                    wbMain.ActiveWorkbookSet.GetLock();
                    // The A1 metadata cell is looked up under the old sheet name before the sheet
                    // is renamed, and is then written with the new name.
                    var metadataCell = RenveFen.Utilities.WorkbookUtils.GetCell(wbMain.ActiveWorkbook, CurrentIntegrationDefinition.SheetName + "!A1");
                    try
                    {
                        RenveFen.Utilities.WorkbookUtils.UnprotectSheet(wbMain.ActiveWorksheet);
                        CurrentIntegrationDefinition.SheetName = newSheetName;
                        wbMain.ActiveWorksheet.Name = newSheetName;
                        metadataCell.Value = newSheetName;

                        // The server call comes after the local changes, so if it throws, the
                        // catch restores the old name on the definition, the worksheet and A1,
                        // then rethrows to the outer handler.
                        RenveFen.Client.Helpers.Utils.ServerPostCall<bool>("DataIntegration/SaveIntegrationDefinition", CurrentIntegrationDefinition);
                        wbMain.ActiveWorkbook.IsModified = true;
                        UpdateWorkbookModifiedFlag(true);
                    }
                    catch
                    {
                        CurrentIntegrationDefinition.SheetName = oldSheetNameForRollback;
                        wbMain.ActiveWorksheet.Name = oldSheetNameForRollback;
                        metadataCell.Value = oldSheetNameForRollback;
                        throw;
                    }
                    finally
                    {
                        // On success and after a rollback alike, this block reprotects the sheet,
                        // saves through SaveAndUpdateValues and reloads the integration
                        // definitions while the lock is still held.
                        RenveFen.Utilities.WorkbookUtils.ProtectSheet(wbMain.ActiveWorksheet);

                        SaveAndUpdateValues();
                        LoadIntegrationDefinitionsForWorkbook();
                        wbMain.ActiveWorkbookSet.ReleaseLock();

                        SuspendAutoSave = false;
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        [TpEntryAndExit]
        private void btnSaveAll_Click(object sender, EventArgs e)
        {
            // Saving every registered workbook is left to WorkbookManager, and this handler has no
            // catch of its own.
            RenveFen.Client.Helpers.WorkbookManager.SaveAllRegisteredWorkbooks();
        }
    }
}
