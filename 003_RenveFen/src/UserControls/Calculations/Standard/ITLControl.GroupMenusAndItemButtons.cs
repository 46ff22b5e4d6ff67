/*
 * Handlers for the ITL control's menu items and editing buttons. The menu handlers open related
 * views in the main form for the same company, tax period and lock that this control holds. The
 * group variants pass the company's groups and a date range instead of a single tax period. The
 * button handlers post changes to server endpoints under "ITL/" with the current tax period and
 * LockInfo, then call DoRefresh to reload the grid. Every handler catches any exception and hands
 * it to Program.HandleError, so a failure is reported through the shared handler instead of
 * leaving the event.
 */
using RenveFen.Data.Grid;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;

using System;
using System.Collections.Generic;

using RenveFen.Data;
using static RenveFen.Helpers.Utils;
using System.Windows.Forms;

using SourceGrid.CellRenderers;
using RenveFen.Helpers.Comments;
using DevExpress.XtraEditors;
using RenveFen.Helpers;
using RenveFen.Forms;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Tracer;
using RenveFen.Sessions;
using RenveFen.Helpers.Settings;
using RenveFen.Forms.Overlays;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class ITLControl : MappableControl
    {
        #region MENU EVENTS ------------------------------------------------

        /// <summary>
        /// Opens the journal for the company, tax period and lock currently shown here; the trial
        /// balance, workbook, deferred tax and income statement handlers below follow the same
        /// pattern.
        /// </summary>
        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void incomeStatementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The group views take ThisCompanyGroups and a range from the tax year's start to
                // the tax period's end, both cut to midnight by .Date, rather than a tax period
                // ID.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupITL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);            
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);            
            }
        }

        #endregion

        /// <summary>
        /// Sends only the tax period and lock info; the string the server returns is not used.
        /// </summary>
        private void btnAddTaxYear_Click(object sender, EventArgs e)
        {
            try
            {
                ServerPostCall<string>("ITL/AddTaxYear", new Dictionary<string, object> {
                    { "TaxPeriodID", CurrentTaxPeriodID },
                    { "LockInfo", LockInfo }
                });

                // The reload runs only if the post returned without throwing; otherwise control
                // jumps to HandleError and no refresh happens.
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddItem_Click(object sender, EventArgs e)
        {
            try
            {
                string result = XtraInputBox.Show(this
                    , "Please enter a title for the new item:"
                    , "Add item"
                    , String.Empty);
                // A null or empty title ends the handler before any server call, so an item is
                // never created without a name.
                if (String.IsNullOrEmpty(result)) return;

                ServerPostCall<string>("ITL/AddItem", new Dictionary<string, object> {
                    { "TaxPeriodID", CurrentTaxPeriodID },
                    { "Name", result },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDeleteTaxYear_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an explicit No cancels. No year identifier is sent, only the tax period and
                // lock info.
                if (XtraMessageBox.Show("Delete selected tax year?", "Delete Tax Year?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                ServerPostCall<string>("ITL/DeleteLastYear", new Dictionary<string, object> {
                    { "TaxPeriodID", CurrentTaxPeriodID },
                    { "LockInfo", LockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDeleteItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                // Deletion acts on the current row, and the comment cleanup further down walks
                // every selected cell but keeps only the deleted item's ID.
                Row row = dgvITL.CurrentRow.Tag as Row;
                // Rows whose Tag is not a Row end the handler quietly, with no server call.
                if (row == null) return;

                // The item is read from the row's LocalData under "CalculationItem"; a missing key
                // or a value of another type leaves it null and stops the deletion.
                CalculationItem calculationItem = null;
                if (row.LocalData.ContainsKey("CalculationItem"))
                {
                    calculationItem = row.LocalData["CalculationItem"] as CalculationItem;
                }
                if (calculationItem == null) return;

                // The server delete comes first, so if it throws, the comments below are left
                // untouched.
                ServerPostCall<string>("ITL/DeleteItem", new Dictionary<string, object> {
                    { "TaxPeriodID", CurrentTaxPeriodID },
                    { "CalculationItemID", calculationItem.ID },
                    { "LockInfo", LockInfo }
                });

                // The deleted item's comments are removed once, when a selected cell lies on one of
                // its rows.
                foreach (DataGridViewCell cell in dgvITL.SelectedCells)
                {
                    // Matches the row's CalculationItem against the deleted ID, so a selection
                    // that never touches one of the item's rows deletes no comments.
                    if ((cell.OwningRow.Tag as Row)?.CalculationItem == calculationItem.ID)
                    {
                        // The break keeps the delete to a single call even when several selected
                        // cells belong to the item.
                        CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)calculationItem.ID);
                        break;
                    }
                }
                // The address table is rebuilt whether or not comments were deleted, and before
                // DoRefresh reloads the grid.
                CommentsController.RebuildAddressTable(dgvITL, Grid);
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                Row selectedRow = dgvITL.CurrentRow.Tag as Row;
                // Rows without a calculation group open nothing. The group must be cast to int,
                // while the item goes as a nullable long, so a group row with no item still opens
                // its comments.
                if (selectedRow.CalculationGroup == null) return;

                // Uses ThisTaxPeriod.ID and the ITL selection name to scope the review comments to
                // this calculation.
                Program.MainTCForm.ShowReviewComments(
                    this
                    , CurrentCompanyID
                    , ThisTaxPeriod.ID
                    , CalculationSelection.ITL.ToString()
                    , (int)selectedRow.CalculationGroup
                    , (long?)selectedRow.CalculationItem
                    );
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

    }

}
