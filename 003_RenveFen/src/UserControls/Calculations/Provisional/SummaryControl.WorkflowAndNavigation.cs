/*
 * Drives the provisional summary's toolbar and navigation from the loaded calculation options, the
 * user's roles and the current header's values. Workflow first hides and disables every workflow
 * button, then lets each role the user holds switch on what suits the calculation's state; it also
 * rebuilds the clone entries in the Go drop-down. PopulateGrid redraws the grid and enables the
 * submit, reviewed and approve buttons only when the current header has values in the estimate.
 * Menu and button handlers open other views for the current company and header, or post a change
 * to the server and refresh, and each one routes exceptions to Program.HandleError.
 */
using DevExpress.XtraEditors;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Settings;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.GridView.AXEProvisional;
using RenveFen.Uer.Dialogs;
using RenveFen.Uer.Dialogs.Selectors;
using RenveFen.Uer.Lookups.Standard;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using Utils = RenveFen.Utilities.Utils;
using static RenveFen.Helpers.Utils;
using static RenveFen.Helpers.GridView.AXEProvisional.RangeTypesExtensions;
using static RenveFen.Helpers.GridView.DataValueOptionsExtensions;
using RenveFen.UserControls.Base.TCC;
using static RenveFen.Data.AuditHelpers;

namespace RenveFen.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        #region Workflow

        /// <summary>
        /// Every control starts hidden and disabled, so a role block can only switch things on. The
        /// blocks run in a fixed order and some assign the same button, so for a user with several
        /// roles the last block that touches btnSubmitApproval or btnReject decides its state. For
        /// example, the Approver block replaces the Reviewer block's btnReject result.
        /// </summary>
        private void Workflow()
        {
            // Layout is suspended so the many visibility changes cause one layout pass; the
            // finally block resumes it even if a step throws.
            tsMain.SuspendLayout();
            try
            {
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                txtState.Text = ThisCalcOptions.State;

                btnAddNew.Visible = false;
                btnDelete.Visible = false;
                tssPrepare.Visible = false;
                btnSubmitReview.Visible = false;
                btnSubmitReview.Enabled = false;
                btnSubmitApproval.Visible = false;
                btnSubmitApproval.Enabled = false;
                tssApprove.Visible = false;
                btnReviewed.Visible = false;
                btnReviewed.Enabled = false;
                btnApprove.Visible = false;
                btnApprove.Enabled = false;
                btnReject.Visible = false;
                btnReject.Enabled = false;
                btnFC.Visible = ThisCalcOptions.AllowFC;
                tssFC.Visible = ThisCalcOptions.AllowFC;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

                // Remove clones
                while (btnGo.DropDownItems[0] != royaltiesToolStripMenuItem)
                {
                    // Clone items are always inserted ahead of royaltiesToolStripMenuItem, so
                    // removing everything before it clears the items an earlier call added and
                    // keeps repeated calls from duplicating them.
                    btnGo.DropDownItems.RemoveAt(0);
                }

                // Add clones
                int TSMIIndex = 0;
                // Clones whose value list is empty get no menu item.
                foreach (ProvHeader iProvHeader in ThisProvHeaderClones)
                {
                    List<ProvHeaderValue> CloneValue = ThisProvHeaderCloneValues[iProvHeader.ID];

                    if (CloneValue.Count > 0)
                    {
                        string CloneName = string.Empty;
                        if (iProvHeader.ID == CurrentProvHeaderID)
                        {
                            // The count includes clones skipped for having no values. A lone clone
                            // that is the current header is labelled just "CTC".
                            if (ThisProvHeaderClones.Count == 1)
                            {
                                CloneName = "CTC";
                            }
                            else
                            {
                                CloneName = "CTC - Current";
                            }
                        }
                        else
                        {
                            // Non-current clones are labelled by sequence; with the current header
                            // plus sequence 2, the labels are "CTC - Current" and "CTC - Version
                            // 2".
                            CloneName = string.Format("CTC - Version {0}", iProvHeader.Sequence);
                        }

                        // The header travels in Tag so cloneTSMI_Click can recover which version
                        // was chosen.
                        ToolStripMenuItem tmpTSMI = new ToolStripMenuItem(CloneName) { Tag = iProvHeader };

                        tmpTSMI.Click += cloneTSMI_Click;

                        // Inserting at a rising index keeps the clones in enumeration order, above
                        // the royalties item.
                        btnGo.DropDownItems.Insert(TSMIIndex, tmpTSMI);
                        TSMIIndex++;
                    }
                }

                Editable = ThisCalcOptions.Editable;
                bool reviewStage = ThisCalcOptions.IncludeReviewStage;

                // Capture only
                if (Program.Roles.Contains("Preparer (Capture Only)"))
                {
                    // && binds tighter than ||, so the approval rule on the next line reads
                    // (reviewStage and "Reviewed") or (no review stage and "New" or "Needs
                    // Adjustments"). With the review stage off and state "New",
                    // submit-for-approval shows and submit-for-review stays hidden.
                    btnSubmitReview.Visible = btnSubmitReview.Enabled = reviewStage && (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments");
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = reviewStage && ThisCalcOptions.State == "Reviewed" || !reviewStage && (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments");
                    if (Editable)
                    {
                        tssPrepare.Visible = true;
                    }
                }

                // Preparer
                if (Program.Roles.Contains("Preparer"))
                {
                    // Same submit rules as capture-only, but an editable calculation also gets the
                    // add and delete buttons.
                    btnSubmitReview.Visible = btnSubmitReview.Enabled = reviewStage && (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments");
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = reviewStage && ThisCalcOptions.State == "Reviewed" || !reviewStage && (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments");
                    if (Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        tssPrepare.Visible = true;
                    }
                }

                // Reviewer
                if (Program.Roles.Contains("Reviewer"))
                {
                    btnSubmitApproval.Visible = btnSubmitApproval.Enabled = reviewStage && ThisCalcOptions.State == "Reviewed" || !reviewStage && (ThisCalcOptions.State == "New" || ThisCalcOptions.State == "Needs Adjustments");
                    // Reviewed is offered only while a review is requested; reject also stays
                    // available after review.
                    btnReviewed.Visible = btnReviewed.Enabled = ThisCalcOptions.State == "Review Requested";
                    tssApprove.Visible = true;
                    btnReject.Visible = btnReject.Enabled = ThisCalcOptions.State == "Review Requested" || ThisCalcOptions.State == "Reviewed";
                    if (Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        tssPrepare.Visible = true;
                    }
                }

                // Approver
                if (Program.Roles.Contains("Approver"))
                {
                    tssApprove.Visible = true;
                    // Approve and reject show both on an approval request and directly on
                    // "Reviewed".
                    btnApprove.Visible = btnApprove.Enabled = ThisCalcOptions.State == "Approval Requested" || ThisCalcOptions.State == "Reviewed";
                    btnReject.Visible = btnReject.Enabled = ThisCalcOptions.State == "Approval Requested" || ThisCalcOptions.State == "Reviewed";
                    if (Editable)
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                        tssPrepare.Visible = true;
                    }
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Only Enabled is changed here; visibility set by Workflow is left alone. btnDelete always
        /// ends disabled after a repopulate.
        /// </summary>
        private void PopulateGrid()
        {
            DrawGrid(dgvProvHeader, true, false);

            btnDelete.Enabled = false;
            btnSubmitReview.Enabled = false;
            btnReviewed.Enabled = false;
            btnApprove.Enabled = false;

            // Any single value with InEstimate set on the current header is enough to enable all
            // three buttons.
            if (ThisProvHeaderCloneValues[CurrentProvHeaderID].Any(phv => phv.InEstimate))
            {
                btnSubmitReview.Enabled = true;
                btnReviewed.Enabled = true;
                btnApprove.Enabled = true;
            }
        }

        /// <summary>
        /// The server reports blocking conditions as a CalculationApproval value; None means
        /// nothing blocks approval. Otherwise each condition's message is listed in a warning box
        /// and the caller gets false.
        /// </summary>
        private bool CanApprove()
        {
            CalculationApproval canApprove = ServerPostCall<CalculationApproval>("ProvHeader/CanApprove", 
                new Dictionary<string, object>() 
                { 
                    { "ProvHeaderID", CurrentProvHeaderID },
                    { "LockInfo", LockInfo}
                }); 
            if (canApprove == CalculationApproval.None)
                return true;

            List<string> messages = CalculationApprovalMessage.GetAll(canApprove);
            StringBuilder messageBuilder = new StringBuilder()
                .AppendLine("The following items need to be addressed before the provisional can be approved:")
                .AppendSequence(messages, (sb2, message) => sb2.AppendFormattedLine("\n- {0}", message));
            XtraMessageBox.Show(this, messageBuilder.ToString(), "Cannot approve provisional", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        #endregion

        #region SelectCell

        /// <summary>
        /// Finds the first cell, scanning row by row, whose tag matches both the cell type name and
        /// the item ID, then selects it, makes it current and scrolls to it. A call made while the
        /// grid is already redrawing does nothing.
        /// </summary>
        private void SelectCell(long itemID, string qualifier)
        {
            if (!dgvProvHeader.Redrawing)
            {
                dgvProvHeader.BeginRedraw();
                try
                {
                    // Existing selection is cleared first, so the result is a single selected
                    // cell, or none when nothing matches.
                    foreach (DataGridViewCell tmpSelectedCell in dgvProvHeader.SelectedCells)
                    {
                        tmpSelectedCell.Selected = false;
                    }

                    for (int Index = 0; Index < dgvProvHeader.Rows.Count; Index++)
                    {
                        // Column 0 is never searched; matching starts at the second column.
                        for (int counter = 1; counter < dgvProvHeader.Columns.Count; counter++)
                        {
                            DataGridViewCell IterCell = dgvProvHeader.Rows[Index].Cells[counter];

                            if (IterCell?.Tag != null)
                            {
                                CellTag iterCellTag = IterCell.Tag as CellTag;
                                CellType iterCellType = iterCellTag.CellType;

                                // The qualifier is compared with the enum's name text, so it must
                                // match the CellType member name exactly.
                                if (iterCellType.ToString() == qualifier)
                                {
                                    long? iterItemID = iterCellTag.ItemID;

                                    // A null ItemID on the tag never equals the requested ID.
                                    if (iterItemID == itemID)
                                    {
                                        IterCell.Selected = true;

                                        dgvProvHeader.CurrentCell = IterCell;
                                        dgvProvHeader.FirstDisplayedCell = IterCell;

                                        // Returning inside try still runs the finally block, so
                                        // EndRedraw is called on both the found and not-found
                                        // paths.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    dgvProvHeader.EndRedraw();
                }
            }
        }

        #endregion

        #region UI

        private void cloneTSMI_Click(
            object sender,
            EventArgs e)
        {
            try
            {
                // Type patterns ignore senders or tags of any other type instead of throwing.
                if (sender is ToolStripMenuItem senderTSMI)
                {
                    if (senderTSMI.Tag is ProvHeader iProvHeader)
                    {
                        // Opens the CTC view for the clicked clone's header ID, not the current
                        // header.
                        Program.MainTCForm.ShowProvCTC(CurrentCompanyID, iProvHeader.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void rtcToolStripMenuItem_Click(
            object sender,
            EventArgs e)
        {
            try
            {
                // The RTC view always opens for the current header.
                Program.MainTCForm.ShowProvRTC(CurrentCompanyID, CurrentProvHeaderID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(
            object sender,
            EventArgs e)
        {
            try
            {
                // The lock ID is passed so the trial balance view works under this control's lock.
                Program.MainTCForm.ShowProvTrialBalance(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void workbookToolStripMenuItem_Click(
            object sender,
            EventArgs e)
        {
            try
            {
                // Opens the workbook under the same lock as the trial balance view.
                Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddNew_Click(
            object sender,
            EventArgs e)
        {
            try
            {
                // Nothing is posted when the entered heading is null or empty.
                string tmpDescription = XtraInputBox.Show(this, "Please enter a heading for the new column:", "Add column", string.Empty);
                if (!string.IsNullOrEmpty(tmpDescription))
                {
                    // The server's string reply is not used; the column only appears after
                    // DoRefresh reloads the data.
                    ServerPostCall<string>("ProvHeader/AddProvHeaderCol",
                        new Dictionary<string, object>()
                        {
                            { "ProvHeaderID", CurrentProvHeaderID },
                            { "Description", tmpDescription },
                            { "LockInfo", LockInfo}
                        });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion
    }

}
