using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
#if RENVEFEN_OTHER_VERSION // another declaration of the logger; the built one is in CTCControl.ExportOptionsAndLists.cs
        static LoggerAdapter CTCControlTracer = LoggerAdapter.Create();
#endif

        private void btnImportWorkbook_Click(object sender, EventArgs e)
        {
            using var methodScope = CTCControl.CTCControlTracer.EnterMethod(traceLevel: 2, sender!, e!);
            try
            {
                //check if we have an open workbook control
                foreach (var doc in Program.MainTCForm.documentManager.View.Documents.Where(x => x.Control.Name == "WorkbookControl"))
                {
                    var pattern = @"\[(.*?)\]";


                    // Only the text inside the first pair of square brackets is compared. If
                    // neither title has brackets, both values are empty and match, so the import
                    // is blocked.
                    var localCompanyName1 = Regex.Match(this.Title, pattern).Groups[1].Value;
                    var InMemoryWorkbookTitleCompanymame = Regex.Match(doc.Caption, pattern).Groups[1].Value;

                    if (localCompanyName1 == InMemoryWorkbookTitleCompanymame)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("We have detected that you are importing a workbook from the CTC.\nPlease note that the company workbook is currently open in RenveFen.\nKindly close the open workbook and try again.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                }

                // A null result means no workbook was chosen, so nothing is posted.
                var workbook = SelectWorkbook();
                if (workbook != null && DevExpress.XtraEditors.XtraMessageBox.Show("We notice that you are importing the Workbook from the CTC.\n\nPlease note that this may affect the current mappings in RenveFen, this will replace your Entire Workbook and could lead to broken calculations.\nDo you want to continue?", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                {
                    Utils.ServerPostCall<string>("Workbook/UpdateWorkbook", new Dictionary<string, object>
                    {
                      { "CalculationType", CalculationType },
                      { "CalculationID", CalculationID },
                      { "Workbook", workbook },
                      { "IsNew", false }, //IsNew always false because that is how it will allow updating the workbook for a given Calculation Type and ID
                      { "LockInfo", LockInfo }

                    });
                }

                // This refresh runs whether or not the post happened, including when the user
                // answers No.
                Program.DoCalculationRefresh(CalculationType, CalculationID);

            }
            catch
            {
                // Any exception from the lookup, selection, post or refresh ends up here with the
                // same message.
                DevExpress.XtraEditors.XtraMessageBox.Show("An error occurred while trying to save/import your workbook. \nPlease make sure that the workbook you are trying to import is saved and closed.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

        }



        private void dgvCTC_KeyDown(object sender, KeyEventArgs e)
        {
            using var methodScope = CTCControl.CTCControlTracer.EnterMethod(traceLevel: 2, sender!, e!);

            // Shift+F11 flips each button separately. If their visibilities differ, they stay
            // different.
            if (e.KeyCode == Keys.F11 && e.Shift)
            {
                btnDownloadworkbook.Visible = !btnDownloadworkbook.Visible;
                btnUploadWorkbook.Visible = !btnUploadWorkbook.Visible;
            }


            // Pasting always starts at the grid's first row and column, not at the current cell.
            if (e.Control && e.KeyCode == Keys.V)
            {
                // Blank lines are dropped, so a blank row in the copied block does not become a
                // blank grid row.
                string[] rows = Clipboard.GetText().Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                int rowCount = rows.Length;
                int colCount = dgvCTC.ColumnCount;

                // Missing rows are added so every pasted line has a row. Rows already in the grid
                // are never removed.
                if (dgvCTC.Rows.Count < rowCount)
                {
                    dgvCTC.Rows.Add(rowCount - dgvCTC.Rows.Count);
                }

                for (int row = 0; row < rowCount; row++)
                {
                    string[] columns = rows[row].Split('\t');

                    // Extra tab fields are ignored. For example, a line with 5 fields in a
                    // 4-column grid fills columns 0 to 3.
                    for (int col = 0; col < Math.Min(colCount, columns.Length); col++)
                    {
                        dgvCTC[col, row].Value = columns[col];
                    }
                }

                // This stops the grid from also handling Ctrl+V itself.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }

        }

        public override GeneralCalcOptions GetCalcOptions()
        {
            using var methodScope = CTCControl.CTCControlTracer.EnterMethod();

            return ThisCTCCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            using var methodScope = CTCControl.CTCControlTracer.EnterMethod();

            return CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            using var methodScope = CTCControl.CTCControlTracer.EnterMethod();

            return ThisCTCCalcOptions.TBAvailable;
        }


        protected override void Dispose(bool disposing)
        {
            using var methodScope = CTCControl.CTCControlTracer.EnterMethod(traceLevel: 2, disposing);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
