/*
 * Handles mouse and edit events on the deferred tax grid dgvDTC. A click on a linked cell opens a
 * journal editor, and a click on a review cell opens review comments for that row's calculation
 * group. A double-click on a value cell finds the worksheet mapping for its column and opens the
 * workbook at the mapped cell. An edited value or free-text cell is posted to the server through
 * "TRDTC/UpdateItem" or "TRDTC/UpdateCalculationItem", after which the lists are reloaded, the
 * grid is rebuilt and Program.DoRefresh(Identity) is called. The _showFC flag decides which
 * columns are treated as editable values and which mapping codes apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Data.Grid;
using DevExpress.XtraLayout.Utils;
using RenveFen.Logic.Services;
using RenveFen.Logic.Interfaces;
using RenveFen.Helpers;
using RenveFen.Forms.Calculations;
using static RenveFen.Helpers.Utils;
using RenveFen.Helpers.GridView;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : Base.MappableControl
    {
        /// <summary>
        /// Works from dgvDTC.CurrentCell rather than the event's indices, and cells whose tag is
        /// null do nothing.
        /// </summary>
        private void dgvDTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                CellTag cellTag = (CellTag)dgvDTC.CurrentCell.Tag;
                if (cellTag != null)
                {
                    if (cellTag.CellType == CellType.LinkedCell)
                    {
                        if (cellTag.ItemID != null)
                        {
                            // The editor is given the current lock, company and tax-return year
                            // before Initialise, so it edits the item under the same lock this
                            // control holds.
                            TRDTJournalEditor tRDTJournalEditor = new TRDTJournalEditor { CurrentLockID = ThisLock.ID, CurrentCompanyID = CurrentCompanyID, CurrentCalculationID = CurrentTRYearID };
                            tRDTJournalEditor.CurrentItemID = (long)cellTag.ItemID;
                            tRDTJournalEditor.Initialise();
                            tRDTJournalEditor.ShowDialog(this);
                            // Runs whatever the dialog result was: this control reloads first,
                            // then other views sharing Identity are told to refresh.
                            DoRefresh();
                            Program.DoRefresh(Identity);
                        }
                    }
                    else if (cellTag.CellType == CellType.TRReviewCell)
                    {
                        Row row = dgvDTC.CurrentRow.Tag as Row;
                        // Review comments are keyed by calculation group, so rows without a group
                        // are skipped silently.
                        if (row.CalculationGroup == null)
                        {
                            return;
                        }
                        Program.MainTCForm.ShowTRReviewComments(this, CurrentCompanyID, CurrentTRYearID, "DTC", (long)row.CalculationGroup, row.CalculationItem);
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
                DataGridViewCell cell = dgvDTC.CurrentCell;
                CellTag cellTag = (CellTag)cell.Tag;
                if (cellTag != null
                    && cellTag.CellType == CellType.CalculationItemValue)
                {
                    // Rows in group "DTC_E" have no workbook drill-down.
                    if ((dgvDTC.Rows[cell.RowIndex].Tag as Row).CalculationGroupCode == "DTC_E")
                    {
                        return;
                    }
                    // A missing ItemID becomes 0 for the mapping lookup.
                    long tRDTCalculationItemID = cellTag.ItemID ?? 0;
                    string subNormMapping = string.Empty;
                    // In foreign currency mode only ClosingCA maps (to "FCCCA"). Otherwise
                    // ClosingCA maps to "CCA" and ClosingTB to "CTB". Any other column leaves the
                    // sub-mapping empty, and it is still passed to SelectDetail.
                    if (_showFC)
                    {
                        if (dgvDTC.Columns[cell.ColumnIndex].Name is "ClosingCA")
                        {
                            subNormMapping = "FCCCA";
                        }
                    }
                    else
                    {
                        switch (dgvDTC.Columns[cell.ColumnIndex].Name)
                        {
                            case "ClosingCA":
                                subNormMapping = "CCA"; break;
                            case "ClosingTB":
                                subNormMapping = "CTB"; break;
                        }
                    }
                    // The mapping is selected by area "TRDTC", the sub-mapping code and the item
                    // ID, and the workbook is opened only when a populated mapping is found.
                    var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRDTC", subNormMapping, tRDTCalculationItemID);
                    if (mapping.IsPopulated)
                    {
                        // Takes the first worksheet cell linked to the mapping's ID, and opens the
                        // workbook at that cell's SheetLocation.
                        WorksheetCell tRWorkbookCell = ThisWorksheetCells.Where(wc => wc.TRWBMappingID == mapping.ID).FirstOrDefault();
                        if (tRWorkbookCell.IsPopulated)
                        {
                            Program.MainTCForm.ShowTRWorkbook(CurrentCompanyID, CurrentTRYearID, ThisLock.ID, tRWorkbookCell.SheetLocation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dgvDTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Value changes raised while the grid reports Redrawing are ignored, so nothing is
                // posted and no reload happens.
                if (!dgvDTC.Redrawing)
                {
                    DataGridViewCell cell = dgvDTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    CellTag cellTag = (CellTag)cell.Tag;

                    Row row = dgvDTC.Rows[e.RowIndex].Tag as Row;
                    DTCInfo tRDTCalculationItem = null;
                    // The row's LocalData may hold the item under "DTInfo" and its group under
                    // "CalculationGroup". Either may be absent, in which case it stays null.
                    if (row.LocalData.ContainsKey("DTInfo"))
                    {
                        tRDTCalculationItem = row.LocalData["DTInfo"] as DTCInfo;
                    }
                    CalculationGroup tRDTCalculationGroup = null;
                    if (row.LocalData.ContainsKey("CalculationGroup"))
                    {
                        tRDTCalculationGroup = row.LocalData["CalculationGroup"] as CalculationGroup;
                    }

                    bool cellModified = false;
                    if (cellTag.CellType == CellType.CalculationItemValue)
                    {
                        // An unpopulated item returns before the reload at the end of the method,
                        // so the typed value is not posted.
                        if (tRDTCalculationItem == null || !tRDTCalculationItem.IsPopulated)
                        {
                            return;
                        }
                        if (_showFC)
                        {
                            // In foreign currency mode the stored FCClosingCA is used unless the
                            // ClosingCA column was edited. The post sends zero for ODT and CTB and
                            // empty journal names.
                            decimal fcccaValue = tRDTCalculationItem.FCClosingCA;
                            if (dgvDTC.Columns[e.ColumnIndex].Name is "ClosingCA")
                            {
                                fcccaValue = (decimal)cell.Value;
                                cellModified = true;
                            }
                            if (cellModified)
                            {
                                string action = "TRDTC/UpdateItem";
                                Dictionary<string, object> data = new Dictionary<string, object>()
                                {
                                    { "TRYearID" , CurrentTRYearID },
                                    { "IsFC" ,  _showFC },
                                    { "TRDTCalculationItemID" , (long)cellTag.ItemID },
                                    { "ODT" , 0 },
                                    { "CCA" , fcccaValue },
                                    { "CTB" , 0 },
                                    { "JournalName" , string.Empty },
                                    { "DRJournal" , string.Empty },
                                    { "CRJournal" , string.Empty },
                                    { "LockInfo", LockInfo }
                                };
                                ServerPostCall<string>(action, data);
                            }
                        }
                        else
                        {
                            // Each closing value starts from the stored figure and only the edited
                            // column replaces it. For example, with ClosingCA stored as 1200,
                            // editing ClosingTB to 500 posts CCA 1200 and CTB 500.
                            decimal ccaValue = tRDTCalculationItem.ClosingCA;
                            decimal tbValue = tRDTCalculationItem.ClosingTB;
                            switch (dgvDTC.Columns[e.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    ccaValue = (decimal)cell.Value;
                                    cellModified = true;
                                    break;
                                case "ClosingTB":
                                    tbValue = (decimal)cell.Value;
                                    cellModified = true;
                                    break;
                            }
                            if (cellModified)
                            {
                                // The deferred tax is computed before the new values are written
                                // into the item, so it reflects the previous closing amounts and
                                // is sent as "ODT". Moving it below the two assignments would send
                                // the new figure instead.
                                decimal tempDT = DTCInfo.GetDT(tRDTCalculationItem.ClosingCA, tRDTCalculationItem.ClosingTB, tRDTCalculationItem.ClosingRate);
                                tRDTCalculationItem.ClosingCA = ccaValue;
                                tRDTCalculationItem.ClosingTB = tbValue;
                                string tempJournalName = "Deferred tax - standing journal";
                                string tempDRJournal = "Deferred tax balance sheet";
                                string tempCRJournal = "Deferred tax income statement";

                                // An item's DefaultJournal, when set, replaces the default credit
                                // journal name.
                                if (!string.IsNullOrEmpty(tRDTCalculationItem.DefaultJournal))
                                {
                                    tempCRJournal = tRDTCalculationItem.DefaultJournal;
                                }
                                // The dialog is pre-filled with the current names. OK takes the
                                // names entered by the user, while cancel rebuilds the grid from
                                // reloaded lists and returns without posting the edit.
                                if (tRDTCalculationGroup.Code is not "DTC_A" and not "DTC_B" && string.IsNullOrEmpty(tempCRJournal))
                                {
                                    RenveFen.Forms.Dialogs.DTCNewJournalDetails dial = new RenveFen.Forms.Dialogs.DTCNewJournalDetails();
                                    dial.SetName(tempJournalName); dial.SetDebitJournal(tempDRJournal); dial.SetCreditJournal(tempCRJournal);
                                    if (dial.ShowDialog(this) == DialogResult.OK)
                                    {
                                        tempJournalName = dial.JournalName;
                                        tempDRJournal = dial.DRDisplayText;
                                        tempCRJournal = dial.CRDisplayText;
                                    }
                                    else
                                    {
                                        LoadLists(); PopulateGrid(true);
                                        return;
                                    }
                                }
                                string action = "TRDTC/UpdateItem";
                                Dictionary<string, object> data = new Dictionary<string, object>()
                                {
                                    { "TRYearID" , CurrentTRYearID },
                                    { "IsFC" ,  _showFC },
                                    { "TRDTCalculationItemID" , (long)cellTag.ItemID },
                                    { "ODT" , tempDT },
                                    { "CCA" , ccaValue },
                                    { "CTB" , tbValue },
                                    { "JournalName" , tempJournalName },
                                    { "DRJournal" , tempDRJournal },
                                    { "CRJournal" , tempCRJournal },
                                    { "LockInfo", LockInfo }
                                };
                                ServerPostCall<string>(action, data);
                            }
                        }
                    }
                    else if (cellTag.CellType == CellType.FreeTextCell && cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                    {
                        string action = "TRDTC/UpdateCalculationItem";
                        Dictionary<string, object> data = new Dictionary<string, object>()
                        {
                            { "TRYearID" , CurrentTRYearID },
                            { "TRDTCalculationItemID" , (long)cellTag.ItemID },
                            { "CalculationItemID" , row.CalculationItem.Value },
                            { "DisplayText" , cell.Value.ToString() },
                            { "LockInfo", LockInfo }
                        };
                        ServerPostCall<string>(action, data);
                    }
                    // Each path that gets this far reloads lists before repopulating the grid, so
                    // the grid shows the data as reloaded after any post rather than the raw typed
                    // value.
                    LoadLists(); PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                // After reporting the error, the grid is rebuilt from reloaded lists so it does
                // not keep the edit that failed.
                Program.HandleError(ex);
                LoadLists(); PopulateGrid(true);
            }
        }

        private void dgvDTC_SelectionChanged(object sender, EventArgs e)
        {
            // The whole grid is handed to SetNumOp on every selection change.
            SetNumOp(dgvDTC);
        }

        /// <summary>
        /// Disposes the designer's components container only on managed disposal and only when it
        /// exists, then lets the base control finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
