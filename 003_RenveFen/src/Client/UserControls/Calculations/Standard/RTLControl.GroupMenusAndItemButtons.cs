/*
 * Handles this control's menu and button events. The view handlers pass the current company, tax
 * period and lock ID to the main form. The group views get the company groups and a date range
 * instead. The add and delete handlers post to "RTL/…" server endpoints with the tax period ID and
 * LockInfo, then call DoRefresh. Print and export are handed to helper methods. Each handler
 * catches every exception and passes it to Program.HandleError at Medium severity, so no failure
 * reaches the event loop.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraVerticalGrid.Events;
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        /// <summary>
        /// Calls ShowDDT on the main form with the current company ID, tax period ID and lock ID.
        /// </summary>
        private void deferredTaxToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    Program.MainTCForm.ShowDDT(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Calls ShowDISBS on the main form with the same three IDs as the handler above.
        /// </summary>
        private void incomeStatementToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    Program.MainTCForm.ShowDISBS(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// The group variant does not take a tax period ID. It takes ThisCompanyGroups and a range
        /// from the tax year's start to the tax period's end. Both ends use .Date, so any
        /// time-of-day part is dropped.
        /// </summary>
        private void groupDTToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Calls ShowGroupDISBS with the same group arguments and date range as the handler above.
        /// </summary>
        private void groupISToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Calls ShowGroupCTL with the same group arguments and date range as the handlers above.
        /// </summary>
        private void groupCTLToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Sends only the tax period ID and LockInfo. DoRefresh runs only after the post returns,
        /// so a failed call leaves the grid as it was.
        /// </summary>
        private void btnAddTaxYear_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    Utils.ServerPostCall<String>("RTL/AddTaxYear", new Dictionary<string, object> { { "TaxPeriodID", this.CurrentTaxPeriodID }, { "LockInfo", this.LockInfo } });
                    this.DoRefresh();
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Prompts for a title and creates a new item from it on the server.
        /// </summary>
        private void btnAddItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    // The input box starts with an empty default.
                    var strReturn = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", String.Empty);
                    // A null or empty answer, such as cancelling or confirming without text, skips
                    // the server call and the refresh.
                    if (!String.IsNullOrEmpty(strReturn))
                    {
                        // The title is sent exactly as typed, with the tax period ID and LockInfo.
                        Utils.ServerPostCall<String>("RTL/AddItem", new Dictionary<string, object> { { "TaxPeriodID", this.CurrentTaxPeriodID }, { "Name", strReturn }, { "LockInfo", this.LockInfo } });
                        this.DoRefresh();
                    }
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Removes a tax year through the server after the user confirms.
        /// </summary>
        private void btnDeleteTaxYear_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    // The delete goes ahead on any dialog result other than No.
                    if (XtraMessageBox.Show("Delete selected tax year?", "Delete Tax Year?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                    {
                        // The request has no year identifier, only the tax period ID and LockInfo.
                        Utils.ServerPostCall<String>("RTL/DeleteLastYear", new Dictionary<string, object> { { "TaxPeriodID", this.CurrentTaxPeriodID }, { "LockInfo", this.LockInfo } });
                        this.DoRefresh();
                    }
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// The order of steps is: delete on the server, remove the row's comments, rebuild the
        /// comment address table, then refresh.
        /// </summary>
        private void btnDeleteItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    // The question is asked before the current row is read.
                    if (XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                    {
                        // The current row's Tag is cast with "as". A Tag that is not a Row gives
                        // null, and then nothing is deleted.
                        var objRow = this.dgvRTL.CurrentRow.Tag as Row;
                        if ((Object)objRow != null)
                        {
                            CalculationItem objItem = null;
                            // The item is read from the row's LocalData only when the
                            // "CalculationItem" key is present.
                            if (objRow.LocalData.ContainsKey("CalculationItem"))
                            {
                                objItem = objRow.LocalData["CalculationItem"] as CalculationItem;
                            }
                            // The item ID is posted together with the tax period ID and LockInfo.
                            Utils.ServerPostCall<String>("RTL/DeleteItem", new Dictionary<string, object> { { "TaxPeriodID", this.CurrentTaxPeriodID }, { "CalculationItemID", objItem.ID }, { "LockInfo", this.LockInfo } });
                            // Comment cleanup runs once when a selected cell lies in the current
                            // row; a row without a calculation item gives 0.
                            foreach (DataGridViewCell objCell in this.dgvRTL.SelectedCells)
                            {
                                if (objCell.OwningRow == this.dgvRTL.CurrentRow)
                                {
                                    // Comments are keyed by CalculationID, the calculation type's
                                    // string form and the row's item ID.
                                    Helpers.Comments.CommentsController.DeleteCommentsByCalcItemRowId(this.CalculationID, CurrentCalculationType.ToString(), (int)objRow.CalculationItem.GetValueOrDefault());
                                    break;
                                }
                            }
                            // Runs after the server delete and the comment removal, so the address
                            // table is rebuilt from the grid before DoRefresh.
                            Helpers.Comments.CommentsController.RebuildAddressTable(this.dgvRTL, this.Grid);
                            this.DoRefresh();
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Opens review comments for the current row's group and item, under the "RTL" key.
        /// </summary>
        private void btnReviewComment_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    var objRow = this.dgvRTL.CurrentRow.Tag as RenveFen.Data.Grid.Row;
                    // Rows without a calculation group are skipped. The item is passed as the
                    // nullable value it holds.
                    if (objRow.CalculationGroup.HasValue)
                    {
                        Program.MainTCForm.ShowReviewComments(this, this.CurrentCompanyID, this.CurrentTaxPeriodID, "RTL", (Int32)objRow.CalculationGroup, objRow.CalculationItem);
                    }
                }
                catch (System.Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Unlike the handlers above, this one has a single try level. Any exception from printing
        /// goes straight to HandleError.
        /// </summary>
        private void btnPrint_ButtonClick(System.Object sender, System.EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (System.Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Printing the user's chosen calculations is handed to PrintSelectedCalculations.
        /// </summary>
        private void selectPrintCalculationsToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (System.Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Exporting the current calculation is handed to ExportCurrentCalculation, with the same
        /// error handling as printing.
        /// </summary>
        private void btnExport_ButtonClick(System.Object sender, System.EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (System.Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }
    }
}
