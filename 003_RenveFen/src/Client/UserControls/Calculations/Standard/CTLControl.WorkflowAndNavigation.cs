/*
 * Sets up the CTL screen's toolbar and menus from the calculation options, the user's roles and
 * whether the CTL is accepted. It also redraws the grid, selects an item cell in it, and opens
 * related screens from menu clicks. Workflow first hides every add, delete, accept and review
 * control. Each role block the user holds then only switches controls on, so several roles combine
 * as a union. The menu handlers pass the current company, tax period and lock to the main form and
 * send any exception to Program.HandleError at medium severity.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Logic;
using UnitsNet;
using UnitsNet.Units;

namespace RenveFen.Client.UserControls.Calculations.Standard {
	public partial class CTLControl : MappableControl {

		#region Class Methods
		/// <summary>
		/// Order matters here: the reset comes first, the role blocks only ever set true, and the
		/// RolledBack check runs last so it overrides whatever any role granted.
		/// </summary>
		private void Workflow() {
			try {
				// The many visibility changes are batched into one layout pass, and ResumeLayout
				// sits in finally so the toolbar is not left suspended if an option read throws.
				tsMain.SuspendLayout();

				groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
				glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
				// The journal menu is hidden on every call and shown again only for an accepted
				// CTL.
				journalToolStripMenuItem.Visible = false;

				if (ThisCTL.IsAccepted) {
					journalToolStripMenuItem.Visible = true;
				}

				trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

				txtState.Text = ThisCalcOptions.State;
				// Reset to hidden; nothing below hides these again except the RolledBack block at
				// the end.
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
				btnFC.Enabled = ThisCalcOptions.AllowFC;
				royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
				combinedCTLToolStripMenuItem.Visible = ThisCompany.IsDivision;

				// Editable is set once from the options, and every role branch below reads it.
				Editable = ThisCalcOptions.Editable;

				// A capture-only preparer never gets add or delete buttons, only accept (while
				// unaccepted) and, when editable and allowed by the options, review comments.
				if(Program.Roles.Contains("Preparer (Capture Only)")) {
					if(Editable) {
						if(!ThisCTL.IsAccepted) {
							tssAccept.Visible = true;
							btnAccept.Visible = true;
							btnAccept.Enabled = true;
						}

						if(ThisCalcOptions.AllowReviewComments) {
							tssReview.Visible = true;
							btnReviewComment.Visible = true;
						}
					}
					else if(!ThisCTL.IsAccepted) {
						tssAccept.Visible = true;
						btnAccept.Visible = true;
						btnAccept.Enabled = true;
					}
				}

				if(Program.Roles.Contains("Preparer")) {
					if(Editable) {
						btnAdd.Visible = true;
						btnAdd.Enabled = true;
						btnDelete.Visible = true;
						btnDelete.Enabled = true;

						if(!ThisCTL.IsAccepted) {
							// A "Locked" next calculation hides the tax-year and item add/delete
							// buttons but still offers accept. For example, editable, unaccepted
							// and next locked leaves btnAdd, btnDelete and accept visible, with no
							// tax-year buttons.
							if(NextCalculation.StateName != "Locked") {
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
						else {
							// Once accepted, only item-level add and delete can appear, never the
							// tax-year ones.
							if(NextCalculation.StateName != "Locked") {
								btnAddItem.Visible = true;
								btnDeleteItem.Visible = true;
							}
						}

						// For preparers, review comments also depend on AllowReviewComments;
						// reviewers and approvers below get them whenever the CTL is editable.
						if(ThisCalcOptions.AllowReviewComments) {
							tssReview.Visible = true;
							btnReviewComment.Visible = true;
						}
					}
					else {
						if(!ThisCTL.IsAccepted) {
							tssAccept.Visible = true;
							btnAccept.Visible = true;
							btnAccept.Enabled = true;
						}
					}
				}

				// Same pattern as the preparer block, except review comments are shown without
				// checking AllowReviewComments.
				if(Program.Roles.Contains("Reviewer")) {
					if(Editable) {
						btnAdd.Visible = true;
						btnAdd.Enabled = true;
						btnDelete.Visible = true;
						btnDelete.Enabled = true;

						tssReview.Visible = true;
						btnReviewComment.Visible = true;

						if(!ThisCTL.IsAccepted) {
							if(NextCalculation.StateName != "Locked") {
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
						else {
							if(NextCalculation.StateName != "Locked") {
								btnAddItem.Visible = true;
								btnDeleteItem.Visible = true;
							}
						}
					}
					else {
						if(!ThisCTL.IsAccepted) {
							tssAccept.Visible = true;
							btnAccept.Visible = true;
							btnAccept.Enabled = true;
						}
					}
				}

				if(Program.Roles.Contains("Approver")) {
					if(Editable) {
						btnAdd.Visible = true;
						btnAdd.Enabled = true;
						btnDelete.Visible = true;
						btnDelete.Enabled = true;

						tssReview.Visible = true;
						btnReviewComment.Visible = true;

						if(!ThisCTL.IsAccepted) {
							if(NextCalculation.StateName != "Locked") {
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
						else {
							if(NextCalculation.StateName != "Locked") {
								btnAddItem.Visible = true;
								btnDeleteItem.Visible = true;
							}
						}
					}
					else {
						if(!ThisCTL.IsAccepted) {
							tssAccept.Visible = true;
							btnAccept.Visible = true;
							btnAccept.Enabled = true;
						}
					}
				}

				// Approvers also get review comments in the "Reviewed" state, even when the CTL is
				// not editable.
				if(Program.Roles.Contains("Approver")) {
					if(ThisCalcOptions.State == "Reviewed") {
						tssReview.Visible = true;
						btnReviewComment.Visible = true;
					}
				}

				// External reviewers have no edit or accept controls; they only comment, and only
				// in the "Approved" state.
				if(Program.Roles.Contains("External Reviewer")) {
					if(ThisCalcOptions.State == "Approved") {
						tssReview.Visible = true;
						btnReviewComment.Visible = true;
					}
				}

				// A rolled-back calculation never shows tax-year add or delete, whatever the roles
				// above allowed.
				if (ThisCalcOptions.RolledBack) {
					btnAddTaxYear.Visible = false;
					tssAddTaxYear.Visible = false;
					btnDeleteTaxYear.Visible = false;
					tssDeleteTaxYear.Visible = false;
				}
			}
			finally {
				tsMain.ResumeLayout();
			}
		}

		/// <summary>
		/// Workflow sets whether these buttons are visible; this method sets whether they are
		/// enabled, turning the tax-year buttons off after a full redraw.
		/// </summary>
		private void PopulateGrid(bool doRedraw) {
			DrawGrid(dgvCTL, doRedraw, false);

			if (doRedraw) {
				btnAddTaxYear.Enabled = false;
				btnDeleteTaxYear.Enabled = false;
			}
		}

		/// <summary>
		/// Does nothing if the grid is already redrawing. Otherwise it clears the selection and
		/// scans cells row by row. The first item cell whose ItemID matches becomes selected and
		/// current, and the grid scrolls to it. If no cell matches, the selection is left empty.
		/// </summary>
		private void SelectCell(long itemID) {
			if (!dgvCTL.Redrawing) {
				dgvCTL.BeginRedraw();
				try {
					foreach (DataGridViewCell cell in dgvCTL.SelectedCells) {
						cell.Selected = false;
					}

					for (int i = 0; i < dgvCTL.Rows.Count; i++) {
						for (int j = 0; j < dgvCTL.Columns.Count; j++) {
							// The indexer takes column first, then row.
							var nextCell = dgvCTL[j, i];
							if (nextCell != null) {
								// Cells with no CellTag, or with a tag of another type, are
								// skipped.
								var tag = nextCell.Tag as CellTag;
								if (tag != null) {
									if (tag.CellType == CellType.Item) {
										if (tag.ItemID == itemID) {
											nextCell.Selected = true;
											dgvCTL.CurrentCell = nextCell;
											dgvCTL.FirstDisplayedCell = nextCell;
											// Returning from inside the try still runs EndRedraw
											// in the finally block.
											return;
										}
									}
								}
							}
						}
					}
				}
				finally {
					dgvCTL.EndRedraw();
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Unlike the other handlers, this one passes the calculation ID rather than the tax period
		/// and lock.
		/// </summary>
		private void ctcToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void rtcToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				Program.MainTCForm.ShowRTC(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void dtcToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				// The DTC screen also receives whether opening balances have been entered for this
				// calculation.
				Program.MainTCForm.ShowDTC(CurrentCompanyID, CurrentTaxPeriodID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void combinedCTLToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				// Only the date part of the period end is passed, with any time of day dropped,
				// along with the company groups.
				Program.MainTCForm.ShowCombinedCTL(CurrentCompanyID, CurrentTaxPeriodID, ThisCompanyGroups, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void rtlToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				Program.MainTCForm.ShowRTL(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void reconToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				Program.MainTCForm.ShowRecon(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void glReconToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				Program.MainTCForm.ShowGLR(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			}
			catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void journalToolStripMenuItem_Click(object sender, EventArgs e) {
			try {
				Program.MainTCForm.ShowJournal(CurrentCompanyID, CurrentTaxPeriodID, ThisLock.ID, false);
			} catch (Exception ex) {
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		#endregion
	}
}
