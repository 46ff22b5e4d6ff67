/*
 * Loads and presents the GLR calculation screen. LoadLists fetches the calculation XML from the
 * server and parses it, then loads the journal pushing definition and records the lock ID. Next it
 * reads the calc options and the local and functional currencies out of LocalData, and last it
 * runs Workflow, which sets the toolbar from those options and the user's roles. PopulateGrid
 * redraws the grid, and SelectCell finds and focuses an amount cell by item ID. The menu handlers
 * open related calculation screens in the main form, passing company, period and lock, and send
 * any exception to Program.HandleError.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using MoreLinq;
using Newtonsoft.Json;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Extensions;
using RenveFen.Data.DataIntegration;
using System.Runtime.CompilerServices;
using DevExpress.Office.History;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class GLRControl : MappableControl
    {
        /// <summary>
        /// Reads ThisCalcOptions, so it must run only after LoadLists has assigned it; otherwise it
        /// has nothing current to test.
        /// </summary>
        internal void CheckMapping()
        {
            if (ThisCalcOptions.MappingRequired)
            {
                ShowCalcMappings();
            }
        }

        private void LoadLists()
        {
            // Sends the company, the tax period, a print flag of false, the current FC toggle, the
            // lock info and the user's roles. The returned XML is parsed before any LocalData
            // value below is read.
            ParseReceivedXML(Utils.ServerPostCall<string>("GLR/GetGLRXML", new Dictionary<string, object> { { "CompanyID", CurrentCompanyID }, { "TaxPeriodID", CurrentTaxPeriodID }, { "Print", false },{ "ShowFC", _showFC }, { "LockInfo", LockInfo }, { "Roles", Program.Roles } }));
            LoadJournalPushingDefinitionCheckIfExists();
            // The lock ID is copied only after the server call, so the request above carries
            // whatever LockID LockInfo held before this line.
            LockInfo.LockID = ThisLock.ID;
         
            // The calculation is identified by the tax period ID here, not by a separate
            // calculation key.
            CalculationID = CurrentTaxPeriodID;
            ThisCalcOptions = (MappingCalcOptions)LocalData["CalcOptions"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            // Workflow comes last because it reads ThisCalcOptions and ThisGLR; calling it before
            // the casts above would style the toolbar from stale or missing options.
            Workflow();
        }

        /// <summary>
        /// Fetches the period's definition into _journalPushingDefinition. LoadLists calls this
        /// with the default false, so it always returns true and only updates the menu tick. With
        /// true, a null definition shows a message and returns false without touching the tick.
        /// </summary>
        private bool LoadJournalPushingDefinitionCheckIfExists(bool checkIfExists = false)
        {
            _journalPushingDefinition =
                Utils.ServerPostCall<JournalPushingDefinition>("JournalPushing/RetrieveJournalPushDefinition", CurrentTaxPeriodID);

            if (checkIfExists && _journalPushingDefinition == null)
            {
                XtraMessageBox.Show("No Journal pushing definition could be found, kindly ensure that you first setup the template", "");

                return false;
            }
            // The template menu item shows a tick exactly when a definition was found.
            setupTemplateToolStripMenuItem.Checked = _journalPushingDefinition != null;
            return true;
        }

        /// <summary>
        /// Sets toolbar state in layers that must stay in this order: base options, then every
        /// row-editing button hidden, then role grants, then the rolled-back override. For example,
        /// a Reviewer on an editable calculation that is rolled back ends with only Swap shown
        /// among the row-editing buttons.
        /// </summary>
        private void Workflow()
        {
            try
            {
                // Layout is suspended while many items change and resumed in the finally block, so
                // the toolstrip relays out once and is resumed even if an option read throws.
                tsMain.SuspendLayout();

                ctbSplitDeferredTaxMappings.Checked = ThisGLR.SplitDeferredTaxMappings;
                ctbSplitDeferredTaxMappings.Enabled = ThisCalcOptions.Editable;

                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;

                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                // Orange marks pending mappings; otherwise the saved colour is restored, so a
                // cleared requirement also clears the highlight.
                if (ThisCalcOptions.MappingRequired)
                {
                    btnMapping.BackColor = Color.Orange;
                }
                else
                {
                    btnMapping.BackColor = _savedButtonBgColour;
                }

                // Baseline: all row-editing buttons and journal posting are hidden and disabled.
                // The role blocks below can only switch them on.
                btnAddNew.Visible = false;
                btnAddNew.Enabled = false;
                btnDelete.Visible = false;
                btnDelete.Enabled = false;
                btnUp.Visible = false;
                btnUp.Enabled = false;
                btnDown.Visible = false;
                btnDown.Enabled = false;
                btnSwap.Visible = false;
                btnSwap.Enabled = false;
                tsddbtnPostJournals.Visible = false;
                tsddbtnPostJournals.Enabled = false;
                btnFC.Enabled = ThisCalcOptions.AllowFC;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

                // Editable gates every role grant below, so a non-editable calculation keeps the
                // hidden baseline unless it is rolled back.
                Editable = ThisCalcOptions.Editable;

                // A capture-only preparer gets just Swap.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    btnSwap.Visible = true;
                    btnSwap.Enabled = true;
                }

                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnDelete.Enabled = true;
                    btnUp.Visible = true;
                    btnUp.Enabled = true;
                    btnDown.Visible = true;
                    btnDown.Enabled = true;
                    btnSwap.Visible = true;
                    btnSwap.Enabled = true;
                    tsddbtnPostJournals.Visible = true;
                    tsddbtnPostJournals.Enabled = true;
                }

                // Preparer or Approver receive the same full set as Reviewer, but only while
                // editable.
                if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
                {
                    if (Editable)
                    {
                        {
                            btnAddNew.Visible = true;
                            btnAddNew.Enabled = true;
                            btnDelete.Visible = true;
                            btnDelete.Enabled = true;
                            btnUp.Visible = true;
                            btnUp.Enabled = true;
                            btnDown.Visible = true;
                            btnDown.Enabled = true;
                            btnSwap.Visible = true;
                            btnSwap.Enabled = true;
                            tsddbtnPostJournals.Visible = true;
                            tsddbtnPostJournals.Enabled = true;
                        }
                    }
                }

                // Applied after the role checks, so it overrides them. Swap is shown and enabled
                // whatever the role or Editable, and all other row-editing buttons and journal
                // posting are hidden.
                if (ThisCalcOptions.RolledBack)
                {
                    btnAddNew.Visible = false;
                    btnAddNew.Enabled = false;
                    btnDelete.Visible = false;
                    btnDelete.Enabled = false;
                    btnSwap.Visible = true;
                    btnSwap.Enabled = true;
                    btnUp.Visible = false;
                    btnUp.Enabled = false;
                    btnDown.Visible = false;
                    btnDown.Enabled = false;
                    tsddbtnPostJournals.Visible = false;
                    tsddbtnPostJournals.Enabled = false;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Only the Enabled flags change on a full redraw, so role-based visibility from Workflow
        /// is kept. The disabled buttons act on the current selection, which a redraw replaces.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvGLR, doRedraw, false);

            if (doRedraw)
            {
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                btnSwap.Enabled = false;
            }
        }

        /// <summary>
        /// Selects the first Currency cell whose tag matches itemID, in the amount column the
        /// qualifier picks, and scrolls it into view. "O"/"FO" pick OriginalAmount and "T"/"FT"
        /// pick RenveFenAmount. Any other qualifier selects nothing, but existing selections are
        /// still cleared. Does nothing at all if the grid is already redrawing.
        /// </summary>
        private void SelectCell(long itemID, string qualifier)
        {
            if (!dgvGLR.Redrawing)
            {
                // EndRedraw sits in the finally block, so it runs on the early return after a
                // match as well as after a full scan.
                dgvGLR.BeginRedraw();

                try
                {
                    // Reset all cells to deselected
                    foreach (DataGridViewCell eachSelectedCell in dgvGLR.SelectedCells)
                    {
                        eachSelectedCell.Selected = false;
                    }

                    // Rows are scanned outer and columns inner. The chosen cell is therefore the
                    // first match in the topmost row that has one, then the leftmost within that
                    // row.
                    for (int row = 0; row < dgvGLR.Rows.Count; row++)
                    {
                        for (int col = 0; col < dgvGLR.Columns.Count; col++)
                        {
                            DataGridViewCell thisCell = dgvGLR.Rows[row].Cells[col];

                            if (thisCell != null)
                            {
                                if (thisCell.Tag != null)
                                {
                                    CellTag thisCellTag = thisCell.Tag as CellTag;

                                    if (thisCellTag.CellType == CellType.Currency)
                                    {
                                        if (thisCellTag.ItemID == itemID)
                                        {
                                            DataGridViewColumn thisColumn = dgvGLR.Columns[col];

                                            bool downToRow = false;

                                            // Example: itemID 42 with "FT". A cell tagged 42 in
                                            // OriginalAmount leaves downToRow false and the scan
                                            // continues. The first cell tagged 42 in
                                            // RenveFenAmount is selected.
                                            switch (qualifier)
                                            {
                                                case "O":
                                                case "FO":
                                                    {
                                                        if (thisColumn.Name == "OriginalAmount")
                                                            downToRow = true;
                                                        break;
                                                    }
                                                case "T":
                                                case "FT":
                                                    {
                                                        if (thisColumn.Name == "RenveFenAmount")
                                                            downToRow = true;
                                                        break;
                                                    }
                                            }

                                            if (downToRow)
                                            {
                                                thisCell.Selected = true;
                                                // Setting CurrentCell makes the cell active for
                                                // keyboard input, and FirstDisplayedCell scrolls it
                                                // into view.
                                                dgvGLR.CurrentCell = thisCell;
                                                dgvGLR.FirstDisplayedCell = thisCell;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    dgvGLR.EndRedraw();
                }
            }
        }

        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other handlers, this passes ThisCalculation.ID instead of the tax
                // period and passes no lock ID.
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Company, tax period and the current lock ID are passed along, as in the handlers
                // below.
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Also forwards whether opening balances were entered for this calculation.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This menu item calls ShowCTL with the same company, period and lock arguments as
                // the neighbouring handlers.
                Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from opening the screen is passed to Program.HandleError instead
                // of escaping the click event.
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the handlers above, opening the reconciliation view for this
                // company and period under the current lock.
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
