namespace RenveFen.UserControls.Calculations.Standard
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Drawing;
    using global::System.Linq;
    using global::System.Net.Http;
    using global::System.Reactive.Linq;
    using global::System.Windows.Forms;
    using global::DevExpress.XtraBars;
    using global::DevExpress.XtraEditors;
    using global::SourceGrid.Cells;
    using global::SpreadsheetGear;
    using global::RenveFen.Data;
    using global::RenveFen.Data.Enums;
    using global::RenveFen.Helpers.GridView;
    using global::RenveFen.Logic.Calculations;
    using global::RenveFen.UserControls.Base;
    using global::RenveFen.UserControls.Interrogatory;
    using global::RenveFen.Utilities.NJsonSchema;
    using DevExpress.XtraTreeList.Nodes;
    using CalculationRow = RenveFen.Data.CalculationRow;
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

    /// <summary>
    /// Represents the CFC and HTE Calculation Window user control.
    /// </summary>
    public partial class CfcControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            using (MethodTraceData method = new MethodTraceData(this, new[] { Tuple.Create(TraceData.Name, disposing.ToString()) }))
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }

                base.Dispose(disposing);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (MethodTraceData method = new MethodTraceData(this))
            {
                try
                {
                    this.components = new System.ComponentModel.Container();
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CfcControl));
                    System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
                    System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
                    this.tsMain = new System.Windows.Forms.ToolStrip();
                    this.tsbBackToCtc = new System.Windows.Forms.ToolStripButton();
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
                    this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
                    this.tsiUseForeignCompanyValues = new System.Windows.Forms.ToolStripButton();
                    this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
                    this.dgvCTC = new OneClickEditSpanningDataGridView();
                    this.sfdExport = new System.Windows.Forms.SaveFileDialog();
                    this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
                    this.cbHteCalc = new DevExpress.XtraEditors.CheckButton();
                    this.lblFBEExemption3 = new System.Windows.Forms.Label();
                    this.lblFBEExemption2 = new System.Windows.Forms.Label();
                    this.ceFBEExemption3 = new DevExpress.XtraEditors.CheckEdit();
                    this.ceFBEExemption2 = new DevExpress.XtraEditors.CheckEdit();
                    this.lblExplanation = new System.Windows.Forms.Label();
                    this.lblHTEResult = new System.Windows.Forms.Label();
                    this.lblCFCResult = new System.Windows.Forms.Label();
                    this.label1 = new System.Windows.Forms.Label();
                    this.dgcHTE = new OneClickEditSpanningDataGridView();
                    this.ceFBEExemption1 = new DevExpress.XtraEditors.CheckEdit();
                    this.sbResetLayout = new DevExpress.XtraEditors.SimpleButton();
                    this.lcgRoot = new DevExpress.XtraLayout.LayoutControlGroup();
                    this.lcgHTECalc = new DevExpress.XtraLayout.LayoutControlGroup();
                    this.lciHTECalc = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lcgLeftSide = new DevExpress.XtraLayout.LayoutControlGroup();
                    this.lcgFBEExemptions = new DevExpress.XtraLayout.LayoutControlGroup();
                    this.lciFBEExemption1 = new DevExpress.XtraLayout.LayoutControlItem();
                    this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lciFBEExemption3 = new DevExpress.XtraLayout.LayoutControlItem();
                    this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
                    this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lcgResults = new DevExpress.XtraLayout.LayoutControlGroup();
                    this.lciCFCResults = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lciHTEResult = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lciResultExplanation = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lciInstructions = new DevExpress.XtraLayout.LayoutControlItem();
                    this.splitterItem3 = new DevExpress.XtraLayout.SplitterItem();
                    this.lcgCFCCalc = new DevExpress.XtraLayout.LayoutControlGroup();
                    this.lciCFCCalc = new DevExpress.XtraLayout.LayoutControlItem();
                    this.lciResetLayout = new DevExpress.XtraLayout.LayoutControlItem();
                    this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
                    this.splitterItem4 = new DevExpress.XtraLayout.SplitterItem();
                    this.tsMain.SuspendLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
                    this.layoutControl2.SuspendLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.ceFBEExemption3.Properties)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.ceFBEExemption2.Properties)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.dgcHTE)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.ceFBEExemption1.Properties)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgRoot)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgHTECalc)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciHTECalc)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgLeftSide)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgFBEExemptions)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciFBEExemption1)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciFBEExemption3)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgResults)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciCFCResults)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciHTEResult)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciResultExplanation)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciInstructions)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitterItem3)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgCFCCalc)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciCFCCalc)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciResetLayout)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitterItem4)).BeginInit();
                    this.SuspendLayout();
                    // 
                    // tsMain
                    // 
                    this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbBackToCtc,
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
            this.toolStripSeparator3,
            this.tsiUseForeignCompanyValues});
                    this.tsMain.Location = new System.Drawing.Point(0, 0);
                    this.tsMain.Name = "tsMain";
                    this.tsMain.Size = new System.Drawing.Size(1442, 25);
                    this.tsMain.TabIndex = 0;
                    this.tsMain.Text = "Main Menu";
                    // 
                    // tsbBackToCtc
                    // 
                    this.tsbBackToCtc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.tsbBackToCtc.Image = ((System.Drawing.Image)(resources.GetObject("tsbBackToCtc.Image")));
                    this.tsbBackToCtc.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.tsbBackToCtc.Name = "tsbBackToCtc";
                    this.tsbBackToCtc.Size = new System.Drawing.Size(74, 22);
                    this.tsbBackToCtc.Text = "Back to CTC";
                    this.tsbBackToCtc.Click += new System.EventHandler(this.tsbBackToCtc_Click);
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
                    this.btnPrint.DropDownItems.AddRange(new ToolStripItem[] {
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
                    this.selectPrintCalculationsToolStripMenuItem.Click += new EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
                    // 
                    // btnExport
                    // 
                    this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.btnExport.DropDownItems.AddRange(new ToolStripItem[] {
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
                    // tssReview
                    // 
                    this.tssReview.Name = "tssReview";
                    this.tssReview.Size = new System.Drawing.Size(6, 25);
                    this.tssReview.Visible = false;
                    // 
                    // btnReviewComments
                    // 
                    this.btnReviewComments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                    this.btnReviewComments.DropDownItems.AddRange(new ToolStripItem[] {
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
                    this.txtState.Size = new System.Drawing.Size(42, 25);
                    this.txtState.ToolTipText = "Calculation State";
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
                    this.btnShowMappings.Size = new System.Drawing.Size(131, 22);
                    this.btnShowMappings.Text = "Workbook Mappings...";
                    this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
                    // 
                    // toolStripSeparator3
                    // 
                    this.toolStripSeparator3.Name = "toolStripSeparator3";
                    this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
                    // 
                    // tsiUseForeignCompanyValues
                    // 
                    this.tsiUseForeignCompanyValues.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                    this.tsiUseForeignCompanyValues.Image = ((System.Drawing.Image)(resources.GetObject("tsiUseForeignCompanyValues.Image")));
                    this.tsiUseForeignCompanyValues.ImageTransparentColor = System.Drawing.Color.Magenta;
                    this.tsiUseForeignCompanyValues.Name = "tsiUseForeignCompanyValues";
                    this.tsiUseForeignCompanyValues.Size = new System.Drawing.Size(164, 22);
                    this.tsiUseForeignCompanyValues.Text = "Use Foreign Company Values";
                    this.tsiUseForeignCompanyValues.Click += new System.EventHandler(this.tsiUseForeignCompanyValues_Click);
                    // 
                    // toolStripSeparator2
                    // 
                    this.toolStripSeparator2.Name = "toolStripSeparator2";
                    this.toolStripSeparator2.Size = new System.Drawing.Size(148, 6);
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
                    dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
                    dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
                    dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                    dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                    dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                    this.dgvCTC.DefaultCellStyle = dataGridViewCellStyle1;
                    this.dgvCTC.Location = new System.Drawing.Point(24, 49);
                    this.dgvCTC.Margin = new System.Windows.Forms.Padding(4);
                    this.dgvCTC.Name = "dgvCTC";
                    this.dgvCTC.RowHeadersWidth = 21;
                    this.dgvCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                    this.dgvCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                    this.dgvCTC.Size = new System.Drawing.Size(405, 620);
                    this.dgvCTC.TabIndex = 1;
                    this.dgvCTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellClick);
                    this.dgvCTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
                    this.dgvCTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
                    this.dgvCTC.CurrentCellChanged += new System.EventHandler(this.dgvCTC_CurrentCellChanged);
                    this.dgvCTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
                    // 
                    // sfdExport
                    // 
                    this.sfdExport.DefaultExt = "xml";
                    this.sfdExport.Filter = "Excel XML files|*.xml|All files|*.*";
                    this.sfdExport.SupportMultiDottedExtensions = true;
                    this.sfdExport.Title = "Export to Excel XML";
                    // 
                    // layoutControl2
                    // 
                    this.layoutControl2.Controls.Add(this.cbHteCalc);
                    this.layoutControl2.Controls.Add(this.lblFBEExemption3);
                    this.layoutControl2.Controls.Add(this.lblFBEExemption2);
                    this.layoutControl2.Controls.Add(this.ceFBEExemption3);
                    this.layoutControl2.Controls.Add(this.ceFBEExemption2);
                    this.layoutControl2.Controls.Add(this.lblExplanation);
                    this.layoutControl2.Controls.Add(this.lblHTEResult);
                    this.layoutControl2.Controls.Add(this.lblCFCResult);
                    this.layoutControl2.Controls.Add(this.label1);
                    this.layoutControl2.Controls.Add(this.dgcHTE);
                    this.layoutControl2.Controls.Add(this.dgvCTC);
                    this.layoutControl2.Controls.Add(this.ceFBEExemption1);
                    this.layoutControl2.Controls.Add(this.sbResetLayout);
                    this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.layoutControl2.Location = new System.Drawing.Point(0, 25);
                    this.layoutControl2.Name = "layoutControl2";
                    this.layoutControl2.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(469, 50, 437, 604);
                    this.layoutControl2.Root = this.lcgRoot;
                    this.layoutControl2.Size = new System.Drawing.Size(1442, 693);
                    this.layoutControl2.TabIndex = 5;
                    this.layoutControl2.Text = "layoutControl2";
                    // 
                    // cbHteCalc
                    // 
                    this.cbHteCalc.Checked = true;
                    this.cbHteCalc.Location = new System.Drawing.Point(455, 633);
                    this.cbHteCalc.Name = "cbHteCalc";
                    this.cbHteCalc.Size = new System.Drawing.Size(205, 22);
                    this.cbHteCalc.StyleController = this.layoutControl2;
                    this.cbHteCalc.TabIndex = 20;
                    this.cbHteCalc.Text = "HTE Calc";
                    this.cbHteCalc.CheckedChanged += new System.EventHandler(this.cbHteCalc_CheckedChanged);
                    // 
                    // lblFBEExemption3
                    // 
                    this.lblFBEExemption3.Location = new System.Drawing.Point(503, 142);
                    this.lblFBEExemption3.Name = "lblFBEExemption3";
                    this.lblFBEExemption3.Size = new System.Drawing.Size(145, 20);
                    this.lblFBEExemption3.TabIndex = 19;
                    this.lblFBEExemption3.Text = "be taken into account";
                    // 
                    // lblFBEExemption2
                    // 
                    this.lblFBEExemption2.Location = new System.Drawing.Point(503, 95);
                    this.lblFBEExemption2.Name = "lblFBEExemption2";
                    this.lblFBEExemption2.Size = new System.Drawing.Size(145, 20);
                    this.lblFBEExemption2.TabIndex = 18;
                    this.lblFBEExemption2.Text = "attributable to the FBE";
                    // 
                    // ceFBEExemption3
                    // 
                    this.ceFBEExemption3.Location = new System.Drawing.Point(487, 119);
                    this.ceFBEExemption3.Name = "ceFBEExemption3";
                    this.ceFBEExemption3.Properties.Caption = "s9D(9A) is not required to";
                    this.ceFBEExemption3.Size = new System.Drawing.Size(161, 20);
                    this.ceFBEExemption3.StyleController = this.layoutControl2;
                    this.ceFBEExemption3.TabIndex = 17;
                    this.ceFBEExemption3.CheckedChanged += new System.EventHandler(this.checkEdit_CheckedChanged);
                    // 
                    // ceFBEExemption2
                    // 
                    this.ceFBEExemption2.Location = new System.Drawing.Point(487, 72);
                    this.ceFBEExemption2.Name = "ceFBEExemption2";
                    this.ceFBEExemption2.Properties.Caption = "All receipts and accruals";
                    this.ceFBEExemption2.Size = new System.Drawing.Size(161, 20);
                    this.ceFBEExemption2.StyleController = this.layoutControl2;
                    this.ceFBEExemption2.TabIndex = 16;
                    this.ceFBEExemption2.CheckedChanged += new System.EventHandler(this.checkEdit_CheckedChanged);
                    // 
                    // lblExplanation
                    // 
                    this.lblExplanation.Location = new System.Drawing.Point(467, 546);
                    this.lblExplanation.Name = "lblExplanation";
                    this.lblExplanation.Size = new System.Drawing.Size(181, 71);
                    this.lblExplanation.TabIndex = 13;
                    this.lblExplanation.Text = "(incomplete)";
                    // 
                    // lblHTEResult
                    // 
                    this.lblHTEResult.Location = new System.Drawing.Point(467, 502);
                    this.lblHTEResult.Name = "lblHTEResult";
                    this.lblHTEResult.Size = new System.Drawing.Size(181, 24);
                    this.lblHTEResult.TabIndex = 12;
                    this.lblHTEResult.Text = "(incomplete)";
                    this.lblHTEResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    // 
                    // lblCFCResult
                    // 
                    this.lblCFCResult.Location = new System.Drawing.Point(467, 458);
                    this.lblCFCResult.Name = "lblCFCResult";
                    this.lblCFCResult.Size = new System.Drawing.Size(181, 24);
                    this.lblCFCResult.TabIndex = 11;
                    this.lblCFCResult.Text = "(incomplete)";
                    this.lblCFCResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    // 
                    // label1
                    // 
                    this.label1.Location = new System.Drawing.Point(455, 178);
                    this.label1.MinimumSize = new System.Drawing.Size(0, 100);
                    this.label1.Name = "label1";
                    this.label1.Size = new System.Drawing.Size(205, 223);
                    this.label1.TabIndex = 10;
                    this.label1.Text = resources.GetString("label1.Text");
                    // 
                    // dgcHTE
                    // 
                    this.dgcHTE.AddEditContextMenu = false;
                    this.dgcHTE.AllowUserToAddRows = false;
                    this.dgcHTE.AllowUserToDeleteRows = false;
                    this.dgcHTE.ColumnHeadersHeight = 15;
                    this.dgcHTE.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                    dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                    dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
                    dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 8.25F);
                    dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
                    dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                    dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                    dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                    this.dgcHTE.DefaultCellStyle = dataGridViewCellStyle2;
                    this.dgcHTE.Location = new System.Drawing.Point(686, 49);
                    this.dgcHTE.Margin = new System.Windows.Forms.Padding(4);
                    this.dgcHTE.Name = "dgcHTE";
                    this.dgcHTE.RowHeadersWidth = 21;
                    this.dgcHTE.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                    this.dgcHTE.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                    this.dgcHTE.Size = new System.Drawing.Size(732, 620);
                    this.dgcHTE.TabIndex = 4;
                    this.dgcHTE.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellClick);
                    this.dgcHTE.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
                    this.dgcHTE.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
                    this.dgcHTE.CurrentCellChanged += new System.EventHandler(this.dgvCTC_CurrentCellChanged);
                    this.dgcHTE.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
                    // 
                    // ceFBEExemption1
                    // 
                    this.ceFBEExemption1.Location = new System.Drawing.Point(467, 49);
                    this.ceFBEExemption1.Margin = new System.Windows.Forms.Padding(1);
                    this.ceFBEExemption1.Name = "ceFBEExemption1";
                    this.ceFBEExemption1.Properties.Caption = "FBE exemption s9D(9)(b)";
                    this.ceFBEExemption1.Size = new System.Drawing.Size(181, 20);
                    this.ceFBEExemption1.StyleController = this.layoutControl2;
                    this.ceFBEExemption1.TabIndex = 5;
                    this.ceFBEExemption1.CheckedChanged += new System.EventHandler(this.checkEdit_CheckedChanged);
                    // 
                    // sbResetLayout
                    // 
                    this.sbResetLayout.Location = new System.Drawing.Point(455, 659);
                    this.sbResetLayout.Margin = new System.Windows.Forms.Padding(1);
                    this.sbResetLayout.Name = "sbResetLayout";
                    this.sbResetLayout.Size = new System.Drawing.Size(205, 22);
                    this.sbResetLayout.StyleController = this.layoutControl2;
                    this.sbResetLayout.TabIndex = 9;
                    this.sbResetLayout.Text = "Reset Layout";
                    this.sbResetLayout.Click += new System.EventHandler(this.sbResetLayout_Click);
                    // 
                    // lcgRoot
                    // 
                    this.lcgRoot.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
                    this.lcgRoot.GroupBordersVisible = false;
                    this.lcgRoot.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgHTECalc,
            this.lcgLeftSide,
            this.splitterItem4});
                    this.lcgRoot.Name = "Root";
                    this.lcgRoot.Size = new System.Drawing.Size(1442, 693);
                    this.lcgRoot.TextVisible = false;
                    // 
                    // lcgHTECalc
                    // 
                    this.lcgHTECalc.BestFitWeight = 200;
                    this.lcgHTECalc.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciHTECalc});
                    this.lcgHTECalc.Location = new System.Drawing.Point(662, 0);
                    this.lcgHTECalc.Name = "lcgHTECalc";
                    this.lcgHTECalc.Size = new System.Drawing.Size(760, 673);
                    this.lcgHTECalc.Text = "High Tax Exemption Calculation (Optional)";
                    // 
                    // lciHTECalc
                    // 
                    this.lciHTECalc.BestFitWeight = 200;
                    this.lciHTECalc.Control = this.dgcHTE;
                    this.lciHTECalc.Location = new System.Drawing.Point(0, 0);
                    this.lciHTECalc.Name = "lciHTECalc";
                    this.lciHTECalc.Size = new System.Drawing.Size(736, 624);
                    this.lciHTECalc.TextSize = new System.Drawing.Size(0, 0);
                    this.lciHTECalc.TextVisible = false;
                    // 
                    // lcgLeftSide
                    // 
                    this.lcgLeftSide.GroupBordersVisible = false;
                    this.lcgLeftSide.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgFBEExemptions,
            this.lcgResults,
            this.lciInstructions,
            this.splitterItem3,
            this.lcgCFCCalc,
            this.lciResetLayout,
            this.layoutControlItem4});
                    this.lcgLeftSide.Location = new System.Drawing.Point(0, 0);
                    this.lcgLeftSide.Name = "lcgLeftSide";
                    this.lcgLeftSide.Size = new System.Drawing.Size(652, 673);
                    // 
                    // lcgFBEExemptions
                    // 
                    this.lcgFBEExemptions.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciFBEExemption1,
            this.layoutControlItem3,
            this.lciFBEExemption3,
            this.layoutControlItem1,
            this.layoutControlItem2});
                    this.lcgFBEExemptions.Location = new System.Drawing.Point(443, 0);
                    this.lcgFBEExemptions.Name = "lcgFBEExemptions";
                    this.lcgFBEExemptions.Size = new System.Drawing.Size(209, 166);
                    this.lcgFBEExemptions.Text = "Exemptions";
                    // 
                    // lciFBEExemption1
                    // 
                    this.lciFBEExemption1.Control = this.ceFBEExemption1;
                    this.lciFBEExemption1.Location = new System.Drawing.Point(0, 0);
                    this.lciFBEExemption1.MaxSize = new System.Drawing.Size(185, 23);
                    this.lciFBEExemption1.MinSize = new System.Drawing.Size(185, 23);
                    this.lciFBEExemption1.Name = "lciFBEExemption1";
                    this.lciFBEExemption1.Size = new System.Drawing.Size(185, 23);
                    this.lciFBEExemption1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.lciFBEExemption1.TextSize = new System.Drawing.Size(0, 0);
                    this.lciFBEExemption1.TextVisible = false;
                    // 
                    // layoutControlItem3
                    // 
                    this.layoutControlItem3.Control = this.ceFBEExemption2;
                    this.layoutControlItem3.Location = new System.Drawing.Point(0, 23);
                    this.layoutControlItem3.MaxSize = new System.Drawing.Size(185, 23);
                    this.layoutControlItem3.MinSize = new System.Drawing.Size(185, 23);
                    this.layoutControlItem3.Name = "layoutControlItem3";
                    this.layoutControlItem3.Size = new System.Drawing.Size(185, 23);
                    this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.layoutControlItem3.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
                    this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
                    this.layoutControlItem3.TextVisible = false;
                    // 
                    // lciFBEExemption3
                    // 
                    this.lciFBEExemption3.Control = this.ceFBEExemption3;
                    this.lciFBEExemption3.Location = new System.Drawing.Point(0, 70);
                    this.lciFBEExemption3.MaxSize = new System.Drawing.Size(185, 23);
                    this.lciFBEExemption3.MinSize = new System.Drawing.Size(185, 23);
                    this.lciFBEExemption3.Name = "lciFBEExemption3";
                    this.lciFBEExemption3.Size = new System.Drawing.Size(185, 23);
                    this.lciFBEExemption3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.lciFBEExemption3.Spacing = new DevExpress.XtraLayout.Utils.Padding(20, 0, 0, 0);
                    this.lciFBEExemption3.TextSize = new System.Drawing.Size(0, 0);
                    this.lciFBEExemption3.TextVisible = false;
                    // 
                    // layoutControlItem1
                    // 
                    this.layoutControlItem1.Control = this.lblFBEExemption2;
                    this.layoutControlItem1.Location = new System.Drawing.Point(0, 46);
                    this.layoutControlItem1.MaxSize = new System.Drawing.Size(185, 24);
                    this.layoutControlItem1.MinSize = new System.Drawing.Size(185, 24);
                    this.layoutControlItem1.Name = "layoutControlItem1";
                    this.layoutControlItem1.Size = new System.Drawing.Size(185, 24);
                    this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.layoutControlItem1.Spacing = new DevExpress.XtraLayout.Utils.Padding(36, 0, 0, 0);
                    this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
                    this.layoutControlItem1.TextVisible = false;
                    // 
                    // layoutControlItem2
                    // 
                    this.layoutControlItem2.Control = this.lblFBEExemption3;
                    this.layoutControlItem2.Location = new System.Drawing.Point(0, 93);
                    this.layoutControlItem2.MaxSize = new System.Drawing.Size(185, 24);
                    this.layoutControlItem2.MinSize = new System.Drawing.Size(185, 24);
                    this.layoutControlItem2.Name = "layoutControlItem2";
                    this.layoutControlItem2.Size = new System.Drawing.Size(185, 24);
                    this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.layoutControlItem2.Spacing = new DevExpress.XtraLayout.Utils.Padding(36, 0, 0, 0);
                    this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
                    this.layoutControlItem2.TextVisible = false;
                    // 
                    // lcgResults
                    // 
                    this.lcgResults.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciCFCResults,
            this.lciHTEResult,
            this.lciResultExplanation});
                    this.lcgResults.Location = new System.Drawing.Point(443, 393);
                    this.lcgResults.Name = "lcgResults";
                    this.lcgResults.Size = new System.Drawing.Size(209, 228);
                    this.lcgResults.Text = "Calculation Results";
                    // 
                    // lciCFCResults
                    // 
                    this.lciCFCResults.Control = this.lblCFCResult;
                    this.lciCFCResults.Location = new System.Drawing.Point(0, 0);
                    this.lciCFCResults.MaxSize = new System.Drawing.Size(185, 44);
                    this.lciCFCResults.MinSize = new System.Drawing.Size(185, 44);
                    this.lciCFCResults.Name = "lciCFCResults";
                    this.lciCFCResults.Size = new System.Drawing.Size(185, 44);
                    this.lciCFCResults.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.lciCFCResults.Text = "CFC Calculation Result";
                    this.lciCFCResults.TextLocation = DevExpress.Utils.Locations.Top;
                    this.lciCFCResults.TextSize = new System.Drawing.Size(116, 13);
                    // 
                    // lciHTEResult
                    // 
                    this.lciHTEResult.Control = this.lblHTEResult;
                    this.lciHTEResult.Location = new System.Drawing.Point(0, 44);
                    this.lciHTEResult.MaxSize = new System.Drawing.Size(185, 44);
                    this.lciHTEResult.MinSize = new System.Drawing.Size(185, 44);
                    this.lciHTEResult.Name = "lciHTEResult";
                    this.lciHTEResult.Size = new System.Drawing.Size(185, 44);
                    this.lciHTEResult.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.lciHTEResult.Text = "HTE Calculation Result";
                    this.lciHTEResult.TextLocation = DevExpress.Utils.Locations.Top;
                    this.lciHTEResult.TextSize = new System.Drawing.Size(116, 13);
                    // 
                    // lciResultExplanation
                    // 
                    this.lciResultExplanation.Control = this.lblExplanation;
                    this.lciResultExplanation.Location = new System.Drawing.Point(0, 88);
                    this.lciResultExplanation.MaxSize = new System.Drawing.Size(185, 91);
                    this.lciResultExplanation.MinSize = new System.Drawing.Size(185, 91);
                    this.lciResultExplanation.Name = "lciResultExplanation";
                    this.lciResultExplanation.Size = new System.Drawing.Size(185, 91);
                    this.lciResultExplanation.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                    this.lciResultExplanation.Text = "Explanation";
                    this.lciResultExplanation.TextLocation = DevExpress.Utils.Locations.Top;
                    this.lciResultExplanation.TextSize = new System.Drawing.Size(116, 13);
                    // 
                    // lciInstructions
                    // 
                    this.lciInstructions.Control = this.label1;
                    this.lciInstructions.Location = new System.Drawing.Point(443, 166);
                    this.lciInstructions.Name = "lciInstructions";
                    this.lciInstructions.Size = new System.Drawing.Size(209, 227);
                    this.lciInstructions.TextSize = new System.Drawing.Size(0, 0);
                    this.lciInstructions.TextVisible = false;
                    // 
                    // splitterItem3
                    // 
                    this.splitterItem3.AllowHotTrack = true;
                    this.splitterItem3.CustomizationFormText = "splitterItem1";
                    this.splitterItem3.IsCollapsed = true;
                    this.splitterItem3.IsCollapsible = DevExpress.Utils.DefaultBoolean.False;
                    this.splitterItem3.Location = new System.Drawing.Point(433, 0);
                    this.splitterItem3.Name = "splitterItem3";
                    this.splitterItem3.ResizeMode = DevExpress.XtraLayout.SplitterItemResizeMode.AllSiblings;
                    this.splitterItem3.Size = new System.Drawing.Size(10, 673);
                    // 
                    // lcgCFCCalc
                    // 
                    this.lcgCFCCalc.BestFitWeight = 200;
                    this.lcgCFCCalc.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciCFCCalc});
                    this.lcgCFCCalc.Location = new System.Drawing.Point(0, 0);
                    this.lcgCFCCalc.Name = "lcgCFCCalc";
                    this.lcgCFCCalc.Size = new System.Drawing.Size(433, 673);
                    this.lcgCFCCalc.Text = "CFC s9D(2A) Net Income Calculation";
                    // 
                    // lciCFCCalc
                    // 
                    this.lciCFCCalc.BestFitWeight = 200;
                    this.lciCFCCalc.Control = this.dgvCTC;
                    this.lciCFCCalc.Location = new System.Drawing.Point(0, 0);
                    this.lciCFCCalc.Name = "lciCFCCalc";
                    this.lciCFCCalc.Size = new System.Drawing.Size(409, 624);
                    this.lciCFCCalc.TextSize = new System.Drawing.Size(0, 0);
                    this.lciCFCCalc.TextVisible = false;
                    // 
                    // lciResetLayout
                    // 
                    this.lciResetLayout.Control = this.sbResetLayout;
                    this.lciResetLayout.Location = new System.Drawing.Point(443, 647);
                    this.lciResetLayout.Name = "lciResetLayout";
                    this.lciResetLayout.Size = new System.Drawing.Size(209, 26);
                    this.lciResetLayout.TextSize = new System.Drawing.Size(0, 0);
                    this.lciResetLayout.TextVisible = false;
                    // 
                    // layoutControlItem4
                    // 
                    this.layoutControlItem4.Control = this.cbHteCalc;
                    this.layoutControlItem4.Location = new System.Drawing.Point(443, 621);
                    this.layoutControlItem4.Name = "layoutControlItem4";
                    this.layoutControlItem4.Size = new System.Drawing.Size(209, 26);
                    this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
                    this.layoutControlItem4.TextVisible = false;
                    // 
                    // splitterItem4
                    // 
                    this.splitterItem4.AllowHotTrack = true;
                    this.splitterItem4.Inverted = true;
                    this.splitterItem4.IsCollapsible = DevExpress.Utils.DefaultBoolean.False;
                    this.splitterItem4.Location = new System.Drawing.Point(652, 0);
                    this.splitterItem4.Name = "splitterItem4";
                    this.splitterItem4.ResizeMode = DevExpress.XtraLayout.SplitterItemResizeMode.AllSiblings;
                    this.splitterItem4.Size = new System.Drawing.Size(10, 673);
                    // 
                    // CfcControl
                    // 
                    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                    this.Controls.Add(this.layoutControl2);
                    this.Controls.Add(this.tsMain);
                    this.Margin = new System.Windows.Forms.Padding(312, 327, 312, 327);
                    this.Name = "CfcControl";
                    this.Size = new System.Drawing.Size(1442, 718);
                    this.Controls.SetChildIndex(this.tsMain, 0);
                    this.Controls.SetChildIndex(this.layoutControl2, 0);
                    this.tsMain.ResumeLayout(false);
                    this.tsMain.PerformLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
                    this.layoutControl2.ResumeLayout(false);
                    ((System.ComponentModel.ISupportInitialize)(this.ceFBEExemption3.Properties)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.ceFBEExemption2.Properties)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.dgcHTE)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.ceFBEExemption1.Properties)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgRoot)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgHTECalc)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciHTECalc)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgLeftSide)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgFBEExemptions)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciFBEExemption1)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciFBEExemption3)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgResults)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciCFCResults)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciHTEResult)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciResultExplanation)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciInstructions)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitterItem3)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lcgCFCCalc)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciCFCCalc)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.lciResetLayout)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(this.splitterItem4)).EndInit();
                    this.ResumeLayout(false);
                    this.PerformLayout();
                }
                catch (Exception exception)
                {
                    method.Leave(exception);
                    throw;
                }
            }
        }

        #endregion
    }
}
