namespace RenveFen.UserControls.Calculations.CarbonX
{
    public partial class CarbonTaxControl : RenveFen.UserControls.Base.MappableControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CarbonTaxControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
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
            this.btnCalculationDocuments = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssPrepare = new System.Windows.Forms.ToolStripSeparator();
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
            this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
            this.tssClone = new System.Windows.Forms.ToolStripSeparator();
            this.dgvCTC = new Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
            this.SuspendLayout();
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 25);
            this.barDockControlTop.Manager = null;
            this.barDockControlTop.Size = new System.Drawing.Size(1192, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 780);
            this.barDockControlBottom.Manager = null;
            this.barDockControlBottom.Size = new System.Drawing.Size(1192, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 25);
            this.barDockControlLeft.Manager = null;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 755);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1192, 25);
            this.barDockControlRight.Manager = null;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 755);
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAddNew,
            this.btnDelete,
            this.btnUp,
            this.btnDown,
            this.btnAddComment,
            this.btnAttachFile,
            this.btnCalculationDocuments,
            this.btnPrint,
            this.btnExport,
            this.tssPrepare,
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
            this.btnShowMappings,
            this.tssClone});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.tsMain.Size = new System.Drawing.Size(1788, 33);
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
            this.btnGo.Size = new System.Drawing.Size(65, 29);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            this.btnGo.Visible = false;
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
            this.itlToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
            this.itlToolStripMenuItem.Text = "&ITL";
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
            this.reconToolStripMenuItem.Text = "Recon";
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
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
            this.disclosureToolStripMenuItem.Text = "Disc&losure";
            // 
            // incomeStatementToolStripMenuItem
            // 
            this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
            this.incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(258, 34);
            this.incomeStatementToolStripMenuItem.Text = "&Income Statement";
            this.incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click_1);
            // 
            // deferredTaxToolStripMenuItem
            // 
            this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            this.deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(258, 34);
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
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
            this.groupToolStripMenuItem.Text = "Grou&p";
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
            // groupITLToolStripMenuItem
            // 
            this.groupITLToolStripMenuItem.Name = "groupITLToolStripMenuItem";
            this.groupITLToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
            this.groupITLToolStripMenuItem.Text = "Income Tax &Liability";
            this.groupITLToolStripMenuItem.Click += new System.EventHandler(this.groupITLToolStripMenuItem_Click);
            // 
            // combinedCTCToolStripMenuItem
            // 
            this.combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
            this.combinedCTCToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
            this.combinedCTCToolStripMenuItem.Text = "Combined &CTC";
            this.combinedCTCToolStripMenuItem.Click += new System.EventHandler(this.combinedCTCToolStripMenuItem_Click);
            // 
            // combinedRTCToolStripMenuItem
            // 
            this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            this.combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
            this.combinedRTCToolStripMenuItem.Text = "Combined &RTC";
            this.combinedRTCToolStripMenuItem.Click += new System.EventHandler(this.combinedRTCToolStripMenuItem_Click);
            // 
            // groupCBCToolStripMenuItem
            // 
            this.groupCBCToolStripMenuItem.Name = "groupCBCToolStripMenuItem";
            this.groupCBCToolStripMenuItem.Size = new System.Drawing.Size(266, 34);
            this.groupCBCToolStripMenuItem.Text = "C&bCR";
            this.groupCBCToolStripMenuItem.Click += new System.EventHandler(this.groupCBCToolStripMenuItem_Click);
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
            // cbcToolStripMenuItem
            // 
            this.cbcToolStripMenuItem.Name = "cbcToolStripMenuItem";
            this.cbcToolStripMenuItem.Size = new System.Drawing.Size(208, 34);
            this.cbcToolStripMenuItem.Text = "C&bCR";
            this.cbcToolStripMenuItem.ToolTipText = "Country-by-Country Reporting";
            this.cbcToolStripMenuItem.Click += new System.EventHandler(this.cbcToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 33);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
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
            this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(34, 29);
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
            this.btnUp.Size = new System.Drawing.Size(34, 28);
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
            this.btnDown.Size = new System.Drawing.Size(34, 28);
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
            this.btnAddComment.Size = new System.Drawing.Size(34, 29);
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
            this.btnAttachFile.Size = new System.Drawing.Size(34, 28);
            this.btnAttachFile.Text = "Attach File";
            this.btnAttachFile.Click += new System.EventHandler(this.btnAttachFile_Click);
            // 
            // btnCalculationDocuments
            // 
            this.btnCalculationDocuments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCalculationDocuments.Enabled = false;
            this.btnCalculationDocuments.Image = global::RenveFen.Properties.Resources.documents;
            this.btnCalculationDocuments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCalculationDocuments.Name = "btnCalculationDocuments";
            this.btnCalculationDocuments.Size = new System.Drawing.Size(34, 29);
            this.btnCalculationDocuments.Text = "View Calculation Documents";
            this.btnCalculationDocuments.Visible = false;
            this.btnCalculationDocuments.Click += new System.EventHandler(this.btnCalculationDocuments_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem,
            this.pDFToolStripMenuItem});
            this.btnPrint.Enabled = false;
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(81, 29);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.Visible = false;
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(271, 34);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // pDFToolStripMenuItem
            // 
            this.pDFToolStripMenuItem.Name = "pDFToolStripMenuItem";
            this.pDFToolStripMenuItem.Size = new System.Drawing.Size(271, 34);
            this.pDFToolStripMenuItem.Text = "Da 180 PDF";
            this.pDFToolStripMenuItem.Click += new System.EventHandler(this.pDFToolStripMenuItem_Click);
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
            this.btnExport.Visible = false;
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(271, 34);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssPrepare
            // 
            this.tssPrepare.Name = "tssPrepare";
            this.tssPrepare.Size = new System.Drawing.Size(6, 34);
            this.tssPrepare.Visible = false;
            // 
            // btnSubmitReview
            // 
            this.btnSubmitReview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmitReview.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitReview.Image")));
            this.btnSubmitReview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitReview.Name = "btnSubmitReview";
            this.btnSubmitReview.Size = new System.Drawing.Size(160, 29);
            this.btnSubmitReview.Text = "Submit for Review";
            this.btnSubmitReview.Visible = false;
            this.btnSubmitReview.Click += new System.EventHandler(this.btnSubmitReview_Click);
            // 
            // btnSubmitApproval
            // 
            this.btnSubmitApproval.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmitApproval.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitApproval.Name = "btnSubmitApproval";
            this.btnSubmitApproval.Size = new System.Drawing.Size(179, 29);
            this.btnSubmitApproval.Text = "Submit for Approval";
            this.btnSubmitApproval.Visible = false;
            this.btnSubmitApproval.Click += new System.EventHandler(this.BtnSubmitApproval_Click);
            // 
            // tssReview
            // 
            this.tssReview.Name = "tssReview";
            this.tssReview.Size = new System.Drawing.Size(6, 34);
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
            this.btnReviewComments.Size = new System.Drawing.Size(45, 29);
            this.btnReviewComments.Text = "Add Review Comment";
            this.btnReviewComments.Visible = false;
            this.btnReviewComments.ButtonClick += new System.EventHandler(this.btnReviewComments_ButtonClick);
            // 
            // reviewCommentShowAllToolStripMenuItem
            // 
            this.reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
            this.reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(183, 34);
            this.reviewCommentShowAllToolStripMenuItem.Text = "Show All";
            this.reviewCommentShowAllToolStripMenuItem.Click += new System.EventHandler(this.reviewCommentShowAllToolStripMenuItem_Click);
            // 
            // tssApprove
            // 
            this.tssApprove.Name = "tssApprove";
            this.tssApprove.Size = new System.Drawing.Size(6, 34);
            this.tssApprove.Visible = false;
            // 
            // btnReviewed
            // 
            this.btnReviewed.Image = global::RenveFen.Properties.Resources.tick_blue;
            this.btnReviewed.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewed.Name = "btnReviewed";
            this.btnReviewed.Size = new System.Drawing.Size(114, 29);
            this.btnReviewed.Text = "Reviewed";
            this.btnReviewed.Visible = false;
            this.btnReviewed.Click += new System.EventHandler(this.btnReviewed_Click);
            // 
            // btnApprove
            // 
            this.btnApprove.Image = global::RenveFen.Properties.Resources.tick;
            this.btnApprove.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnApprove.Name = "btnApprove";
            this.btnApprove.Size = new System.Drawing.Size(109, 29);
            this.btnApprove.Text = "Approve";
            this.btnApprove.Visible = false;
            this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
            // 
            // btnReject
            // 
            this.btnReject.Image = global::RenveFen.Properties.Resources.cross;
            this.btnReject.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReject.Name = "btnReject";
            this.btnReject.Size = new System.Drawing.Size(86, 29);
            this.btnReject.Text = "Reject";
            this.btnReject.Visible = false;
            this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 33);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(60, 28);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(68, 33);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // tssTaxRate
            // 
            this.tssTaxRate.Name = "tssTaxRate";
            this.tssTaxRate.Size = new System.Drawing.Size(6, 33);
            // 
            // btnShowMappings
            // 
            this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
            this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowMappings.Name = "btnShowMappings";
            this.btnShowMappings.Size = new System.Drawing.Size(197, 29);
            this.btnShowMappings.Text = "Workbook Mappings...";
            this.btnShowMappings.Visible = false;
            this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
            // 
            // tssClone
            // 
            this.tssClone.Name = "tssClone";
            this.tssClone.Size = new System.Drawing.Size(6, 33);
            this.tssClone.Visible = false;
            // 
            // dgvCTC
            // 
            this.dgvCTC.AddEditContextMenu = false;
            this.dgvCTC.AllowUserToAddRows = false;
            this.dgvCTC.AllowUserToDeleteRows = false;
            this.dgvCTC.ColumnHeadersHeight = 15;
            this.dgvCTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 8F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvCTC.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvCTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCTC.Location = new System.Drawing.Point(0, 33);
            this.dgvCTC.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.dgvCTC.Name = "dgvCTC";
            this.dgvCTC.RowHeadersWidth = 21;
            this.dgvCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvCTC.Size = new System.Drawing.Size(1788, 1227);
            this.dgvCTC.TabIndex = 1;
            this.dgvCTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellClick);
            this.dgvCTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
            this.dgvCTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
            this.dgvCTC.CurrentCellChanged += new System.EventHandler(this.dgvCTC_CurrentCellChanged);
            this.dgvCTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
            // 
            // CarbonTaxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvCTC);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(21, 34, 21, 34);
            this.Name = "CarbonTaxControl";
            this.Size = new System.Drawing.Size(1788, 1260);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvCTC, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
