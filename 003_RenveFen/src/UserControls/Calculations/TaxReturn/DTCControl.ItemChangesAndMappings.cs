/*
 * Handles the toolbar and menu actions of the DTC grid in a tax-return calculation. Seven handlers
 * share one path: they ask the user to confirm, read the DTCInfo stored under "DTInfo" in the Row
 * tagged on the current grid row, and stop unless it is populated. They then open a dialog built
 * with the lock, company, calculation and item IDs, call Initialise before ShowDialog, and refresh
 * this control and the rest of the program only on OK. The foreign-currency toggle sets _showFC,
 * which the adjustment dialogs receive as InFC, and every handler sends exceptions to
 * Program.HandleError.
 */
namespace RenveFen.UserControls.Calculations.TaxReturn
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using RenveFen.Data;
    using RenveFen.Forms.Dialogs;
    using RenveFen.UserControls.Base;
    using RenveFen.Helpers.Components;
    using RenveFen.Data.Grid;
    

    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// Opens the rate-change dialog with AfterCurrentYear left at its default, which is the
        /// only difference from currentYearTaxRateToolStripMenuItem_Click.
        /// </summary>
        private void normalTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            // The confirmation comes before the grid is read, so answering No returns without
            // touching the selected row.
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Perform change in tax rate during the year for selected item?", "Change Tax Rate?", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // get current item in transaction control
            Row CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            // A row with no "DTInfo" entry, or one holding something other than a DTCInfo, gives
            // null here, and the handler then exits silently.
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            // An item that exists but is not populated also ends the action with no message, even
            // though the user has already confirmed.
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;


            // show change details
            var tfc = new TRDTRateChange
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = this.CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID
            };
            // Initialise runs after the object initializer has assigned every ID, so it sees the
            // lock, company, calculation and item values set above.
            tfc.Initialise();

            // Only an OK result triggers a refresh, so cancelling the dialog leaves both the grid
            // and other views unchanged.
            if (tfc.ShowDialog(this) == DialogResult.OK)
            {
                // DoRefresh reloads this control, and Program.DoRefresh(Identity) then passes the
                // change on to other parts of the program keyed by this control's identity.
                DoRefresh();
                Program.DoRefresh(Identity);
            }
            }
            catch (Exception ex)
            {
                // Catching here keeps exceptions from a dialog or from the grid lookup inside the
                // event handler and reports them through the shared handler.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Same flow as the in-year rate change, except that AfterCurrentYear = true asks the
        /// dialog for a change that applies after the current year.
        /// </summary>
        private void currentYearTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Perform change in tax rate after current year for selected item?", "Change Tax Rate?", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // get current item in transaction control
            Row CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;


            // show change details
            var tfc = new TRDTRateChange
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = this.CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID,
                AfterCurrentYear = true
            };
            tfc.Initialise();

            if (tfc.ShowDialog(this) == DialogResult.OK)
            {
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
        /// Uses TRDTStatusChange with the same four IDs, and unlike the adjustment handlers it
        /// passes no foreign-currency flag.
        /// </summary>
        private void btnStatus_Click(object sender, EventArgs e)
        {
            try
            {
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Change tax status for selected item?", "Change Tax Status?", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // get current item in transaction control
            Row CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;


            // show change details
            var rc = new TRDTStatusChange
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID
            };
            rc.Initialise();

            if (rc.ShowDialog(this) == DialogResult.OK)
            {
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
        /// Opens TRDTAdjustment without setting AdjustmentType, so the prior year adjustment uses
        /// the dialog's default type.
        /// </summary>
        private void pyaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate prior year adjustment for selected item?", "Do Prior Year Adjustment?", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // get current item in transaction control
            Row CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;


            // show change details
            var pya = new TRDTAdjustment
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID,
                InFC = _showFC
            };
            // InFC carries the current _showFC value, so the dialog opens in the same currency
            // mode the grid is showing.
            pya.Initialise();

            if (pya.ShowDialog(this) == DialogResult.OK)
            {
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
        /// Reuses TRDTAdjustment with AdjustmentType set to Revaluation, so one dialog handles
        /// prior year, revaluation and intercompany adjustments.
        /// </summary>
        private void revaluationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate revaluation for selected item?", "Do Revaluation?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // get current item in transaction control
            var CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;


            // show change details
            var reval = new TRDTAdjustment
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID,
                AdjustmentType = DTCOBAdjustType.Revaluation,
                InFC = _showFC
            };
            reval.Initialise();

            if (reval.ShowDialog(this) == DialogResult.OK)
            {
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
        /// Same as the revaluation handler, but with AdjustmentType set to Intercompany.
        /// </summary>
        private void intercompanyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate intercompany movement for selected item?", "Do Intercompany?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // get current item in transaction control
            Row CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;


            // show change details
            var intercomp = new TRDTAdjustment
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = this.CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID,
                AdjustmentType = DTCOBAdjustType.Intercompany,
                InFC = _showFC
            };
            intercomp.Initialise();

            if (intercomp.ShowDialog(this) == DialogResult.OK)
            {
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
        /// Unlike the other handlers, this one validates the selected item before prompting, so the
        /// confirmation only appears when the row holds a populated DTCInfo.
        /// </summary>
        private void btnSplit_Click(object sender, EventArgs e)
        {
            try
            {
            // get current item in transaction control
            Row CurrentRow = dgvDTC.CurrentRow.Tag as Row;
            var CurrentItem = CurrentRow.LocalData.ContainsKey("DTInfo") ? CurrentRow.LocalData["DTInfo"] as DTCInfo : null;
            if (CurrentItem == null || !CurrentItem.IsPopulated)
                return;

            // Reached only after the item check has passed, so answering No here simply abandons a
            // valid split.
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Initiate spliting of opening balance for selected item?", "Split Opening Balances?", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;


            // show split details
            var fc = new TRDTSplit
            {
                CurrentLockID = ThisLock.ID,
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalculationID = CurrentTRYearID,
                CurrentItemID = CurrentItem.ID
            };
            // TRDTSplit receives only the four IDs and no currency flag, and it is initialised
            // before being shown, as every dialog here is.
            fc.Initialise();

            if (fc.ShowDialog(this) == DialogResult.OK)
            {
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
        /// The button's checked state is flipped in code rather than by the control, and _showFC
        /// mirrors it for the adjustment dialogs and the refresh.
        /// </summary>
        private void btnFC_Click(object sender, EventArgs e)
        {
            try
            {
            // toggle the fc state
            btnFC.Checked = !btnFC.Checked;
            _showFC = btnFC.Checked;

            // Only this control is refreshed, because the toggle changes the display and not any
            // stored data, so Program.DoRefresh is not called.
            DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Lists the worksheet mappings that belong to this grid and moves the selection to the
        /// cell of the mapping the user picks.
        /// </summary>
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            // The ordinal StartsWith("TRDTC") filter passes only mappings whose item type carries
            // that exact prefix; letter case must match, so "trdtc" would be left out.
            try
            {
            // find which mappings are related to the current item
            var fdc = new MappingLister
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentCalulationType = "TR",
                CurrentCalculationID = CurrentTRYearID,
                ThisWorksheetCells = this.ThisWorksheetCells,
                DGV = dgvDTC,
                CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("TRDTC", StringComparison.Ordinal)).ToList()
            };

            // if user chose one, use that to select the corresponding cell
            if (fdc.ShowDialog(this) != DialogResult.OK)
                return;


            // Reached only on OK, where SelectedMapping supplies the item ID that locates the row
            // in the grid.
            long SelectedItemID = fdc.SelectedMapping.ItemID;
            // DecodeTag splits the mapping's item type into a tuple, and only its second element
            // is used here.
            var Tags = SelectHelper.DecodeTag(fdc.SelectedMapping.ItemType);
            // SelectCell takes the item ID together with the decoded tag part to choose the
            // matching cell in dgvDTC.
            SelectCell(SelectedItemID, Tags.Item2);
            }
            catch (Exception ex)
            {
                // Errors from the lister or from decoding and selection are reported through the
                // shared handler rather than leaving the click event.
                Program.HandleError(ex);
            }
        }
    }
}
