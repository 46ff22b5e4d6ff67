/*
 * Event handlers for the CTL calculation control. Menu items open related views through
 * Program.MainTCForm for the current company, tax period and lock, and the group variants also
 * pass the company groups and a date range. Buttons send add or delete requests with
 * Utils.ServerPostCall and then call DoRefresh so the grid reloads from the server. Every handler
 * wraps its work in try/catch and sends any exception to Program.HandleError, so a failed step
 * skips the steps after it.
 */
#region Using Directives

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Reporting;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Extensions;

#endregion Using Directives

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTLControl : MappableControl
    {

        #region Programmer-Defined Event Handlers

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the trial balance for the current company and tax period under this
                // control's lock ID. If ThisLock is null, the resulting exception goes to
                // HandleError like any other failure.
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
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
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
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
                Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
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
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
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
                // The group views use a range from the start of the tax year to the end of the
                // current tax period rather than a period ID. Both ends go through .Date, which
                // drops any time of day.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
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
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddTaxYear_Click(object sender, EventArgs e)
        {
            try
            {
                // The string reply is ignored. If the call throws, DoRefresh is skipped and the
                // grid keeps its old rows.
                Utils.ServerPostCall<string>(@"CTL/AddTaxYear", new Dictionary<string, object>() 
                { 
                    { "TaxPeriodID", this.CurrentTaxPeriodID },
                    { "LockInfo", this.LockInfo },
                });
                this.DoRefresh();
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
                // The input box starts empty. An empty or null result, such as a blank entry,
                // sends nothing and leaves the grid unchanged. A title of only spaces still passes
                // the check.
                string str = DevExpress.XtraEditors.XtraInputBox.Show(this, @"Please enter a title for the new item:", "Add item", string.Empty);
                if (!string.IsNullOrEmpty(str))
                {
                    // The new item is tied to the tax period only, not to the selected row. Its
                    // position is decided by the server, and the refresh afterwards shows it.
                    Utils.ServerPostCall<string>(@"CTL/AddItem", new Dictionary<string, object>() 
                    { 
                        { "TaxPeriodID", this.CurrentTaxPeriodID },
                        { "Name", str },
                        { "LockInfo", this.LockInfo },
                    });
                    this.DoRefresh();
                }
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
                // Only a No answer stops the delete. Yes goes on to the server call.
                if (XtraMessageBox.Show("Delete selected tax year?", "Delete Tax Year?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                    return;

                // Only the tax period and lock info are sent, so which year is removed is decided
                // from the tax period, not from the grid selection.
                Utils.ServerPostCall<string>(@"CTL/DeleteLastYear", new Dictionary<string, object>() 
                { 
                    { "TaxPeriodID", this.CurrentTaxPeriodID },
                    { "LockInfo", this.LockInfo },
                });
                this.DoRefresh();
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
                if (XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                    return;

                // Nothing happens unless the current row carries a Row tag. The calculation item
                // itself is read from that row's LocalData under the "CalculationItem" key.
                if (dgvCTL.CurrentRow.Tag is Row row)
                {
                    CalculationItem calcItem = null;
                    if (row.LocalData.ContainsKey(@"CalculationItem"))
                        calcItem = row.LocalData[@"CalculationItem"] as CalculationItem;

                    // The server delete runs first. The comment cleanup and address rebuild below
                    // only run if this call succeeds.
                    Utils.ServerPostCall<string>(@"CTL/DeleteItem", new Dictionary<string, object>() 
                    { 
                        { "TaxPeriodID", this.CurrentTaxPeriodID },
                        { "CalculationItemID", calcItem.ID },
                        { "LockInfo", this.LockInfo },
                    });

                    // The deleted item's comments are cleaned up once when a selected cell lies in
                    // one of its rows.
                    foreach (DataGridViewCell cell in dgvCTL.SelectedCells)
                    {
                        var row2 = cell.OwningRow;
                        if (row2.Tag is Row calcRow2 && calcRow2.CalculationItem == calcItem.ID)
                        {
                            // Comments are removed for the whole calculation item, keyed by
                            // calculation ID, calculation type name and the item ID cast to int.
                            CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)calcItem.ID);
                            break;
                        }
                    }

                    // The comment address table is rebuilt against the grid before the refresh,
                    // whether or not any comments were deleted above.
                    CommentsController.RebuildAddressTable(dgvCTL, Grid);
                    this.DoRefresh();
                }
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
                // The current row's tag is read with "as", so a row without a Row tag gives null
                // here.
                var calcRow = dgvCTL.CurrentRow.Tag as Row;
                // Rows without a calculation group, such as rows that belong to no group, open no
                // comment view.
                if (calcRow.CalculationGroup != null)
                {
                    // The view is opened with "CTL" as the calculation name, together with the
                    // row's group and item, so that only this row's comments are shown.
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "CTL", calcRow.CalculationGroup.Value, calcRow.CalculationItem);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Printing covers whatever calculation the control currently shows. Any print
                // error goes to HandleError.
                this.PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion Programmer-Defined Event Handlers
    }
}
