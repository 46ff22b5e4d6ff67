/*
 * Binds a list of mappable records to a master-detail grid, keeps its user layout saved and
 * restored, and colours cells and focus to flag problem rows. LinkDataToGrid binds Records, fits
 * the columns, saves that state as the default layout and then restores the user's saved layout.
 * Two flags, relinkingDataInProgress and UpdatingLayout, keep the layout and draw handlers idle
 * during binding and restores. Detail views are set up once, on first expansion, and a
 * double-click on a detail row navigates to the mapped calculation cell and draws a link to it.
 * BlendUnsaved and BlendToBeDeleted add records from CurrentMapDataBlock to Records, skipping any
 * whose Identifier is already there.
 */
using DevExpress.XtraBars;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking.Helpers;
using DevExpress.XtraBars.Docking.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Client.Properties;
using RenveFen.Client.Helpers;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils.Win;
using DevExpress.DataAccess.EntityFramework;
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using DevExpress.Spreadsheet;
using RenveFen.Client.Helpers.UserLayoutPersistance;
using RenveFen.Client.UserControls;
using System.ComponentModel.Design;
using DevExpress.XtraGrid.Views.Card;
using static RenveFen.Client.Helpers.CalculationMappingManager;

using RenveFen.Framework;

namespace RenveFen.Client.Forms.Dialogs.Calculations;

