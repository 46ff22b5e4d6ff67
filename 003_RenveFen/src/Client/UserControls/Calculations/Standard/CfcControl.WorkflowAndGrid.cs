/*
 * Sets up the CFC calculation window's toolbar and its two grids, and handles the add, delete and
 * move-up buttons. Workflow shows buttons by the user's roles and the calculation state, and loads
 * the FBE exemption checkboxes from the loaded calculation. PopulateGrid draws the left grid from
 * Grid and the right grid from GridRight, and SelectCell and SelectCellRight move focus to an
 * item's user-input cell. The item buttons post to the server with the calc header id and
 * LockInfo, then call DoRefresh to reload. The comment, attachment, add and move handlers read the
 * Row or CellTag behind the current grid row or cell, so one must be set.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        #region Private Methods

        /// <summary>
        /// Every button starts hidden, and each role block below only turns things on, so a user
        /// with several roles gets every button any of those roles grants. Enabled for add, delete,
        /// up and down is set false here and no block sets it back, so these blocks decide
        /// visibility only.
        /// </summary>
        private void Workflow()
        {
            //  ReadOnly status if Locked or Approved  
            try
            {
                // Layout is paused so the toolbar lays out once after all visibility changes, and
                // the finally block resumes it even if a step throws.
                tsMain.SuspendLayout();
                txtState.Text = _thisCtcCalcOptions.State;

                btnAddNew.Visible = false;
                btnAddNew.Enabled = false;
                btnDelete.Visible = false;
                btnDelete.Enabled = false;
                btnUp.Visible = false;
                btnUp.Enabled = false;
                btnDown.Visible = false;
                btnDown.Enabled = false;
                btnAddComment.Visible = false;
                btnAttachFile.Visible = false;
                btnCalculationDocuments.Visible = false;
                tssReview.Visible = false;
                btnReviewComments.Visible = false;

                // The editable flag from the calc options gates the Preparer, Reviewer and
                // Approver blocks, and is also kept in the field.
                _editable = _thisCtcCalcOptions.Editable;

                // Capture-only preparers get the comment, attachment and document buttons but no
                // add, delete or move buttons.
                if (Program.Roles.Contains("Preparer (Capture Only)") && _editable)
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                }

                if (Program.Roles.Contains("Preparer") && _editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                }

                if (Program.Roles.Contains("Reviewer") && _editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // In the Reviewed state an Approver sees the review controls even when the
                // calculation is not editable.
                if (Program.Roles.Contains("Approver") && _thisCtcCalcOptions.State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                if (Program.Roles.Contains("Approver") && _editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // An External Reviewer gets buttons only once the state is Approved, and then only
                // comment, attachment, document and review buttons, never item editing.
                if (Program.Roles.Contains("External Reviewer") && _thisCtcCalcOptions.State == "Approved")
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }

                // The chained assignment lets FBEExemption1 both tick box 1 and enable boxes 2 and
                // 3 with their labels. If FBEExemption1 is false, boxes 2 and 3 are greyed out,
                // yet the next two lines still load their saved ticks.
                ceFBEExemption1.Checked = ceFBEExemption2.Enabled = lblFBEExemption2.Enabled = ceFBEExemption3.Enabled = lblFBEExemption3.Enabled = _thisCfcCalc.FBEExemption1;

                ceFBEExemption2.Checked = _thisCfcCalc.FBEExemption2;
                ceFBEExemption3.Checked = _thisCfcCalc.FBEExemption3;

                // The linked-values toggle is shown only when the linked foreign company header id
                // is above zero, but its ticked state is loaded either way.
                tsiUseForeignCompanyValues.Visible = _thisCtcCalcOptions.LinkedForeignCompanyCalcHeaderId > 0;
                tsiUseForeignCompanyValues.Checked = _thisCfcCalc.UseLinkedCompanyValues;

                // Locked or Approved disables the whole exemptions group; no other branch here
                // enables it again.
                if (new string[] { "Locked", "Approved" }.Contains(_thisCtcCalcOptions.State))
                {
                    lcgFBEExemptions.Enabled = false;
                }
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// Both grids get the same doRedraw flag. On a full redraw the add, delete and move buttons
        /// are disabled; when doRedraw is false their state is left as it is.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvCTC, doRedraw, Grid);
            DrawGrid(dgcHTE, doRedraw, GridRight);                   

            if (doRedraw)
            {
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
            }
        }

        /// <summary>
        /// Requires a current row whose tag is a Row with a CalculationGroup value, because the
        /// dialog is keyed by the group and the item of that row.
        /// </summary>
        private void LaunchCommentDialog()
        {
            //  Using the associated input field to seeded the fields for the Comments window.  The field must be in cell tag first. 
            Row currentRow = dgvCTC.CurrentRow.Tag as Row;
            // The dialog is scoped to company, tax period, calculation type "CFC", group and item,
            // and opens modally with this control as owner.
            var cDialog = new Forms.Dialogs.Calculations.Accrual.AccReviewComments
            {
                CurrentCompanyID = CurrentCompanyId,
                CurrentTaxPeriodID = ThisTaxPeriod.ID,
                CalculationType = "CFC",
                CalculationGroupID = currentRow.CalculationGroup.Value,
                CalculationItemID = currentRow.CalculationItem
            };

            cDialog.ShowDialog(this);
        }

        /// <summary>
        /// Same precondition as the comment dialog: the current row must carry a Row with a
        /// CalculationGroup value.
        /// </summary>
        private void LaunchAttachmentDialog()
        {
            //  Using the associated input field to seeded the fields for the Attachments window.  The field must be in cell tag first. 
            Row currentRow = dgvCTC.CurrentRow.Tag as Row;
            var aDialog = new AccAttachments
            {
                CurrentCompanyID = CurrentCompanyId,
                CurrentTaxPeriodID = ThisTaxPeriod.ID,
                CurrentCalculationType = "CFC",
                CurrentCalculationGroupID = currentRow.CalculationGroup.Value,
                CurrentCalculationItemID = currentRow.CalculationItem
            };

            aDialog.ShowDialog(this);
        }

        /// <summary>
        /// The whole method is skipped while the grid is already redrawing, so BeginRedraw is never
        /// nested. The scan goes row by row, so the top-most, then left-most, matching cell wins.
        /// </summary>
        private void SelectCell(long itemId)
        {
            if (!dgvCTC.Redrawing)
            {
                dgvCTC.BeginRedraw();

                try
                {
                    // Clears the old selection first so only the matching UserInputted cell ends up
                    // selected.
                    foreach (DataGridViewCell cell in dgvCTC.SelectedCells)
                    {
                        cell.Selected = false;
                    }
                    for (int row = 0; row < dgvCTC.Rows.Count; row++)
                    {
                        for (int column = 0; column < dgvCTC.Columns.Count; column++)
                        {
                            var cell = dgvCTC.Rows[row].Cells[column];
                            var tag = cell?.Tag as CellTag;

                            // Only the UserInputted cell of the item is selected; the first match
                            // ends the search, and EndRedraw still runs in the finally block.
                            if ((tag != null) && (tag.CellType == CellType.UserInputted) && (tag.ItemID == itemId))
                            {
                                cell.Selected = true;
                                dgvCTC.CurrentCell = cell;
                                // Setting FirstDisplayedCell scrolls the grid so the selected cell
                                // is in view.
                                dgvCTC.FirstDisplayedCell = cell;
                                return;
                            }
                        }
                    }
                }
                finally
                {
                    dgvCTC.EndRedraw();
                }
            }
        }

        /// <summary>
        /// Mirrors SelectCell for the right grid: it clears the old selection, then selects and
        /// scrolls to the first UserInputted cell with the given item id.
        /// </summary>
        private void SelectCellRight(long itemId)
        {
            if (!dgcHTE.Redrawing)
            {
                dgcHTE.BeginRedraw();

                try
                {
                    foreach (DataGridViewCell cell in dgcHTE.SelectedCells)
                    {
                        cell.Selected = false;
                    }
                    for (int row = 0; row < dgcHTE.Rows.Count; row++)
                    {
                        for (int column = 0; column < dgcHTE.Columns.Count; column++)
                        {
                            var cell = dgcHTE.Rows[row].Cells[column];
                            var tag = cell?.Tag as CellTag;

                            if ((tag != null) && (tag.CellType == CellType.UserInputted) && (tag.ItemID == itemId))
                            {
                                cell.Selected = true;
                                dgcHTE.CurrentCell = cell;
                                dgcHTE.FirstDisplayedCell = cell;
                                return;
                            }
                        }
                    }
                }
                finally
                {
                    dgcHTE.EndRedraw();
                }
            }
        }

        /// <summary>
        /// Cancelling the dialog does nothing. The new items go into the calculation group of the
        /// current left-grid row, with the title and count taken from the dialog. DoRefresh then
        /// reloads the grids, and any error goes to Program.HandleError.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                var nDialog = new NewItem { Description = "New item" };

                if (nDialog.ShowDialog(this) == DialogResult.OK)
                {
                    var currentRow = dgvCTC.CurrentRow.Tag as Row;

                    Utils.ServerPostCall<string>("CTC/AddItems", new Dictionary<string, object> {
                        { "CalcHeaderID", CurrentCalcHeaderId },
                        { "CalculationGroupID", currentRow.CalculationGroup.Value },
                        { "ItemTitle", nDialog.Description },
                        { "ItemCount", nDialog.ItemCount },
                        { "LockInfo", LockInfo }
                    });
                    DoRefresh();
                }
            }
            catch (Exception excep)
            {
                Program.HandleError(excep);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var nameList = new List<string>();

            try
            {
                //  Check Add Delete
                var rows = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
                // Each distinct selected row must carry a populated AddDelete entry in LocalData
                // with Delete set. The first row that fails blocks the whole delete, before any
                // server call.
                var deleteOK = true;

                foreach (var rowtemp in rows)
                {
                    var currentRow = dgvCTC.Rows[rowtemp].Tag as Row;
                    // The group codes gathered here are used only by the catch block to choose the
                    // unmapping message.
                    nameList.Add(currentRow.CalculationGroupCode);

                    AddDelete ad = null;
                    if (currentRow.LocalData.ContainsKey("AddDelete"))
                    {
                        ad = currentRow.LocalData["AddDelete"] as AddDelete;
                    }

                    if ((ad == null) || !ad.IsPopulated || !ad.Delete)
                    {
                        deleteOK = false;
                        break;
                    }
                }

                if (deleteOK == false)
                {
                    // Nothing is sent when any row is refused; the user only sees this notice.
                    XtraMessageBox.Show(this, $"Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Answering No leaves the grid untouched; the items are only removed after Yes.
                if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // Distinct keeps a row with several selected cells from sending its item id more
                // than once. Every tagged cell must have an ItemID value, or Value throws.
                var selectedItems = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Where(c => c.Tag is CellTag).Select(c => c.Tag as CellTag).Select(c => c.ItemID.Value).Distinct().ToList();

                Utils.ServerPostCall<string>("CTC/DeleteItems", new Dictionary<string, object> { { "CalcHeaderID", CurrentCalcHeaderId }, { "CTCalculationItemIDs", selectedItems }, { "LockInfo", LockInfo } });

                //grab all the calculation item ids for the selected rows
                List<long> calculationItemIdList = new List<long>();
                // Ids here come from each selected cell's owning row, with no Distinct. For
                // example, three selected cells in one row give the same id three times, so that
                // item's comments are deleted three times.
                foreach (DataGridViewCell selectedCell in dgvCTC.SelectedCells)
                {
                    var cellRow = selectedCell.OwningRow;
                    if(cellRow.Tag != null)
                    {
                        var currRow = cellRow.Tag as RenveFen.Data.Grid.Row;
                        // A row whose CalculationItem is null gives 0 here.
                        calculationItemIdList.Add(currRow.CalculationItem.GetValueOrDefault());
                    }
                }

                //hit the server and delete all reviewer and preparer comments for each of those items
                foreach (long calcItemId in calculationItemIdList)
                {
                    CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)calcItemId);
                }

                // The comment address table is rebuilt from the grid as it is drawn now, before
                // DoRefresh reloads it.
                CommentsController.RebuildAddressTable(dgvCTC, Grid);

                DoRefresh();
                // After the local reload, Program is asked to refresh using this control's
                // Identity.
                Program.DoRefresh(Identity);
            }
            catch (Exception exception)
            {
                // A reference-constraint failure means a deleted item is still mapped elsewhere.
                // The message is picked from the distinct, non-empty group codes: one code "CTC_B"
                // names the income statement disclosure, any other single code names the DTC, and
                // several codes name both. For example, {"CTC_B", "CTC_B", ""} reduces to one
                // code, so the disclosure message is shown.
                if (exception.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ", StringComparison.Ordinal))
                {
                    nameList = nameList.Distinct().Where(x => !String.IsNullOrEmpty(x)).ToList();
                    if (nameList.Count == 1)
                    {
                        XtraMessageBox.Show(this, nameList[0] == "CTC_B" ? "Please unmap the selected item(s) from the income statement disclosure before attempting to delete them." : "Please unmap the selected item(s) from the DTC before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        XtraMessageBox.Show(this, "Please unmap the selected item(s) from the income statement disclosure and DTC before attempting to delete them.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    Program.HandleError(exception);
                }
            }
        }

        /// <summary>
        /// Acts only when the current cell has a tag. The tag is cast to CellTag, so any other tag
        /// type throws and goes to HandleError. The server moves the item up and DoRefresh redraws
        /// the grid.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvCTC.CurrentCell.Tag != null)
                {
                    var ctag = (CellTag)dgvCTC.CurrentCell.Tag;
                    Utils.ServerPostCall<string>("CTC/MoveItemUp", new Dictionary<string, object> { { "CalcHeaderID", CurrentCalcHeaderId }, { "CTCalculationItemID", ctag.ItemID.Value }, { "LockInfo", LockInfo } });
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }
        #endregion Private Methods
    }
}
