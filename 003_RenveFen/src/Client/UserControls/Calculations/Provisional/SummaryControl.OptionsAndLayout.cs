/*
 * Answers the base class's questions about calculation type and trial-balance availability, shows
 * a timer-driven system notice, releases components and builds the toolbar-and-grid layout. Every
 * method wraps its body in the shared static tracer. It logs entry, then logs the return value or
 * the exit, and on any exception reports it and rethrows so callers still see the failure. Public
 * overrides and the message handler trace at level 1, while disposal and layout trace at level 2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Data.Objects;
using RenveFen.Tracer.Serilog.Adapters;
using EnumsNET;
using RenveFen.Client.UserControls.Base;

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        /// <summary>
        /// Created once for the type and shared by all instances, so every method here logs under
        /// the SummaryControl type.
        /// </summary>
        static readonly LoggerAdapter SummaryControlTracer = LogManagerAdapter.GetLogger(typeof(SummaryControl));

        #region methodes générées par Sense© Code

        public override RenveFen.Data.CalculationSelection GetCalculationTypeSelection()
        {
            SummaryControlTracer.EnterMethod(new { traceLevel = (int)1 });
            try
            {
                var returnValue = this.CurrentCalculationType;
                SummaryControlTracer.ReturnMethod(returnValue, new { traceLevel = (int)1 });
                return returnValue;
            }
            catch (Exception exception)
            {
                SummaryControlTracer.ReportException(exception, new { traceLevel = (int)1 });
                throw;
            }
        }

        /// <summary>
        /// Identifie s'il doit y avoir des écritures de differencesn' TB.
        /// </summary>
        public override bool HasTrialBalance()
        {
            SummaryControlTracer.EnterMethod(new { traceLevel = (int)1 });
            try
            {
                // The answer comes entirely from the calculation options, so changing TBAvailable
                // there changes whether trial-balance entries are expected.
                var returnValue = this.ThisCalcOptions.TBAvailable;
                SummaryControlTracer.ReturnMethod(returnValue, new { traceLevel = (int)1 });
                return returnValue;
            }
            catch (Exception exception)
            {
                SummaryControlTracer.ReportException(exception, new { traceLevel = (int)1 });
                throw;
            }
        }

        public void DisplaySystemMessages(object sender, EventArgs e)
        {
            SummaryControlTracer.EnterMethod(new { traceLevel = (int)1 }, new { sender, e });
            try
            {
                // Disabled first so the timer cannot fire again while the message box is open;
                // nothing here turns it back on.
                SystemMessage_Timer.Enabled = false; //stop the timer
                var message = LocalData["SystemMessages"] as MetaMessage;
                // A missing entry, or one that is not a MetaMessage, makes the handler do nothing;
                // only the brought-forward-loss removal message is acted on, and other messages
                // are ignored.
                if (message != null)
                {
                    switch (message.Message)
                    {
                        case MetaMessage.Messages.RemoveBroughtforwardLosses:
                            MessageBox.Show("Mappings on the assessable loss brought forward have been removed.", "Notice:", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // Runs after the user dismisses the notice, refreshing this
                            // calculation's map bank mappings from the worksheet mappings with -1
                            // as the last argument.
                            RenveFen.Client.Helpers.CalculationMappingManager.RefreshMapBankMappings(CalculationID, this.ThisWorksheetMappings, -1);
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                SummaryControlTracer.ReportException(exception, new { traceLevel = (int)1 });
                throw;
            }
            // Reached only when no exception occurred, since the catch rethrows.
            SummaryControlTracer.LeaveMethod(new { traceLevel = (int)1 });
        }
        #endregion

        // Release any managed and unmanaged resources owned by the control.
        protected override void Dispose(bool disposing)
        {
            SummaryControlTracer.EnterMethod(new { traceLevel = (int)2 }, new { disposing });
            try
            {
                // The container is disposed only on an explicit dispose, not during finalization,
                // and the base class always receives the same flag.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                SummaryControlTracer.ReportException(exception, new { traceLevel = (int)2 });
                throw;
            }
            SummaryControlTracer.LeaveMethod(new { traceLevel = (int)2 });
        }

        #region Component Designer generated code

        //Required method for Designer support - do not modify
        //the contents of this method with the code editor.
        void InitializeComponent()
        {
            SummaryControlTracer.EnterMethod(new { traceLevel = (int)2 });
            try
            {

                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryControl));
                System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
                this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
                this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
                this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
                this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
                this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tssGo = new System.Windows.Forms.ToolStripSeparator();
                this.btnAddNew = new System.Windows.Forms.ToolStripButton();
                this.btnDelete = new System.Windows.Forms.ToolStripButton();
                this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
                this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
                this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                this.tssPrepare = new System.Windows.Forms.ToolStripSeparator();
                this.btnSubmitReview = new System.Windows.Forms.ToolStripButton();
                this.btnSubmitApproval = new System.Windows.Forms.ToolStripButton();
                this.tssApprove = new System.Windows.Forms.ToolStripSeparator();
                this.btnReviewed = new System.Windows.Forms.ToolStripButton();
                this.btnApprove = new System.Windows.Forms.ToolStripButton();
                this.btnReject = new System.Windows.Forms.ToolStripButton();
                this.tssState = new System.Windows.Forms.ToolStripSeparator();
                this.tslState = new System.Windows.Forms.ToolStripLabel();
                this.txtState = new System.Windows.Forms.ToolStripTextBox();
                this.tssFC = new System.Windows.Forms.ToolStripSeparator();
                this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
                this.dgvProvHeader = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvProvHeader)).BeginInit();
                this.SuspendLayout();
                // 
                // barDockControlTop
                // 
                this.barDockControlTop.CausesValidation = false;
                this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
                this.barDockControlTop.Location = new System.Drawing.Point(0, 25);
                this.barDockControlTop.Size = new System.Drawing.Size(1114, 0);
                // 
                // barDockControlBottom
                // 
                this.barDockControlBottom.CausesValidation = false;
                this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
                this.barDockControlBottom.Location = new System.Drawing.Point(0, 694);
                this.barDockControlBottom.Size = new System.Drawing.Size(1114, 0);
                // 
                // barDockControlLeft
                // 
                this.barDockControlLeft.CausesValidation = false;
                this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
                this.barDockControlLeft.Location = new System.Drawing.Point(0, 25);
                this.barDockControlLeft.Size = new System.Drawing.Size(0, 669);
                // 
                // barDockControlRight
                // 
                this.barDockControlRight.CausesValidation = false;
                this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
                this.barDockControlRight.Location = new System.Drawing.Point(1114, 25);
                this.barDockControlRight.Size = new System.Drawing.Size(0, 669);
                // 
                // tsMain
                // 
                this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAddNew,
            this.btnDelete,
            this.btnPrint,
            this.btnExport,
            this.tssPrepare,
            this.btnSubmitReview,
            this.btnSubmitApproval,
            this.tssApprove,
            this.btnReviewed,
            this.btnApprove,
            this.btnReject,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssFC,
            this.btnFC});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(1300, 27);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnGo
                // 
                this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.royaltiesToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem});
                this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
                this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnGo.Name = "btnGo";
                this.btnGo.Size = new System.Drawing.Size(51, 24);
                this.btnGo.Text = "&Go...";
                this.btnGo.ToolTipText = "Navigate to related calculations";
                // 
                // royaltiesToolStripMenuItem
                // 
                this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem});
                this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
                this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                this.royaltiesToolStripMenuItem.Text = "&Royalties";
                // 
                // rtcToolStripMenuItem
                // 
                this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
                this.rtcToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
                this.rtcToolStripMenuItem.Text = "&RTC";
                this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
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
                // tssGo
                // 
                this.tssGo.Name = "tssGo";
                this.tssGo.Size = new System.Drawing.Size(6, 27);
                // 
                // btnAddNew
                // 
                this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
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
                this.btnDelete.Enabled = false;
                this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
                this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnDelete.Name = "btnDelete";
                this.btnDelete.Size = new System.Drawing.Size(29, 24);
                this.btnDelete.Text = "Delete";
                this.btnDelete.Visible = false;
                this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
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
                // tssPrepare
                // 
                this.tssPrepare.Name = "tssPrepare";
                this.tssPrepare.Size = new System.Drawing.Size(6, 27);
                this.tssPrepare.Visible = false;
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
                this.btnSubmitApproval.Click += new System.EventHandler(this.btnSubmitApproval_Click);
                // 
                // tssApprove
                // 
                this.tssApprove.Name = "tssApprove";
                this.tssApprove.Size = new System.Drawing.Size(6, 27);
                this.tssApprove.Visible = false;
                // 
                // btnReviewed
                // 
                this.btnReviewed.Image = global::RenveFen.Client.Properties.Resources.tick_blue;
                this.btnReviewed.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnReviewed.Name = "btnReviewed";
                this.btnReviewed.Size = new System.Drawing.Size(97, 24);
                this.btnReviewed.Text = "Reviewed";
                this.btnReviewed.Visible = false;
                this.btnReviewed.Click += new System.EventHandler(this.btnReviewed_Click);
                // 
                // btnApprove
                // 
                this.btnApprove.Image = global::RenveFen.Client.Properties.Resources.tick;
                this.btnApprove.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnApprove.Name = "btnApprove";
                this.btnApprove.Size = new System.Drawing.Size(90, 24);
                this.btnApprove.Text = "Approve";
                this.btnApprove.Visible = false;
                this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
                // 
                // btnReject
                // 
                this.btnReject.Image = global::RenveFen.Client.Properties.Resources.cross;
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
                this.txtState.Size = new System.Drawing.Size(116, 27);
                this.txtState.ToolTipText = "Calculation State";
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
                // dgvProvHeader
                // 
                this.dgvProvHeader.AllowDrop = true;
                this.dgvProvHeader.AllowUserToAddRows = false;
                this.dgvProvHeader.AllowUserToDeleteRows = false;
                this.dgvProvHeader.ColumnHeadersHeight = 15;
                this.dgvProvHeader.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
                dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvProvHeader.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvProvHeader.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvProvHeader.Location = new System.Drawing.Point(0, 27);
                this.dgvProvHeader.Margin = new System.Windows.Forms.Padding(5);
                this.dgvProvHeader.Name = "dgvProvHeader";
                this.dgvProvHeader.RowHeadersWidth = 21;
                this.dgvProvHeader.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                this.dgvProvHeader.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvProvHeader.Size = new System.Drawing.Size(1300, 881);
                this.dgvProvHeader.TabIndex = 1;
                this.dgvProvHeader.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvProvHeader_CellValueChanged);
                this.dgvProvHeader.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvProvHeader_CellDoubleClick);
                this.dgvProvHeader.CurrentCellChanged += new System.EventHandler(this.dgvProvHeader_CurrentCellChanged);
                this.dgvProvHeader.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvProvHeader_CurrentCellDirtyStateChanged);
                this.dgvProvHeader.SelectionChanged += new System.EventHandler(this.dgvProvHeader_SelectionChanged);
                // 
                // SummaryControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.dgvProvHeader);
                this.Controls.Add(this.tsMain);
                this.Margin = new System.Windows.Forms.Padding(13, 22, 13, 22);
                this.Name = "SummaryControl";
                this.Size = new System.Drawing.Size(1300, 908);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvProvHeader, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvProvHeader)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();

            }
            catch (Exception exception)
            {
                SummaryControlTracer.ReportException(exception, new { traceLevel = (int)2 });
                throw;
            }
            SummaryControlTracer.LeaveMethod(new { traceLevel = (int)2 });
        }
        #endregion
    }
}
