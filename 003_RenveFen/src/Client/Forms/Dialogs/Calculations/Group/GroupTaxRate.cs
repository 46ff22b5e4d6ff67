/*
 * One spin editor is wired straight to Rate. OK and Cancel close the dialog purely through their
 * DialogResult values, with no checks beyond the editor's range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Group
{
    /// <summary>Edits a group's starting tax rate (percent); the caller sets Rate before and reads it after OK.</summary>
    public class GroupTaxRate : XtraForm
    {
        private readonly SpinEdit seRate;

        public GroupTaxRate()
        {
            Text = "Group Starting Tax Rate";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 85);

            var lblRate = new Label { Text = "Starting tax rate:", Location = new Point(12, 15), AutoSize = true };
            seRate = new SpinEdit { Location = new Point(130, 12), Size = new Size(158, 20) };
            // The 0 to 100 range means the rate is entered as a percent, such as 25, not as 0.25.
            seRate.Properties.MinValue = 0;
            seRate.Properties.MaxValue = 100;
            var btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 47), Size = new Size(75, 26) };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblRate, seRate, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public decimal Rate
        {
            // Rate reads the editor's current value, so after Cancel it still returns whatever the
            // user entered; callers must check DialogResult.
            get => seRate.Value;
            set => seRate.Value = value;
        }
    }
}
