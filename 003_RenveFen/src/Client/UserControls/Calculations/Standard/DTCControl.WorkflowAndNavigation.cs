/*
 * Fetches the DTC calculation's data from the server, sets which toolbar buttons and menu items
 * are shown from the calculation options and the user's roles, and supports grid redraw, cell
 * selection and opening related screens. LoadLists posts the request, hands the reply to
 * ParseReceivedXML, then reads options and currencies from LocalData before calling Workflow,
 * which relies on ThisCalcOptions being set by then. Workflow first hides and disables the action
 * buttons, then each matching role block only makes buttons visible, so a user holding several
 * roles gets the union of their buttons. Menu handlers open other screens through the main form
 * and report failures at medium severity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using AutoMapper;
using Exceptionless;
using MoreLinq;
using Newtonsoft.Json;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.GridView;
using System.Net.Http;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        /// <summary>
        /// forceRecalculate is passed through to the server as ForceRecalculate; the default false
        /// asks for the data without forcing a recalculation.
        /// </summary>
        private void LoadLists(bool forceRecalculate = false)
        {
            ParseReceivedXML(Utils.ServerPostCall<string>("DTC/GetDTXML", new Dictionary<string, Object>
            {
                { "TaxPeriodID", CurrentTaxPeriodID },
                { "ForceRecalculate", forceRecalculate },
                { "ShowFC", _showFC },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            }));

            // These assignments run only after ParseReceivedXML returns, and each LocalData value
            // is cast directly, so a value of the wrong type throws here before Workflow runs.
            LockInfo.LockID = ThisLock.ID;
            ThisCalcOptions = (DTCCalcOptions)LocalData["CalcOptions"];
            CalculationID = CurrentTaxPeriodID;
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];

            // Workflow must come after ThisCalcOptions is assigned, because every check in it
            // casts that field.
            Workflow();
        }
        private void Workflow()
        {
            try
            {
                // Layout is suspended so the many Visible changes below cause one relayout; the
                // finally block resumes it even if one of the option casts throws.
                tsMain.SuspendLayout();

                // ThisCalcOptions is cast to GeneralCalcOptions, BaseCalcOptions and
                // MappingCalcOptions in turn, so the object must be compatible with all three or
                // the cast throws.
                groupToolStripMenuItem.Enabled = ((GeneralCalcOptions)ThisCalcOptions).GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ((GeneralCalcOptions)ThisCalcOptions).GLRAvailable;
                trialBalanceToolStripMenuItem.Visible = ((GeneralCalcOptions)ThisCalcOptions).TBAvailable;
                txtState.Text = ((BaseCalcOptions)ThisCalcOptions).State;

                #region Mapping Updated

                // Orange flags that mapping must be redone; otherwise the saved colour is
                // restored, undoing any earlier orange.
                btnMapping.BackColor = ((MappingCalcOptions)ThisCalcOptions).MappingRequired
                    ? Color.Orange
                    : _savedButtonBgColour;

                #endregion // Mapping Updated

                #region Reset Button Bar (keep Change)

                // Every action button starts hidden and disabled. The role blocks below set only
                // Visible, never Enabled, so buttons they show stay disabled here.
                btnAddNew.Visible = false;
                btnAddNew.Enabled = false;

                btnDelete.Visible = false;
                btnDelete.Enabled = false;

                btnSwap.Visible = false;
                btnSwap.Enabled = false;

                btnUp.Visible = false;
                btnUp.Enabled = false;

                btnDown.Visible = false;
                btnDown.Enabled = false;

                btnNM.Visible = false;
                btnNM.Enabled = false;

                tssReview.Visible = false;
                btnReviewComment.Visible = false;

                tssRate.Visible = false;
                btnRate.Visible = false;
                btnRate.Enabled = false;

                btnStatus.Visible = false;
                btnStatus.Enabled = false;

                tssAdjustment.Visible = false;
                btnAdjustment.Visible = false;
                btnAdjustment.Enabled = false;

                tssFCA.Visible = false;
                btnFCA.Visible = false;
                btnFCA.Enabled = false;

                // btnFC's visibility is left alone and only its enabled state is set. This must
                // happen before the role blocks, which derive btnNM.Visible from btnFC.Visible and
                // btnFC.Enabled.
                btnFC.Enabled = ((GeneralCalcOptions)ThisCalcOptions).AllowFC;

                #endregion // Reset Button Bar (keep Change)

                royaltiesToolStripMenuItem.Visible = ((GeneralCalcOptions)ThisCalcOptions).RoyaltyAvailable;

                // Editable is set before the role checks because the four main role blocks all
                // require it.
                Editable = ((BaseCalcOptions)ThisCalcOptions).Editable;

                #region Preparer Capture Only

                // Capture-only preparers get rate, status, adjustment, FCA and review buttons, but
                // not the add, delete, swap, up, down or NM buttons the other roles get.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;

                    // The FCA button is offered only while NewFCValid is false; the same rule is
                    // repeated in each role block.
                    if (!((GeneralCalcOptions)ThisCalcOptions).NewFCValid)
                    {
                        tssFCA.Visible = true;
                        btnFCA.Visible = true;
                    }

                    if (((GeneralCalcOptions)ThisCalcOptions).AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                #endregion // Preparer Capture Only

                #region Preparer

                // Preparer handles splitting account (Change, Add, Delete, Swap, Review Comments, rate changes, status changes)
                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    // preparer can split accounts
                    btnAddNew.Visible = true;
                    // The full preparer shows the add, delete, swap, up and down buttons that the
                    // capture-only block leaves hidden.
                    btnDelete.Visible = true;
                    btnSwap.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    // the preparer should see the nm button for FC calcs (hidden if not needed)
                    // if it's needed, that's handled in the reset as it enables/checks the button
                    btnNM.Visible = btnFC.Visible && btnFC.Enabled;

                    // preparer can set rates
                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    // preparer can set status
                    btnStatus.Visible = true;

                    // preparer can create adjustments
                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;

                    if (!((GeneralCalcOptions)ThisCalcOptions).NewFCValid)
                    {
                        tssFCA.Visible = true;
                        btnFCA.Visible = true;
                    }

                    if (((GeneralCalcOptions)ThisCalcOptions).AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComment.Visible = true;
                    }
                }

                #endregion // Preparer

                #region Reviewer

                // Reviewer can use everything the preparer can + review comments.
                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    // reviewer can split accounts
                    btnAddNew.Visible = true;
                    // Unlike the preparer blocks, the reviewer block shows review comments without
                    // checking AllowReviewComments.
                    btnDelete.Visible = true;
                    btnSwap.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    // the nm button is shown for FC calcs (hidden if not needed)
                    // if it's needed, that's handled in the reset as it enables/checks the button
                    btnNM.Visible = btnFC.Visible && btnFC.Enabled;

                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;

                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;

                    if (!((GeneralCalcOptions)ThisCalcOptions).NewFCValid)
                    {
                        tssFCA.Visible = true;
                        btnFCA.Visible = true;
                    }
                }

                #endregion // Reviewer

                #region Approver

                // Approver can use everything the rev can.
                if (Program.Roles.Contains("Approver") && Editable)
                {
                    // Approvers get the same set as reviewers, including review comments
                    // regardless of AllowReviewComments.
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnSwap.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;

                    // NM is shown only when the FC button is both visible and enabled, for example
                    // hidden when AllowFC is false.
                    btnNM.Visible = btnFC.Visible && btnFC.Enabled;

                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;

                    tssRate.Visible = true;
                    btnRate.Visible = true;

                    btnStatus.Visible = true;

                    tssAdjustment.Visible = true;
                    btnAdjustment.Visible = true;

                    if (!((GeneralCalcOptions)ThisCalcOptions).NewFCValid)
                    {
                        tssFCA.Visible = true;
                        btnFCA.Visible = true;
                    }
                }

                #endregion // Approver

                #region Approver - Reviewed

                // This check does not require Editable, so an approver sees the review comment
                // button on a calculation in the Reviewed state even when it cannot be edited.
                if (Program.Roles.Contains("Approver") && ((BaseCalcOptions)ThisCalcOptions).State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                #endregion // Approver - Reviewed

                #region External Reviewer - Approved

                // External reviewers are handled only here, and only in the Approved state; in any
                // other state they get no review button from this method.
                if (Program.Roles.Contains("External Reviewer") &&
                    ((BaseCalcOptions)ThisCalcOptions).State == "Approved")
                {
                    tssReview.Visible = true;
                    btnReviewComment.Visible = true;
                }

                #endregion // External Reviewer - Approved

                // This runs last, so it overrides every role block. The Go separator and the
                // editing buttons are hidden, but rate, status, adjustment, FCA and review buttons
                // keep whatever visibility the roles gave them.
                if (((GeneralCalcOptions)ThisCalcOptions).RolledBack)
                {
                    tssGo.Visible = false;

                    btnAddNew.Visible = false;
                    btnAddNew.Enabled = false;

                    btnDelete.Visible = false;
                    btnDelete.Enabled = false;

                    btnSwap.Visible = false;
                    btnSwap.Enabled = false;

                    btnUp.Visible = false;
                    btnUp.Enabled = false;

                    btnDown.Visible = false;
                    btnDown.Enabled = false;

                    btnNM.Visible = false;
                    btnNM.Enabled = false;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// With doRedraw false the grid is drawn but button enabled states are left untouched. With
        /// true, the selection-driven buttons are disabled and NM is unchecked.
        /// </summary>
        private void PopulateGrid(bool doRedraw = true)
        {
            DrawGrid(dgvDTC, doRedraw);

            if (doRedraw)
            {
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnSwap.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                btnNM.Enabled = false;
                btnNM.Checked = false;
                btnStatus.Enabled = false;
                btnRate.Enabled = false;
                btnAdjustment.Enabled = false;
            }
        }

        /// <summary>
        /// Selects the single formula cell for itemID in the column chosen by qualifier. For itemID
        /// 42 and "FCCCA", the scan finds the first formula cell tagged 42 in the ClosingCA column.
        /// </summary>
        private void SelectCell(long itemID, string qualifier)
        {
            // A call made during a redraw returns at once, so BeginRedraw and EndRedraw never nest
            // through this method.
            if (dgvDTC.Redrawing) return;
            dgvDTC.BeginRedraw();

            try
            {
                // Any existing selection is cleared first, so when no cell matches the grid is
                // left with nothing selected.
                foreach (DataGridViewCell cell in dgvDTC.SelectedCells)
                {
                    cell.Selected = false;
                }

                for (int i = 0; i < dgvDTC.Rows.Count; i++)
                {
                    for (int j = 0; j < dgvDTC.Columns.Count; j++)
                    {
                        DataGridViewCell pCell = dgvDTC.Rows[i].Cells[j];

                        // Only cells whose tag is a formula CellTag for the requested item are
                        // candidates.
                        if (pCell?.Tag == null) continue;

                        CellTag ct = pCell.Tag as CellTag;

                        if (ct.CellType != CellType.Formula) continue;

                        if (ct.ItemID != itemID) continue;
                        DataGridViewColumn col = dgvDTC.Columns[j];
                        bool isMatch = false;

                        // "CCA" and "FCCCA" both target ClosingCA, and "CTB" targets ClosingTB.
                        // Any other qualifier never sets isMatch, so nothing is selected. The
                        // continue inside the switch moves on to the next column.
                        switch (qualifier)
                        {
                            case "CCA":
                            case "FCCCA":
                                if (col.Name != "ClosingCA") continue;
                                isMatch = true;
                                break;
                            case "CTB":
                                if (col.Name == "ClosingTB") isMatch = true;
                                break;
                        }

                        if (!isMatch) continue;

                        // Setting CurrentCell and FirstDisplayedCell focuses the cell and scrolls
                        // it into view. The scan is row by row, left to right, and stops at the
                        // first match.
                        pCell.Selected = true;
                        dgvDTC.CurrentCell = pCell;
                        dgvDTC.FirstDisplayedCell = pCell;
                        return;
                    }
                }
            }
            finally
            {
                // EndRedraw runs on every exit path, including the early return after a match, so
                // the grid does not stay in redraw mode.
                dgvDTC.EndRedraw();
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one passes the calculation ID rather than the tax period
        /// and lock.
        /// </summary>
        private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The remaining handlers pass the company, the tax period and the current lock ID,
                // so the opened screen is tied to the same lock this control holds.
                Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This menu item opens the screen through ShowCTL.
                Program.MainTCForm.ShowCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This item can only be clicked when GLRAvailable was true at the last Workflow
                // run, since Workflow sets its Enabled state.
                Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Errors from opening the journal are passed to Program.HandleError, like the
                // other handlers, rather than propagating to the click event.
                Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }
    }
}
