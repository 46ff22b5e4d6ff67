using System;
using System.Diagnostics;
namespace RenveFen.UserControls.Calculations.Standard
{
    partial class DISBSControl
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DISBSControl));

        #region Component Designer generated code
	
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
        { 
	        var traceConfig = new[] { Tuple.Create("traceLevel", "5") };
	        long methodStopWatch = 0;
	        if (logger.ShouldTrace("InitializeComponent()", traceConfig, null, null))
	        {
	        logger.TraceEnter("InitializeComponent()", traceConfig, null, null);
	        methodStopWatch = Stopwatch.GetTimestamp();
	        }
	        try
	        {
	        components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DISBSControl));
			var dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			tsMain = new System.Windows.Forms.ToolStrip();
			btnGo = new System.Windows.Forms.ToolStripDropDownButton();
			ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			deferredTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			groupISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			groupDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			groupITLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			tssGo = new System.Windows.Forms.ToolStripSeparator();
			btnAddNew = new System.Windows.Forms.ToolStripButton();
			btnDelete = new System.Windows.Forms.ToolStripButton();
			btnUp = new System.Windows.Forms.ToolStripButton();
			btnDown = new System.Windows.Forms.ToolStripButton();
			btnPrint = new System.Windows.Forms.ToolStripSplitButton();
			selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			btnExport = new System.Windows.Forms.ToolStripSplitButton();
			selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			tssReview = new System.Windows.Forms.ToolStripSeparator();
			btnReviewComment = new System.Windows.Forms.ToolStripButton();
			tssMapping = new System.Windows.Forms.ToolStripSeparator();
			btnMapping = new System.Windows.Forms.ToolStripDropDownButton();
			currentYearMappingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			previousYearMappingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			tssSplit = new System.Windows.Forms.ToolStripSeparator();
			btnSplit = new System.Windows.Forms.ToolStripDropDownButton();
			showSplitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			editSplitItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			tssFC = new System.Windows.Forms.ToolStripSeparator();
			btnCurrency = new System.Windows.Forms.ToolStripDropDownButton();
			functionalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			reportingCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			changeReportingCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			asPercentageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			btnShowMappings = new System.Windows.Forms.ToolStripButton();
			tscbViews = new System.Windows.Forms.ToolStripComboBox();
			tsbManageViews = new System.Windows.Forms.ToolStripButton();
			dgvDISBS = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
			tsMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(dgvDISBS)).BeginInit();
			this.SuspendLayout();
			//
			//tsMain
			//
			tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
			tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				btnGo,
				tssGo,
				btnAddNew,
				btnDelete,
				btnUp,
				btnDown,
				btnPrint,
				btnExport,
				tssReview,
				btnReviewComment,
				tssMapping,
				btnMapping,
				tssSplit,
				btnSplit,
				tssFC,
				btnCurrency,
				toolStripSeparator2,
				btnShowMappings,
				tscbViews,
				tsbManageViews
			});
			tsMain.Location = new System.Drawing.Point(0, 0);
			tsMain.Name = "tsMain";
			tsMain.Size = new System.Drawing.Size(1192, 28);
			tsMain.TabIndex = 0;
			tsMain.Text = "Main Menu";
			//
			//btnGo
			//
			btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				ctcToolStripMenuItem,
				dtcToolStripMenuItem,
				itlToolStripMenuItem,
				royaltiesToolStripMenuItem,
				reconToolStripMenuItem,
				glReconToolStripMenuItem,
				disclosureToolStripMenuItem,
				groupToolStripMenuItem,
				journalToolStripMenuItem,
				trialBalanceToolStripMenuItem,
				workbookToolStripMenuItem
			});
			btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
			btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnGo.Name = "btnGo";
			btnGo.Size = new System.Drawing.Size(51, 25);
			btnGo.Text = "&Go...";
			btnGo.ToolTipText = "Navigate to related calculations";
			//
			//ctcToolStripMenuItem
			//
			ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
			ctcToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			ctcToolStripMenuItem.Text = "&CTC";
			this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
			//
			//dtcToolStripMenuItem
			//
			dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
			dtcToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			dtcToolStripMenuItem.Text = "&DTC";
			this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
			//
			//itlToolStripMenuItem
			//
			itlToolStripMenuItem.Name = "itlToolStripMenuItem";
			itlToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			itlToolStripMenuItem.Text = "&ITL";
			this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
			//
			//royaltiesToolStripMenuItem
			//
			royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				rtcToolStripMenuItem,
				rtlToolStripMenuItem
			});
			royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
			royaltiesToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			royaltiesToolStripMenuItem.Text = "Royalties";
			//
			//rtcToolStripMenuItem
			//
			rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
			rtcToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
			rtcToolStripMenuItem.Text = "RT&C";
			this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
			//
			//rtlToolStripMenuItem
			//
			rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
			rtlToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
			rtlToolStripMenuItem.Text = "RT&L";
			this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
			//
			//reconToolStripMenuItem
			//
			reconToolStripMenuItem.Name = "reconToolStripMenuItem";
			reconToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			reconToolStripMenuItem.Text = "&Recon";
			this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
			//
			//glReconToolStripMenuItem
			//
			glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
			glReconToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			glReconToolStripMenuItem.Text = "&GL Recon";
			this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
			//
			//disclosureToolStripMenuItem
			//
			disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { deferredTaxToolStripMenuItem });
			disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
			disclosureToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			disclosureToolStripMenuItem.Text = "Disc&losure";
			//
			//deferredTaxToolStripMenuItem
			//
			deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
			deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
			this.deferredTaxToolStripMenuItem.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem_Click);
			//
			//groupToolStripMenuItem
			//
			groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				groupISToolStripMenuItem,
				groupDTToolStripMenuItem,
				groupITLToolStripMenuItem
			});
			groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			groupToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			groupToolStripMenuItem.Text = "G&roup";
			//
			//groupISToolStripMenuItem
			//
			groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
			groupISToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
			groupISToolStripMenuItem.Text = "&Income Statement";
			this.groupISToolStripMenuItem.Click += new System.EventHandler(this.groupISToolStripMenuItem_Click);
			//
			//groupDTToolStripMenuItem
			//
			groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
			groupDTToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
			groupDTToolStripMenuItem.Text = "&Deferred Tax";
			this.groupDTToolStripMenuItem.Click += new System.EventHandler(this.groupDTToolStripMenuItem_Click);
			//
			//groupITLToolStripMenuItem
			//
			groupITLToolStripMenuItem.Name = "groupITLToolStripMenuItem";
			groupITLToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
			groupITLToolStripMenuItem.Text = "Income Tax &Liability";
			this.groupITLToolStripMenuItem.Click += new System.EventHandler(this.groupITLToolStripMenuItem_Click);
			//
			//journalToolStripMenuItem
			//
			journalToolStripMenuItem.Name = "journalToolStripMenuItem";
			journalToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			journalToolStripMenuItem.Text = "&Journal";
			this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
			//
			//trialBalanceToolStripMenuItem
			//
			trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
			trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			trialBalanceToolStripMenuItem.Text = "&Trial Balance";
			this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
			//
			//workbookToolStripMenuItem
			//
			workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
			workbookToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
			workbookToolStripMenuItem.Text = "&Workbook";
			this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
			//
			//tssGo
			//
			tssGo.Name = "tssGo";
			tssGo.Size = new System.Drawing.Size(6, 28);
			//
			//btnAddNew
			//
			btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnAddNew.Enabled = false;
			btnAddNew.Image = global::RenveFen.Properties.Resources.add;
			btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnAddNew.Name = "btnAddNew";
			btnAddNew.Size = new System.Drawing.Size(29, 25);
			btnAddNew.Text = "Add New";
			btnAddNew.Visible = false;
			this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
			//
			//btnDelete
			//
			btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnDelete.Enabled = false;
			btnDelete.Image = global::RenveFen.Properties.Resources.delete;
			btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnDelete.Name = "btnDelete";
			btnDelete.Size = new System.Drawing.Size(29, 25);
			btnDelete.Text = "Delete";
			btnDelete.Visible = false;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			//
			//btnUp
			//
			btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnUp.Enabled = false;
			btnUp.Image = global::RenveFen.Properties.Resources.triangle_up;
			btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
			btnUp.Name = "btnUp";
			btnUp.Size = new System.Drawing.Size(29, 25);
			btnUp.Text = "Move up";
			btnUp.Click += new System.EventHandler(btnUp_Click);
			//
			//btnDown
			//
			btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnDown.Enabled = false;
			btnDown.Image = global::RenveFen.Properties.Resources.triangle_down;
			btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
			btnDown.Name = "btnDown";
			btnDown.Size = new System.Drawing.Size(29, 25);
			btnDown.Text = "Move down";
			btnDown.Click += new System.EventHandler(btnDown_Click);
			//
			//btnPrint
			//
			btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { selectPrintCalculationsToolStripMenuItem });
			btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
			btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnPrint.Name = "btnPrint";
			btnPrint.Size = new System.Drawing.Size(67, 25);
			btnPrint.ButtonClick += new System.EventHandler(btnPrint_ButtonClick);
			btnPrint.Text = "&Print...";
			//
			//selectPrintCalculationsToolStripMenuItem
			//
			selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
			selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
			selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
			this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
			//
			//btnExport
			//
			btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { selectCalculationsToolStripMenuItem });
			btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
			btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnExport.Name = "btnExport";
			btnExport.Size = new System.Drawing.Size(80, 25);
			btnExport.ButtonClick += new System.EventHandler(btnExport_ButtonClick);
			btnExport.Text = "Export...";
			btnExport.ToolTipText = "Export...";
			//
			//selectCalculationsToolStripMenuItem
			//
			selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
			selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
			selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
			this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
			//
			//tssReview
			//
			tssReview.Name = "tssReview";
			tssReview.Size = new System.Drawing.Size(6, 28);
			tssReview.Visible = false;
			//
			//btnReviewComment
			//
			btnReviewComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnReviewComment.Enabled = false;
			btnReviewComment.Image = global::RenveFen.Properties.Resources.comments;
			btnReviewComment.ImageTransparentColor = System.Drawing.Color.Transparent;
			btnReviewComment.Name = "btnReviewComment";
			btnReviewComment.Size = new System.Drawing.Size(29, 25);
			btnReviewComment.Text = "Add Review Comment";
			btnReviewComment.Visible = false;
			this.btnReviewComment.Click += new System.EventHandler(this.btnReviewComment_Click);
			//
			//tssMapping
			//
			tssMapping.Name = "tssMapping";
			tssMapping.Size = new System.Drawing.Size(6, 28);
			//
			//btnMapping
			//
			btnMapping.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnMapping.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				currentYearMappingsToolStripMenuItem,
				previousYearMappingsToolStripMenuItem
			});
			btnMapping.Image = ((System.Drawing.Image)(resources.GetObject("btnMapping.Image")));
			btnMapping.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnMapping.Name = "btnMapping";
			btnMapping.Size = new System.Drawing.Size(92, 25);
			btnMapping.Text = "&Mapping...";
			btnMapping.ToolTipText = "Mappings";
			btnMapping.Click += new System.EventHandler(btnMapping_Click);
			//
			//currentYearMappingsToolStripMenuItem
			//
			currentYearMappingsToolStripMenuItem.Name = "currentYearMappingsToolStripMenuItem";
			currentYearMappingsToolStripMenuItem.Size = new System.Drawing.Size(258, 26);
			currentYearMappingsToolStripMenuItem.Text = "Current Year Mappings...";
			this.currentYearMappingsToolStripMenuItem.Click += new System.EventHandler(this.currentYearMappingsToolStripMenuItem_Click);
			//
			//previousYearMappingsToolStripMenuItem
			//
			previousYearMappingsToolStripMenuItem.Name = "previousYearMappingsToolStripMenuItem";
			previousYearMappingsToolStripMenuItem.Size = new System.Drawing.Size(258, 26);
			previousYearMappingsToolStripMenuItem.Text = "Previous Year Mappings...";
			this.previousYearMappingsToolStripMenuItem.Click += new System.EventHandler(this.previousYearMappingsToolStripMenuItem_Click);
			//
			//tssSplit
			//
			tssSplit.Name = "tssSplit";
			tssSplit.Size = new System.Drawing.Size(6, 28);
			//
			//btnSplit
			//
			btnSplit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnSplit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				showSplitToolStripMenuItem,
				editSplitItemsToolStripMenuItem
			});
			btnSplit.Image = ((System.Drawing.Image)(resources.GetObject("btnSplit.Image")));
			btnSplit.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnSplit.Name = "btnSplit";
			btnSplit.Size = new System.Drawing.Size(74, 25);
			btnSplit.Text = "Split CT";
			//
			//showSplitToolStripMenuItem
			//
			showSplitToolStripMenuItem.CheckOnClick = true;
			showSplitToolStripMenuItem.Name = "showSplitToolStripMenuItem";
			showSplitToolStripMenuItem.Size = new System.Drawing.Size(201, 26);
			showSplitToolStripMenuItem.Text = "Show Split";
			this.showSplitToolStripMenuItem.Click += new System.EventHandler(this.showSplitToolStripMenuItem_Click);
			//
			//editSplitItemsToolStripMenuItem
			//
			editSplitItemsToolStripMenuItem.Name = "editSplitItemsToolStripMenuItem";
			editSplitItemsToolStripMenuItem.Size = new System.Drawing.Size(201, 26);
			editSplitItemsToolStripMenuItem.Text = "Edit Split Items...";
			this.editSplitItemsToolStripMenuItem.Click += new System.EventHandler(this.editSplitItemsToolStripMenuItem_Click);
			//
			//tssFC
			//
			tssFC.Name = "tssFC";
			tssFC.Size = new System.Drawing.Size(6, 28);
			//
			//btnCurrency
			//
			btnCurrency.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnCurrency.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				functionalCurrencyToolStripMenuItem,
				reportingCurrencyToolStripMenuItem,
				toolStripMenuItem1,
				changeReportingCurrencyToolStripMenuItem,
				toolStripSeparator1,
				asPercentageToolStripMenuItem
			});
			btnCurrency.Image = ((System.Drawing.Image)(resources.GetObject("btnCurrency.Image")));
			btnCurrency.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnCurrency.Name = "btnCurrency";
			btnCurrency.Size = new System.Drawing.Size(68, 25);
			btnCurrency.Text = "Show...";
			//
			//functionalCurrencyToolStripMenuItem
			//
			functionalCurrencyToolStripMenuItem.Name = "functionalCurrencyToolStripMenuItem";
			functionalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
			functionalCurrencyToolStripMenuItem.Text = "Functional Currency";
			this.functionalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.functionalCurrencyToolStripMenuItem_Click);
			//
			//reportingCurrencyToolStripMenuItem
			//
			reportingCurrencyToolStripMenuItem.Name = "reportingCurrencyToolStripMenuItem";
			reportingCurrencyToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
			reportingCurrencyToolStripMenuItem.Text = "Presentation Currency";
			this.reportingCurrencyToolStripMenuItem.Click += new System.EventHandler(this.reportingCurrencyToolStripMenuItem_Click);
			//
			//toolStripMenuItem1
			//
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new System.Drawing.Size(295, 6);
			//
			//changeReportingCurrencyToolStripMenuItem
			//
			changeReportingCurrencyToolStripMenuItem.Name = "changeReportingCurrencyToolStripMenuItem";
			changeReportingCurrencyToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
			changeReportingCurrencyToolStripMenuItem.Text = "Change Presentation Currency...";
			this.changeReportingCurrencyToolStripMenuItem.Click += new System.EventHandler(this.changeReportingCurrencyToolStripMenuItem_Click);
			//
			//toolStripSeparator1
			//
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new System.Drawing.Size(295, 6);
			//
			//asPercentageToolStripMenuItem
			//
			asPercentageToolStripMenuItem.Name = "asPercentageToolStripMenuItem";
			asPercentageToolStripMenuItem.Size = new System.Drawing.Size(298, 26);
			asPercentageToolStripMenuItem.Text = "As Percentage";
			this.asPercentageToolStripMenuItem.Click += new System.EventHandler(this.asPercentageToolStripMenuItem_Click);
			//
			//toolStripSeparator2
			//
			toolStripSeparator2.Name = "toolStripSeparator2";
			toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
			//
			//btnShowMappings
			//
			btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
			btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnShowMappings.Name = "btnShowMappings";
			btnShowMappings.Size = new System.Drawing.Size(160, 25);
			btnShowMappings.Text = "Workbook Mappings...";
			this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
			//
			//tscbViews
			//
			tscbViews.Name = "tscbViews";
			tscbViews.Size = new System.Drawing.Size(140, 28);
			this.tscbViews.SelectedIndexChanged += new System.EventHandler(this.tscbViews_SelectedIndexChanged);
			//
			//tsbManageViews
			//
			tsbManageViews.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			tsbManageViews.Image = ((System.Drawing.Image)(resources.GetObject("tsbManageViews.Image")));
			tsbManageViews.ImageTransparentColor = System.Drawing.Color.Magenta;
			tsbManageViews.Name = "tsbManageViews";
			tsbManageViews.Size = new System.Drawing.Size(118, 25);
			tsbManageViews.Text = "Manage Views...";
			this.tsbManageViews.Click += new System.EventHandler(this.tsbManageViews_Click);
			//
			//dgvDISBS
			//
			dgvDISBS.AddEditContextMenu = false;
			dgvDISBS.AllowUserToAddRows = false;
			dgvDISBS.AllowUserToDeleteRows = false;
			dgvDISBS.ColumnHeadersHeight = 15;
			dgvDISBS.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle.Font = new System.Drawing.Font("Segoe UI", 7.8f);
			dataGridViewCellStyle.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
			dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			dgvDISBS.DefaultCellStyle = dataGridViewCellStyle;
			dgvDISBS.Dock = System.Windows.Forms.DockStyle.Fill;
			dgvDISBS.Location = new System.Drawing.Point(0, 28);
			dgvDISBS.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			dgvDISBS.Name = "dgvDISBS";
			dgvDISBS.RowHeadersWidth = 21;
			dgvDISBS.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			dgvDISBS.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			dgvDISBS.Size = new System.Drawing.Size(1192, 975);
			dgvDISBS.TabIndex = 1;
			this.dgvDISBS.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDISBS_CellClick);
			this.dgvDISBS.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDISBS_CellDoubleClick);
			this.dgvDISBS.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDISBS_CellValueChanged);
			this.dgvDISBS.CurrentCellChanged += new System.EventHandler(this.dgvDISBS_CurrentCellChanged);
			this.dgvDISBS.SelectionChanged += new System.EventHandler(this.dgvDISBS_SelectionChanged);
			//
			//DISBSControl
			//
			base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(dgvDISBS);
			base.Controls.Add(tsMain);
			base.Margin = new System.Windows.Forms.Padding(3, 21, 3, 21);
			base.Name = "DISBSControl";
			base.Size = new System.Drawing.Size(1192, 1003);
			base.Controls.SetChildIndex(tsMain, 0);
			base.Controls.SetChildIndex(dgvDISBS, 0);
			tsMain.ResumeLayout(false);
			tsMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(dgvDISBS)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
			}
	        catch (Exception ex)
	        {
	        var exceptionNames = new[] { "$exception" };
	        var exceptionValues = new object[] { ex };
	        if (logger.ShouldTrace("InitializeComponent()", traceConfig, exceptionNames, exceptionValues))
	        {
	        logger.TraceLeave("InitializeComponent()", traceConfig, methodStopWatch, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
	        }
	        throw;
	        }
	        if (logger.ShouldTrace("InitializeComponent()", traceConfig, null, null))
	        {
	        logger.TraceLeave("InitializeComponent()", traceConfig, methodStopWatch, Stopwatch.GetTimestamp(), null, null);
	        }
	        }

        #endregion
    }
}
