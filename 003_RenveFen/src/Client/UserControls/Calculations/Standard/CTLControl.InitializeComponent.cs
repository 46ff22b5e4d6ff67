/*
 * Builds the control's layout: a toolstrip of navigation, add, delete, print, export and accept
 * items above a grid filling the rest, with menu clicks and grid cell events wired to handlers.
 */
#pragma warning disable 1591

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	// The designer method of CTLControl. The Client class (CTLControl.cs) declares the fields and calls
	// InitializeComponent but held no body for it; this one is moved here from the older copy of the class,
	// ITLControl (003_RenveFen/src/UserControls/Calculations/Standard/ITLControl.Layout.cs), with ITL read as CTL
	// (the Client's name for it). The older copy's show-mappings button, which the Client class no longer
	// has, is left as comments.
	partial class CTLControl
	{
		/// <summary>
		/// Layout is suspended and the grid's BeginInit called before any property is set, so
		/// EndInit and ResumeLayout apply all settings in one pass at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CTLControl));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
			this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.combinedCTLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
			this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
			// (older copy: this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();)
			// (older copy: this.btnShowMappings = new System.Windows.Forms.ToolStripButton();)
			this.dgvCTL = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
			this.tsMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvCTL)).BeginInit();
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
				this.btnFC});
				// (older copy, after btnFC: this.toolStripSeparator1, this.btnShowMappings)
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
				this.combinedCTLToolStripMenuItem,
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
			// combinedCTLToolStripMenuItem
			// 
			this.combinedCTLToolStripMenuItem.Name = "combinedCTLToolStripMenuItem";
			this.combinedCTLToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.combinedCTLToolStripMenuItem.Text = "Combined CTL...";
			this.combinedCTLToolStripMenuItem.Click += new System.EventHandler(this.combinedCTLToolStripMenuItem_Click);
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
				this.groupCTLToolStripMenuItem});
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
			this.btnAdd.Image = global::RenveFen.Client.Properties.Resources.add;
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
			this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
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
			this.btnReviewComment.Image = global::RenveFen.Client.Properties.Resources.comments;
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
			this.btnAccept.Image = global::RenveFen.Client.Properties.Resources.tick;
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
			// (older copy: this.toolStripSeparator1.Name = "toolStripSeparator1";)
			// (older copy: this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);)
			// 
			// btnShowMappings
			// 
			// (older copy: this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;)
			// (older copy: this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));)
			// (older copy: this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;)
			// (older copy: this.btnShowMappings.Name = "btnShowMappings";)
			// (older copy: this.btnShowMappings.Size = new System.Drawing.Size(131, 22);)
			// (older copy: this.btnShowMappings.Text = "Workbook Mappings...";)
			// (older copy: this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);)
			// 
			// dgvCTL
			// 
			this.dgvCTL.AddEditContextMenu = false;
			this.dgvCTL.AllowUserToAddRows = false;
			this.dgvCTL.AllowUserToDeleteRows = false;
			this.dgvCTL.ColumnHeadersHeight = 15;
			this.dgvCTL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvCTL.DefaultCellStyle = dataGridViewCellStyle1;
			this.dgvCTL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvCTL.Location = new System.Drawing.Point(0, 25);
			this.dgvCTL.Name = "dgvCTL";
			this.dgvCTL.RowHeadersWidth = 21;
			this.dgvCTL.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dgvCTL.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgvCTL.Size = new System.Drawing.Size(1076, 645);
			this.dgvCTL.TabIndex = 1;
			this.dgvCTL.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTL_CellClick);
			this.dgvCTL.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTL_CellDoubleClick);
			this.dgvCTL.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvCTL_CellValueChanged);
			this.dgvCTL.CurrentCellChanged += new System.EventHandler(this.dgvCTL_CurrentCellChanged);
			this.dgvCTL.SelectionChanged += new System.EventHandler(this.dgvCTL_SelectionChanged);
			// 
			// CTLControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgvCTL);
			this.Controls.Add(this.tsMain);
			this.Name = "CTLControl";
			this.Size = new System.Drawing.Size(1076, 670);
			this.Controls.SetChildIndex(this.tsMain, 0);
			this.Controls.SetChildIndex(this.dgvCTL, 0);
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvCTL)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
