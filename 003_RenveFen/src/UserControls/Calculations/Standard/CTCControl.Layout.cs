namespace RenveFen.UserControls.Calculations.Standard
{
    partial class CTCControl
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CTCControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
            this.groupITLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combinedCTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combinedRTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupCBCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cbcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.btnAddComment = new System.Windows.Forms.ToolStripButton();
            this.btnAttachFile = new System.Windows.Forms.ToolStripButton();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnCalculationDocuments = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssPrepare = new System.Windows.Forms.ToolStripSeparator();
            this.btnChange = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnRate = new System.Windows.Forms.ToolStripMenuItem();
            this.btnIncomeCategories = new System.Windows.Forms.ToolStripMenuItem();
            this.editICsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.selectICsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSubmitReview = new System.Windows.Forms.ToolStripButton();
            this.btnSubmitApproval = new System.Windows.Forms.ToolStripButton();
            this.tssReview = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewComments = new System.Windows.Forms.ToolStripSplitButton();
            this.reviewCommentShowAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssApprove = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewed = new System.Windows.Forms.ToolStripButton();
            this.btnApprove = new System.Windows.Forms.ToolStripButton();
            this.btnReject = new System.Windows.Forms.ToolStripButton();
            this.tssState = new System.Windows.Forms.ToolStripSeparator();
            this.tslState = new System.Windows.Forms.ToolStripLabel();
            this.txtState = new System.Windows.Forms.ToolStripTextBox();
            this.tssTaxRate = new System.Windows.Forms.ToolStripSeparator();
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.btnFC = new RenveFen.Helpers.Components.CheckedToolstripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
            this.tssClone = new System.Windows.Forms.ToolStripSeparator();
            this.btnClone = new System.Windows.Forms.ToolStripButton();
            this.tsiManageCfcs = new System.Windows.Forms.ToolStripButton();
            this.tsbTryDeCalc = new System.Windows.Forms.ToolStripButton();
            this.btnUploadWorkbook = new System.Windows.Forms.ToolStripButton();
            this.btnDownloadworkbook = new System.Windows.Forms.ToolStripButton();
            this.dgvCTC = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
            this.splitContainerControl1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = null;
            this.barDockControlTop.Margin = new System.Windows.Forms.Padding(4);
            this.barDockControlTop.Size = new System.Drawing.Size(1391, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 1020);
            this.barDockControlBottom.Manager = null;
            this.barDockControlBottom.Margin = new System.Windows.Forms.Padding(4);
            this.barDockControlBottom.Size = new System.Drawing.Size(1391, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = null;
            this.barDockControlLeft.Margin = new System.Windows.Forms.Padding(4);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 1020);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1391, 0);
            this.barDockControlRight.Manager = null;
            this.barDockControlRight.Margin = new System.Windows.Forms.Padding(4);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 1020);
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
            this.btnAddComment,
            this.btnAttachFile,
            this.btnExport,
            this.btnCalculationDocuments,
            this.btnPrint,
            this.tssPrepare,
            this.btnChange,
            this.btnSubmitReview,
            this.btnSubmitApproval,
            this.tssReview,
            this.btnReviewComments,
            this.tssApprove,
            this.btnReviewed,
            this.btnApprove,
            this.btnReject,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssTaxRate,
            this.tssFC,
            this.btnFC,
            this.toolStripSeparator1,
            this.btnShowMappings,
            this.tssClone,
            this.btnClone,
            this.tsiManageCfcs,
            this.tsbTryDeCalc,
            this.btnDownloadworkbook,
            this.btnUploadWorkbook});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1391, 27);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dtcToolStripMenuItem,
            this.itlToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
            this.reconToolStripMenuItem,
            this.glReconToolStripMenuItem,
            this.disclosureToolStripMenuItem,
            this.groupToolStripMenuItem,
            this.journalToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem,
            this.cbcToolStripMenuItem});
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(51, 24);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.dtcToolStripMenuItem.Text = "&DTC";
            this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
            // 
            // itlToolStripMenuItem
            // 
            this.itlToolStripMenuItem.Name = "itlToolStripMenuItem";
            this.itlToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.itlToolStripMenuItem.Text = "&ITL";
            this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem,
            this.rtlToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.royaltiesToolStripMenuItem.Text = "Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
            this.rtcToolStripMenuItem.Text = "RT&C";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            // 
            // rtlToolStripMenuItem
            // 
            this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
            this.rtlToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
            this.rtlToolStripMenuItem.Text = "RT&L";
            this.rtlToolStripMenuItem.Click += new System.EventHandler(this.rtlToolStripMenuItem_Click);
            // 
            // reconToolStripMenuItem
            // 
            this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            this.reconToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.reconToolStripMenuItem.Text = "Recon";
            this.reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
            // 
            // glReconToolStripMenuItem
            // 
            this.glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
            this.glReconToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.glReconToolStripMenuItem.Text = "&GL Recon";
            this.glReconToolStripMenuItem.Click += new System.EventHandler(this.glReconToolStripMenuItem_Click);
            // 
            // disclosureToolStripMenuItem
            // 
            this.disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.disclosureToolStripMenuItem.Text = "Disc&losure";
            // 
            // incomeStatementToolStripMenuItem
            // 
            this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
            this.incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(213, 26);
            this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
            this.incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click_1);
            // 
            // deferredTaxToolStripMenuItem
            // 
            this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            this.deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(213, 26);
            this.deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
            this.deferredTaxToolStripMenuItem.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem_Click);
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.groupISToolStripMenuItem,
            this.groupDTToolStripMenuItem,
            this.groupITLToolStripMenuItem,
            this.combinedCTCToolStripMenuItem,
            this.combinedRTCToolStripMenuItem,
            this.groupCBCToolStripMenuItem});
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.groupToolStripMenuItem.Text = "Grou&p";
            // 
            // groupISToolStripMenuItem
            // 
            this.groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
            this.groupISToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            this.groupISToolStripMenuItem.Text = "&Income Statement";
            this.groupISToolStripMenuItem.Click += new System.EventHandler(this.groupISToolStripMenuItem_Click);
            // 
            // groupDTToolStripMenuItem
            // 
            this.groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
            this.groupDTToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            this.groupDTToolStripMenuItem.Text = "&Deferred Tax";
            this.groupDTToolStripMenuItem.Click += new System.EventHandler(this.groupDTToolStripMenuItem_Click);
            // 
            // groupITLToolStripMenuItem
            // 
            this.groupITLToolStripMenuItem.Name = "groupITLToolStripMenuItem";
            this.groupITLToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            this.groupITLToolStripMenuItem.Text = "Income Tax &Liability";
            this.groupITLToolStripMenuItem.Click += new System.EventHandler(this.groupITLToolStripMenuItem_Click);
            // 
            // combinedCTCToolStripMenuItem
            // 
            this.combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
            this.combinedCTCToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            this.combinedCTCToolStripMenuItem.Text = "Combined &CTC";
            this.combinedCTCToolStripMenuItem.Click += new System.EventHandler(this.combinedCTCToolStripMenuItem_Click);
            // 
            // combinedRTCToolStripMenuItem
            // 
            this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            this.combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            this.combinedRTCToolStripMenuItem.Text = "Combined &RTC";
            this.combinedRTCToolStripMenuItem.Click += new System.EventHandler(this.combinedRTCToolStripMenuItem_Click);
            // 
            // groupCBCToolStripMenuItem
            // 
            this.groupCBCToolStripMenuItem.Name = "groupCBCToolStripMenuItem";
            this.groupCBCToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            this.groupCBCToolStripMenuItem.Text = "C&bCR";
            this.groupCBCToolStripMenuItem.Click += new System.EventHandler(this.groupCBCToolStripMenuItem_Click);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.journalToolStripMenuItem.Text = "&Journal";
            this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // cbcToolStripMenuItem
            // 
            this.cbcToolStripMenuItem.Name = "cbcToolStripMenuItem";
            this.cbcToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.cbcToolStripMenuItem.Text = "C&bCR";
            this.cbcToolStripMenuItem.ToolTipText = "Country-by-Country Reporting";
            this.cbcToolStripMenuItem.Click += new System.EventHandler(this.cbcToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 27);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(29, 24);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Visible = false;
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(29, 24);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Enabled = false;
            this.btnUp.Image = global::RenveFen.Properties.Resources.triangle_up;
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(29, 24);
            this.btnUp.Text = "Move up";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Enabled = false;
            this.btnDown.Image = global::RenveFen.Properties.Resources.triangle_down;
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(29, 24);
            this.btnDown.Text = "Move down";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnAddComment
            // 
            this.btnAddComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddComment.Enabled = false;
            this.btnAddComment.Image = global::RenveFen.Properties.Resources.comment;
            this.btnAddComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(29, 24);
            this.btnAddComment.Text = "Add Comment";
            this.btnAddComment.Visible = false;
            this.btnAddComment.Click += new System.EventHandler(this.btnAddComment_Click);
            // 
            // btnAttachFile
            // 
            this.btnAttachFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAttachFile.Enabled = false;
            this.btnAttachFile.Image = global::RenveFen.Properties.Resources.attachment;
            this.btnAttachFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAttachFile.Name = "btnAttachFile";
            this.btnAttachFile.Size = new System.Drawing.Size(29, 24);
            this.btnAttachFile.Text = "Attach File";
            this.btnAttachFile.Click += new System.EventHandler(this.btnAttachFile_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectCalculationsToolStripMenuItem});
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(80, 24);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // btnCalculationDocuments
            // 
            this.btnCalculationDocuments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCalculationDocuments.Enabled = false;
            this.btnCalculationDocuments.Image = global::RenveFen.Properties.Resources.documents;
            this.btnCalculationDocuments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCalculationDocuments.Name = "btnCalculationDocuments";
            this.btnCalculationDocuments.Size = new System.Drawing.Size(29, 24);
            this.btnCalculationDocuments.Text = "View Calculation Documents";
            this.btnCalculationDocuments.Visible = false;
            this.btnCalculationDocuments.Click += new System.EventHandler(this.btnCalculationDocuments_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(67, 24);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // tssPrepare
            // 
            this.tssPrepare.Name = "tssPrepare";
            this.tssPrepare.Size = new System.Drawing.Size(6, 27);
            this.tssPrepare.Visible = false;
            // 
            // btnChange
            // 
            this.btnChange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnChange.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRate,
            this.btnIncomeCategories});
            this.btnChange.Image = ((System.Drawing.Image)(resources.GetObject("btnChange.Image")));
            this.btnChange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(82, 24);
            this.btnChange.Text = "Change...";
            // 
            // btnRate
            // 
            this.btnRate.Name = "btnRate";
            this.btnRate.Size = new System.Drawing.Size(216, 26);
            this.btnRate.Text = "Tax Rate...";
            this.btnRate.Click += new System.EventHandler(this.taxRateToolStripMenuItem_Click);
            // 
            // btnIncomeCategories
            // 
            this.btnIncomeCategories.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editICsToolStripMenuItem,
            this.toolStripSeparator2,
            this.selectICsToolStripMenuItem});
            this.btnIncomeCategories.Name = "btnIncomeCategories";
            this.btnIncomeCategories.Size = new System.Drawing.Size(216, 26);
            this.btnIncomeCategories.Text = "Income Categories";
            // 
            // editICsToolStripMenuItem
            // 
            this.editICsToolStripMenuItem.Name = "editICsToolStripMenuItem";
            this.editICsToolStripMenuItem.Size = new System.Drawing.Size(218, 26);
            this.editICsToolStripMenuItem.Text = "Create / Edit ...";
            this.editICsToolStripMenuItem.Click += new System.EventHandler(this.editICsToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(215, 6);
            // 
            // selectICsToolStripMenuItem
            // 
            this.selectICsToolStripMenuItem.Name = "selectICsToolStripMenuItem";
            this.selectICsToolStripMenuItem.Size = new System.Drawing.Size(218, 26);
            this.selectICsToolStripMenuItem.Text = "Include / Exclude ...";
            this.selectICsToolStripMenuItem.Click += new System.EventHandler(this.selectICsToolStripMenuItem_Click);
            // 
            // btnSubmitReview
            // 
            this.btnSubmitReview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmitReview.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitReview.Image")));
            this.btnSubmitReview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitReview.Name = "btnSubmitReview";
            this.btnSubmitReview.Size = new System.Drawing.Size(134, 24);
            this.btnSubmitReview.Text = "Submit for Review";
            this.btnSubmitReview.Visible = false;
            this.btnSubmitReview.Click += new System.EventHandler(this.btnSubmitReview_Click);
            // 
            // btnSubmitApproval
            // 
            this.btnSubmitApproval.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmitApproval.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitApproval.Name = "btnSubmitApproval";
            this.btnSubmitApproval.Size = new System.Drawing.Size(148, 24);
            this.btnSubmitApproval.Text = "Submit for Approval";
            this.btnSubmitApproval.Visible = false;
            this.btnSubmitApproval.Click += new System.EventHandler(this.BtnSubmitApproval_Click);
            // 
            // tssReview
            // 
            this.tssReview.Name = "tssReview";
            this.tssReview.Size = new System.Drawing.Size(6, 27);
            this.tssReview.Visible = false;
            // 
            // btnReviewComments
            // 
            this.btnReviewComments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReviewComments.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reviewCommentShowAllToolStripMenuItem});
            this.btnReviewComments.Enabled = false;
            this.btnReviewComments.Image = global::RenveFen.Properties.Resources.comments;
            this.btnReviewComments.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewComments.Name = "btnReviewComments";
            this.btnReviewComments.Size = new System.Drawing.Size(39, 24);
            this.btnReviewComments.Text = "Add Review Comment";
            this.btnReviewComments.Visible = false;
            this.btnReviewComments.ButtonClick += new System.EventHandler(this.btnReviewComments_ButtonClick);
            // 
            // reviewCommentShowAllToolStripMenuItem
            // 
            this.reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
            this.reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(150, 26);
            this.reviewCommentShowAllToolStripMenuItem.Text = "Show All";
            this.reviewCommentShowAllToolStripMenuItem.Click += new System.EventHandler(this.reviewCommentShowAllToolStripMenuItem_Click);
            // 
            // tssApprove
            // 
            this.tssApprove.Name = "tssApprove";
            this.tssApprove.Size = new System.Drawing.Size(6, 27);
            this.tssApprove.Visible = false;
            // 
            // btnReviewed
            // 
            this.btnReviewed.Image = global::RenveFen.Properties.Resources.tick_blue;
            this.btnReviewed.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewed.Name = "btnReviewed";
            this.btnReviewed.Size = new System.Drawing.Size(97, 24);
            this.btnReviewed.Text = "Reviewed";
            this.btnReviewed.Visible = false;
            this.btnReviewed.Click += new System.EventHandler(this.btnReviewed_Click);
            // 
            // btnApprove
            // 
            this.btnApprove.Image = global::RenveFen.Properties.Resources.tick;
            this.btnApprove.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnApprove.Name = "btnApprove";
            this.btnApprove.Size = new System.Drawing.Size(90, 24);
            this.btnApprove.Text = "Approve";
            this.btnApprove.Visible = false;
            this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
            // 
            // btnReject
            // 
            this.btnReject.Image = global::RenveFen.Properties.Resources.cross;
            this.btnReject.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReject.Name = "btnReject";
            this.btnReject.Size = new System.Drawing.Size(74, 24);
            this.btnReject.Text = "Reject";
            this.btnReject.Visible = false;
            this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 27);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(50, 24);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(100, 27);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // tssTaxRate
            // 
            this.tssTaxRate.Name = "tssTaxRate";
            this.tssTaxRate.Size = new System.Drawing.Size(6, 27);
            // 
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 27);
            // 
            // btnFC
            // 
            this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
            this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFC.Name = "btnFC";
            this.btnFC.Size = new System.Drawing.Size(162, 24);
            this.btnFC.Text = "Functional Currency";
            this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // btnShowMappings
            // 
            this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
            this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowMappings.Name = "btnShowMappings";
            this.btnShowMappings.Size = new System.Drawing.Size(160, 24);
            this.btnShowMappings.Text = "Workbook Mappings...";
            this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
            // 
            // tssClone
            // 
            this.tssClone.Name = "tssClone";
            this.tssClone.Size = new System.Drawing.Size(6, 27);
            this.tssClone.Visible = false;
            // 
            // btnClone
            // 
            this.btnClone.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnClone.Image = ((System.Drawing.Image)(resources.GetObject("btnClone.Image")));
            this.btnClone.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClone.Name = "btnClone";
            this.btnClone.Size = new System.Drawing.Size(60, 24);
            this.btnClone.Text = "Clone...";
            this.btnClone.ToolTipText = "Clone the latest mappings and workbook from an existing company";
            this.btnClone.Visible = false;
            this.btnClone.Click += new System.EventHandler(this.btnClone_Click);
            // 
            // tsiManageCfcs
            // 
            this.tsiManageCfcs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsiManageCfcs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiManageCfcs.Name = "tsiManageCfcs";
            this.tsiManageCfcs.Size = new System.Drawing.Size(105, 24);
            this.tsiManageCfcs.Text = "Manage CFC\'s";
            this.tsiManageCfcs.Click += new System.EventHandler(this.tsiManageCfcs_Click);
            // 
            // tsbTryDeCalc
            // 
            this.tsbTryDeCalc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbTryDeCalc.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTryDeCalc.Name = "tsbTryDeCalc";
            this.tsbTryDeCalc.Size = new System.Drawing.Size(210, 24);
            this.tsbTryDeCalc.Text = "Recalculate Designated Entity";
            this.tsbTryDeCalc.Click += new System.EventHandler(this.tsbTryDeCalc_Click);
            // 
            // btnUploadWorkbook
            // 
            this.btnUploadWorkbook.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUploadWorkbook.Name = "btnUploadWorkbook";
            this.btnUploadWorkbook.Size = new System.Drawing.Size(130, 24);
            this.btnUploadWorkbook.Text = "Import Workbook";
            this.btnUploadWorkbook.Click += new System.EventHandler(this.btnImportWorkbook_Click);
            // 
            // btnDownloadworkbook
            // 
            this.btnDownloadworkbook.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDownloadworkbook.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDownloadworkbook.Name = "btnDownloadworkbook";
            this.btnDownloadworkbook.Size = new System.Drawing.Size(130, 24);
            this.btnDownloadworkbook.Text = "Extract Workbook";
            this.btnDownloadworkbook.Click += new System.EventHandler(this.btnExtractworkbook_Click);
            // 
            // dgvCTC
            // 
            this.dgvCTC.AddEditContextMenu = false;
            this.dgvCTC.AllowUserToAddRows = false;
            this.dgvCTC.AllowUserToDeleteRows = false;
            this.dgvCTC.ColumnHeadersHeight = 15;
            this.dgvCTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 7.8F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvCTC.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvCTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCTC.Location = new System.Drawing.Point(0, 0);
            this.dgvCTC.Margin = new System.Windows.Forms.Padding(5);
            this.dgvCTC.Name = "dgvCTC";
            this.dgvCTC.RowHeadersWidth = 21;
            this.dgvCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvCTC.Size = new System.Drawing.Size(1391, 993);
            this.dgvCTC.TabIndex = 1;
            this.dgvCTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellClick);
            this.dgvCTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
            this.dgvCTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
            this.dgvCTC.CurrentCellChanged += new System.EventHandler(this.dgvCTC_CurrentCellChanged);
            this.dgvCTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
            this.dgvCTC.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvCTC_KeyDown);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 27);
            this.splitContainerControl1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.dgvCTC);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
            this.splitContainerControl1.Size = new System.Drawing.Size(1391, 993);
            this.splitContainerControl1.SplitterPosition = 691;
            this.splitContainerControl1.TabIndex = 5;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // CTCControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(10, 21, 10, 21);
            this.Name = "CTCControl";
            this.Size = new System.Drawing.Size(1391, 1020);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.splitContainerControl1, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
            this.splitContainerControl1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
