/*
 * Handles the CTC grid's context-menu actions and two grid events. Each menu handler reads the
 * current cell's CellTag and stops if it is null. It may then show a dialog, posts one request
 * carrying LockInfo to a server endpoint, and rebuilds the view by calling LoadLists and then
 * PopulateGrid(true). Adding or removing a mapping also broadcasts an "UPDATE-MAPPINGS"
 * RefreshData before that rebuild. The grid events switch toolbar buttons from flags kept in each
 * row's LocalData, and open comment, attachment or review dialogs depending on the clicked cell's
 * type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Calculations;
using RenveFen.Framework;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
	public partial class CTCControl : MappableControl
	{
		#region Context menu

		/// <summary>
		/// Maps the selected item to a cell picked in MappingSelector. The selector receives the
		/// worksheet's current mappings and the workbook calculation ID. A tag without an ItemID
		/// sends 0.
		/// </summary>
		private void MapItem_Click(object sender, EventArgs e)
		{
			try
			{
				// A cell without a tag gives null and the handler returns early; any exception
				// thrown here or by the server call goes to Program.HandleError instead of
				// reaching the UI thread.
				var currCell = (CellTag)dgvCTC.CurrentCell.Tag;
				if (null == currCell) { return; }
				long itemId = currCell.ItemID ?? 0;
				string itemType = SelectHelper.CreateTag("TRCTC", string.Empty);
				var selector = new MappingSelector
				{
					CurrentCompanyID = CurrentCompanyID,
					CurrentCalculationType = "TR",
					CurrentCalculationID = CalculationID,
					CurrentMappings = ThisWorksheetMappings,
					WorkbookCalcID = ThisCalculation.ID
				};

				// Cancelling returns before any server call, so nothing changes.
				if (selector.ShowDialog(this) != DialogResult.OK) { return; }

				// The "Row" value is the ID of the cell chosen in the selector, not a grid row
				// index.
				Utils.ServerPostCall<string>("TRCTC/AddMapping", new Dictionary<string, object>
				{
					{ "TRYearID", CalculationID },
					{ "ItemType", itemType },
					{ "ItemID", itemId },
					{ "Row", selector.SelectedCell.ID },
					{ "LockInfo", LockInfo }
				});

				// The broadcast sends the calculation type and the ID as strings under a sender
				// name unique to this action, and goes out before this control reloads itself.
				var refresh = new RefreshData("TRCTCEditor-MapItem")
				{
					"UPDATE-MAPPINGS",
					{ "CalculationType", CalculationType },
					{ "CalculationID", CalculationID.ToString() }
				};
				Program.DoRefresh(refresh);

				// Lists are reloaded before the grid is rebuilt, so PopulateGrid(true) works from
				// the state the server just changed.
				LoadLists();
				PopulateGrid(true);
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Removes the selected item's mapping with no confirmation. The mapping is looked up in
		/// ThisWorksheetMappings by the cell's item ID under the same "TRCTC" key used when adding.
		/// </summary>
		private void UnmapItem_Click(object sender, EventArgs e)
		{
			try
			{
				var currCell = (CellTag)dgvCTC.CurrentCell.Tag;
				if (null == currCell) { return; }
				long itemId = currCell.ItemID ?? 0;
				// Find Mapping
				var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRCTC", string.Empty, itemId);
				// Remove the mapping because the item has already been mapped
				Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "LockInfo", LockInfo },
				});

				var refresh = new RefreshData("TRCTCEditor-UnmapItem")
				{
					"UPDATE-MAPPINGS",
					{ "CalculationType", CalculationType },
					{ "CalculationID", CalculationID.ToString() }
				};
				Program.DoRefresh(refresh);

				LoadLists();
				PopulateGrid(true);
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Flips the sign of the item's existing mapping in one call, with no dialog and no mapping
		/// broadcast; only this control and its Identity are refreshed.
		/// </summary>
		private void SwapSign_Click(object sender, EventArgs e)
		{
			try
			{
				var currCell = (CellTag)dgvCTC.CurrentCell.Tag;
				if (null == currCell) { return; }
				long itemId = currCell.ItemID ?? 0;
				// Find Mapping
				var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRCTC", string.Empty, itemId);
				Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "LockInfo", LockInfo },
				});
				LoadLists();
				PopulateGrid(true);
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void SetPercentage_Click(object sender, EventArgs e)
		{
			try
			{
				var currCell = (CellTag)dgvCTC.CurrentCell.Tag;
				if (null == currCell) { return; }
				long itemId = currCell.ItemID ?? 0;
				// Find Mapping
				var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "TRCTC", string.Empty, itemId);
				// The dialog opens on the mapping's current percentage, so pressing OK without
				// editing resends the same value.
				var mappingPerc = new MappingPercentage
				{
					Percentage = mapping.Percentage
				};
				if (mappingPerc.ShowDialog(this) != DialogResult.OK) { return; }

				Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
				{
					{ "MappingID", mapping.ID },
					{ "Percentage", mappingPerc.Percentage },
					{ "LockInfo", LockInfo },
				});
				LoadLists();
				PopulateGrid(true);
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Creates a Fixed Rebate for the selected item. A dialog is provided to set the Rebate percentage to be applied.
		/// </summary>
		private void SetFixedRebate_Click(object sender, EventArgs e)
		{
			try
			{
				var currCell = dgvCTC.CurrentCell;
				if ((CellTag)currCell.Tag == null) { return; }

				// A new fixed rebate starts at 100 percent in the dialog.
				var mappingPerc = new MappingPercentage
				{
					Percentage = 100m
				};
				if (mappingPerc.ShowDialog(this) != DialogResult.OK) { return; }

				// Determine the CalculationItem
				var currentRow = dgvCTC.Rows[currCell.RowIndex].Tag as RenveFen.Data.Grid.Row;
				// The rebate is keyed by the row's CalculationItem, not the cell tag's ItemID. A
				// row with no item sends 0.
				long currentItemID = currentRow.CalculationItem.GetValueOrDefault();

				Utils.ServerPostCall<string>("TRCTC/SetFixedRebate", new Dictionary<string, object>
				{
					{ "TRYearID", CalculationID },
					{ "CalculationItemID", currentItemID },
					{ "Percentage", mappingPerc.Percentage },
					{ "LockInfo", LockInfo },
				});

				LoadLists();
				PopulateGrid(true);
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Changes the percentage of an already created Fixed Rebate.
		/// </summary>
		private void ChangeRebatePercentage_Click(object sender, EventArgs e)
		{
			try
			{
				var currCell = dgvCTC.CurrentCell;
				if ((CellTag)currCell.Tag == null) { return; }

				var mappingPerc = new MappingPercentage();
				// The dialog starts from the stored rebate. The update targets ThisFixedRebate.ID,
				// so the cell-tag check above only decides whether the action runs.
				mappingPerc.Percentage = ThisFixedRebate.Percentage;
				if (mappingPerc.ShowDialog(this) != DialogResult.OK) { return; }

				Utils.ServerPostCall<string>("TRCTC/UpdateFixedRebatePercentage", new Dictionary<string, object>
				{
					{ "FixedRebateID", ThisFixedRebate.ID },
					{ "Percentage", mappingPerc.Percentage },
					{ "LockInfo", LockInfo },
				});

				LoadLists();
				PopulateGrid(true);
				Program.DoRefresh(Identity);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// Clear a previously created Fixed Rebate.
		/// </summary>
		private void ClearFixedRebate_Click(object sender, EventArgs e)
		{
			try
			{
				var currCell = dgvCTC.CurrentCell;
				if ((CellTag)currCell.Tag == null) { return; }

				// The rebate to clear is ThisFixedRebate, whatever cell is selected.
				Utils.ServerPostCall<string>("TRCTC/ClearFixedRebate", new Dictionary<string, object>
				{
					{ "FixedRebateID", ThisFixedRebate.ID },
					{ "LockInfo", LockInfo },
				});

				// Only the lists and grid are reloaded here; Program.DoRefresh(Identity) is not
				// called.
				LoadLists();
				PopulateGrid(true);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Control when rows can be added or deleted. 
		/// </summary>
		private void dgvCTC_CurrentCellChanged(object sender, EventArgs e)
		{
			// Nothing happens while the grid is redrawing. Otherwise every button is disabled
			// first and turned back on only by a true flag. A row with no LocalData entry, or one
			// whose IsPopulated is false, keeps those buttons off. For example, an AddDelete with
			// Add true and Delete false enables btnAddNew alone.
			try
			{
				// If the grid isn't being redrawn
				if (!dgvCTC.Redrawing)
				{
					// Disable all buttons
					btnAddComment.Enabled = false;
					btnAttachFile.Enabled = false;
					btnCalculationDocuments.Enabled = false;
					btnReviewComments.Enabled = false;
					btnAddNew.Enabled = false;
					btnDelete.Enabled = false;
					btnUp.Enabled = false;
					btnDown.Enabled = false;

					// Get the current row
					var row = dgvCTC.Rows[dgvCTC.CurrentCell.RowIndex].Tag as Row;

					// Grab the Annotation object
					Annotation anno = null;
					if (row.LocalData.ContainsKey("Annotation"))
					{
						anno = row.LocalData["Annotation"] as Annotation;
					}

					// If annotation is populated
					if (anno != null && anno.IsPopulated)
					{
						if (anno.AddComments) { btnAddComment.Enabled = true; }
						// One AddDocuments flag controls two buttons: attaching a file and opening
						// the calculation documents.
						if (anno.AddDocuments) { btnAttachFile.Enabled = true; btnCalculationDocuments.Enabled = true; }
						if (anno.AddReviewComments) { btnReviewComments.Enabled = true; }
					}

					// Grab the AddDelete object
					AddDelete addDel = null;
					if (row.LocalData.ContainsKey("AddDelete"))
					{
						addDel = row.LocalData["AddDelete"] as AddDelete;
					}

					// If addDel is populated
					if (addDel != null && addDel.IsPopulated)
					{
						if (addDel.Add) { btnAddNew.Enabled = true; }
						if (addDel.Delete) { btnDelete.Enabled = true; }
					}

					// Grab the Move object
					Move move = null;
					if (row.LocalData.ContainsKey("Move"))
					{
						move = row.LocalData["Move"] as Move;
					}

					// If move is populated
					if (move != null && move.IsPopulated)
					{
						if (move.Up) { btnUp.Enabled = true; }
						if (move.Down) { btnDown.Enabled = true; }
					}
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void dgvCTC_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				// The cell type is read from CurrentCell rather than from the event's row and
				// column indices, so it is the tag of whichever cell the grid reports as current.
				var ct = (CellTag)dgvCTC.CurrentCell.Tag;
				if (ct != null)
				{
					if (ct.CellType == CellType.Comment)
					{
						LaunchCommentDialog();
					}
					else if (ct.CellType == CellType.Attachment)
					{
						LaunchAttachmentDialog();
					}
					else if (ct.CellType == CellType.ReviewComment)
					{
						var row = dgvCTC.CurrentRow.Tag as Row;
						// Review comments need a CalculationGroup. Rows without one do nothing,
						// while CalculationItem is passed on as it is, even when null.
						if (!row.CalculationGroup.HasValue) { return; }
						Program.MainTCForm.ShowTRReviewComments(
							this,
							CurrentCompanyID,
							CalculationID,
							"CTC",
							row.CalculationGroup.Value,
							row.CalculationItem);
					}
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
