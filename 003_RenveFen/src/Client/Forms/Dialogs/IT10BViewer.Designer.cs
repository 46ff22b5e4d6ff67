using DevExpress.XtraBars.Ribbon;
using RenveFen.Data.DTO.CFC;

namespace RenveFen.Client.Forms.Dialogs
{
    public partial class IT10BViewer : RibbonForm
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraSpreadsheet.SpreadsheetControl spreadsheetControl1;

        /// <summary>The company or tax return the report is for, and whether it is a transfer pricing case or a tax return.</summary>
        private long _parentId;
        private CfcParent _parentType;

        /// <summary>The copy of the filled-in form saved when the data loads; deleted when the viewer closes.</summary>
        private string _tempFileName;

        /// <summary>Backing field of ReportData.</summary>
        private IT10BReportData _reportData;

        /// <summary>
        /// The viewer is one spreadsheet filling the form; the handlers load the data when it is shown, refuse edits of
        /// locked cells, trim the context menus and offer to save changes on closing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.spreadsheetControl1 = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
            this.SuspendLayout();
            // 
            // spreadsheetControl1
            // 
            this.spreadsheetControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spreadsheetControl1.Location = new System.Drawing.Point(0, 0);
            this.spreadsheetControl1.Name = "spreadsheetControl1";
            this.spreadsheetControl1.Size = new System.Drawing.Size(1100, 700);
            this.spreadsheetControl1.TabIndex = 0;
            this.spreadsheetControl1.ProtectionWarning += new System.ComponentModel.HandledEventHandler(this.spreadsheetControl1_ProtectionWarning);
            this.spreadsheetControl1.CellBeginEdit += new DevExpress.XtraSpreadsheet.SpreadsheetCellCancelEventHandler(this.spreadsheetControl1_CellBeginEdit);
            this.spreadsheetControl1.PopupMenuShowing += new DevExpress.XtraSpreadsheet.PopupMenuShowingEventHandler(this.spreadsheetControl1_PopupMenuShowing);
            // 
            // IT10BViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.spreadsheetControl1);
            this.Name = "IT10BViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RenveFen - IT10B Report";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IT10BViewer_FormClosing);
            this.Load += new System.EventHandler(this.IT10BViewer_Load);
            this.Shown += new System.EventHandler(this.IT10BViewer_Shown);
            this.ResumeLayout(false);
        }
    }
}
