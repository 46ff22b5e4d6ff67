using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars;
using Serilog;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Utilities;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	public partial class DTCControl : RenveFen.Client.UserControls.Base.MappableControl
	{
		#region CurrentSelection variables

		private Guid _currentLockID;

		public Guid CurrentLockID
		{
			get
			{
				return this._currentLockID;
			}
			set
			{
				this._currentLockID = value;
			}
		}

		private int _currentCompanyID;

		public int CurrentCompanyID
		{
			get
			{
				return this._currentCompanyID;
			}
			set
			{
				this._currentCompanyID = value;
			}
		}

		private int _currentTaxPeriodID;

		public int CurrentTaxPeriodID
		{
			get
			{
				return this._currentTaxPeriodID;
			}
			set
			{
				this._currentTaxPeriodID = value;
			}
		}

		protected override CalculationSelection CurrentCalculationType
		{
			get
			{
				return CalculationSelection.DTC;
			}
		}

		#endregion CurrentSelection variables

		#region data variables

		private RenveFen.Data.CalcOptions.DTCCalcOptions ThisCalcOptions;

		private Currency ThisLC;

		private Currency ThisFC;
		private bool _showFC;

		#endregion data variables

		private bool Editable;

		private readonly Color _savedButtonBgColour;

		private IContainer components;
		private OneClickEditSpanningDataGridView dgvDTC;
		private ToolStrip tsMain;
		private ToolStripDropDownButton btnGo;
		private ToolStripMenuItem ctcToolStripMenuItem;
		private ToolStripMenuItem itlToolStripMenuItem;
		private ToolStripMenuItem reconToolStripMenuItem;
		private ToolStripMenuItem glReconToolStripMenuItem;
		private ToolStripMenuItem disclosureToolStripMenuItem;
		private ToolStripMenuItem incomeStatementToolStripMenuItem;
		private ToolStripMenuItem deferredTaxToolStripMenuItem;
		private ToolStripMenuItem groupToolStripMenuItem;
		private ToolStripMenuItem groupISToolStripMenuItem;
		private ToolStripMenuItem groupDTToolStripMenuItem;
		private ToolStripMenuItem groupCTLToolStripMenuItem;
		private ToolStripMenuItem journalToolStripMenuItem;
		private ToolStripMenuItem workbookToolStripMenuItem;
		private ToolStripSeparator tssGo;
		private ToolStripButton btnAddNew;
		private ToolStripButton btnDelete;
		private ToolStripButton btnSwap;
		private ToolStripButton btnUp;
		private ToolStripButton btnDown;
		private CheckedToolstripButton btnNM;
		private ToolStripSeparator tssPrint;
		private ToolStripSplitButton btnPrint;
		private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
		private ToolStripSplitButton btnExport;
		private ToolStripMenuItem selectCalculationsToolStripMenuItem;
		private ToolStripSeparator tssReview;
		private ToolStripButton btnReviewComment;
		private ToolStripSeparator tssMapping;
		private ToolStripButton btnMapping;
		private ToolStripSeparator tssState;
		private ToolStripLabel tslState;
		private ToolStripTextBox txtState;
		private ToolStripSeparator tssRate;
		private ToolStripDropDownButton btnRate;
		private ToolStripMenuItem normalTaxRateToolStripMenuItem;
		private ToolStripMenuItem currentYearTaxRateToolStripMenuItem;
		private ToolStripButton btnStatus;
		private ToolStripSeparator tssAdjustment;
		private ToolStripDropDownButton btnAdjustment;
		private ToolStripMenuItem pyaToolStripMenuItem;
		private ToolStripMenuItem revaluationToolStripMenuItem;
		private ToolStripSeparator tssSplit;
		private ToolStripSeparator tssFCA;
		private ToolStripButton btnFCA;
		private CheckedToolstripButton btnFC;
		private ToolStripMenuItem royaltiesToolStripMenuItem;
		private ToolStripMenuItem rtcToolStripMenuItem;
		private ToolStripMenuItem rtlToolStripMenuItem;
		private ToolStripMenuItem trialBalanceToolStripMenuItem;
		private ToolStripMenuItem intercompanyToolStripMenuItem;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;

		public DTCControl()
		{
			InitializeComponent();
			this.CalculationType = "TP";
			this._savedButtonBgColour = this.btnMapping.BackColor;
			this.BindToDataGridView(this.dgvDTC);
		}

		private ToolStripMenuItem _mapItem;
		private ToolStripMenuItem _CommentItem;
		private ToolStripMenuItem _unmapItem;
		private ToolStripMenuItem _swapSign;
		private ToolStripMenuItem _setPercentage;
		private ToolStripMenuItem _rollback;
		private ToolStripMenuItem _viewAuditLog;

		private void CreateContextMenu()
		{
			this._mapItem = new ToolStripMenuItem("Map Workbook Cell...");
			this._mapItem.Click += MapItem_Click;

			this._unmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
			this._unmapItem.Click += UnmapItem_Click;

			this._swapSign = new ToolStripMenuItem("Swap Sign");
			this._swapSign.Click += SwapSign_Click;

			this._setPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
			this._setPercentage.Click += SetPercentage_Click;

			ToolStripSeparator linkSep = new ToolStripSeparator();

			this._rollback = new ToolStripMenuItem("Rollback Item...");
			this._rollback.Click += Rollback_Click;

			this._viewAuditLog = new ToolStripMenuItem("View item audit log...");
			this._viewAuditLog.Click += this._viewAuditLog_Click;

			// add to ContextMenuStrip
			this.dgvDTC.ContextMenuStrip.Items.Insert(0, this._rollback);
			this.dgvDTC.ContextMenuStrip.Items.Insert(0, linkSep);
			this.dgvDTC.ContextMenuStrip.Items.Insert(0, this._setPercentage);
			this.dgvDTC.ContextMenuStrip.Items.Insert(0, this._swapSign);
			this.dgvDTC.ContextMenuStrip.Items.Insert(0, this._unmapItem);
			this.dgvDTC.ContextMenuStrip.Items.Insert(0, this._mapItem);
			this.dgvDTC.ContextMenuStrip.Items.Add(this._viewAuditLog);

			// enable or disable on show
			this.dgvDTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
		}

		private void _viewAuditLog_Click(object sender, EventArgs e)
		{
			var search = new AuditLogSearchParameters(
				null,
				null,
				new List<string>() { "DTCItem" },
				null,
				new Dictionary<string, object>() { { "DTCItemId", (this.dgvDTC.CurrentCell.Tag as CellTag).ItemID } });

			var dialog = new AuditViewer(search);
			dialog.ShowDialog(this);
		}

		public override string Title => this.ThisCalcOptions.Title;

		protected override void OnLoad(EventArgs e)
		{
			try
			{
				base.OnLoad(e);

				LockInfo.LockID = this.CurrentLockID;
				LockInfo.CalculationType = nameof(RenveFen.Data.Company);
				LockInfo.ItemID = this.CurrentCompanyID;
				LockInfo.Screen = "DTC";

				this.DoRefresh();

				string gs = string.Empty;
				IEnumerable<string> cgids = this.ThisCompanyGroups.Select(g => g.ID.ToString());
				if (cgids.Any())
				{
					gs = cgids.Aggregate((a, b) => a + ',' + b);
				}

				this._identity = new Dictionary<string, string>()
				{
					{"GroupID", gs},
					{"CompanyID", this.CurrentCompanyID.ToString()},
					{"TaxPeriodID", this.CurrentTaxPeriodID.ToString()},
					{"Window", "DTC"},
				};

				this.CreateContextMenu();

				CommentsController.RegisterGrid(this.CalculationID, this.ThisCalcOptions, this.dgvDTC, "DTC", "Template", this.Grid, this);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		public override void DoRefresh()
		{
			this.LoadLists();
			this.PopulateGrid();
			base.DoRefresh();
		}

		public void ForceRecalculateAndRefresh()
		{
			this.LoadLists(forceRecalculate: true);
			this.PopulateGrid();
			base.DoRefresh();
		}
	}
}
