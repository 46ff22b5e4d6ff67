#pragma warning disable 1591

namespace RenveFen.UserControls.Calculations.Standard
{
	partial class DTCControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

        #endregion

        private Helpers.Components.CheckedToolstripButton btnNM;
        private System.Windows.Forms.ToolStripButton btnStatus;
        private System.Windows.Forms.ToolStripDropDownButton btnAdjustment;
        private System.Windows.Forms.ToolStripMenuItem pyaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem revaluationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem intercompanyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssAdjustment;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton btnSwap;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripMenuItem ctcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem itlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem incomeStatementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupISToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupDTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupITLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton btnMapping;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtlToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssMapping;
        private System.Windows.Forms.ToolStripSeparator tssFC;
        private Helpers.Components.CheckedToolstripButton btnFC;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnShowMappings;
        private System.Windows.Forms.ToolStripDropDownButton btnRate;
        private System.Windows.Forms.ToolStripMenuItem normalTaxRateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem currentYearTaxRateToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel tslState;
        private System.Windows.Forms.ToolStripTextBox txtState;
        private System.Windows.Forms.ToolStripSeparator tssState;
        private System.Windows.Forms.ToolStripSeparator tssRate;
        private System.Windows.Forms.ToolStripSeparator tssPrint;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
     }
}

#pragma warning restore 1591
