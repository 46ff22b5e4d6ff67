/*
 * Handles the CTL grid's cell events and exposes its calculation options. Metadata sits in three
 * places: row Tags hold a Grid.Row whose LocalData dictionary carries entries such as
 * CalculationGroup, AddDelete and Annotation; cell Tags hold a CellTag with a CellType and ItemID;
 * Grid.Columns carry per-column LocalData. Selection changes read that metadata to enable or
 * disable the toolbar buttons. Clicks open journal editors, review comments or a mapped workbook
 * location. An edited cell becomes an XmlDataGridMultiplePaste update that is sent through
 * OneClickDataGridMultiplePasteApi. After a save, a cancelled journal or an error, the view is
 * rebuilt with LoadLists followed by PopulateGrid(true).
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data.Grid;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Client.Forms.Dialogs;
using System.Linq;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.UserControls.Base;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTLControl : MappableControl
    {
        #region Grid Buttons
        /// <summary>
        /// Every action button is first disabled, then re-enabled only from the current row's
        /// Annotation and AddDelete entries and the current column's AddDeleteColumn entry, so a
        /// row or column without metadata leaves its buttons off.
        /// </summary>
        private void dgvCTL_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // While the grid reports it is redrawing, the handler returns and leaves button
                // states as they were.
                if (dgvCTL.Redrawing)
                {
                    return;
                }

                btnAddTaxYear.Enabled = false;
                btnDeleteTaxYear.Enabled = false;
                btnDeleteItem.Enabled = false;
                btnReviewComment.Enabled = false;

                btnAddItem.Enabled = false;
                btnDeleteItem.Enabled = false;

                DataGridViewCell cell = dgvCTL.CurrentCell;
                AddDelete ad = null;
                // A row Tag that is not a Grid.Row gives null here, so none of the row-based
                // buttons are enabled.
                var row = dgvCTL.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                if (row != null)
                {
                    if (row.LocalData.ContainsKey("Annotation"))
                    {
                        var annotation = row.LocalData["Annotation"] as Annotation;
                        // The review comment button needs all three: an annotation that is
                        // present, populated, and allows review comments.
                        if (annotation != null && annotation.IsPopulated && annotation.AddReviewComments)
                        {
                            btnReviewComment.Enabled = true;
                        }
                    }

                    if (row.LocalData.ContainsKey("AddDelete"))
                    {
                        ad = row.LocalData["AddDelete"] as AddDelete;
                    }

                    // Add and Delete are independent flags, so a row can allow either one, both or
                    // neither.
                    if (ad != null && ad.IsPopulated)
                    {
                        if (ad.Add)
                        {
                            btnAddItem.Enabled = true;
                        }

                        if (ad.Delete)
                        {
                            btnDeleteItem.Enabled = true;
                        }
                    }
                }

                // Only columns from index 2 onward can enable the tax-year buttons; for example a
                // cell in column 1 leaves both disabled.
                if (cell.ColumnIndex > 1 && cell.ColumnIndex < dgvCTL.ColumnCount)
                {
                    // Cells whose Tag is a string are skipped; a null Tag or any non-string Tag
                    // goes on to the column check.
                    if (cell.Tag == null || cell.Tag.GetType() != typeof(string))
                    {
                        // Column metadata is looked up in Grid.Columns at the same index as the
                        // grid cell's column.
                        var dict = Grid.Columns[cell.ColumnIndex].LocalData;
                        AddDeleteColumn adc = null;
                        if (dict.ContainsKey("AddDeleteColumn"))
                        {
                            adc = dict["AddDeleteColumn"] as AddDeleteColumn;
                        }

                        if (adc != null && adc.IsPopulated)
                        {
                            if (adc.Add)
                            {
                                btnAddTaxYear.Enabled = true;
                            }

                            if (adc.Delete)
                            {
                                btnDeleteTaxYear.Enabled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Exceptions are passed to Program.HandleError rather than escaping the event
                // handler.
                Program.HandleError(x);
            }
        }
        #endregion
        #region Cell Mouse Events
        /// <summary>
        /// CheckGridButtons runs first with four callbacks; three of them call btnAddItem_Click and
        /// one calls btnDeleteItem_Click. If it returns true, the click is treated as handled and
        /// the cell logic below is skipped.
        /// </summary>
        private void dgvCTL_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (
                CheckGridButtons(
                    dgvCTL,
                    e.RowIndex,
                    () => btnAddItem_Click(null, EventArgs.Empty),
                    () => btnDeleteItem_Click(null, EventArgs.Empty),
                    () => btnAddItem_Click(null, EventArgs.Empty),
                    () => btnAddItem_Click(null, EventArgs.Empty)
                )
            )
            {
                return;
            }

            try
            {
                // This is a direct cast, so a Tag of another type throws and is reported below. A
                // null Tag simply does nothing.
                CellTag ct = (CellTag)dgvCTL.CurrentCell.Tag;
                if (ct != null)
                {
                    if (ct.CellType == CellType.CTLJournal || ct.CellType == CellType.CTLAcceptedJournal)
                    {
                        if (ct.ItemID != null)
                        {
                            // The editor is given the lock, company and calculation, with "CTL" as
                            // the item source, before anything specific to the cell type.
                            CTLJournalEditor ctlJournal = new CTLJournalEditor
                            {
                                CurrentLockID = ThisLock.ID,
                                CurrentCompanyID = CurrentCompanyID,
                                CurrentCalculationID = ThisCalculation.ID,
                                CurrentItemSource = "CTL"
                            };

                            // Only ad hoc CTLJournal cells pass an item type and ID. A
                            // CTLAcceptedJournal cell opens the editor without them.
                            if (ct.CellType == CellType.CTLJournal)
                            {
                                ctlJournal.CurrentItemType = JournalItemType.AdHoc;
                                // ItemID is narrowed from its nullable value to int for the
                                // editor.
                                ctlJournal.CurrentItemID = (int)ct.ItemID.Value;
                            }

                            // Initialise must run before ShowDialog, which opens the editor
                            // modally over this control.
                            ctlJournal.Initialise();
                            ctlJournal.ShowDialog(this);
                        }
                    }
                    else if (ct.CellType == CellType.RenveFenComments)
                    {
                        // Comment cells open review comments for the row's calculation group and
                        // item, and only when the group is set.
                        var cg = dgvCTL.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                        if (cg.CalculationGroup != null)
                        {
                            Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "CTL",
                            (int)cg.CalculationGroup, cg.CalculationItem);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// A double-click on a Locked cell tries to find its worksheet mapping and open the
        /// workbook at the mapped sheet location.
        /// </summary>
        private void dgvCTL_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var jumpToCell = new WorksheetJumpContext();
                DataGridViewCell cell = dgvCTL.CurrentCell;
                CellTag ct = (CellTag)cell.Tag;
                if (ct != null)
                {
                    if (ct.CellType == CellType.Locked)
                    {
                        var gr = dgvCTL.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                        // Rows in the CTL_K group never jump to the workbook.
                        if (gr.CalculationGroupCode == "CTL_K")
                        {
                            return;
                        }
                        // A missing ItemID becomes 0 here, and that value is used for the mapping
                        // lookup.
                        var ln = ct.ItemID.GetValueOrDefault();
                        jumpToCell.mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "CTL", string.Empty,
                            ln);
                        if (jumpToCell.mapping.IsPopulated)
                        {
                            // The first worksheet cell accepted by the jump context's IsMappedCell
                            // predicate is used. The workbook opens only if that result is
                            // populated.
                            var item = ThisWorksheetCells.Where(jumpToCell.IsMappedCell).FirstOrDefault();
                            if (item.IsPopulated)
                            {
                                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, item.SheetLocation);
                            }
                        }


                    }
                }
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Turns one edited cell into an update record. A single edit is saved at once; during a
        /// multiple paste the record is left on the event args.
        /// </summary>
        private void dgvCTL_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {

            var classToInitialize = new CellValueChangeContext();
            classToInitialize.e = e;
            var listToPass = new List<XmlDataGridMultiplePaste>();

            try
            {
                // Edits raised while the grid is redrawing are ignored, so rebuilding the grid
                // does not trigger saves.
                if (dgvCTL.Redrawing)
                {
                    return;
                }

                DataGridViewCell cell = dgvCTL.Rows[classToInitialize.e.RowIndex].Cells[classToInitialize.e.ColumnIndex];
                CellTag ct = (CellTag)cell.Tag;
                var row = dgvCTL.Rows[classToInitialize.e.RowIndex].Tag as RenveFen.Data.Grid.Row;
                if (row == null)
                {
                    return;
                }

                CalculationGroup cg = null;

                if (row.LocalData.ContainsKey("CalculationGroup"))
                {
                    cg = row.LocalData["CalculationGroup"] as CalculationGroup;
                }


                // A missing or unpopulated group throws. The catch below reports it and reloads
                // the grid, which discards the edited value.
                if (cg == null || !cg.IsPopulated)
                {
                    throw new Exception("Missing row data!");
                }

                CalculationItem ci = null;

                if (row.LocalData.ContainsKey("CalculationItem"))
                {
                    ci = row.LocalData["CalculationItem"] as CalculationItem;
                }

                CompanyJournal cj = null;

                if (row.LocalData.ContainsKey("CompanyJournal"))
                {
                    cj = row.LocalData["CompanyJournal"] as CompanyJournal;
                }



                // Locked cells hold numeric amounts and need both the row's CTLInfo and the
                // column's TaxYear; if either is missing, an exception is thrown.
                if (ct.CellType == CellType.Locked)
                {
                    var dict = new Dictionary<string, dynamic>();
                    // CTLInfo is taken from the first row cell that IsInfoCell accepts. If there
                    // is none, the empty dictionary leads to the "Missing item data!" exception.
                    var cell2 = row.Cells.Cast<Cell>().Where(classToInitialize.IsInfoCell).FirstOrDefault();
                    if (cell2 != null)
                    {
                        dict = cell2.LocalData;
                    }

                    CTLInfo ctlInfo = null;

                    if (dict.ContainsKey("CTLInfo"))
                    {
                        ctlInfo = dict["CTLInfo"] as CTLInfo;
                    }


                    if (ctlInfo == null || !ctlInfo.IsPopulated)
                    {
                        throw new Exception("Missing item data!");
                    }

                    TaxYear yr = null;
                    var dict2 = Grid.Columns[cell.ColumnIndex].LocalData;

                    if (dict2.ContainsKey("TaxYear"))
                    {
                        yr = dict2["TaxYear"] as TaxYear;
                    }


                    if (yr == null || !yr.IsPopulated)
                    {
                        throw new Exception("Missing item data!");
                    }

                    var originalValue = ctlInfo.Value;
                    // The cell value is unboxed straight to decimal, so a value of any other type
                    // throws.
                    var thisValue = (decimal)cell.Value;

                    string itemName = string.Empty;
                    string drJournal = string.Empty;
                    string crJournal = string.Empty;

                    // Journal details are only gathered once the CTL is accepted; otherwise the
                    // journal fields stay empty strings.
                    if (ThisCTL.IsAccepted)
                    {
                        var difference = thisValue - originalValue;
                        bool newJournal = false;

                        // For a year that ends before the last accepted year starts, only a CTL_C
                        // row whose item name matches the current tax year's description is
                        // flagged. Any later year is always flagged.
                        if (yr.EndDate < ThisLastAcceptedYear.StartDate)
                        {
                            if (cg.Code == "CTL_C")
                            {
                                if (ci == null || !ci.IsPopulated)
                                {
                                    throw new Exception("Missing row data!");
                                }

                                if (ci.Name == ThisTaxYear.Description)
                                {
                                    newJournal = true;
                                }
                            }
                        }
                        else
                        {
                            newJournal = true;
                        }

                        // The dialog appears only for flagged CTL_K rows. For example, an original
                        // of 1000 edited to 1200 opens it prefilled from the company journal with
                        // Amount 200.
                        if (newJournal && cg.Code == "CTL_K")
                        {
                            if (cj == null || !cj.IsPopulated)
                            {
                                throw new Exception("Missing row data!");
                            }

                            itemName = cj.Description;
                            drJournal = cj.DRJournal;
                            crJournal = cj.CRJournal;
                            var journalDetails = new NewJournalDetails
                            {
                                JournalName = itemName,
                                DRDisplayText = drJournal,
                                CRDisplayText = crJournal,
                                Amount = difference
                            };

                            // Cancelling reloads lists and grid, putting the old value back
                            // without saving anything.
                            if (journalDetails.ShowDialog(this) != DialogResult.OK)
                            {
                                LoadLists();
                                PopulateGrid(true);
                                return;
                            }

                            // Names and journal texts edited in the dialog replace the prefilled
                            // ones.
                            itemName = journalDetails.JournalName;
                            drJournal = journalDetails.DRDisplayText;
                            crJournal = journalDetails.CRDisplayText;
                        }
                    }

                    classToInitialize.e.ValueToUpdate = new XmlDataGridMultiplePaste
                    {
                        TaxPeriodID = CalculationID,
                        CalculationItemID = (long)ct.ItemID,
                        CellValue = thisValue,
                        JournalName = itemName,
                        DRJournal = drJournal,
                        CRJournal = crJournal,
                        CellType = CellType.Locked,
                        ControlType = "CTL"
                    };

                    // The record is both stored on the event args and added to the list sent
                    // below.
                    listToPass.Add(classToInitialize.e.ValueToUpdate);
                }
                else if (ct.CellType == CellType.GroupComments)
                {
                    // Group comments are always sent, even when cleared, because Convert.ToString
                    // turns a null value into an empty string.
                    classToInitialize.e.ValueToUpdate = new XmlDataGridMultiplePaste
                {
                    TaxPeriodID = CurrentTaxPeriodID,
                        GroupCalculationID = (long)ct.ItemID,
                        CellDisplaytext = Convert.ToString(cell.Value),
                        CellType = CellType.GroupComments,
                        ControlType = "CTL"
                    };

                    listToPass.Add(classToInitialize.e.ValueToUpdate);
                }
                else if (ct.CellType == CellType.Comments && cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                {
                    // Reached only for non-empty item comments; clearing an item comment adds
                    // nothing to listToPass.
                    classToInitialize.e.ValueToUpdate = new XmlDataGridMultiplePaste
                {
                    TaxPeriodID = CurrentTaxPeriodID,
                        CalculationItemID = (long)ct.ItemID,
                        CellDisplaytext = cell.Value.ToString(),
                        CellType = CellType.Comments,
                        ControlType = "CTL"
                    };

                    listToPass.Add(classToInitialize.e.ValueToUpdate);
                }

                // During a multiple paste nothing is sent here. A single edit calls the API even
                // when listToPass is empty, then reloads lists and grid and refreshes the view for
                // Identity.
                if (!classToInitialize.e.MultiplePasteCells)
                {
                    var oneClickClientApi = new OneClickDataGridMultiplePasteApi();
                    oneClickClientApi.UpDateCellValuesChanges(listToPass, LockInfo);
                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
            }

            catch (Exception x)
            {
                // After reporting the error, the grid is rebuilt so it does not keep showing an
                // unsaved value.
                Program.HandleError(x);
                LoadLists();
                PopulateGrid(true);
            }
        }
        #endregion
        #region Grid Events
        private void dgvCTL_SelectionChanged(object sender, EventArgs e)
        {
            // SetNumOp is rerun on every selection change of the grid.
            SetNumOp(dgvCTL);
        }
        #endregion
        #region Epic 1361
        /// <summary>
        /// Returns the options object held by the control as it is, not a copy made here.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }
        #endregion
        #region Generic Calculation Interface 

        /// <summary>
        /// Trial balance availability comes directly from the TBAvailable flag of the current
        /// options.
        /// </summary>
        public override bool HasTrialBalance()
        {
            return ThisCalcOptions.TBAvailable;
        }
        #endregion
    }

}
