/*
 * Handles the RTC calculation control's menu and button actions: opening group and combined report
 * forms, adding, deleting and reordering calculation items, and opening the comment, attachment
 * and document dialogs. Each handler opens a trace scope, does its work in a try block, and passes
 * any exception to Program.HandleError at medium severity instead of letting it propagate. Item
 * changes go to the server through Utils.ServerPostCall with CalculationID and LockInfo, then
 * DoRefresh reloads the grid. Deletion also removes comments tied to the deleted rows and rebuilds
 * the comment address table before refreshing.
 */
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using dg = RenveFen.Data.Grid;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Client.Helpers.GridView;
using DevExpress.XtraGrid.Columns.Layout;
using UnitsNet;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	public partial class RTCControl : MappableControl
	{
		/// <summary>
		/// One static logger is shared by every handler here; each handler's using declaration
		/// disposes its method scope, with sender and e recorded at trace level 2, when the handler
		/// returns.
		/// </summary>
		private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter RTCControlTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RTCControl));
		private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				// The date range runs from the start of the tax year to the end of the current tax
				// period, both cut to their date part.
				Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void groupCTLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				Program.MainTCForm.ShowGroupCTL(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void combinedCTCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				// The combined forms take CalculationID and the tax period's own start and end,
				// without truncating them to the date.
				Program.MainTCForm.ShowCombinedCTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate, ThisLock.ID, false);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				Program.MainTCForm.ShowCombinedRTC(CurrentCompanyID, CalculationID, ThisCompanyGroups, ThisTaxPeriod.StartDate, ThisTaxPeriod.EndDate, ThisLock.ID,  false);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void groupCBCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				// The CBC form is keyed by the CBC group rather than the company and spans the
				// whole tax year.
				Program.MainTCForm.ShowGroupCBC(ThisCBCGroup.ID, ThisTaxYear.StartDate, ThisTaxYear.EndDate, ThisLock.ID, false);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}


		private void btnAddNew_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				var dlg = new NewItem() { Description = "New item" };
				// Cancelling the dialog returns before any server call.
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;

				//RTC
				var row = dgvRTC.CurrentRow.Tag as dg.Row;
				// ItemCount lets one call add several items under the same title; the returned
				// string is not used.
				Utils.ServerPostCall<string>("RTC/AddItems",
					new Dictionary<string, object> 
					{ 
						{ "TaxPeriodID", CalculationID },
						{ "CalculationGroupID", row.CalculationGroup.Value },
						{ "ItemTitle", dlg.Description },
						{ "ItemCount", dlg.ItemCount },
						{ "LockInfo", LockInfo }
					});

				this.DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });


			try
			{
				// Distinct collapses several selected cells in one row into a single row index;
				// cells at (row 2, col 1), (row 2, col 3) and (row 5, col 1) yield rows 2 and 5.
				var idx =  dgvRTC.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();

				List<long> ids = new List<long>();
				bool canDeleteAll = true;

				foreach (var i in idx)
				{
					var row = dgvRTC.Rows[i].Tag as dg.Row;

					AddDelete ad = null;
					if (row.LocalData.ContainsKey("AddDelete"))
						ad = row.LocalData["AddDelete"] as AddDelete;

					// Every selected row needs a populated AddDelete entry in LocalData with
					// Delete set to true; the first row that fails stops the loop and nothing is
					// deleted.
					if (ad == null || !ad.IsPopulated || ad.Delete != true)
					{
						canDeleteAll = false;
						break;
					}

					// A permitted row with no CalculationItem passes the check but adds no ID to
					// the request.
					if (row.CalculationItem != null)
						ids.Add(row.CalculationItem.Value);
				}

				if (!canDeleteAll)
				{
					XtraMessageBox.Show(this, "Some of the items you have selected may not be deleted.", "Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				// Confirmation is asked only after every row has passed the permission check;
				// answering No sends nothing.
				if (XtraMessageBox.Show("Delete selected items?", "Delete Items?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;

				//RTC
				Utils.ServerPostCall<string>("RTC/DeleteItems",
					new Dictionary<string, object>
					{
						{ "TaxPeriodID", CalculationID },
						{ "CalculationItemIDs", ids },
						{ "LockInfo", LockInfo }
					});

				// This second pass walks cells, not distinct rows, so a row with three selected
				// cells adds its ID three times, and a row with no CalculationItem adds 0.
				var calItemRowIds = new List<long>();

				foreach (DataGridViewCell cell in dgvRTC.SelectedCells)
				{
					DataGridViewRow item = cell.OwningRow;

					if (item.Tag != null)
					{
						dg.Row row = item.Tag as dg.Row;
						calItemRowIds.Add(row.CalculationItem.GetValueOrDefault());
					}
				}

				foreach (var row in calItemRowIds)
				{
					// Comments are removed per calculation, calculation type name and item ID,
					// with the ID narrowed to int.
					CommentsController.DeleteCommentsByCalcItemRowId(CalculationID, CurrentCalculationType.ToString(), (int)row);
				}
					// The address table is rebuilt after the deletions so the remaining comments
					// map onto the grid's current cells.
					CommentsController.RebuildAddressTable(this.dgvRTC, Grid);


				this.DoRefresh();
				// After the local refresh, Program.DoRefresh is called with this control's
				// Identity.
				Program.DoRefresh(this.Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void btnUp_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				var row = dgvRTC.CurrentRow.Tag as dg.Row;

				// A current row without a dg.Row tag makes the button do nothing; a tagged row
				// must have a CalculationItem value.
				if (row == null)
					return;

				//RTC
				Utils.ServerPostCall<string>("RTC/MoveItemUp",
					new Dictionary<string, object>()
					{
						{ "TaxPeriodID", CalculationID },
						{ "CalculationItemID", row.CalculationItem.Value },
						{ "LockInfo", LockInfo }
					});

				// Refreshing reloads the grid so the server's new item order is shown.
				this.DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				var row = dgvRTC.CurrentRow.Tag as dg.Row;

				// Same guard as moving up: an untagged current row makes this a no-op.
				if (row == null)
					return;

				//RTC
				Utils.ServerPostCall<string>("RTC/MoveItemDown",
					new Dictionary<string, object>()
					{
						{ "TaxPeriodID", CalculationID },
						{ "CalculationItemID", row.CalculationItem.Value },
						{ "LockInfo", LockInfo }
					});

				this.DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}




		private void btnAddComment_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				// The dialog logic lives in LaunchCommentDialog; this handler only adds tracing
				// and error handling.
				LaunchCommentDialog();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void btnAttachFile_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				LaunchAttachmentDialog();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void btnCalculationDocuments_Click(object sender, EventArgs e)
		{
			using var scoper = RTCControlTracer.Logger.BeginMetodScope(new Dictionary<string, string>() { { "traceLevel", "2" } }, new[] { "sender", "e" }, new[] { sender, e });
			try
			{
				// The dialog lists all attachments for this company and calculation, with the
				// calculation type fixed to RTC.
				AccAllAttachments f1 = new AccAllAttachments()
				{
					CurrentCompanyID = CurrentCompanyID,
					CurrentTaxPeriodID = CalculationID,
					CurrentCalculationType = CalculationSelection.RTC.ToString()
				};

				f1.ShowDialog(this);

				// This runs whatever the dialog returns, reloading the lists before the grid is
				// repopulated from them.
				LoadLists();
				PopulateGrid(true);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}
	}
}
