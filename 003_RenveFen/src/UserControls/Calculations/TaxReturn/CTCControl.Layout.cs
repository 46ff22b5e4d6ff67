/*
 * Builds the control's layout: a toolbar whose buttons are wired to handlers, above a grid filling
 * the split container's only visible panel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CTCControl));

        /// <summary>
        /// Trace entry and exit are logged only when the logger allows it; on any exception the
        /// exit is traced with it and the exception rethrown.
        /// </summary>
        void InitializeComponent()
        {
            const string traceMethodName = "InitializeComponent()";
            Tuple<string, string>[] traceConfiguration = new[] { Tuple.Create("traceLevel", "5") };
            long traceStart = 0;
            if (Logger.ShouldTrace(traceMethodName, traceConfiguration, (string[])null, (object[])null))
            {
                Logger.TraceEnter(traceMethodName, traceConfiguration, (string[])null, (object[])null);
                traceStart = Stopwatch.GetTimestamp();
            }
                try { 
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
                    this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.combinedCTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.combinedRTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
                    this.btnChange = new System.Windows.Forms.ToolStripDropDownButton();
                    this.btnRate = new System.Windows.Forms.ToolStripMenuItem();
                    this.tssFC = new System.Windows.Forms.ToolStripSeparator();
                    this.btnFC = new Helpers.Components.CheckedToolstripButton();
                    this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                    this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
                    this.tsiManageCfcs = new System.Windows.Forms.ToolStripButton();
                    this.dgvCTC = new Helpers.GridView.OneClickEditSpanningDataGridView();
                    this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
                    this.tsbTryDeCalc = new System.Windows.Forms.ToolStripButton();
                    this.tsMain.SuspendLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
                    this.SuspendLayout();
                    // 
                    // barDockControlTop
                    // 
                    this.barDockControlTop.CausesValidation = false;
                    this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
                    this.barDockControlTop.Location = new System.Drawing.Point(0, 25);
                    this.barDockControlTop.Size = new System.Drawing.Size(1192, 0);
                    // 
                    // barDockControlBottom
                    // 
                    this.barDockControlBottom.CausesValidation = false;
                    this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
                    this.barDockControlBottom.Location = new System.Drawing.Point(0, 780);
                    this.barDockControlBottom.Size = new System.Drawing.Size(1192, 0);
                    // 
                    // barDockControlLeft
                    // 
                    this.barDockControlLeft.CausesValidation = false;
                    this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
                    this.barDockControlLeft.Location = new System.Drawing.Point(0, 25);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 755);
                    // 
                    // barDockControlRight
                    // 
                    this.barDockControlRight.CausesValidation = false;
                    this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
                    this.barDockControlRight.Location = new System.Drawing.Point(1192, 25);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 755);
                    // 
                    // tsMain
                    // 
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
            this.btnChange,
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
            this.tsiManageCfcs,
            this.tsbTryDeCalc});
                    this.tsMain.Location = new System.Drawing.Point(0, 0);
                    this.tsMain.Name = "tsMain";
                    this.tsMain.Size = new System.Drawing.Size(1192, 25);
                    this.tsMain.TabIndex = 0;
                    this.tsMain.Text = "Main Menu";
                    // 
                    // btnGo
                    // 
                    this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dtcToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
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
                    // dtcToolStripMenuItem
                    // 
                    this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
                    this.dtcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                    this.dtcToolStripMenuItem.Text = "&DTC";
                    this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
                    // 
                    // royaltiesToolStripMenuItem
                    // 
                    this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem});
                    this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
                    this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                    this.royaltiesToolStripMenuItem.Text = "&Royalties";
                    // 
                    // rtcToolStripMenuItem
                    // 
                    this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
                    this.rtcToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
                    this.rtcToolStripMenuItem.Text = "RTC";
                    this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
                    // 
                    // groupToolStripMenuItem
                    // 
                    this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.combinedCTCToolStripMenuItem,
            this.combinedRTCToolStripMenuItem});
                    this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
                    this.groupToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                    this.groupToolStripMenuItem.Text = "&Group";
                    // 
                    // combinedCTCToolStripMenuItem
                    // 
                    this.combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
                    this.combinedCTCToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
                    this.combinedCTCToolStripMenuItem.Text = "Combined &CTC";
                    this.combinedCTCToolStripMenuItem.Click += new System.EventHandler(this.combinedCTCToolStripMenuItem_Click);
                    // 
                    // combinedRTCToolStripMenuItem
                    // 
                    this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
                    this.combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
                    this.combinedRTCToolStripMenuItem.Text = "Combined &RTC";
                    this.combinedRTCToolStripMenuItem.Click += new System.EventHandler(this.combinedRTCToolStripMenuItem_Click);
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
                    this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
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
                    this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
                    this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnDelete.Name = "btnDelete";
                    this.btnDelete.Size = new System.Drawing.Size(23, 22);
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
                    this.btnUp.Size = new System.Drawing.Size(23, 22);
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
                    this.btnDown.Size = new System.Drawing.Size(23, 22);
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
                    this.btnAddComment.Size = new System.Drawing.Size(23, 22);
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
                    this.btnAttachFile.Size = new System.Drawing.Size(23, 22);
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
                    this.btnCalculationDocuments.Size = new System.Drawing.Size(23, 22);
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
                    this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
                    this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
                    // 
                    // tssPrepare
                    // 
                    this.tssPrepare.Name = "tssPrepare";
                    this.tssPrepare.Size = new System.Drawing.Size(6, 25);
                    this.tssPrepare.Visible = false;
                    // 
                    // btnSubmitReview
                    // 
                    this.btnSubmitReview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.btnSubmitReview.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitReview.Image")));
                    this.btnSubmitReview.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnSubmitReview.Name = "btnSubmitReview";
                    this.btnSubmitReview.Size = new System.Drawing.Size(107, 22);
                    this.btnSubmitReview.Text = "Submit for Review";
                    this.btnSubmitReview.Visible = false;
                    this.btnSubmitReview.Click += new System.EventHandler(this.btnSubmitReview_Click);
                    // 
                    // btnSubmitApproval
                    // 
                    this.btnSubmitApproval.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.btnSubmitApproval.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitApproval.Image")));
                    this.btnSubmitApproval.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnSubmitApproval.Name = "btnSubmitApproval";
                    this.btnSubmitApproval.Size = new System.Drawing.Size(118, 22);
                    this.btnSubmitApproval.Text = "Submit for Approval";
                    this.btnSubmitApproval.Visible = false;
                    this.btnSubmitApproval.Click += new System.EventHandler(this.btnSubmitApproval_Click);
                    // 
                    // tssReview
                    // 
                    this.tssReview.Name = "tssReview";
                    this.tssReview.Size = new System.Drawing.Size(6, 25);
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
                    this.btnReviewComments.Size = new System.Drawing.Size(32, 22);
                    this.btnReviewComments.Text = "Add Review Comment";
                    this.btnReviewComments.Visible = false;
                    this.btnReviewComments.ButtonClick += new System.EventHandler(this.btnReviewComments_ButtonClick);
                    // 
                    // reviewCommentShowAllToolStripMenuItem
                    // 
                    this.reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
                    this.reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
                    this.reviewCommentShowAllToolStripMenuItem.Text = "Show All";
                    this.reviewCommentShowAllToolStripMenuItem.Click += new System.EventHandler(this.reviewCommentShowAllToolStripMenuItem_Click);
                    // 
                    // tssApprove
                    // 
                    this.tssApprove.Name = "tssApprove";
                    this.tssApprove.Size = new System.Drawing.Size(6, 25);
                    this.tssApprove.Visible = false;
                    // 
                    // btnReviewed
                    // 
                    this.btnReviewed.Image = global::RenveFen.Properties.Resources.tick_blue;
                    this.btnReviewed.ImageTransparentColor = System.Drawing.Color.Transparent;
                    this.btnReviewed.Name = "btnReviewed";
                    this.btnReviewed.Size = new System.Drawing.Size(77, 22);
                    this.btnReviewed.Text = "Reviewed";
                    this.btnReviewed.Visible = false;
                    this.btnReviewed.Click += new System.EventHandler(this.btnReviewed_Click);
                    // 
                    // btnApprove
                    // 
                    this.btnApprove.Image = global::RenveFen.Properties.Resources.tick;
                    this.btnApprove.ImageTransparentColor = System.Drawing.Color.Transparent;
                    this.btnApprove.Name = "btnApprove";
                    this.btnApprove.Size = new System.Drawing.Size(72, 22);
                    this.btnApprove.Text = "Approve";
                    this.btnApprove.Visible = false;
                    this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
                    // 
                    // btnReject
                    // 
                    this.btnReject.Image = global::RenveFen.Properties.Resources.cross;
                    this.btnReject.ImageTransparentColor = System.Drawing.Color.Transparent;
                    this.btnReject.Name = "btnReject";
                    this.btnReject.Size = new System.Drawing.Size(59, 22);
                    this.btnReject.Text = "Reject";
                    this.btnReject.Visible = false;
                    this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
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
                    this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
                    this.txtState.Name = "txtState";
                    this.txtState.ReadOnly = true;
                    this.txtState.Size = new System.Drawing.Size(100, 25);
                    this.txtState.ToolTipText = "Calculation State";
                    // 
                    // tssTaxRate
                    // 
                    this.tssTaxRate.Name = "tssTaxRate";
                    this.tssTaxRate.Size = new System.Drawing.Size(6, 25);
                    // 
                    // btnChange
                    // 
                    this.btnChange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.btnChange.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRate});
                    this.btnChange.Image = ((System.Drawing.Image)(resources.GetObject("btnChange.Image")));
                    this.btnChange.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnChange.Name = "btnChange";
                    this.btnChange.Size = new System.Drawing.Size(70, 22);
                    this.btnChange.Text = "Change...";
                    // 
                    // btnRate
                    // 
                    this.btnRate.Name = "btnRate";
                    this.btnRate.Size = new System.Drawing.Size(180, 22);
                    this.btnRate.Text = "Tax Rate...";
                    this.btnRate.Click += new System.EventHandler(this.taxRateToolStripMenuItem_Click);
                    // 
                    // tssFC
                    // 
                    this.tssFC.Name = "tssFC";
                    this.tssFC.Size = new System.Drawing.Size(6, 25);
                    this.tssFC.Visible = false;
                    // 
                    // btnFC
                    // 
                    this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
                    this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.btnFC.Name = "btnFC";
                    this.btnFC.Size = new System.Drawing.Size(134, 20);
                    this.btnFC.Text = "Functional Currency";
                    this.btnFC.Visible = false;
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
                    this.btnShowMappings.Size = new System.Drawing.Size(131, 19);
                    this.btnShowMappings.Text = "Workbook Mappings...";
                    this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
                    // 
                    // tsiManageCfcs
                    // 
                    this.tsiManageCfcs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.tsiManageCfcs.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.tsiManageCfcs.Name = "tsiManageCfcs";
                    this.tsiManageCfcs.Size = new System.Drawing.Size(87, 19);
                    this.tsiManageCfcs.Text = "Manage CFC\'s";
                    this.tsiManageCfcs.Click += new System.EventHandler(this.tsiManageCfcs_Click);
                    // 
                    // tsbTryDeCalc
                    // 
                    this.tsbTryDeCalc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.tsbTryDeCalc.Image = ((System.Drawing.Image)(resources.GetObject("tsbTryDeCalc.Image")));
                    this.tsbTryDeCalc.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.tsbTryDeCalc.Name = "tsbTryDeCalc";
                    this.tsbTryDeCalc.Size = new System.Drawing.Size(69, 22);
                    this.tsbTryDeCalc.Text = "Recalculate Designated Entity";
                    this.tsbTryDeCalc.Click += new System.EventHandler(this.tsbTryDeCalc_Click);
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
                    dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
                    dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
                    dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                    dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                    dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                    this.dgvCTC.DefaultCellStyle = dataGridViewCellStyle1;
                    this.dgvCTC.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.dgvCTC.Location = new System.Drawing.Point(0, 0);
                    this.dgvCTC.Margin = new System.Windows.Forms.Padding(4);
                    this.dgvCTC.Name = "dgvCTC";
            this.dgvCTC.RowHeadersWidth = 21;
                    this.dgvCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                    this.dgvCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                    this.dgvCTC.Size = new System.Drawing.Size(1192, 755);
                    this.dgvCTC.TabIndex = 1;
                    this.dgvCTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellClick);
                    this.dgvCTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
                    this.dgvCTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
                    this.dgvCTC.CurrentCellChanged += new System.EventHandler(this.dgvCTC_CurrentCellChanged);
                    this.dgvCTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
                    // 
                    // splitContainerControl1
                    // 
                    this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.splitContainerControl1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
                    this.splitContainerControl1.Location = new System.Drawing.Point(0, 25);
                    this.splitContainerControl1.Name = "splitContainerControl1";
                    // 
                    // splitContainerControl1.Panel1
                    // 
                    this.splitContainerControl1.Panel1.Controls.Add(this.dgvCTC);
                    this.splitContainerControl1.Panel1.Location = new System.Drawing.Point(0, 0);
                    this.splitContainerControl1.Panel1.Name = "";
                    this.splitContainerControl1.Panel1.Size = new System.Drawing.Size(1192, 755);
                    this.splitContainerControl1.Panel1.TabIndex = 0;
                    this.splitContainerControl1.Panel1.Text = "Panel1";
                    // 
                    // splitContainerControl1.Panel2
                    // 
                    this.splitContainerControl1.Panel2.Location = new System.Drawing.Point(0, 0);
                    this.splitContainerControl1.Panel2.Name = "";
                    this.splitContainerControl1.Panel2.TabIndex = 1;
                    this.splitContainerControl1.Panel2.Text = "Panel2";
                    this.splitContainerControl1.Panel2.Visible = false;
                    this.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
                    this.splitContainerControl1.Size = new System.Drawing.Size(1192, 755);
                    this.splitContainerControl1.SplitterPosition = 596;
                    this.splitContainerControl1.TabIndex = 4;
                    this.splitContainerControl1.Text = "splitContainerControl1";
                    // 
                    // CTCControl
                    // 
                    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                    this.Controls.Add(this.splitContainerControl1);
                    this.Controls.Add(this.tsMain);
                    this.Name = "CTCControl";
                    this.Size = new System.Drawing.Size(1192, 780);
                    this.tsMain.ResumeLayout(false);
                    this.tsMain.PerformLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
                    this.ResumeLayout(false);
            this.PerformLayout();
                } catch(Exception exception)  {
                    string[] traceParameterNames = new[] { "$exception" };
                    object[] traceParameterValues = new object[] { exception };
                    traceConfiguration = new[] { Tuple.Create("traceLevel", "5") };
                    if (Logger.ShouldTrace(traceMethodName, traceConfiguration, traceParameterNames, traceParameterValues))
                    {
                        Logger.TraceLeave(traceMethodName, traceConfiguration, traceStart, Stopwatch.GetTimestamp(), traceParameterNames, traceParameterValues);
                    }
                    throw;
                }
            traceConfiguration = new[] { Tuple.Create("traceLevel", "5") };
            if (Logger.ShouldTrace(traceMethodName, traceConfiguration, (string[])null, (object[])null))
            {
                Logger.TraceLeave(traceMethodName, traceConfiguration, traceStart, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }
    }
}
