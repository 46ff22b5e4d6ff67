/*
 * These handlers belong to the calculation grid control: they open an attachments dialog for the
 * current row, decide whether the calculation may move to a target approval state, select a grid
 * cell by item ID, and open related views in the main form. Each method runs inside a
 * CTCControlTracer scope at trace level 2. Approval needs a local comment check to pass and then
 * an empty server reply. The menu handlers pass the current company and lock IDs to
 * Program.MainTCForm and send any exception to Program.HandleError at medium severity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.ClientDatabase;
using DevExpress.XtraEditors;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;
using RenveFen.ImportExport.Standard;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.UserControls.LookUp;
using RenveFen.Forms.Choosers;
using RenveFen.Data.Grid;
using RenveFen.UserControls.Calculations.Special;
using RenveFen.ReportCards;
using RenveFen.Data.CustomXMLFile;
using RenveFen.Forms.Dialogs;
using DevExpress.Data.Filtering;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        #region Implementation
        /// <summary>
        /// Opens the attachments dialog scoped to the company, tax period, calculation type "CTC"
        /// and the group and item of the grid's current row.
        /// </summary>
        private void LaunchAttachmentDialog()
        {
            using (CTCControlTracer.Enter(traceLevel:2))
            {
                // The cast with "as" gives null when the tag is not a Row, and
                // CalculationGroup.Value is read below, so a current row carrying a Row tag with a
                // group value is required.
                var currentRow = dgvCTC.CurrentRow.Tag as Row;

                var attachmentDialog = new AccAttachments
                                           {
                                               CurrentCompanyID = CurrentCompanyID,
                                               CurrentTaxPeriodID = ThisTaxPeriod.ID,
                                               CurrentCalculationType = "CTC",
                                               CurrentCalculationGroupID = currentRow.CalculationGroup.Value,
                                               CurrentCalculationItemID = currentRow.CalculationItem
                                           };
                // ShowDialog blocks until the user closes the dialog, with this control as its
                // owner.
                attachmentDialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Returns true only when the local comment validation and the server check both pass; a
        /// warning dialog is shown only when the server reports blocking items.
        /// </summary>
        private bool CanApprove(string targetStateName)
        {
            using (CTCControlTracer.Enter(new { targetStateName }, traceLevel:2))
            {
                // The local check comes first, so no server call is made when comments are not
                // validated for the current state, and false is returned without any message here.
                if (!CommentsController.AreAllItemsValidatedForState(CalculationID, ThisCTCCalcOptions.State))
                    return false;
                // The server receives the calculation header ID, the requested target state name
                // and the current lock info, and replies with a CalculationApproval describing
                // what blocks approval.
                var approval = RenveFen.Helpers.Utils.ServerPostCall<CalculationApproval>("CTC/CanApprove",
                    new Dictionary<string, object>
                        {
                            {"CalcHeaderID", CurrentCalcHeaderID},
                            {"TargetCalculationStateName", targetStateName},
                            {"LockInfo", LockInfo}
                        });

                // A null reply means nothing blocks the change of state.
                if (approval == null)
                    return true;

                // Every message taken from the reply is appended after a leading newline with a
                // dash prefix, under a single heading line.
                var messages = CalculationApprovalMessage.GetAll(approval);
                var sb = new StringBuilder().AppendLine("The following items need to be addressed before the calculation can be approved:");
                sb.AppendSequence(messages, (sb2, message) => sb2.AppendFormattedLine("\n- {0}", message));
                // The warning is modal, and the method returns false once it is dismissed.
                XtraMessageBox.Show(this, sb.ToString(), "Cannot approve calculation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Selects, makes current and scrolls to the first ELIM_ENTRIES cell whose tag carries the
        /// given item ID.
        /// </summary>
        private void SelectCell(Int64 itemID)
        {
            using (CTCControlTracer.Enter(new { itemID }, traceLevel:2))
            {
                // When the grid is already redrawing, the call does nothing, so the selection and
                // current cell stay unchanged.
                if (!dgvCTC.Redrawing)
                {
                    // BeginRedraw is paired with EndRedraw in the finally block, so the early
                    // return after a match still ends the redraw.
                    dgvCTC.BeginRedraw();
                    // Existing selections are cleared before the search, so when no cell matches
                    // the grid is left with nothing selected.
                    try
                    {
                        // deselect other cells
                        foreach (var cell in dgvCTC.SelectedCells)
                        {
                            ((DataGridViewCell)cell).Selected = false;
                        }

                        // loop through dialog cells and set
                        for (int rowIndex = 0; rowIndex < dgvCTC.Rows.Count; rowIndex++)
                        {
                            // The scan goes row by row and then column by column, so when rows 2
                            // and 5 both hold a match, the cell in row 2 is chosen.
                            for (int columnIndex = 0; columnIndex < dgvCTC.Columns.Count; columnIndex++)
                            {
                                var cell = dgvCTC.Rows[rowIndex].Cells[columnIndex];
                                if (cell != null && cell.Tag != null)
                                {
                                    var td = cell.Tag as CellTag;
                                    // Only elimination-entry cells are compared; cells of any
                                    // other type are skipped.
                                    switch (td.CellType)
                                    {
                                        case CellType.ELIM_ENTRIES:
                                            if (td.ItemID == itemID)
                                            {
                                                cell.Selected = true;
                                                dgvCTC.CurrentCell = cell;
                                                // Setting FirstDisplayedCell scrolls the grid so the
                                                // chosen cell is visible.
                                                dgvCTC.FirstDisplayedCell = cell;
                                                // The return leaves both loops at the first match.
                                                return;
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        dgvCTC.EndRedraw();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the DTC view; unlike most of the handlers below, it also passes whether opening
        /// balances have been entered for this calculation.
        /// </summary>
        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowDTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    // Catching here keeps an exception from escaping the click event and reports
                    // it at medium severity.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the RTC view for the current company, tax period and lock.
        /// </summary>
        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowRTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the ITL view with the same company, tax period and lock arguments.
        /// </summary>
        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowITL(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the RTL view; it takes the calculation ID rather than the tax period ID.
        /// </summary>
        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowRTL(CurrentCompanyID, CalculationID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the reconciliation view for the current company, tax period and lock.
        /// </summary>
        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowRecon(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the GLR view with the same company, tax period and lock arguments.
        /// </summary>
        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowGLR(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the journal view for the current company, tax period and lock.
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowJournal(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the trial balance view for the current company, tax period and lock.
        /// </summary>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the workbook view for the current company, tax period and lock.
        /// </summary>
        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowWorkbook(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Opens the CBC view; like the other menu handlers, it logs failures and does not rethrow
        /// them.
        /// </summary>
        private void cbcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (CTCControlTracer.Enter(new { sender, e }, traceLevel:2))
            {
                try
                {
                    Program.MainTCForm.ShowCBC(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        #endregion
    }
}
