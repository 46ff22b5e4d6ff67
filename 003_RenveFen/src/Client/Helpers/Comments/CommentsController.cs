/*
 * Keeps static registries, keyed by tax period id, that tie data grids to PeriodPoolDefinition
 * comment libraries and their CommentManagerUI windows. RegisterGrid is the entry point. It makes
 * sure a library exists for the period. For a grid not yet linked, it registers the grid, records
 * it per period and per host control, adds a "New Comment" context menu entry and hooks the grid's
 * events. The menu entry carries its grid in Tag so its click handler can find the library and
 * open a templated comment. RebindCalcOptions later finds that entry by name to show or hide it,
 * and pushes the new options to the period's open windows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using Serilog;
using DevExpress.XtraRichEdit;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.Utils.Frames;
using DevExpress.XtraBars.Docking;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraDialogs.Native;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.API.Native;
using DevExpress.XtraSpreadsheet.Commands;

using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Data.Grid;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.GridView;
using DevExpress.XtraEditors.Controls;



namespace RenveFen.Client.Helpers.Comments
{
	public static partial class CommentsController
	{
		private static bool _LoadedSystemTemplaceCodes;

		private static List<SystemTemplateColumnLookupDto> _ColumnCodeLookup;
		static CommentsController()
		{
		}

        /// <summary>
        /// One library per tax period id, created the first time CheckLibraryLoaded sees that id.
        /// </summary>
        public static readonly Dictionary<int, PeriodPoolDefinition> LoadedLibraries = new Dictionary<int, PeriodPoolDefinition>();
		/// <summary>
		/// Comment windows per period; RebindCalcOptions and the two layout methods walk these
		/// lists.
		/// </summary>
		public static readonly Dictionary<int, List<CommentManagerUI>> LoadedUIs = new Dictionary<int, List<CommentManagerUI>>();
		/// <summary>
		/// Holds the grid most recently registered for each period; each new registration
		/// overwrites the entry.
		/// </summary>
		public static Dictionary<int, OneClickEditSpanningDataGridView> ActiveUiGrid = new Dictionary<int, OneClickEditSpanningDataGridView>();
		/// <summary>
		/// Grids grouped by the control hosting them, appended in registration order, so one host
		/// can own several grids.
		/// </summary>
		public static Dictionary<Control, List<OneClickEditSpanningDataGridView>> HostTemplateControls = new Dictionary<Control, List<OneClickEditSpanningDataGridView>>();

		public static Dictionary<int, GridRegistationDef> ActiveUiGridType = new Dictionary<int, GridRegistationDef>();

		public static List<SystemTemplateInfoLookupDto> SystemTemplateCommentsTextLookup = new List<SystemTemplateInfoLookupDto>();
		public static Dictionary<string, string> TemplateGroupCodes = new Dictionary<string, string>();
		private static DockPanel CommentManagerFlyout;
		public static bool highlightingChange;

		private static bool AllowMultipleCommentWindows = false;
		private static CommentManagerUI commentManagerUIPlaceHolder;
		public static bool SyncingToDocsInternal;

		private static List<CellType> AllowableAnchorTypes = new List<CellType>
		{
			CellType.Header,
			CellType.InputCell
		};

		/// <summary>
		/// Filled by SetupStateSets; maps a calculation state to the list of states it covers.
		/// </summary>
		private static Dictionary<string, List<string>> CalculationStateSets = new Dictionary<string, List<string>>();
		public static Dictionary<int, string> UserNameLookup = new Dictionary<int, string>();

		/// <summary>
		/// Creates the library and subscribes its highlight events only on the first call for a
		/// period, so handlers are attached once per library; later calls refresh its comments
		/// instead.
		/// </summary>
		private static void CheckLibraryLoaded(int taxPeriodId, object calcOptions, string ScreenCode)
		{
			if (!LoadedLibraries.ContainsKey(taxPeriodId))
			{
				LoadedLibraries[taxPeriodId] = new PeriodPoolDefinition(taxPeriodId, calcOptions);
				LoadedLibraries[taxPeriodId].HighlightItemChange += CommentsController_HighlightItemChange;
				LoadedLibraries[taxPeriodId].HighlightSheetCellChange += CommentsController_HighlightSheetCellChange;
			}
			else
			{
				LoadedLibraries[taxPeriodId].RefreshPeriodComments();
			}
		}
		/// <summary>
		/// Returns an empty list when the grid is not linked to any library or GetTriangleNames
		/// yields null; otherwise it resolves the cell through the grid's registration address
		/// table and returns the comments attached there.
		/// </summary>
		public static List<CommentItemDto> GetCommentsForDataGridViewCell(DataGridViewCell cell)
		{
			PeriodPoolDefinition library = GetTaxPeriodDataByGrid(cell.DataGridView as OneClickEditSpanningDataGridView);
			if (!(library != null))
				return new List<CommentItemDto>();
			if (!(GetTriangleNames(cell) != null))
				return new List<CommentItemDto>();
			OneClickEditSpanningDataGridView grid = cell.DataGridView as OneClickEditSpanningDataGridView;
			return library.GetGridLinkDefByGrid(grid).addressTable.GetCellAddressByGridCell(cell).AttachedComments;
		}
		private static void CommentsController_HighlightSheetCellChange(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Does nothing for a period with no loaded library. For example, options with Editable
		/// false hide the "New Comment" entry on every linked grid, and each open window receives
		/// the options and re-evaluates its lock state.
		/// </summary>
		public static void RebindCalcOptions(int taxPeriodId, GeneralCalcOptions calcOptions)
		{
			if (LoadedLibraries.ContainsKey(taxPeriodId))
			{
				LoadedLibraries[taxPeriodId].CalculationOptions = calcOptions;
				foreach (var gridReg in LoadedLibraries[taxPeriodId].GridsLinked)
				{
					if ((calcOptions).Editable)
					{
						ToolStripMenuItem targetMenuItem = GetAddCommentMenuItem(gridReg.ScreenGrid);
						if (targetMenuItem != null)
						{
							targetMenuItem.Visible = true;
						}
					}
					else
					{
						ToolStripMenuItem targetMenuItem = GetAddCommentMenuItem(gridReg.ScreenGrid);
						if (targetMenuItem != null)
						{
							targetMenuItem.Visible = false;
						}
					}
				}
				
				if (LoadedUIs.ContainsKey(taxPeriodId))
				{
					foreach (var u in LoadedUIs[taxPeriodId])
					{
						u.CalcOptions = calcOptions;
						u.SetUILockedStatus();
					}
				}
			}
		}
		/// <summary>
		/// Scans only the top-level items of the grid's context menu for an item with this name,
		/// and returns null when none matches.
		/// </summary>
		private static ToolStripMenuItem GetAddCommentMenuItem(OneClickEditSpanningDataGridView fromGrid)
		{
			foreach (var item in fromGrid.ContextMenuStrip.Items)
			{
				if (item is ToolStripMenuItem tsTool)
				{
					if (tsTool.Name == "BWH_AddCommentShortcut")
					
					{
						return tsTool;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Each state maps to itself plus every earlier state in workflow order, e.g. "Reviewed"
		/// gives New, Review Requested, Reviewed; "Needs Adjustments" maps back to only "New".
		/// </summary>
		private static void SetupStateSets()
		{
			CalculationStateSets["New"] = new List<string>
			{
				"New"
			};
			CalculationStateSets["Review Requested"] = new List<string>
			{
				"New",
				"Review Requested"
			};
			CalculationStateSets["Reviewed"] = new List<string>
			{
				"New",
				"Review Requested",
				"Reviewed"
			};
			CalculationStateSets["Approval Requested"] = new List<string>
			{
				"New",
				"Review Requested",
				"Reviewed",
				"Approval Requested"
			};
			CalculationStateSets["Approved"] = new List<string>
			{
				"New",
				"Review Requested",
				"Reviewed",
				"Approval Requested",
				"Approved"
			};
			CalculationStateSets["Needs Adjustments"] = new List<string>
			{
				"New"
			};
		}
		private static void CommentsController_HighlightItemChange(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// The grid comes from the Tag set in RegisterGrid. The handler returns silently when no
		/// library owns the grid, and refuses with a message box when the state is "Approved".
		/// </summary>
		private static void _CommentItem_Click(object sender, EventArgs e)
		{
			OneClickEditSpanningDataGridView grid = (sender as ToolStripMenuItem).Tag as OneClickEditSpanningDataGridView;
			var taxData = GetTaxPeriodDataByGrid(grid);
			if (!(taxData != null))
				return;
			// The state lives on BaseCalcOptions, so both GeneralCalcOptions and CfcCalcOptions,
			// which RegisterGrid accepts, are read here.
			var calcOptions = (BaseCalcOptions) taxData.CalculationOptions;
			GridRegistationDef gridReg = taxData.GetGridLinkDefByGrid(grid);
			if (calcOptions.State == "Approved")
			{
				MessageBox.Show("Calculation is approved, no more items can be added", "Calculation Locked:");
				return;
			}
			
			AddTemplatedComment(taxData.TaxPeriodId, taxData.CalculationOptions, gridReg.WindowName, gridReg.TemplateType, (calcOptions).State, gridReg.ScreenGrid);
		}
		/// <summary>
		/// Reloads the saved layout in every window except the one passed in, so the others pick up
		/// the layout that window persisted.
		/// </summary>
		public static void UpdateCommentUILayouts(CommentManagerUI managerUI)
		{
			foreach (var period in LoadedUIs)
			{
				foreach (var libUI in period.Value)
				{
					if (libUI != managerUI)
					{
						libUI.LoadPersistantLayout();
					}
				}
			}
		}
		public static void DefaultCommentUILayouts()
		{
			foreach (var period in LoadedUIs)
			{
				foreach (var libUI in period.Value)
				{
					libUI.SetDefaultLayout();
				}
			}
		}
		public static void RegisterGrid(int taxPeriodId, object calcOptions, OneClickEditSpanningDataGridView grid, string windowName, string windowType, Grid gridData, Control hostControl)
		{
			CheckLibraryLoaded(taxPeriodId, calcOptions, windowName);
			
			// When the grid is already linked, this whole block is skipped, so a repeated call
			// adds no duplicate menu entries or event handlers; only the comment refresh in
			// CheckLibraryLoaded runs.
			if (!LoadedLibraries[taxPeriodId].GridsLinked.Any(delegate(GridRegistationDef g)
			{
				return g.ScreenGrid == grid;
			}))
			{
				// The cache reload and UI rebind run before the new grid is added to the library.
				LoadedLibraries[taxPeriodId].ReloadCache();
				RebindUIsForPeriod(taxPeriodId);
				Program.MainTCForm.RegisterCommentDocumentCount(taxPeriodId);
			
				// hostControl must be an XmlDataControl here, because the explicit cast throws
				// InvalidCastException for any other control type.
				LoadedLibraries[taxPeriodId].RegisterGrid(grid, windowName, windowType, gridData, (XmlDataControl)hostControl);
					ActiveUiGrid[taxPeriodId] = grid;
			
					if (!HostTemplateControls.ContainsKey(hostControl))
					{
						HostTemplateControls.Add(hostControl, new List<OneClickEditSpanningDataGridView>());
					}
					HostTemplateControls[hostControl].Add(grid);
			
					SetFocusedGrid(grid, hostControl);

					// This adds a separator, then a "RenveFen Comments" submenu holding the "New
					// Comment" entry, to the end of the grid's existing context menu.
					var commentTS = new ToolStripSeparator();
					grid.ContextMenuStrip.Items.Add( commentTS);

					var CommentBubble = new ToolStripMenuItem("RenveFen Comments");
					CommentBubble.Text = "RenveFen Comments";
					grid.ContextMenuStrip.Items.Add( CommentBubble);

					var addCommentsTSI = new ToolStripMenuItem("New Comment");
					// GetAddCommentMenuItem looks the entry up by this name, so renaming it stops
					// RebindCalcOptions from finding it.
					addCommentsTSI.Name = "BWH_AddCommentShortcut";
				addCommentsTSI.Click += _CommentItem_Click;
					CommentBubble.DropDownItems.Add( addCommentsTSI);
					// The click handler reads the grid back from this Tag.
					addCommentsTSI.Tag = grid;
					
					// Any options that are not CfcCalcOptions are read as GeneralCalcOptions. The
					// as-cast yields null for any other type, so reading Editable would then
					// throw.
					if(!(calcOptions is CfcCalcOptions))
                    {
						if(!(calcOptions as GeneralCalcOptions).Editable)
						{
							addCommentsTSI.Visible = false;
						}
                    }
                    else
                    {
						if (!(calcOptions as CfcCalcOptions).Editable)
						{
							addCommentsTSI.Visible = false;
						}
					}
					
				// These handlers are attached only on the grid's first registration, matching the
				// guard above.
				grid.SelectionChanged += Grid_SelectionChanged;
				grid.CellPainting += Grid_CellPainting;
				grid.CellValueChanged += Grid_CellValueChanged;
				grid.Disposed += Grid_Disposed;
				grid.GotFocus += Grid_GotFocus;
				
				grid.CellMouseEnter += Grid_CellMouseEnter;
			}
		}
	}
}
