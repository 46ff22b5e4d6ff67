/*
 * Shows one provisional header's summary grid for one company and wires it to mapping, audit-log
 * and comment features. CurrentCompanyID and CurrentProvHeaderID must be set before the control
 * loads, because OnLoad copies them into CalculationID and LockInfo. OnLoad then refreshes the
 * data and grid, adds the mapping menu items and registers the grid for comments. CanBringToFront
 * reports whether a window request names this same provisional header.
 */
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Autocode;
using RenveFen.Data.Calculations;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.Group;
using RenveFen.Data.DTO.ProvHeader;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Extensions;
using RenveFen.Forms.Helpers;
using RenveFen.Forms.Helpers.Comments;
using RenveFen.Forms.Helpers.Files;
using RenveFen.Forms.Helpers.Prints;
using RenveFen.Forms.Helpers.Saving;
using RenveFen.Forms.Helpers.Validation;
using RenveFen.Helpers.Calculations;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Comments.Components;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.Extensions;
using RenveFen.Helpers.FormattingProvider.Excel;
using RenveFen.Helpers.GridView;
using RenveFen.Logic.Factory;
using RenveFen.Tracer;
using RenveFen.Tracer.MSF;
using RenveFen.Tracer.Serilog.Extensions;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Calculations.Provisional
{
	public partial class SummaryControl : MappableControl
	{
		#region Fields
		/// <summary>
		/// Read only in OnLoad, so a value assigned after the control has loaded does not change
		/// the lock or the calculation ID.
		/// </summary>
		private int _CurrentCompanyID;
		private int _CurrentProvHeaderID;
		private GeneralCalcOptions ThisCalcOptions;
		private Currency ThisLC;
		private Currency ThisFC;
		private ProvHeader ThisProvHeader;
		private List<ProvHeader> ThisProvHeaderClones;
		private Dictionary<int, List<ProvHeaderValue>> ThisProvHeaderCloneValues;
		private ProvTaxPeriod ThisProvTaxPeriod;
		private ProvTaxYear ThisProvTaxYear;
		private TaskHeader ThisTaskHeader;
		private TaskMessage ThisTaskMessage;
		#endregion

		#region Designer Fields
		private IContainer components;
		private ToolStrip tsMain;
		private ToolStripDropDownButton btnGo;
		private ToolStripMenuItem workbookToolStripMenuItem;
		private ToolStripSeparator tssGo;
		private ToolStripButton btnAddNew;
		private ToolStripButton btnDelete;
		private ToolStripSplitButton btnPrint;
		private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
		private ToolStripSplitButton btnExport;
		private ToolStripMenuItem selectCalculationsToolStripMenuItem;
		private ToolStripSeparator tssPrepare;
		private ToolStripButton btnSubmitReview;
		private ToolStripSeparator tssApprove;
		private ToolStripButton btnReviewed;
		private ToolStripButton btnApprove;
		private ToolStripButton btnReject;
		private ToolStripSeparator tssState;
		private ToolStripLabel tslState;
		private ToolStripTextBox txtState;
		private ToolStripSeparator tssFC;
		private CheckedToolstripButton btnFC;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton btnShowMappings;
		private OneClickEditSpanningDataGridView dgvProvHeader;
		private ToolStripMenuItem royaltiesToolStripMenuItem;
		private ToolStripMenuItem rtcToolStripMenuItem;
		private ToolStripMenuItem trialBalanceToolStripMenuItem;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private ToolStripButton btnSubmitApproval;
		#endregion

		#region Properties
		public int CurrentCompanyID
		{
			get
			{
				return _CurrentCompanyID;
			}

			set
			{
				_CurrentCompanyID = value;
			}
		}

		public int CurrentProvHeaderID
		{
			get
			{
				return _CurrentProvHeaderID;
			}

			set
			{
				_CurrentProvHeaderID = value;
			}
		}

		protected override CalculationSelection CurrentCalculationType
		{
			get
			{
				return CalculationSelection.Provisional;
			}
		}

		#endregion

		#region Constructors
		public SummaryControl()
		{
			try
			{
				InitializeComponent();
				CalculationType = "PH";
				// Binds the grid to the base class as soon as the designer has created it, before
				// any data is loaded.
				base.BindToDataGridView(dgvProvHeader);
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		#endregion

		#region Mapping
		private bool _showFC = false;
		private bool Editable = false;

		private ToolStripMenuItem _MapItem;
		private ToolStripMenuItem _UnmapItem;
		private ToolStripMenuItem _SwapSign;
		private ToolStripMenuItem _SetPercentage;
		private ToolStripMenuItem _viewAuditLog;

		/// <summary>
		/// Inserting each item at index 0 in reverse leaves Map, Un-map, Swap Sign and Set
		/// Percentage at the top in that order, with the audit-log item appended at the bottom.
		/// Each call adds another set of items and handlers, so OnLoad calls it once.
		/// </summary>
		private void CreateMappingMenu()
		{
			try
			{
				// Menu Items.
				_MapItem = new ToolStripMenuItem("Map Workbook Cell...");
				_MapItem.Click += MapItem_Click;
				_UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
				_UnmapItem.Click += UnmapItem_Click;
				_SwapSign = new ToolStripMenuItem("Swap Sign");
				_SwapSign.Click += SwapSign_Click;
				_SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
				_SetPercentage.Click += SetPercentage_Click;
				_viewAuditLog = new ToolStripMenuItem("View item audit log...");
				_viewAuditLog.Click += _viewAuditLog_Click;

				// Context Menu Strip
				dgvProvHeader.ContextMenuStrip.Items.Insert(0, _SetPercentage);
				dgvProvHeader.ContextMenuStrip.Items.Insert(0, _SwapSign);
				dgvProvHeader.ContextMenuStrip.Items.Insert(0, _UnmapItem);
				dgvProvHeader.ContextMenuStrip.Items.Insert(0, _MapItem);
				dgvProvHeader.ContextMenuStrip.Items.Add(_viewAuditLog);
				dgvProvHeader.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
			}
			catch (Exception)
			{

				throw;
			}
		}

		private void _viewAuditLog_Click(object sender, EventArgs e)
		{
			try
			{
				// Requires the current cell to carry a CellTag. Its ItemID selects which item's
				// audit entries are shown.
				var cell = dgvProvHeader.CurrentCell.Tag as CellTag;
				var itemId = cell.ItemID;
				// Filters the log to the CTCItem entity whose CTCItemId equals the cell's item ID.
				var parameters = new AuditLogSearchParameters(null, null, new List<string> { nameof(CTCItem) }, null, new Dictionary<string, object> { { nameof(CTCItem.CTCItemId), itemId } });
				var dialog = new AuditViewer(parameters);
				dialog.ShowDialog(this);
			}
			catch (Exception ex)
			{

				throw;
			}
		}
		#endregion

		#region Methods
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				// Runs the base load first, so the base class is set up before this control's
				// calculation and lock settings are applied.
				base.OnLoad(e);

				// Set Common Properties of Calcs
				CalculationID = CurrentProvHeaderID;
				// The lock is taken at company level, keyed by the company ID, not by the
				// provisional header.
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = (long)CurrentCompanyID;
				LockInfo.Screen = "PSum";

				// Load
				DoRefresh();

				//Create the mapping menu.
				CreateMappingMenu();

				var groupIdList = string.Empty;
				var lsGroupId = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
				// Aggregate without a seed throws on an empty sequence, so the list is joined only
				// when it has items. For example, group IDs 3, 7 and 12 give "3,7,12", and no
				// groups leaves an empty string.
				if (lsGroupId.Count > 0)
				{
					groupIdList = lsGroupId.Aggregate((a, b) => a + "," + b);
				}

				// Identifies this window by its groups, its provisional header and a window name.
				_identity = new Dictionary<string, string>() { { "GroupID", groupIdList }, { "ProvHeaderID", CurrentProvHeaderID.ToString() }, { "Window", "ProvSummary" } };

				//Comments
				CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvProvHeader, CurrentCalculationType.ToString(), "Template", Grid, this);
			}
			catch (Exception ex)
			{
				// A failure at any step is reported instead of thrown. The control stays open with
				// whichever steps finished before the failure.
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		public override string Title
		{
			get
			{
				// Reads ThisCalcOptions, so it depends on data having been loaded first.
				return ThisCalcOptions.Title;
			}
		}

		/// <summary>
		/// Loading must come before populating, because the grid is filled from the freshly loaded
		/// data. The base refresh runs last.
		/// </summary>
		public override void DoRefresh()
		{
			// Load from the database
			LoadData();

			// Populate the users interface
			PopulateGrid();

			base.DoRefresh();
		}

		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
			if (base.CanBringToFront(matchList))
				return true;
			else if (matchList == null)
				return false;
			else
			{
				try
				{
					// Compares the header ID as text. For example, {"RequestedWindowType":
					// "ProvSummary", "ProvHeaderID": "42"} matches when CurrentProvHeaderID is 42,
					// but "042" does not match.
					if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "ProvSummary" &&
						matchList.ContainsKey("ProvHeaderID") && matchList["ProvHeaderID"] == CurrentProvHeaderID.ToString())
						return true;
				}
				catch (Exception ex)
				{
					// Any exception is reported, and the method then falls through to return
					// false.
					Program.HandleError(ex, Program.Severity.Medium);
				}

				return false;
			}
		}
		#endregion
	}
}
