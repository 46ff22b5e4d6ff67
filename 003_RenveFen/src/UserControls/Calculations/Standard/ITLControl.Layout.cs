/*
 * Declares the constructor, a shared logger and the designer-style fields of a control derived
 * from MappableControl. The fields describe a toolstrip with drop-down, split and plain buttons,
 * separators, a state label and text box, a grid named dgvITL, and four DevExpress bar dock
 * controls. None of the fields has an initializer, so each stays null until something assigns it.
 * The constructor's only step is InitializeComponent, so any later setup that reads these fields
 * must run after that call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Helpers;
using RenveFen.Data.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using T = RenveFen.Tracer.Serilog.TracingTracer;
using Tr = RenveFen.Framework.Tracing.TraceControl;
using RenveFen.Helpers.Controllers;
using RenveFen.Helpers.GridView;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class ITLControl : MappableControl
	{
		/// <summary>
		/// The logger is static, so one instance is created when the type is first used and every
		/// ITLControl shares it, with ITLControl as its category type.
		/// </summary>
		static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ITLControl));
		
		#region "Constructors"
		/// <summary>
		/// Constructor.
		/// </summary>
		public ITLControl()
		{
			// Any code added to this constructor that touches the fields below must come after
			// this call, since they are null until assigned.
			InitializeComponent();
		}
		#endregion

		#region "Designer"

		/// <summary>
		/// This is typed as a plain IContainer rather than a concrete container class.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip tsMain;
		/// <summary>
		/// btnGo, btnAdd and btnDelete are drop-down buttons, so their actions come from menu items
		/// rather than a direct click, while btnPrint and btnExport are split buttons.
		/// </summary>
		private System.Windows.Forms.ToolStripDropDownButton btnGo;
		private System.Windows.Forms.ToolStripMenuItem ctcToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem combinedITLToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem glReconToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem incomeStatementToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupISToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupDTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem groupITLToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator tssGo;
		private System.Windows.Forms.ToolStripDropDownButton btnAdd;
		private System.Windows.Forms.ToolStripMenuItem btnAddTaxYear;
		private System.Windows.Forms.ToolStripSeparator tssAddTaxYear;
		private System.Windows.Forms.ToolStripMenuItem btnAddItem;
		private System.Windows.Forms.ToolStripDropDownButton btnDelete;
		private System.Windows.Forms.ToolStripMenuItem btnDeleteTaxYear;
		private System.Windows.Forms.ToolStripSeparator tssDeleteTaxYear;
		private System.Windows.Forms.ToolStripMenuItem btnDeleteItem;
		private System.Windows.Forms.ToolStripSplitButton btnPrint;
		private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSplitButton btnExport;
		private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator tssReview;
		private System.Windows.Forms.ToolStripButton btnReviewComment;
		private System.Windows.Forms.ToolStripSeparator tssState;
		private System.Windows.Forms.ToolStripLabel tslState;
		private System.Windows.Forms.ToolStripTextBox txtState;
		private System.Windows.Forms.ToolStripSeparator tssAccept;
		private System.Windows.Forms.ToolStripButton btnAccept;
		private System.Windows.Forms.ToolStripSeparator tssFC;
		/// <summary>
		/// This button uses the project's own CheckedToolstripButton type instead of a standard
		/// ToolStripButton.
		/// </summary>
		private RenveFen.Helpers.Components.CheckedToolstripButton btnFC;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton btnShowMappings;
		/// <summary>
		/// The grid uses the project's OneClickEditSpanningDataGridView type rather than a plain
		/// DataGridView.
		/// </summary>
		private RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView dgvITL;
		private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rtlToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
		/// <summary>
		/// There are four dock controls, one for each edge: top, bottom, left and right.
		/// </summary>
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;

		#endregion
    }
}
