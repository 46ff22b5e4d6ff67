/*
 * Handles the user's work on the ITL grid dgvITL: it sets which toolbar buttons are enabled for
 * the current cell, opens editors and dialogs on clicks, and sends edited values to the server.
 * Each handler reads a cell's CellTag and the LocalData dictionaries kept on the grid's rows,
 * cells and columns to decide what applies. Server writes go through Utils.ServerPostCall with
 * LockInfo attached. After a write, LoadLists and PopulateGrid(true) rebuild the grid and
 * Program.DoRefresh is told of the change. The current-cell and value-changed handlers do nothing
 * while dgvITL.Redrawing is set, so a rebuild does not set button states or post values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class ITLControl : MappableControl
    {
        /// <summary>
        /// Opens a MappingPercentage dialog filled with the current percentage of the worksheet
        /// mapping for the current cell's ITL item. Nothing is sent unless the user confirms with
        /// OK. A cell without a CellTag is ignored.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell cell = dgvITL.CurrentCell;
                CellTag tag = (CellTag)cell.Tag;
                if (tag != null)
                {
                    Row row = dgvITL.Rows[cell.RowIndex].Tag as Row;

                    // A missing ItemID is looked up as 0 rather than stopping the handler.
                    long item_id = tag.ItemID ?? 0;

                    WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("ITL", string.Empty, item_id);

                    MappingPercentage msf = new MappingPercentage
                    {
                        Percentage = mapping.Percentage
                    };
                    if (msf.ShowDialog(this) == DialogResult.OK)
                    {
                        // The server is updated before the lists are reloaded and the grid
                        // rebuilt, so the rebuild happens only after the change has been posted.
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                        {
                            { "MappingID", mapping.ID },
                            { "Percentage", msf.Percentage },
                            { "LockInfo", LockInfo }
                        });

                        /*********************** UPDATE UI ***********************/
                        LoadLists();
                        PopulateGrid(true);
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Works out the toolbar buttons for the newly current cell. Flags on the row (Annotation,
        /// AddDelete) control the review, add-item and delete-item buttons. Flags on the column
        /// (AddDeleteColumn) control the add and delete tax-year buttons.
        /// </summary>
        private void dgvITL_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (!dgvITL.Redrawing)
                {
                    // Every button starts disabled, so a state left over from the previously
                    // selected cell never carries over. A button comes back on only when a
                    // populated flag on the new cell allows it.
                    btnAddTaxYear.Enabled = false;
                    btnDeleteTaxYear.Enabled = false;
                    btnDeleteItem.Enabled = false;

                    btnReviewComment.Enabled = false;

                    btnAddItem.Enabled = false;
                    btnDeleteItem.Enabled = false;

                    DataGridViewCell cell = dgvITL.CurrentCell;
                    AddDelete row_ad = null;
                    Row row = dgvITL.Rows[cell.RowIndex].Tag as Row;
                    if (row != null)
                    {
                        Annotation annotation = null;
                        // A missing entry, or an entry that is not an Annotation, leaves
                        // annotation null because of the as cast, so the review button stays off.
                        if (row.LocalData.ContainsKey("Annotation"))
                        {
                            annotation = row.LocalData["Annotation"] as Annotation;
                        }
                        if (annotation != null && annotation.IsPopulated)
                        {
                            if (annotation.AddReviewComments)
                            {
                                btnReviewComment.Enabled = true;
                            }
                        }
                        // AddDelete follows the same pattern: it must be present, of the right
                        // type and populated before its Add or Delete flag counts.
                        if (row.LocalData.ContainsKey("AddDelete"))
                        {
                            row_ad = row.LocalData["AddDelete"] as AddDelete;
                        }
                        if (row_ad != null && row_ad.IsPopulated)
                        {
                            if (row_ad.Add)
                            {
                                btnAddItem.Enabled = true;
                            }
                            if (row_ad.Delete)
                            {
                                btnDeleteItem.Enabled = true;
                            }
                        }
                    }

                    // Only columns after the first two can enable the tax-year buttons. For
                    // example, column index 2 qualifies, while 0 and 1 never do.
                    if (cell.ColumnIndex > 1 && cell.ColumnIndex < dgvITL.ColumnCount)
                    {
                        // Cells whose tag is a plain string are skipped. A null tag, or a tag of
                        // any other type, falls through to the column's flags.
                        if (cell.Tag == null || cell.Tag.GetType() != typeof(string))
                        {
                            Dictionary<string, object> ld = Grid.Columns[cell.ColumnIndex].LocalData;
                            AddDeleteColumn c_ad = null;
                            if (ld.ContainsKey("AddDeleteColumn"))
                            {
                                c_ad = ld["AddDeleteColumn"] as AddDeleteColumn;
                            }
                            if (c_ad != null && c_ad.IsPopulated)
                            {
                                if (c_ad.Add)
                                {
                                    btnAddTaxYear.Enabled = true;
                                }
                                if (c_ad.Delete)
                                {
                                    btnDeleteTaxYear.Enabled = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// CheckGridButtons gets the clicked row and the add and delete actions first. If it
        /// returns true, the click has been handled and nothing else runs. Otherwise journal and
        /// user-entry cells open the journal editor, and review-comment cells open the review
        /// comments view.
        /// </summary>
        private void dgvITL_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (CheckGridButtons(dgvITL, e.RowIndex, 
                new Action(() => { btnAddItem_Click(null, EventArgs.Empty); }), 
                new Action(() => { btnDeleteItem_Click(null, EventArgs.Empty); }),
                new Action(() => { btnAddItem_Click(null, EventArgs.Empty); }),
                new Action(() => { btnAddItem_Click(null, EventArgs.Empty); }))) return;

            try
            {
                DataGridViewCell cell = dgvITL.CurrentCell;
                CellTag tag = cell.Tag as CellTag;

                if (tag != null)
                {
                    // Both cell types open the editor, but only an ITLJournal cell sets the item
                    // type to DR and passes its item ID. A user-entry cell opens the editor with
                    // just the lock, company, calculation and "ITL" source set.
                    if (tag.CellType == CellType.ITLJournal || tag.CellType == CellType.ITLUserEntry)
                    {
                        if (tag.ItemID != null)
                        {
                            ITLJournalEditor ITLJE = new ITLJournalEditor
                            {
                                CurrentLockID = ThisLock.ID,
                                CurrentCompanyID = CurrentCompanyID,
                                CurrentCalculationID = ThisCalculation.ID,
                                CurrentItemSource = "ITL",
                            };
                            if (tag.CellType == CellType.ITLJournal)
                            {
                                ITLJE.CurrentItemType = JournalItemType.DR;
                                ITLJE.CurrentItemID = (int)tag.ItemID.Value;
                            }
                            // Initialise is called after all properties are assigned, so it sees
                            // the item type and ID when a journal cell supplied them. The dialog
                            // is modal and owned by this control.
                            ITLJE.Initialise();
                            ITLJE.ShowDialog(this);
                        }
                    }
                    else if (tag.CellType == CellType.ReviewComment)
                    {
                        Row row = dgvITL.CurrentRow.Tag as Row;
                        // Review comments need a calculation group. A row without one ignores the
                        // click.
                        if (row.CalculationGroup != null)
                        {
                            Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "ITL", row.CalculationGroup.Value, row.CalculationItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

        }

        /// <summary>
        /// Double-clicking an ITLTaxStat cell that is not in group ITL_K follows the item's
        /// worksheet mapping. It opens the workbook at the SheetLocation of the worksheet cell
        /// whose Identifier equals the mapping's ElementIdentifier. If the mapping is not
        /// populated, nothing opens.
        /// </summary>
        private void dgvITL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridViewCell cell = dgvITL.CurrentCell;
                CellTag tag = (CellTag)cell.Tag;
                
                if (tag != null)
                {
                    if (tag.CellType == CellType.ITLTaxStat)
                    {
                        Row row = dgvITL.Rows[cell.RowIndex].Tag as Row;

                        if (row.CalculationGroupCode != "ITL_K")
                        {
                            // As in SetPercentage_Click, a missing ItemID is looked up as 0.
                            long item_id = tag.ItemID ?? 0;

                            WorksheetMapping mapping = ThisWorksheetMappings.SelectDetail("ITL", string.Empty, item_id);

                            if (mapping.IsPopulated)
                            {
                                WorksheetCell worksheetCell = ThisWorksheetCells.Where(Cell => Cell.Identifier == mapping.ElementIdentifier).FirstOrDefault();

                                if (worksheetCell.IsPopulated)
                                {
                                    Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, worksheetCell.SheetLocation);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Turns a finished edit into a server update chosen by the cell type. ITLTaxStat values go
        /// to ITL/UpdateCellValue, possibly with journal details. Group titles go to
        /// UpdateCalculationGroup and line items go to UpdateCalculationItem. Afterwards, and also
        /// after any error, the lists are reloaded and the grid rebuilt.
        /// </summary>
        private void dgvITL_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!dgvITL.Redrawing)
                {
                    DataGridViewCell cell = dgvITL.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    CellTag tag = (CellTag)cell.Tag;

                    Row row = dgvITL.Rows[e.RowIndex].Tag as Row;

                    // Grid rows without a Row tag are ignored. A Row that has no populated
                    // CalculationGroup is treated as an error instead.
                    if (row == null)
                    {
                        return;
                    }

                    CalculationGroup calculation_group = null;
                    if (row.LocalData.ContainsKey("CalculationGroup"))
                    {
                        calculation_group = row.LocalData["CalculationGroup"] as CalculationGroup;
                    }
                    if (calculation_group == null || !calculation_group.IsPopulated)
                    {
                        // Exceptions thrown here reach the catch block, which reports the error
                        // and rebuilds the grid, dropping the edited value from the display.
                        throw new Exception("Missing row data!");
                    }

                    CalculationItem calculation_item = null;
                    if (row.LocalData.ContainsKey("CalculationItem"))
                    {
                        calculation_item = row.LocalData["CalculationItem"] as CalculationItem;
                    }

                    CompanyJournal journal = null;
                    if (row.LocalData.ContainsKey("CompanyJournal"))
                    {
                        journal = row.LocalData["CompanyJournal"] as CompanyJournal;
                    }

                    object validate = null;
                    if (row.LocalData.ContainsKey("Validate"))
                    {
                        validate = row.LocalData["Validate"];
                    }

                    if (tag.CellType == CellType.ITLTaxStat)
                    {
                        Dictionary<string, object> c_ld = new Dictionary<string, object>();

                        // The cell's ITLInfo is found by matching the column index against
                        // row.Cells. If no cell matches, c_ld stays an empty dictionary and the
                        // check below throws "Missing item data!".
                        Cell c = row.Cells
                            .Where(item => (item.ColumnIndex == e.ColumnIndex)).FirstOrDefault();
                        if (c != null)
                        {
                            c_ld = c.LocalData;
                        }

                        ITLInfo info = null;
                        if (c_ld.ContainsKey("ITLInfo"))
                        {
                            info = c_ld["ITLInfo"] as ITLInfo;
                        }
                        if (info == null || !info.IsPopulated)
                        {
                            throw new Exception("Missing item data!");
                        }

                        TaxYear year = null;
                        Dictionary<string, object> c_col = Grid.Columns[cell.ColumnIndex].LocalData;
                        if (c_col.ContainsKey("TaxYear"))
                        {
                            year = c_col["TaxYear"] as TaxYear;
                        }
                        if (year == null || !year.IsPopulated)
                        {
                            throw new Exception("Missing item data!");
                        }

                        // old is the value stored in ITLInfo and current is the parsed grid text.
                        // For example, old 1000 and a typed 1250 give a difference of 250, which
                        // is the amount offered in the journal dialog.
                        decimal old = info.Value;
                        decimal current = decimal.Parse(cell.Value.ToString());

                        string journalName = string.Empty;
                        string drDisplayText = string.Empty;
                        string crDisplayText = string.Empty;
                        // Journal details are considered only once the ITL is accepted. Otherwise
                        // the value is posted with all three journal strings left empty.
                        if (ThisITL.IsAccepted)
                        {
                            decimal difference = current - old;

                            bool addJournal = false;
                            // For a year that ends before the last accepted year starts,
                            // addJournal is set only for an ITL_C row whose item name equals the
                            // current tax year's description. For every other year, addJournal is
                            // always set.
                            if (year.EndDate < ThisLastAcceptedYear.StartDate)
                            {
                                if (calculation_group.Code == "ITL_C")
                                {
                                    if (calculation_item == null || !calculation_item.IsPopulated)
                                    {
                                        throw new Exception("Missing row data!");
                                    }
                                    if (calculation_item.Name == ThisTaxYear.Description)
                                    {
                                        addJournal = true;
                                    }
                                }
                            }
                            else
                            {
                                addJournal = true;
                            }

                            // The journal dialog is shown only when addJournal holds and the row
                            // belongs to ITL_K. That row must also carry a populated
                            // CompanyJournal, or the edit fails as missing row data.
                            if (addJournal && calculation_group.Code == "ITL_K")
                            {
                                if (journal == null || !journal.IsPopulated)
                                {
                                    throw new Exception("Missing row data!");
                                }
                                journalName = journal.Description;
                                drDisplayText = journal.DRJournal;
                                crDisplayText = journal.CRJournal;
                                // The dialog starts with the journal's description, its DR and CR
                                // texts, and the difference. Only the three texts are read back;
                                // the server receives current, not the dialog's Amount.
                                NewJournalDetails newJournalDetails = new NewJournalDetails
                                {
                                    JournalName = journalName,
                                    DRDisplayText = drDisplayText,
                                    CRDisplayText = crDisplayText,
                                    Amount = difference
                                };
                                // Cancelling rebuilds the grid, which discards the typed value,
                                // and returns before any server call.
                                if (newJournalDetails.ShowDialog(this) != DialogResult.OK)
                                {
                                    LoadLists();
                                    PopulateGrid(true);
                                    return;
                                }
                                // The user's edited journal name and DR and CR texts replace the
                                // defaults in the update below.
                                journalName = newJournalDetails.JournalName;
                                drDisplayText = newJournalDetails.DRDisplayText;
                                crDisplayText = newJournalDetails.CRDisplayText;
                            }
                        }

                        /*********************** UPDATE SERVER ***********************/
                        Utils.ServerPostCall<string>("ITL/UpdateCellValue", new Dictionary<string, object>
                        {
                            { "ITLItemID", (int)tag.ItemID.Value },
                            { "TaxPeriodID", CurrentTaxPeriodID },
                            { "Value", current },
                            { "Journal", journalName },
                            { "DRJournal", drDisplayText },
                            { "CRJournal", crDisplayText },
                            { "LockInfo", LockInfo }
                        });

                        /*********************** UPDATE UI ***********************/
                        Program.DoRefresh(this.Identity);
                    }
                    else if (tag.CellType == CellType.ITLGroupTitle)
                    {
                        // A cleared or null title sends nothing to the server. The grid is still
                        // rebuilt afterwards.
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            /*********************** UPDATE SERVER ***********************/
                            Utils.ServerPostCall<string>("ITL/UpdateCalculationGroup", new Dictionary<string, object>
                            {
                                { "TaxPeriodID", CurrentTaxPeriodID },
                                { "CalculationGroupID", (int)tag.ItemID.Value },
                                { "DisplayText", cell.Value.ToString() },
                                { "LockInfo", LockInfo }
                            });

                            /*********************** UPDATE UI ***********************/
                            Program.DoRefresh(this.Identity);
                        }
                    }
                    else if (tag.CellType == CellType.ITLLineItem)
                    {
                        // Line-item text follows the same rule: only a non-empty value is posted.
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                        {
                            /*********************** UPDATE SERVER ***********************/
                            Utils.ServerPostCall<string>("ITL/UpdateCalculationItem", new Dictionary<string, object>
                            {
                                { "TaxPeriodID", CurrentTaxPeriodID },
                                { "CalculationItemID", (int)tag.ItemID.Value },
                                { "DisplayText", cell.Value.ToString() },
                                { "LockInfo", LockInfo }
                            });

                            /*********************** UPDATE UI ***********************/
                            Program.DoRefresh(this.Identity);
                        }
                    }

                    // Runs for every cell type, including types that match none of the branches
                    // above, so the grid is always rebuilt after an edit.
                    LoadLists();
                    PopulateGrid(true);
                }
            }
            catch (Exception ex)
            {
                // Rebuilding after the error resets the grid, so an edit that failed is not left
                // showing.
                Program.HandleError(ex);

                LoadLists();
                PopulateGrid(true);
            }
        }

        /// <summary>
        /// Runs on every selection change, whatever the Redrawing state, and passes the grid to
        /// SetNumOp.
        /// </summary>
        private void dgvITL_SelectionChanged(object sender, EventArgs e)
        {

            SetNumOp(dgvITL);

        }

        /// <summary>
        /// The designer's component container is disposed only on an explicit dispose and only if
        /// it was created. base.Dispose runs in both cases and always runs last.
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
