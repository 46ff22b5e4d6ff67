/*
 * Handles the menu and toolbar actions on the DTC grid. Most actions read a DTCInfo from the
 * current row's LocalData under "DTInfo" and return quietly if it is missing or not populated.
 * They then open a dialog seeded with the lock, company, calculation and item IDs, and on OK call
 * DoRefresh followed by Program.DoRefresh(Identity). The foreign currency handler works on a
 * single cell and posts to the server itself. The FC toggle sets _showFC, which the adjustment
 * dialogs receive as InFC. Every handler reports exceptions through Program.HandleError at Medium
 * severity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.GridView.Columns;
using RenveFen.Helpers.SpreadJS;
using AutoMapper;
using DevExpress.XtraToolbox;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers.EventArgs;
using RenveFen.Helpers.SpreadSheet;
using RenveFen.UserControls.Base;
using System.Data;
using SpreadsheetGear;
using System.Runtime.Remoting.Messaging;
using RenveFen.Helpers.Drawing;
using DevExpress.XtraEditors.Filtering;
using DevExpress.Docs.Model.CustomFunctions;
using RenveFen.Helpers.GridView.Editors;
using DevExpress.Xpo.Logger;
using RenveFen.Logic;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Components;
using System.Net.Http;
using RenveFen.Data.GloriousJSON.Synchronisation;
using static RenveFen.Data.SettingsData;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        private void currentYearTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The question is asked before the row is checked, so answering Yes on a row
                // without a populated item simply returns with no dialog; btnSplit_Click checks
                // first and asks second.
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Perform change in tax rate after current year for selected item?", "Change Tax Rate?", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // If there is no current row or its Tag is not a Row, the null dereference
                    // that follows throws, and the catch block reports it rather than letting it
                    // escape the click.
                    var selectedRow = dgvDTC.CurrentRow.Tag as Row;
                    DTCInfo oItem = null;

                    if (selectedRow.LocalData.ContainsKey("DTInfo")) oItem = selectedRow.LocalData["DTInfo"] as DTCInfo;

                    // Rows whose LocalData lacks "DTInfo", or whose DTCInfo is not populated, end
                    // the action silently after the confirmation.
                    if (oItem is null || !oItem.IsPopulated)
                        return;

                    // AfterCurrentYear = true is the only setting here beyond the shared IDs; it
                    // matches the prompt's "after current year" wording.
                    var form = new DTCRateChange
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = oItem.ID,
                        AfterCurrentYear = true
                    };

                    // Initialise is called only after the initializer has assigned every ID, so
                    // the dialog is configured before it is shown.
                    form.Initialise();

                    // Only OK refreshes; Cancel or closing the dialog leaves the grid untouched.
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void btnStatus_Click(object sender, EventArgs e)
        {
            try
            {
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Change tax status for selected item?", "Change Tax Status?", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var selectedRow = dgvDTC.CurrentRow.Tag as Row;
                    DTCInfo oItem = null;

                    if (selectedRow.LocalData.ContainsKey("DTInfo")) oItem = selectedRow.LocalData["DTInfo"] as DTCInfo;

                    if (oItem is null || !oItem.IsPopulated)
                        return;

                    // The status dialog gets only the four shared IDs, with no currency flag and
                    // no adjustment type.
                    var form = new DTCStatusChange
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = oItem.ID
                    };

                    form.Initialise();

                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void pyaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate prior year adjustment for selected item?", "Do Prior Year Adjustment?", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var selectedRow = dgvDTC.CurrentRow.Tag as Row;
                    DTCInfo oItem = null;

                    if (selectedRow.LocalData.ContainsKey("DTInfo")) oItem = selectedRow.LocalData["DTInfo"] as DTCInfo;

                    if (oItem is null || !oItem.IsPopulated)
                        return;

                    // AdjustmentType is left unset here, while the revaluation and intercompany
                    // handlers pass Revalue and Intercompany to this same dialog; the prior year
                    // case therefore relies on whatever the dialog does with an unset type.
                    var form = new DTCAdjustment
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = oItem.ID,
                        InFC = _showFC
                    };

                    form.Initialise();

                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void revaluationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate revaluation for selected item?", "Do Revaluation?", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var selectedRow = dgvDTC.CurrentRow.Tag as Row;
                    DTCInfo oItem = null;

                    if (selectedRow.LocalData.ContainsKey("DTInfo")) oItem = selectedRow.LocalData["DTInfo"] as DTCInfo;

                    if (oItem is null || !oItem.IsPopulated)
                        return;

                    // The same adjustment dialog as the prior year handler, distinguished only by
                    // AdjustmentType = Revalue.
                    var form = new DTCAdjustment
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = oItem.ID,
                        AdjustmentType = DTCOBAdjustType.Revalue,
                        InFC = _showFC
                    };

                    form.Initialise();

                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void intercompanyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate intercompany movement for selected item?", "Do Intercompany?", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var selectedRow = dgvDTC.CurrentRow.Tag as Row;
                    DTCInfo oItem = null;

                    if (selectedRow.LocalData.ContainsKey("DTInfo")) oItem = selectedRow.LocalData["DTInfo"] as DTCInfo;

                    if (oItem is null || !oItem.IsPopulated)
                        return;

                    // Identical to the revaluation handler except that AdjustmentType is
                    // Intercompany.
                    var form = new DTCAdjustment
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = oItem.ID,
                        AdjustmentType = DTCOBAdjustType.Intercompany,
                        InFC = _showFC
                    };

                    form.Initialise();

                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void btnSplit_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedRow = dgvDTC.CurrentRow.Tag as Row;
                DTCInfo oItem = null;

                if (selectedRow.LocalData.ContainsKey("DTInfo")) oItem = selectedRow.LocalData["DTInfo"] as DTCInfo;

                if (oItem is null || !oItem.IsPopulated)
                    return;

                // Here the item is validated before the user is asked, so no question appears for
                // rows without a populated DTCInfo.
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate spliting of opening balance for selected item?", "Split Opening Balances?", System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {

                    var form = new DTCSplit
                    {
                        CurrentLockID = ThisLock.ID,
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationID = ThisCalculation.ID,
                        CurrentItemID = oItem.ID
                    };

                    form.Initialise();

                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        /// <summary>
        /// Posts a foreign currency amount for the selected cell rather than the selected row: the
        /// DTFCAInfo comes from the cell's own local data, so the active column decides which item
        /// is posted. As in the other handlers, a failure in the post call is reported through
        /// Program.HandleError.
        /// </summary>
        private void btnFCA_Click(object sender, EventArgs e)
        {
            try
            {
            var row = dgvDTC.CurrentRow.Tag as Row;
            DTFCAInfo oItem = null;
            // The lookup uses the current cell's column index, so two cells on the same row can
            // resolve to different DTFCAInfo items.
            var cellData = row.GetCellLocalData(dgvDTC.CurrentCell.ColumnIndex);
            if (cellData.ContainsKey("DTFCAInfo")) oItem = cellData["DTFCAInfo"] as DTFCAInfo;

            if (oItem is null || !oItem.IsPopulated)
                return;

            // A direct cast, so a null or non-decimal cell value throws InvalidCastException or
            // NullReferenceException, which the catch block reports.
            var valueCurrent = (decimal)dgvDTC.CurrentCell.Value;
            // The stored VA value is shown negated and negated again when posted. For example,
            // VAValue 250 shows as -250, and leaving it unchanged posts ValueVA = -1 * -250 = 250.
            var form = new DTCFCADetails
            {
                FCAAmount = valueCurrent,
                VAAmount = -1 * oItem.VAValue
            };

            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // Total is sent as the cell value without a sign change, while the four component
                // amounts from the dialog are each multiplied by -1.
                var fcaParameters = new Dictionary<string, object>
                {
                    { "CalcHeaderID", ThisCalculation.ID },
                    { "DTFCAID",oItem.ID },
                    { "Total", valueCurrent },
                    { "ValueVA", -1 * form.VAAmount  },
                    { "ValueIS", -1 * form.ISAmount  },
                    { "ValueEquity", -1 * form.EquityAmount  },
                    { "ValueGoodwill", -1 * form.GoodwillAmount  },
                    { "LockInfo", LockInfo }
                };
                // The returned string is not used, and the grid is rebuilt with LoadLists and
                // PopulateGrid(true) rather than DoRefresh.
                Helpers.Utils.ServerPostCall<string>("DTC/DoFCA", fcaParameters);

                LoadLists();
                PopulateGrid(true);

                Program.DoRefresh(Identity);
            }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
                // The click flips Checked itself and copies the new state into _showFC before
                // DoRefresh, so the grid and later dialogs see the same mode.
                btnFC.Checked = !btnFC.Checked;
                _showFC = btnFC.Checked;
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            try
            {
                // The lister is given the type "TP" and CurrentTaxPeriodID instead of
                // ThisCalculation.ID. It only sees mappings whose ItemType starts with "DTC",
                // compared ordinally and so case-sensitively.
                var form = new MappingLister
                {
                    CurrentCompanyID = CurrentCompanyID,
                    CurrentCalulationType = "TP",
                    CurrentCalculationID = CurrentTaxPeriodID,
                    ThisWorksheetCells = ThisWorksheetCells,
                    DGV = dgvDTC,
                    CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("DTC", StringComparison.Ordinal)).ToList(),
                };

                // Any result other than OK ends here, leaving the selection unchanged.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                var itemID = form.SelectedMapping.ItemID;
                // DecodeTag returns a tuple, and only its second element is passed on as the type
                // used to locate the cell.
                var itemType = Data.SelectHelper.DecodeTag(form.SelectedMapping.ItemType);

                // SelectCell moves the grid's selection to the cell for the chosen mapping's item
                // ID and decoded type.
                SelectCell(itemID, itemType.Item2);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
