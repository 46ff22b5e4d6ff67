/*
 * Turns edits in the RTL grid into saved calculation inputs and supplies this control's
 * calculation options to the base class. When a cell changes, the handler gathers context from
 * local-data dictionaries: group, item and journal from the row, RTL info from the cell, and tax
 * year from the column. It then builds one XmlDataGridMultiplePaste record for a Value,
 * Description or Comment cell. For accepted RTLs, a value edit in an in-scope RTL_K row first asks
 * for adjustment journal details. A single-cell edit is saved at once, followed by LoadLists,
 * PopulateGrid and a program refresh; any exception is reported and the grid reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTLControl : RenveFen.Client.UserControls.Base.MappableControl
    {
        /// <summary>
        /// Each branch adds at most one record to gridInputsToSave, so a call saves zero or one
        /// input. Missing context data is raised as an exception and ends up in the catch block.
        /// There the edit is dropped by reloading the grid from stored data.
        /// </summary>
        private void dgvRTL_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            List<RenveFen.Data.XmlDataGridMultiplePaste> gridInputsToSave = new List<Data.XmlDataGridMultiplePaste>();
            var ManageTBControlNames = new CalculationControlNames { controlType = "RTL" };

            List<string> identifiedControls = new List<string>();

            try
            {
                // Changes raised while dgvRTL reports it is redrawing are ignored, so values
                // written by PopulateGrid are not treated as user edits and saved again.
                if (!dgvRTL.Redrawing)
                {
                    var currentCell = dgvRTL.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // The cast itself succeeds on a null tag, but reading CellType from it then
                    // throws, which the catch block handles.
                    var currentCellTag = (RenveFen.Data.CellTag)currentCell.Tag;

                    // Rows whose tag is not a Data.Grid.Row reach the else branch and return
                    // without building or saving anything.
                    if (dgvRTL.Rows[e.RowIndex].Tag is Data.Grid.Row)
                    {
                        Data.Grid.Row row = (Data.Grid.Row)dgvRTL.Rows[e.RowIndex].Tag;
                        RenveFen.Data.CalculationGroup group = null;
                        if (row.LocalData.ContainsKey("CalculationGroup"))
                        {
                            group = row.LocalData["CalculationGroup"] as RenveFen.Data.CalculationGroup;
                        }
                        // Every cell type needs a populated calculation group, even Description
                        // and Comment cells that never read it.
                        if (group == null || !group.IsPopulated)
                        {
                            throw new Exception("Missing row data!");
                        }

                        // The item and journal are optional at this point and are checked only on
                        // the acceptance paths that use them.
                        RenveFen.Data.CalculationItem item = null;
                        if (row.LocalData.ContainsKey("CalculationItem"))
                        {
                            item = row.LocalData["CalculationItem"] as RenveFen.Data.CalculationItem;
                        }

                        RenveFen.Data.CompanyJournal journal = null;
                        if (row.LocalData.ContainsKey("CompanyJournal"))
                        {
                            journal = row.LocalData["CompanyJournal"] as RenveFen.Data.CompanyJournal;
                        }

                        if (row.LocalData.ContainsKey("Validate"))
                        {
                            var val = row.LocalData["Validate"];
                        }

                        switch (currentCellTag.CellType)
                        {
                            case Data.CellType.Value:
                                #region Value
                                {
                                    Dictionary<string, object> rowLocalData = new Dictionary<string, object>();
                                    // The model cell is matched by column index. If none matches,
                                    // rowLocalData stays empty, RTLInfo is not found and "Missing
                                    // item data!" is thrown.
                                    Data.Grid.Cell cell = row.Cells.FirstOrDefault(c => c.ColumnIndex == currentCell.ColumnIndex);
                                    if (cell != null)
                                    {
                                        rowLocalData = cell.LocalData;
                                    }

                                    RenveFen.Data.RTLInfo rtlItem = null;
                                    if (rowLocalData.ContainsKey("RTLInfo"))
                                    {
                                        rtlItem = rowLocalData["RTLInfo"] as RenveFen.Data.RTLInfo;
                                    }
                                    if (rtlItem == null || !rtlItem.IsPopulated)
                                    {
                                        throw new Exception("Missing item data!");
                                    }

                                    RenveFen.Data.TaxYear row_taxYear = null;
                                    // Tax years are read from the model column, so each value
                                    // column carries its own TaxYear.
                                    var currColLD = Grid.Columns[currentCell.ColumnIndex].LocalData;
                                    if (currColLD.ContainsKey("TaxYear"))
                                    {
                                        row_taxYear = currColLD["TaxYear"] as RenveFen.Data.TaxYear;
                                    }
                                    if (row_taxYear == null || !row_taxYear.IsPopulated)
                                    {
                                        throw new Exception("Missing item data!");
                                    }

                                    decimal previousValue = rtlItem.Value;
                                    // Unboxing requires the cell to hold a decimal; any other type
                                    // throws InvalidCastException, which the catch block handles.
                                    decimal enteredValue = (decimal)currentCell.Value;
                                    string pNewJournalName = string.Empty;
                                    string pDRDisplayText = string.Empty;
                                    string pCRDisplayText = string.Empty;

                                    #region Adjustment Journals
                                    // Adjustment journals apply only once the RTL is accepted;
                                    // before that, the entered value is saved with empty journal
                                    // fields.
                                    if (ThisRTL.Accepted)
                                    {
                                        // For example, with a stored value of 1,000 and an entered
                                        // value of 1,250, the dialog proposes an amount of 250.
                                        // Lowering the value to 900 proposes -100.
                                        decimal difference = enteredValue - previousValue;

                                        bool inThisTaxYear = false;
                                        // A column whose year ends before the last accepted year
                                        // starts is treated as pre-acceptance. There,
                                        // inThisTaxYear is set only for RTL_C rows whose item name
                                        // equals ThisTaxYear.Description; every later year counts
                                        // as in scope.
                                        if (row_taxYear.EndDate < ThisLastAcceptedYear.StartDate)
                                        {
                                            // Pre-acceptance years
                                            if (group.Code == "RTL_C")
                                            {
                                                if (item == null || !item.IsPopulated)
                                                {
                                                    throw new Exception("Missing row data!");
                                                }

                                                if (item.Name == ThisTaxYear.Description)
                                                {
                                                    inThisTaxYear = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Post-acceptance years
                                            inThisTaxYear = true;
                                        }

                                        // The journal dialog opens only for in-scope rows of group
                                        // RTL_K, which must carry a populated CompanyJournal.
                                        if (inThisTaxYear && group.Code == "RTL_K")
                                        {
                                            // K value (Adjustments)
                                            if (journal == null || !journal.IsPopulated)
                                            {
                                                throw new Exception("Missing row data!");
                                            }

                                            pNewJournalName = journal.Description;
                                            pDRDisplayText = journal.DRJournal;
                                            pCRDisplayText = journal.CRJournal;

                                            // Display the Journal Dialog
                                            NewJournalDetails pDlg = new NewJournalDetails
                                            {
                                                JournalName = pNewJournalName,
                                                DRDisplayText = pDRDisplayText,
                                                CRDisplayText = pCRDisplayText,
                                                Amount = difference
                                            };

                                            // Cancelling reloads the lists and grid to discard the
                                            // typed value and returns directly, so nothing is
                                            // saved and no error is reported.
                                            if (pDlg.ShowDialog(this) != DialogResult.OK)
                                            {
                                                // Cancelled
                                                LoadLists();
                                                PopulateGrid(true);
                                                return;
                                            }

                                            // Whatever the user changed in the dialog replaces the
                                            // journal's defaults in the saved record.
                                            pNewJournalName = pDlg.JournalName;
                                            pDRDisplayText = pDlg.DRDisplayText;
                                            pCRDisplayText = pDlg.CRDisplayText;
                                        }
                                    }
                                    #endregion Adjustment Journals

                                    // Value records are keyed by CalculationItemID. The journal
                                    // fields stay empty strings unless the dialog ran.
                                    e.ValueToUpdate = new Data.XmlDataGridMultiplePaste
                                    {
                                        TaxPeriodID = CurrentTaxPeriodID,
                                        CalculationItemID = currentCellTag.ItemID.Value,
                                        CellValue = enteredValue,
                                        JournalName = pNewJournalName,
                                        DRJournal = pDRDisplayText,
                                        CRJournal = pCRDisplayText,
                                        CellType = Data.CellType.Value,
                                        ControlType = "RTL"
                                    };

                                    gridInputsToSave.Add(e.ValueToUpdate);

                                    break;
                                }
                            #endregion

                            case Data.CellType.Description:
                                #region Description
                                // A null or empty description produces no record. With a null
                                // ValueToUpdate, the save step below does nothing.
                                if (currentCell.Value != null && !string.IsNullOrEmpty(currentCell.Value.ToString()))
                                {
                                    // Descriptions belong to the group and are keyed by
                                    // GroupCalculationID, whereas comments use CalculationItemID.
                                    e.ValueToUpdate = new Data.XmlDataGridMultiplePaste() { TaxPeriodID = CurrentTaxPeriodID, GroupCalculationID = currentCellTag.ItemID.Value, CellDisplaytext = currentCell.Value.ToString(), CellType = Data.CellType.Description, ControlType = "RTL" };
                                    gridInputsToSave.Add(e.ValueToUpdate);
                                }
                                break;
                            #endregion

                            case Data.CellType.Comment:
                                #region Comment
                                // As with descriptions, clearing a comment to empty produces no
                                // record.
                                if (currentCell.Value != null && !string.IsNullOrEmpty(currentCell.Value.ToString()))
                                {
                                    e.ValueToUpdate = new Data.XmlDataGridMultiplePaste() { TaxPeriodID = CurrentTaxPeriodID, CalculationItemID = currentCellTag.ItemID.Value, CellDisplaytext = currentCell.Value.ToString(), CellType = Data.CellType.Comment, ControlType = "RTL" };
                                    gridInputsToSave.Add(e.ValueToUpdate);
                                }
                                break;
                                #endregion
                        }
                    }
                    else
                    {
                        return;
                    }

                    //Save
                    if (!e.MultiplePasteCells && e.ValueToUpdate != null)
                    {

                        //Save the value
                        RenveFen.Client.Helpers.OneClickDataGridMultiplePasteApi obj;
                        obj = new RenveFen.Client.Helpers.OneClickDataGridMultiplePasteApi();

                        // The record goes to the API together with this control's LockInfo.
                        obj.UpDateCellValuesChanges(gridInputsToSave, this.LockInfo);
                        // Reloading after the save makes the grid show stored values, not the raw
                        // typed ones.
                        LoadLists();
                        PopulateGrid(true);


                        // Other views tied to this control's identity are refreshed after the
                        // save.
                        Program.DoRefresh(this.Identity);

                    }

                }

            }
            catch (Exception ex)
            {
                //Handle Error
                Program.HandleError(ex, Program.Severity.Medium);


                //Reset
                LoadLists();
                // The reset restores the grid from stored data, so a failed edit leaves no unsaved
                // value on screen.
                PopulateGrid(true);
            }
        }

        private void dgvRTL_SelectionChanged(object sender, EventArgs e)
        {
            // The numeric display for the current selection is recalculated from dgvRTL each time
            // the selection changes.
            this.SetNumOp(this.dgvRTL);
        }

        #region Overrides
        /// <summary>
        /// Returns the options held by this control without copying or recalculating them.
        /// </summary>
        public override RenveFen.Data.CalcOptions.GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        public override RenveFen.Data.CalculationSelection GetCalculationTypeSelection()
        {
            // Returns the calculation type this control was set up with.
            return CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            // Trial balance availability is read from the same options object that GetCalcOptions
            // returns.
            return ThisCalcOptions.TBAvailable;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose; in both cases the base
            // class still runs its own disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
