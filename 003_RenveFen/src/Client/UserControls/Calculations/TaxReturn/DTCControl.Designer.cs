namespace RenveFen.Client.UserControls.Calculations.TaxReturn {
    public partial class DTCControl : RenveFen.Client.UserControls.Base.MappableControl {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DTCControl));

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DTCControl));
            this.dgvDTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDTC)).BeginInit();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvDTC
            // 
            this.dgvDTC.AllowDrop = true;
            this.dgvDTC.AllowUserToAddRows = false;
            this.dgvDTC.AllowUserToDeleteRows = false;
            this.dgvDTC.ColumnHeadersHeight = 15;
            this.dgvDTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            dataGridViewCellStyle6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvDTC.DefaultCellStyle = dataGridViewCellStyle6;
            this.dgvDTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDTC.Location = new System.Drawing.Point(0, 27);
            this.dgvDTC.Name = "dgvDTC";
            this.dgvDTC.RowHeadersWidth = 21;
            this.dgvDTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvDTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvDTC.Size = new System.Drawing.Size(1068, 603);
            this.dgvDTC.TabIndex = 1;
            this.dgvDTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDTC_CellClick);
            this.dgvDTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvDTC_CellDoubleClick);
            this.dgvDTC.CurrentCellChanged += new System.EventHandler(this.dgvDTC_CurrentCellChanged);
            this.dgvDTC.SelectionChanged += new System.EventHandler(this.dgvDTC_SelectionChanged);
            this.dgvDTC.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvDTC_CellValueChanged);
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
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
            this.tssFC,
            this.btnFC});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1068, 27);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctcToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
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
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.royaltiesToolStripMenuItem.Text = "&Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.rtcToolStripMenuItem.Text = "RTC";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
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
            this.tssGo.Size = new System.Drawing.Size(6, 31);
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
            // btnSwap
            // 
            this.btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSwap.Enabled = false;
            this.btnSwap.Image = global::RenveFen.Client.Properties.Resources.arrow_up_down;
            this.btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSwap.Name = "btnSwap";
            this.btnSwap.Size = new System.Drawing.Size(24, 24);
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
            this.btnUp.Size = new System.Drawing.Size(23, 24);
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
            this.btnDown.Size = new System.Drawing.Size(23, 24);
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
            this.btnNM.Size = new System.Drawing.Size(54, 24);
            this.btnNM.Text = "NMi";
            this.btnNM.ToolTipText = "Non-Monetary Item";
            this.btnNM.Click += new System.EventHandler(this.btnNM_Click);
            // 
            // tssPrint
            // 
            this.tssPrint.Name = "tssPrint";
            this.tssPrint.Size = new System.Drawing.Size(6, 31);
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
            this.tssMapping.Size = new System.Drawing.Size(6, 31);
            // 
            // btnMapping
            // 
            this.btnMapping.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnMapping.Image = ((System.Drawing.Image)(resources.GetObject("btnMapping.Image")));
            this.btnMapping.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMapping.Name = "btnMapping";
            this.btnMapping.Size = new System.Drawing.Size(68, 24);
            this.btnMapping.Text = "&Mapping...";
            this.btnMapping.Click += new System.EventHandler(this.btnMapping_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 31);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(39, 24);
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
            // tssRate
            // 
            this.tssRate.Name = "tssRate";
            this.tssRate.Size = new System.Drawing.Size(6, 31);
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
            this.btnRate.Size = new System.Drawing.Size(63, 24);
            this.btnRate.Text = "Tax Rate";
            // 
            // normalTaxRateToolStripMenuItem
            // 
            this.normalTaxRateToolStripMenuItem.Name = "normalTaxRateToolStripMenuItem";
            this.normalTaxRateToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
            this.normalTaxRateToolStripMenuItem.Text = "Change in tax rate during current tax year";
            this.normalTaxRateToolStripMenuItem.Click += new System.EventHandler(this.normalTaxRateToolStripMenuItem_Click);
            // 
            // currentYearTaxRateToolStripMenuItem
            // 
            this.currentYearTaxRateToolStripMenuItem.Name = "currentYearTaxRateToolStripMenuItem";
            this.currentYearTaxRateToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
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
            this.btnStatus.Size = new System.Drawing.Size(116, 24);
            this.btnStatus.Text = "Tax Status/Intention";
            this.btnStatus.Click += new System.EventHandler(this.btnStatus_Click);
            // 
            // tssAdjustment
            // 
            this.tssAdjustment.Name = "tssAdjustment";
            this.tssAdjustment.Size = new System.Drawing.Size(6, 31);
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
            this.btnAdjustment.Size = new System.Drawing.Size(102, 24);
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
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 27);
            this.tssFC.Visible = false;
            // 
            // btnFC
            // 
            this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
            this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFC.Name = "btnFC";
            this.btnFC.Size = new System.Drawing.Size(138, 24);
            this.btnFC.Text = "Functional Currency";
            this.btnFC.Visible = false;
            this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
            // 
            // DTCControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvDTC);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(7, 7, 7, 7);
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
