using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;
using RenveFen.Tracer;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard;

/// <summary>
///     Represents a control view for CFC calculations with customizable grid options and calculation logic.
/// </summary>
/// <remarks>
///     This class inherits from <see cref="CalculationWindowMappableControl" /> and is designed for
///     handling workflows, grid management, and user interactions specific to CFC (Controlled Foreign Company)
///     calculations. Includes functionality for managing calculation items and editing states.
/// </remarks>
public partial class CfcControl : CalculationWindowMappableControl
{
    /// <summary>
    ///     Sets up the toolbar and the exemption criteria for the current user roles and calculation state.
    /// </summary>
    /// <remarks>
    ///     This method shows the item, comment, attachment and review buttons according to the roles of the user,
    ///     whether the calculation is editable and its workflow state, and loads the FBE exemption values.
    /// </remarks>
    /// <exception cref="Exception">Thrown when an unexpected error occurs during the execution of the method.</exception>
    private void Workflow()
    {
        using var _t = fbx.RenveFenTrace();
        try
        {
            // Layout is suspended while many toolbar items change and resumed in the finally
            // block, so the toolbar is laid out again even if a step below throws.
            tsMain.SuspendLayout();

            txtState.Text = _thisCtcCalcOptions.State;

            // Every role-dependent item starts hidden, and the role checks below only ever turn
            // items on. A user with several roles therefore gets the union of what each role
            // allows.
            btnAddNew.Visible = false;
            // Add, delete, up and down are made visible below but never enabled in this method, so
            // they stay disabled after it runs.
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

            _editable = _thisCtcCalcOptions.Editable;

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

            // Approvers see the review controls on a Reviewed calculation even when it is not
            // editable.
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

            // External reviewers are gated on the Approved state rather than on _editable, so they
            // can comment and attach on a calculation that is otherwise closed.
            if (Program.Roles.Contains("External Reviewer") && _thisCtcCalcOptions.State == "Approved")
            {
                btnAddComment.Visible = true;
                btnAttachFile.Visible = true;
                btnCalculationDocuments.Visible = true;
                tssReview.Visible = true;
                btnReviewComments.Visible = true;
            }

            // One stored flag drives five properties: FBEExemption1 ticks box 1 and enables boxes
            // and labels 2 and 3. Criteria 2 and 3 can only be changed while criterion 1 is set,
            // but their stored values are still loaded below.
            ceFBEExemption1.Checked =
                ceFBEExemption2.Enabled =
                    lblFBEExemption2.Enabled =
                        ceFBEExemption3.Enabled =
                            lblFBEExemption3.Enabled = _thisCfcCalc.FBEExemption1;
            ceFBEExemption2.Checked = _thisCfcCalc.FBEExemption2;
            ceFBEExemption3.Checked = _thisCfcCalc.FBEExemption3;

            // The option appears only for a linked header ID above zero; zero or a negative ID
            // hides it, while its checked state is still loaded.
            tsiUseForeignCompanyValues.Visible = _thisCtcCalcOptions.LinkedForeignCompanyCalcHeaderId > 0;
            tsiUseForeignCompanyValues.Checked = _thisCfcCalc.UseLinkedCompanyValues;

            // This method only ever disables the exemption group, for Locked or Approved; it never
            // enables it again.
            if (new[] { "Locked", "Approved" }.Contains(_thisCtcCalcOptions.State)) lcgFBEExemptions.Enabled = false;
        }
        finally
        {
            tsMain.ResumeLayout();
        }
    }

    /// <summary>
    ///     Redraws the grids.
    /// </summary>
    /// <remarks>
    ///     This method draws both calculation grids based on the specified redraw flag.
    ///     On a full redraw the item editing buttons are disabled.
    /// </remarks>
    /// <param name="doRedraw">
    ///     Specifies whether a complete redraw of the grid should occur.
    ///     Set to <c>true</c> for full redraw; otherwise, modifies visual components only when necessary.
    /// </param>
    private void PopulateGrid(bool doRedraw)
    {
        using var _t = fbx.RenveFenTrace(new[] { "doRedraw" }, new object[] { doRedraw });
        DrawGrid(dgvCTC, doRedraw, Grid);
        DrawGrid(dgcHTE, doRedraw, GridRight);

        // A full redraw disables the item buttons, so they need a fresh enable before they can act
        // on the redrawn rows.
        if (doRedraw)
        {
            btnAddNew.Enabled = false;
            btnDelete.Enabled = false;
            btnUp.Enabled = false;
            btnDown.Enabled = false;
        }
    }

