/*
 * Handles the context-menu actions and cell events of the dgvRTC grid. The three menu handlers
 * (unmap, swap sign, set percentage) and the double-click handler look up the worksheet mapping
 * behind the current cell's CellTag; the menu handlers then post a change for that mapping to the
 * server. Cell edits post the new number or title to an RTC endpoint chosen by the cell's
 * CellType. After a change, each handler calls LoadLists, then PopulateGrid with refreshed
 * reference data, then Program.DoRefresh with this control's Identity. The current-cell and
 * value-changed handlers do nothing while dgvRTC.Redrawing is true, so rebuilding the grid does
 * not start further updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.UserControls.Base;
using Control = RenveFen.UserControls.Base.MappableControl;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class RTCControl : Control
	{
		#region Methods

		/// <summary>
		/// Deletes the mapping behind the current cell. It returns without any server call when the
		/// cell has no tag or no mapping matches.
		/// </summary>
		private void UnmapItem_Click(object sender, EventArgs e)
		{
			try
			{
				var cellTag = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cellTag == null) return;

				WorksheetMapping mapping = null;
				// The two total-credits-refunded cells are looked up under "RTCH", with the enum
				// name as the detail key. Every other cell is looked up under "RTC" with an empty
				// detail, so only the item ID tells those cells apart. A null ItemID is looked up
				// as 0.
				if (cellTag.CellType == CellType.TotalCreditsRefundedRefined || cellTag.CellType == CellType.TotalCreditsRefundedUnrefined)
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					var cellType = cellTag.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTCH", cellType, itemID);
				}
				else
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTC", string.Empty, itemID);
				}
				if (mapping == null) return;

				// The server call carries LockInfo along with the mapping ID.
				Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "LockInfo", LockInfo }
				});

				// Only unmapping sends an UPDATE-MAPPINGS refresh, tagged with the calculation
				// type and ID, before the handler's own reload.
				var refreshData = new RefreshData("RTCEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType } };
				refreshData.Add("CalculationID", CalculationID.ToString());
				Program.DoRefresh(refreshData);

				// The lists are reloaded before the grid is rebuilt, so PopulateGrid works from
				// data that already reflects the deleted mapping.
				LoadLists();
				PopulateGrid(refreshRefData: true);
				Program.DoRefresh(Identity);
			}
			catch (Exception exc)
			{
				Program.HandleError(exc);
			}
		}

		/// <summary>
		/// Flips the sign of the current cell's mapping on the server. It uses the same lookup and
		/// reload as UnmapItem_Click but sends no UPDATE-MAPPINGS refresh.
		/// </summary>
		private void SwapSign_Click(object sender, EventArgs e)
		{
			try
			{
				var cellTag = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cellTag == null) return;

				WorksheetMapping mapping = null;
				if (cellTag.CellType == CellType.TotalCreditsRefundedRefined || cellTag.CellType == CellType.TotalCreditsRefundedUnrefined)
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					var cellType = cellTag.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTCH", cellType, itemID);
				}
				else
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTC", string.Empty, itemID);
				}
				if (mapping == null) return;

				Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "LockInfo", LockInfo }
				});

				LoadLists();
				PopulateGrid(refreshRefData: true);
				Program.DoRefresh(Identity);
			}
			catch (Exception exc)
			{
				Program.HandleError(exc);
			}
		}

		/// <summary>
		/// Edits the percentage of the current cell's mapping through the MappingPercentage dialog.
		/// </summary>
		private void SetPercentage_Click(object sender, EventArgs e)
		{
			try
			{
				var cellTag = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cellTag == null) return;

				WorksheetMapping mapping = null;
				if (cellTag.CellType == CellType.TotalCreditsRefundedRefined || cellTag.CellType == CellType.TotalCreditsRefundedUnrefined)
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					var cellType = cellTag.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTCH", cellType, itemID);
				}
				else
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTC", string.Empty, itemID);
				}
				if (mapping == null) return;

				// The dialog opens with the mapping's stored percentage. If it is closed with
				// anything other than OK, nothing is sent and nothing reloads.
				var dialog = new MappingPercentage { Percentage = mapping.Percentage };
				if (dialog.ShowDialog(this) != DialogResult.OK) return;

				Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "Percentage", dialog.Percentage },
					{ "LockInfo", LockInfo }
				});

				LoadLists();
				PopulateGrid(refreshRefData: true);
				Program.DoRefresh(Identity);
			}
			catch (Exception exc)
			{
				Program.HandleError(exc);
			}
		}

		private void dgvRTC_CurrentCellChanged(object sender, EventArgs e)
		{
			try
			{
				// First every button is disabled; then each one is enabled only when the current
				// row's LocalData allows it.
				if (!dgvRTC.Redrawing)
				{
					// Default to disabled
					btnAddComment.Enabled = false;
					btnAttachFile.Enabled = false;
					btnCalculationDocuments.Enabled = false;
					btnReviewComments.Enabled = false;
					btnAddNew.Enabled = false;
					btnDelete.Enabled = false;
					btnUp.Enabled = false;
					btnDown.Enabled = false;

					// Row.Tag is expected to hold a Row. The "Annotation", "AddDelete" and "Move"
					// entries are each optional; an entry that is missing, of another type or not
					// populated leaves its buttons disabled. For example, an AddDelete with Add
					// true and Delete false enables only btnAddNew.
					var row = dgvRTC.Rows[dgvRTC.CurrentCell.RowIndex].Tag as Row;
					Annotation ann = null;
					if (row.LocalData.ContainsKey("Annotation")) ann = row.LocalData["Annotation"] as Annotation;
					if (ann != null && ann.IsPopulated)
					{
						if (ann.AddComments) btnAddComment.Enabled = true;
						// A single AddDocuments flag controls two buttons: attaching a file and
						// opening the calculation documents.
						if (ann.AddDocuments)
						{
							btnAttachFile.Enabled = true;
							btnCalculationDocuments.Enabled = true;
						}
						if (ann.AddReviewComments) btnReviewComments.Enabled = true;
					}

					AddDelete ad = null;
					if (row.LocalData.ContainsKey("AddDelete")) ad = row.LocalData["AddDelete"] as AddDelete;
					if (ad != null && ad.IsPopulated)
					{
						if (ad.Add) btnAddNew.Enabled = true;
						if (ad.Delete) btnDelete.Enabled = true;
					}

					Move m = null;
					if (row.LocalData.ContainsKey("Move")) m = row.LocalData["Move"] as Move;
					if (m != null && m.IsPopulated)
					{
						if (m.Up) btnUp.Enabled = true;
						if (m.Down) btnDown.Enabled = true;
					}
				}
			}
			catch (Exception exc)
			{
				Program.HandleError(exc);
			}
		}

		void dgvRTC_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// CheckGridButtons is given the first chance to handle the click, with the add,
			// delete, up and down handlers as its actions. When it returns true, the cell-type
			// handling below is skipped.
			if (CheckGridButtons(dgvRTC, e.RowIndex,
				() => btnAddNew_Click(null, EventArgs.Empty),
				() => btnDelete_Click(null, EventArgs.Empty),
				() => btnUp_Click(null, EventArgs.Empty),
				() => btnDown_Click(null, EventArgs.Empty)))
				return;

			try
			{
				var cellTag = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cellTag != null)
				{
					if (cellTag.CellType == CellType.Comment) LaunchCommentDialog();
					else if (cellTag.CellType == CellType.Attachment) LaunchAttachmentDialog();
					else if (cellTag.CellType == CellType.ReviewComment)
					{
						// Review comments are tied to a calculation group. If the row has none,
						// the click does nothing.
						var row = dgvRTC.CurrentRow.Tag as Row;
						if (!row.CalculationGroup.HasValue) return;
						Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, CalculationID, "RTC", row.CalculationGroup.Value, row.CalculationItem);
					}
				}
			}
			catch (Exception exc)
			{
				Program.HandleError(exc);
			}
		}

		/// <summary>
		/// Opens the workbook at the sheet location of the worksheet cell that the current cell is
		/// mapped to. It also passes ThisLock.ID.
		/// </summary>
		private void dgvRTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				var cellTag = (CellTag)dgvRTC.CurrentCell.Tag;
				if (cellTag == null) return;

				WorksheetMapping mapping = null;
				if (cellTag.CellType == CellType.TotalCreditsRefundedRefined || cellTag.CellType == CellType.TotalCreditsRefundedUnrefined)
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					var cellType = cellTag.CellType.ToString();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTCH", cellType, itemID);
				}
				else
				{
					long itemID = cellTag.ItemID.GetValueOrDefault();
					mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "RTC", string.Empty, itemID);
				}
				// The lookup matches the menu handlers, but this check tests IsPopulated instead
				// of comparing to null.
				if (!mapping.IsPopulated) return;

				// The worksheet cell is found by matching its ID to mapping.WorksheetCellID, and
				// the first match is used.
				var cell = ThisWorksheetCells.Where(c => c.ID == mapping.WorksheetCellID).FirstOrDefault();
				if (!cell.IsPopulated) return;

				Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, cell.SheetLocation);
			}
			catch (Exception exc)
			{
				Program.HandleError(exc);
			}
		}

		void dgvRTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				if (!dgvRTC.Redrawing)
				{
					var curCell = dgvRTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
					var cellTag = (CellTag)curCell.Tag;
					// A Data cell posts its value for one item, keyed by RTCItemID. The two
					// total-credits-refunded cells post a single value for the whole tax period,
					// with no item ID. In each case the cell value is cast straight to decimal.
					if (cellTag.CellType == CellType.Data)
					{
						var val = (decimal)curCell.Value;
						Utils.ServerPostCall<string>("RTC/UpdateCellValue", new Dictionary<string, object>
							{
								{ "TaxPeriodID", CalculationID },
								{ "RTCItemID", cellTag.ItemID.Value },
								{ "Value", val },
								{ "LockInfo", LockInfo }
							});
					}
					else if (cellTag.CellType == CellType.TotalCreditsRefundedRefined)
					{
						var val = (decimal)curCell.Value;
						Utils.ServerPostCall<string>("RTC/UpdateTransitionalCreditRefined", new Dictionary<string, object>
							{
								{ "TaxPeriodID", CalculationID },
								{ "Value", val },
								{ "LockInfo", LockInfo }
							});
					}
					else if (cellTag.CellType == CellType.TotalCreditsRefundedUnrefined)
					{
						var val = (decimal)curCell.Value;
						Utils.ServerPostCall<string>("RTC/UpdateTransitionalCreditUnrefined", new Dictionary<string, object>
							{
								{ "TaxPeriodID", CalculationID },
								{ "Value", val },
								{ "LockInfo", LockInfo }
							});
					}
					else if (cellTag.CellType == CellType.GroupTitle)
					{
						// A null or empty title is not sent to the server. The reload below still
						// runs.
						if (curCell.Value != null && !string.IsNullOrEmpty(curCell.Value.ToString()))
						{
							var row = dgvRTC.Rows[e.RowIndex].Tag as Row;
							Utils.ServerPostCall<string>("RTC/UpdateCalculationGroup", new Dictionary<string, object>
							{
								{ "TaxPeriodID", CalculationID },
								{ "CalculationGroupID", row.CalculationGroup.GetValueOrDefault() },
								{ "DisplayText", curCell.Value.ToString() },
								{ "LockInfo", LockInfo }
							});
						}
					}
					else if (cellTag.CellType == CellType.DetailTitle)
					{
						if (curCell.Value != null && !string.IsNullOrEmpty(curCell.Value.ToString()))
						{
							var row = dgvRTC.Rows[e.RowIndex].Tag as Row;
							Utils.ServerPostCall<string>("RTC/UpdateCalculationItem", new Dictionary<string, object>
							{
								{ "TaxPeriodID", CalculationID },
								{ "CalculationItemID", row.CalculationItem.GetValueOrDefault() },
								{ "DisplayText", curCell.Value.ToString() },
								{ "LockInfo", LockInfo }
							});
						}
					}
					// The reload runs after every committed edit, even for cell types that posted
					// nothing.
					LoadLists();
					PopulateGrid(refreshRefData: true);
					Program.DoRefresh(Identity);
				}
			}
			catch (Exception exc)
			{
				// On failure the error is reported, and the lists and grid are reloaded so the
				// grid is rebuilt instead of left showing the failed edit. Program.DoRefresh is
				// not called on this path.
				Program.HandleError(exc);
				LoadLists();
				PopulateGrid(refreshRefData: true);
			}
		}

		void dgvCTC_SelectionChanged(object sender, EventArgs e)
		{
			// Passes dgvRTC to SetNumOp each time the selection changes.
			SetNumOp(dgvRTC);
		}
		#endregion

	}
}
