/*
 * Handles the summary control's toolbar and menu actions: deleting a provisional header column,
 * printing and exporting, and submitting the calculation for review or approval. Each handler
 * wraps its work in a try block and passes any exception to Program.HandleError. The two submit
 * handlers follow the same sequence. They confirm with the user, deal with unsaved workbook
 * changes and check CanApprove. They then either reply on the existing task thread through
 * MessageReply or build a new task through NewTask. Finally they post the task and message with
 * LockInfo to the server, refresh this control and broadcast a state-change notification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.Forms.Dialogs;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Calculations.Provisional
{
	public partial class SummaryControl : MappableControl
	{
		#region BarManagerButtonClickEvents
		/// <summary>
		/// Deletes the provisional header column under the grid's current cell, but only after the
		/// user confirms it.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			try
			{
				// The column is found by the current cell's column index in dgvProvHeader, so
				// Grid.Columns must be in the same order as the grid's columns.
				Column LocalColumn = Grid.Columns[dgvProvHeader.CurrentCell.ColumnIndex];

				ProvHeaderCol ThisProvHeaderCol = null;

				if (LocalColumn.LocalData.ContainsKey("ProvHeaderCol"))
				{
					// The as cast gives null when the stored object is of another type, and the
					// next check then skips it.
					ThisProvHeaderCol = LocalColumn.LocalData["ProvHeaderCol"] as ProvHeaderCol;
				}

				// Comparing with true treats a null column the same as an unpopulated one. Both
				// are skipped with no prompt, so blank columns cannot be deleted here.
				if (ThisProvHeaderCol?.IsPopulated == true)
				{
					// Only Yes deletes. The default button is Cancel, so pressing Enter leaves the
					// column alone.
					if (XtraMessageBox.Show("Are you sure that you want to delete the specified column?", "Delete Column?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
					{
						// The server's string result is not inspected. LockInfo is sent with the
						// ID so the server can match the request to the lock this control holds.
						Utils.ServerPostCall<string>("ProvHeader/DeleteProvHeaderCol", new Dictionary<string, object>
						{
							{ "ProvHeaderColID", ThisProvHeaderCol.ID },
							{ "LockInfo", LockInfo }
						});

						// The data is reloaded so the grid no longer shows the deleted column.
						DoRefresh();
					}
				}
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}

		/// <summary>
		/// Prints only the calculation now shown. The menu item below prints a set the user picks.
		/// </summary>
		private void btnPrint_ButtonClick(object sender, EventArgs e)
		{
			try
			{
				PrintCurrentCalculation();
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}

		private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				PrintSelectedCalculations();
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}

		/// <summary>
		/// Exports only the calculation now shown. The menu item below exports a set the user
		/// picks.
		/// </summary>
		private void btnExport_ButtonClick(object sender, EventArgs e)
		{
			try
			{
				ExportCurrentCalculation();
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}

		private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				ExportSelectedCalculations();
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}

		/// <summary>
		/// Submits the current provisional calculation for review, either as a reply on its
		/// existing task or with an optional new task.
		/// </summary>
		private void btnSubmitReview_Click(object sender, EventArgs e)
		{
			try
			{
				// Any answer other than No goes ahead.
				if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for review?", "Submit for Review?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
				{
					// Review refuses to continue while the workbook has unsaved changes. Approval
					// instead offers to save them.
					if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID))
					{
						XtraMessageBox.Show("Your workbook has unsaved changes. Please save your workbook before submitting the calculation for review.", "Unsaved Changes In Workbook:", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else if (CanApprove())
					{
						// These locals hide the fields of the same name. They stay null when the
						// user skips task creation, and are then posted as null.
						TaskHeader ThisTaskHeader = null;
						TaskMessage ThisTaskMessage = null;
						bool CreateTask = true;

						// A sender with a value and a recipient other than zero mean a task thread
						// already exists, so the user replies on it instead of creating a task.
						if (this.ThisTaskHeader.SenderID.HasValue && (this.ThisTaskHeader.RecipientID != 0))
						{
							var ReplyDialog = new MessageReply();

							// The reply goes to the other party of the thread. For example, with
							// header sender 5 and recipient 9, a current message addressed to 9 is
							// answered to 5, and one addressed to 5 is answered to 9.
							if (this.ThisTaskMessage.RecipientID == this.ThisTaskHeader.RecipientID)
							{
								ReplyDialog.SelectedUserID = this.ThisTaskHeader.SenderID.Value;
								ReplyDialog.SelectedUserName = this.ThisTaskHeader.SenderName;
							}
							else
							{
								ReplyDialog.SelectedUserID = this.ThisTaskHeader.RecipientID;
								ReplyDialog.SelectedUserName = this.ThisTaskHeader.RecipientName;
							}

							ReplyDialog.Subject = "RE: " + this.ThisTaskMessage.Subject;
							// The reply text is built from the request wording, the earlier
							// message text, the current user, the addressee and the earlier
							// message's date.
							ReplyDialog.Message = TaskMessage.CreateReplyText("Please review", this.ThisTaskMessage.Text, Program.CurrentUser.ToString(), ReplyDialog.SelectedUserName, this.ThisTaskMessage.DateCreated);

							// Cancelling the reply stops the whole submission, and nothing is
							// posted.
							if (ReplyDialog.ShowDialog(this) != DialogResult.OK)
							{
								return;
							}

							// The existing header is reused so the new message joins the thread,
							// and ResponseTo links it to the message being answered.
							ThisTaskHeader = this.ThisTaskHeader;

							ThisTaskMessage = new TaskMessage
							{
								RecipientID = ReplyDialog.SelectedUserID,
								RecipientName = ReplyDialog.SelectedUserName,
								ResponseTo = this.ThisTaskMessage.ID,
								IsAutoGenerated = false,
								Subject = ReplyDialog.Subject,
								Text = ReplyDialog.Message
							};
						}
						else
						{
							// A new task offers reviewers only and is tied to this calculation and
							// company.
							var TaskDialog = new NewTask
							{
								CalculationType = Data.CalculationType.Provisional,
								AssociatedCalculationID = CurrentProvHeaderID,
								AssociatedCalculation = "Provisional: " + this.ThisCompany.Name + " - " + this.ThisTaxPeriod.Description,
								ReviewersOnly = true,
								AssociatedCompanyId = this.ThisCompany.ID
							};

							TaskDialog.Subject = "For Review - " + TaskDialog.AssociatedCalculation;
							TaskDialog.Message = "Please review" + Environment.NewLine + Environment.NewLine + "- " + Program.CurrentUser;

							// If the task dialog is not confirmed, a second prompt decides. No
							// stops everything, and Yes submits without creating a task.
							if (TaskDialog.ShowDialog(this) != DialogResult.OK)
							{
								var ResultCode = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for review of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

								if (ResultCode == DialogResult.No)
								{
									return;
								}

								if (ResultCode == DialogResult.Yes)
								{
									CreateTask = false;
								}
							}

							if (CreateTask)
							{
								// Review tasks use type "SFR". The sender is the logged-in user.
								ThisTaskHeader = new TaskHeader
								{
									TaskType = "SFR",
									SenderID = Program.InstanceToken.CurrentUserID,
									RecipientID = TaskDialog.SelectedUserID,
									AssociatedHeaderID = TaskDialog.AssociatedCalculationID,
									AssociatedCalculation = TaskDialog.AssociatedCalculation,
									DueDate = TaskDialog.DueDate
								};

								ThisTaskMessage = new TaskMessage
								{
									RecipientID = TaskDialog.SelectedUserID,
									RecipientName = TaskDialog.SelectedUserName,
									IsAutoGenerated = false,
									Subject = TaskDialog.Subject,
									Text = TaskDialog.Message
								};
							}
						}

						// The server returns a string, and a non-empty one is treated as a message
						// from the e-mail server.
						string Result = Utils.ServerPostCall<string>("ProvHeader/SubmitForReview", new Dictionary<string, object>
						{
							{ "ProvHeaderID", CurrentProvHeaderID },
							{ "Task", ThisTaskHeader },
							{ "Message", ThisTaskMessage },
							{ "Attachments", new List<TaskMessageAttachment>() },
							{ "LockInfo", LockInfo }
						});

						if (!string.IsNullOrEmpty(Result))
						{
							// The message is only shown. The submission is still treated as done,
							// and the refreshes below still run.
							XtraMessageBox.Show(this, "The following error was returned by the e-mail server:\n\n" + Result, "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}

						// First this control reloads. Then the refresh for this control's identity
						// runs, and finally a PROVISIONAL-STATE-CHANGED notice carrying the header
						// ID goes out so other views can update.
						this.DoRefresh();
						Program.DoRefresh(Identity);
						Program.DoRefresh(new RefreshData("ProvSummaryEditor-SubmitForReview") { "PROVISIONAL-STATE-CHANGED", { "ProvHeaderID", CurrentProvHeaderID.ToString() } });
					}
				}
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}

		/// <summary>
		/// Works like the review submission, but routes to approvers and uses type "SFA". It also
		/// offers to save unsaved workbook changes instead of refusing.
		/// </summary>
		private void btnSubmitApproval_Click(object sender, EventArgs e)
		{
			try
			{
				if (XtraMessageBox.Show("Are you sure that you want to submit this calculation for approval?", "Submit for Approval?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
				{
					// Answering Yes asks for a save through a WORKBOOK-SAVE broadcast. Either
					// answer lets the submission continue.
					if (WorkbookManager.IsWorkbookModified(ThisCalculation.ID) && (MessageBox.Show("Your workbook has unsaved changes. These changes will not reflect until the workbook is saved. Do you want to save the workbook now?", "Unsaved Changes In Workbook:", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes))
					{
						// The save request names the calculation type "PH" and this header's ID.
						Program.DoRefresh(new RefreshData("ProvCTCEditor-SubmitForApproval") { "WORKBOOK-SAVE", { "CalculationType", "PH" }, { "CalculationID", CurrentProvHeaderID.ToString() } });
					}

					if (CanApprove())
					{
						TaskHeader ThisTaskHeader = null;
						TaskMessage ThisTaskMessage = null;
						bool CreateTask = true;

						if (this.ThisTaskHeader.SenderID.HasValue && (this.ThisTaskHeader.RecipientID != 0))
						{
							var ReplyDialog = new MessageReply();

							if (this.ThisTaskMessage.RecipientID == this.ThisTaskHeader.RecipientID)
							{
								ReplyDialog.SelectedUserID = this.ThisTaskHeader.SenderID.Value;
								ReplyDialog.SelectedUserName = this.ThisTaskHeader.SenderName;
							}
							else
							{
								ReplyDialog.SelectedUserID = this.ThisTaskHeader.RecipientID;
								ReplyDialog.SelectedUserName = this.ThisTaskHeader.RecipientName;
							}

							ReplyDialog.Subject = "RE: " + this.ThisTaskMessage.Subject;
							// The same thread logic as review applies, but the reply text asks for
							// approval.
							ReplyDialog.Message = TaskMessage.CreateReplyText("Please approve", this.ThisTaskMessage.Text, Program.CurrentUser.ToString(), ReplyDialog.SelectedUserName, this.ThisTaskMessage.DateCreated);

							if (ReplyDialog.ShowDialog(this) != DialogResult.OK)
							{
								return;
							}

							ThisTaskHeader = this.ThisTaskHeader;

							ThisTaskMessage = new TaskMessage
							{
								RecipientID = ReplyDialog.SelectedUserID,
								RecipientName = ReplyDialog.SelectedUserName,
								ResponseTo = this.ThisTaskMessage.ID,
								IsAutoGenerated = false,
								Subject = ReplyDialog.Subject,
								Text = ReplyDialog.Message
							};
						}
						else
						{
							// Unlike review, this dialog limits the choice to approvers.
							var TaskDialog = new NewTask
							{
								CalculationType = Data.CalculationType.Provisional,
								AssociatedCalculationID = CurrentProvHeaderID,
								AssociatedCalculation = "Provisional: " + this.ThisCompany.Name + " - " + this.ThisTaxPeriod.Description,
								ReviewersOnly = false,
								ApproversOnly = true,
								AssociatedCompanyId = this.ThisCompany.ID
							};

							TaskDialog.Subject = "For Approval - " + TaskDialog.AssociatedCalculation;
							TaskDialog.Message = "Please approve" + Environment.NewLine + Environment.NewLine + "- " + Program.CurrentUser;

							if (TaskDialog.ShowDialog(this) != DialogResult.OK)
							{
								var ResultCode = XtraMessageBox.Show(this, "Are you sure you do not want to create a task for approval of this calculation?", "Skip Task Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

								if (ResultCode == DialogResult.No)
								{
									return;
								}

								if (ResultCode == DialogResult.Yes)
								{
									CreateTask = false;
								}
							}

							if (CreateTask)
							{
								// Approval tasks use type "SFA". The other fields match the review
								// task.
								ThisTaskHeader = new TaskHeader
								{
									TaskType = "SFA",
									SenderID = Program.InstanceToken.CurrentUserID,
									RecipientID = TaskDialog.SelectedUserID,
									AssociatedHeaderID = TaskDialog.AssociatedCalculationID,
									AssociatedCalculation = TaskDialog.AssociatedCalculation,
									DueDate = TaskDialog.DueDate
								};

								ThisTaskMessage = new TaskMessage
								{
									RecipientID = TaskDialog.SelectedUserID,
									RecipientName = TaskDialog.SelectedUserName,
									IsAutoGenerated = false,
									Subject = TaskDialog.Subject,
									Text = TaskDialog.Message
								};
							}
						}

						// The payload has the same shape as in review, posted to the approval
						// endpoint.
						string Result = Utils.ServerPostCall<string>("ProvHeader/SubmitForApproval", new Dictionary<string, object>
						{
							{ "ProvHeaderID", CurrentProvHeaderID },
							{ "Task", ThisTaskHeader },
							{ "Message", ThisTaskMessage },
							{ "Attachments", new List<TaskMessageAttachment>() },
							{ "LockInfo", LockInfo }
						});

						if (!string.IsNullOrEmpty(Result))
						{
							XtraMessageBox.Show(this, "The following error was returned by the e-mail server:\n\n" + Result, "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}

						this.DoRefresh();
						Program.DoRefresh(Identity);
						// The state-change notice differs from review only in its source name.
						Program.DoRefresh(new RefreshData("ProvSummaryEditor-SubmitForApproval") { "PROVISIONAL-STATE-CHANGED", { "ProvHeaderID", CurrentProvHeaderID.ToString() } });
					}
				}
			}
			catch (Exception Ex)
			{
				Program.HandleError(Ex);
			}
		}
		#endregion
	}
}
