using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Shows a workbook read-only in a spreadsheet, e.g. a breakdown the server built: DisplayWorkbook(caption, workbook)
    /// then ShowDialog.
    /// </summary>
    public class SpreadsheetViewer : XtraForm
    {
        private readonly SpreadsheetControl spreadsheetControl;

        public SpreadsheetViewer()
        {
            Text = "RenveFen";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(1000, 650);
            spreadsheetControl = new SpreadsheetControl { Dock = DockStyle.Fill, ReadOnly = true };
            Controls.Add(spreadsheetControl);
        }

        public void DisplayWorkbook(string caption, DevExpress.Spreadsheet.Workbook workbook)
        {
            Text = caption;
            spreadsheetControl.LoadDocument(workbook.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.Xlsx));
            spreadsheetControl.ReadOnly = true;
        }
    }
}
