/*
 * Builds the control's layout: a grid filling the area under a toolbar, with the grid's and
 * toolbar's events wired to the class's handlers. The whole build is wrapped in enter and leave
 * tracing, which also runs on failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Dialogs;
using RenveFen.Framework.UserControls;
using RenveFen.Framework.UserControls.Data.Calculations;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.GridView.Events;
using RenveFen.Logic;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Helpers;
using RenveFen.Utilities;
using RenveFen.UserControls.Delegates;
 using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
	public partial class DTCControl : MappableControl
	{
		/// <summary>
		/// One logger shared by all instances, used only to trace the layout build.
		/// </summary>
		private static LoggerAdapter debugLogger = LogManagerAdapter.GetLogger(typeof(DTCControl));

		/// <summary>
		/// The start timestamp stays 0 when tracing was off at entry. On an exception the leave
		/// trace is written before the exception is rethrown.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources;
			DataGridViewCellStyle dataGridViewCellStyle1;
			var tupleList = new[] { Tuple.Create("traceLevel", "5") };
			long startTimestamp = 0;
            if (debugLogger.ShouldTrace("InitializeComponent()", tupleList, null, null))
            {
                debugLogger.TraceEnter("InitializeComponent()", tupleList, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
				components = new Container();
				resources = new ComponentResourceManager(typeof(DTCControl));
				dataGridViewCellStyle1 = new DataGridViewCellStyle();
				dgvDTC = new OneClickEditSpanningDataGridView();
				tsMain = new ToolStrip();
				btnGo = new ToolStripDropDownButton();
				ctcToolStripMenuItem = new ToolStripMenuItem();
				royaltiesToolStripMenuItem = new ToolStripMenuItem();
				rtcToolStripMenuItem = new ToolStripMenuItem();
				journalToolStripMenuItem = new ToolStripMenuItem();
				trialBalanceToolStripMenuItem = new ToolStripMenuItem();
				workbookToolStripMenuItem = new ToolStripMenuItem();
				tssGo = new ToolStripSeparator();
				btnAddNew = new ToolStripButton();
				btnDelete = new ToolStripButton();
				btnSwap = new ToolStripButton();
				btnUp = new ToolStripButton();
				btnDown = new ToolStripButton();
				btnNM = new CheckedToolstripButton();
				tssPrint = new ToolStripSeparator();
				btnPrint = new ToolStripSplitButton();
				selectPrintCalculationsToolStripMenuItem = new ToolStripMenuItem();
				btnExport = new ToolStripSplitButton();
				selectCalculationsToolStripMenuItem = new ToolStripMenuItem();
				tssReview = new ToolStripSeparator();
				btnReviewComment = new ToolStripButton();
				tssMapping = new ToolStripSeparator();
				btnMapping = new ToolStripButton();
				tssState = new ToolStripSeparator();
				tslState = new ToolStripLabel();
				txtState = new ToolStripTextBox();
				tssRate = new ToolStripSeparator();
				btnRate = new ToolStripDropDownButton();
				normalTaxRateToolStripMenuItem = new ToolStripMenuItem();
				currentYearTaxRateToolStripMenuItem = new ToolStripMenuItem();
				btnStatus = new ToolStripButton();
				tssAdjustment = new ToolStripSeparator();
				btnAdjustment = new ToolStripDropDownButton();
				pyaToolStripMenuItem = new ToolStripMenuItem();
				revaluationToolStripMenuItem = new ToolStripMenuItem();
				intercompanyToolStripMenuItem = new ToolStripMenuItem();
				tssSplit = new ToolStripSeparator();
				btnSplit = new ToolStripButton();
				tssFC = new ToolStripSeparator();
				btnFC = new CheckedToolstripButton();
				toolStripSeparator1 = new ToolStripSeparator();
				btnShowMappings = new ToolStripButton();
				((ISupportInitialize)dgvDTC).BeginInit();
				tsMain.SuspendLayout();
				SuspendLayout();
				// 
				// dgvDTC
				// 
				dgvDTC.AddEditContextMenu = false;
				dgvDTC.AllowUserToAddRows = false;
				dgvDTC.AllowUserToDeleteRows = false;
				dgvDTC.ColumnHeadersHeight = 15;
				dgvDTC.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
				dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
				dataGridViewCellStyle1.BackColor = SystemColors.Window;
				dataGridViewCellStyle1.Font = new Font("Tahoma", 8.25F);
				dataGridViewCellStyle1.ForeColor = Color.FromArgb(32, 31, 53);
				dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
				dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
				dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
				dgvDTC.DefaultCellStyle = dataGridViewCellStyle1;
				dgvDTC.Dock = DockStyle.Fill;
				dgvDTC.Location = new Point(0, 25);
				dgvDTC.Name = "dgvDTC";
				dgvDTC.RowHeadersWidth = 21;
				dgvDTC.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
				dgvDTC.SelectionMode = DataGridViewSelectionMode.CellSelect;
				dgvDTC.Size = new Size(1068, 605);
				dgvDTC.TabIndex = 1;
				dgvDTC.CellClick += new DataGridViewCellEventHandler(dgvDTC_CellClick);
				dgvDTC.CellDoubleClick += new DataGridViewCellEventHandler(dgvDTC_CellDoubleClick);
				dgvDTC.CellValueChanged += new DataGridViewCellEventHandler(dgvDTC_CellValueChanged);
				dgvDTC.CurrentCellChanged += new EventHandler(dgvDTC_CurrentCellChanged);
				dgvDTC.SelectionChanged += new EventHandler(dgvDTC_SelectionChanged);
				// 
				// tsMain
				// 
				tsMain.Items.AddRange(new ToolStripItem[] {
					btnGo,
					tssGo,
					btnAddNew,
					btnDelete,
					btnSwap,
					btnUp,
					btnDown,
					btnNM,
					tssPrint,
					btnPrint,
					btnExport,
					tssReview,
					btnReviewComment,
					tssMapping,
					btnMapping,
					tssState,
					tslState,
					txtState,
					tssRate,
					btnRate,
					btnStatus,
					tssAdjustment,
					btnAdjustment,
					tssSplit,
					btnSplit,
					tssFC,
					btnFC,
					toolStripSeparator1,
					btnShowMappings});
				tsMain.Location = new Point(0, 0);
				tsMain.Name = "tsMain";
				tsMain.Size = new Size(1068, 25);
				tsMain.TabIndex = 0;
				tsMain.Text = "Main Menu";
				// 
				// btnGo
				// 
				btnGo.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnGo.DropDownItems.AddRange(new ToolStripItem[] {
					ctcToolStripMenuItem,
					royaltiesToolStripMenuItem,
					journalToolStripMenuItem,
					trialBalanceToolStripMenuItem,
					workbookToolStripMenuItem});
				btnGo.Image = (Image)resources.GetObject("btnGo.Image");
				btnGo.ImageTransparentColor = Color.Magenta;
				btnGo.Name = "btnGo";
				btnGo.Size = new Size(44, 22);
				btnGo.Text = "&Go...";
				btnGo.ToolTipText = "Navigate to related calculations";
				// 
				// ctcToolStripMenuItem
				// 
				ctcToolStripMenuItem.Name = "ctcToolStripMenuItem";
				ctcToolStripMenuItem.Size = new Size(140, 22);
				ctcToolStripMenuItem.Text = "&CTC";
				ctcToolStripMenuItem.Click += new EventHandler(ctcToolStripMenuItem_Click);
				// 
				// royaltiesToolStripMenuItem
				// 
				royaltiesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
					rtcToolStripMenuItem});
				royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
				royaltiesToolStripMenuItem.Size = new Size(140, 22);
				royaltiesToolStripMenuItem.Text = "&Royalties";
				// 
				// rtcToolStripMenuItem
				// 
				rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
				rtcToolStripMenuItem.Size = new Size(94, 22);
				rtcToolStripMenuItem.Text = "RTC";
				rtcToolStripMenuItem.Click += new EventHandler(rtcToolStripMenuItem_Click);
				// 
				// journalToolStripMenuItem
				// 
				journalToolStripMenuItem.Name = "journalToolStripMenuItem";
				journalToolStripMenuItem.Size = new Size(140, 22);
				journalToolStripMenuItem.Text = "&Journal";
				journalToolStripMenuItem.Click += new EventHandler(journalToolStripMenuItem_Click);
				// 
				// trialBalanceToolStripMenuItem
				// 
				trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
				trialBalanceToolStripMenuItem.Size = new Size(140, 22);
				trialBalanceToolStripMenuItem.Text = "&Trial Balance";
				trialBalanceToolStripMenuItem.Click += new EventHandler(trialBalanceToolStripMenuItem_Click);
				// 
				// workbookToolStripMenuItem
				// 
				workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
				workbookToolStripMenuItem.Size = new Size(140, 22);
				workbookToolStripMenuItem.Text = "&Workbook";
				workbookToolStripMenuItem.Click += new EventHandler(workbookToolStripMenuItem_Click);
				// 
				// tssGo
				// 
				tssGo.Name = "tssGo";
				tssGo.Size = new Size(6, 25);
				// 
				// btnAddNew
				// 
				btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnAddNew.Enabled = false;
				btnAddNew.Image = RenveFen.Properties.Resources.@add;
				btnAddNew.ImageTransparentColor = Color.Magenta;
				btnAddNew.Name = "btnAddNew";
				btnAddNew.Size = new Size(23, 22);
				btnAddNew.Text = "Add New";
				btnAddNew.Visible = false;
				btnAddNew.Click += new EventHandler(btnAddNew_Click);
				// 
				// btnDelete
				// 
				btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnDelete.Enabled = false;
				btnDelete.Image = RenveFen.Properties.Resources.delete;
				btnDelete.ImageTransparentColor = Color.Magenta;
				btnDelete.Name = "btnDelete";
				btnDelete.Size = new Size(23, 22);
				btnDelete.Text = "Delete";
				btnDelete.Visible = false;
				btnDelete.Click += new EventHandler(btnDelete_Click);
				// 
				// btnSwap
				// 
				btnSwap.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnSwap.Enabled = false;
				btnSwap.Image = RenveFen.Properties.Resources.arrow_up_down;
				btnSwap.ImageTransparentColor = Color.Magenta;
				btnSwap.Name = "btnSwap";
				btnSwap.Size = new Size(23, 22);
				btnSwap.Text = "Swap Item";
				btnSwap.Visible = false;
				btnSwap.Click += new EventHandler(btnSwap_Click);
				// 
				// btnUp
				// 
				btnUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnUp.Enabled = false;
				btnUp.Image = (Image)resources.GetObject("btnUp.Image");
				btnUp.ImageScaling = ToolStripItemImageScaling.None;
				btnUp.ImageTransparentColor = Color.Transparent;
				btnUp.Name = "btnUp";
				btnUp.Size = new Size(23, 22);
				btnUp.Text = "Move Up";
				btnUp.Visible = false;
				btnUp.Click += new EventHandler(btnUp_Click);
				// 
				// btnDown
				// 
				btnDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnDown.Enabled = false;
				btnDown.Image = (Image)resources.GetObject("btnDown.Image");
				btnDown.ImageScaling = ToolStripItemImageScaling.None;
				btnDown.ImageTransparentColor = Color.Transparent;
				btnDown.Name = "btnDown";
				btnDown.Size = new Size(23, 22);
				btnDown.Text = "Move Down";
				btnDown.Visible = false;
				btnDown.Click += new EventHandler(btnDown_Click);
				// 
				// btnNM
				// 
				btnNM.AutoToolTip = false;
				btnNM.Image = (Image)resources.GetObject("btnNM.Image");
				btnNM.ImageTransparentColor = Color.Magenta;
				btnNM.Name = "btnNM";
				btnNM.Size = new Size(50, 22);
				btnNM.Text = "NMi";
				btnNM.ToolTipText = "Non-Monetary Item";
				btnNM.Click += new EventHandler(btnNM_Click);
				// 
				// tssPrint
				// 
				tssPrint.Name = "tssPrint";
				tssPrint.Size = new Size(6, 25);
				// 
				// btnPrint
				// 
				btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnPrint.DropDownItems.AddRange(new ToolStripItem[] {
					selectPrintCalculationsToolStripMenuItem});
				btnPrint.Image = (Image)resources.GetObject("btnPrint.Image");
				btnPrint.ImageTransparentColor = Color.Magenta;
				btnPrint.Name = "btnPrint";
				btnPrint.Size = new Size(57, 22);
				btnPrint.Text = "&Print...";
				btnPrint.ButtonClick += new EventHandler(btnPrint_ButtonClick);
				// 
				// selectPrintCalculationsToolStripMenuItem
				// 
				selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
				selectPrintCalculationsToolStripMenuItem.Size = new Size(182, 22);
				selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
				selectPrintCalculationsToolStripMenuItem.Click += new EventHandler(selectPrintCalculationsToolStripMenuItem_Click);
				// 
				// btnExport
				// 
				btnExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnExport.DropDownItems.AddRange(new ToolStripItem[] {
					selectCalculationsToolStripMenuItem});
				btnExport.Image = (Image)resources.GetObject("btnExport.Image");
				btnExport.ImageTransparentColor = Color.Magenta;
				btnExport.Name = "btnExport";
				btnExport.Size = new Size(65, 22);
				btnExport.Text = "Export...";
				btnExport.ToolTipText = "Export...";
				btnExport.ButtonClick += new EventHandler(btnExport_ButtonClick);
				// 
				// selectCalculationsToolStripMenuItem
				// 
				selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
				selectCalculationsToolStripMenuItem.Size = new Size(182, 22);
				selectCalculationsToolStripMenuItem.Text = "Select Calculations...";
				selectCalculationsToolStripMenuItem.Click += new EventHandler(selectCalculationsToolStripMenuItem_Click);
				// 
				// tssReview
				// 
				tssReview.Name = "tssReview";
				tssReview.Size = new Size(6, 25);
				tssReview.Visible = false;
				// 
				// btnReviewComment
				// 
				btnReviewComment.DisplayStyle = ToolStripItemDisplayStyle.Image;
				btnReviewComment.Enabled = false;
				btnReviewComment.Image = RenveFen.Properties.Resources.comments;
				btnReviewComment.ImageTransparentColor = Color.Transparent;
				btnReviewComment.Name = "btnReviewComment";
				btnReviewComment.Size = new Size(23, 22);
				btnReviewComment.Text = "Add Review Comment";
				btnReviewComment.Visible = false;
				btnReviewComment.Click += new EventHandler(btnReviewComment_Click);
				// 
				// tssMapping
				// 
				tssMapping.Name = "tssMapping";
				tssMapping.Size = new Size(6, 25);
				// 
				// btnMapping
				// 
				btnMapping.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnMapping.Image = (Image)resources.GetObject("btnMapping.Image");
				btnMapping.ImageTransparentColor = Color.Magenta;
				btnMapping.Name = "btnMapping";
				btnMapping.Size = new Size(68, 22);
				btnMapping.Text = "&Mapping...";
				btnMapping.Click += new EventHandler(btnMapping_Click);
				// 
				// tssState
				// 
				tssState.Name = "tssState";
				tssState.Size = new Size(6, 25);
				// 
				// tslState
				// 
				tslState.Name = "tslState";
				tslState.Size = new Size(39, 22);
				tslState.Text = "State :";
				// 
				// txtState
				// 
				txtState.Name = "txtState";
				txtState.ReadOnly = true;
				txtState.Size = new Size(100, 25);
				txtState.ToolTipText = "Calculation State";
				// 
				// tssRate
				// 
				tssRate.Name = "tssRate";
				tssRate.Size = new Size(6, 25);
				// 
				// btnRate
				// 
				btnRate.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnRate.DropDownItems.AddRange(new ToolStripItem[] {
					normalTaxRateToolStripMenuItem,
					currentYearTaxRateToolStripMenuItem});
				btnRate.Enabled = false;
				btnRate.Image = (Image)resources.GetObject("btnRate.Image");
				btnRate.ImageTransparentColor = Color.Magenta;
				btnRate.Name = "btnRate";
				btnRate.Size = new Size(63, 22);
				btnRate.Text = "Tax Rate";
				// 
				// normalTaxRateToolStripMenuItem
				// 
				normalTaxRateToolStripMenuItem.Name = "normalTaxRateToolStripMenuItem";
				normalTaxRateToolStripMenuItem.Size = new Size(291, 22);
				normalTaxRateToolStripMenuItem.Text = "Change in tax rate during current tax year";
				normalTaxRateToolStripMenuItem.Click += new EventHandler(normalTaxRateToolStripMenuItem_Click);
				// 
				// currentYearTaxRateToolStripMenuItem
				// 
				currentYearTaxRateToolStripMenuItem.Name = "currentYearTaxRateToolStripMenuItem";
				currentYearTaxRateToolStripMenuItem.Size = new Size(291, 22);
				currentYearTaxRateToolStripMenuItem.Text = "Change in tax rate after current tax year";
				currentYearTaxRateToolStripMenuItem.Click += new EventHandler(currentYearTaxRateToolStripMenuItem_Click);
				// 
				// btnStatus
				// 
				btnStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnStatus.Enabled = false;
				btnStatus.Image = (Image)resources.GetObject("btnStatus.Image");
				btnStatus.ImageTransparentColor = Color.Magenta;
				btnStatus.Name = "btnStatus";
				btnStatus.Size = new Size(116, 22);
				btnStatus.Text = "Tax Status/Intention";
				btnStatus.Click += new EventHandler(btnStatus_Click);
				// 
				// tssAdjustment
				// 
				tssAdjustment.Name = "tssAdjustment";
				tssAdjustment.Size = new Size(6, 25);
				// 
				// btnAdjustment
				// 
				btnAdjustment.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnAdjustment.DropDownItems.AddRange(new ToolStripItem[] {
					pyaToolStripMenuItem,
					revaluationToolStripMenuItem,
					intercompanyToolStripMenuItem});
				btnAdjustment.Enabled = false;
				btnAdjustment.Image = (Image)resources.GetObject("btnAdjustment.Image");
				btnAdjustment.ImageTransparentColor = Color.Magenta;
				btnAdjustment.Name = "btnAdjustment";
				btnAdjustment.Size = new Size(102, 22);
				btnAdjustment.Text = "PYA / Reval / IC";
				// 
				// pyaToolStripMenuItem
				// 
				pyaToolStripMenuItem.Name = "pyaToolStripMenuItem";
				pyaToolStripMenuItem.Size = new Size(189, 22);
				pyaToolStripMenuItem.Text = "Prior Year Adjustment";
				pyaToolStripMenuItem.Click += new EventHandler(pyaToolStripMenuItem_Click);
				// 
				// revaluationToolStripMenuItem
				// 
				revaluationToolStripMenuItem.Name = "revaluationToolStripMenuItem";
				revaluationToolStripMenuItem.Size = new Size(189, 22);
				revaluationToolStripMenuItem.Text = "Revaluation";
				revaluationToolStripMenuItem.Click += new EventHandler(revaluationToolStripMenuItem_Click);
				// 
				// intercompanyToolStripMenuItem
				// 
				intercompanyToolStripMenuItem.Name = "intercompanyToolStripMenuItem";
				intercompanyToolStripMenuItem.Size = new Size(189, 22);
				intercompanyToolStripMenuItem.Text = "Intercompany";
				intercompanyToolStripMenuItem.Click += new EventHandler(intercompanyToolStripMenuItem_Click);
				// 
				// tssSplit
				// 
				tssSplit.Name = "tssSplit";
				tssSplit.Size = new Size(6, 25);
				// 
				// btnSplit
				// 
				btnSplit.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnSplit.Enabled = false;
				btnSplit.Image = (Image)resources.GetObject("btnSplit.Image");
				btnSplit.ImageTransparentColor = Color.Magenta;
				btnSplit.Name = "btnSplit";
				btnSplit.Size = new Size(127, 22);
				btnSplit.Text = "Split Opening Balance";
				btnSplit.Click += new EventHandler(btnSplit_Click);
				// 
				// tssFC
				// 
				tssFC.Name = "tssFC";
				tssFC.Size = new Size(6, 25);
				tssFC.Visible = false;
				// 
				// btnFC
				// 
				btnFC.Image = (Image)resources.GetObject("btnFC.Image");
				btnFC.ImageTransparentColor = Color.Magenta;
				btnFC.Name = "btnFC";
				btnFC.Size = new Size(134, 22);
				btnFC.Text = "Functional Currency";
				btnFC.Visible = false;
				btnFC.Click += new EventHandler(btnFC_Click);
				// 
				// toolStripSeparator1
				// 
				toolStripSeparator1.Name = "toolStripSeparator1";
				toolStripSeparator1.Size = new Size(6, 25);
				// 
				// btnShowMappings
				// 
				btnShowMappings.DisplayStyle = ToolStripItemDisplayStyle.Text;
				btnShowMappings.Image = (Image)resources.GetObject("btnShowMappings.Image");
				btnShowMappings.ImageTransparentColor = Color.Magenta;
				btnShowMappings.Name = "btnShowMappings";
				btnShowMappings.Size = new Size(131, 22);
				btnShowMappings.Text = "Workbook Mappings...";
				btnShowMappings.Click += new EventHandler(btnShowMappings_Click);
				// 
				// DTCControl
				// 
				AutoScaleDimensions = new SizeF(6F, 13F);
				AutoScaleMode = AutoScaleMode.Font;
				Controls.Add(dgvDTC);
				Controls.Add(tsMain);
				Name = "DTCControl";
				Size = new Size(1068, 630);
				Controls.SetChildIndex(tsMain, 0);
				Controls.SetChildIndex(dgvDTC, 0);
				((ISupportInitialize)dgvDTC).EndInit();
				tsMain.ResumeLayout(false);
				tsMain.PerformLayout();
				ResumeLayout(false);
				PerformLayout();
            }
            catch (Exception exception)
            {
                var paramNames = new[] { "$exception" };
                var paramValues = new object[] { exception };
                if (debugLogger.ShouldTrace("InitializeComponent()", tupleList, paramNames, paramValues))
                {
                    debugLogger.TraceLeave("InitializeComponent()", tupleList, startTimestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (debugLogger.ShouldTrace("InitializeComponent()", tupleList, null, null))
            {
                debugLogger.TraceLeave("InitializeComponent()", tupleList, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
		}
	}
}
