/*
 * Handles edits to the deferred tax continuity grid. When a cell changes, the handler reads the
 * row's and cell's tag data, then picks an update by cell type and calculation group. The update
 * is either sent to the server at once or left on the event args for a multiple paste. Formula
 * cells in the DTC_E group open a dialog that splits a foreign currency adjustment and post it.
 * Other formula cells turn a closing carrying amount or tax base change into a journaled update,
 * and input cells send their text. After a single edit or any error the lists are reloaded and the
 * grid repopulated; the overrides expose the options and dispose components.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    /// <summary>Contains the GridView control for the Deferred Tax Continuity Standard Calculation.</summary>
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Raised for each edited or pasted cell. For single edits it saves the change and rebuilds
        /// the grid itself. During a multiple paste it only fills e.ValueToUpdate and the one-item
        /// list, so no save or reload happens here.
        /// </summary>
        private void dgvDTC_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                List<XmlDataGridMultiplePaste> listToUpdate = new List<XmlDataGridMultiplePaste>();
                // Used to summarise log files, not used now
                CalculationControlNames calcInfo = new CalculationControlNames()
                {
                    controlType = @"DTC"
                };

                List<string> cellHistoryList = new List<string>();

                // Nothing is done while the grid reports Redrawing, so value changes raised in
                // that state are neither saved nor followed by another reload.
                if (!dgvDTC.Redrawing)
                {
                    DataGridViewCell gridCell = dgvDTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // A direct cast: a tag of another type throws, and a null tag fails on the
                    // CellType read below. Either way the catch block reports the error and
                    // reloads the grid.
                    CellTag thisCellTag = (CellTag) gridCell.Tag;
                    // If the row tag is not a Row, the LocalData access below throws and is
                    // handled by the catch block.
                    Row thisRow = dgvDTC.Rows[e.RowIndex].Tag as Row;
                    // DTInfo and CalculationGroup are optional row entries; a missing key or wrong
                    // type leaves the variable null.
                    DTCInfo thisDTInfo = null;
                    if (thisRow.LocalData.ContainsKey(@"DTInfo"))
                    {
                        thisDTInfo = thisRow.LocalData[@"DTInfo"] as DTCInfo;
                    }

                    CalculationGroup thisCGroup = null;
                    if (thisRow.LocalData.ContainsKey(@"CalculationGroup"))
                    {
                        thisCGroup = thisRow.LocalData[@"CalculationGroup"] as CalculationGroup;
                    }

                    bool getJournalInfo = false;
                    if (thisCellTag.CellType == CellType.Formula)
                    {
                        // Populated DTC_E rows carry foreign currency adjustment data per cell
                        // rather than per row. The column's local data must hold a populated
                        // DTFCAInfo, otherwise the thrown exception is caught and the grid
                        // reloaded.
                        if (thisCGroup != null && thisCGroup.IsPopulated && thisCGroup.Code == @"DTC_E")
                        {
                            // Do FCA rows
                            Dictionary<string, object> localCellData = thisRow.GetCellLocalData(gridCell.ColumnIndex);
                            if (localCellData.Count == 0)
                                throw new Exception("Missing cell data!");

                            DTFCAInfo thisFCAInfo = null;
                            if (localCellData.ContainsKey(@"DTFCAInfo"))
                            {
                                thisFCAInfo = localCellData[@"DTFCAInfo"] as DTFCAInfo;
                            }

                            if (thisFCAInfo == null || thisFCAInfo.IsPopulated == false)
                                throw new Exception("Missing cell data!");

                            // Unboxing cast: the cell value must be a boxed decimal, or an
                            // InvalidCastException goes to the catch block.
                            decimal newFCATotal = (decimal) gridCell.Value;

                            // The stored VA value is shown negated and negated back when posted.
                            // With VAValue 250 the dialog shows -250, and leaving it unchanged
                            // posts ValueVA as 250. The IS, equity and goodwill amounts are
                            // flipped the same way.
                            DTCFCADetails dlg = new DTCFCADetails()
                            {
                                FCAAmount = newFCATotal,
                                VAAmount = -1 * thisFCAInfo.VAValue
                            };
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                var parameters = new Dictionary<string, object>
                                {
                                    {@"CalcHeaderID", ThisCalculation.ID},
                                    {@"DTFCAID", thisFCAInfo.ID},
                                    {@"Total", newFCATotal},
                                    {@"ValueVA", -1 * dlg.VAAmount},
                                    {@"ValueIS", -1 * dlg.ISAmount},
                                    {@"ValueEquity", -1 * dlg.EquityAmount},
                                    {@"ValueGoodwill", -1 * dlg.GoodwillAmount},
                                    {@"LockInfo", LockInfo}
                                };

                                // A cancelled dialog posts nothing, but for a single edit the grid
                                // is still reloaded below, which puts back the server value.
                                Utils.ServerPostCall<string>(@"DTC/DoFCA", parameters);
                            } // else do nothing
                        }
                        else
                        {
                            // Rows with no populated DTInfo return at once, which also skips the
                            // reload at the end of the handler.
                            if (thisDTInfo == null || thisDTInfo.IsPopulated == false)
                                return;

                            // In foreign currency view only the ClosingCA column leads to an
                            // update; edits in any other column leave getJournalInfo false and
                            // send nothing.
                            if (_showFC)
                            {
                                // We are dealing with foreign currencies
                                decimal newFCAmount = thisDTInfo.FCClosingCA;
                                switch (dgvDTC.Columns[e.ColumnIndex].Name)
                                {
                                    case @"ClosingCA":
                                        newFCAmount = (decimal) gridCell.Value;
                                        getJournalInfo = true;
                                        break;
                                }

                                if (getJournalInfo)
                                {
                                    // The foreign currency record carries only the new closing
                                    // carrying amount; ODT and CTB are zero and all journal texts
                                    // are empty.
                                    e.ValueToUpdate = new XmlDataGridMultiplePaste
                                    {
                                        CalcHeaderID = ThisCalculation.ID,
                                        IsFC = _showFC,
                                        CalculationItemID = thisCellTag.ItemID.Value,
                                        ODT = 0.0M,
                                        CCA = newFCAmount,
                                        CTB = 0.0M,
                                        JournalName = string.Empty,
                                        DRJournal = string.Empty,
                                        CRJournal = string.Empty,
                                        CellType = CellType.Formula,
                                        ControlType = @"DTC"
                                    };
                                    listToUpdate.Add(e.ValueToUpdate);

                                    // In a multiple paste the record is only left on
                                    // e.ValueToUpdate; otherwise it is sent at once as a one-item
                                    // list with the lock info.
                                    if (!e.MultiplePasteCells)
                                    {
                                        OneClickDataGridMultiplePasteApi us = new OneClickDataGridMultiplePasteApi();
                                        us.UpDateCellValuesChanges(listToUpdate, LockInfo);
                                    }
                                }
                            }
                            else
                            {
                                // Both amounts start from the stored values, so the column that
                                // was not edited is sent unchanged.
                                decimal newCAAmount = thisDTInfo.ClosingCA;
                                decimal newTBAmount = thisDTInfo.ClosingTB;
                                switch (dgvDTC.Columns[e.ColumnIndex].Name)
                                {
                                    case @"ClosingCA":
                                        newCAAmount = (decimal) gridCell.Value;
                                        getJournalInfo = true;
                                        break;

                                    case @"ClosingTB":
                                        newTBAmount = (decimal) gridCell.Value;
                                        getJournalInfo = true;
                                        break;
                                }

                                if (getJournalInfo)
                                {
                                    // msgbox to get journal details or not
                                    decimal oldODTValue = DTCInfo.GetDT(thisDTInfo.ClosingCA, thisDTInfo.ClosingTB, thisDTInfo.ClosingRate);
                                    // The edit is written into the row's DTCInfo object in place;
                                    // a cancel below undoes it only by reloading the lists and
                                    // grid.
                                    thisDTInfo.ClosingCA = newCAAmount;
                                    thisDTInfo.ClosingTB = newTBAmount;
                                    decimal newODTAmount = DTCInfo.GetDT(thisDTInfo.ClosingCA, thisDTInfo.ClosingTB, thisDTInfo.ClosingRate) - oldODTValue;

                                    // Default journal texts. A non-empty DefaultJournal on the row
                                    // replaces the credit text and also stops either journal
                                    // dialog from opening.
                                    string newJournalName = @"Deferred tax - standing journal";
                                    string newDRDisplayText = @"Deferred tax balance sheet";
                                    string newCRDisplayText = @"Deferred tax income statement";
                                    if (string.IsNullOrEmpty(thisDTInfo.DefaultJournal) == false)
                                    {
                                        newCRDisplayText = thisDTInfo.DefaultJournal;
                                    }
                                    // Rows in groups DTC_A and DTC_B never open a journal dialog
                                    // and are sent with the default or DefaultJournal texts.
                                    if (thisCGroup.Code != @"DTC_A" && thisCGroup.Code != @"DTC_B")
                                    {
                                        // See if a new journal name and
                                        // journal string needs to be created 

                                        if (ThisCalcOptions.NewJNMethodValid)
                                        {
                                            // The journal details dialog opens only when the row
                                            // has no default journal.
                                            if (string.IsNullOrEmpty(thisDTInfo.DefaultJournal))
                                            {
                                                // When NewJNMethodValid is set, this dialog is
                                                // seeded with the name and both journal texts but,
                                                // unlike the other branch, not the deferred tax
                                                // change.
                                                DTCNewJournalDetails dlg = new DTCNewJournalDetails();
                                                dlg.SetName(newJournalName);
                                                dlg.SetDebitJournal(newDRDisplayText);
                                                dlg.SetCreditJournal(newCRDisplayText);
                                                if (dlg.ShowDialog(this) != DialogResult.OK)
                                                {
                                                    // A cancel
                                                    LoadLists(false);
                                                    // Cancelling reloads and returns without setting
                                                    // e.ValueToUpdate. The same happens during a
                                                    // multiple paste, so that cell is left out of the
                                                    // batch.
                                                    PopulateGrid(true);
                                                    return; 
                                                }
                                                else
                                                {
                                                    newJournalName = dlg.JournalName;
                                                    newDRDisplayText = dlg.DRDisplayText;
                                                    newCRDisplayText = dlg.CRDisplayText;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (string.IsNullOrEmpty(thisDTInfo.DefaultJournal))
                                            {
                                                DTCJournalDetails dlg = new DTCJournalDetails();
                                                dlg.SetName(newJournalName);
                                                dlg.SetDebitJournal(newDRDisplayText);
                                                dlg.SetCreditJournal(newCRDisplayText);
                                                // This dialog is also shown the deferred tax change
                                                // computed above.
                                                dlg.SetAmount(newODTAmount);
                                                if (dlg.ShowDialog(this) != DialogResult.OK)
                                                {
                                                    // A cancel
                                                    LoadLists(false);
                                                    PopulateGrid(true);
                                                    return;
                                                }
                                                else
                                                {
                                                    // All good
                                                    newJournalName = dlg.JournalName;
                                                    newDRDisplayText = dlg.DRDisplayText;
                                                    newCRDisplayText = dlg.CRDisplayText;
                                                }
                                            }
                                        }
                                    }

                                    // ODT carries the deferred tax before the edit, not the
                                    // change, and CCA and CTB carry the new closing amounts.
                                    e.ValueToUpdate = new XmlDataGridMultiplePaste
                                    {
                                        CalcHeaderID = ThisCalculation.ID,
                                        IsFC = _showFC,
                                        CalculationItemID = thisCellTag.ItemID.Value,
                                        ODT = oldODTValue,
                                        CCA = newCAAmount,
                                        CTB = newTBAmount,
                                        JournalName = newJournalName,
                                        DRJournal = newDRDisplayText,
                                        CRJournal = newCRDisplayText,
                                        CellType = CellType.Formula,
                                        ControlType = @"DTC"
                                    };
                                    listToUpdate.Add(e.ValueToUpdate);

                                    if (!e.MultiplePasteCells)
                                    {
                                        OneClickDataGridMultiplePasteApi us = new OneClickDataGridMultiplePasteApi();
                                        us.UpDateCellValuesChanges(listToUpdate, LockInfo);
                                    }
                                }
                            }
                         }
                    }
                    else if (thisCellTag.CellType == CellType.Input)
                    {
                        // A null or empty input cell sends nothing, but a single edit still
                        // reloads the grid below.
                        if (gridCell.Value != null && string.IsNullOrEmpty(gridCell.Value.ToString()) == false)
                        {
                            e.ValueToUpdate = new XmlDataGridMultiplePaste
                            {
                                CalcHeaderID = ThisCalculation.ID,
                                CalculationItemID = thisCellTag.ItemID.Value,
                                TemplateCalculationID = thisRow.CalculationItem.Value,
                                CellDisplaytext = gridCell.Value.ToString(),
                                CellType = CellType.Input,
                                ControlType = @"DTC"
                            };
                            listToUpdate.Add(e.ValueToUpdate);

                            // Same rule as the formula paths: sent at once for a single edit,
                            // batched through e.ValueToUpdate during a multiple paste.
                            if (!e.MultiplePasteCells)
                            {
                                OneClickDataGridMultiplePasteApi us = new OneClickDataGridMultiplePasteApi();
                                us.UpDateCellValuesChanges(listToUpdate, LockInfo);
                            }
                        }
                    }

                    // The reload runs only for single edits, so a paste does not rebuild the grid
                    // after every cell.
                    if (!e.MultiplePasteCells)
                    {
                        LoadLists(false);
                        PopulateGrid(true);
                        // After the local rebuild, Program.DoRefresh is passed this control's
                        // Identity.
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure above, including the missing-data exceptions, is reported at medium
                // severity. The grid is then rebuilt so values in the cells match the reloaded
                // lists.
                Program.HandleError(ex, Program.Severity.Medium);
                LoadLists(false);
                PopulateGrid(true);
            }
        }


        private void dgvDTC_SelectionChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, passing this grid to SetNumOp.
            SetNumOp(dgvDTC);
        }

        /// <summary>
        /// Returns the options object held by the control itself, not a copy made here.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        /// <summary>
        /// Returns the calculation type currently held by the control.
        /// </summary>
        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

        /// <summary>
        /// Whether a trial balance exists is read from the TBAvailable flag of the current options.
        /// </summary>
        public override bool HasTrialBalance()
        {
            return ThisCalcOptions.TBAvailable;
        }

        /// <summary>
        /// Designer components are disposed only when disposing is true, while the base class is
        /// always called with the same flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
    }
}
