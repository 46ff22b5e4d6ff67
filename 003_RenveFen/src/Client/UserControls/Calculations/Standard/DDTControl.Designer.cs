namespace RenveFen.Client.UserControls.Calculations.Standard
{
    partial class DDTControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DDTControl));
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
                this.incomeStatementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
                this.testMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tssVA = new System.Windows.Forms.ToolStripSeparator();
                this.btnVA = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
                this.tssFC = new System.Windows.Forms.ToolStripSeparator();
                this.btnCurrency = new System.Windows.Forms.ToolStripDropDownButton();
                this.functionalCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.reportingCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
                this.changeReportingCurrencyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tscbViews = new System.Windows.Forms.ToolStripComboBox();
                this.tsbManageViews = new System.Windows.Forms.ToolStripButton();
                this.dgvDDT = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvDDT)).BeginInit();
                this.SuspendLayout();
                //
                // tsMain
                //
                this.tsMain.ImageScalingSize = new System.Drawing.Size(24, 24);
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAddNew,
            this.btnDelete,
            this.btnSwap,
            this.btnUp,
            this.btnDown,
            this.btnPrint,
            this.btnExport,
            this.tssReview,
            this.btnReviewComment,
            this.tssMapping,
            this.btnMapping,
            this.tssVA,
            this.btnVA,
            this.tssFC,
            this.btnCurrency,
            this.tscbViews,
            this.tsbManageViews});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
                this.tsMain.Size = new System.Drawing.Size(1592, 34);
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
                this.btnGo.Size = new System.Drawing.Size(65, 29);
                this.btnGo.Text = "&Go...";
                this.btnGo.ToolTipText = "Navigate to related calculations";
                //
                // ctcToolStripMenuItem
                //
                this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
                this.ctcToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.ctcToolStripMenuItem.Text = "&CTC";
                this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
                //
                // dtcToolStripMenuItem
                //
                this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
                this.dtcToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.dtcToolStripMenuItem.Text = "&DTC";
                this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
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
                this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.royaltiesToolStripMenuItem.Text = "Royalties";
                //
                // rtcToolStripMenuItem
                //
                this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
                this.rtcToolStripMenuItem.Size = new System.Drawing.Size(143, 34);
                this.rtcToolStripMenuItem.Text = "RT&C";
                this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
                //
                // rtlToolStripMenuItem
                //
                this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
                this.rtlToolStripMenuItem.Size = new System.Drawing.Size(143, 34);
                this.rtlToolStripMenuItem.Text = "RT&L";
                this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
                //
                // reconToolStripMenuItem
                //
                this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
                this.reconToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.reconToolStripMenuItem.Text = "&Recon";
                this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
                //
                // glReconToolStripMenuItem
                //
                this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
                this.glReconToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.glReconToolStripMenuItem.Text = "&GL Recon";
                this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
                //
                // disclosureToolStripMenuItem
                //
                this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.incomeStatementToolStripMenuItem});
                this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
                this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.disclosureToolStripMenuItem.Text = "Disc&losure";
                //
                // incomeStatementToolStripMenuItem
                //
                this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
                this.incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(258, 34);
                this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
                this.incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click);
                //
                // groupToolStripMenuItem
                //
                this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupISToolStripMenuItem,
            this.groupDTToolStripMenuItem,
            this.groupCTLToolStripMenuItem});
                this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
                this.groupToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.groupToolStripMenuItem.Text = "G&roup";
                //
                // groupISToolStripMenuItem
                //
                this.groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
                this.groupISToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
                this.groupISToolStripMenuItem.Text = "&Income Statement";
                this.groupISToolStripMenuItem.Click += new System.EventHandler(this.groupISToolStripMenuItem_Click);
                //
                // groupDTToolStripMenuItem
                //
                this.groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
                this.groupDTToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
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
                this.journalToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.journalToolStripMenuItem.Text = "&Journal";
                this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
                //
                // trialBalanceToolStripMenuItem
                //
                this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
                this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
                this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
                this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
                //
                // workbookToolStripMenuItem
                //
                this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
                this.workbookToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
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
                this.btnAddNew.Size = new System.Drawing.Size(34, 29);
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
                this.btnDelete.Size = new System.Drawing.Size(34, 29);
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
                this.btnSwap.Size = new System.Drawing.Size(34, 29);
                this.btnSwap.Text = "Swap Item";
                this.btnSwap.Visible = false;
                this.btnSwap.Click += new System.EventHandler(this.btnSwap_Click);
                //
                // btnUp
                //
                this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnUp.Enabled = false;
                this.btnUp.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
                this.btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnUp.Name = "btnUp";
                this.btnUp.Size = new System.Drawing.Size(34, 29);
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
                this.btnDown.Size = new System.Drawing.Size(34, 29);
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
                this.btnPrint.Size = new System.Drawing.Size(81, 29);
                this.btnPrint.Text = "&Print...";
                this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
                //
                // selectPrintCalculationsToolStripMenuItem
                //
                this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
                this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(271, 34);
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
                this.btnExport.Size = new System.Drawing.Size(96, 29);
                this.btnExport.Text = "Export...";
                this.btnExport.ToolTipText = "Export...";
                this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
                //
                // selectCalculationsToolStripMenuItem
                //
                this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
                this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(271, 34);
                this.selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
                this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
                //
                // tssReview
                //
                this.tssReview.Name = "tssReview";
                this.tssReview.Size = new System.Drawing.Size(6, 34);
                this.tssReview.Visible = false;
                //
                // btnReviewComment
                //
                this.btnReviewComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnReviewComment.Enabled = false;
                this.btnReviewComment.Image = global::RenveFen.Client.Properties.Resources.comments;
                this.btnReviewComment.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnReviewComment.Name = "btnReviewComment";
                this.btnReviewComment.Size = new System.Drawing.Size(34, 29);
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
                this.btnMapping.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.currentYearMappingsToolStripMenuItem,
            this.previousYearMappingsToolStripMenuItem,
            this.testMappingToolStripMenuItem});
                this.btnMapping.Image = ((System.Drawing.Image)(resources.GetObject("btnMapping.Image")));
                this.btnMapping.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnMapping.Name = "btnMapping";
                this.btnMapping.Size = new System.Drawing.Size(110, 29);
                this.btnMapping.Text = "&Mappings";
                //
                // currentYearMappingsToolStripMenuItem
                //
                this.currentYearMappingsToolStripMenuItem.Name = "currentYearMappingsToolStripMenuItem";
                this.currentYearMappingsToolStripMenuItem.Size = new System.Drawing.Size(315, 34);
                this.currentYearMappingsToolStripMenuItem.Text = "Current Year Mappings...";
                this.currentYearMappingsToolStripMenuItem.Click += new System.EventHandler(this.currentYearMappingsToolStripMenuItem_Click);
                //
                // previousYearMappingsToolStripMenuItem
                //
                this.previousYearMappingsToolStripMenuItem.Name = "previousYearMappingsToolStripMenuItem";
                this.previousYearMappingsToolStripMenuItem.Size = new System.Drawing.Size(315, 34);
                this.previousYearMappingsToolStripMenuItem.Text = "Previous Year Mappings...";
                this.previousYearMappingsToolStripMenuItem.Click += new System.EventHandler(this.previousYearMappingsToolStripMenuItem_Click);
                this.testMappingToolStripMenuItem.Name = "testMappingToolStripMenuItem";
                this.testMappingToolStripMenuItem.Size = new System.Drawing.Size(315, 34);
                this.testMappingToolStripMenuItem.Text = "TestMapping";
                this.testMappingToolStripMenuItem.Click += new System.EventHandler(this.testMappingToolStripMenuItem_Click);
                //
                // tssVA
                //
                this.tssVA.Name = "tssVA";
                this.tssVA.Size = new System.Drawing.Size(6, 25);
                //
                // btnVA
                //
                this.btnVA.Checked = true;
                this.btnVA.CheckState = System.Windows.Forms.CheckState.Checked;
                this.btnVA.Image = ((System.Drawing.Image)(resources.GetObject("btnVA.Image")));
                this.btnVA.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnVA.Name = "btnVA";
                this.btnVA.Size = new System.Drawing.Size(198, 29);
                this.btnVA.Text = "&Valuation Allowance";
                this.btnVA.Click += new System.EventHandler(this.btnVA_Click);
                //
                // tssFC
                //
                this.tssFC.Name = "tssFC";
                this.tssFC.Size = new System.Drawing.Size(6, 25);
                //
                // btnCurrency
                //
                this.btnCurrency.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnCurrency.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.functionalCurrencyToolStripMenuItem,
            this.reportingCurrencyToolStripMenuItem,
            this.toolStripMenuItem1,
            this.changeReportingCurrencyToolStripMenuItem});
                this.btnCurrency.Image = ((System.Drawing.Image)(resources.GetObject("btnCurrency.Image")));
                this.btnCurrency.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnCurrency.Name = "btnCurrency";
                this.btnCurrency.Size = new System.Drawing.Size(86, 29);
                this.btnCurrency.Text = "Show...";
                //
                // functionalCurrencyToolStripMenuItem
                //
                this.functionalCurrencyToolStripMenuItem.Name = "functionalCurrencyToolStripMenuItem";
                this.functionalCurrencyToolStripMenuItem.Size = new System.Drawing.Size(363, 34);
                this.functionalCurrencyToolStripMenuItem.Text = "Functional Currency";
                this.functionalCurrencyToolStripMenuItem.Click += new System.EventHandler(this.functionalCurrencyToolStripMenuItem_Click);
                //
                // reportingCurrencyToolStripMenuItem
                //
                this.reportingCurrencyToolStripMenuItem.Name = "reportingCurrencyToolStripMenuItem";
                this.reportingCurrencyToolStripMenuItem.Size = new System.Drawing.Size(363, 34);
                this.reportingCurrencyToolStripMenuItem.Text = "Presentation Currency";
                this.reportingCurrencyToolStripMenuItem.Click += new System.EventHandler(this.reportingCurrencyToolStripMenuItem_Click);
                //
                // toolStripMenuItem1
                //
                this.toolStripMenuItem1.Name = "toolStripMenuItem1";
                this.toolStripMenuItem1.Size = new System.Drawing.Size(227, 6);
                //
                // changeReportingCurrencyToolStripMenuItem
                //
                this.changeReportingCurrencyToolStripMenuItem.Name = "changeReportingCurrencyToolStripMenuItem";
                this.changeReportingCurrencyToolStripMenuItem.Size = new System.Drawing.Size(363, 34);
                this.changeReportingCurrencyToolStripMenuItem.Text = "Change Presentation Currency...";
                this.changeReportingCurrencyToolStripMenuItem.Click += new System.EventHandler(this.changeReportingCurrencyToolStripMenuItem_Click);
                //
                // tscbViews
                //
                this.tscbViews.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.tscbViews.Name = "tscbViews";
                this.tscbViews.Size = new System.Drawing.Size(180, 34);
                this.tscbViews.ToolTipText = "Current view - change view by selecting another from the list";
                this.tscbViews.SelectedIndexChanged += new System.EventHandler(this.tscbViews_SelectedIndexChanged);
                //
                // tsbManageViews
                //
                this.tsbManageViews.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.tsbManageViews.Image = ((System.Drawing.Image)(resources.GetObject("tsbManageViews.Image")));
                this.tsbManageViews.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.tsbManageViews.Name = "tsbManageViews";
                this.tsbManageViews.Size = new System.Drawing.Size(142, 29);
                this.tsbManageViews.Text = "Manage Views...";
                this.tsbManageViews.Click += new System.EventHandler(this.tsbManageViews_Click);
                //
                // dgvDDT
                //
                this.dgvDDT._showFC = false;
                this.dgvDDT.AllowDrop = true;
                this.dgvDDT.AllowUserToAddRows = false;
                this.dgvDDT.AllowUserToDeleteRows = false;
                this.dgvDDT.ColumnHeadersHeight = 15;
                this.dgvDDT.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                this.dgvDDT.CurrentCalcHeaderID = 0;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8F);
                dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvDDT.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvDDT.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvDDT.Location = new System.Drawing.Point(0, 34);
                this.dgvDDT.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.dgvDDT.Name = "dgvDDT";
                this.dgvDDT.RowHeadersWidth = 21;
                this.dgvDDT.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                this.dgvDDT.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvDDT.Size = new System.Drawing.Size(1592, 1190);
                this.dgvDDT.TabIndex = 1;
                this.dgvDDT.TaxPeriodID = 0;
                this.dgvDDT.TaxYearID = 0;
                this.dgvDDT.ThisCalcOptions = null;
                this.dgvDDT.ThisCalculation = null;
                this.dgvDDT.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvDDT_CellValueChanged);
                this.dgvDDT.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDDT_CellClick);
                this.dgvDDT.CurrentCellChanged += new System.EventHandler(this.dgvDDT_CurrentCellChanged);
                this.dgvDDT.SelectionChanged += new System.EventHandler(this.dgvDDT_SelectionChanged);
                //
                // DDTControl
                //
                this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.dgvDDT);
                this.Controls.Add(this.tsMain);
                this.Margin = new System.Windows.Forms.Padding(21, 34, 21, 34);
                this.Name = "DDTControl";
                this.Size = new System.Drawing.Size(1592, 1224);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvDDT, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvDDT)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();

        }

        #endregion
    }
}
