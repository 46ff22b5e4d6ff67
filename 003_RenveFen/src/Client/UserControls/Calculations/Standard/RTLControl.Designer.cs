using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.DataProcessing;
using RenveFen.Client.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Services;
using RenveFen.Framework;
using RenveFen.Logic;
using RenveFen.Logic.Services;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	partial class RTLControl
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTLControl));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
			this.ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
			this.cbcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssGo = new System.Windows.Forms.ToolStripSeparator();
			this.btnAdd = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnAddTaxYear = new System.Windows.Forms.ToolStripMenuItem();
			this.tssAddTaxYear = new System.Windows.Forms.ToolStripSeparator();
			this.btnAddItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnDelete = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnDeleteTaxYear = new System.Windows.Forms.ToolStripMenuItem();
			this.tssDeleteTaxYear = new System.Windows.Forms.ToolStripSeparator();
			this.btnDeleteItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
			this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
			this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tssReview = new System.Windows.Forms.ToolStripSeparator();
			this.btnReviewComment = new System.Windows.Forms.ToolStripButton();
			this.tssState = new System.Windows.Forms.ToolStripSeparator();
			this.tslState = new System.Windows.Forms.ToolStripLabel();
			this.txtState = new System.Windows.Forms.ToolStripTextBox();
			this.tssAccept = new System.Windows.Forms.ToolStripSeparator();
			this.btnAccept = new System.Windows.Forms.ToolStripButton();
			this.dgvRTL = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
			this.tsMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvRTL)).BeginInit();
			this.SuspendLayout();
			// 
			// tsMain
			// 
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAdd,
            this.btnDelete,
            this.btnPrint,
            this.btnExport,
            this.tssReview,
            this.btnReviewComment,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssAccept,
            this.btnAccept});
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(1076, 25);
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
			this.btnGo.Size = new System.Drawing.Size(44, 22);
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
			this.itlToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
			this.itlToolStripMenuItem.Text = "CTL";
			this.itlToolStripMenuItem.Click += new System.EventHandler(this.itlToolStripMenuItem_Click);
			// 
			// royaltiesToolStripMenuItem
			// 
			this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem});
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
			// reconToolStripMenuItem
			// 
			this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
			this.reconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
			this.reconToolStripMenuItem.Text = "Recon";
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
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem});
			this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
			this.disclosureToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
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
			this.groupCTLToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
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
			// cbcToolStripMenuItem
			// 
			this.cbcToolStripMenuItem.Name = "cbcToolStripMenuItem";
			this.cbcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
			this.cbcToolStripMenuItem.Text = "C&bCR";
			this.cbcToolStripMenuItem.ToolTipText = "Country-by-Country Reporting";
			// 
			// tssGo
			// 
			this.tssGo.Name = "tssGo";
			this.tssGo.Size = new System.Drawing.Size(6, 25);
			// 
			// btnAdd
			// 
			this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddTaxYear,
            this.tssAddTaxYear,
            this.btnAddItem});
			this.btnAdd.Image = global::RenveFen.Client.Properties.Resources.add;
			this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(29, 22);
			this.btnAdd.Text = "Add";
			this.btnAdd.Visible = false;
			// 
			// btnAddTaxYear
			// 
			this.btnAddTaxYear.Enabled = false;
			this.btnAddTaxYear.Name = "btnAddTaxYear";
			this.btnAddTaxYear.Size = new System.Drawing.Size(116, 22);
			this.btnAddTaxYear.Text = "Tax Year";
			this.btnAddTaxYear.Click += new System.EventHandler(this.btnAddTaxYear_Click);
			// 
			// tssAddTaxYear
			// 
			this.tssAddTaxYear.Name = "tssAddTaxYear";
			this.tssAddTaxYear.Size = new System.Drawing.Size(113, 6);
			// 
			// btnAddItem
			// 
			this.btnAddItem.Enabled = false;
			this.btnAddItem.Name = "btnAddItem";
			this.btnAddItem.Size = new System.Drawing.Size(116, 22);
			this.btnAddItem.Text = "Item...";
			this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnDelete.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDeleteTaxYear,
            this.tssDeleteTaxYear,
            this.btnDeleteItem});
			this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
			this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(29, 22);
			this.btnDelete.Text = "Delete";
			this.btnDelete.Visible = false;
			// 
			// btnDeleteTaxYear
			// 
			this.btnDeleteTaxYear.Enabled = false;
			this.btnDeleteTaxYear.Name = "btnDeleteTaxYear";
			this.btnDeleteTaxYear.Size = new System.Drawing.Size(125, 22);
			this.btnDeleteTaxYear.Text = "Tax Year...";
			this.btnDeleteTaxYear.Click += new System.EventHandler(this.btnDeleteTaxYear_Click);
			// 
			// tssDeleteTaxYear
			// 
			this.tssDeleteTaxYear.Name = "tssDeleteTaxYear";
			this.tssDeleteTaxYear.Size = new System.Drawing.Size(122, 6);
			// 
			// btnDeleteItem
			// 
			this.btnDeleteItem.Enabled = false;
			this.btnDeleteItem.Name = "btnDeleteItem";
			this.btnDeleteItem.Size = new System.Drawing.Size(125, 22);
			this.btnDeleteItem.Text = "Item...";
			this.btnDeleteItem.Click += new System.EventHandler(this.btnDeleteItem_Click);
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
			this.btnExport.Size = new System.Drawing.Size(65, 22);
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
			this.tssReview.Size = new System.Drawing.Size(6, 25);
			this.tssReview.Visible = false;
			// 
			// btnReviewComment
			// 
			this.btnReviewComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnReviewComment.Enabled = false;
			this.btnReviewComment.Image = global::RenveFen.Client.Properties.Resources.comments;
			this.btnReviewComment.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnReviewComment.Name = "btnReviewComment";
			this.btnReviewComment.Size = new System.Drawing.Size(23, 22);
			this.btnReviewComment.Text = "Add Review Comment";
			this.btnReviewComment.Visible = false;
			this.btnReviewComment.Click += new System.EventHandler(this.btnReviewComment_Click);
			// 
			// tssState
			// 
			this.tssState.Name = "tssState";
			this.tssState.Size = new System.Drawing.Size(6, 25);
			// 
			// tslState
			// 
			this.tslState.Name = "tslState";
			this.tslState.Size = new System.Drawing.Size(108, 22);
			this.tslState.Text = "Calculation Status :";
			// 
			// txtState
			// 
			this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.txtState.Name = "txtState";
			this.txtState.ReadOnly = true;
			this.txtState.Size = new System.Drawing.Size(100, 25);
			this.txtState.ToolTipText = "Calculation State";
			// 
			// tssAccept
			// 
			this.tssAccept.Name = "tssAccept";
			this.tssAccept.Size = new System.Drawing.Size(6, 25);
			// 
			// btnAccept
			// 
			this.btnAccept.Image = global::RenveFen.Client.Properties.Resources.tick;
			this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(64, 22);
			this.btnAccept.Text = "Accept";
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// dgvRTL
			// 
			this.dgvRTL.AllowDrop = true;
			this.dgvRTL.AllowUserToAddRows = false;
			this.dgvRTL.AllowUserToDeleteRows = false;
			this.dgvRTL.ColumnHeadersHeight = 15;
			this.dgvRTL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvRTL.DefaultCellStyle = dataGridViewCellStyle1;
			this.dgvRTL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvRTL.Location = new System.Drawing.Point(0, 25);
			this.dgvRTL.Name = "dgvRTL";
			this.dgvRTL.RowHeadersWidth = 21;
			this.dgvRTL.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dgvRTL.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgvRTL.Size = new System.Drawing.Size(1076, 645);
			this.dgvRTL.TabIndex = 1;
			this.dgvRTL.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvRTL_CellValueChanged);
			this.dgvRTL.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTL_CellClick);
			this.dgvRTL.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRTL_CellDoubleClick);
			this.dgvRTL.CurrentCellChanged += new System.EventHandler(this.dgvRTL_CurrentCellChanged);
			this.dgvRTL.SelectionChanged += new System.EventHandler(this.dgvRTL_SelectionChanged);
			// 
			// RTLControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgvRTL);
			this.Controls.Add(this.tsMain);
			this.Name = "RTLControl";
			this.Size = new System.Drawing.Size(1076, 670);
			this.Controls.SetChildIndex(this.tsMain, 0);
			this.Controls.SetChildIndex(this.dgvRTL, 0);
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvRTL)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
