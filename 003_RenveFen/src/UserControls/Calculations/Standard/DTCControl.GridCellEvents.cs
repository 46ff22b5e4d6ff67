/*
 * Handles clicks, double-clicks, edits and selection changes on the dgvDTC grid. Each handler
 * reads the CellTag stored on the cell's Tag and the Row stored on the grid row's Tag, including
 * that Row's LocalData entries, to decide what to do. Clicks open related forms. Double-clicks
 * jump to the workbook cell mapped to a value. Edits post to the DTC/DoFCA, DTC/UpdateItem or
 * DTC/UpdateCalculationItem server calls, then rebuild the grid with LoadLists followed by
 * PopulateGrid(true). The _showFC flag switches which columns count as editable and which values
 * are sent. Exceptions in the click, double-click and edit handlers go to Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Forms.Base;
using System.Windows.Forms.Layout;
using RenveFen.Forms.Dialogs;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Calculations;
using RenveFen.Data.Metadata;
using RenveFen.Tracer;
using MoreLinq;
using RenveFen.Forms.Reporting;
using RenveFen.TaxObjects;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Helpers;
using RenveFen.Helpers.Calcs;
using RenveFen.Utilities;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        private void dgvDTC_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // When CheckGridButtons returns true, the click counts as handled and the cell-tag
            // dispatch below is skipped. The four lambdas reuse the add, delete, up and down
            // button handlers, in that order.
            if (CheckGridButtons(
                dgvDTC,
                e.RowIndex,
                () =>
                {
                    btnAddNew_Click(null, EventArgs.Empty);
                },
                () =>
                {
                    btnDelete_Click(null, EventArgs.Empty);
                },
                () =>
                {
                    btnUp_Click(null, EventArgs.Empty);
                },
                () =>
                {
                    btnDown_Click(null, EventArgs.Empty);
                })) return;

            try
            {
                // A null tag does nothing. A Tag of another type, or a null CurrentCell, throws
                // and ends up in Program.HandleError.
                var tag = (CellTag)dgvDTC.CurrentCell.Tag;

                if (tag != null)
                {
                    if (tag.CellType == CellType.DTCScope)
                    {
                        // A scope cell opens the DTCOB view for the current company, tax period
                        // and lock.
                        Program.MainTCForm.ShowDTCOB(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                    }
                    else if (tag.CellType == CellType.DTItemName)
                    {
                        var itemID = tag.ItemID;
                        if (itemID.HasValue)
                        {
                            // The journal editor is modal. Once it closes, the grid is refreshed
                            // locally and through Program.DoRefresh(Identity) whatever the dialog
                            // result, so other views pick up journal changes.
                            var frm = new DTCJournalEditor { CurrentLockID = ThisLock.ID, CurrentCompanyID = CurrentCompanyID, CurrentCalculationID = ThisCalculation.ID };
                            frm.CurrentItemID = tag.ItemID.Value;
                            frm.Initialise();
                            frm.ShowDialog(this);

                            DoRefresh();

                            Program.DoRefresh(Identity);
                        }
                    }
                    else if (tag.CellType == CellType.Comments)
                    {
                        var gridRow = dgvDTC.CurrentRow.Tag as Row;

                        // Review comments exist only for rows with a calculation group, and they
                        // are keyed by the "DTC" section, the group and the row's calculation
                        // item.
                        if (gridRow.CalculationGroup.HasValue)
                        {
                            Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "DTC", gridRow.CalculationGroup.Value, gridRow.CalculationItem);
                        }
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
                var cell = dgvDTC.CurrentCell;
                var tag = (CellTag)cell.Tag;

                if ((tag != null) && (tag.CellType == CellType.DTItemValue))
                {
                    var gridRow = (dgvDTC.Rows[cell.RowIndex].Tag as Row);

                    // Rows in the DTC_E group have no workbook mapping, so a double-click on them
                    // does nothing.
                    if (gridRow.CalculationGroupCode == "DTC_E") return;

                    // A missing ItemID becomes 0 for the mapping lookup.
                    var itemID = tag.ItemID.GetValueOrDefault();

                    // The suffix comes from the column name. With _showFC set, only ClosingCA
                    // maps, to FCCCA; otherwise ClosingCA maps to CCA and ClosingTB to CTB. Any
                    // other column keeps the empty suffix and is still looked up. For example,
                    // outside FC mode a ClosingTB cell on item 42 calls SelectDetail("DTC", "CTB",
                    // 42).
                    var suffix = String.Empty;

                    if (_showFC)
                    {
                        if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                        {
                            suffix = "FCCCA";
                        }
                    }
                    else
                    {
                        if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingCA")
                        {
                            suffix = "CCA";
                        }

                        if (dgvDTC.Columns[cell.ColumnIndex].Name == "ClosingTB")
                        {
                            suffix = "CTB";
                        }
                    }

                    var mapping = ThisWorksheetMappings.SelectDetail("DTC", suffix, itemID);

                    if (mapping.IsPopulated)
                    {
                        // The target is row 1 of the mapped sheet and column; the first matching
                        // cell's SheetLocation is what the workbook opens at.
                        var cells = ThisWorksheetCells.Where(x => x.SheetName == mapping.SheetName && x.ColumnLetter == mapping.ColumnLetter && x.RowNumber == 1);

                        var c1 = cells.FirstOrDefault();

                        if (c1.IsPopulated)
                        {
                            Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, c1.SheetLocation);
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
                // Values written while the grid is redrawing are skipped, so repopulating the grid
                // does not post back to the server or re-enter PopulateGrid from this handler.
                if (dgvDTC.Redrawing) return;

                var cell = dgvDTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var tag = (CellTag)cell.Tag;
                var row = dgvDTC.Rows[e.RowIndex].Tag as Row;

                // Either LocalData entry may be absent, which leaves the variable null; the
                // branches below test for that before using them.
                DTCInfo dtcInfo = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    dtcInfo = row.LocalData["DTInfo"] as DTCInfo;
                }

                CalculationGroup calculationGroup = null;
                if (row.LocalData.ContainsKey("CalculationGroup"))
                {
                    calculationGroup = row.LocalData["CalculationGroup"] as CalculationGroup;
                }

                var cellChanged = false;

                if (tag.CellType == CellType.DTItemValue)
                {
                    // DTC_E rows are not edited in place: the new cell value is treated as a total
                    // and split in the allocation dialog.
                    if (calculationGroup != null && calculationGroup.IsPopulated && calculationGroup.Code == "DTC_E")
                    {
                        // The split needs the per-cell DTFCAInfo. Without it the exception goes to
                        // the catch block, which reloads the grid and so discards the typed value.
                        var localData = row.GetCellLocalData(cell.ColumnIndex);

                        if (localData.Count == 0)
                        {
                            throw new Exception("Missing cell data!");
                        }

                        DTFCAInfo fcaInfo = null;
                        if (localData.ContainsKey("DTFCAInfo"))
                        {
                            fcaInfo = localData["DTFCAInfo"] as DTFCAInfo;
                        }

                        if ((fcaInfo == null) || !fcaInfo.IsPopulated)
                        {
                            throw new Exception("Missing cell data!");
                        }

                        // This is an unboxing cast, so it needs the cell to hold a decimal, unlike
                        // the non-FC path below, which parses the text.
                        var total = (decimal)cell.Value;

                        // The VA amount is shown with its sign flipped, and every amount read back
                        // from the dialog is negated again before posting. For example, a VAValue
                        // of 500 shows as -500; left unchanged, it posts ValueVA = 500.
                        var frm = new DTCFCADetails
                        {
                            FCAAmount = total,
                            VAAmount = (-1) * fcaInfo.VAValue
                        };

                        // Cancelling posts nothing, but execution still reaches the reload at the
                        // end of the method.
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            Utils.ServerPostCall<string>(
                                "DTC/DoFCA",
                                new Dictionary<string, object>
                                {
                                    {"CalcHeaderID", ThisCalculation.ID},
                                    {"DTFCAID", fcaInfo.ID},
                                    {"Total", total},
                                    {"ValueVA", (-1) * frm.VAAmount},
                                    {"ValueIS", (-1) * frm.ISAmount},
                                    {"ValueEquity", (-1) * frm.EquityAmount},
                                    {"ValueGoodwill", (-1) * frm.GoodwillAmount},

                                    { "LockInfo", LockInfo },
                                });
                        }
                    }
                    else if (dtcInfo != null && dtcInfo.IsPopulated)
                    {
                        // In FC mode only a ClosingCA edit posts. ODT and CTB are sent as 0 and
                        // the journal fields are empty, so no journal prompt is shown. Edits to
                        // other columns post nothing but still reload the grid.
                        if (_showFC)
                        {
                            var closingCA = dtcInfo.FCClosingCA;

                            if (dgvDTC.Columns[e.ColumnIndex].Name == "ClosingCA")
                            {
                                closingCA = (decimal)cell.Value;
                                cellChanged = true;
                            }

                            if (cellChanged)
                            {
                                Utils.ServerPostCall<string>(
                                    "DTC/UpdateItem",
                                    new Dictionary<string, object>
                                    {
                                        {"CalcHeaderID", ThisCalculation.ID},
                                        {"IsFC", _showFC},
                                        {"DTCalculationItemID", tag.ItemID.Value},
                                        {"ODT", 0},
                                        {"CCA", closingCA},
                                        {"CTB", 0},
                                        {"JournalName", string.Empty},
                                        {"DRJournal", string.Empty},
                                        {"CRJournal", string.Empty},

                                        { "LockInfo", LockInfo },
                                    });
                            }
                        }
                        else
                        {
                            var closingCA = dtcInfo.ClosingCA;
                            var closingTB = dtcInfo.ClosingTB;

                            switch (dgvDTC.Columns[e.ColumnIndex].Name)
                            {
                                case "ClosingCA":
                                    // Parsing goes through ToString, so any value whose text is a
                                    // decimal is accepted; unparsable text throws into the catch
                                    // block.
                                    closingCA = decimal.Parse(cell.Value.ToString());
                                    cellChanged = true;
                                    break;
                                case "ClosingTB":
                                    closingTB = decimal.Parse(cell.Value.ToString());
                                    cellChanged = true;
                                    break;
                            }

                            if (cellChanged)
                            {
                                // originalDT must be computed before the new values are written
                                // into dtcInfo. Computing it after would make the movement below
                                // always zero and would send the new figure as ODT.
                                var originalDT = DTCInfo.GetDT(dtcInfo.ClosingCA, dtcInfo.ClosingTB, dtcInfo.ClosingRate);

                                dtcInfo.ClosingCA = closingCA;
                                dtcInfo.ClosingTB = closingTB;

                                // The movement is the new figure minus the old one. If GetDT gave
                                // 200 before the edit and 260 after, RelatedDTMovement is 60. It
                                // is used only to prefill the amount in the older journal dialog.
                                var RelatedDTMovement = DTCInfo.GetDT(dtcInfo.ClosingCA, dtcInfo.ClosingTB, dtcInfo.ClosingRate) - originalDT;
                                var defaultJournalName = "Deferred tax - standing journal";
                                var defaultJournalDR = "Deferred tax balance sheet";
                                var defaultJournalCR = "Deferred tax income statement";

                                // An item's DefaultJournal replaces only the credit-side journal;
                                // the name and debit side keep their defaults.
                                if (!string.IsNullOrEmpty(dtcInfo.DefaultJournal))
                                {
                                    defaultJournalCR = dtcInfo.DefaultJournal;
                                }

                                // DTC_A and DTC_B rows never prompt for journal details and always
                                // post with the default or item journals.
                                if (calculationGroup.Code != "DTC_A"
                                    && calculationGroup.Code != "DTC_B")
                                {
                                    // NewJNMethodValid chooses between the two journal dialogs.
                                    // The newer one is not given the movement amount, while the
                                    // older one is prefilled with RelatedDTMovement.
                                    if (ThisCalcOptions.NewJNMethodValid)
                                    {
                                        // The dialog only appears when the item has no default
                                        // journal.
                                        if (string.IsNullOrEmpty(dtcInfo.DefaultJournal))
                                        {
                                            var jDetails = new DTCNewJournalDetails();
                                            jDetails.SetName(defaultJournalName);
                                            jDetails.SetDebitJournal(defaultJournalDR);
                                            jDetails.SetCreditJournal(defaultJournalCR);

                                            // Cancelling rebuilds the grid from the lists and
                                            // returns without posting, so the edited value is
                                            // dropped; Program.DoRefresh is not called on this
                                            // path.
                                            if (jDetails.ShowDialog(this) != DialogResult.OK)
                                            {
                                                LoadLists();
                                                PopulateGrid(true);
                                                return;
                                            }

                                            defaultJournalName = jDetails.JournalName;
                                            defaultJournalDR = jDetails.DRDisplayText;
                                            defaultJournalCR = jDetails.CRDisplayText;
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(dtcInfo.DefaultJournal))
                                        {
                                            var jDetails = new DTCJournalDetails();
                                            jDetails.SetName(defaultJournalName);
                                            jDetails.SetDebitJournal(defaultJournalDR);
                                            jDetails.SetCreditJournal(defaultJournalCR);
                                            jDetails.SetAmount(RelatedDTMovement);

                                            if (jDetails.ShowDialog(this) != DialogResult.OK)
                                            {
                                                LoadLists();
                                                PopulateGrid(true);
                                                return;
                                            }

                                            defaultJournalName = jDetails.JournalName;
                                            defaultJournalDR = jDetails.DRDisplayText;
                                            defaultJournalCR = jDetails.CRDisplayText;
                                        }
                                    }
                                }

                                // The server receives the original figure as ODT alongside both
                                // closing values, even when only one column changed, plus the
                                // journal names chosen above.
                                Utils.ServerPostCall<string>(
                                    "DTC/UpdateItem",
                                    new Dictionary<string, object>
                                    {
                                        {"CalcHeaderID", ThisCalculation.ID},
                                        {"IsFC", _showFC},
                                        {"DTCalculationItemID", tag.ItemID.Value},
                                        {"ODT", originalDT},
                                        {"CCA", closingCA},
                                        {"CTB", closingTB},
                                        {"JournalName", defaultJournalName},
                                        {"DRJournal", defaultJournalDR},
                                        {"CRJournal", defaultJournalCR},

                                        { "LockInfo", LockInfo },
                                    });
                            }
                        }
                    }
                    else
                    {
                        // Value cells on rows without a populated DTInfo (and outside DTC_E)
                        // return here, before the reload at the end of the method.
                        return;
                    }
                }
                else if (tag.CellType == CellType.DTCalculationItemName)
                {
                    // A null or empty name is not posted, but the grid is still reloaded, so the
                    // cell shows the stored text again.
                    if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                    {
                        Utils.ServerPostCall<string>(
                            "DTC/UpdateCalculationItem",
                            new Dictionary<string, object>
                            {
                                {"CalcHeaderID", ThisCalculation.ID},
                                {"DTCalculationItemID", tag.ItemID.Value},
                                {"CalculationItemID", row.CalculationItem.Value},
                                {"DisplayText", cell.Value.ToString()},

                                { "LockInfo", LockInfo },
                            });
                    }
                }

                // Reloading the lists before PopulateGrid makes the grid show the values stored
                // after the server call, not the values typed in; the global refresh then updates
                // other views.
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);

                // Rebuilding the grid after an error replaces the failed edit with the stored
                // data.
                LoadLists();
                PopulateGrid(true);
            }
        }
        private void dgvDTC_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvDTC);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose and when it exists;
            // the base class is always given the call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
