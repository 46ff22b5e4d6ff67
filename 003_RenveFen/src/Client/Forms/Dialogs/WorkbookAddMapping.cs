using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Names a new mapping cell of a workbook. The caller presets MappingName (the cell's address) and reads it
    /// after OK; OK needs a name no other mapping of the workbook uses (compared ignoring case).
    /// </summary>
    public class WorkbookAddMapping : XtraForm
    {
        private readonly List<string> _existingNames;
        private readonly TextEdit txtName;

        public WorkbookAddMapping(List<string> existingNames)
        {
            _existingNames = existingNames ?? new List<string>();
            Text = "Add Mapping";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 85);

            var lblName = new Label { Text = "Mapping name:", Location = new Point(12, 15), AutoSize = true };
            txtName = new TextEdit { Location = new Point(100, 12), Size = new Size(248, 20) };
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(192, 47), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblName, txtName, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string MappingName
        {
            get => txtName.Text.Trim();
            set => txtName.Text = value;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string problem = null;
            if (MappingName.Length == 0)
                problem = "Please enter a name.";
            else if (_existingNames.Any(name => string.Equals(name, MappingName, StringComparison.OrdinalIgnoreCase)))
                problem = "Another mapping already has this name.";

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
