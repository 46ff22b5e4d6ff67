/*
 * Handles the DDT grid's navigation menu items and row buttons. Menu items open related views in
 * the main form for the current company, tax period and lock. The row buttons (add, delete, swap,
 * move up, move down) send POST calls to DDT server endpoints with the current LockInfo and then
 * reload the grid, so the server stays the source of the item order and content. Each handler
 * passes any exception to Program.HandleError instead of letting it escape the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


using DevExpress.XtraEditors;
using Newtonsoft.Json;

using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;

using static RenveFen.Client.Program;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DDTControl : ExportableControl
    {
        #region Event Handlers

        /// <summary>
        /// Opens the trial balance for the same company, tax period and lock ID this control is
        /// showing; the workbook and income statement handlers below follow the same pattern.
        /// </summary>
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

        /// <summary>
        /// The group views are given the company's groups and a date range from the start of the
        /// tax year to the end of the current tax period, rather than a tax period ID.
        /// </summary>
        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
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

        private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Inserts a new item into the calculation group of the current row, after asking the user
        /// for a title.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Only acts when the current cell carries a CellTag with a positive ItemID, so
                // header or blank cells do nothing.
                if(dgvDDT.CurrentCell.Tag is CellTag CurrentTag && CurrentTag.ItemID > 0)
                {
                    // Reads the group from the row's Row tag; Value assumes CalculationGroup is
                    // set for item rows.
                    var CalculationGroupId = (dgvDDT.CurrentRow.Tag as Row).CalculationGroup.Value;

                    var Result = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);
                    // An empty or cancelled title stops here and nothing is sent to the server.
                    if (string.IsNullOrEmpty(Result)) return;

                    Utils.ServerPostCall<string>("DDT/AddItem", new Dictionary<string, object> { { "ViewId", ThisCalcOptions.CurrentViewId },
                        { "CalculationGroupID", CalculationGroupId }, { "ItemTitle", Result }, { "LockInfo", LockInfo } });

                    // Reloads this grid first, then asks the program to refresh other views tied
                    // to the same Identity so they show the new item.
                    DoRefresh();
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Deletes every distinct item under the selected cells, then removes their comments and
        /// rebuilds the comment address table.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Only an explicit No cancels; any other dialog result goes on with the delete.
            if(XtraMessageBox.Show("Delete selected item(s)?", "Delete Item(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

            var selectedCells = dgvDDT.SelectedCells;
            // Holds distinct item IDs, so selecting three cells across two items sends just two
            // DeleteItem calls.
            var addressID = new List<int>();
            foreach (var cell in selectedCells)
            {
                try
                {
                    // Only text box cells with a tag count; an exception while reading a cell's
                    // tag is swallowed, and that cell is skipped.
                    if (cell is DataGridViewTextBoxCell c_DGVTBC)
                    {
                        if (c_DGVTBC.Tag != null)
                        {
                            var Tag = c_DGVTBC.Tag as CellTag;
                            if (addressID.Contains((int)Tag.ItemID.Value)) continue;
                            else addressID.Add((int)Tag.ItemID.Value);
                        }
                    }
                }
                catch { }
            }

            try
            {
                // Sends one DeleteItem call for each distinct item ID.
                foreach (var item in addressID)
                {
                    Utils.ServerPostCall<string>("DDT/DeleteItem", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID }, { "DDTItemID", item }, { "LockInfo", LockInfo }
                    });
                }

                //---- Clean Comments ------

                List<long> ItemRowIds = new List<long>();
                // Walks the selection again to collect each row's CalculationItem, defaulting to 0
                // when it is null; IDs may repeat when several cells share a row.
                foreach (DataGridViewCell cell in dgvDDT.SelectedCells)
                {
                    var currentRow = cell.OwningRow;
                    if (currentRow.Tag != null)
                    {
                        var CurrentRow = currentRow.Tag as Row;
                        ItemRowIds.Add(CurrentRow.CalculationItem.GetValueOrDefault());
                    }
                }
                foreach (long Item in ItemRowIds)
                {
                    // Removes the comments attached to each calculation item row for this
                    // calculation under the "DDT" key.
                    CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, "DDT", (int)Item);
                }

                // Rebuilds the comment address table from the grid before the refresh.
                CommentsController.RebuildAddressTable(dgvDDT, Grid);

                DoRefresh();
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Sends a SwapItem request for the item under the current cell, then refreshes this grid
        /// and other views with the same Identity.
        /// </summary>
        private void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                // A cell without a tag is ignored; a tag is expected to be a CellTag with an
                // ItemID, since the cast and Value are not checked.
                if (dgvDDT.CurrentCell.Tag != null)
                {
                    var CurrentTag = (CellTag)dgvDDT.CurrentCell.Tag;

                    Utils.ServerPostCall<string>("DDT/SwapItem", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "DDTItemID", (int)CurrentTag.ItemID.Value },
                        { "LockInfo", LockInfo }
                    });

                    DoRefresh();
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Moves the current item up one place on the server, then reloads only this grid.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvDDT.CurrentCell.Tag != null)
                {
                    var CurrentTag = (CellTag)dgvDDT.CurrentCell.Tag;

                    Utils.ServerPostCall<string>("DDT/MoveItemUp", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "DDTItemID", (int)CurrentTag.ItemID.Value },
                        { "LockInfo", LockInfo }
                    });

                    // Unlike add, delete and swap, only this control is refreshed;
                    // Program.DoRefresh is not called.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Mirror of the move up handler, using the MoveItemDown endpoint.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvDDT.CurrentCell.Tag != null)
                {
                    var CurrentTag = (CellTag)dgvDDT.CurrentCell.Tag;

                    Utils.ServerPostCall<string>("DDT/MoveItemDown", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", CurrentTaxPeriodID },
                        { "DDTItemID", (int)CurrentTag.ItemID.Value },
                        { "LockInfo", LockInfo }
                    });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Prints the calculation currently shown; errors go to the shared handler like the other
        /// buttons.
        /// </summary>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion Event Handlers
    }
}
