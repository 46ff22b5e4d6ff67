/*
 * Sets up the RTL calculation screen's toolbar from the user's roles, the calculation options,
 * acceptance and lock state, and also redraws the grid, moves the selection to an item's amount
 * cell, and opens related views from menu items. Workflow first hides every add, delete, review
 * and accept control; each role block that applies then turns some back on, so later blocks can
 * only add to what is shown. The rolled-back check runs last and hides the tax-year buttons
 * whatever the roles allowed. The menu handlers pass the current company, tax period and lock or
 * calculation ID to the main form, and report failures through Program.HandleError instead of
 * rethrowing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Enums;
using RenveFen.Data.CalcOptions;
using Newtonsoft.Json;
using SourceGrid;
using System.Collections.Concurrent;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class RTLControl : RenveFen.UserControls.Base.MappableControl
	{
		private void Workflow()
		{
			try
			{
				// Layout is suspended while many items change at once; ResumeLayout sits in the
				// finally block so the toolbar resumes even if a step throws.
				tsMain.SuspendLayout();

				groupToolStripMenuItem.Enabled  = ThisCalcOptions.GroupsAvailable;
				glReconToolStripMenuItem.Enabled  = ThisCalcOptions.GLRAvailable;

				cbcToolStripMenuItem.Visible = ThisCalcOptions.CBCAvailable;
				trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

				txtState.Text = ThisCalcOptions.State;

				// Everything starts hidden so the result depends only on the current state, not on
				// what an earlier call left visible.
				btnAdd.Visible = false;
				btnAddTaxYear.Visible = false;
                tssAddTaxYear.Visible = false;
				btnAddItem.Visible = false;

				btnDelete.Visible = false;
                btnDeleteTaxYear.Visible = false;
                tssDeleteTaxYear.Visible = false;
				btnDeleteItem.Visible = false;

				tssReview.Visible = false;
				btnReviewComment.Visible = false;

				tssAccept.Visible = false;
				btnAccept.Visible = false;
				btnAccept.Enabled = false;

				// Editable gates every role block below except the Approver "Reviewed" and
				// External Reviewer "Approved" checks, which show review comments even when the
				// calculation is not editable.
				Editable = ThisCalcOptions.Editable;

				//-- For preparers allow acceptance of RTL & comments if we're not yet approved.
				if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
				{
					// A capture-only preparer gets accept only while the RTL is unaccepted, and
					// review comments only when the options allow them; add and delete stay hidden
					// for this role.
					if (ThisRTL.Accepted == false)
					{
						tssAccept.Visible = true;
						btnAccept.Visible = true;
						btnAccept.Enabled = true;
					}

					if (ThisCalcOptions.AllowReviewComments)
					{
						tssReview.Visible = true;
						btnReviewComment.Visible = true;
					}
				}

				//-- Preparers can be masochists and do everything
				if (Program.Roles.Contains("Preparer") && Editable)
				{
					// Unlike the capture-only block, this one also sets Enabled on btnAdd and
					// btnDelete, not just Visible.
					btnAdd.Visible = true;
					btnAdd.Enabled = true;
					btnDelete.Visible = true;
					btnDelete.Enabled = true;

					//-- If we're not yet approved >>
					if (ThisRTL.Accepted == false)
					{
						// Tax-year add and delete need both an unaccepted RTL and a next
						// calculation that is not "Locked"; accept is offered either way.
						if (NextCalculation.StateName != "Locked")
						{
							//-- Allow tax year add/delete
							btnAddTaxYear.Visible = true;
                            tssAddTaxYear.Visible = true;
							btnAddItem.Visible = true;
							btnDeleteTaxYear.Visible = true;
                            tssDeleteTaxYear.Visible = true;
							btnDeleteItem.Visible = true;
						}

						tssAccept.Visible = true;
						btnAccept.Visible = true;
						btnAccept.Enabled = true;
					}
					else
					{
						// Once accepted, only item-level add and delete remain, and only while the
						// next calculation is not "Locked".
						if (NextCalculation.StateName != "Locked")
						{
							//-- Allow item add/delete
							btnAddItem.Visible = true;
							btnDeleteItem.Visible = true;
						}
					}

					if (ThisCalcOptions.AllowReviewComments)
					{
						tssReview.Visible = true;
						btnReviewComment.Visible = true;
					}
				}

				// Reviewers get the same buttons as preparers, except that review comments are
				// shown without checking AllowReviewComments.
				if (Program.Roles.Contains("Reviewer") && Editable)
				{
					btnAdd.Visible = true;
					btnAdd.Enabled = true;
					btnDelete.Visible = true;
					btnDelete.Enabled = true;

					tssReview.Visible = true;
					btnReviewComment.Visible = true;

					if (ThisRTL.Accepted == false)
					{
						if (NextCalculation.StateName != "Locked")
						{
							//-- Allow tax year add/delete
							btnAddTaxYear.Visible = true;
                            tssAddTaxYear.Visible = true;
							btnAddItem.Visible = true;
							btnDeleteTaxYear.Visible = true;
                            tssDeleteTaxYear.Visible = true;
							btnDeleteItem.Visible = true;
						}

						tssAccept.Visible = true;
						btnAccept.Visible = true;
						btnAccept.Enabled = true;
					}
					else
					{
						if (NextCalculation.StateName != "Locked")
						{
							//-- Allow item add/delete
							btnAddItem.Visible = true;
							btnDeleteItem.Visible = true;
						}
					}
				}

				// Approvers get the same set as reviewers, so a user holding several roles ends
				// with the union of what each block turns on.
				if (Program.Roles.Contains("Approver") && Editable)
				{
					btnAdd.Visible = true;
					btnAdd.Enabled = true;
					btnDelete.Visible = true;
					btnDelete.Enabled = true;

					tssReview.Visible = true;
					btnReviewComment.Visible = true;

					if (ThisRTL.Accepted == false)
					{
						if (NextCalculation.StateName != "Locked")
						{
							//-- Allow tax year add/delete
							btnAddTaxYear.Visible = true;
                            tssAddTaxYear.Visible = true;
							btnAddItem.Visible = true;
							btnDeleteTaxYear.Visible = true;
                            tssDeleteTaxYear.Visible = true;
							btnDeleteItem.Visible = true;
						}

						tssAccept.Visible = true;
						btnAccept.Visible = true;
						btnAccept.Enabled = true;
					}

					else
					{
						if (NextCalculation.StateName != "Locked")
						{
							//-- Allow item add/delete
							btnAddItem.Visible = true;
							btnDeleteItem.Visible = true;
						}
					}
				}

				// For example, an approver viewing a non-editable calculation in state "Reviewed"
				// still sees the review comment button.
				if (Program.Roles.Contains("Approver") && ThisCalcOptions.State == "Reviewed")
				{
					tssReview.Visible = true;
					btnReviewComment.Visible = true;
				}

				if (Program.Roles.Contains("External Reviewer") && ThisCalcOptions.State == "Approved")
				{
					tssReview.Visible = true;
					btnReviewComment.Visible = true;
				}

				// This runs after all role blocks, so a rolled-back calculation never shows
				// tax-year add or delete, even to an approver.
				if (ThisCalcOptions.RolledBack == true)
				{
					btnAddTaxYear.Visible = false;
					tssAddTaxYear.Visible = false;
					btnDeleteTaxYear.Visible = false;
					tssDeleteTaxYear.Visible = false;
				}
			}
			catch (Exception ex)
			{
				throw;
			}
			finally
			{
				tsMain.ResumeLayout();
			}
		}
		/// <summary>
		/// Draws dgvRTL through DrawGrid; on a full redraw the tax-year buttons are disabled, and
		/// Workflow never sets their Enabled, so they can stay visible but disabled.
		/// </summary>
		private void PopulateGrid(bool doRedraw)
		{
			try
			{
				DrawGrid(dgvRTL, doRedraw, false);

				if (doRedraw)
				{
					btnAddTaxYear.Enabled = false;
					btnDeleteTaxYear.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Scans the grid row by row, then column by column, and selects the first Amount cell
		/// whose CellTag carries itemID; if none matches, the grid is left with no selected cells.
		/// </summary>
		private void SelectCell(long itemID)
		{
			try
			{
				//-- Move to the analyzed item we're interested in
				if (dgvRTL.Redrawing == true)
					return;

				// BeginRedraw is paired with EndRedraw in the inner finally, which also runs on
				// the early return once the cell is found.
				dgvRTL.BeginRedraw();
				try
				{
					// The previous selection is cleared first so that only the target cell ends up
					// selected.
					foreach (DataGridViewCell c in dgvRTL.SelectedCells)
					{
						c.Selected = false;
					}

					for (int iRow = 0; iRow < dgvRTL.Rows.Count; iRow++)
					{
						for (int iCol = 0; iCol < dgvRTL.Columns.Count; iCol++)
						{
							DataGridViewCell c = dgvRTL.Rows[iRow].Cells[iCol];
							if (c == null || c.Tag == null)
								continue;

							CellTag ct = c.Tag as CellTag;
							if (ct.CellType != CellType.Amount)
								continue;

							if (ct.ItemID == itemID)
							{
								c.Selected = true;
								dgvRTL.CurrentCell = c;
								// Setting FirstDisplayedCell scrolls the grid so the found cell is
								// in view.
								dgvRTL.FirstDisplayedCell = c;

								return;
							}
						}
					}
				}
				finally
				{
					dgvRTL.EndRedraw();
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void ctcToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				// The cost view is opened by calculation ID, while the other views below are
				// opened by tax period and lock ID.
				Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void rtcToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void dtcToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				// The deferred view also receives whether opening balances were entered on this
				// calculation.
				Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void itlToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowITL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void reconToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// This item is only enabled when GLRAvailable is set, as arranged in Workflow.
				Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void journalToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void trialBalanceToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				// This item is only visible when TBAvailable is set, as arranged in Workflow.
				Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		private void workbookToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			try
			{
				Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}
	}
}
