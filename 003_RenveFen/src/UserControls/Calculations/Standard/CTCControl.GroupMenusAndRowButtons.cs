/*
 * Handles the control's report menu items and its add and delete row buttons. Each handler runs
 * inside a tracer entry at trace level "2" and sends exceptions to Program.HandleError instead of
 * letting them escape the event. The menu handlers pass the current company, tax period or tax
 * year, company groups and lock ID to a Show method on Program.MainTCForm. The add and delete
 * buttons post to the server, call DoRefresh, and then put the cursor back by row index and column
 * name. Delete first checks every selected row's AddDelete entry and asks for confirmation, then
 * removes the comments of the deleted rows.
 */
using AutoMapper;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Utils;

using Enums.NET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Extensions;
using RenveFen.Forms.Dialogs;

using RenveFen.Helpers;
using RenveFen.Helpers.Codes;
using RenveFen.Helpers.ConsolidationAdjustments;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Domain;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Search;
using RenveFen.Reports;
using RenveFen.Reports.Accounting;
using RenveFen.Reports.Consolidation;
using RenveFen.Reports.DemoReports;
using RenveFen.Reports.Domain;
using RenveFen.Reports.Payroll;
using RenveFen.Reports.Tax;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Definitions;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Extensions;


namespace RenveFen.UserControls.Calculations.Standard
{
    /// <summary>
    /// CTC Control
    /// </summary>
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Opens ShowDDT for one company and one tax period by ID. If ThisTaxPeriod or ThisLock is
        /// null, the resulting exception is caught below and reported.
        /// </summary>
        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The using block disposes the tracer entry when the handler exits, whether the call
            // succeeds or the error has been handled.
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowDDT(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception error)
                {
                    // The error is reported and not rethrown, so a failed report does not end the
                    // click event with an unhandled exception.
                    Program.HandleError(error);
                }
            }
        }

        /// <summary>
        /// Takes the same single-company arguments as ShowDDT, but opens ShowDISBS.
        /// </summary>
        private void incomeStatementToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowDISBS(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        /// <summary>
        /// The group views take ThisCompanyGroups and a date range instead of a period ID. The
        /// range starts at the tax year start and ends at the tax period end, and .Date removes any
        /// time part from both. A period that ends partway through the year therefore covers the
        /// year so far.
        /// </summary>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, 
                        ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, 
                        ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowGroupITL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date,
                        ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        /// <summary>
        /// The combined views get both the period ID and the period's own start and end dates. Here
        /// .Date is not applied, so any time part of those values is passed on.
        /// </summary>
        private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowCombinedCTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisCompanyGroups, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate,
                        ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowCombinedRTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisCompanyGroups, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate,
                        ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        /// <summary>
        /// Is keyed by ThisCBCGroup instead of the company and covers the whole tax year, from
        /// start to end.
        /// </summary>
        private void groupCBCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    Program.MainTCForm.ShowGroupCBC(ThisCBCGroup.ID, ThisTaxYear.StartDate, ThisTaxYear.EndDate, ThisLock.ID);
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        /// <summary>
        /// Adds one or more items to the calculation group of the current row, then reloads the
        /// grid and moves the cursor down past the rows that were added.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    // The dialog opens with a default description, and the user can change it
                    // along with the item count.
                    NewItem dlg = new NewItem
                    {
                        Description = "New item"
                    };

                    // Cancelling returns before any server call, so the grid stays as it was.
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // The group comes from the row under the cursor. If that row's Tag is not a
                    // Row, thisRow is null and the dereference below is caught and reported.
                    var thisRow = dgvCTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                    // The target index is computed before the refresh. For example, cursor row 5
                    // with ItemCount 3 gives row 8. If that index is past the refreshed rows, the
                    // Rows indexer throws and the error is reported.
                    int nextRow = dgvCTC.CurrentCell.RowIndex + dlg.ItemCount;
                    // The column is stored by name so it can be looked up again in the rows
                    // rebuilt by DoRefresh.
                    string currentColumn = dgvCTC.CurrentCell.OwningColumn.Name;
                    // One call adds all ItemCount items. The string result is not used.
                    Utils.ServerPostCall<string>("CTC/AddItems", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", CurrentCalcHeaderID },
                        { "CalculationGroupID", thisRow.CalculationGroup.Value },
                        { "ItemTitle", dlg.Description },
                        { "ItemCount", dlg.ItemCount },
                        { "LockInfo", LockInfo }
                    });
                    // The refresh has to happen before CurrentCell is set, otherwise nextRow would
                    // index the old rows.
                    DoRefresh();
                    dgvCTC.CurrentCell = dgvCTC.Rows[nextRow].Cells[currentColumn];
                }
                catch (Exception error)
                {
                    Program.HandleError(error);
                }
            }
        }

        /// <summary>
        /// Deletes the items behind the selected cells, but only if every selected row allows
        /// deletion. It then removes those rows' comments, rebuilds the comment address table and
        /// refreshes.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Entry((new[] { new Tuple<string, string>("traceLevel", "2") })))
            {
                try
                {
                    // This list is declared outside the inner try so the inner catch can use it to
                    // choose a message.
                    var problemCBCs = new List<string>();
                    try
                    {
                        // Reduces the selection to distinct row indexes, so a row with several
                        // selected cells is checked only once.
                        var uniqueRows = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
                        bool canDelete = true;
                        foreach (var i in uniqueRows)
                        {
                            var thisRow = dgvCTC.Rows[i].Tag as RenveFen.Data.Grid.Row;
                            // The code is recorded before the check. If a row fails, the list
                            // holds the codes of the rows checked up to and including that row.
                            problemCBCs.Add(thisRow.CalculationGroupCode);
                            AddDelete aDelete = null;
                            if (thisRow.LocalData.ContainsKey("AddDelete"))
                            {
                                aDelete = thisRow.LocalData["AddDelete"] as AddDelete;
                            }
                            // A row fails when its AddDelete entry is missing, is not an
                            // AddDelete, is not populated, or has Delete set to false.
                            if (aDelete == null || !aDelete.IsPopulated || !aDelete.Delete)
                            {
                                canDelete = false;
                                // One failing row is enough to reject the whole selection, so the
                                // rest of the loop is skipped.
                                break;
                            }
                        }

                        if (!canDelete)
                        {
                            XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        // Answering No returns before anything has been sent to the server.
                        if (XtraMessageBox.Show("Delete selected items?", "Delete Items?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            return;
                        }


                        // Only cells tagged with a CellTag add an item ID. Distinct makes sure an
                        // item with several selected cells is sent only once.
                        var saveRowIDs = dgvCTC.SelectedCells.Cast<DataGridViewCell>()
                            .Where(c => c.Tag != null && c.Tag is RenveFen.Data.CellTag)
                            .Select(c => c.Tag as RenveFen.Data.CellTag).Select(c => (c.ItemID.Value)).Distinct().ToList();

                        // The cursor goes back to one row above the current one after the refresh.
                        // If the current row is the first, the cursor stays on the first row.
                        int saveTopRowIndex = Math.Max(0, dgvCTC.CurrentCell.RowIndex - 1);
                        // The column name is saved now, because the cell objects are replaced when
                        // the grid refreshes.
                        string currentColumn = dgvCTC.CurrentCell.OwningColumn.Name;
                        // A single call deletes every collected item ID. A referential conflict on
                        // the server surfaces in the inner catch below.
                        Utils.ServerPostCall<string>("CTC/DeleteItems", new Dictionary<string, object>
                        {
                            { "CalcHeaderID", CurrentCalcHeaderID },
                            { "CTCalculationItemIDs", saveRowIDs },
                            { "LockInfo", LockInfo }
                        });

                        // delete comments related to these rows
                        List < long > rowsToDeleteComments = new List<long>();

                        // get the list of rowIds
                        foreach (DataGridViewCell dGVC in dgvCTC.SelectedCells)
                        {
                            // Entries are added per selected cell, not per row, so a row with
                            // several selected cells is listed several times.
                            DataGridViewRow dataGridViewRow = dGVC.OwningRow;
                            if (dataGridViewRow.Tag != null)
                            {
                                var thisRow = dataGridViewRow.Tag as RenveFen.Data.Grid.Row;

                                // A row with no CalculationItem contributes 0.
                                rowsToDeleteComments.Add(thisRow.CalculationItem ?? 0);
                            }
                        }
                        //delete the comments row by row 
                        foreach (var rowToDeleteComments in rowsToDeleteComments)
                        {
                            // The long ID is cast to int for the comments call. Comments are
                            // removed by calculation ID, the "CTC" kind and the item row ID.
                            CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, 
                                "CTC", (int)rowToDeleteComments);
                        }

                        // The address table is rebuilt from the grid after its comments have been
                        // deleted and before DoRefresh reloads the rows.
                        CommentsController.RebuildAddressTable(dgvCTC, Grid);
                        DoRefresh();
                        // If the saved index is past the last row left after the delete, the
                        // indexer throws and the outer handler reports it.
                        dgvCTC.CurrentCell = dgvCTC.Rows[saveTopRowIndex].Cells[currentColumn];
                        // After the local reload, a program-level refresh is requested with this
                        // control's Identity.
                        Program.DoRefresh(Identity);
                    }
                    catch (Exception error)
                    {
                        // This prefix is SQL Server's text for a foreign key violation. It means
                        // some selected item is still referenced elsewhere, so the user is told to
                        // unmap the items instead of seeing the raw error.
                        if (error.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                        {
                            // Duplicates and empty codes are removed. For example, codes CTC_B,
                            // CTC_B and an empty code reduce to the single entry CTC_B.
                            problemCBCs = problemCBCs.Distinct().Where(x => !String.IsNullOrEmpty(x)).ToList();
                            if (problemCBCs.Count == 1)
                                if (problemCBCs[0] == "CTC_B")
                                {
                                    XtraMessageBox.Show(this,
                                        "Please ensure all selected item(s) are unmapped from the all income statement disclosure views before attempting to delete them.",
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else 
                                {
                                    XtraMessageBox.Show(this,
                                        "Please ensure all selected item(s) are unmapped from the DTC before attempting to delete them.",
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            else 
                            {
                                // Shown when the problem rows span several codes, or none, because
                                // the referencing side can't be narrowed down.
                                XtraMessageBox.Show(this,"Please ensure all selected item(s) are unmapped from all income statement disclosure views" +
                                        " and the DTC before attempting to delete them.",
                                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            // Any other failure goes to the general error handler unchanged.
                            Program.HandleError(error);
                        }
                    }
                }
                catch (Exception error)
                {
                    // Catches anything the inner catch itself throws, such as a failure while
                    // showing a message.
                    Program.HandleError(error);
                }
            }
        }
    }
}
