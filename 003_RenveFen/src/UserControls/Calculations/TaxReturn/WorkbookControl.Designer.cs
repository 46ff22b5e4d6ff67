using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraSpreadsheet;
using SpreadsheetGear.Windows.Forms;
using Enums.NET;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;
namespace RenveFen.UserControls.Calculations.TaxReturn
{
    partial class WorkbookControl
    {
		
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
            this.tscMain.ContentPanel.SuspendLayout();
            this.tscMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tscMain
            // 
            this.tscMain.BottomToolStripPanelVisible = true;
            this.tscMain.ContentPanel.Size = new System.Drawing.Size(1143, 658);
            this.tscMain.LeftToolStripPanelVisible = true;
            this.tscMain.RightToolStripPanelVisible = true;
            this.tscMain.Size = new System.Drawing.Size(1143, 708);
            // 
            // WorkbookControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "WorkbookControl";
            this.Size = new System.Drawing.Size(1143, 733);
            this.tscMain.ContentPanel.ResumeLayout(false);
            this.tscMain.ResumeLayout(false);
            this.tscMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
