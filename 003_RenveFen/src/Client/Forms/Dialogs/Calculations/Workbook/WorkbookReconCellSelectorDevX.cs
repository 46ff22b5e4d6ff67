using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using Worksheet = SpreadsheetGear.IWorksheet; // the workbook control that opens this selector is a SpreadsheetGear view

namespace RenveFen.Client.Forms.Dialogs.Calculations.Workbook
{
    /// <summary>
    /// Form that allows end user to pick a cell that has a recon sheet for an account.
    /// </summary>
    public class WorkbookReconCellSelectorDevX : Base.SelectorBaseForm
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorkbookReconCellSelectorDevX));

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Selected Recon cell info (Address, worksheet)
        /// Tuple Tem1 = Sheet name, Tem2 = Title, Item3 = Worksheet
        /// </summary>
        public Tuple<string, string, Worksheet> SelectedReconInfo { get; private set; }
        /// <summary>
        /// Selected Recon cell Address.
        /// </summary>
        public string SelectedCellAddress { get; private set; }
        /// <summary>
        /// The selected recon cell itself (Item1 of the selected entry on its worksheet); null before a selection.
        /// </summary>
        public SpreadsheetGear.IRange ReconCell => SelectedReconInfo?.Item3.Range[SelectedCellAddress];
        /// <summary>
        /// List of cells with recon sheets.  
        /// Tuple Tem1 = Sheet name, Tem2 = Title, Item3 = Worksheet
        /// </summary>
        public List<Tuple<string, string, Worksheet>> ReconCells 
        { 
            // Write-only from outside: callers must assign this before the list is populated,
            // otherwise the foreach throws on null. An empty list gives an empty view.
            private get; set; 
        }

        public WorkbookReconCellSelectorDevX()
        {
            InitializeComponent();
        }

        protected override void PopulateList()
        {
            // Clearing first keeps repeated populate calls from duplicating rows.
            lvItems.Items.Clear();
            foreach (Tuple<string, string, Worksheet> aRecon in ReconCells)
            {
                // The tuple itself is stored in Tag so DoSelect can recover it by casting, which
                // requires the exact Tuple<string, string, Worksheet> type.
                ListViewItem lvi = new ListViewItem
                {
                    Text = $"{aRecon.Item2} ({aRecon.Item1})",
                    Tag = aRecon
                };
                lvItems.Items.Add(lvi);
            }
            base.PopulateList();
        }

        protected override void DoSelect()
        {
            // With nothing selected, both properties keep their previous values (null on a fresh
            // dialog), and the base selection step still runs.
            if (lvItems.SelectedItems.Count > 0)
            {
                var selectedInfo = 
                    (Tuple<string, string, Worksheet>)lvItems.SelectedItems[0].Tag;
                SelectedReconInfo = selectedInfo;
                // Item1 is the value displayed in parentheses after the title, so the reported
                // address is that same value; the calling screen can read it without unpacking the
                // tuple.
                SelectedCellAddress = selectedInfo.Item1;
            }
            base.DoSelect();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // lblListTitle
            // 
            this.lblListTitle.Size = new System.Drawing.Size(35, 13);
            this.lblListTitle.Text = "Cells :";
            // 
            // WorkbookReconCellSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 411);
            this.Name = "WorkbookReconCellSelector";
            this.Text = "Cells that have recon sheets";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
