using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.DataIntegration;

namespace RenveFen.Client.Forms.Dialogs.Integration
{
    /// <summary>
    /// Asks for a data sheet's new name. OK needs a name that differs from the current one, is a valid sheet name
    /// (at most 31 characters, none of : \ / ? * [ ]) and is not used by another sheet of the workbook; the caller
    /// reads NewSheetName after OK.
    /// </summary>
    public class RenameDatasheet : XtraForm
    {
        private static readonly char[] InvalidSheetNameCharacters = { ':', '\\', '/', '?', '*', '[', ']' };

        private readonly WorkbookControl _workbookControl;
        private readonly IntegrationDefinition _integrationDefinition;
        private readonly TextEdit txtName;

        public RenameDatasheet(WorkbookControl workbookControl, IntegrationDefinition integrationDefinition)
        {
            _workbookControl = workbookControl;
            _integrationDefinition = integrationDefinition;
            Text = "Rename Data Sheet";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 85);

            var lblName = new Label { Text = "New name:", Location = new Point(12, 15), AutoSize = true };
            txtName = new TextEdit { Location = new Point(90, 12), Size = new Size(258, 20), Text = integrationDefinition.SheetName };
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(192, 47), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblName, txtName, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string NewSheetName => txtName.Text.Trim();

        private void btnOk_Click(object sender, EventArgs e)
        {
            var name = NewSheetName;
            string problem = null;
            if (name.Length == 0 || name.Length > 31 || name.IndexOfAny(InvalidSheetNameCharacters) >= 0)
                problem = "A sheet name must have 1 to 31 characters and none of : \\ / ? * [ ].";
            else if (string.Equals(name, _integrationDefinition.SheetName, StringComparison.Ordinal))
                problem = "The new name is the same as the current one.";
            else if (_workbookControl.wbMain.ActiveWorkbook.Worksheets.Cast<SpreadsheetGear.IWorksheet>()
                                     .Any(sheet => string.Equals(sheet.Name, name, StringComparison.OrdinalIgnoreCase)))
                problem = "The workbook already has a sheet with this name.";

            if (problem != null)
            {
                XtraMessageBox.Show(this, problem, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
