/*
 * Context-menu handlers for the SpreadsheetGear workbook view: they register or remove mapping
 * cells, jump from a mapped cell to its data item, create and link recon sheets, open attachments
 * and record a grouping for the selected cell. Each handler takes the workbook set lock only
 * around reads and writes of the workbook, and releases it before showing modal dialogs so that no
 * lock is held while the user decides. Handlers that change mappings mark the workbook modified,
 * rebuild the local mapping list and then refresh or recalculate. Any exception is passed to
 * Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Workbook;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl
    {
        #region Methods
        #region Add/Remove Mapping
        /// <summary>
        /// Reads the selected cell's sheet-relative address and stops if MappingCellsReference
        /// already reports it. It then proposes a name, lets the user edit it in
        /// WorkbookAddMapping, and registers the mapping either as column ranges (when an
        /// integration definition is set) or as a single cell.
        /// </summary>
        private void EnableMapping_Click(object sender, EventArgs e)
        {
            try
            {
                string tempAddress;

                // The lock covers only the address read and the lookup, and the finally block
                // releases it even if the lookup throws.
                wbMain.ActiveWorkbookSet.GetLock();

                bool fndMapCell = false;

                try
                {
                    tempAddress = WorkbookUtils.RelativeAddressWithSheet(
                        wbMain.RangeSelection);

                    fndMapCell = MappingCellsReference(tempAddress);
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                if (fndMapCell)
                {
                    _ = XtraMessageBox.Show(
                        this,
                        "This cell is already available for mapping",
                        "Already Available",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    return;
                }

                // With an integration definition, the proposed name replaces the plain address
                // with a lookup description taken from the unique-identifier column in the same
                // row. For example, sheet "Data", column name "Code" and cell value "A12" give
                // "Data: Lookup Code[A12]".
                if (CurrentIntegrationDefinition != null)
                {
                    wbMain.ActiveWorkbookSet.GetLock();

                    // Offset is 1 here.
                    object tempValue = wbMain.ActiveWorksheet.Cells[
                        wbMain.RangeSelection.Row,
                        CurrentIntegrationDefinition.UniqueIdentifierIntegrationColumn.Sequence - 1].Value;
                    var
                        strTempValue =
                        "";

                    // An empty cell leaves the bracketed part blank, as in "Data: Lookup Code[]".
                    if (tempValue != null) strTempValue = tempValue.ToString();

                    tempAddress =
                        wbMain.ActiveSheet.Name + ": Lookup " + CurrentIntegrationDefinition.UniqueIdentifierIntegrationColumn.Name + "[" + strTempValue + "]";

                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                // The dialog receives the existing mapping names and opens with the proposed name
                // filled in. Whatever name the user confirms becomes the mapping's LocationName.
                var frmMapping = new WorkbookAddMapping(this.GetExistingMappingNamesList());
                frmMapping.MappingName = tempAddress;

                // Cancelling returns before anything is written, so the workbook is left
                // unchanged.
                if (frmMapping.ShowDialog(this) != DialogResult.OK)
                    return;

                // SheetLocation keeps the proposed address or lookup text, and LocationName keeps
                // the user's chosen name.
                var mappingWorksheetCell = new WorksheetCell
                {
                    SheetLocation = tempAddress,
                    LocationName = frmMapping.MappingName
                };

                wbMain.ActiveWorkbookSet.GetLock();

                try
                {
                    var wb = wbMain.ActiveWorkbook;

                    // In integration mode the mapping is stored as two whole-column ranges. The
                    // header range is the unique-identifier column, the value range is the
                    // selected cell's column, and the header name is the identifier value of the
                    // selected row.
                    if (CurrentIntegrationDefinition != null)
                    {
                        var tempHeaderRangeSheetLocation = "";
                        var tempHeaderRangeLocationName = "";
                        var tempRangeLocationName = "";

                        // Header Range:
                        var colIndex = CurrentIntegrationDefinition.UniqueIdentifierIntegrationColumn.Sequence - 1;
                        var col2Clone = wbMain.RangeSelection.Column;

                        int
                            row2Clone =
                            wbMain.RangeSelection.Row;

                        // Set the HeaderRange to the Unique Identify Column
                        object
                            cloned =
                            wbMain.ActiveWorksheet.Cells[row2Clone, colIndex].Value;

                        // The identifier value is wrapped in double quotes. A null value gives
                        // just two quote characters, because concatenating null adds nothing.
                        tempHeaderRangeLocationName =
                            "\"" + (cloned != null ? cloned.ToString() : null) +
                            "\"";

                        // The column name is doubled into a whole-column reference and then
                        // prefixed with the sheet name. If GetColNameFromIndex returns "B" on
                        // sheet "Data", the result is "Data!B:B".
                        tempHeaderRangeSheetLocation =
                            WorkbookUtils.GetColNameFromIndex(colIndex);
                        tempHeaderRangeSheetLocation = tempHeaderRangeSheetLocation + ":" +
                            tempHeaderRangeSheetLocation;

                        tempRangeLocationName = WorkbookUtils.GetColNameFromIndex(col2Clone);
                        tempRangeLocationName = tempRangeLocationName + ":" + tempRangeLocationName;

                        tempHeaderRangeSheetLocation = wb.ActiveSheet.Name + "!" +
                            tempHeaderRangeSheetLocation;
                        tempRangeLocationName =
                            wb.ActiveSheet.Name + "!" + tempRangeLocationName;

                        WorkbookUtils.AddMappableDatasheetCell(
                            wb,
                            tempHeaderRangeSheetLocation,
                            tempHeaderRangeLocationName,
                            tempRangeLocationName,
                            mappingWorksheetCell.LocationName);
                    }
                    else
                    {
                        // Without an integration definition, the single selected cell is
                        // registered by its sheet-relative address under the chosen name.
                        WorkbookUtils.AddMappableCell(wb, mappingWorksheetCell.SheetLocation, mappingWorksheetCell.LocationName);
                    }
                }
                finally
                {
                    // These steps sit in finally, so the modified flag, the lock release and the
                    // list rebuild happen even when registration throws. The list is rebuilt only
                    // after the lock is released.
                    wbMain.ActiveWorkbook.IsModified = true;
                    UpdateWorkbookModifiedFlag(optionalModifiedFlagValue: true);

                    wbMain.ActiveWorkbookSet.ReleaseLock();

                    this.LocalRefreshMappingCellList();
                }

                // The collection initializer adds a bare "UPDATE-MAPPINGS" entry plus the
                // calculation type and ID, and the result is handed to Program.DoRefresh.
                var refreshData = new RefreshData("Workbook-EnableMapping")
                {
                    "UPDATE-MAPPINGS",
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() },
                };

                UpdateWorkbookModifiedFlag(optionalModifiedFlagValue: true);

                Program.DoRefresh(refreshData);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Maps a mapping's item-type tag to a table name and its ID column. For example, "DTC:CCA"
        /// and "DTC:CTB" both give ("tbl_DTCItem", "DTCItemID"). Any unlisted tag gives two empty
        /// strings.
        /// </summary>
        private static System.Tuple<string, string> GetRelatedMapTableAndField(
            string itemType)
        {
            switch (itemType)
            {
                case "CTC:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_CTCItem", "CTCItemID");
                    }

                case "DISBS:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_DISBSItem", "DISBSItemID");
                    }

                case "DTC:CCA":
                case "DTC:CTB":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_DTCItem", "DTCItemID");
                    }

                case "GLR:O":
                case "GLR:T":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_GLRItem", "GLRItemID");
                    }

                // This tag is listed explicitly but gives the same empty pair as the default case.
                case "RTCH:RTCH_TCR":
                    {
                        return new System.Tuple<string, string>(string.Empty, string.Empty);
                    }

                case "RTC:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_RTCItem", "RTCItemID");
                    }

                case "RTL:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_RTLItem", "RTLItemID");
                    }

                case "ITL:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_ITLItem", "ITLItemID");
                    }

                case "PCTC:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_ProvCTCItem",
                            "ProvCTCItemID");
                    }

                // All three PRTCGV subtypes share one table and ID column.
                case "PRTCGV:PRTCGV_TCR_AA":
                case "PRTCGV:PRTCGV_TCR_APB":
                case "PRTCGV:PRTCGV_TCR_BF":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_ProvRTCItem",
                            "ProvRTCItemID");
                    }

                case "TRCTC:":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_TRCTCItem",
                            "TRCTCItemID");
                    }

                case "TRDTC:CCA":
                case "TRDTC:CTB":
                    {
                        return new System.Tuple<string, string>(
                            "tbl_TRDTCItem",
                            "TRDTCItemID");
                    }

                default:
                    {
                        return new System.Tuple<string, string>(string.Empty, string.Empty);
                    }
            }
        }

        /// <summary>
        /// Acts only when the selection holds this application's special cell types, and removes
        /// only cells of the Mapping type. After a removal it marks the workbook modified, rebuilds
        /// the mapping list and offers to save and recalculate.
        /// </summary>
        private void DisableMapping_Click(object sender, EventArgs e)
        {
            try
            {
                // The lock is held through the removal and the message box. The finally block
                // releases it only if it is still held, because the early-return path has already
                // released it.
                wbMain.ActiveWorkbookSet.GetLock();

                if (
                    WorkbookUtils.DoesCellTypesContainRenveFenCells(
                        this.GetRenveFenCellTypesInRange(wbMain.RangeSelection)))
                {
                    // A false result releases the lock and ends the handler without marking
                    // anything modified.
                    if (!this.RemoveRenveFenSensitiveCells(
                        wbMain.RangeSelection,
                        WorkbookUtils.RenveFenWorksheetCellTypes.Mapping))
                    {
                        wbMain.ActiveWorkbookSet.ReleaseLock();
                        return;
                    }

                    wbMain.ActiveWorkbook.IsModified = true;
                    UpdateWorkbookModifiedFlag(optionalModifiedFlagValue: true);

                    this.LocalRefreshMappingCellList();

                    // Answering Yes saves this workbook and then refreshes the calculation
                    // identified by CalculationType and CalculationID. Answering No leaves the
                    // removal unsaved but flagged as modified.
                    if (
                        XtraMessageBox.Show(
                            this,
                            ("Save and Update?\n\n" +
                            "Calculations have been affected.\n\n" +
                            "Do you want to save your workbook now and update any affected calculations?\n"),
                            ("Save and Update:"),
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button3) ==
                        DialogResult.Yes)
                    {
                        WorkbookManager.SaveSingleWorkbook(this);

                        Program.DoCalculationRefresh(CalculationType, CalculationID);
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (wbMain.ActiveWorkbookSet.HasLock)
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Sets the active cell to the specified mapping and makes a call to the relevant user control to
        /// highlight and focus on the mapping cell of the data item specified
        /// </summary>
        /// <param name="tagParts">Type/ID pair data from mapping</param>
        /// <param name="itemId">Mapping ItemID</param>
        protected virtual void SwitchToMapping(Tuple<string, string> tagParts, long itemId)
        {

        }

        #endregion

        #region SwitchToMapping

        /// <summary>
        /// Finds the WorksheetCell whose LocationName equals the selected cell's sheet-relative
        /// address, then the WorksheetMapping whose WorksheetRow equals that cell's ID. It decodes
        /// the mapping's ItemType tag and passes the result to the virtual SwitchToMapping, which
        /// does nothing unless a derived control overrides it.
        /// </summary>
        private void SwitchToMapping_Click(object sender, EventArgs e)
        {
            try
            {
                WorksheetCell wc;

                wbMain.ActiveWorkbookSet.GetLock();

                try
                {
                    var mappingName = WorkbookUtils.RelativeAddressWithSheet(wbMain.RangeSelection);

                    wc = ThisWorksheetCells.Find(l 
                        => l.LocationName == mappingName);
                    // Returning here still runs the finally block, so the lock is released when
                    // the selection has no matching cell.
                    if (wc == null)
                        return;
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                var mapping = ThisWorksheetMappings.Find(c 
                    => c.WorksheetRow == wc.ID);
                var tagParts = mapping.ItemType.DecodeTag();
                SwitchToMapping(tagParts, mapping.ItemID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Same jump as SwitchToMapping_Click, but the mapping comes directly from the clicked menu
        /// item's Tag. If the Tag is not a WorksheetMapping, the cast throws and the error is
        /// reported through HandleError.
        /// </summary>
        private void SwitchToMappingMuli_Click(object sender, EventArgs e)
        {
            try
            {
                var mapping = (WorksheetMapping)((ToolStripMenuItem)sender).Tag;
                var tagParts = mapping.ItemType.DecodeTag();
                SwitchToMapping(tagParts, mapping.ItemID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Add/Remove Recon
        /// <summary>
        /// Creates a recon sheet for one numeric cell. It checks the selection under the lock, asks
        /// for a title with no lock held, then takes the lock again to let CreateReconSheet build
        /// the sheet from the current selection.
        /// </summary>
        private void ReconSheet_Click(object sender, EventArgs e)
        {
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();

                IRange valueRange;
                try
                {
                    valueRange = wbMain.RangeSelection;
                    // SpreadsheetGear holds numbers as double, so text, empty cells and multi-cell
                    // selections are ignored without a message. The return still releases the lock
                    // through finally.
                    if (valueRange.CellCount > 1 || !(valueRange.Value is double))
                    {
                        return;
                    }
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                var reconTitle = XtraInputBox.Show(
                    this,
                    "Please enter a title for the recon sheet:",
                    "Add recon sheet",
                    string.Empty);
                // A cancelled or blank title ends the handler with nothing created.
                if (string.IsNullOrEmpty(reconTitle))
                {
                    return;
                }

                wbMain.ActiveWorkbookSet.GetLock();

                try
                {
                    // The selection is read again because the lock was released while the input
                    // box was open.
                    var valueRange2 = wbMain.RangeSelection;
                    WorkbookUtils.CreateReconSheet(
                        wbMain.ActiveWorkbook.Worksheets,
                        valueRange2,
                        reconTitle);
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

        /// <summary>
        /// Links a numeric cell to an existing recon sheet. It collects the recon cells, lets the
        /// user pick one, writes the selected cell's address into the chosen recon sheet and then
        /// selects that sheet. Unlike ReconSheet_Click, it does not require a single-cell
        /// selection.
        /// </summary>
        private void LinkToRecon_Click(object sender, EventArgs e)
        {
            try
            {
                wbMain.ActiveWorkbookSet.GetLock();

                string valueRangeAddress;
                List<Tuple<string, string, IWorksheet>> reconSheetCells;
                try
                {
                    var valueRange = wbMain.RangeSelection;
                    if (!(valueRange.Value is double))
                    {
                        return;
                    }

                    // The address is kept as a string rather than as the range object, so the cell
                    // can be found again by address after the dialog.
                    valueRangeAddress = WorkbookUtils.RelativeAddressWithSheet(valueRange);

                    reconSheetCells = WorkbookUtils.GetReconSheetCells(wbMain.ActiveWorkbook.Worksheets);
                }
                finally
                {
                    wbMain.ActiveWorkbookSet.ReleaseLock();
                }

                var frmReconCellSelect = new WorkbookReconCellSelectorDevX
                {
                    ReconCells = reconSheetCells
                };

                if (frmReconCellSelect.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                wbMain.ActiveWorkbookSet.GetLock();
                try
                {
                    // Item3 of the selected recon tuple is the recon worksheet that will receive
                    // the cell address.
                    var ws = frmReconCellSelect.SelectedReconInfo.Item3;
                    // The cell is looked up again from the saved address, because the lock was
                    // released while the selector dialog was open.
                    var valueRange = WorkbookUtils.GetCell(wbMain.ActiveWorkbook, valueRangeAddress);
                    WorkbookUtils.SetReconCellAddress(ws, valueRange);
                    ws.Select();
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
        #endregion

        #region Add/Remove Attachment

        /// <summary>
        /// Opening attachments is delegated entirely to OpenAttachmentWindowBasic.
        /// </summary>
        private void Attachment_Click(object sender, EventArgs e)
        {
            this.OpenAttachmentWindowBasic();
        }

        #endregion

        #region Markings

        /// <summary>
        /// Asks for a grouping name and, when a non-empty name is confirmed, stores it in
        /// _groupingName and the selected cell's address in _obCellAddress. The workbook itself is
        /// not changed here.
        /// </summary>
        private void MarkOpening_Click(object sender, EventArgs e)
        {
            try
            {
                var frmGrouping = new RenveFen.Client.Forms.Dialogs.WorkbookAddGrouping();

                if (frmGrouping.ShowDialog(this) != DialogResult.OK) return;

                // A cancelled dialog or an empty name returns early and leaves both fields as they
                // were.
                if (String.IsNullOrEmpty(frmGrouping.GroupingName)) return;

                _groupingName = frmGrouping.GroupingName;

                wbMain.ActiveWorkbookSet.GetLock();

                try
                {
                    IRange selectedRange = wbMain.RangeSelection;
                    // The address is read under the lock, after the dialog has closed, so it
                    // reflects the selection at the moment of confirmation.
                    _obCellAddress = WorkbookUtils.RelativeAddressWithSheet(selectedRange);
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

        #endregion

        #endregion
    }
}
