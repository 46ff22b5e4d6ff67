/*
 * Loads, refreshes and populates the workbook control. RefreshForm reacts to refresh messages
 * whose keys request a save, a full refresh or a jump to a cell. These run in that order, so
 * navigation sees values that have just been saved. LoadLists parses XML from GetXmlData and reads
 * worksheet groupings and calc options from LocalData, under the keys that ProcessUpdateLocalData
 * writes. Workflow uses the Editable calc option to enable or show toolbar and menu items.
 * PopulateWorkBook decodes the stored file into a new workbook, builds its index sheet, detects
 * legacy recon and trial balance sheets and registers the control with WorkbookManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Client.Helpers;
using RenveFen.Utilities;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Localization;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Utilities.Xml;
using RenveFen.Data.CalcOptions;
using System.Drawing.Printing;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Events;
using FluentDateTime;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using MoreLinq.Extensions;

namespace RenveFen.Client.UserControls.Base
{
    public partial class WorkbookControl : MappableControl
    {
        /// <summary>
        /// Every exception is passed to HandleError instead of being thrown back to the sender.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using (var tracer = this.TraceFuncCallInfo(sender, e))
            {
                try
                {

                    base.RefreshForm(sender, e);
                    var refresh       = false;
                    var saveNavigate  = false;
                    var cellNavigate  = false;   //  Case TP-11116

                    // Each action needs its key in e.Objects and a successful IsMatch; when
                    // Objects is null all three stay off, so only the base refresh runs.
                    if (e.Objects != null)
                    {
                        if (e.Objects.ContainsKey("SELF"))
                        {
                            // A SELF message that names any window other than "Workbook" ends the
                            // call here, before the save and navigation keys are even checked.
                            if (e.Objects.ContainsKey("Window") && e.Objects["Window"] != "Workbook")
                            {
                                return;
                            }

                            if (IsMatch(e.Objects))
                            {
                                refresh = true;
                            }
                        }

                        if (e.Objects.ContainsKey("WORKBOOK-SAVE") && IsMatch(e.Objects))
                        {
                            saveNavigate = true;
                        }

                        if (e.Objects.ContainsKey("WORKBOOK-NAVIGATE") && IsMatch(e.Objects))
                        {
                            cellNavigate = true;
                        }// TP-11116
                    }

                    if (saveNavigate)
                    {   //  Case TP-11116: SaveNavigate needs to run before any cell navigation
                        //                 This is because the new values in the cell now needs to be present
                        //                 before this function, so the cell does not show the outdated values
                        //                 when it tries to locate where it is.
                        SaveAndUpdateValues();
                    }

                    if (refresh)
                    {
                        DoRefresh();
                    }

                    if(cellNavigate)   // TP-11116
                    {
                        wbMain.ActiveWorkbookSet.GetLock();
                        try
                        {
                            // Cell text containing SUMIF is treated as a formula: "=" is added and
                            // the linked data sheet cell is looked up, and the result may be an
                            // empty string.
                            var cell = e.Objects["Cell"];

                            if (cell.Contains("SUMIF"))
                            {
                                cell = WorkbookUtils.LookupLinkedCellFromDatasheet("=" + cell, wbMain.ActiveWorkbook);
                            }

                            if (cell != string.Empty)
                            {
                                // The sheet-qualified reference is split into sheet and cell
                                // names, and the sheet is matched by exact, case-sensitive name.
                                var (sheetName, cellName) = WorkbookUtils.GetSheetAndCell(cell);
                                var worksheetToNavigateTo =
                                    wbMain.ActiveWorkbook.Worksheets.Cast<IWorksheet>().FirstOrDefault(worksheet => worksheet.Name == sheetName);
                                if (worksheetToNavigateTo == null)
                                {
                                    // Returning here still runs the finally, which releases the
                                    // lock and refreshes the mapping cell list.
                                    return;
                                }
                                wbMain.ActiveWorksheet = worksheetToNavigateTo;
                                worksheetToNavigateTo.Cells[cellName].Select();
                            }
                            else  // in case the cell is empty and it is a SUMIF formula, we are still requesting to jump to a pre-calc dataset TP-11168
                            {
                                // The original Cell text is read again because cell may now hold
                                // the empty lookup result; an empty reference with no SUMIF
                                // selects nothing.
                                var cell_q = e.Objects["Cell"];
                                if (cell_q.Contains("SUMIF"))
                                {
                                    var sheetName = WorkbookUtils.GetWorksheetNameToLookupFromSumIFFormula("=" + cell_q);
                                    // An empty sheet name from the formula skips the selection.
                                    if (sheetName.Length > 0)
                                    {
                                        WorkbookUtils.GetCell(wbMain.ActiveWorkbook, sheetName).Select();
                                    }
                                }
                            }
                        }
                        finally
                        {
                            wbMain.ActiveWorkbookSet.ReleaseLock();
                            // The mapping list is refreshed after every navigation attempt,
                            // whether or not a cell was found, and only after the lock is
                            // released.
                            LocalRefreshMappingCellList();
                        }
                    }
                }
                catch(Exception ex)
                {
                    ex.HandleError();
                }
            }
        }

        /// <summary>
        /// Adds worksheet groupings parsed from the "wgl" element and general calc options to the
        /// base result. A null navigator returns the base dictionary without these two entries,
        /// although LoadLists later casts both keys.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (this.TraceFuncCallInfo(data, false))
            {
                var dictionary = base.ProcessUpdateLocalData(data);

                if (data == null) return dictionary;

                dictionary["WorksheetGroupings"] = data.ParseAndCreateListFromXML<WorksheetGrouping>("wgl");
                dictionary["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>(null);
                return dictionary;
            }
        }

        /// <summary>
        /// Returns an empty string here, so LoadLists does nothing unless a derived control
        /// supplies XML.
        /// </summary>
        protected virtual string GetXmlData()
        {
            using (this.TraceFuncCallInfo(false))
            {
                return string.Empty;
            }
        }

        protected virtual void LoadLists()
        {
            using (this.TraceFuncCallInfo())
            {
                var xml = GetXmlData();
                if (string.IsNullOrEmpty(xml)) return;

                ParseReceivedXML(xml);

                // The lock info takes ThisLock's ID once the XML has been parsed.
                LockInfo.LockID = ThisLock.ID;

                // The casts throw if the stored entries have other types; ThisCalcOptions must be
                // set here before Workflow reads Editable.
                _thisGroupings = (List<WorksheetGrouping>)LocalData["WorksheetGroupings"];
                ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            }
        }

        /// <summary>
        /// ThisCalcOptions must be non-null when this runs. When editing is off, auto-save is
        /// suspended, some items are disabled and others are hidden.
        /// </summary>
        protected virtual void Workflow()
        {
            using (this.TraceFuncCallInfo())
            {
                _editable = ThisCalcOptions.Editable;
                SuspendAutoSave = !ThisCalcOptions.Editable;

                // The read-only indicators are shown exactly when editing is off.
                tssReadOnly.Visible = !_editable;
                tsslReadOnly.Visible = !_editable;

                newToolStripMenuItem.Enabled = _editable;

                btnImport.Enabled = _editable;
                importToolStripMenuItem.Enabled = _editable;
                btnInsertSheet.Enabled = _editable;
                btnSave.Enabled = _editable;
                saveToolStripMenuItem.Enabled = _editable;

                btnUndo.Enabled = _editable;
                undoToolStripMenuItem.Enabled = _editable;
                btnRedo.Enabled = _editable;
                redoToolStripMenuItem.Enabled = _editable;
                btnCut.Enabled = _editable;
                cutToolStripMenuItem.Enabled = _editable;
                btnPaste.Enabled = _editable;
                pasteToolStripMenuItem.Enabled = _editable;

                // btnFile is set from _editable here but forced back to true below, so the file
                // button always ends up enabled.
                btnFile.Enabled = _editable;
                btnEdit.Enabled = _editable;
                btnInsert.Visible = _editable;
                btnSheet.Visible = _editable;
                // SetLegacyObjectMenuVisibility also hides btnTB when no old trial balance exists,
                // so whichever of the two runs later decides its visibility.
                btnTB.Visible = _editable;
                btnReports.Visible = _editable;
                tssWeight.Visible = _editable;
                btnBold.Visible = _editable;
                btnItalic.Visible = _editable;
                btnUnderline.Visible = _editable;
                tssJustify.Visible = _editable;
                btnLeft.Visible = _editable;
                btnCentre.Visible = _editable;
                btnRight.Visible = _editable;
                btnMerge.Visible = _editable;
                tssFormat.Visible = _editable;
                btnAccounting.Visible = _editable;
                btnPercent.Visible = _editable;
                btnThousands.Visible = _editable;
                btnIncDecimal.Visible = _editable;
                btnDecDecimal.Visible = _editable;
                tssColour.Visible = _editable;
                btnFill.Visible = _editable;
                btnHighlight.Visible = _editable;
                btnPrintPreview.Enabled = _editable;
                updateMappedValuesToolStripMenuItem.Enabled = _editable;
                btnDataSheetDesignerToolStripMenuItem.Enabled = _editable;

                wbMain.AllowEditCommands = _editable;
                wbMain.AllowWorkbookExplorer = _editable;
                _addComment.Visible = _editable;

                //Always enable file btn
                btnFile.Enabled = true;

                //TP-19898: to avoid confusions and critical issues, hide debug button
                debugModeToolStripMenuItem.Visible = false; 
            }
        }

        /// <summary>
        /// Asks before rolling back a workbook that has unsaved changes.
        /// Returns true if the workbook should not be rolled back.
        /// </summary>
        public bool DontRollBack()
        {
            using (this.TraceFuncCallInfo())
            {
                // Returns false only when the workbook has unsaved changes and the user answers
                // Yes; an unmodified workbook returns true with no prompt, and so does the answer
                // No.
                if (wbMain.ActiveWorkbook.IsModified &&
                    MessageBox.Show(
                        "Renvefen wants to roll back your workbook but it has unsaved changes. Do you want to roll back the workbook?",
                        "Roll back this workbook?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                    System.Windows.Forms.DialogResult.Yes)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

        }

        private void PopulateWorkBook()
        {
            using (this.TraceFuncCallInfo())
            {
                // Decoding happens before the lock is taken, so malformed Base64 throws a
                // FormatException before anything has changed.
                var buffer = Convert.FromBase64String(ThisWorkbook.OriginalFile);
                // The set is captured because ActiveWorkbook is replaced below by a workbook from
                // a new set; the release in finally must target the set that was locked.
                var lockedWorkbookSet = wbMain.ActiveWorkbookSet;
                lockedWorkbookSet.GetLock();
                try
                {
                    // The control is unregistered before the old workbook closes and registered
                    // again only after the new one is set up.
                    WorkbookManager.UnregisterWorkbook(this);

                    // The new workbook set is created with the invariant culture rather than the
                    // user's culture.
                    var tempWorkbookSet = Factory.GetWorkbookSet(CultureInfo.InvariantCulture);
                    wbMain.ActiveWorkbook?.Close();

                    var ispreadWorkbook = tempWorkbookSet.Workbooks.OpenFromMemory(buffer);

                    wbMain.ActiveWorkbook = ispreadWorkbook;
                    
                    // The index sheet is built with the tax period end date before the legacy
                    // checks below scan the worksheets.
                    WorkbookUtils.CreateIndexSheet(wbMain.ActiveWorkbook, ThisTaxPeriod.EndDate, false);
                    WorkbookHasOldReconSheet = DoesWorkbookHaveOldReconSheets();
                    WorkbookHasOldTrialBalance = DoesWorkbookHaveOldTrialBalance();
                    SetLegacyObjectMenuVisibility();

                    WorkbookManager.RegisterWorkbook(this, wbMain);

                    wbMain.ActiveWorkbookSet.Calculation = Calculation.Automatic;
                    DoMappedCountForCells();

                    _workbookAttachmentUtils = new WorkbookAttachmentUtils(ispreadWorkbook, CalculationID, WorkBookID);
                }
                finally
                {
                    // Loading does not count as an edit. The modified flag is cleared and the
                    // originally locked set is released even if a step failed. The workbook is
                    // then marked as populated either way.
                    wbMain.ActiveWorkbook.IsModified = false;
                    lockedWorkbookSet.ReleaseLock();

                    UpdateWorkbookModifiedFlag(true);
                    //TP-18437 Mark workbook populated
                    WorkbookHasBeenPopulated = true;
                }
            }
        }

        /// <summary>
        /// Stops at the first recon sheet found; a workbook with no matching sheet returns false.
        /// </summary>
        private bool DoesWorkbookHaveOldReconSheets()
        {
            using (this.TraceFuncCallInfo())
            {
                foreach (var worksheet in wbMain.ActiveWorkbook.Worksheets.Cast<IWorksheet>())
                {
                    if (WorkbookUtils.IsReconSheet(worksheet))
                        return true;
                }
                return false;
            }
        }

        private bool DoesWorkbookHaveOldTrialBalance()
        {
            using (this.TraceFuncCallInfo())
            {
                foreach (var worksheet in wbMain.ActiveWorkbook.Worksheets.Cast<IWorksheet>())
                {
                    // Names are compared exactly, so a case difference does not count as a legacy
                    // trial balance sheet.
                    if (worksheet.Name == "RenveFen_TB" || worksheet.Name == "RenveFen_TB_ColumnFilter")
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This only ever hides btnTB and never makes it visible again.
        /// </summary>
        private void SetLegacyObjectMenuVisibility()
        {
            using (this.TraceFuncCallInfo())
            {
                if (!WorkbookHasOldTrialBalance)
                    btnTB.Visible = false;
            }
        }

        private void btnSum_Click(object sender, EventArgs e)
        {
            using (this.TraceFuncCallInfo(sender, e))
            {
                try
                {
                    XtraMessageBox.Show(this, "Not implemented yet", "Not Implemented",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    ex.HandleError();
                }
            }
        }

        private void btnSortAsc_Click(object sender, EventArgs e)
        {
            using (this.TraceFuncCallInfo(sender, e))
            {
                try
                {
                    XtraMessageBox.Show(this, "Not implemented yet", "Not Implemented",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    ex.HandleError();
                }
            }
        }

        private void btnSortDesc_Click(object sender, EventArgs e)
        {
            using (this.TraceFuncCallInfo(sender, e))
            {
                try
                {
                    XtraMessageBox.Show(this, "Not implemented yet", "Not Implemented",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    ex.HandleError();
                }
            }
        }
    }
}
