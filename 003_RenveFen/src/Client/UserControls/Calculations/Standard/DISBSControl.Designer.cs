namespace RenveFen.Client.UserControls.Calculations.Standard
{
    partial class DISBSControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DISBSControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssReview = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewComment = new System.Windows.Forms.ToolStripButton();
            this.tssMapping = new System.Windows.Forms.ToolStripSeparator();
            this.btnMapping = new System.Windows.Forms.ToolStripDropDownButton();
            this.currentYearMappingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previousYearMappingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssSplit = new System.Windows.Forms.ToolStripSeparator();
            this.btnSplit = new System.Windows.Forms.ToolStripDropDownButton();
            this.showSplitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSplitItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.btnCurrency = new System.Windows.Forms.ToolStripDropDownButton();
            this.functionalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportingCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.changeReportingCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.asPercentageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tscbViews = new System.Windows.Forms.ToolStripComboBox();
            this.tsbManageViews = new System.Windows.Forms.ToolStripButton();
            this.dgvDISBS = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDISBS)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAddNew,
            this.btnDelete,
            this.btnUp,
            this.btnDown,
            this.btnPrint,
            this.btnExport,
            this.tssReview,
            this.btnReviewComment,
            this.tssMapping,
            this.btnMapping,
            this.tssSplit,
            this.btnSplit,
            this.tssFC,
            this.btnCurrency,
            this.tscbViews,
            this.tsbManageViews});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.tsMain.Size = new System.Drawing.Size(1022, 27);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctcToolStripMenuItem,
            this.dtcToolStripMenuItem,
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
            this.btnGo.Size = new System.Drawing.Size(44, 24);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // ctcToolStripMenuItem
            // 
            this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            this.ctcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.ctcToolStripMenuItem.Text = "&CTC";
            this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
            // 
            // itlToolStripMenuItem
            // 
            this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
            this.itlToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
            this.itlToolStripMenuItem.Text = "&CTL";
            this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem,
            this.rtlToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.royaltiesToolStripMenuItem.Text = "Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.rtcToolStripMenuItem.Text = "RT&C";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            // 
            // rtlToolStripMenuItem
            // 
            this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
            this.rtlToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.rtlToolStripMenuItem.Text = "RT&L";
            this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
            // 
            // reconToolStripMenuItem
            // 
            this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            this.reconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.reconToolStripMenuItem.Text = "&Recon";
            this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
            // 
            // glReconToolStripMenuItem
            // 
            this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
            this.glReconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.glReconToolStripMenuItem.Text = "&GL Recon";
            this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
            // 
            // disclosureToolStripMenuItem
            // 
            this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deferredTaxToolStripMenuItem});
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.disclosureToolStripMenuItem.Text = "Disc&losure";
            // 
            // deferredTaxToolStripMenuItem
            // 
            this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            this.deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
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
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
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
            this.groupCTLToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
            this.groupCTLToolStripMenuItem.Text = "Income Tax &Liability";
            this.groupCTLToolStripMenuItem.Click += new System.EventHandler(this.groupCTLToolStripMenuItem_Click);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.journalToolStripMenuItem.Text = "&Journal";
            this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 27);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Enabled = false;
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(24, 24);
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
            this.btnDelete.Size = new System.Drawing.Size(24, 24);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Enabled = false;
            this.btnUp.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(24, 24);
            this.btnUp.Text = "Move up";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Enabled = false;
            this.btnDown.Image = global::RenveFen.Client.Properties.Resources.triangle_down;
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(24, 24);
            this.btnDown.Text = "Move down";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(57, 24);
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
            this.btnExport.Size = new System.Drawing.Size(65, 24);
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
            this.tssReview.Size = new System.Drawing.Size(6, 27);
            this.tssReview.Visible = false;
            // 
            // btnReviewComment
            // 
            this.btnReviewComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReviewComment.Enabled = false;
            this.btnReviewComment.Image = global::RenveFen.Client.Properties.Resources.comments;
            this.btnReviewComment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewComment.Name = "btnReviewComment";
            this.btnReviewComment.Size = new System.Drawing.Size(24, 24);
            this.btnReviewComment.Text = "Add Review Comment";
            this.btnReviewComment.Visible = false;
            this.btnReviewComment.Click += new System.EventHandler(this.btnReviewComment_Click);
            // 
            // tssMapping
            // 
            this.tssMapping.Name = "tssMapping";
            this.tssMapping.Size = new System.Drawing.Size(6, 27);
            // 
            // btnMapping
            // 
            this.btnMapping.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnMapping.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.currentYearMappingsToolStripMenuItem,
            this.previousYearMappingsToolStripMenuItem});
            this.btnMapping.Image = ((System.Drawing.Image)(resources.GetObject("btnMapping.Image")));
            this.btnMapping.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMapping.Name = "btnMapping";
            this.btnMapping.Size = new System.Drawing.Size(77, 24);
            this.btnMapping.Text = "&Mapping...";
            this.btnMapping.ToolTipText = "Mappings";
            this.btnMapping.Click += new System.EventHandler(this.btnMapping_Click);
            // 
            // currentYearMappingsToolStripMenuItem
            // 
            this.currentYearMappingsToolStripMenuItem.Name = "currentYearMappingsToolStripMenuItem";
            this.currentYearMappingsToolStripMenuItem.Size = new System.Drawing.Size(209, 22);
            this.currentYearMappingsToolStripMenuItem.Text = "Current Year Mappings...";
            this.currentYearMappingsToolStripMenuItem.Click += new System.EventHandler(this.currentYearMappingsToolStripMenuItem_Click);
            // 
            // previousYearMappingsToolStripMenuItem
            // 
            this.previousYearMappingsToolStripMenuItem.Name = "previousYearMappingsToolStripMenuItem";
            this.previousYearMappingsToolStripMenuItem.Size = new System.Drawing.Size(209, 22);
            this.previousYearMappingsToolStripMenuItem.Text = "Previous Year Mappings...";
            this.previousYearMappingsToolStripMenuItem.Click += new System.EventHandler(this.previousYearMappingsToolStripMenuItem_Click);
            // 
            // tssSplit
            // 
            this.tssSplit.Name = "tssSplit";
            this.tssSplit.Size = new System.Drawing.Size(6, 27);
            // 
            // btnSplit
            // 
            this.btnSplit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSplit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showSplitToolStripMenuItem,
            this.editSplitItemsToolStripMenuItem});
            this.btnSplit.Image = ((System.Drawing.Image)(resources.GetObject("btnSplit.Image")));
            this.btnSplit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSplit.Name = "btnSplit";
            this.btnSplit.Size = new System.Drawing.Size(61, 24);
            this.btnSplit.Text = "Split CT";
            // 
            // showSplitToolStripMenuItem
            // 
            this.showSplitToolStripMenuItem.CheckOnClick = true;
            this.showSplitToolStripMenuItem.Name = "showSplitToolStripMenuItem";
            this.showSplitToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.showSplitToolStripMenuItem.Text = "Show Split";
            this.showSplitToolStripMenuItem.Click += new System.EventHandler(this.showSplitToolStripMenuItem_Click);
            // 
            // editSplitItemsToolStripMenuItem
            // 
            this.editSplitItemsToolStripMenuItem.Name = "editSplitItemsToolStripMenuItem";
            this.editSplitItemsToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.editSplitItemsToolStripMenuItem.Text = "Edit Split Items...";
            this.editSplitItemsToolStripMenuItem.Click += new System.EventHandler(this.editSplitItemsToolStripMenuItem_Click);
            // 
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 27);
            // 
            // btnCurrency
            // 
            this.btnCurrency.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnCurrency.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.functionalCurrencyToolStripMenuItem,
            this.reportingCurrencyToolStripMenuItem,
            this.toolStripMenuItem1,
            this.changeReportingCurrencyToolStripMenuItem,
            this.toolStripSeparator1,
            this.asPercentageToolStripMenuItem});
            this.btnCurrency.Image = ((System.Drawing.Image)(resources.GetObject("btnCurrency.Image")));
            this.btnCurrency.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCurrency.Name = "btnCurrency";
            this.btnCurrency.Size = new System.Drawing.Size(58, 24);
            this.btnCurrency.Text = "Show...";
            // 
            // functionalCurrencyToolStripMenuItem
            // 
            this.functionalCurrencyToolStripMenuItem.Name = "functionalCurrencyToolStripMenuItem";
            this.functionalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.functionalCurrencyToolStripMenuItem.Text = "Functional Currency";
            this.functionalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.functionalCurrencyToolStripMenuItem_Click);
            // 
            // reportingCurrencyToolStripMenuItem
            // 
            this.reportingCurrencyToolStripMenuItem.Name = "reportingCurrencyToolStripMenuItem";
            this.reportingCurrencyToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.reportingCurrencyToolStripMenuItem.Text = "Presentation Currency";
            this.reportingCurrencyToolStripMenuItem.Click += new System.EventHandler(this.reportingCurrencyToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(241, 6);
            // 
            // changeReportingCurrencyToolStripMenuItem
            // 
            this.changeReportingCurrencyToolStripMenuItem.Name = "changeReportingCurrencyToolStripMenuItem";
            this.changeReportingCurrencyToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.changeReportingCurrencyToolStripMenuItem.Text = "Change Presentation Currency...";
            this.changeReportingCurrencyToolStripMenuItem.Click += new System.EventHandler(this.changeReportingCurrencyToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(241, 6);
            // 
            // asPercentageToolStripMenuItem
            // 
            this.asPercentageToolStripMenuItem.Name = "asPercentageToolStripMenuItem";
            this.asPercentageToolStripMenuItem.Size = new System.Drawing.Size(244, 22);
            this.asPercentageToolStripMenuItem.Text = "As Percentage";
            this.asPercentageToolStripMenuItem.Click += new System.EventHandler(this.asPercentageToolStripMenuItem_Click);
            // 
            // tscbViews
            // 
            this.tscbViews.Name = "tscbViews";
            this.tscbViews.Size = new System.Drawing.Size(121, 27);
            this.tscbViews.SelectedIndexChanged += new System.EventHandler(this.tscbViews_SelectedIndexChanged);
            // 
            // tsbManageViews
            // 
            this.tsbManageViews.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbManageViews.Image = ((System.Drawing.Image)(resources.GetObject("tsbManageViews.Image")));
            this.tsbManageViews.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbManageViews.Name = "tsbManageViews";
            this.tsbManageViews.Size = new System.Drawing.Size(96, 24);
            this.tsbManageViews.Text = "Manage Views...";
            this.tsbManageViews.Click += new System.EventHandler(this.tsbManageViews_Click);
            // 
            // dgvDISBS
            // 
            this.dgvDISBS.AllowDrop = true;
            this.dgvDISBS.AllowUserToAddRows = false;
            this.dgvDISBS.AllowUserToDeleteRows = false;
            this.dgvDISBS.ColumnHeadersHeight = 15;
            this.dgvDISBS.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvDISBS.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvDISBS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDISBS.Location = new System.Drawing.Point(0, 27);
            this.dgvDISBS.Name = "dgvDISBS";
            this.dgvDISBS.RowHeadersWidth = 21;
            this.dgvDISBS.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvDISBS.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvDISBS.Size = new System.Drawing.Size(1022, 740);
            this.dgvDISBS.TabIndex = 1;
            this.dgvDISBS.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvDISBS_CellValueChanged);
            this.dgvDISBS.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDISBS_CellClick);
            this.dgvDISBS.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDISBS_CellDoubleClick);
            this.dgvDISBS.CurrentCellChanged += new System.EventHandler(this.dgvDISBS_CurrentCellChanged);
            this.dgvDISBS.SelectionChanged += new System.EventHandler(this.dgvDISBS_SelectionChanged);
            // 
            // DISBSControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvDISBS);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(3, 16, 3, 16);
            this.Name = "DISBSControl";
            this.Size = new System.Drawing.Size(1022, 767);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvDISBS, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDISBS)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
