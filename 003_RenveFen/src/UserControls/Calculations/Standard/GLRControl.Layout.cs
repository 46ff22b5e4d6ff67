/*
 * Builds the control's toolbar, navigation menus and grid, and wires their events, tracing entry
 * and exit when tracing is enabled.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard {
    public partial class GLRControl : MappableControl {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GLRControl));

        /// <summary>
        /// Any exception during construction is rethrown after an exit trace that carries the
        /// exception.
        /// </summary>
        private void InitializeComponent() {
            var traceParams = new[] { Tuple.Create("traceLevel", "5") };
            long startTicks = 0;
            if (logger.ShouldTrace("InitializeComponent()", traceParams, null, null)) {
                logger.TraceEnter("InitializeComponent()", traceParams, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            try {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GLRControl));
                System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
                tsMain = new System.Windows.Forms.ToolStrip();
                btnGo = new System.Windows.Forms.ToolStripDropDownButton();
                ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                incomeStatementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                deferredTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                groupISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                groupDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                groupITLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                tssGo = new System.Windows.Forms.ToolStripSeparator();
                btnAddNew = new System.Windows.Forms.ToolStripDropDownButton();
                addAccountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                addJournalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                btnDelete = new System.Windows.Forms.ToolStripButton();
                btnUp = new System.Windows.Forms.ToolStripButton();
                btnDown = new System.Windows.Forms.ToolStripButton();
                btnSwap = new System.Windows.Forms.ToolStripButton();
                tsbAdditionalData = new System.Windows.Forms.ToolStripButton();
                toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
                tsddbtnPostJournals = new System.Windows.Forms.ToolStripDropDownButton();
                setupTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                postJournalsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                viewHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                CredentialManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
                btnPrint = new System.Windows.Forms.ToolStripSplitButton();
                selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                btnExport = new System.Windows.Forms.ToolStripSplitButton();
                selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                tssMapping = new System.Windows.Forms.ToolStripSeparator();
                btnMapping = new System.Windows.Forms.ToolStripButton();
                ctbSplitDeferredTaxMappings = new Helpers.Components.CheckedToolstripButton();
                toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
                btnFC = new Helpers.Components.CheckedToolstripButton();
                toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
                btnShowMappings = new System.Windows.Forms.ToolStripButton();
                dgvGLR = new Helpers.GridView.OneClickEditSpanningDataGridView();
                tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(dgvGLR)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        btnGo,
        tssGo,
        btnAddNew,
        btnDelete,
        btnUp,
        btnDown,
        btnSwap,
        tsbAdditionalData,
        toolStripSeparator3,
        tsddbtnPostJournals,
        toolStripSeparator4,
        btnPrint,
        btnExport,
        tssMapping,
        btnMapping,
        ctbSplitDeferredTaxMappings,
        toolStripSeparator1,
        btnFC,
        toolStripSeparator2,
        btnShowMappings});
                tsMain.Location = new System.Drawing.Point(0, 0);
                tsMain.Name = "tsMain";
                tsMain.Size = new System.Drawing.Size(918, 25);
                tsMain.TabIndex = 0;
                tsMain.Text = "Main Menu";
                // 
                // btnGo
                // 
                btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        ctcToolStripMenuItem,
        dtcToolStripMenuItem,
        itlToolStripMenuItem,
        royaltiesToolStripMenuItem,
        reconToolStripMenuItem,
        disclosureToolStripMenuItem,
        groupToolStripMenuItem,
        journalToolStripMenuItem,
        trialBalanceToolStripMenuItem,
        workbookToolStripMenuItem});
                btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
                btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnGo.Name = "btnGo";
                btnGo.Size = new System.Drawing.Size(44, 22);
                btnGo.Text = "&Go...";
                btnGo.ToolTipText = "Navigate to related calculations";
                // 
                // ctcToolStripMenuItem
                // 
                ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
                ctcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                ctcToolStripMenuItem.Text = "&CTC";
                ctcToolStripMenuItem.Click += new System.EventHandler(ctcToolStripMenuItem_Click);
                // 
                // dtcToolStripMenuItem
                // 
                dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
                dtcToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                dtcToolStripMenuItem.Text = "&DTC";
                dtcToolStripMenuItem.Click += new System.EventHandler(dtcToolStripMenuItem_Click);
                // 
                // itlToolStripMenuItem
                // 
                itlToolStripMenuItem.Name = "itlToolStripMenuItem";
                itlToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                itlToolStripMenuItem.Text = "&ITL";
                itlToolStripMenuItem.Click += new System.EventHandler(itlToolStripMenuItem_Click);
                // 
                // royaltiesToolStripMenuItem
                // 
                royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        rtcToolStripMenuItem,
        rtlToolStripMenuItem});
                royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
                royaltiesToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                royaltiesToolStripMenuItem.Text = "Royalties";
                // 
                // rtcToolStripMenuItem
                // 
                rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
                rtcToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
                rtcToolStripMenuItem.Text = "RT&C";
                rtcToolStripMenuItem.Click += new System.EventHandler(rtcToolStripMenuItem_Click);
                // 
                // rtlToolStripMenuItem
                // 
                rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
                rtlToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
                rtlToolStripMenuItem.Text = "RT&L";
                rtlToolStripMenuItem.Click += new System.EventHandler(rtlToolStripMenuItem_Click);
                // 
                // reconToolStripMenuItem
                // 
                reconToolStripMenuItem.Name = "reconToolStripMenuItem";
                reconToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                reconToolStripMenuItem.Text = "&Recon";
                reconToolStripMenuItem.Click += new System.EventHandler(reconToolStripMenuItem_Click);
                // 
                // disclosureToolStripMenuItem
                // 
                disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        incomeStatementToolStripMenuItem,
        deferredTaxToolStripMenuItem});
                disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
                disclosureToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                disclosureToolStripMenuItem.Text = "Disc&losure";
                // 
                // incomeStatementToolStripMenuItem
                // 
                incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
                incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
                incomeStatementToolStripMenuItem.Text = "&Income Statement";
                incomeStatementToolStripMenuItem.Click += new System.EventHandler(incomeStatementToolStripMenuItem_Click);
                // 
                // deferredTaxToolStripMenuItem
                // 
                deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
                deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
                deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
                deferredTaxToolStripMenuItem.Click += new System.EventHandler(deferredTaxToolStripMenuItem_Click);
                // 
                // groupToolStripMenuItem
                // 
                groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        groupISToolStripMenuItem,
        groupDTToolStripMenuItem,
        groupITLToolStripMenuItem});
                groupToolStripMenuItem.Name = "groupToolStripMenuItem";
                groupToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                groupToolStripMenuItem.Text = "G&roup";
                // 
                // groupISToolStripMenuItem
                // 
                groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
                groupISToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
                groupISToolStripMenuItem.Text = "&Income Statement";
                groupISToolStripMenuItem.Click += new System.EventHandler(groupISToolStripMenuItem_Click);
                // 
                // groupDTToolStripMenuItem
                // 
                groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
                groupDTToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
                groupDTToolStripMenuItem.Text = "&Deferred Tax";
                groupDTToolStripMenuItem.Click += new System.EventHandler(groupDTToolStripMenuItem_Click);
                // 
                // groupITLToolStripMenuItem
                // 
                groupITLToolStripMenuItem.Name = "groupITLToolStripMenuItem";
                groupITLToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
                groupITLToolStripMenuItem.Text = "Income Tax &Liability";
                groupITLToolStripMenuItem.Click += new System.EventHandler(groupITLToolStripMenuItem_Click);
                // 
                // journalToolStripMenuItem
                // 
                journalToolStripMenuItem.Name = "journalToolStripMenuItem";
                journalToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                journalToolStripMenuItem.Text = "&Journal";
                journalToolStripMenuItem.Click += new System.EventHandler(journalToolStripMenuItem_Click);
                // 
                // trialBalanceToolStripMenuItem
                // 
                trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
                trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                trialBalanceToolStripMenuItem.Text = "&Trial Balance";
                trialBalanceToolStripMenuItem.Click += new System.EventHandler(trialBalanceToolStripMenuItem_Click);
                // 
                // workbookToolStripMenuItem
                // 
                workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
                workbookToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
                workbookToolStripMenuItem.Text = "&Workbook";
                workbookToolStripMenuItem.Click += new System.EventHandler(workbookToolStripMenuItem_Click);
                // 
                // tssGo
                // 
                tssGo.Name = "tssGo";
                tssGo.Size = new System.Drawing.Size(6, 25);
                // 
                // btnAddNew
                // 
                btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnAddNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        addAccountToolStripMenuItem,
        addJournalToolStripMenuItem});
                btnAddNew.Image = global::RenveFen.Properties.Resources.add;
                btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnAddNew.Name = "btnAddNew";
                btnAddNew.Size = new System.Drawing.Size(29, 22);
                btnAddNew.Text = "Add New...";
                btnAddNew.Visible = false;
                btnAddNew.Click += new System.EventHandler(btnAddNew_Click);
                // 
                // addAccountToolStripMenuItem
                // 
                addAccountToolStripMenuItem.Name = "addAccountToolStripMenuItem";
                addAccountToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
                addAccountToolStripMenuItem.Text = "Account...";
                addAccountToolStripMenuItem.ToolTipText = "Add new GL account";
                addAccountToolStripMenuItem.Click += new System.EventHandler(addAccountToolStripMenuItem_Click);
                // 
                // addJournalToolStripMenuItem
                // 
                addJournalToolStripMenuItem.Name = "addJournalToolStripMenuItem";
                addJournalToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
                addJournalToolStripMenuItem.Text = "Journal...";
                addJournalToolStripMenuItem.ToolTipText = "Add new journal";
                addJournalToolStripMenuItem.Click += new System.EventHandler(addJournalToolStripMenuItem_Click);
                // 
                // btnDelete
                // 
                btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnDelete.Enabled = false;
                btnDelete.Image = global::RenveFen.Properties.Resources.delete;
                btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnDelete.Name = "btnDelete";
                btnDelete.Size = new System.Drawing.Size(23, 22);
                btnDelete.Text = "Delete";
                btnDelete.Visible = false;
                btnDelete.Click += new System.EventHandler(btnDelete_Click);
                // 
                // btnUp
                // 
                btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnUp.Enabled = false;
                btnUp.Image = global::RenveFen.Properties.Resources.triangle_up;
                btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
                btnUp.Name = "btnUp";
                btnUp.Size = new System.Drawing.Size(23, 22);
                btnUp.Text = "Move up";
                btnUp.Click += new System.EventHandler(btnUp_Click);
                // 
                // btnDown
                // 
                btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnDown.Enabled = false;
                btnDown.Image = global::RenveFen.Properties.Resources.triangle_down;
                btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
                btnDown.Name = "btnDown";
                btnDown.Size = new System.Drawing.Size(23, 22);
                btnDown.Text = "Move down";
                btnDown.Click += new System.EventHandler(btnDown_Click);
                // 
                // btnSwap
                // 
                btnSwap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                btnSwap.Enabled = false;
                btnSwap.Image = global::RenveFen.Properties.Resources.arrow_up_down;
                btnSwap.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnSwap.Name = "btnSwap";
                btnSwap.Size = new System.Drawing.Size(23, 22);
                btnSwap.Text = "Swap DR/CR";
                btnSwap.Visible = false;
                btnSwap.Click += new System.EventHandler(btnSwap_Click);
                // 
                // tsbAdditionalData
                // 
                tsbAdditionalData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                tsbAdditionalData.Image = ((System.Drawing.Image)(resources.GetObject("tsbAdditionalData.Image")));
                tsbAdditionalData.ImageTransparentColor = System.Drawing.Color.Magenta;
                tsbAdditionalData.Name = "tsbAdditionalData";
                tsbAdditionalData.Size = new System.Drawing.Size(101, 22);
                tsbAdditionalData.Text = "Additional data...";
                tsbAdditionalData.Visible = false;
                tsbAdditionalData.Click += new System.EventHandler(tsbAdditionalData_Click);
                // 
                // toolStripSeparator3
                // 
                toolStripSeparator3.Name = "toolStripSeparator3";
                toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
                // 
                // tsddbtnPostJournals
                // 
                tsddbtnPostJournals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                tsddbtnPostJournals.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        setupTemplateToolStripMenuItem,
        postJournalsToolStripMenuItem,
        viewHistoryToolStripMenuItem,
        CredentialManagerToolStripMenuItem});
                tsddbtnPostJournals.Image = ((System.Drawing.Image)(resources.GetObject("tsddbtnPostJournals.Image")));
                tsddbtnPostJournals.ImageTransparentColor = System.Drawing.Color.Magenta;
                tsddbtnPostJournals.Name = "tsddbtnPostJournals";
                tsddbtnPostJournals.Size = new System.Drawing.Size(92, 22);
                tsddbtnPostJournals.Text = "&Push Journals";
                tsddbtnPostJournals.Visible = false;
                // 
                // setupTemplateToolStripMenuItem
                // 
                setupTemplateToolStripMenuItem.Name = "setupTemplateToolStripMenuItem";
                setupTemplateToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
                setupTemplateToolStripMenuItem.Text = "&Setup Template...";
                setupTemplateToolStripMenuItem.Click += new System.EventHandler(setupTemplateToolStripMenuItem_Click);
                // 
                // postJournalsToolStripMenuItem
                // 
                postJournalsToolStripMenuItem.Name = "postJournalsToolStripMenuItem";
                postJournalsToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
                postJournalsToolStripMenuItem.Text = "&Push Journals...";
                postJournalsToolStripMenuItem.Click += new System.EventHandler(postJournalsToolStripMenuItem_Click);
                // 
                // viewHistoryToolStripMenuItem
                // 
                viewHistoryToolStripMenuItem.Name = "viewHistoryToolStripMenuItem";
                viewHistoryToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
                viewHistoryToolStripMenuItem.Text = "&View History...";
                viewHistoryToolStripMenuItem.Click += new System.EventHandler(viewHistoryToolStripMenuItem_Click);
                // 
                // CredentialManagerToolStripMenuItem
                // 
                CredentialManagerToolStripMenuItem.Name = "CredentialManagerToolStripMenuItem";
                CredentialManagerToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
                CredentialManagerToolStripMenuItem.Text = "&Credential Manager...";
                CredentialManagerToolStripMenuItem.Click += new System.EventHandler(CredentialManagerToolStripMenuItem_Click);
                // 
                // toolStripSeparator4
                // 
                toolStripSeparator4.Name = "toolStripSeparator4";
                toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
                // 
                // btnPrint
                // 
                btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        selectPrintCalculationsToolStripMenuItem});
                btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
                btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnPrint.Name = "btnPrint";
                btnPrint.Size = new System.Drawing.Size(57, 22);
                btnPrint.Text = "&Print...";
                btnPrint.ButtonClick += new System.EventHandler(btnPrint_ButtonClick);
                // 
                // selectPrintCalculationsToolStripMenuItem
                // 
                selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
                selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
                selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
                selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(selectPrintCalculationsToolStripMenuItem_Click);
                // 
                // btnExport
                // 
                btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        selectCalculationsToolStripMenuItem});
                btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
                btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnExport.Name = "btnExport";
                btnExport.Size = new System.Drawing.Size(66, 22);
                btnExport.Text = "Export...";
                btnExport.ToolTipText = "Export...";
                btnExport.ButtonClick += new System.EventHandler(btnExport_ButtonClick);
                // 
                // selectCalculationsToolStripMenuItem
                // 
                selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
                selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
                selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
                selectCalculationsToolStripMenuItem.Click += new System.EventHandler(selectCalculationsToolStripMenuItem_Click);
                // 
                // tssMapping
                // 
                tssMapping.Name = "tssMapping";
                tssMapping.Size = new System.Drawing.Size(6, 25);
                // 
                // btnMapping
                // 
                btnMapping.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                btnMapping.Image = ((System.Drawing.Image)(resources.GetObject("btnMapping.Image")));
                btnMapping.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnMapping.Name = "btnMapping";
                btnMapping.Size = new System.Drawing.Size(68, 22);
                btnMapping.Text = "&Mapping...";
                btnMapping.Click += new System.EventHandler(btnMapping_Click);
                // 
                // ctbSplitDeferredTaxMappings
                // 
                ctbSplitDeferredTaxMappings.Image = global::RenveFen.Properties.Resources.checkbox_unchecked;
                ctbSplitDeferredTaxMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
                ctbSplitDeferredTaxMappings.Name = "ctbSplitDeferredTaxMappings";
                ctbSplitDeferredTaxMappings.Size = new System.Drawing.Size(174, 22);
                ctbSplitDeferredTaxMappings.Text = "Split Deferred Tax Mappings";
                ctbSplitDeferredTaxMappings.Click += new System.EventHandler(ctbSplitDeferredTaxMappings_Click);
                // 
                // toolStripSeparator1
                // 
                toolStripSeparator1.Name = "toolStripSeparator1";
                toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
                // 
                // btnFC
                // 
                btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
                btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnFC.Name = "btnFC";
                btnFC.Size = new System.Drawing.Size(134, 22);
                btnFC.Text = "Functional Currency";
                btnFC.Click += new System.EventHandler(btnFC_Click);
                // 
                // toolStripSeparator2
                // 
                toolStripSeparator2.Name = "toolStripSeparator2";
                toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
                // 
                // btnShowMappings
                // 
                btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
                btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnShowMappings.Name = "btnShowMappings";
                btnShowMappings.Size = new System.Drawing.Size(131, 19);
                btnShowMappings.Text = "Workbook Mappings...";
                btnShowMappings.Click += new System.EventHandler(btnShowMappings_Click);
                // 
                // dgvGLR
                // 
                dgvGLR.AddEditContextMenu = false;
                dgvGLR.AllowUserToAddRows = false;
                dgvGLR.AllowUserToDeleteRows = false;
                dgvGLR.ColumnHeadersHeight = 15;
                dgvGLR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle3.Font = new System.Drawing.Font("Tahoma", 8.25F);
                dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
                dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                dgvGLR.DefaultCellStyle = dataGridViewCellStyle3;
                dgvGLR.Dock = System.Windows.Forms.DockStyle.Fill;
                dgvGLR.Location = new System.Drawing.Point(0, 25);
                dgvGLR.Name = "dgvGLR";
                dgvGLR.RowHeadersWidth = 21;
                dgvGLR.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                dgvGLR.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                dgvGLR.Size = new System.Drawing.Size(918, 630);
                dgvGLR.TabIndex = 1;
                dgvGLR.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(dgvGLR_CellDoubleClick);
                dgvGLR.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(dgvGLR_CellValueChanged);
                dgvGLR.CurrentCellChanged += new System.EventHandler(dgvGLR_CurrentCellChanged);
                dgvGLR.CurrentCellDirtyStateChanged += new System.EventHandler(dgvGLR_CurrentCellDirtyStateChanged);
                dgvGLR.SelectionChanged += new System.EventHandler(dgvGLR_SelectionChanged);
                // 
                // GLRControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(dgvGLR);
                this.Controls.Add(tsMain);
                this.Name = "GLRControl";
                this.Size = new System.Drawing.Size(918, 655);
                this.Controls.SetChildIndex(tsMain, 0);
                this.Controls.SetChildIndex(dgvGLR, 0);
                tsMain.ResumeLayout(false);
                tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(dgvGLR)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            } catch (Exception ex) {
                var paramNames = new[] { "$exception" };
                var paramValues = new object[] { ex };
                if (logger.ShouldTrace("InitializeComponent()", traceParams, paramNames, paramValues)) {
                    logger.TraceLeave("InitializeComponent()", traceParams, startTicks, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (logger.ShouldTrace("InitializeComponent()", traceParams, null, null)) {
                logger.TraceLeave("InitializeComponent()", traceParams, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