public partial class MappingSelector : XtraUserControl
{
	/// <summary>
	/// Restores the user's layout with UpdatingLayout set, so GridView_LayoutWasChanged does not
	/// save the layout back while it is being applied; the finally clears the flag even if the
	/// restore throws.
	/// </summary>
	public void LoadPersistantLayout()
	{
		try
		{
			UpdatingLayout = true;
			try
			{
				DevXLayoutUtils.RestoreRenveFenLayout(gridView1, LayoutSaveKey);
			}
			finally
			{
				UpdatingLayout = false;
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	/// <summary>
	/// Works like LoadPersistantLayout but reads DefaultLayoutSaveKey, the snapshot that
	/// LinkDataToGrid takes after best-fitting the columns.
	/// </summary>
	public void SetDefaultLayout()
	{
		try
		{
			UpdatingLayout = true;
			try
			{
				DevXLayoutUtils.RestoreRenveFenLayout(gridView1, DefaultLayoutSaveKey);
			}
			finally
			{
				UpdatingLayout = false;
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void GridView_LayoutWasChanged(object sender, EventArgs e)
	{
		try
		{
			// Only user-driven changes are saved; nothing is saved during relinking or a restore,
			// and setting UpdatingLayout around the save stops the save from re-entering this
			// handler.
			if (!relinkingDataInProgress && !UpdatingLayout)
			{
				UpdatingLayout = true;
				DevXLayoutUtils.SaveRenveFenLayout(gridView1, LayoutSaveKey);
				UpdatingLayout = false;
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void GridView1_MasterRowGetRelationDisplayCaption(object sender, MasterRowGetRelationNameEventArgs e)
	{
		try
		{
			// An empty name leaves the detail tab caption blank.
			e.RelationName = "";
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void GridView1_MasterRowExpanded(object sender, CustomMasterRowEventArgs e)
	{
		GridView childView;
		try
		{
			// Gets the detail view for whichever relation is currently visible under the expanded
			// row.
			childView = gridView1.GetDetailView(e.RowHandle, (sender as GridView).GetVisibleDetailRelationIndex(e.RowHandle)) as GridView;
			List<GridView> childrenInitialised = ChildrenInitialised;
			// ChildrenInitialised remembers detail views that are already set up, so expanding a
			// row again does not subscribe Child_RowCellClick a second time, which would run
			// navigation twice per double-click.
			if (!childrenInitialised.Contains(childView))
			{
				childView.OptionsView.ShowViewCaption = false;
				childView.AutoFillColumn = childView.Columns[0];
				childView.OptionsBehavior.Editable = false;
				childView.RowCellClick += Child_RowCellClick;
				ChildrenInitialised.Add(childView);
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void Child_RowCellClick(object sender, RowCellClickEventArgs e)
	{
		try
		{
			// Only double-clicks navigate, but e.Handled is set for every click, so single clicks
			// in a detail view also skip default handling.
			if (e.Clicks == 2)
			{
				// Detail rows are MappingEndpointRecord objects, and their mapInfo supplies the
				// item type tag and ID of the target cell.
				var map = ((sender as GridView).GetRow((e).RowHandle) as MappingEndpointRecord);
				NavigateToCalculationCell(SelectHelper.DecodeTag(map.mapInfo.ItemType), map.mapInfo.ItemID, CurrentMapDataBlock, LinkedWindowLockInfo);

				var activetorioso = ((ProgramMainTCForm.tvMain.ActiveDocument.Control) as RenveFen.Client.UserControls.Base.RefreshControl);

				var id = CalculationMappingManager.CurrentCalculationID;
				// Any failure while showing the cell or drawing the link is swallowed, so a
				// completed navigation is not undone by a painting error.
				try
				{
					activetorioso.EnsureSelectedTemplateCellIsVisible();
					MappingUIPainter.AddCalcLink(activetorioso.ParentGrid.SelectedCells[0], e.RowHandle, RootGridControll, Color.LightBlue, 1);
				}
				catch
				{
					{ }
				}
			}
			e.Handled = true;
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void GridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
	{
		try
		{
			if (relinkingDataInProgress)
			{
				return;
			}
			// The whole row's LookupKey is read here; a null value keeps the default colour.
			if (e.Column.FieldName == "LookupKey" && gridView1.GetRowCellValue((e).RowHandle, "LookupKey")?.ToString().Contains("[NotFound]") == true)
			{
				e.Appearance.ForeColor = Color.Red;
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void GridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
	{
		try
		{
			// A negative handle means no data row is focused, so the default colours return and
			// SetSelectedCell is skipped.
			if (e.FocusedRowHandle < 0)
			{
				SetDefaultFocusColours();
				return;
			}
			object rowCellValue = gridView1.GetRowCellValue(e.FocusedRowHandle, "IsInvalid");
			if (rowCellValue != null)
			{
				// A row whose IsInvalid value is "Yes" gets IndianRed tinted by 1.5 with white
				// text, on both the focused row and the focused cell.
				if (rowCellValue.ToString() == "Yes")
				{
					gridView1.Appearance.FocusedRow.BackColor = GraphicsHelpers.TintColour(Color.IndianRed, 1.5f);
					gridView1.Appearance.FocusedRow.ForeColor = Color.White;
					gridView1.Appearance.FocusedCell.BackColor = GraphicsHelpers.TintColour(Color.IndianRed, 1.5f);
					gridView1.Appearance.FocusedCell.ForeColor = Color.White;
				}
				else
				{
					SetDefaultFocusColours();
				}
			}
			else
			{
				SetDefaultFocusColours();
			}
			// While isNavToNewRec is set, focus changes do not move the selected cell.
			if (!isNavToNewRec)
			{
				SetSelectedCell();
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void SetDefaultFocusColours()
	{
		try
		{
			gridView1.Appearance.FocusedRow.BackColor = DefaultRowFocusBackground;
			gridView1.Appearance.FocusedRow.ForeColor = DefaultRowFocusForeground;
			gridView1.Appearance.FocusedCell.BackColor = DefaultCellFocusBackground;
			gridView1.Appearance.FocusedCell.ForeColor = DefaultCellFocusForeground;
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void GridView1_RowCellClick(object sender, RowCellClickEventArgs e)
	{
		try
		{ }
		catch (Exception exception)
		{
				throw;
		}
	}

	private void BlendUnsaved()
	{
		try
		{
			// An unsaved record is added only when no record in Records has the same Identifier,
			// so entries already in Records are kept as they are.
			foreach (MappableRecord record in CurrentMapDataBlock.UnsavedRecords)
			{
				if (!Records.Any((MappableRecord r) => r.Identifier == record.Identifier))
				{
					Records.Add(record);
				}
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void BlendToBeDeleted()
	{
		try
		{
			// Uses the same Identifier check as BlendUnsaved, applied to records marked for
			// deletion.
			foreach (MappableRecord record in CurrentMapDataBlock.MarkedForDelete)
			{
				if (!Records.Any((MappableRecord r) => r.Identifier == record.Identifier))
				{
					Records.Add(record);
				}
			}
		}
		catch (Exception exception)
		{
				throw;
		}
	}

	private void LinkDataToGrid()
	{
		try
		{
			// Guards against re-entry; while the flag is set, CustomDrawCell and layout saving
			// also do nothing.
			if (relinkingDataInProgress)
			{
				return;
			}
			relinkingDataInProgress = true;
			((Control)RootGridControll).SuspendLayout();
			RootGridControll.DataSource = Records;
			RootGridControll.ForceInitialize();
			// gridColumn1 can be edited only when a linked workbook control exists.
			if (LinkedWorkbookControl == null)
			{
				gridColumn1.OptionsColumn.ReadOnly = true;
			}
			else
			{
				gridColumn1.OptionsColumn.ReadOnly = false;
			}
			gridView1.ExpandAllGroups();
			gridView1.ChildGridLevelName = "";
			((Control)RootGridControll).ResumeLayout();
			gridColumn1.BestFit();
			gridColumn2.BestFit();
			gridColumn3.BestFit();
			gridColumn4.BestFit();
			gridColumn5.BestFit();
			gridColumn6.BestFit();
			gridColumn7.BestFit();
			gridColumn8.BestFit();
			// The best-fit widths are saved as the default layout before the user layout is laid
			// over them, so SetDefaultLayout returns to this fitted state; the flag is still set
			// here, so the restore triggers no save.
			DevXLayoutUtils.SaveRenveFenLayout(gridView1, DefaultLayoutSaveKey);
			LoadPersistantLayout();
			relinkingDataInProgress = false;
		}
		catch (Exception exception)
		{
				throw;
		}
	}
}
