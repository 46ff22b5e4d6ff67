/*
 * Collects a new name for a workbook mapping in a small modal form and checks it before closing
 * with OK. Null arguments become an empty current name and an empty list, so the checks never see
 * null. The checks run in a fixed order and only the first failure is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Workbook
{
    /// <summary>
    /// Renames a workbook mapping cell: shows the current name; OK needs a new, non-empty name that no other
    /// mapping of the workbook already uses (compared ignoring case). The caller reads NewName after OK.
    /// </summary>
    public class WoorbookRenameMapping : XtraForm
    {
        private readonly string _currentName;
        private readonly List<string> _existingNames;
        private readonly TextEdit txtName;

        public WoorbookRenameMapping(string currentName, List<string> existingNames)
        {
            _currentName = currentName ?? string.Empty;
            _existingNames = existingNames ?? new List<string>();
            Text = "Rename Mapping";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 85);

            var lblName = new Label { Text = "New name:", Location = new Point(12, 15), AutoSize = true };
            // The box starts with the current name, so accepting it unchanged fails the "same
            // name" check.
            txtName = new TextEdit { Location = new Point(90, 12), Size = new Size(258, 20), Text = _currentName };
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(192, 47), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblName, txtName, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Surrounding spaces are dropped for both the checks and the caller, so "  Sales " becomes
        /// "Sales".
        /// </summary>
        public string NewName => txtName.Text.Trim();

        private void btnOk_Click(object sender, EventArgs e)
        {
            string problem = null;
            if (NewName.Length == 0)
                problem = "Please enter a name.";
            else if (string.Equals(NewName, _currentName, StringComparison.OrdinalIgnoreCase))
                problem = "The new name is the same as the current one.";
            else if (_existingNames.Any(name => string.Equals(name, NewName, StringComparison.OrdinalIgnoreCase)))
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