    /// <summary>
    ///     Launches a dialog for managing and viewing accounting comments related to the selected calculation item.
    /// </summary>
    /// <remarks>
    ///     This method uses the current selected row in the DataGridView within the control and displays a modal dialog
    ///     containing comments specific to the context, including company ID, grouping details, and calculation item ID.
    ///     It ensures the relevant information is passed and displayed appropriately for user interaction and review.
    /// </remarks>
    /// <exception cref="Exception">Thrown when an unexpected error occurs while attempting to launch the dialog.</exception>
    private void LaunchCommentDialog()
    {
        using var _t = fbx.RenveFenTrace();
        // There must be a current row whose Tag is a Row with a CalculationGroup. Otherwise row is
        // null or the cast to long throws, and nothing here catches it.
        var row = dgvCTC.CurrentRow.Tag as Row;
        var cmt = new AccComments
        {
            CurrentCompanyID = CurrentCompanyId,
            CurrentTaxPeriodID = ThisTaxPeriod.ID,
            CurrentCalculationType = "CFC",
            CurrentCalculationGroupID = (long)row.CalculationGroup,
            CurrentCalculationItemID = row.CalculationItem
        };
        cmt.ShowDialog(this);
    }

    /// <summary>
    ///     Launches a dialog for managing attachments related to the selected accounting row.
    /// </summary>
    /// <remarks>
    ///     This method retrieves the current row from the data grid and opens an accounting attachments dialog,
    ///     passing relevant context such as company ID, tax period ID, calculation type and
    ///     group or item IDs. The dialog is displayed
    ///     as a modal window with the current control as its owner. All debugging and exception trackings to the tracer are
    ///     handed via the RenveFenTrace()
    /// </remarks>
    private void LaunchAttachmentDialog()
    {
        using var _t = fbx.RenveFenTrace();
        // Same precondition as the comment dialog: a current Row with a CalculationGroup, or the
        // call throws uncaught.
        var row = dgvCTC.CurrentRow.Tag as Row;
        var att = new AccAttachments
        {
            CurrentCompanyID = CurrentCompanyId,
            CurrentTaxPeriodID = ThisTaxPeriod.ID,
            CurrentCalculationType = "CFC",
            CurrentCalculationGroupID = (long)row.CalculationGroup,
            CurrentCalculationItemID = row.CalculationItem
        };
        att.ShowDialog(this);
    }

