#pragma warning disable 1591

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	// The designer method of DTCControl. The Client copy of the class (DTCControl.Designer.cs) declares the
	// fields and calls InitializeComponent but held no body for it; this one is moved here from the older
	// copy of the class (003_RenveFen/src/UserControls/Calculations/Standard/DTCControl.Designer.cs), with ITL read
	// as CTL (the Client's name for it). Items the Client class no longer declares (the split-opening-balance
	// and show-mappings buttons and their separators) are left as comments.
	partial class DTCControl
	{
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DTCControl));
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.dgvDTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
			this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
			this.groupCTLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssGo = new System.Windows.Forms.ToolStripSeparator();
			this.btnAddNew = new System.Windows.Forms.ToolStripButton();
			this.btnDelete = new System.Windows.Forms.ToolStripButton();
			this.btnSwap = new System.Windows.Forms.ToolStripButton();
			this.btnUp = new System.Windows.Forms.ToolStripButton();
			this.btnDown = new System.Windows.Forms.ToolStripButton();
			this.btnNM = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
			this.tssPrint = new System.Windows.Forms.ToolStripSeparator();
			this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
			this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
			this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssReview = new System.Windows.Forms.ToolStripSeparator();
			this.btnReviewComment = new System.Windows.Forms.ToolStripButton();
			this.tssMapping = new System.Windows.Forms.ToolStripSeparator();
			this.btnMapping = new System.Windows.Forms.ToolStripButton();
			this.tssState = new System.Windows.Forms.ToolStripSeparator();
			this.tslState = new System.Windows.Forms.ToolStripLabel();
			this.txtState = new System.Windows.Forms.ToolStripTextBox();
			this.tssRate = new System.Windows.Forms.ToolStripSeparator();
			this.btnRate = new System.Windows.Forms.ToolStripDropDownButton();
			this.normalTaxRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.currentYearTaxRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnStatus = new System.Windows.Forms.ToolStripButton();
			this.tssAdjustment = new System.Windows.Forms.ToolStripSeparator();
			this.btnAdjustment = new System.Windows.Forms.ToolStripDropDownButton();
			this.pyaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.revaluationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.intercompanyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssSplit = new System.Windows.Forms.ToolStripSeparator();
			// (older copy: this.btnSplit = new System.Windows.Forms.ToolStripButton();)
			this.tssFCA = new System.Windows.Forms.ToolStripSeparator();
			this.btnFCA = new System.Windows.Forms.ToolStripButton();
			// (older copy: this.tssFC = new System.Windows.Forms.ToolStripSeparator();)
			this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
			// (older copy: this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();)
			// (older copy: this.btnShowMappings = new System.Windows.Forms.ToolStripButton();)
			((System.ComponentModel.ISupportInitialize)(this.dgvDTC)).BeginInit();
			this.tsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Manager = null;
			this.barDockControlTop.Size = new System.Drawing.Size(1068, 0);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 630);
			this.barDockControlBottom.Manager = null;
			this.barDockControlBottom.Size = new System.Drawing.Size(1068, 0);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
			this.barDockControlLeft.Manager = null;
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 630);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(1068, 0);
			this.barDockControlRight.Manager = null;
			this.barDockControlRight.Size = new System.Drawing.Size(0, 630);
			// 
			// dgvDTC
			// 
			this.dgvDTC.AddEditContextMenu = false;
			this.dgvDTC.AllowUserToAddRows = false;
			this.dgvDTC.AllowUserToDeleteRows = false;
			this.dgvDTC.ColumnHeadersHeight = 15;
			this.dgvDTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvDTC.DefaultCellStyle = dataGridViewCellStyle3;
			this.dgvDTC.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvDTC.Location = new System.Drawing.Point(0, 25);
			this.dgvDTC.Name = "dgvDTC";
			this.dgvDTC.RowHeadersWidth = 21;
			this.dgvDTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dgvDTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgvDTC.Size = new System.Drawing.Size(1068, 605);
			this.dgvDTC.TabIndex = 1;
			this.dgvDTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDTC_CellClick);
			this.dgvDTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDTC_CellDoubleClick);
			this.dgvDTC.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvDTC_CellValueChanged);
			this.dgvDTC.CurrentCellChanged += new System.EventHandler(this.dgvDTC_CurrentCellChanged);
			this.dgvDTC.SelectionChanged += new System.EventHandler(this.dgvDTC_SelectionChanged);
			// 
			// tsMain
			// 
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAddNew,
            this.btnDelete,
            this.btnSwap,
            this.btnUp,
            this.btnDown,
            this.btnNM,
            this.tssPrint,
            this.btnPrint,
            this.btnExport,
            this.tssReview,
            this.btnReviewComment,
            this.tssMapping,
            this.btnMapping,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssRate,
            this.btnRate,
            this.btnStatus,
            this.tssAdjustment,
            this.btnAdjustment,
            this.tssSplit,
            this.btnFC,
            // (older copy: this.btnSplit,)
            this.tssFCA,
            this.btnFCA,
            // (older copy: this.tssFC,)
            // (older copy: this.toolStripSeparator1,)
            });  // older copy also listed: btnShowMappings
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(1068, 25);
			this.tsMain.TabIndex = 0;
			this.tsMain.Text = "Main Menu";
			// 
			// btnGo
			// 
			this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctcToolStripMenuItem,
            this.itlToolStripMenuItem,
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
			this.ctcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.ctcToolStripMenuItem.Text = "&CTC";
			this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
			// 
			// itlToolStripMenuItem
			// 
			this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
			this.itlToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.itlToolStripMenuItem.Text = "&CTL";
			this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
			// 
			// royaltiesToolStripMenuItem
			// 
			this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem,
            this.rtlToolStripMenuItem});
			this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
			this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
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
			this.reconToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.reconToolStripMenuItem.Text = "&Recon";
			this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
			// 
			// glReconToolStripMenuItem
			// 
			this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
			this.glReconToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.glReconToolStripMenuItem.Text = "&GL Recon";
			this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
			// 
			// disclosureToolStripMenuItem
			// 
			this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
			this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
			this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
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
            this.groupCTLToolStripMenuItem});
			this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			this.groupToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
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
			// groupCTLToolStripMenuItem
			// 
			this.groupCTLToolStripMenuItem.Name = "groupCTLToolStripMenuItem";
			this.groupCTLToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
			this.groupCTLToolStripMenuItem.Text = "Income Tax &Liability";
			this.groupCTLToolStripMenuItem.Click += new System.EventHandler(this.groupCTLToolStripMenuItem_Click);
			// 
			// journalToolStripMenuItem
			// 
			this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
			this.journalToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.journalToolStripMenuItem.Text = "&Journal";
			this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
			// 
			// trialBalanceToolStripMenuItem
			// 
			this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
			this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
			this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
			// 
			// workbookToolStripMenuItem
			// 
			this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
			this.workbookToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.workbookToolStripMenuItem.Text = "&Workbook";
			this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
			// 
			// tssGo
			// 
			this.tssGo.Name = "tssGo";
			this.tssGo.Size = new System.Drawing.Size(6, 25);
			// 
			// btnAddNew
			// 
			this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAddNew.Enabled = false;
			this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
			this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAddNew.Name = "btnAddNew";
			this.btnAddNew.Size = new System.Drawing.Size(23, 22);
			this.btnAddNew.Text = "Add New";
			this.btnAddNew.Visible = false;
			this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnDelete.Enabled = false;
			this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
			this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(23, 22);
			this.btnDelete.Text = "Delete";
			this.btnDelete.Visible = false;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnSwap
			// 
			this.btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSwap.Enabled = false;
			this.btnSwap.Image = global::RenveFen.Client.Properties.Resources.arrow_up_down;
			this.btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSwap.Name = "btnSwap";
			this.btnSwap.Size = new System.Drawing.Size(23, 22);
			this.btnSwap.Text = "Swap Item";
			this.btnSwap.Visible = false;
			this.btnSwap.Click += new System.EventHandler(this.btnSwap_Click);
			// 
			// btnUp
			// 
			this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnUp.Enabled = false;
			this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
			this.btnUp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(23, 22);
			this.btnUp.Text = "Move Up";
			this.btnUp.Visible = false;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnDown.Enabled = false;
			this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
			this.btnDown.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(23, 22);
			this.btnDown.Text = "Move Down";
			this.btnDown.Visible = false;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnNM
			// 
			this.btnNM.AutoToolTip = false;
			this.btnNM.Image = ((System.Drawing.Image)(resources.GetObject("btnNM.Image")));
			this.btnNM.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnNM.Name = "btnNM";
			this.btnNM.Size = new System.Drawing.Size(50, 22);
			this.btnNM.Text = "NMi";
			this.btnNM.ToolTipText = "Non-Monetary Item";
			this.btnNM.Click += new System.EventHandler(this.btnNM_Click);
			// 
			// tssPrint
			// 
			this.tssPrint.Name = "tssPrint";
			this.tssPrint.Size = new System.Drawing.Size(6, 25);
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
			this.btnReviewComment.Image = global::RenveFen.Client.Properties.Resources.comments;
			this.btnReviewComment.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnReviewComment.Name = "btnReviewComment";
			this.btnReviewComment.Size = new System.Drawing.Size(23, 22);
			this.btnReviewComment.Text = "Add Review Comment";
			this.btnReviewComment.Visible = false;
			this.btnReviewComment.Click += new System.EventHandler(this.btnReviewComment_Click);
			// 
			// tssMapping
			// 
			this.tssMapping.Name = "tssMapping";
			this.tssMapping.Size = new System.Drawing.Size(6, 25);
			// 
			// btnMapping
			// 
			this.btnMapping.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnMapping.Image = ((System.Drawing.Image)(resources.GetObject("btnMapping.Image")));
			this.btnMapping.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnMapping.Name = "btnMapping";
			this.btnMapping.Size = new System.Drawing.Size(68, 22);
			this.btnMapping.Text = "&Mapping...";
			this.btnMapping.Click += new System.EventHandler(this.btnMapping_Click);
			// 
			// tssState
			// 
			this.tssState.Name = "tssState";
			this.tssState.Size = new System.Drawing.Size(6, 25);
			// 
			// tslState
			// 
			this.tslState.Name = "tslState";
			this.tslState.Size = new System.Drawing.Size(39, 22);
			this.tslState.Text = "State :";
			// 
			// txtState
			// 
			this.txtState.Name = "txtState";
			this.txtState.ReadOnly = true;
			this.txtState.Size = new System.Drawing.Size(100, 25);
			this.txtState.ToolTipText = "Calculation State";
			// 
			// tssRate
			// 
			this.tssRate.Name = "tssRate";
			this.tssRate.Size = new System.Drawing.Size(6, 25);
			// 
			// btnRate
			// 
			this.btnRate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnRate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.normalTaxRateToolStripMenuItem,
            this.currentYearTaxRateToolStripMenuItem});
			this.btnRate.Enabled = false;
			this.btnRate.Image = ((System.Drawing.Image)(resources.GetObject("btnRate.Image")));
			this.btnRate.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRate.Name = "btnRate";
			this.btnRate.Size = new System.Drawing.Size(63, 22);
			this.btnRate.Text = "Tax Rate";
			// 
			// normalTaxRateToolStripMenuItem
			// 
			this.normalTaxRateToolStripMenuItem.Name = "normalTaxRateToolStripMenuItem";
			this.normalTaxRateToolStripMenuItem.Size = new System.Drawing.Size(293, 22);
			this.normalTaxRateToolStripMenuItem.Text = "Change in tax rate during current tax year";
			this.normalTaxRateToolStripMenuItem.Click += new System.EventHandler(this.normalTaxRateToolStripMenuItem_Click);
			// 
			// currentYearTaxRateToolStripMenuItem
			// 
			this.currentYearTaxRateToolStripMenuItem.Name = "currentYearTaxRateToolStripMenuItem";
			this.currentYearTaxRateToolStripMenuItem.Size = new System.Drawing.Size(293, 22);
			this.currentYearTaxRateToolStripMenuItem.Text = "Change in tax rate after current tax year";
			this.currentYearTaxRateToolStripMenuItem.Click += new System.EventHandler(this.currentYearTaxRateToolStripMenuItem_Click);
			// 
			// btnStatus
			// 
			this.btnStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnStatus.Enabled = false;
			this.btnStatus.Image = ((System.Drawing.Image)(resources.GetObject("btnStatus.Image")));
			this.btnStatus.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnStatus.Name = "btnStatus";
			this.btnStatus.Size = new System.Drawing.Size(116, 22);
			this.btnStatus.Text = "Tax Status/Intention";
			this.btnStatus.Click += new System.EventHandler(this.btnStatus_Click);
			// 
			// tssAdjustment
			// 
			this.tssAdjustment.Name = "tssAdjustment";
			this.tssAdjustment.Size = new System.Drawing.Size(6, 25);
			// 
			// btnAdjustment
			// 
			this.btnAdjustment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnAdjustment.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pyaToolStripMenuItem,
            this.revaluationToolStripMenuItem,
            this.intercompanyToolStripMenuItem});
			this.btnAdjustment.Enabled = false;
			this.btnAdjustment.Image = ((System.Drawing.Image)(resources.GetObject("btnAdjustment.Image")));
			this.btnAdjustment.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAdjustment.Name = "btnAdjustment";
			this.btnAdjustment.Size = new System.Drawing.Size(102, 22);
			this.btnAdjustment.Text = "PYA / Reval / IC";
			// 
			// pyaToolStripMenuItem
			// 
			this.pyaToolStripMenuItem.Name = "pyaToolStripMenuItem";
			this.pyaToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
			this.pyaToolStripMenuItem.Text = "Prior Year Adjustment";
			this.pyaToolStripMenuItem.Click += new System.EventHandler(this.pyaToolStripMenuItem_Click);
			// 
			// revaluationToolStripMenuItem
			// 
			this.revaluationToolStripMenuItem.Name = "revaluationToolStripMenuItem";
			this.revaluationToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
			this.revaluationToolStripMenuItem.Text = "Revaluation";
			this.revaluationToolStripMenuItem.Click += new System.EventHandler(this.revaluationToolStripMenuItem_Click);
			// 
			// intercompanyToolStripMenuItem
			// 
			this.intercompanyToolStripMenuItem.Name = "intercompanyToolStripMenuItem";
			this.intercompanyToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
			this.intercompanyToolStripMenuItem.Text = "Intercompany";
			this.intercompanyToolStripMenuItem.Click += new System.EventHandler(this.intercompanyToolStripMenuItem_Click);
			// 
			// tssSplit
			// 
			this.tssSplit.Name = "tssSplit";
			this.tssSplit.Size = new System.Drawing.Size(6, 25);
			// 
			// btnSplit
			// 
			// (older copy: this.btnSplit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;)
			// (older copy: this.btnSplit.Enabled = false;)
			// (older copy: this.btnSplit.Image = ((System.Drawing.Image)(resources.GetObject("btnSplit.Image")));)
			// (older copy: this.btnSplit.ImageTransparentColor = System.Drawing.Color.Magenta;)
			// (older copy: this.btnSplit.Name = "btnSplit";)
			// (older copy: this.btnSplit.Size = new System.Drawing.Size(127, 19);)
			// (older copy: this.btnSplit.Text = "Split Opening Balance";)
			// (older copy: this.btnSplit.Visible = false;)
			// (older copy: this.btnSplit.Click += new System.EventHandler(this.btnSplit_Click);)
			// 
			// tssFCA
			// 
			this.tssFCA.Name = "tssFCA";
			this.tssFCA.Size = new System.Drawing.Size(6, 25);
			this.tssFCA.Visible = false;
			// 
			// btnFCA
			// 
			this.btnFCA.AutoToolTip = false;
			this.btnFCA.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnFCA.Enabled = false;
			this.btnFCA.Image = ((System.Drawing.Image)(resources.GetObject("btnFCA.Image")));
			this.btnFCA.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnFCA.Name = "btnFCA";
			this.btnFCA.Size = new System.Drawing.Size(33, 19);
			this.btnFCA.Text = "FCA";
			this.btnFCA.ToolTipText = "Re-allocate foreign currency adjustment";
			this.btnFCA.Visible = false;
			this.btnFCA.Click += new System.EventHandler(this.btnFCA_Click);
			// 
			// tssFC
			// 
			// (older copy: this.tssFC.Name = "tssFC";)
			// (older copy: this.tssFC.Size = new System.Drawing.Size(6, 25);)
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
			// (older copy: this.toolStripSeparator1.Name = "toolStripSeparator1";)
			// (older copy: this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);)
			// 
			// btnShowMappings
			// 
			// (older copy: this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;)
			// (older copy: this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));)
			// (older copy: this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;)
			// (older copy: this.btnShowMappings.Name = "btnShowMappings";)
			// (older copy: this.btnShowMappings.Size = new System.Drawing.Size(131, 19);)
			// (older copy: this.btnShowMappings.Text = "Workbook Mappings...";)
			// (older copy: this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);)
			// 
			// DTCControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgvDTC);
			this.Controls.Add(this.tsMain);
			this.Name = "DTCControl";
			this.Size = new System.Drawing.Size(1068, 630);
			this.Controls.SetChildIndex(this.tsMain, 0);
			this.Controls.SetChildIndex(this.dgvDTC, 0);
			((System.ComponentModel.ISupportInitialize)(this.dgvDTC)).EndInit();
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
