#nullable disable
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTCControl : RenveFen.Client.UserControls.Base.MappableControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTCControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            tsMain = new System.Windows.Forms.ToolStrip();
            btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            ctcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            itlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            rtlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            reconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            glReconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            disclosureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            incomeStatementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            deferredTaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupISToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupDTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupCTLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            combinedCTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            combinedRTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupCBCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            cbcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tssGo = new System.Windows.Forms.ToolStripSeparator();
            btnAddNew = new System.Windows.Forms.ToolStripButton();
            btnDelete = new System.Windows.Forms.ToolStripButton();
            btnUp = new System.Windows.Forms.ToolStripButton();
            btnDown = new System.Windows.Forms.ToolStripButton();
            btnAddComment = new System.Windows.Forms.ToolStripButton();
            btnAttachFile = new System.Windows.Forms.ToolStripButton();
            btnCalculationDocuments = new System.Windows.Forms.ToolStripButton();
            btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnExport = new System.Windows.Forms.ToolStripSplitButton();
            selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tssReview = new System.Windows.Forms.ToolStripSeparator();
            btnReviewComments = new System.Windows.Forms.ToolStripSplitButton();
            reviewCommentShowAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tssState = new System.Windows.Forms.ToolStripSeparator();
            tslState = new System.Windows.Forms.ToolStripLabel();
            txtState = new System.Windows.Forms.ToolStripTextBox();
            tsbTryDeCalc = new System.Windows.Forms.ToolStripButton();
            dgvRTC = new Helpers.GridView.OneClickEditSpanningDataGridView();
            tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvRTC).BeginInit();
            SuspendLayout();
            // 
            // tsMain
            // 
            tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { btnGo, tssGo, btnAddNew, btnDelete, btnUp, btnDown, btnAddComment, btnAttachFile, btnCalculationDocuments, btnPrint, btnExport, tssReview, btnReviewComments, tssState, tslState, txtState, tsbTryDeCalc });
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(1263, 27);
            tsMain.TabIndex = 0;
            tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { ctcToolStripMenuItem, dtcToolStripMenuItem, itlToolStripMenuItem, royaltiesToolStripMenuItem, reconToolStripMenuItem, glReconToolStripMenuItem, disclosureToolStripMenuItem, groupToolStripMenuItem, journalToolStripMenuItem, trialBalanceToolStripMenuItem, workbookToolStripMenuItem, cbcToolStripMenuItem });
            btnGo.Image = (System.Drawing.Image)resources.GetObject("btnGo.Image");
            btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnGo.Name = "btnGo";
            btnGo.Size = new System.Drawing.Size(44, 24);
            btnGo.Text = "&Go...";
            btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // ctcToolStripMenuItem
            // 
            ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
            ctcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            ctcToolStripMenuItem.Text = "&CTC";
            ctcToolStripMenuItem.Click += ctcToolStripMenuItem_Click;
            // 
            // dtcToolStripMenuItem
            // 
            dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            dtcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            dtcToolStripMenuItem.Text = "&DTC";
            dtcToolStripMenuItem.Click += dtcToolStripMenuItem_Click;
            // 
            // itlToolStripMenuItem
            // 
            itlToolStripMenuItem.Name = "itlToolStripMenuItem";
            itlToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            itlToolStripMenuItem.Text = "&CTL";
            itlToolStripMenuItem.Click += itlToolStripMenuItem_Click;
            // 
            // royaltiesToolStripMenuItem
            // 
            royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { rtlToolStripMenuItem });
            royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            royaltiesToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            royaltiesToolStripMenuItem.Text = "Royalties";
            // 
            // rtlToolStripMenuItem
            // 
            rtlToolStripMenuItem.Name = "rtlToolStripMenuItem";
            rtlToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            rtlToolStripMenuItem.Text = "RT&L";
            rtlToolStripMenuItem.Click += rtlToolStripMenuItem_Click;
            // 
            // reconToolStripMenuItem
            // 
            reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            reconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            reconToolStripMenuItem.Text = "Recon";
            reconToolStripMenuItem.Click += reconToolStripMenuItem_Click;
            // 
            // glReconToolStripMenuItem
            // 
            glReconToolStripMenuItem.Name = "glReconToolStripMenuItem";
            glReconToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            glReconToolStripMenuItem.Text = "&GL Recon";
            glReconToolStripMenuItem.Click += glReconToolStripMenuItem_Click;
            // 
            // disclosureToolStripMenuItem
            // 
            disclosureToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { incomeStatementToolStripMenuItem, deferredTaxToolStripMenuItem });
            disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            disclosureToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            disclosureToolStripMenuItem.Text = "Disc&losure";
            // 
            // incomeStatementToolStripMenuItem
            // 
            incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
            incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            incomeStatementToolStripMenuItem.Text = "&Income Statement";
            incomeStatementToolStripMenuItem.Click += incomeStatementToolStripMenuItem_Click_1;
            // 
            // deferredTaxToolStripMenuItem
            // 
            deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            deferredTaxToolStripMenuItem.Text = "&Deferred Tax";
            deferredTaxToolStripMenuItem.Click += deferredTaxToolStripMenuItem_Click;
            // 
            // groupToolStripMenuItem
            // 
            groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { groupISToolStripMenuItem, groupDTToolStripMenuItem, groupCTLToolStripMenuItem, combinedCTCToolStripMenuItem, combinedRTCToolStripMenuItem, groupCBCToolStripMenuItem });
            groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            groupToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            groupToolStripMenuItem.Text = "Grou&p";
            // 
            // groupISToolStripMenuItem
            // 
            groupISToolStripMenuItem.Name = "groupISToolStripMenuItem";
            groupISToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            groupISToolStripMenuItem.Text = "&Income Statement";
            groupISToolStripMenuItem.Click += groupISToolStripMenuItem_Click;
            // 
            // groupDTToolStripMenuItem
            // 
            groupDTToolStripMenuItem.Name = "groupDTToolStripMenuItem";
            groupDTToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            groupDTToolStripMenuItem.Text = "&Deferred Tax";
            groupDTToolStripMenuItem.Click += groupDTToolStripMenuItem_Click;
            // 
            // groupCTLToolStripMenuItem
            // 
            groupCTLToolStripMenuItem.Name = "groupCTLToolStripMenuItem";
            groupCTLToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
            groupCTLToolStripMenuItem.Text = "Income Tax &Liability";
            groupCTLToolStripMenuItem.Click += groupCTLToolStripMenuItem_Click;
            // 
            // combinedCTCToolStripMenuItem
            // 
            combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
            combinedCTCToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            combinedCTCToolStripMenuItem.Text = "Combined &CTC";
            combinedCTCToolStripMenuItem.Click += combinedCTCToolStripMenuItem_Click;
            // 
            // combinedRTCToolStripMenuItem
            // 
            combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            combinedRTCToolStripMenuItem.Text = "Combined &RTC";
            combinedRTCToolStripMenuItem.Click += combinedRTCToolStripMenuItem_Click;
            // 
            // groupCBCToolStripMenuItem
            // 
            groupCBCToolStripMenuItem.Name = "groupCBCToolStripMenuItem";
            groupCBCToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            groupCBCToolStripMenuItem.Text = "C&bCR";
            groupCBCToolStripMenuItem.ToolTipText = "Group Country-by-Country Report";
            groupCBCToolStripMenuItem.Click += groupCBCToolStripMenuItem_Click;
            // 
            // journalToolStripMenuItem
            // 
            journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            journalToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            journalToolStripMenuItem.Text = "&Journal";
            journalToolStripMenuItem.Click += journalToolStripMenuItem_Click;
            // 
            // trialBalanceToolStripMenuItem
            // 
            trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            trialBalanceToolStripMenuItem.Click += trialBalanceToolStripMenuItem_Click;
            // 
            // workbookToolStripMenuItem
            // 
            workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            workbookToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            workbookToolStripMenuItem.Text = "&Workbook";
            workbookToolStripMenuItem.Click += workbookToolStripMenuItem_Click;
            // 
            // cbcToolStripMenuItem
            // 
            cbcToolStripMenuItem.Name = "cbcToolStripMenuItem";
            cbcToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            cbcToolStripMenuItem.Text = "C&bCR";
            cbcToolStripMenuItem.ToolTipText = "Country-by-Country Reporting";
            cbcToolStripMenuItem.Click += cbcToolStripMenuItem_Click;
            // 
            // tssGo
            // 
            tssGo.Name = "tssGo";
            tssGo.Size = new System.Drawing.Size(6, 27);
            // 
            // btnAddNew
            // 
            btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnAddNew.Image = Properties.Resources.add;
            btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnAddNew.Name = "btnAddNew";
            btnAddNew.Size = new System.Drawing.Size(24, 24);
            btnAddNew.Text = "Add New";
            btnAddNew.Visible = false;
            btnAddNew.Click += btnAddNew_Click;
            // 
            // btnDelete
            // 
            btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnDelete.Image = Properties.Resources.delete;
            btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(24, 24);
            btnDelete.Text = "Delete";
            btnDelete.Visible = false;
            btnDelete.Click += btnDelete_Click;
            // 
            // btnUp
            // 
            btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnUp.Enabled = false;
            btnUp.Image = Properties.Resources.triangle_up;
            btnUp.ImageTransparentColor = System.Drawing.Color.Transparent;
            btnUp.Name = "btnUp";
            btnUp.Size = new System.Drawing.Size(24, 24);
            btnUp.Text = "Move up";
            btnUp.Click += btnUp_Click;
            // 
            // btnDown
            // 
            btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnDown.Enabled = false;
            btnDown.Image = Properties.Resources.triangle_down;
            btnDown.ImageTransparentColor = System.Drawing.Color.Transparent;
            btnDown.Name = "btnDown";
            btnDown.Size = new System.Drawing.Size(24, 24);
            btnDown.Text = "Move down";
            btnDown.Click += btnDown_Click;
            // 
            // btnAddComment
            // 
            btnAddComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnAddComment.Enabled = false;
            btnAddComment.Image = Properties.Resources.comment;
            btnAddComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnAddComment.Name = "btnAddComment";
            btnAddComment.Size = new System.Drawing.Size(24, 24);
            btnAddComment.Text = "Add Comment";
            btnAddComment.Visible = false;
            btnAddComment.Click += btnAddComment_Click;
            // 
            // btnAttachFile
            // 
            btnAttachFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnAttachFile.Enabled = false;
            btnAttachFile.Image = Properties.Resources.attachment;
            btnAttachFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnAttachFile.Name = "btnAttachFile";
            btnAttachFile.Size = new System.Drawing.Size(24, 24);
            btnAttachFile.Text = "Attach File";
            btnAttachFile.Click += btnAttachFile_Click;
            // 
            // btnCalculationDocuments
            // 
            btnCalculationDocuments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnCalculationDocuments.Enabled = false;
            btnCalculationDocuments.Image = Properties.Resources.documents;
            btnCalculationDocuments.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnCalculationDocuments.Name = "btnCalculationDocuments";
            btnCalculationDocuments.Size = new System.Drawing.Size(24, 24);
            btnCalculationDocuments.Text = "View Calculation Documents";
            btnCalculationDocuments.Visible = false;
            btnCalculationDocuments.Click += btnCalculationDocuments_Click;
            // 
            // btnPrint
            // 
            btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { selectPrintCalculationsToolStripMenuItem });
            btnPrint.Image = (System.Drawing.Image)resources.GetObject("btnPrint.Image");
            btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new System.Drawing.Size(57, 24);
            btnPrint.Text = "&Print...";
            btnPrint.ButtonClick += btnPrint_ButtonClick;
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            selectPrintCalculationsToolStripMenuItem.Click += selectPrintCalculationsToolStripMenuItem_Click;
            // 
            // btnExport
            // 
            btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { selectCalculationsToolStripMenuItem });
            btnExport.Image = (System.Drawing.Image)resources.GetObject("btnExport.Image");
            btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnExport.Name = "btnExport";
            btnExport.Size = new System.Drawing.Size(65, 24);
            btnExport.Text = "Export...";
            btnExport.ToolTipText = "Export...";
            btnExport.ButtonClick += btnExport_ButtonClick;
            // 
            // selectCalculationsToolStripMenuItem
            // 
            selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            selectCalculationsToolStripMenuItem.Click += selectCalculationsToolStripMenuItem_Click;
            // 
            // tssReview
            // 
            tssReview.Name = "tssReview";
            tssReview.Size = new System.Drawing.Size(6, 27);
            tssReview.Visible = false;
            // 
            // btnReviewComments
            // 
            btnReviewComments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnReviewComments.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { reviewCommentShowAllToolStripMenuItem });
            btnReviewComments.Enabled = false;
            btnReviewComments.Image = Properties.Resources.comments;
            btnReviewComments.ImageTransparentColor = System.Drawing.Color.Transparent;
            btnReviewComments.Name = "btnReviewComments";
            btnReviewComments.Size = new System.Drawing.Size(36, 24);
            btnReviewComments.Text = "Add Review Comment";
            btnReviewComments.Visible = false;
            btnReviewComments.ButtonClick += btnReviewComments_ButtonClick;
            // 
            // reviewCommentShowAllToolStripMenuItem
            // 
            reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
            reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
            reviewCommentShowAllToolStripMenuItem.Text = "Show All";
            reviewCommentShowAllToolStripMenuItem.Click += reviewCommentShowAllToolStripMenuItem_Click;
            // 
            // tssState
            // 
            tssState.Name = "tssState";
            tssState.Size = new System.Drawing.Size(6, 27);
            // 
            // tslState
            // 
            tslState.Name = "tslState";
            tslState.Size = new System.Drawing.Size(39, 24);
            tslState.Text = "State :";
            // 
            // txtState
            // 
            txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
            txtState.Name = "txtState";
            txtState.ReadOnly = true;
            txtState.Size = new System.Drawing.Size(100, 27);
            txtState.ToolTipText = "Calculation State";
            // 
            // tsbTryDeCalc
            // 
            tsbTryDeCalc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            tsbTryDeCalc.Image = (System.Drawing.Image)resources.GetObject("tsbTryDeCalc.Image");
            tsbTryDeCalc.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsbTryDeCalc.Name = "tsbTryDeCalc";
            tsbTryDeCalc.Size = new System.Drawing.Size(166, 24);
            tsbTryDeCalc.Text = "Recalculate Designated Entity";
            tsbTryDeCalc.Click += tsbTryDeCalc_Click;
            // 
            // dgvRTC
            // 
            dgvRTC.AllowDrop = true;
            dgvRTC.AllowUserToAddRows = false;
            dgvRTC.AllowUserToDeleteRows = false;
            dgvRTC.ColumnHeadersHeight = 15;
            dgvRTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            dataGridViewCellStyle.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            dgvRTC.DefaultCellStyle = dataGridViewCellStyle;
            dgvRTC.Dock = System.Windows.Forms.DockStyle.Fill;
            dgvRTC.Location = new System.Drawing.Point(0, 27);
            dgvRTC.Margin = new System.Windows.Forms.Padding(4);
            dgvRTC.Name = "dgvRTC";
            dgvRTC.RowHeadersWidth = 21;
            dgvRTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvRTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            dgvRTC.Size = new System.Drawing.Size(1263, 753);
            dgvRTC.TabIndex = 1;
            dgvRTC.CellValueChanged += dgvRTC_CellValueChanged;
            dgvRTC.CellClick += dgvRTC_CellClick;
            dgvRTC.CellDoubleClick += dgvRTC_CellDoubleClick;
            dgvRTC.CurrentCellChanged += dgvRTC_CurrentCellChanged;
            dgvRTC.SelectionChanged += dgvCTC_SelectionChanged;
            // 
            // RTCControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(dgvRTC);
            Controls.Add(tsMain);
            Margin = new System.Windows.Forms.Padding(3, 16, 3, 16);
            Name = "RTCControl";
            Size = new System.Drawing.Size(1263, 780);
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(dgvRTC, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvRTC).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
