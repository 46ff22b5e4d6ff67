/*
 * Builds the overview control's layout and holds two helper header views for its grid.
 * InitializeComponent creates the grid, the status strip, the toolbar with group, show and
 * year-range filters, the legend menu, the tooltip controller and the shortcut menu, and wires
 * each one to handlers on this class. Its work is wrapped in trace enter and leave calls on the
 * static Logger, and any exception is traced before it is rethrown. RowTrackingHeader redraws a
 * row header as pressed while its row holds the grid's active selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using DevAge.Drawing;

using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Embeded;
using RenveFen.Data;
using RenveFen.Framework;

using RenveFen.UserControls.Calculations;
using RenveFen.UserControls.Documents;
using RenveFen.UserControls.Instruction;
using RenveFen.UserControls.Template;
using RenveFen.UserControls.Work;
using RenveFen.Helpers;
using RenveFen.Controller;
using RenveFen.Data.DTO.CarbonX;

using DevExpress.Pdf.Native;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraRichEdit.Model;

using SourceGrid.Cells.Views;

using RenveFen.Core.Data;
using RenveFen.Core.Logic;
using RenveFen.UserControls.Cache;
using RenveFen.UserControls.Controls;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet.Units;
using DevExpress.Xpo.DB;
using SourceGrid.Cells.Editors;

namespace RenveFen.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
        //
        // Private Sub classes
        //
        private class CalcTag
        {
            public Company Company { get; set; }
            public CurrentCalculation Calculation { get; set; }
            public ProvTaxYear ProvTaxYear { get; set; }
            public ProvHeader ProvHeader { get; set; }
            public TRYear TaxReturnYear { get; set; }
            public PeriodDto CarbonTaxPeriod { get; set; }
            public TaxPeriod TaxPeriod { get; set; }
        }

        private class RowTrackingHeader : RowHeader
        {
            int _rowNumber;

            public RowTrackingHeader(int rowNumber)
            {
                this._rowNumber = rowNumber;
            }

            /// <summary>
            /// This runs before the header is drawn, so the highlight follows the selection. For
            /// example, a header built with 3 is pressed while row 3 is active and normal
            /// otherwise.
            /// </summary>
            protected override void PrepareView(SourceGrid.CellContext context)
            {
                base.PrepareView(context);

                SourceGrid.Position ap = context.Grid.Selection.ActivePosition;
                if (ap.Row == _rowNumber) {
                    this.Background.Style = DevAge.Drawing.ControlDrawStyle.Pressed;
                } else {
                    this.Background.Style = DevAge.Drawing.ControlDrawStyle.Normal;
                }
            }
        }

        private partial class ColumnTrackingHeader : SourceGrid.Cells.Views.ColumnHeader
        {
            int _columnNumber;

            public ColumnTrackingHeader(int columnNumber)
            {
                this._columnNumber = columnNumber;
            }
        }

        /// <summary>
        /// The timestamp stays 0 when tracing is off at entry. Layout is suspended while properties
        /// are set and resumed only at the end, so layout happens once and not after each change.
        /// </summary>
        private void InitializeComponent()
        {
            long timestamp = 0;
            System.ComponentModel.ComponentResourceManager resources;
            var traceArgs = new[] { Tuple.Create("traceLevel", "5") };
            if (Logger.ShouldTrace("InitializeComponent()", traceArgs, null, null)) {
                Logger.TraceEnter("InitializeComponent()", traceArgs, null, null);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try {
                components = new System.ComponentModel.Container();
                resources = new System.ComponentModel.ComponentResourceManager(typeof(OverviewControl));
                gOverview = new SourceGrid.Grid();
                ssMain = new StatusStrip();
                tsddbRefresh = new ToolStripDropDownButton();
                tsslSpacer = new ToolStripStatusLabel();
                tsddbMessages = new ToolStripDropDownButton();
                tsMain = new ToolStrip();
                tslGroup = new ToolStripLabel();
                tscGroup = new ToolStripComboBox();
                tssPrint = new ToolStripSeparator();
                btnLegend = new ToolStripDropDownButton();
                btnLegendNew = new ToolStripMenuItem();
                btnPendingReview = new ToolStripMenuItem();
                btnReviewed = new ToolStripMenuItem();
                btnPendingApproval = new ToolStripMenuItem();
                btnApproved = new ToolStripMenuItem();
                btnNeedsAdjustments = new ToolStripMenuItem();
                btnLocked = new ToolStripMenuItem();
                btnAcquiredDisposed = new ToolStripMenuItem();
                toolStripSeparator1 = new ToolStripSeparator();
                tscShow = new ToolStripComboBox();
                tslShow = new ToolStripLabel();
                lblStartYear = new ToolStripLabel();
                cmbStartYear = new ToolStripComboBox();
                lblToYear = new ToolStripLabel();
                cmbToYear = new ToolStripComboBox();
                bntRefreshOverview = new ToolStripButton();
                tTipController = new DevExpress.Utils.ToolTipController(this.components);
                imageListToolTips = new System.Windows.Forms.ImageList(this.components);
                ToolTipTimer = new System.Windows.Forms.Timer(this.components);
                ShortcutMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
                newCalcToolStripMenuItem = new ToolStripMenuItem();
                deleteCalculationToolStripMenuItem = new ToolStripMenuItem();
                viewToolStripMenuItem = new ToolStripMenuItem();
                cTCToolStripMenuItem_View_CTC = new ToolStripMenuItem();
                dTCToolStripMenuItem = new ToolStripMenuItem();
                iTLToolStripMenuItem = new ToolStripMenuItem();
                royaltiesToolStripMenuItem = new ToolStripMenuItem();
                rTCToolStripMenuItem = new ToolStripMenuItem();
                rTLToolStripMenuItem = new ToolStripMenuItem();
                reconToolStripMenuItem = new ToolStripMenuItem();
                gLReconToolStripMenuItem = new ToolStripMenuItem();
                disclosureToolStripMenuItem = new ToolStripMenuItem();
                statementToolStripMenuItem = new ToolStripMenuItem();
                deferredTaxToolStripMenuItem = new ToolStripMenuItem();
                groupToolStripMenuItem = new ToolStripMenuItem();
                incomeStatementToolStripMenuItem = new ToolStripMenuItem();
                deferredTaxToolStripMenuItem1 = new ToolStripMenuItem();
                incomeTaxLiabilityToolStripMenuItem = new ToolStripMenuItem();
                combinedCTCToolStripMenuItem = new ToolStripMenuItem();
                combinedRTCToolStripMenuItem = new ToolStripMenuItem();
                cbCRToolStripMenuItem = new ToolStripMenuItem();
                journalToolStripMenuItem = new ToolStripMenuItem();
                trialBalanceToolStripMenuItem = new ToolStripMenuItem();
                workbookToolStripMenuItem_View = new ToolStripMenuItem();
                cbCRToolStripMenuItem1 = new ToolStripMenuItem();
                ssMain.SuspendLayout();
                tsMain.SuspendLayout();
                ShortcutMenuStrip.SuspendLayout();
                this.SuspendLayout();
                // 
                // gOverview
                // 
                gOverview.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                gOverview.BackColor = System.Drawing.SystemColors.Control;
                gOverview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                gOverview.Dock = System.Windows.Forms.DockStyle.Fill;
                gOverview.EnableSort = false;
                gOverview.Location = new System.Drawing.Point(0, 31);
                gOverview.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
                gOverview.Name = "gOverview";
                gOverview.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
                gOverview.SelectionMode = SourceGrid.GridSelectionMode.Row;
                gOverview.Size = new System.Drawing.Size(1395, 977);
                gOverview.TabIndex = 1;
                gOverview.TabStop = true;
                gOverview.ToolTipText = "";
                gOverview.RangePaint += new SourceGrid.RangePaintEventHandler(this.gOverview_RangePaint);
                gOverview.LocationChanged += new System.EventHandler(this.gOverview_LocationChanged);
                gOverview.RegionChanged += new System.EventHandler(this.gOverview_RegionChanged);
                gOverview.MouseClick += new System.Windows.Forms.MouseEventHandler(this.gOverview_MouseClick);
                // 
                // ssMain
                // 
                ssMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                ssMain.Items.AddRange(new ToolStripItem[] { tsddbRefresh, tsslSpacer, tsddbMessages });
                ssMain.Location = new System.Drawing.Point(0, 1008);
                ssMain.Name = "ssMain";
                ssMain.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
                ssMain.Size = new System.Drawing.Size(1395, 26);
                ssMain.TabIndex = 2;
                ssMain.Text = "statusStrip1";
                // 
                // tsddbRefresh
                // 
                tsddbRefresh.Image = (System.Drawing.Image)Properties.Resources.arrow_refresh;
                tsddbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
                tsddbRefresh.Name = "tsddbRefresh";
                tsddbRefresh.ShowDropDownArrow = false;
                tsddbRefresh.Size = new System.Drawing.Size(111, 24);
                tsddbRefresh.Text = "Refresh (F5)";
                tsddbRefresh.Click += new System.EventHandler(this.tsddbRefresh_Click);
                // 
                // tsslSpacer
                // 
                tsslSpacer.Name = "tsslSpacer";
                tsslSpacer.Size = new System.Drawing.Size(1264, 20);
                tsslSpacer.Spring = true;
                // 
                // tsddbMessages
                // 
                tsddbMessages.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                tsddbMessages.Image = (System.Drawing.Image)Properties.Resources.flag_yellow;
                tsddbMessages.ImageTransparentColor = System.Drawing.Color.Magenta;
                tsddbMessages.Name = "tsddbMessages";
                tsddbMessages.ShowDropDownArrow = false;
                tsddbMessages.Size = new System.Drawing.Size(41, 24);
                tsddbMessages.Text = "0";
                tsddbMessages.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
                tsddbMessages.Visible = false;
                tsddbMessages.Click += new System.EventHandler(this.tsddbMessages_Click);
                // 
                // tsMain
                // 
                tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                tsMain.Items.AddRange(new ToolStripItem[] { tslGroup, tscGroup, tssPrint, btnLegend, toolStripSeparator1, tscShow, tslShow, lblStartYear, cmbStartYear, lblToYear, cmbToYear, bntRefreshOverview });
                tsMain.Location = new System.Drawing.Point(0, 0);
                tsMain.Name = "tsMain";
                tsMain.Size = new System.Drawing.Size(1395, 31);
                tsMain.TabIndex = 0;
                tsMain.Text = "Main Menu";
                // 
                // tslGroup
                // 
                tslGroup.Name = "tslGroup";
                tslGroup.Size = new System.Drawing.Size(57, 28);
                tslGroup.Text = "&Group :";
                // 
                // tscGroup
                // 
                tscGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                tscGroup.Name = "tscGroup";
                tscGroup.Size = new System.Drawing.Size(339, 31);
                tscGroup.ToolTipText = "Select a group...";
                tscGroup.SelectedIndexChanged += new System.EventHandler(this.tscGroup_SelectedIndexChanged);
                // 
                // tssPrint
                // 
                tssPrint.Name = "tssPrint";
                tssPrint.Size = new System.Drawing.Size(6, 31);
                // 
                // btnLegend
                // 
                btnLegend.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                btnLegend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                btnLegend.DropDownItems.AddRange(new ToolStripItem[] { btnLegendNew, btnPendingReview, btnReviewed, btnPendingApproval, btnApproved, btnNeedsAdjustments, btnLocked, btnAcquiredDisposed });
                btnLegend.Image = (System.Drawing.Image)resources.GetObject("btnLegend.Image");
                btnLegend.ImageTransparentColor = System.Drawing.Color.Magenta;
                btnLegend.Name = "btnLegend";
                btnLegend.Size = new System.Drawing.Size(72, 28);
                btnLegend.Text = "Legend";
                // 
                // btnLegend_New
                // 
                btnLegendNew.Image = (System.Drawing.Image)Properties.Resources.new_star;
                btnLegendNew.Name = "btnLegendNew";
                btnLegendNew.Size = new System.Drawing.Size(228, 26);
                btnLegendNew.Text = "New";
                // 
                // btnLegend_PendingReview
                // 
                btnPendingReview.Image = (System.Drawing.Image)Properties.Resources.clock;
                btnPendingReview.Name = "btnPendingReview";
                btnPendingReview.Size = new System.Drawing.Size(228, 26);
                btnPendingReview.Text = "Review Requested";
                // 
                // btnLegend_Reviewed
                // 
                btnReviewed.Image = (System.Drawing.Image)Properties.Resources.tick_blue;
                btnReviewed.Name = "btnReviewed";
                btnReviewed.Size = new System.Drawing.Size(228, 26);
                btnReviewed.Text = "Reviewed";
                // 
                // btnLegend_PendingApproval
                // 
                btnPendingApproval.Image = (System.Drawing.Image)Properties.Resources.clock_blue;
                btnPendingApproval.Name = "btnPendingApproval";
                btnPendingApproval.Size = new System.Drawing.Size(228, 26);
                btnPendingApproval.Text = "Approval Requested";
                // 
                // btnLegend_Approved
                // 
                btnApproved.Image = (System.Drawing.Image)Properties.Resources.tick;
                btnApproved.Name = "btnApproved";
                btnApproved.Size = new System.Drawing.Size(228, 26);
                btnApproved.Text = "Approved";
                // 
                // btnLegend_NeedsAdjustments
                // 
                btnNeedsAdjustments.Image = (System.Drawing.Image)Properties.Resources.cross;
                btnNeedsAdjustments.Name = "btnNeedsAdjustments";
                btnNeedsAdjustments.Size = new System.Drawing.Size(228, 26);
                btnNeedsAdjustments.Text = "Needs Adjustments";
                // 
                // btnLegend_Lock
                // 
                btnLocked.Image = (System.Drawing.Image)Properties.Resources.locked;
                btnLocked.Name = "btnLocked";
                btnLocked.Size = new System.Drawing.Size(228, 26);
                btnLocked.Text = "Locked";
                // 
                // btnLegend_AcquiredDisposed
                // 
                btnAcquiredDisposed.Image = (System.Drawing.Image)Properties.Resources.tick_yellow;
                btnAcquiredDisposed.Name = "btnAcquiredDisposed";
                btnAcquiredDisposed.Size = new System.Drawing.Size(228, 26);
                btnAcquiredDisposed.Text = "Acquired / Disposed";
                btnAcquiredDisposed.Click += new System.EventHandler(this.btnAcquiredDisposed_Click);
                // 
                // toolStripSeparator1
                // 
                toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                toolStripSeparator1.Name = "toolStripSeparator1";
                toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
                // 
                // tscShow
                // 
                tscShow.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                tscShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                tscShow.Items.AddRange(new object[] { "All", "Accrual", "Provisional", "Tax Return", "Carbon Tax" });
                tscShow.Name = "tscShow";
                tscShow.Size = new System.Drawing.Size(116, 31);
                tscShow.SelectedIndexChanged += new System.EventHandler(this.tscShow_SelectedIndexChanged);
                // 
                // tslShow
                // 
                tslShow.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                tslShow.Name = "tslShow";
                tslShow.Size = new System.Drawing.Size(52, 28);
                tslShow.Text = "&Show: ";
                // 
                // lblStartYear
                // 
                lblStartYear.Name = "lblStartYear";
                lblStartYear.Size = new System.Drawing.Size(108, 28);
                lblStartYear.Text = "Financial Years:";
                // 
                // cmbStartYear
                // 
                cmbStartYear.AutoSize = false;
                cmbStartYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                cmbStartYear.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
                cmbStartYear.Name = "cmbStartYear";
                cmbStartYear.Size = new System.Drawing.Size(73, 28);
                cmbStartYear.ToolTipText = "Overview range start year";
                cmbStartYear.SelectedIndexChanged += new System.EventHandler(this.cmbStartYear_SelectedIndexChanged);
                // 
                // lblToYear
                // 
                lblToYear.Name = "lblToYear";
                lblToYear.Size = new System.Drawing.Size(31, 28);
                lblToYear.Text = " to ";
                // 
                // cmbToYear
                // 
                cmbToYear.AutoSize = false;
                cmbToYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                cmbToYear.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
                cmbToYear.Name = "cmbToYear";
                cmbToYear.Size = new System.Drawing.Size(73, 28);
                cmbToYear.ToolTipText = "Overview range end year";
                cmbToYear.SelectedIndexChanged += new System.EventHandler(this.cmbToYear_SelectedIndexChanged);
                // 
                // bntRefreshOverview
                // 
                bntRefreshOverview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                bntRefreshOverview.Image = (System.Drawing.Image)Properties.Resources.refresh;
                bntRefreshOverview.ImageTransparentColor = System.Drawing.Color.Magenta;
                bntRefreshOverview.Name = "bntRefreshOverview";
                bntRefreshOverview.Size = new System.Drawing.Size(29, 28);
                bntRefreshOverview.Text = "Reload Overview";
                bntRefreshOverview.Click += new System.EventHandler(this.bntRefreshOverview_Click);
                // 
                // tTipController
                // 
                tTipController.ImageList = this.imageListToolTips;
                tTipController.Rounded = true;
                tTipController.ShowBeak = true;
                // 
                // imageListToolTips
                // 
                imageListToolTips.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolTips.ImageStream")));
                imageListToolTips.TransparentColor = System.Drawing.Color.Transparent;
                imageListToolTips.Images.SetKeyName(0, "clock.png");
                imageListToolTips.Images.SetKeyName(1, "new.png");
                imageListToolTips.Images.SetKeyName(2, "tick.png");
                imageListToolTips.Images.SetKeyName(3, "cross.png");
                imageListToolTips.Images.SetKeyName(4, "lock.png");
                imageListToolTips.Images.SetKeyName(5, "tick_blue.png");
                imageListToolTips.Images.SetKeyName(6, "tick-yellow.png");
                imageListToolTips.Images.SetKeyName(7, "clock_blue.png");
                // 
                // ToolTipTimer
                // 
                ToolTipTimer.Enabled = true;
                ToolTipTimer.Tick += new System.EventHandler(this.ToolTipTimer_Tick);
                // 
                // ShortcutMenuStrip
                // 
                ShortcutMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
                ShortcutMenuStrip.Items.AddRange(new ToolStripItem[] { newCalcToolStripMenuItem, deleteCalculationToolStripMenuItem, viewToolStripMenuItem });
                ShortcutMenuStrip.Name = "ShortcutMenuStrip";
                ShortcutMenuStrip.Size = new System.Drawing.Size(243, 52);
                // 
                // newCalcToolStripMenuItem
                // 
                newCalcToolStripMenuItem.Name = "newCalcToolStripMenuItem";
                newCalcToolStripMenuItem.Size = new System.Drawing.Size(242, 24);
                newCalcToolStripMenuItem.Text = "Create a new Calculation";
                newCalcToolStripMenuItem.Click += new System.EventHandler(this.newCalcToolStripMenuItem_Click);
                // 
                // deleteCalculationToolStripMenuItem
                // 
                deleteCalculationToolStripMenuItem.Name = "deleteCalculationToolStripMenuItem";
                deleteCalculationToolStripMenuItem.Size = new System.Drawing.Size(242, 24);
                deleteCalculationToolStripMenuItem.Text = "Delete Calculation";
                deleteCalculationToolStripMenuItem.Click += new System.EventHandler(this.deleteCalculationToolStripMenuItem_Click);
                // 
                // viewToolStripMenuItem
                // 
                viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { cTCToolStripMenuItem_View_CTC, dTCToolStripMenuItem, iTLToolStripMenuItem, royaltiesToolStripMenuItem, reconToolStripMenuItem, gLReconToolStripMenuItem, disclosureToolStripMenuItem, groupToolStripMenuItem, journalToolStripMenuItem, trialBalanceToolStripMenuItem, workbookToolStripMenuItem_View, cbCRToolStripMenuItem1 });
                viewToolStripMenuItem.Name = "viewToolStripMenuItem";
                viewToolStripMenuItem.Size = new System.Drawing.Size(242, 24);
                viewToolStripMenuItem.Text = "View";
                // 
                // cTCToolStripMenuItem_View_CTC
                // 
                cTCToolStripMenuItem_View_CTC.Name = "cTCToolStripMenuItem_View_CTC";
                cTCToolStripMenuItem_View_CTC.Size = new System.Drawing.Size(176, 26);
                cTCToolStripMenuItem_View_CTC.Text = "CTC";
                cTCToolStripMenuItem_View_CTC.Click += new System.EventHandler(this.cTCToolStripMenuItem_View_CTC_Click);
                // 
                // dTCToolStripMenuItem
                // 
                dTCToolStripMenuItem.Name = "dTCToolStripMenuItem";
                dTCToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                dTCToolStripMenuItem.Text = "DTC";
                dTCToolStripMenuItem.Click += new System.EventHandler(this.dTCToolStripMenuItem_Click);
                // 
                // iTLToolStripMenuItem
                // 
                iTLToolStripMenuItem.Name = "iTLToolStripMenuItem";
                iTLToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                iTLToolStripMenuItem.Text = "ITL";
                iTLToolStripMenuItem.Click += new System.EventHandler(this.iTLToolStripMenuItem_Click);
                // 
                // royaltiesToolStripMenuItem
                // 
                royaltiesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { rTCToolStripMenuItem, rTLToolStripMenuItem });
                royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
                royaltiesToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                royaltiesToolStripMenuItem.Text = "Royalties";
                // 
                // rTCToolStripMenuItem
                // 
                rTCToolStripMenuItem.Name = "rTCToolStripMenuItem";
                rTCToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
                rTCToolStripMenuItem.Text = "RTC";
                rTCToolStripMenuItem.Click += new System.EventHandler(this.rTCToolStripMenuItem_Click_1);
                // 
                // rTLToolStripMenuItem
                // 
                rTLToolStripMenuItem.Name = "rTLToolStripMenuItem";
                rTLToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
                rTLToolStripMenuItem.Text = "RTL";
                rTLToolStripMenuItem.Click += new System.EventHandler(this.rTLToolStripMenuItem_Click_1);
                // 
                // reconToolStripMenuItem
                // 
                reconToolStripMenuItem.Name = "reconToolStripMenuItem";
                reconToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                reconToolStripMenuItem.Text = "Recon";
                reconToolStripMenuItem.Click += new System.EventHandler(this.reconToolStripMenuItem_Click);
                // 
                // GLReconToolStripMenuItem
                // 
                gLReconToolStripMenuItem.Name = "gLReconToolStripMenuItem";
                gLReconToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                gLReconToolStripMenuItem.Text = "GL Recon";
                gLReconToolStripMenuItem.Click += new System.EventHandler(this.gLReconToolStripMenuItem_Click);
                // 
                // disclosureToolStripMenuItem
                // 
                disclosureToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { statementToolStripMenuItem, deferredTaxToolStripMenuItem });
                disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
                disclosureToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                disclosureToolStripMenuItem.Text = "Disclosure";
                // 
                // statementToolStripMenuItem
                // 
                statementToolStripMenuItem.Name = "statementToolStripMenuItem";
                statementToolStripMenuItem.Size = new System.Drawing.Size(213, 26);
                statementToolStripMenuItem.Text = "Income Statement";
                statementToolStripMenuItem.Click += new System.EventHandler(this.statementToolStripMenuItem_Click);
                // 
                // deferredTaxToolStripMenuItem
                // 
                deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
                deferredTaxToolStripMenuItem.Size = new System.Drawing.Size(213, 26);
                deferredTaxToolStripMenuItem.Text = "Deferred Tax";
                deferredTaxToolStripMenuItem.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem_Click);
                // 
                // groupToolStripMenuItem
                // 
                groupToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { incomeStatementToolStripMenuItem, deferredTaxToolStripMenuItem1, incomeTaxLiabilityToolStripMenuItem, combinedCTCToolStripMenuItem, combinedRTCToolStripMenuItem, cbCRToolStripMenuItem });
                groupToolStripMenuItem.Name = "groupToolStripMenuItem";
                groupToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                groupToolStripMenuItem.Text = "Group";
                // 
                // incomeStatementToolStripMenuItem
                // 
                incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
                incomeStatementToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
                incomeStatementToolStripMenuItem.Text = "Income Statement";
                incomeStatementToolStripMenuItem.Click += new System.EventHandler(this.incomeStatementToolStripMenuItem_Click);
                // 
                // deferredTaxToolStripMenuItem1
                // 
                deferredTaxToolStripMenuItem1.Name = "deferredTaxToolStripMenuItem1";
                deferredTaxToolStripMenuItem1.Size = new System.Drawing.Size(222, 26);
                deferredTaxToolStripMenuItem1.Text = "Deferred Tax";
                deferredTaxToolStripMenuItem1.Click += new System.EventHandler(this.deferredTaxToolStripMenuItem1_Click);
                // 
                // incomeTaxLiabilityToolStripMenuItem
                // 
                incomeTaxLiabilityToolStripMenuItem.Name = "incomeTaxLiabilityToolStripMenuItem";
                incomeTaxLiabilityToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
                incomeTaxLiabilityToolStripMenuItem.Text = "Income Tax Liability";
                incomeTaxLiabilityToolStripMenuItem.Click += new System.EventHandler(this.incomeTaxLiabilityToolStripMenuItem_Click);
                // 
                // combinedCTCToolStripMenuItem
                // 
                combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
                combinedCTCToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
                combinedCTCToolStripMenuItem.Text = "Combined CTC";
                combinedCTCToolStripMenuItem.Click += new System.EventHandler(this.combinedCTCToolStripMenuItem_Click);
                // 
                // combinedRTCToolStripMenuItem
                // 
                combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
                combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
                combinedRTCToolStripMenuItem.Text = "Combined RTC";
                combinedRTCToolStripMenuItem.Click += new System.EventHandler(this.combinedRTCToolStripMenuItem_Click);
                // 
                // cbCRToolStripMenuItem
                // 
                cbCRToolStripMenuItem.Name = "cbCRToolStripMenuItem";
                cbCRToolStripMenuItem.Size = new System.Drawing.Size(222, 26);
                cbCRToolStripMenuItem.Text = "CbCR";
                cbCRToolStripMenuItem.Click += new System.EventHandler(this.cbCRToolStripMenuItem_Click);
                // 
                // journalToolStripMenuItem
                // 
                journalToolStripMenuItem.Name = "journalToolStripMenuItem";
                journalToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                journalToolStripMenuItem.Text = "Journal";
                journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
                // 
                // trialBalanceToolStripMenuItem
                // 
                trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
                trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
                trialBalanceToolStripMenuItem.Text = "Trial Balance";
                trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
                // 
                // workbookToolStripMenuItem_View
                // 
                workbookToolStripMenuItem_View.Name = "workbookToolStripMenuItem_View";
                workbookToolStripMenuItem_View.Size = new System.Drawing.Size(176, 26);
                workbookToolStripMenuItem_View.Text = "Workbook";
                workbookToolStripMenuItem_View.Click += new System.EventHandler(this.workbookToolStripMenuItem_View_Click);
                // 
                // cbCRToolStripMenuItem1
                // 
                cbCRToolStripMenuItem1.Name = "cbCRToolStripMenuItem1";
                cbCRToolStripMenuItem1.Size = new System.Drawing.Size(176, 26);
                cbCRToolStripMenuItem1.Text = "CbCR";
                cbCRToolStripMenuItem1.Click += new System.EventHandler(this.cbCRToolStripMenuItem1_Click);
                // 
                // OverviewControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(gOverview);
                this.Controls.Add(ssMain);
                this.Controls.Add(tsMain);
                this.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
                this.Name = "OverviewControl";
                this.Size = new System.Drawing.Size(1395, 1034);
                ssMain.ResumeLayout(false);
                ssMain.PerformLayout();
                tsMain.ResumeLayout(false);
                tsMain.PerformLayout();
                ShortcutMenuStrip.ResumeLayout(false);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception exception) {
                string[] exceptionNames = new string[] { "$exception" };
                object[] exceptionValues = new object[] { exception };
                traceArgs = new[] { Tuple.Create("traceLevel", "5") };
                if (Logger.ShouldTrace("InitializeComponent()", traceArgs, exceptionNames, exceptionValues)) {
                    Logger.TraceLeave("InitializeComponent()", traceArgs, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            traceArgs = new[] { Tuple.Create("traceLevel", "5") };
            if (Logger.ShouldTrace("InitializeComponent()", traceArgs, null, null)) {
                Logger.TraceLeave("InitializeComponent()", traceArgs, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// This static logger is shared by every instance and is used for the trace calls in
        /// InitializeComponent.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(OverviewControl));
    }
}
