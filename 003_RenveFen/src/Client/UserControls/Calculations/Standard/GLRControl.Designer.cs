namespace RenveFen.Client.UserControls.Calculations.Standard
{
    partial class GLRControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GLRControl));
            var dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
            this.btnAddNew = new System.Windows.Forms.ToolStripDropDownButton();
            this.addAccountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addJournalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.btnSwap = new System.Windows.Forms.ToolStripButton();
            this.tsbAdditionalData = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsddbtnPostJournals = new System.Windows.Forms.ToolStripDropDownButton();
            this.setupTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.postJournalsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CredentialManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssMapping = new System.Windows.Forms.ToolStripSeparator();
            this.btnMapping = new System.Windows.Forms.ToolStripButton();
            this.ctbSplitDeferredTaxMappings = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
            this.dgvGLR = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGLR)).BeginInit();
            this.SuspendLayout();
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
            this.btnSwap,
            this.tsbAdditionalData,
            this.toolStripSeparator3,
            this.tsddbtnPostJournals,
            this.toolStripSeparator4,
            this.btnPrint,
            this.btnExport,
            this.tssMapping,
            this.btnMapping,
            this.ctbSplitDeferredTaxMappings,
            this.toolStripSeparator1,
            this.btnFC});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(918, 25);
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
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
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
            this.btnAddNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addAccountToolStripMenuItem,
            this.addJournalToolStripMenuItem});
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(29, 22);
            this.btnAddNew.Text = "Add New...";
            this.btnAddNew.Visible = false;
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // addAccountToolStripMenuItem
            // 
            this.addAccountToolStripMenuItem.Name = "addAccountToolStripMenuItem";
            this.addAccountToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.addAccountToolStripMenuItem.Text = "Account...";
            this.addAccountToolStripMenuItem.ToolTipText = "Add new GL account";
            this.addAccountToolStripMenuItem.Click += new System.EventHandler(this.addAccountToolStripMenuItem_Click);
            // 
            // addJournalToolStripMenuItem
            // 
            this.addJournalToolStripMenuItem.Name = "addJournalToolStripMenuItem";
            this.addJournalToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.addJournalToolStripMenuItem.Text = "Journal...";
            this.addJournalToolStripMenuItem.ToolTipText = "Add new journal";
            this.addJournalToolStripMenuItem.Click += new System.EventHandler(this.addJournalToolStripMenuItem_Click);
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
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Enabled = false;
            this.btnUp.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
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
            this.btnDown.Image = global::RenveFen.Client.Properties.Resources.triangle_down;
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(23, 22);
            this.btnDown.Text = "Move down";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnSwap
            // 
            this.btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSwap.Enabled = false;
            this.btnSwap.Image = global::RenveFen.Client.Properties.Resources.arrow_up_down;
            this.btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSwap.Name = "btnSwap";
            this.btnSwap.Size = new System.Drawing.Size(23, 22);
            this.btnSwap.Text = "Swap Dr/Cr";
            this.btnSwap.Visible = false;
            this.btnSwap.Click += new System.EventHandler(this.btnSwap_Click);
            // 
            // tsbAdditionalData
            // 
            this.tsbAdditionalData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbAdditionalData.Image = ((System.Drawing.Image)(resources.GetObject("tsbAdditionalData.Image")));
            this.tsbAdditionalData.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAdditionalData.Name = "tsbAdditionalData";
            this.tsbAdditionalData.Size = new System.Drawing.Size(101, 22);
            this.tsbAdditionalData.Text = "Additional data...";
            this.tsbAdditionalData.Visible = false;
            this.tsbAdditionalData.Click += new System.EventHandler(this.tsbAdditionalData_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // tsddbtnPostJournals
            // 
            this.tsddbtnPostJournals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsddbtnPostJournals.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setupTemplateToolStripMenuItem,
            this.postJournalsToolStripMenuItem,
            this.viewHistoryToolStripMenuItem,
            this.CredentialManagerToolStripMenuItem});
            this.tsddbtnPostJournals.Image = ((System.Drawing.Image)(resources.GetObject("tsddbtnPostJournals.Image")));
            this.tsddbtnPostJournals.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsddbtnPostJournals.Name = "tsddbtnPostJournals";
            this.tsddbtnPostJournals.Size = new System.Drawing.Size(92, 22);
            this.tsddbtnPostJournals.Text = "&Push Journals";
            this.tsddbtnPostJournals.Visible = false;
            // 
            // setupTemplateToolStripMenuItem
            // 
            this.setupTemplateToolStripMenuItem.Name = "setupTemplateToolStripMenuItem";
            this.setupTemplateToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.setupTemplateToolStripMenuItem.Text = "&Setup Template...";
            this.setupTemplateToolStripMenuItem.Click += new System.EventHandler(this.setupTemplateToolStripMenuItem_Click);
            // 
            // postJournalsToolStripMenuItem
            // 
            this.postJournalsToolStripMenuItem.Name = "postJournalsToolStripMenuItem";
            this.postJournalsToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.postJournalsToolStripMenuItem.Text = "&Push Journals...";
            this.postJournalsToolStripMenuItem.Click += new System.EventHandler(this.postJournalsToolStripMenuItem_Click);
            // 
            // viewHistoryToolStripMenuItem
            // 
            this.viewHistoryToolStripMenuItem.Name = "viewHistoryToolStripMenuItem";
            this.viewHistoryToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.viewHistoryToolStripMenuItem.Text = "&View History...";
            this.viewHistoryToolStripMenuItem.Click += new System.EventHandler(this.viewHistoryToolStripMenuItem_Click);
            // 
            // CredentialManagerToolStripMenuItem
            // 
            this.CredentialManagerToolStripMenuItem.Name = "CredentialManagerToolStripMenuItem";
            this.CredentialManagerToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.CredentialManagerToolStripMenuItem.Text = "&Credential Manager...";
            this.CredentialManagerToolStripMenuItem.Click += new System.EventHandler(this.CredentialManagerToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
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
            // ctbSplitDeferredTaxMappings
            // 
            this.ctbSplitDeferredTaxMappings.Image = global::RenveFen.Client.Properties.Resources.checkbox_unchecked;
            this.ctbSplitDeferredTaxMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ctbSplitDeferredTaxMappings.Name = "ctbSplitDeferredTaxMappings";
            this.ctbSplitDeferredTaxMappings.Size = new System.Drawing.Size(174, 22);
            this.ctbSplitDeferredTaxMappings.Text = "Split Deferred Tax Mappings";
            this.ctbSplitDeferredTaxMappings.Click += new System.EventHandler(this.ctbSplitDeferredTaxMappings_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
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
            // dgvGLR
            // 
            this.dgvGLR.AllowUserToAddRows = false;
            this.dgvGLR.AllowUserToDeleteRows = false;
            this.dgvGLR.ColumnHeadersHeight = 15;
            this.dgvGLR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvGLR.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvGLR.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvGLR.Location = new System.Drawing.Point(0, 25);
            this.dgvGLR.Name = "dgvGLR";
            this.dgvGLR.RowHeadersWidth = 21;
            this.dgvGLR.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvGLR.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvGLR.Size = new System.Drawing.Size(918, 630);
            this.dgvGLR.TabIndex = 1;
            this.dgvGLR.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGLR_CellDoubleClick);
            this.dgvGLR.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvGLR_CellValueChanged);
            this.dgvGLR.CurrentCellChanged += new System.EventHandler(this.dgvGLR_CurrentCellChanged);
            this.dgvGLR.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvGLR_CurrentCellDirtyStateChanged);
            this.dgvGLR.SelectionChanged += new System.EventHandler(this.dgvGLR_SelectionChanged);
            // 
            // GLRControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvGLR);
            this.Controls.Add(this.tsMain);
            this.Name = "GLRControl";
            this.Size = new System.Drawing.Size(918, 655);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvGLR, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGLR)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
