using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Helpers;
using RenveFen.Data.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using T = RenveFen.Tracer.Serilog.TracingTracer;
using Tr = RenveFen.Framework.Tracing.TraceControl;
using RenveFen.Helpers.Controllers;
using RenveFen.Helpers.GridView;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class ITLControl : MappableControl
	{
		/// <summary>
		/// This logger is static, so every instance of the control shares it.
		/// </summary>
		static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ITLControl));
		
		#region "Constructors"
		/// <summary>
		/// Constructor.
		/// </summary>
		public ITLControl()
		{
			// Every designer field stays null until this runs, so no member may touch them
			// earlier.
			InitializeComponent();
		}
		#endregion

		#region "Designer"

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip tsMain;
		private System.Windows.Forms.ToolStripDropDownButton btnGo;
		private System.Windows.Forms.ToolStripMenuItem ctcToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem combinedITLToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem glReconToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem incomeStatementToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupISToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupDTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupITLToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator tssGo;
		private System.Windows.Forms.ToolStripDropDownButton btnAdd;
		private System.Windows.Forms.ToolStripMenuItem btnAddTaxYear;
		private System.Windows.Forms.ToolStripSeparator tssAddTaxYear;
		private System.Windows.Forms.ToolStripMenuItem btnAddItem;
		private System.Windows.Forms.ToolStripDropDownButton btnDelete;
		private System.Windows.Forms.ToolStripMenuItem btnDeleteTaxYear;
		private System.Windows.Forms.ToolStripSeparator tssDeleteTaxYear;
		private System.Windows.Forms.ToolStripMenuItem btnDeleteItem;
		private System.Windows.Forms.ToolStripSplitButton btnPrint;
		private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSplitButton btnExport;
		private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator tssReview;
		private System.Windows.Forms.ToolStripButton btnReviewComment;
		private System.Windows.Forms.ToolStripSeparator tssState;
		private System.Windows.Forms.ToolStripLabel tslState;
		private System.Windows.Forms.ToolStripTextBox txtState;
		private System.Windows.Forms.ToolStripSeparator tssAccept;
		private System.Windows.Forms.ToolStripButton btnAccept;
		private System.Windows.Forms.ToolStripSeparator tssFC;
		private RenveFen.Helpers.Components.CheckedToolstripButton btnFC;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton btnShowMappings;
		/// <summary>
		/// The grid blocks adding and deleting rows directly. Its cell events drive editing and
		/// selection handling.
		/// </summary>
		private RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView dgvITL;
		private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rtlToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
		/// <summary>
		/// These four dock controls have no manager and a zero width or height, so they take up no
		/// layout space.
		/// </summary>
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;

		/// <summary>
		/// Builds the toolbar and grid. The Add and Delete drop-downs are created hidden, with
		/// their items and the review comment button disabled; nothing here turns them on. The
		/// final SetChildIndex calls leave the grid at index 0 and the toolbar at index 1. The
		/// toolbar is therefore docked to the top first, and the Fill grid takes the remaining 1076
		/// x 645 below it. If that order is swapped, the grid fills the whole control and the
		/// toolbar covers its first rows.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITLControl));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
			this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.combinedITLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.incomeStatementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deferredTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.groupITLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssGo = new System.Windows.Forms.ToolStripSeparator();
			this.btnAdd = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnAddTaxYear = new System.Windows.Forms.ToolStripMenuItem();
			this.tssAddTaxYear = new System.Windows.Forms.ToolStripSeparator();
			this.btnAddItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnDelete = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnDeleteTaxYear = new System.Windows.Forms.ToolStripMenuItem();
			this.tssDeleteTaxYear = new System.Windows.Forms.ToolStripSeparator();
			this.btnDeleteItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
			this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
			this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssReview = new System.Windows.Forms.ToolStripSeparator();
			this.btnReviewComment = new System.Windows.Forms.ToolStripButton();
			this.tssState = new System.Windows.Forms.ToolStripSeparator();
			this.tslState = new System.Windows.Forms.ToolStripLabel();
			this.txtState = new System.Windows.Forms.ToolStripTextBox();
			this.tssAccept = new System.Windows.Forms.ToolStripSeparator();
			this.btnAccept = new System.Windows.Forms.ToolStripButton();
			this.tssFC = new System.Windows.Forms.ToolStripSeparator();
			this.btnFC = new RenveFen.Helpers.Components.CheckedToolstripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
			this.dgvITL = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
			this.tsMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvITL)).BeginInit();
			this.SuspendLayout();
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Manager = null;
			this.barDockControlTop.Size = new System.Drawing.Size(1076, 0);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 670);
			this.barDockControlBottom.Manager = null;
			this.barDockControlBottom.Size = new System.Drawing.Size(1076, 0);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			this.barDockControlLeft.Manager = null;
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 670);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(1076, 0);
			this.barDockControlRight.Manager = null;
			this.barDockControlRight.Size = new System.Drawing.Size(0, 670);
			// 
			// tsMain
			// 
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.btnGo,
				this.tssGo,
				this.btnAdd,
				this.btnDelete,
				this.btnPrint,
				this.btnExport,
				this.tssReview,
				this.btnReviewComment,
				this.tssState,
				this.tslState,
				this.txtState,
				this.tssAccept,
				this.btnAccept,
				this.tssFC,
				this.btnFC,
				this.toolStripSeparator1,
				this.btnShowMappings});
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(1076, 25);
			this.tsMain.TabIndex = 0;
			this.tsMain.Text = "Main Menu";
			// 
			// btnGo
			// 
			this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.ctcToolStripMenuItem,
				this.dtcToolStripMenuItem,
				this.combinedITLToolStripMenuItem,
				this.royaltiesToolStripMenuItem,
				this.reconToolStripMenuItem,
				this.glReconToolStripMenuItem,
				this.disclosureToolStripMenuItem,
				this.groupToolStripMenuItem,
				this.journalToolStripMenuItem,
				this.trialBalanceToolStripMenuItem,
				this.workbookToolStripMenuItem});
			this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
			this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnGo.Name = "btnGo";
			this.btnGo.Size = new System.Drawing.Size(44, 22);
			this.btnGo.Text = "&Go...";
			this.btnGo.ToolTipText = "Navigate to related calculations";
			// 
			// ctcToolStripMenuItem
			// 
			this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
			this.ctcToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.ctcToolStripMenuItem.Text = "&CTC";
			this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
			// 
			// dtcToolStripMenuItem
			// 
			this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
			this.dtcToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.dtcToolStripMenuItem.Text = "&DTC";
			this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
			// 
			// combinedITLToolStripMenuItem
			// 
			this.combinedITLToolStripMenuItem.Name = "combinedITLToolStripMenuItem";
			this.combinedITLToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.combinedITLToolStripMenuItem.Text = "Combined ITL...";
			this.combinedITLToolStripMenuItem.Click += new System.EventHandler(this.combinedITLToolStripMenuItem_Click);
			// 
			// royaltiesToolStripMenuItem
			// 
			this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.rtcToolStripMenuItem,
				this.rtlToolStripMenuItem});
			this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
			this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.royaltiesToolStripMenuItem.Text = "Royalties";
			// 
			// rtcToolStripMenuItem
			// 
			this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
			this.rtcToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
			this.rtcToolStripMenuItem.Text = "RT&C";
			this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
			// 
			// rtlToolStripMenuItem
			// 
			this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
			this.rtlToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
			this.rtlToolStripMenuItem.Text = "RT&L";
			this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
			// 
			// reconToolStripMenuItem
			// 
			this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
			this.reconToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.reconToolStripMenuItem.Text = "&Recon";
			this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
			// 
			// glReconToolStripMenuItem
			// 
			this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
			this.glReconToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.glReconToolStripMenuItem.Text = "&GL Recon";
			this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
			// 
			// disclosureToolStripMenuItem
			// 
			this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.incomeStatementToolStripMenuItem,
				this.deferredTaxToolStripMenuItem});
			this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
			this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.disclosureToolStripMenuItem.Text = "Disc&losure";
			// 
			// incomeStatementToolStripMenuItem
			// 
			this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
			this.incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
			this.incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click);
			// 
			// deferredTaxToolStripMenuItem
			// 
			this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
			this.deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
			this.deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
			this.deferredTaxToolStripMenuItem.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem_Click);
			// 
			// groupToolStripMenuItem
			// 
			this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.groupISToolStripMenuItem,
				this.groupDTToolStripMenuItem,
				this.groupITLToolStripMenuItem});
			this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			this.groupToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.groupToolStripMenuItem.Text = "G&roup";
			// 
			// groupISToolStripMenuItem
			// 
			this.groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
			this.groupISToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.groupISToolStripMenuItem.Text = "&Income Statement";
			this.groupISToolStripMenuItem.Click += new System.EventHandler(this.groupISToolStripMenuItem_Click);
			// 
			// groupDTToolStripMenuItem
			// 
			this.groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
			this.groupDTToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.groupDTToolStripMenuItem.Text = "&Deferred Tax";
			this.groupDTToolStripMenuItem.Click += new System.EventHandler(this.groupDTToolStripMenuItem_Click);
			// 
			// groupITLToolStripMenuItem
			// 
			this.groupITLToolStripMenuItem.Name = "groupITLToolStripMenuItem";
			this.groupITLToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.groupITLToolStripMenuItem.Text = "Income Tax &Liability";
			this.groupITLToolStripMenuItem.Click += new System.EventHandler(this.groupITLToolStripMenuItem_Click);
			// 
			// journalToolStripMenuItem
			// 
			this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
			this.journalToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.journalToolStripMenuItem.Text = "&Journal";
			this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
			// 
			// trialBalanceToolStripMenuItem
			// 
			this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
			this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
			this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
			// 
			// workbookToolStripMenuItem
			// 
			this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
			this.workbookToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.workbookToolStripMenuItem.Text = "&Workbook";
			this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
			// 
			// tssGo
			// 
			this.tssGo.Name = "tssGo";
			this.tssGo.Size = new System.Drawing.Size(6, 25);
			// 
			// btnAdd
			// 
			this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.btnAddTaxYear,
				this.tssAddTaxYear,
				this.btnAddItem});
			this.btnAdd.Image = global::RenveFen.Properties.Resources.add;
			this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(29, 22);
			this.btnAdd.Text = "Add";
			this.btnAdd.Visible = false;
			// 
			// btnAddTaxYear
			// 
			this.btnAddTaxYear.Enabled = false;
			this.btnAddTaxYear.Name = "btnAddTaxYear";
			this.btnAddTaxYear.Size = new System.Drawing.Size(116, 22);
			this.btnAddTaxYear.Text = "Tax Year";
			this.btnAddTaxYear.Click += new System.EventHandler(this.btnAddTaxYear_Click);
			// 
			// tssAddTaxYear
			// 
			this.tssAddTaxYear.Name = "tssAddTaxYear";
			this.tssAddTaxYear.Size = new System.Drawing.Size(113, 6);
			// 
			// btnAddItem
			// 
			this.btnAddItem.Enabled = false;
			this.btnAddItem.Name = "btnAddItem";
			this.btnAddItem.Size = new System.Drawing.Size(116, 22);
			this.btnAddItem.Text = "Item...";
			this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnDelete.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.btnDeleteTaxYear,
				this.tssDeleteTaxYear,
				this.btnDeleteItem});
			this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
			this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(29, 22);
			this.btnDelete.Text = "Delete";
			this.btnDelete.Visible = false;
			// 
			// btnDeleteTaxYear
			// 
			this.btnDeleteTaxYear.Enabled = false;
			this.btnDeleteTaxYear.Name = "btnDeleteTaxYear";
			this.btnDeleteTaxYear.Size = new System.Drawing.Size(125, 22);
			this.btnDeleteTaxYear.Text = "Tax Year...";
			this.btnDeleteTaxYear.Click += new System.EventHandler(this.btnDeleteTaxYear_Click);
			// 
			// tssDeleteTaxYear
			// 
			this.tssDeleteTaxYear.Name = "tssDeleteTaxYear";
			this.tssDeleteTaxYear.Size = new System.Drawing.Size(122, 6);
			// 
			// btnDeleteItem
			// 
			this.btnDeleteItem.Enabled = false;
			this.btnDeleteItem.Name = "btnDeleteItem";
			this.btnDeleteItem.Size = new System.Drawing.Size(125, 22);
			this.btnDeleteItem.Text = "Item...";
			this.btnDeleteItem.Click += new System.EventHandler(this.btnDeleteItem_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.selectPrintCalculationsToolStripMenuItem});
			this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
			this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(57, 22);
			this.btnPrint.Text = "&Print...";
			this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
			// 
			// selectPrintCalculationsToolStripMenuItem
			// 
			this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
			this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
			this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
			// 
			// btnExport
			// 
			this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.selectCalculationsToolStripMenuItem});
			this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
			this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(66, 22);
			this.btnExport.Text = "Export...";
			this.btnExport.ToolTipText = "Export...";
			this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
			// 
			// selectCalculationsToolStripMenuItem
			// 
			this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
			this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
			this.selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
			this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
			// 
			// tssReview
			// 
			this.tssReview.Name = "tssReview";
			this.tssReview.Size = new System.Drawing.Size(6, 25);
			this.tssReview.Visible = false;
			// 
			// btnReviewComment
			// 
			this.btnReviewComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnReviewComment.Enabled = false;
			this.btnReviewComment.Image = global::RenveFen.Properties.Resources.comments;
			this.btnReviewComment.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnReviewComment.Name = "btnReviewComment";
			this.btnReviewComment.Size = new System.Drawing.Size(23, 22);
			this.btnReviewComment.Text = "Add Review Comment";
			this.btnReviewComment.Visible = false;
			this.btnReviewComment.Click += new System.EventHandler(this.btnReviewComment_Click);
			// 
			// tssState
			// 
			this.tssState.Name = "tssState";
			this.tssState.Size = new System.Drawing.Size(6, 25);
			// 
			// tslState
			// 
			this.tslState.Name = "tslState";
			this.tslState.Size = new System.Drawing.Size(108, 22);
			this.tslState.Text = "Calculation Status :";
			// 
			// txtState
			// 
			this.txtState.Name = "txtState";
			this.txtState.ReadOnly = true;
			this.txtState.Size = new System.Drawing.Size(100, 25);
			this.txtState.ToolTipText = "Calculation State";
			// 
			// tssAccept
			// 
			this.tssAccept.Name = "tssAccept";
			this.tssAccept.Size = new System.Drawing.Size(6, 25);
			// 
			// btnAccept
			// 
			this.btnAccept.Image = global::RenveFen.Properties.Resources.tick;
			this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(64, 22);
			this.btnAccept.Text = "Accept";
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// tssFC
			// 
			this.tssFC.Name = "tssFC";
			this.tssFC.Size = new System.Drawing.Size(6, 25);
			// 
			// btnFC
			// 
			this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
			this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnFC.Name = "btnFC";
			this.btnFC.Size = new System.Drawing.Size(134, 22);
			this.btnFC.Text = "Functional Currency";
			this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// btnShowMappings
			// 
			this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
			this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnShowMappings.Name = "btnShowMappings";
			this.btnShowMappings.Size = new System.Drawing.Size(131, 22);
			this.btnShowMappings.Text = "Workbook Mappings...";
			this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
			// 
			// dgvITL
			// 
			this.dgvITL.AddEditContextMenu = false;
			this.dgvITL.AllowUserToAddRows = false;
			this.dgvITL.AllowUserToDeleteRows = false;
			this.dgvITL.ColumnHeadersHeight = 15;
			this.dgvITL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvITL.DefaultCellStyle = dataGridViewCellStyle1;
			this.dgvITL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvITL.Location = new System.Drawing.Point(0, 25);
			this.dgvITL.Name = "dgvITL";
			this.dgvITL.RowHeadersWidth = 21;
			this.dgvITL.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dgvITL.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgvITL.Size = new System.Drawing.Size(1076, 645);
			this.dgvITL.TabIndex = 1;
			this.dgvITL.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvITL_CellClick);
			this.dgvITL.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvITL_CellDoubleClick);
			this.dgvITL.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvITL_CellValueChanged);
			this.dgvITL.CurrentCellChanged += new System.EventHandler(this.dgvITL_CurrentCellChanged);
			this.dgvITL.SelectionChanged += new System.EventHandler(this.dgvITL_SelectionChanged);
			// 
			// ITLControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgvITL);
			this.Controls.Add(this.tsMain);
			this.Name = "ITLControl";
			this.Size = new System.Drawing.Size(1076, 670);
			this.Controls.SetChildIndex(this.tsMain, 0);
			this.Controls.SetChildIndex(this.dgvITL, 0);
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvITL)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
    }
}
