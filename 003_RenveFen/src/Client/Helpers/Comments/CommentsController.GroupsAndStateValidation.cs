/*
 * Links the comment library held per tax period in LoadedLibraries to the grids and sheets on
 * screen. It creates template comments from a selected grid cell and keeps a comment's item ID in
 * line with the cell's registered address. It also pushes a chosen comment's selection back to its
 * grid or sheet, renames groups across stored comments, and blocks approval while comments remain
 * in a blocking state. The shared state is LoadedLibraries, CalculationStateSets,
 * AllowableAnchorTypes and the server-loaded template text lookup.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;


namespace RenveFen.Client.Helpers.Comments {
	public static partial class CommentsController {

		public static void RemoveManagerTab(int taxPeriodId, CommentManagerUI commentManager) { }

		public static void SyncSelectionToDocuments(int taxPeriodId, CommentItemDto item) {
			// SyncingToDocsInternal stays true only while the selection is pushed to the documents
			// below.
			SyncingToDocsInternal = true;
			if (item.TaxPeriodID > 0 && LoadedLibraries.ContainsKey(item.TaxPeriodID)) {
				if (item.SourceType == "Template") {
					LoadedLibraries[item.TaxPeriodID].SyncSelectionToGrid(item);
				}
				// Both checks run independently, so only SourceType "Template" or "Workbook"
				// causes a sync.
				if (item.SourceType == "Workbook") {
					LoadedLibraries[item.TaxPeriodID].SyncSelectionToSheet(item.ItemName);
				}
			}
			// An item with TaxPeriodID -101 has its selection routed to the grid of the library
			// for the taxPeriodId argument.
			if (item.TaxPeriodID == -101) {
				LoadedLibraries[taxPeriodId].SyncSelectionToGrid(item);
			}
			SyncingToDocsInternal = false;
		}

		public static void UpdateGroupName(int taxPeriodId, int groupId, string newName) {
			if (LoadedLibraries.ContainsKey(taxPeriodId)) {
				// Each comment in the group gets the new name and is saved one at a time. Nothing
				// changes when the tax period has no loaded library.
				foreach (var item in LoadedLibraries[taxPeriodId].commentItems) {
					if (item.CalculationGroupID == groupId) {
						item.GroupName = newName;
						SaveComment(item);
					}
				}
			}
		}

		public static CellAddressingUtils.CellAddressBox GetTriangleNames(DataGridViewCell uiCell) {
			var ctrl = uiCell.DataGridView as OneClickEditSpanningDataGridView;
			// Finds the tax period data that owns the grid, then that grid's link definition,
			// whose address table maps grid cells to named addresses.
			var taxPeriodId = GetTaxPeriodDataByGrid(ctrl).GetGridLinkDefByGrid(ctrl);
			if (taxPeriodId.addressTable == null) return null;
			var address = taxPeriodId.addressTable.GetCellAddressByGridCell(uiCell);
			return address;
		}

		public static void CheckCommentAddress(DataGridViewCell cell, CommentItemDto comment) {
			if (cell.Tag != null) {
				var tag = cell.Tag as CellTag;

				if (AllowableAnchorTypes.Contains(tag.CellType)) {
					var row = cell.DataGridView.Rows[cell.RowIndex].Tag;
					var address = GetTriangleNames(cell);
					if (address == null) {
						MessageBox.Show("Cell Address is not registered, this can be in error or by design.", "Can't create item.");
						return;
					}

					// The IDs are compared as strings. When they differ, RowKey must parse as an
					// Int32 to overwrite the comment's item ID.
					if (comment.CalculationItemID.ToString() != address.RowKey) {
						System.Console.WriteLine("Redirect Comment From CalcItemID" + comment.CalculationItemID.ToString() + " to " + address.RowKey);
						comment.CalculationItemID = Convert.ToInt32(address.RowKey);
					}
				}
			}
		}

		public static void AddTemplatedComment(int taxPeriodId, object calcOptions, string windowName, string windowType, string stateName, OneClickEditDataGridView grid) {
			if (taxPeriodId <= 0) {
				MessageBox.Show("The selected item does not allow validation comments.", "Can't create item.");
				return;
			}
			// Only the first selected cell is used as the comment anchor.
			var cell = grid.SelectedCells[0];
			if (cell.Tag != null) {
				var tag = cell.Tag as CellTag;

				// Only tagged cells whose type is in AllowableAnchorTypes can hold a comment.
				if (AllowableAnchorTypes.Contains(tag.CellType)) {
					var rowCell = grid.Rows[cell.RowIndex].Tag as Row;
					var comment = new EditComment();
					var address = GetTriangleNames(cell);
					if (address == null) {
						MessageBox.Show("Cell Address is not registered, this can be in error or by design.", "Can't create item.");
						return;
					}
					// For ProvSummary, the item name comes from the TagType of the row's first
					// cell rather than from the address table.
					if (windowName == "ProvSummary")
						address.ItemName = rowCell.Cells[0].TagType;
					comment.PrepareNewItemInfo(address.GroupName, address.ColumnName, address.ColumnGroup, address.ItemName, "", "Audit Comment", "Template", address.CellTypeName, address.Section);
					comment.ShowDialog();

					// Closing the dialog without OK creates nothing.
					if (comment.DialogResult != DialogResult.OK)
						return;

					var groupName = comment.GroupName;
					var itemName = comment.ItemName;
					var colName = comment.ColName;
					var colGrpName = comment.ColGrpName;
					var txtComment = comment.TextToPost;
					var cat = comment.Category;
					var arrStates = stateName;
					// A comment raised while the state is "Needs Adjustments" is stored with state
					// "New".
					if (stateName == "Needs Adjustments")
						arrStates = "New";
					// The cell's displayed value must parse as a decimal; it is kept as the
					// control value.
					var controlValue = decimal.Parse(cell.Value.ToString());
					var checkList = new List<CommentItemDto.CheckListItemDef>(comment.checkListData);
					var cellMetaData = address.CellMetaData;
					var rollsForward = comment.RollsForward;
					var section = comment.Section;
					string type = "";
					string groupTypeNameKey = "";
					if (address.ColumnKey != null) {
						type = address.ColumnKey;
					}
					if (address.ColumnGroupKey != null) {
						groupTypeNameKey = address.ColumnGroupKey;
					}

					var newItem = CommentsController.CreateNewComment(taxPeriodId, calcOptions, section, rowCell.CalculationGroup, groupName, (int?)rowCell.CalculationItem, (int?)tag.ItemID,
												itemName, cell.ColumnIndex, colName, type,
												colGrpName, groupTypeNameKey, controlValue, txtComment, cat, windowName, arrStates,
												windowType, cellMetaData, checkList, rollsForward, 0);

					CommentsController.SaveComment(newItem);
					// Registering the anchor and invalidating the cell lets the grid repaint it
					// with its new comment.
					LoadedLibraries[taxPeriodId].GetGridLinkDefByGrid(grid as OneClickEditSpanningDataGridView).addressTable.AddOrUpdateCommentAnchor(newItem);

					grid.InvalidateCell(cell);

				}
				// Any tagged cell ends up as the only selected cell, even when no comment was
				// made.
				cell.DataGridView.ClearSelection(); cell.Selected = true;
			}
		}

		public static void RenameItemOrGroup(OneClickEditSpanningDataGridView gridView, DataGridViewCell cell) {

			var taxPeriodData = GetTaxPeriodDataByGrid(gridView);
		}

		public static List<CommentItemDto> GetCommentsForWorkbook(int taxPeriodId) {

			var newList = new List<CommentItemDto>();
			if (LoadedLibraries.ContainsKey(taxPeriodId)) {
				foreach (var item in LoadedLibraries[taxPeriodId].commentItems) {
					// Filters on CalculationType, not SourceType. An unloaded tax period yields an
					// empty list.
					if (item.CalculationType == "Workbook") {
						newList.Add(item);
					}
				}
			}

			return newList;
		}

		public static bool AreAllItemsValidatedForState(int taxPeriodId, string stateName) {
			if (LoadedLibraries.ContainsKey(taxPeriodId)) {
				var result = true;
				// CalculationStateSets maps the requested state to the states that block it. The
				// first blocking state with any comment shows the warning and returns false, so
				// later states are not checked.
				foreach (var stateNameToCheck in CalculationStateSets[stateName]) {
					if (LoadedLibraries[taxPeriodId].commentItems.Any(x => x.CalculationState == stateNameToCheck)) {
						var notValidatedList = GetOutstandingItemsListNotValidatedForState(taxPeriodId, stateNameToCheck);
						XtraMessageBox.Show("There are outstanding User validations: ...\n\nPlease validate the following items:\n\n" + notValidatedList,
										"Cannot approve calculation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						result = false;
						break;
					}
				}
				return result;
			}
			// A tax period with no loaded library passes validation.
			return true;
		}

		public static string GetOutstandingItemsListNotValidatedForState(int taxPeriodId, string stateName) {
			var list = "";
			if (LoadedLibraries.ContainsKey(taxPeriodId)) {
				var tabGroups = new Dictionary<string, int>();
				// Counts comments in the given state per CalculationType, skipping DTCOB.
				foreach (var item in LoadedLibraries[taxPeriodId].commentItems.Where(x => x.CalculationState == stateName)) {
					if (item.CalculationType == "DTCOB")
						continue;
					if (!tabGroups.ContainsKey(item.CalculationType))
						tabGroups.Add(item.CalculationType, 0);
					tabGroups[item.CalculationType]++;
				}
				foreach (var keyValue in tabGroups) {
					var key = keyValue.Key;
					// Each type becomes one line. For example, two DDT items and one DISBS item
					// give the lines "Discl. DT: 2" and "Discl. IS: 1".
					if (list.Length > 0) list += "\n";
					if (key == "DISBS")
						key = "Discl. IS";
					if (key == "DDT")
						key = "Discl. DT";
					list += key + ": " + keyValue.Value;
				}
			}
			return list;
		}

		public static void LoadSystemTemplateCommentsTextLookup() {
			// Replaces the shared lookup with the server's list for all tax periods.
			SystemTemplateCommentsTextLookup = Utils.ServerPostCall<List<SystemTemplateInfoLookupDto>>("Comments/FetchSystemTemplateLookup", new Dictionary<string, object> {
				{"TaxPeriodID", "All" }
			});


		}

	}
}
