using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.WinExplorer.ViewInfo;
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.UserLayoutPersistance;
using RenveFen.Utilities;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
	public partial class MappingSelector : XtraUserControl
	{
		#region Initialization & Loading Methods:

		private void gridView1_RowClick(object sender, RowClickEventArgs e)
		{
			try
			{
				if (SelectedCell == null)
				{
					SetSelectedCell();
				}

				// The cast assumes DevExpress raises RowClickEventArgs as mouse event args, which
				// gives access to the click count.
				var mouseArgs = (MouseEventArgs)e;

				if (mouseArgs.Clicks == 2)
				{

					//Need to re-grab as the change to the selected CELL will trigger a reload of the data source:
					SetSelectedCell();
					NavigateToSelectedCell(e.RowHandle, 2);
				}

				e.Handled = true;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void MappingSelector_EnabledChanged(object sender, EventArgs e)
		{
			try
			{
				if (Enabled == false)
				{
					LockedPicture.Visible = true;
					// The overlay is brought to the front and repainted at once, so it covers the
					// grid while the control is disabled.
					LockedPicture.BringToFront();
					LockedPicture.Invalidate();
					LockedPicture.Refresh();
					barUserControlHeader.Caption = "(No mapping options)";
				}
				else
				{
					LockedPicture.Visible = false;
					LockedPicture.SendToBack();
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#endregion

		#region Instance Methods:

		public void InvokeInvalidated()
		{
			try
			{
				gridView1.RefreshData();
				gridView1.Invalidate();
				Invalidate();
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void btnDeleteMapping_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				var WBIsInvalid = false;

				if (LinkedWorkbookControl == null)
				{
					WBIsInvalid = true;
				}
				else if (LinkedWorkbookControl.IsDisposed)
				{
					WBIsInvalid = true;
				}

				var PrevSelectedCell = SelectedCell; 
				var PositionInGrid = gridView1.FocusedRowHandle; 
				
				if (WBIsInvalid)
				{
					//Reopen the current workbook, rebind everything, and then select the last selected row: 
					OpenWorkbook("");
					// The focused row and selected cell are restored after the reopen, because
					// rebinding resets the grid position.
					gridView1.FocusedRowHandle = PositionInGrid; 
					SelectedCell = PrevSelectedCell;
				}
				
				// Always re-read from the data block, because OpenWorkbook may have replaced the
				// control that the local field still points to.
				LinkedWorkbookControl = CurrentMapDataBlock.LinkedWorkbookControl;

				//Check again:
				if (LinkedWorkbookControl != null) 
				{
					if (SelectedCell != null)
					{
						SpreadsheetGear.IRange SelWBCellRange = null;

						// If the cell can no longer be located on the worksheet, the range stays
						// null, and that selects the branch for missing items below.
						try
						{
							SelWBCellRange = SelectWorkbookCellByThisSelectedCell();
						}
						catch (Exception exception)
						{
							//Do nothing
						}

						// Both lookups are keyed on the selected cell's ID, so they must run after
						// any reopen above has restored SelectedCell.
						var SelRecord = CurrentMapDataBlock.GetRecordByMapCellID(SelectedCell.ID);

						CalculationMappingManager.MappableRecord SelMappableRecord = Records.FirstOrDefault(x => x.MapSheetRowID == SelectedCell.ID);

						// A missing cell is only handled here when it is a lookup. For any other
						// cell type nothing is changed, and only the SelectedCellChanged event is
						// raised.
						if (SelWBCellRange == null) // The user wants to delete an item that no longer exists on the worksheet
						{
							#region RenveFen Cells have been marked for deletion for items that don't exist on the worksheet anymore:

							if (SelectedCell.IsLookup)
							{
								// Deleting an item that is already flagged acts as a toggle: the
								// flag is cleared in both the workbook document and the data
								// block, so the two stay in step.
								if (CurrentMapDataBlock.MarkedForDelete.Contains(SelRecord))
								{
									WorkbookUtils.ClearMappingDeleteFlag(
										LinkedWorkbookControl.GetWorkbookDocument(),
										SelectedCell.ID);
									CurrentMapDataBlock.ClearDeleteFlag(SelectedCell.ID);
								}
								else
								{
									var MSettingsForm =
										new RenveFen.Client.Forms.Base.Dialogs.WorkBookMappingsEditor(
											LinkedWorkbookControl, SelectedCell.SheetLocation,
											WorkbookUtils.RenveFenWorksheetCellTypes.Mapping,
											CalculationMappingManager.CurrentCalculationID);
									MSettingsForm.SetHiddenLookupToDelete(SelectedCell.ID);

									// On cancel the method returns early, so neither the UI
									// refresh nor SelectedCellChanged happens.
									if (MSettingsForm.ShowDialog(this) == DialogResult.Cancel)
									{
										return;
									}
									else
									{
										// The grid record may not exist, so only the flag and icon
										// shown in the grid are updated here.
										if (SelMappableRecord != null)
										{
											SelMappableRecord.FlaggedForDeletion = true;
											SelMappableRecord.Icon =
												Helpers.WBHighlights.RenveFenCellGFX.RenveFenCellToBeDeleted;
										}
									}
								}

								CalculationMappingManager.InvalidateCurrentUI();
								LinkedWorkbookControl.AddNewHighlights();
							}

							#endregion
						}
						else //The user wants to delete an item that exists in the worksheet and is mapped, or is unmapped but highlighted for deletion via the editor. 
						{
							if (CurrentMapDataBlock.MarkedForDelete.Contains(SelRecord))
							{
								WorkbookUtils.ClearMappingDeleteFlag(LinkedWorkbookControl.GetWorkbookDocument(),
									SelectedCell.ID);
								CurrentMapDataBlock.ClearDeleteFlag(SelectedCell.ID);

								CalculationMappingManager.InvalidateCurrentUI();
								LinkedWorkbookControl.AddNewHighlights();
							}
							else // Display a confirmation dialog: ( If the current cell is an unmapped Overridable cell, this just clears out RenveFen highlights within the currently selected cell range area.)
							{
								var RecordDeleted = LinkedWorkbookControl.RemoveRenveFenSensitiveCells(
									SelWBCellRange, WorkbookUtils.RenveFenWorksheetCellTypes.Mapping);

								if (RecordDeleted) //They clicked "yes"
								{
									if (SelMappableRecord != null) //Note: This could be null if they delete an unmapped lookup previously highlighted for mapping, as there is no need to create a "shadow unmapped record thats flagged for deletion at save time"
									{
										SelMappableRecord.FlaggedForDeletion = true;
										SelMappableRecord.Icon = Helpers.WBHighlights.RenveFenCellGFX.RenveFenCellToBeDeleted;
									}
								}

								//In all cases the UI is refreshed:
								CalculationMappingManager.InvalidateCurrentUI();
							}
						}
					}

					
					SelectedCellChanged?.Invoke(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void barButtonResetLayout_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				DevXLayoutUtils.RestoreRenveFenLayout(gridView1, DefaultLayoutSaveKey);
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void barButtonFind_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// Acts as a toggle, so each click of the same button either shows or hides the
				// find panel.
				if (((ColumnView)gridView1).IsFindPanelVisible)
				{
					((ColumnView)gridView1).HideFindPanel();
				}
				else
				{
					((ColumnView)gridView1).ShowFindPanel();
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public void SetHeaderText(string text)
		{
			try
			{
				var BracketStartIdx = text.IndexOf('[');
				var BracketEndIdx = text.IndexOf(']');

				try
				{
					if (BracketStartIdx > -1)
					{
						// The text between the first '[' and the first ']' becomes the caption.
						// For example, "Calc [Sheet1!A1]" gives "Sheet1!A1". If there is no ']',
						// the length is negative and Substring throws. The finally block still
						// sets the original text as the caption before the exception propagates.
						text = text.Substring(BracketStartIdx + 1, BracketEndIdx - BracketStartIdx - 1);
					}
				}
				finally
				{
					barUserControlHeader.Caption = text;

					// Matching on the caption text shows the overlay even while the control is
					// enabled. Nothing here hides it again.
					if (text.Contains("No mapping options"))
					{
						LockedPicture.Visible = true;
						LockedPicture.BringToFront();
						LockedPicture.Invalidate();
						LockedPicture.Refresh();
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void buildNoOptionsMessage()
		{
			try
			{
				var MessageArea = new System.Windows.Forms.Label();
				// The label fills the overlay and carries no name. Each call adds another label.
				MessageArea.Parent = LockedPicture;
				MessageArea.AutoSize = false;
				MessageArea.Dock = DockStyle.Fill;
				MessageArea.Text = "No Calculation Selected";
				MessageArea.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
