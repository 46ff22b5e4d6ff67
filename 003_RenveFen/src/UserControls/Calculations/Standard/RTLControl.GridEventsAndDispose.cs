/*
 * Handles user actions on the RTL grid. A click on a comments cell opens review comments for the
 * row's calculation group. A double click on a detail cell opens the workbook at the worksheet
 * location mapped to that item. An edited cell is posted to the server as a value, section name or
 * item name update, depending on the cell's CellTag type. After each handled edit,
 * Program.DoRefresh runs and LoadLists and PopulateGrid rebuild the grid; the catch also rebuilds
 * it, so a failed edit shows the stored values again. Edits are ignored while dgvRTL.Redrawing is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTLControl : RenveFen.UserControls.Base.MappableControl
    {
        #region Events

        private void dgvRTL_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The handler reads CurrentCell rather than e's indexes. A tag that is not a
                // CellTag makes the cast throw, and Program.HandleError reports it. A null tag
                // passes the cast and is skipped by the check below.
                RenveFen.Data.CellTag ThisCellTag = (RenveFen.Data.CellTag)dgvRTL.CurrentCell.Tag;
                if (ThisCellTag != null)
                {
                    if (ThisCellTag.CellType == RenveFen.Data.CellType.Comments)
                    {
                        // Show comments
                        RenveFen.Data.Grid.Row Item = dgvRTL.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                        // Rows without a calculation group have no ID to attach comments to, so
                        // the click does nothing for them.
                        if (Item.CalculationGroup == null) return;
                        long CalculationGroupID = Item.CalculationGroup.Value;
                        // Comments are keyed by company, tax period, the "RTL" section code, the
                        // group ID and the row's calculation item.
                        Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CurrentTaxPeriodID, "RTL", CalculationGroupID, Item.CalculationItem, null);
                    }
                }
            }
            catch (Exception ex)
            { Program.HandleError(ex); }
        }

        private void dgvRTL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                RenveFen.Data.WorksheetMapping mapping;
                var ThisCell = dgvRTL.CurrentCell;
                RenveFen.Data.CellTag ThisCellTag = (RenveFen.Data.CellTag)ThisCell.Tag;
                if (ThisCellTag != null)
                {
                    if (ThisCellTag.CellType == RenveFen.Data.CellType.Detail)
                    {
                        // Load worksheet
                        long itmId = ThisCellTag.ItemID.GetValueOrDefault();
                        // The mapping is looked up by this detail item's ID under "RTL" with an
                        // empty second key. A null ItemID becomes 0 through GetValueOrDefault.
                        mapping = RenveFen.Data.SelectHelper.SelectDetail(ThisWorksheetMappings, "RTL", string.Empty, itmId);
                        if (mapping.IsPopulated)
                        {
                            // A worksheet cell matches when it belongs to the mapping and its
                            // company and tax period equal the current ones or are null.
                            // FirstOrDefault keeps list order, so a null-company entry listed
                            // before a company-specific one is chosen first.
                            var thisWorksheetCell = ThisWorksheetCells.Where(x => x.MappingID == mapping.ID && (x.CompanyID == CurrentCompanyID || x.CompanyID == null) && (x.TaxPeriodID == CurrentTaxPeriodID || x.TaxPeriodID == null)).FirstOrDefault();
                            if (thisWorksheetCell != null && thisWorksheetCell.IsPopulated)
                            {
                                // The workbook opens at the matched sheet location under the ID of
                                // the current lock.
                                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, thisWorksheetCell.SheetLocation);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { Program.HandleError(ex); }
        }

        private void dgvRTL_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvRTL.Redrawing == false)
                {
                    var thisCell = dgvRTL.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    RenveFen.Data.CellTag ThisCellTag = (RenveFen.Data.CellTag)thisCell.Tag;
                    var thisRow = dgvRTL.Rows[e.RowIndex].Tag as RenveFen.Data.Grid.Row;

                    if (thisRow != null)
                    {
                        // Populate row variables
                        RenveFen.Data.CalculationGroup thisCalculationGroup = null;
                        if (thisRow.LocalData.ContainsKey("CalculationGroup"))
                            thisCalculationGroup = thisRow.LocalData["CalculationGroup"] as RenveFen.Data.CalculationGroup;
                        // Every edit type needs the row's calculation group. A missing or
                        // unpopulated group throws, and the catch reports it and reloads the grid,
                        // which discards the edit.
                        if (thisCalculationGroup == null || thisCalculationGroup.IsPopulated == false) throw new Exception("Missing row data!");

                        RenveFen.Data.CalculationItem thisCalculationItem = null;
                        if (thisRow.LocalData.ContainsKey("CalculationItem"))
                            thisCalculationItem = thisRow.LocalData["CalculationItem"] as RenveFen.Data.CalculationItem;

                        RenveFen.Data.CompanyJournal thisCompanyJournal = null;
                        if (thisRow.LocalData.ContainsKey("CompanyJournal"))
                            thisCompanyJournal = thisRow.LocalData["CompanyJournal"] as RenveFen.Data.CompanyJournal;

                        // UPDATE
                        if (ThisCellTag.CellType == RenveFen.Data.CellType.Detail)
                        {
                            // Populate cell variables
                            var thisCellLocalData = new Dictionary<string, object>();
                            // The row cell is found by comparing against the column object at the
                            // edited index, so Grid.Columns must be in the same order as dgvRTL's
                            // columns.
                            var thisRowCell = thisRow.Cells.Where(x => x.Column == Grid.Columns[e.ColumnIndex]).FirstOrDefault();
                            if (thisRowCell != null) thisCellLocalData = thisRowCell.LocalData;

                            RenveFen.Data.RTLInfo thisValue = null;
                            if (thisCellLocalData.ContainsKey("RTLInfo"))
                                thisValue = thisCellLocalData["RTLInfo"] as RenveFen.Data.RTLInfo;
                            // The RTLInfo in the cell's local data supplies the old value used to
                            // compute the journal amount below.
                            if (thisValue == null || thisValue.IsPopulated == false) throw new Exception("Missing item data!");

                            RenveFen.Data.TaxYear thisTaxYear = null;
                            var thisColumnLocalData = Grid.Columns[thisCell.ColumnIndex].LocalData;
                            if (thisColumnLocalData.ContainsKey("TaxYear"))
                                thisTaxYear = thisColumnLocalData["TaxYear"] as RenveFen.Data.TaxYear;
                            if (thisTaxYear == null || thisTaxYear.IsPopulated == false) throw new Exception("Missing item data!");

                            decimal thisOldValue = thisValue.Value;
                            // This unboxing cast needs the cell to hold a decimal. Any other type,
                            // or null, throws, and the catch restores the stored value.
                            decimal thisNewValue = (decimal)thisCell.Value;
                            string thisDescription = string.Empty;
                            string thisDRJournal = string.Empty;
                            string thisCRJournal = string.Empty;

                            // Journal details can only come from the dialog when the RTL is
                            // accepted. Otherwise description and both journals are posted as
                            // empty strings.
                            if (ThisRTL.Accepted == true)
                            {
                                // For example, an old value of 1,000 and a new one of 1,250 give
                                // an amount of 250 for the dialog. A decrease gives a negative
                                // amount.
                                decimal thisAmount = thisNewValue - thisOldValue;
                                bool thisNewJournal = false;
                                // A year ending before the last accepted year starts sets
                                // thisNewJournal only for an "RTL_C" row whose item name equals
                                // the current tax year's description. Any other year always sets
                                // it.
                                if (thisTaxYear.EndDate < ThisLastAcceptedYear.StartDate)
                                {
                                    if (thisCalculationGroup.Code == "RTL_C")
                                    {
                                        if (thisCalculationItem == null || thisCalculationItem.IsPopulated == false) throw new Exception("Missing row data!");
                                        if (thisCalculationItem.Name == ThisTaxYear.Description) thisNewJournal = true;
                                    }
                                }
                                else
                                {
                                    thisNewJournal = true;
                                }

                                // The dialog opens only when thisNewJournal is set and the group
                                // is "RTL_K". It is prefilled from the row's company journal
                                // description, its debit and credit accounts, and the computed
                                // amount.
                                if (thisNewJournal == true && thisCalculationGroup.Code == "RTL_K")
                                {
                                    if (thisCompanyJournal == null || thisCompanyJournal.IsPopulated == false) throw new Exception("Missing row data!");
                                    thisDescription = thisCompanyJournal.Description;
                                    thisDRJournal = thisCompanyJournal.DRJournal;
                                    thisCRJournal = thisCompanyJournal.CRJournal;

                                    RenveFen.Forms.Dialogs.NewJournalDetails pForm = new RenveFen.Forms.Dialogs.NewJournalDetails();
                                    pForm.JournalName = thisDescription;
                                    pForm.DRDisplayText = thisDRJournal;
                                    pForm.CRDisplayText = thisCRJournal;
                                    pForm.Amount = thisAmount;
                                    var pResult = pForm.ShowDialog(this);
                                    // Cancelling posts nothing and reloads the lists and grid,
                                    // which puts the stored value back into the edited cell.
                                    if (pResult != DialogResult.OK)
                                    {
                                        LoadLists();
                                        PopulateGrid(true);
                                        return;
                                    }
                                    else
                                    {
                                        // Whatever the user typed in the dialog replaces the
                                        // company journal defaults in the post.
                                        thisDescription = pForm.JournalName;
                                        thisDRJournal = pForm.DRDisplayText;
                                        thisCRJournal = pForm.CRDisplayText;
                                    }
                                }
                            }

                            string strMethodName = "RTL/UpdateCellValue";
                            // ItemID is a nullable value cast to Int32, so a null ID throws here
                            // before anything is posted. LockInfo goes with the request, along
                            // with the tax period and the new value.
                            var strArgs = new Dictionary<string, object> {
													{ "RTLItemID", (Int32)ThisCellTag.ItemID },
													{ "TaxPeriodID", CurrentTaxPeriodID },
													{ "Value", thisNewValue },
													{ "Journal", thisDescription },
													{ "DRJournal", thisDRJournal },
													{ "CRJournal", thisCRJournal },
													{ "LockInfo", LockInfo } };
                            // The string the server returns is not used. A failed call surfaces as
                            // an exception and takes the catch path.
                            RenveFen.Helpers.Utils.ServerPostCall<string>(strMethodName, strArgs);

                            // The refresh runs with this control's Identity before the local
                            // reload at the end.
                            Program.DoRefresh(Identity);
                        }
                        else if (ThisCellTag.CellType == RenveFen.Data.CellType.CalculationSection)
                        {
                            // Empty text is never posted, so clearing a section name has no
                            // effect. The reload below shows the stored name again.
                            if (thisCell.Value != null && string.IsNullOrEmpty(thisCell.Value.ToString()) == false)
                            {
                                // A section cell's ItemID is sent as the calculation group ID,
                                // with the cell text as the new display text.
                                string strMethodName = "RTL/UpdateCalculationGroup";
                                var strArgs = new Dictionary<string, object> {
												{ "TaxPeriodID", CurrentTaxPeriodID },
												{ "CalculationGroupID", (Int32)ThisCellTag.ItemID },
												{ "DisplayText", thisCell.Value.ToString() },
												{ "LockInfo", LockInfo } };
                                RenveFen.Helpers.Utils.ServerPostCall<string>(strMethodName, strArgs);

                                Program.DoRefresh(Identity);
                            }
                        }
                        else if (ThisCellTag.CellType == RenveFen.Data.CellType.RenveFenCalculationItem)
                        {
                            // As with sections, a blank item name is not posted and is restored by
                            // the reload.
                            if (thisCell.Value != null && string.IsNullOrEmpty(thisCell.Value.ToString()) == false)
                            {
                                // An item cell's ItemID is sent as the calculation item ID.
                                string strMethodName = "RTL/UpdateCalculationItem";
                                var strArgs = new Dictionary<string, object> {
												{ "TaxPeriodID", CurrentTaxPeriodID },
												{ "CalculationItemID", (Int32)ThisCellTag.ItemID },
												{ "DisplayText", thisCell.Value.ToString() },
												{ "LockInfo", LockInfo } };
                                RenveFen.Helpers.Utils.ServerPostCall<string>(strMethodName, strArgs);

                                Program.DoRefresh(Identity);
                            }
                        }

                        // The reload runs after every edit on a tagged row, including cell types
                        // that match none of the branches above.
                        LoadLists();
                        PopulateGrid(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // After the error is reported, the lists and grid are rebuilt so the cell shows
                // the stored value rather than the rejected edit.
                Program.HandleError(ex);
                LoadLists();
                PopulateGrid(true);
            }
        }
        private void dgvRTL_SelectionChanged(object sender, EventArgs e)
        {
            // Each change of selection passes the grid to SetNumOp.
            SetNumOp(dgvRTL);
        }

        #endregion Events

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class is disposed in both cases so that it can release its own resources.
            base.Dispose(disposing);
        }
    }
}
