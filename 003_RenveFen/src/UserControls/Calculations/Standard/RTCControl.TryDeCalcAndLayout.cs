/*
 * Wires the "Recalculate Designated Entity" toolbar button to a server call, disposes designer
 * components, and builds the toolbar and grid layout. All three methods share one tracing pattern.
 * ShouldTrace gates the entry trace and the start timestamp. A matching TraceLeave is logged on
 * success, or with the exception just before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        /// <summary>
        /// One static logger is shared by every RTCControl instance and by all three methods.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RTCControl));
        private void tsbTryDeCalc_Click(object sender, EventArgs e)
        {
            const string method = "tsbTryDeCalc_Click(Object, EventArgs)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var paramNames = new[] { "sender", "e" };
            var paramValues = new object[] { sender, e };
            // Stays 0 when the entry trace is skipped, so a later TraceLeave receives 0 as its
            // start.
            long startTimestamp = 0;
            if (logger.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                logger.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // CalculationID is sent under the key "TaxPeriodID" along with LockInfo; DoRefresh
                // runs only if this call returns without throwing.
                RenveFen.Helpers.Utils.ServerPostCall<string>("RTC/TryDeCalc", new Dictionary<string, object> { { "TaxPeriodID", CalculationID } , { "LockInfo", LockInfo } });
                DoRefresh();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                traceConfig = new[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace(method, traceConfig, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace, so callers see the server or
                // refresh failure unchanged after the leave trace.
                throw;
            }
            traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace(method, traceConfig, null, null))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
        protected override void Dispose(bool disposing)
        {
            const string method = "Dispose(Boolean)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var paramNames = new[] { "disposing" };
            var paramValues = new object[] { disposing };
            long startTimestamp = 0;
            if (logger.ShouldTrace(method, traceConfig, paramNames, paramValues))
            {
                logger.TraceEnter(method, traceConfig, paramNames, paramValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // When disposing is false, the managed components are left alone; the null check
                // covers a control whose components container was never assigned.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // Runs after the components are released, so the base class cleanup still happens.
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                traceConfig = new[] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace(method, traceConfig, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace(method, traceConfig, null, null))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Traced at level 5 rather than 2. The two SetChildIndex calls leave the grid at index 0,
        /// so WinForms docks the toolstrip to the top first and the grid fills the space beneath
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            const string method = "InitializeComponent()";
            var traceConfig = new[] { Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (logger.ShouldTrace(method, traceConfig, null, null))
            {
                logger.TraceEnter(method, traceConfig, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenveFen.UserControls.Calculations.Standard.RTCControl));
                System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
                this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
                this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
                this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tssReview = new System.Windows.Forms.ToolStripSeparator();
                this.btnReviewComments = new System.Windows.Forms.ToolStripSplitButton();
                this.reviewCommentShowAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tssState = new System.Windows.Forms.ToolStripSeparator();
                this.tslState = new System.Windows.Forms.ToolStripLabel();
                this.txtState = new System.Windows.Forms.ToolStripTextBox();
                this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
                this.tsbTryDeCalc = new System.Windows.Forms.ToolStripButton();
                this.dgvRTC = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvRTC)).BeginInit();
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
            this.btnAddComment,
            this.btnAttachFile,
            this.btnCalculationDocuments,
            this.btnPrint,
            this.btnExport,
            this.tssReview,
            this.btnReviewComments,
            this.tssState,
            this.tslState,
            this.txtState,
            this.toolStripSeparator1,
            this.btnShowMappings,
            this.tsbTryDeCalc});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(1473, 27);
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
            this.workbookToolStripMenuItem,
            this.cbcToolStripMenuItem});
                this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
                this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnGo.Name = "btnGo";
                this.btnGo.Size = new System.Drawing.Size(51, 24);
                this.btnGo.Text = "&Go...";
                this.btnGo.ToolTipText = "Navigate to related calculations";
                // 
                // ctcToolStripMenuItem
                // 
                this.ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
                this.ctcToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                this.ctcToolStripMenuItem.Text = "&CTC";
                this.ctcToolStripMenuItem.Click += new System.EventHandler(this.ctcToolStripMenuItem_Click);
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
            this.rtlToolStripMenuItem});
                this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
                this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                this.royaltiesToolStripMenuItem.Text = "Royalties";
                // 
                // rtlToolStripMenuItem
                // 
                this.rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
                this.rtlToolStripMenuItem.Size = new System.Drawing.Size(115, 26);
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
                this.groupCBCToolStripMenuItem.ToolTipText = "Group Country-by-Country Report";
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
                this.txtState.Size = new System.Drawing.Size(116, 27);
                this.txtState.ToolTipText = "Calculation State";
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
                // tsbTryDeCalc
                // 
                this.tsbTryDeCalc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.tsbTryDeCalc.Image = ((System.Drawing.Image)(resources.GetObject("tsbTryDeCalc.Image")));
                this.tsbTryDeCalc.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.tsbTryDeCalc.Name = "tsbTryDeCalc";
                this.tsbTryDeCalc.Size = new System.Drawing.Size(210, 24);
                this.tsbTryDeCalc.Text = "Recalculate Designated Entity";
                this.tsbTryDeCalc.Click += new System.EventHandler(this.tsbTryDeCalc_Click);
                // 
                // dgvRTC
                //
                this.dgvRTC.AddEditContextMenu = false;
                this.dgvRTC.AllowUserToAddRows = false;
                this.dgvRTC.AllowUserToDeleteRows = false;
                this.dgvRTC.ColumnHeadersHeight = 15;
                this.dgvRTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 7.8F);
                dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvRTC.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvRTC.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvRTC.Location = new System.Drawing.Point(0, 27);
                this.dgvRTC.Margin = new System.Windows.Forms.Padding(5);
                this.dgvRTC.Name = "dgvRTC";
                this.dgvRTC.RowHeadersWidth = 21;
                this.dgvRTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                this.dgvRTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvRTC.Size = new System.Drawing.Size(1473, 993);
                this.dgvRTC.TabIndex = 1;
                this.dgvRTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellClick);
                this.dgvRTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellDoubleClick);
                this.dgvRTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTC_CellValueChanged);
                this.dgvRTC.CurrentCellChanged += new System.EventHandler(this.dgvRTC_CurrentCellChanged);
                this.dgvRTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
                // 
                // RTCControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.dgvRTC);
                this.Controls.Add(this.tsMain);
                this.Margin = new System.Windows.Forms.Padding(3, 21, 3, 21);
                this.Name = "RTCControl";
                this.Size = new System.Drawing.Size(1473, 1020);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvRTC, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvRTC)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                traceConfig = new[] { Tuple.Create("traceLevel", "5") };
                if (logger.ShouldTrace(method, traceConfig, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            traceConfig = new[] { Tuple.Create("traceLevel", "5") };
            if (logger.ShouldTrace(method, traceConfig, null, null))
            {
                logger.TraceLeave(method, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