    /// <summary>
    ///     This method selects a specific cell in a <see cref="DataGridView" /> based on the provided item ID.
    /// </summary>
    /// <param name="itemId">The item ID used to locate the cell to be selected within the grid view.</param>
    /// <remarks>
    ///     The method clears any previously selected cells and iterates through the rows and columns of the grid view to find
    ///     an item cell matching the given item ID. Once found, the cell is selected, set as the current cell,
    ///     and focused by making it the first displayed cell in the grid view. Nothing happens while the grid is redrawing.
    /// </remarks>
    private void SelectCell(long itemId)
    {
        using var _t = fbx.RenveFenTrace(new[] { "itemId" }, new object[] { itemId });
        // Skipped while a redraw is already in progress, so BeginRedraw and EndRedraw never nest.
        if (!dgvCTC.Redrawing)
        {
            dgvCTC.BeginRedraw();
            try
            {
                // The selection is cleared first so only the matched cell stays selected. If no
                // cell matches, the grid is left with nothing selected.
                foreach (DataGridViewCell cell in dgvCTC.SelectedCells) cell.Selected = false;

                // Rows are scanned before columns, so the first matching item cell in that order
                // wins.
                for (var r = 0; r < dgvCTC.Rows.Count; ++r)
                    for (var c = 0; c < dgvCTC.Columns.Count; ++c)
                    {
                        var cell = dgvCTC.Rows[r].Cells[c];
                        var tag = cell?.Tag as CellTag;
                        if (tag != null && tag.CellType == CellType.Item && tag.ItemID == itemId)
                        {
                            cell.Selected = true;
                            dgvCTC.CurrentCell = cell;
                            dgvCTC.FirstDisplayedCell = cell;
                            // Returning here still runs the finally block, so EndRedraw pairs with
                            // BeginRedraw.
                            return;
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
    ///     Handles the event triggered when the "Add New" button is clicked.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">Event data containing information about the event.</param>
    private void btnAddNew_Click(object sender, EventArgs e)
    {
        using var _t = fbx.RenveFenTrace(new[] { "sender", "e" }, new[] { sender, e });
        try
        {
            var addNewItem1 = new NewItem { Description = "New item" };
            if (addNewItem1.ShowDialog(this) == DialogResult.OK)
            {
                // The new items go into the group of the current row. A missing row or a null
                // CalculationGroup throws and is reported through HandleError.
                var row = dgvCTC.CurrentRow.Tag as Row;

                // Service call
                var serverParams = new Dictionary<string, object>
                {
                    { "CalcHeaderID", CurrentCalcHeaderId },
                    { "CalculationGroupID", row.CalculationGroup.Value },
                    { "ItemTitle", addNewItem1.Description },
                    { "ItemCount", addNewItem1.ItemCount },
                    { "LockInfo", LockInfo }
                };
                Utils.ServerPostCall<string>("CTC/AddItems", serverParams);
                DoRefresh();
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }

    /// <summary>
    ///     Handles the deletion of selected items from the calculation grid.
    /// </summary>
    /// <param name="sender">The source of the event, typically the delete button.</param>
    /// <param name="e">The event data associated with the delete button click.</param>
    private void btnDelete_Click(object sender, EventArgs e)
    {
        using var _t = fbx.RenveFenTrace(new[] { "sender", "e" }, new[] { sender, e });
        // Declared outside the try so the catch block can use the collected group codes to choose
        // its message.
        var descriptions = new List<string>();
        try
        {
            var allCells = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
            var deleteable = true;

            // The check stops at the first row without a populated AddDelete entry flagged Delete,
            // and nothing is sent. With no cells selected the loop does nothing, and the prompt
            // and server call still follow with an empty ID list.
            foreach (var cell in allCells)
            {
                var row = dgvCTC.Rows[cell].Tag as Row;
                descriptions.Add(row.CalculationGroupCode);
                AddDelete item = null;
                if (row.LocalData.ContainsKey("AddDelete")) item = row.LocalData["AddDelete"] as AddDelete;

                if (item == null || !item.IsPopulated || !item.Delete)
                {
                    deleteable = false;
                    break;
                }
            }

            if (!deleteable)
            {
                XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                return;

            // Only cells tagged with a CellTag supply IDs, and Distinct sends each item once even
            // when several of its cells are selected. A CellTag with a null ItemID throws here.
            var ids = dgvCTC.SelectedCells.Cast<DataGridViewCell>().Where(c => c.Tag is CellTag)
                .Select(c => c.Tag as CellTag).Select(c => c.ItemID.Value).Distinct().ToList();

            // Service call
            var serverParams = new Dictionary<string, object>
            {
                { "CalcHeaderID", CurrentCalcHeaderId },
                { "CTCalculationItemIDs", ids },
                { "LockInfo", LockInfo }
            };
            Utils.ServerPostCall<string>("CTC/DeleteItems", serverParams);

            // Comments are removed only after the server delete returns, so a failed delete leaves
            // them in place. This list is not de-duplicated, and rows without a CalculationItem
            // contribute 0.
            var commentIds = new List<long>();
            foreach (var dataGridViewCell in dgvCTC.SelectedCells)
            {
                var myRow = ((DataGridViewCell)dataGridViewCell).OwningRow;
                if (myRow.Tag != null)
                {
                    var rowMyRow = myRow.Tag as Row;
                    commentIds.Add(rowMyRow.CalculationItem.GetValueOrDefault());
                }
            }

            foreach (var item in commentIds)
                CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(),
                    (int)item);

            // The comment address table is rebuilt after the deletions and before the refresh
            // redraws the grid.
            CommentsController.RebuildAddressTable(dgvCTC, Grid);

            DoRefresh();
            // The local refresh redraws this control; Program.DoRefresh(Identity) is called with
            // this control's Identity after it.
            Program.DoRefresh(Identity);
        }
        catch (Exception ex)
        {
            // A failed delete caused by a reference constraint is recognised only by this exact
            // message prefix, compared ordinally. Any other error goes to HandleError.
            if (!ex.Message.StartsWith("The DELETE statement conflicted with the REFERENCE constraint ",
                    StringComparison.Ordinal))
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
            else
            {
                // The catch is reached only after the check loop has finished, so descriptions
                // holds every selected row's group code. Exactly one distinct code picks a
                // specific message, with CTC_B meaning the income statement disclosure and any
                // other code the DTC. Several codes name both.
                descriptions = descriptions.Distinct().Where(x => !string.IsNullOrEmpty(x)).ToList();
                if (descriptions.Count == 1)
                    XtraMessageBox.Show(this,
                        descriptions[0] == "CTC_B"
                            ? "Please unmap the selected item(s) from the income statement disclosure before attempting to delete them."
                            : "Please unmap the selected item(s) from the DTC before attempting to delete them.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    XtraMessageBox.Show(this,
                        "Please unmap the selected item(s) from the income statement disclosure and DTC before attempting to delete them.",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }

    /// <summary>
    ///     Event handler triggered when the "Up" button is clicked.
    /// </summary>
    /// <param name="sender">The source of the event, typically the button that was clicked.</param>
    /// <param name="e">The event data associated with the button click.</param>
    private void btnUp_Click(object sender, EventArgs e)
    {
        using var _t = fbx.RenveFenTrace(new[] { "sender", "e" }, new[] { sender, e });
        try
        {
            // Only a current cell with a tag is moved. A null CurrentCell, a tag of another type
            // or a null ItemID throws and is reported through HandleError.
            if (dgvCTC.CurrentCell.Tag != null)
            {
                var ct1 = (CellTag)dgvCTC.CurrentCell.Tag;
                // Service call
                var serverParams = new Dictionary<string, object>
                {
                    { "CalcHeaderID", CurrentCalcHeaderId },
                    { "CTCalculationItemID", ct1.ItemID.Value },
                    { "LockInfo", LockInfo }
                };
                // The server changes the order, and DoRefresh redraws the grid to show it.
                Utils.ServerPostCall<string>("CTC/MoveItemUp", serverParams);
                DoRefresh();
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }

    /// <summary>
    ///     Handles the event triggered when the "Down" button is clicked.
    /// </summary>
    /// <param name="sender">The source of the event, typically the button instance.</param>
    /// <param name="e">The event data associated with the button click.</param>
    private void btnDown_Click(object sender, EventArgs e)
    {
        using var _t = fbx.RenveFenTrace(new[] { "sender", "e" }, new[] { sender, e });
        try
        {
            // Same preconditions as moving up: a current cell tagged with a CellTag that has an
            // ItemID.
            if (dgvCTC.CurrentCell.Tag != null)
            {
                var ct1 = (CellTag)dgvCTC.CurrentCell.Tag;
                // Service call
                var serverParams = new Dictionary<string, object>
                {
                    { "CalcHeaderID", CurrentCalcHeaderId },
                    { "CTCalculationItemID", ct1.ItemID.Value },
                    { "LockInfo", LockInfo }
                };
                Utils.ServerPostCall<string>("CTC/MoveItemDown", serverParams);
                DoRefresh();
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex, Program.Severity.Medium);
        }
    }
}
