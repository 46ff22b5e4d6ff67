/*
 * Opens the comment and attachment dialogs for the grid row that currently has focus, moves the
 * grid selection to a cell found by item ID and cell type, and handles the menu items that open
 * related views on Program.MainTCForm. Every method uses the same tracing frame.
 * logger.ShouldTrace decides whether to record entry, and a start timestamp is taken only then.
 * TraceLeave is called either on normal exit or from a catch block that rethrows. Each navigation
 * handler sends errors from its MainTCForm call to Program.HandleError, so they do not propagate.
 * The handlers use the control's CurrentCompanyID, CalculationID or ThisCalculation.ID, and
 * ThisLock.ID, so those must be set before any menu item is clicked.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RenveFen.UserControls.Base;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Data.Grid;
using RenveFen.Data.Common;
using RenveFen.Forms;
using RenveFen.Forms.Dialogs;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client;
using RenveFen.Client.Data.Request;
using RenveFen.Client.Interfaces;
using RenveFen.Data.Common.Rule.Tax;
using RenveFen.Data.Common.Enums;
using RenveFen.Helpers.GridView;
using RenveFen.Data.Helpers;
using LogicCompany = RenveFen.Logic.J3510;
using LogicTax = RenveFen.Logic.J3570;
using LogicCalc = RenveFen.Logic.J3560;
using RenveFen.Data.J3510;
using RenveFen.Data.J3560;
using MoreLinq;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        #region "Methods"
        /// <summary>
        /// Opens the AccComments dialog modally for the calculation group and item of the grid's
        /// current row, with "RTC" as the calculation type. It returns only after the dialog
        /// closes.
        /// </summary>
        private void LaunchCommentDialog() {
            // Each trace call gets a one-element array holding the pair ("traceLevel", "2").
            // ShouldTrace can use it to filter, and TraceEnter and TraceLeave record it.
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            // This stays zero unless entry tracing was switched on, so TraceLeave receives zero as
            // the start when entry was not traced.
            long __traceStopWatchStart = default(long);
            // The timestamp is taken after TraceEnter, so the measured time does not include the
            // cost of writing the entry record.
            if (logger.ShouldTrace("LaunchCommentDialog()", arguments, null, null)) {
                logger.TraceEnter("LaunchCommentDialog()", arguments, null, null);
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // This needs a current row whose Tag is a Grid.Row with a non-null
                // CalculationGroup. Otherwise the dereference or .Value below throws, and the
                // catch block traces the exception and rethrows it.
                RenveFen.Data.Grid.Row row = dgvRTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                // The dialog owns its own data access. This method passes only identifiers, and
                // the tax period ID is taken from this control's CalculationID.
                new RenveFen.Forms.Dialogs.AccComments() {
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentTaxPeriodID = this.CalculationID,
                    CurrentCalculationType = "RTC",
                    CurrentCalculationGroupID = row.CalculationGroup.Value,
                    CurrentCalculationItemID = row.CalculationItem
                }.ShowDialog(this);
            }
            catch (Exception exception) {
                // The exception is packed into parallel name and value arrays under the key
                // "$exception", so the logger can decide whether to trace it and can include it in
                // the leave record.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                // The arguments array is rebuilt rather than reused, so the leave call always gets
                // a fresh traceLevel pair.
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                // ShouldTrace is asked again here with the exception attached, so a failing call
                // can be traced even when a plain call at this level would not be.
                if (logger.ShouldTrace("LaunchCommentDialog()", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("LaunchCommentDialog()", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller sees where it actually happened.
                throw;
            }
            // Normal-exit path. It records the leave with the start and current Stopwatch
            // timestamps, so the logger can work out the elapsed time.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("LaunchCommentDialog()", arguments, null, null)) {
                logger.TraceLeave("LaunchCommentDialog()", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Works like LaunchCommentDialog, but opens the AccAttachments dialog modally for the
        /// current row's calculation group and item under the "RTC" calculation type.
        /// </summary>
        private void LaunchAttachmentDialog() {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("LaunchAttachmentDialog()", arguments, null, null)) {
                logger.TraceEnter("LaunchAttachmentDialog()", arguments, null, null);
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // This has the same precondition as the comment dialog: a current row tagged with
                // a Grid.Row whose CalculationGroup has a value.
                RenveFen.Data.Grid.Row row = dgvRTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                // The constructor's nullable bool argument is given default(bool?), which is null.
                // The settings below are applied through an object initializer before ShowDialog
                // runs.
                new RenveFen.Forms.Dialogs.AccAttachments(default(bool?))
                {
                    CurrentCompanyID = this.CurrentCompanyID,
                    CurrentTaxPeriodID = this.CalculationID,
                    CurrentCalculationType = "RTC",
                    CurrentCalculationGroupID = row.CalculationGroup.Value,
                    CurrentCalculationItemID = row.CalculationItem
                }.ShowDialog(this);
            }
            catch (Exception exception) {
                // This is the same exception capture as in the comment dialog, and the exception
                // is rethrown after the leave record is written.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("LaunchAttachmentDialog()", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("LaunchAttachmentDialog()", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // When no exception occurs, the leave record is written here after the dialog has
            // closed, so the timing includes the time the user spent in the dialog.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("LaunchAttachmentDialog()", arguments, null, null)) {
                logger.TraceLeave("LaunchAttachmentDialog()", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Clears the grid selection, then selects and scrolls to the first cell whose CellTag
        /// matches both the item ID and the cell-type name. For example, SelectCell(42, null) looks
        /// for a cell tagged with CellType Input and ItemID 42. If nothing matches, the grid is
        /// left with no selected cells and the current cell is not changed.
        /// </summary>
        private void SelectCell(long itemID, string qualifier) {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            // The item ID and qualifier are passed with their names to both ShouldTrace and
            // TraceEnter, so the entry record shows which cell was requested.
            if (logger.ShouldTrace("SelectCell(Int64, String)", arguments, new string[] {
                        "itemID",
                        "qualifier"
                    }, new object[] {
                        itemID,
                        qualifier
                    })) {
                logger.TraceEnter("SelectCell(Int64, String)", arguments, new string[] {
                        "itemID",
                        "qualifier"
                    }, new object[] {
                        itemID,
                        qualifier
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // When the grid is already in a redraw, the whole search is skipped and the call
                // returns without changing the selection.
                if (!(dgvRTC.Redrawing))
                {
                    // Redraw is suspended while cells are cleared and selected one by one. The
                    // finally block below always calls EndRedraw, even if the search throws.
                    dgvRTC.BeginRedraw();
                    try
                    {
                        // A null or empty qualifier falls back to the name of CellType.Input.
                        // Callers can pass null to mean an input cell.
                        if (string.IsNullOrEmpty(qualifier))
                            qualifier = CellType.Input.ToString();

                        // Any existing selection is cleared first, so after the search at most one
                        // cell set by this method is selected.
                        foreach (DataGridViewCell cell in dgvRTC.SelectedCells)
                            cell.Selected = false;

                        // Both loop conditions test this flag, so the scan stops at the first
                        // match. Cells are visited row by row and left to right within a row.
                        bool found = false;
                        for (int row = 0; row < dgvRTC.Rows.Count && !found; row++)
                        {
                            for (int col = 0; col < dgvRTC.Columns.Count && !found; col++)
                            {
                                // Cells are read by column index up to dgvRTC.Columns.Count. This
                                // assumes each row has a cell for every column.
                                DataGridViewCell dataGridViewCell = dgvRTC.Rows[row].Cells[col];
                                // Cells without a Tag are skipped, because only tagged cells carry
                                // a type and item ID to compare.
                                if (dataGridViewCell != null && dataGridViewCell.Tag != null)
                                {
                                    // The Tag is expected to be a CellTag. The as cast gives null
                                    // for any other type, and using that null in the test below
                                    // would throw.
                                    CellTag tag = dataGridViewCell.Tag as CellTag;
                                    // The cell type is matched by comparing its enum name as a
                                    // string, which is exact and case-sensitive. For example, the
                                    // qualifier "input" would not match CellType.Input, whose name
                                    // is "Input".
                                    if (tag.CellType.ToString() == qualifier && tag.ItemID == itemID)
                                    {
                                        dataGridViewCell.Selected = true;
                                        // Making the cell current moves keyboard focus within the
                                        // grid. Setting FirstDisplayedCell scrolls the grid so the
                                        // cell is at the top-left of the visible area.
                                        dgvRTC.CurrentCell = dataGridViewCell;
                                        dgvRTC.FirstDisplayedCell = dataGridViewCell;
                                        found = true;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // This ends the redraw started above, whatever happens in the search, so
                        // the grid is never left with drawing suspended.
                        dgvRTC.EndRedraw();
                    }
                }
            }
            catch (Exception exception) {
                // Exceptions from the scan or from the redraw calls are traced here with the
                // exception attached, then rethrown to the caller.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("SelectCell(Int64, String)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("SelectCell(Int64, String)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // On success, the leave record is written after EndRedraw has run, so the timing
            // covers the repaint as well.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("SelectCell(Int64, String)", arguments, null, null)) {
                logger.TraceLeave("SelectCell(Int64, String)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler that asks the main form to show its CTC view for the current company. Any
        /// failure is reported through Program.HandleError rather than passed up to the event loop.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("ctcToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("ctcToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // This handler passes ThisCalculation.ID, and not CalculationID as the other
                    // handlers do. It passes no lock ID.
                    Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
                }
                catch (Exception ex) {
                    // The inner catch handles every error from ShowCTC. Only an exception thrown
                    // by HandleError itself reaches the outer catch and its rethrow.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                // The outer catch traces an exception that escaped the inner handler, then
                // rethrows it into the WinForms event dispatch.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("ctcToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("ctcToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // This leave record is also written when the inner catch has handled an error, since
            // that path still ends normally.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("ctcToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("ctcToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the DTC view. It also tells the main form whether opening balances have
        /// been entered for this calculation.
        /// </summary>
        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("dtcToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("dtcToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // The OpeningBalancesEntered flag is read from ThisCalculation when the click
                    // happens, so the DTC view gets the current state.
                    Program.MainTCForm.ShowDTC(this.CurrentCompanyID, this.CalculationID, this.ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Errors from opening the DTC view are shown through HandleError, and the
                    // control stays usable.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                // This is reached only if HandleError itself throws. The exception is traced here
                // and then rethrown.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("dtcToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("dtcToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("dtcToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("dtcToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the ITL view. It passes the company, the calculation ID and the ID of
        /// this control's lock.
        /// </summary>
        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("itlToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("itlToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // ThisLock.ID is read on each click. A null ThisLock throws inside the inner
                    // try, so it is reported through HandleError.
                    Program.MainTCForm.ShowITL(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Errors are reported and swallowed, so a failure to open the view does not
                    // end the click handling with an exception.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("itlToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("itlToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Normal-exit trace for the ITL handler. It runs whether or not HandleError was
            // called.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("itlToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("itlToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the RTL view. It uses the same company, calculation and lock
        /// identifiers as the ITL handler.
        /// </summary>
        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("rtlToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("rtlToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // The calculation ID and lock ID tie the RTL view to the calculation and lock
                    // held by this control.
                    Program.MainTCForm.ShowRTL(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // As in the other handlers, the error is reported and not rethrown.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("rtlToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("rtlToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Records the leave for the RTL handler with the timestamp taken at entry, which is
            // zero if entry was not traced.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("rtlToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("rtlToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the reconciliation view. It passes the company, the calculation and
        /// this control's lock ID.
        /// </summary>
        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("reconToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("reconToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // ShowRecon is called with the same argument order as the other lock-aware
                    // handlers: company, calculation, then lock.
                    Program.MainTCForm.ShowRecon(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Errors from ShowRecon are reported through HandleError and swallowed.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                // Reached only if HandleError throws. The exception is captured under "$exception"
                // for the trace and then rethrown.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("reconToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("reconToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("reconToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("reconToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the view that the main form opens through ShowGLR, passed the same
        /// three identifiers.
        /// </summary>
        private void glReconToolStripMenuItem_Click(object sender, EventArgs e) {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("glReconToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("glReconToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // Each navigation handler delegates all view creation to MainTCForm. This
                    // control only supplies identifiers.
                    Program.MainTCForm.ShowGLR(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // The error goes to the shared handler, so the user sees the failure while the
                    // RTC control stays open.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("glReconToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("glReconToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Normal-exit trace for this handler, written after ShowGLR returns or after
            // HandleError has handled its failure.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("glReconToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("glReconToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the journal view, passed the company, the calculation and this
        /// control's lock ID.
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e) {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("journalToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("journalToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // ShowJournal receives the lock ID, as every other handler here does except
                    // the CTC one.
                    Program.MainTCForm.ShowJournal(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Journal-opening errors are reported and swallowed, like those of every other
                    // handler.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("journalToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("journalToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Records the leave for the journal handler once the menu action has finished.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("journalToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("journalToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the trial balance view. It uses the same three identifiers as the other
        /// lock-aware handlers.
        /// </summary>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("trialBalanceToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("trialBalanceToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // The calculation ID passed here is this control's CalculationID, which is
                    // also used as the tax period ID for the dialogs above.
                    Program.MainTCForm.ShowTrialBalance(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Trial balance errors are reported through HandleError, and the click
                    // completes normally.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("trialBalanceToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("trialBalanceToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Normal-exit trace for the trial balance handler.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("trialBalanceToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("trialBalanceToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the workbook view for this company, calculation and lock.
        /// </summary>
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("workbookToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("workbookToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // ShowWorkbook gets the same arguments as the trial balance and journal
                    // handlers. The only difference is which view the main form opens.
                    Program.MainTCForm.ShowWorkbook(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Errors are reported, so a failed workbook open does not leave the event
                    // handler with an exception.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("workbookToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("workbookToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Records the leave for the workbook handler once ShowWorkbook or the error handling
            // has finished.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("workbookToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("workbookToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the CBC view. It passes the company, the calculation and this control's
        /// lock ID.
        /// </summary>
        private void cbcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("cbcToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("cbcToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // ShowCBC is called with the identifiers read from this control when the click
                    // happens.
                    Program.MainTCForm.ShowCBC(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // CBC errors are handed to HandleError and do not propagate further.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                // The exception is traced here only if HandleError itself threw, and is then
                // rethrown.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("cbcToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("cbcToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Normal-exit trace for the CBC handler.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("cbcToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("cbcToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }

        /// <summary>
        /// Menu handler for the view that the main form opens through ShowDDT, passed the same
        /// company, calculation and lock identifiers.
        /// </summary>
        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Tuple<string, string>[] arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            long __traceStopWatchStart = default(long);
            if (logger.ShouldTrace("deferredTaxToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    })) {
                logger.TraceEnter("deferredTaxToolStripMenuItem_Click(Object, EventArgs)", arguments, new string[] {
                        "sender",
                        "e"
                    }, new object[] {
                        sender,
                        e
                    });
                __traceStopWatchStart = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // This handler calls ShowDDT with this control's company, calculation and lock
                    // IDs.
                    Program.MainTCForm.ShowDDT(this.CurrentCompanyID, this.CalculationID, ThisLock.ID);
                }
                catch (Exception ex) {
                    // Errors from ShowDDT are reported through HandleError and are not rethrown.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception) {
                // Captures any exception thrown by HandleError for the trace before rethrowing it.
                string[] exceptionCaptureVariableNames = new string[1];
                object[] exceptionCaptureVariableValues = new object[1];
                exceptionCaptureVariableNames[0] = "$exception";
                exceptionCaptureVariableValues[0] = exception;
                arguments = new System.Tuple<string, string>[1];
                arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
                if (logger.ShouldTrace("deferredTaxToolStripMenuItem_Click(Object, EventArgs)", arguments, exceptionCaptureVariableNames, 
                        exceptionCaptureVariableValues)) {
                    logger.TraceLeave("deferredTaxToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                        exceptionCaptureVariableNames, exceptionCaptureVariableValues);
                }
                throw;
            }
            // Normal-exit trace for the last menu handler. It uses the same traceLevel pair and
            // timestamps as all the methods above.
            arguments = new System.Tuple<string, string>[1];
            arguments[0] = System.Tuple.Create<string, string>("traceLevel", "2");
            if (logger.ShouldTrace("deferredTaxToolStripMenuItem_Click(Object, EventArgs)", arguments, null, null)) {
                logger.TraceLeave("deferredTaxToolStripMenuItem_Click(Object, EventArgs)", arguments, __traceStopWatchStart, System.Diagnostics.Stopwatch.GetTimestamp(), 
                    null, null);
            }
        }
        #endregion
    }
}
