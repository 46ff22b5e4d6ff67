/*
 * Handles the DTC grid's per-item commands, its print and export buttons, review comments, the
 * mapping dialog and the tax-rate-change dialog. The item commands share one pattern: read the
 * current grid row's Row tag, take the DTCInfo stored under "DTInfo" in its LocalData, and act
 * only when that object exists and IsPopulated. They then post the item ID and LockInfo to a DTC
 * server endpoint and reload the view so the grid shows the server's new state. Every handler
 * catches exceptions and passes them to Program.HandleError, so no failure escapes the event.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        #region Swap Button Clicks
        /// <summary>
        /// Posts "DTC/SwapItem" for the selected item, then reloads this control, passes this
        /// control's Identity to Program.DoRefresh, and re-runs CheckMapping. The server call comes
        /// first so each refresh reads the changed data.
        /// </summary>
        private void btnSwap_Click(object sender, EventArgs e)
        {
            try
            {
                // If there is no current row, or its Tag is not a Row, this line or the LocalData
                // lookup throws a NullReferenceException, which the catch block hands to
                // HandleError.
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo objDTC = null;
                // The ContainsKey check avoids a KeyNotFoundException for rows that carry no
                // "DTInfo". The "as" cast yields null for a value of another type, and that null
                // is then skipped.
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    objDTC = row.LocalData["DTInfo"] as DTCInfo;
                }
                // Rows whose DTCInfo is not populated are ignored silently, so no request is sent
                // for them.
                if (objDTC != null && objDTC.IsPopulated)
                {
                    Utils.ServerPostCall<string>("DTC/SwapItem", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", ThisCalculation.ID },                        
                        { "DTCalculationItemID", objDTC.ID },
                        { "LockInfo", LockInfo }
                    });

                    DoRefresh();
                    Program.DoRefresh(this.Identity);
                    CheckMapping();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Same lookup as the swap handler, posting "DTC/MoveItemUp". Unlike the swap, it only
        /// calls DoRefresh on this control, with no Program.DoRefresh or CheckMapping.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo objDTC = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    objDTC = row.LocalData["DTInfo"] as DTCInfo;
                }
                if (objDTC != null && objDTC.IsPopulated)
                {
                    Utils.ServerPostCall<string>("DTC/MoveItemUp", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", ThisCalculation.ID },
                        { "DTCalculationItemID", objDTC.ID },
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
        /// Mirror of btnUp_Click, posting "DTC/MoveItemDown" and refreshing only this control.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo objDTC = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    objDTC = row.LocalData["DTInfo"] as DTCInfo;
                }
                if (objDTC != null && objDTC.IsPopulated)
                {
                    Utils.ServerPostCall<string>("DTC/MoveItemDown", new Dictionary<string, object>
                    {
                        { "CalcHeaderID", ThisCalculation.ID },
                        { "DTCalculationItemID", objDTC.ID },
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

        private void btnNM_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo objDTC = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    objDTC = row.LocalData["DTInfo"] as DTCInfo;
                }
                if (objDTC != null && objDTC.IsPopulated)
                {
                    // Unlike the swap and move calls, this request sends no CalcHeaderID, only the
                    // item ID and LockInfo.
                    Utils.ServerPostCall<string>("DTC/SwapNonMonetary", new Dictionary<string, object>
                    {
                        { "DTCalculationItemID", objDTC.ID },
                        { "LockInfo", LockInfo }
                    });

                    // Reloads through LoadLists(false) and PopulateGrid(true) rather than
                    // DoRefresh, then notifies other views and re-checks mapping, as the swap
                    // handler does.
                    LoadLists(false);
                    PopulateGrid(true);

                    Program.DoRefresh(this.Identity);
                    CheckMapping();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Print Export Click
        /// <summary>
        /// The button's main click prints only the current calculation. The drop-down menu item
        /// below prints a chosen set.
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

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Same split as printing: the main click exports the current calculation, and the menu
        /// item exports selected calculations.
        /// </summary>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region Review Click
        private void btnReviewComment_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = dgvDTC.CurrentRow.Tag as Row;
                // Review comments open only for rows with a CalculationGroup. Rows without one do
                // nothing, and no message is shown.
                if (row.CalculationGroup.HasValue)
                {
                    // Passes the literal "DTC" together with the row's group and item, plus the
                    // current company and tax period.
                    Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "DTC", row.CalculationGroup.Value, row.CalculationItem);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Mapping Click
        private void btnMapping_Click(object sender, EventArgs e)
        {
            try
            {
                // The mapping dialog is scoped by the company and tax period set through its
                // initializer.
                var form = new Forms.Dialogs.Calculations.Accrual.DTC.DTCMapping
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentTaxPeriodID = CurrentTaxPeriodID
                };

                form.ShowDialog(this);
                // ShowDialog blocks until the dialog closes, so ChangesMade is read after the user
                // finishes. A recalculation runs only when changes were made.
                if (form.ChangesMade)
                {
                    ForceRecalculateAndRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        private void normalTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The confirmation comes before the row is read, so answering No returns without
                // touching the grid.
                if (XtraMessageBox.Show("Perform change in tax rate during the year for selected item?", "Change Tax Rate?",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                Row row = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo objDTC = null;

                if (row.LocalData.ContainsKey("DTInfo"))
                {
                    objDTC = row.LocalData["DTInfo"] as DTCInfo;
                }

                if (objDTC != null && objDTC.IsPopulated)
                {
                    //'Start Dialog
                    var frm = new Forms.Dialogs.Calculations.Accrual.DTC.DTCRateChange()
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = objDTC.ID
                    };

                    // Initialise runs after the object initializer, so the lock, company,
                    // calculation and item IDs are already set when it executes.
                    frm.Initialise();
                    // Refreshes this control and the views sharing its Identity only when the
                    // dialog returns OK. A cancelled dialog leaves the grid unchanged.
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
