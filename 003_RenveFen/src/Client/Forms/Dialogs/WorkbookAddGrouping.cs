using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs
{
    /// <summary>
    /// Asks for the name of a workbook grouping (an opening/closing balance pair being marked); the caller may
    /// preset GroupingName and reads it after OK. An empty name is returned as such (the caller cancels on it).
    /// </summary>
    public class WorkbookAddGrouping : XtraForm
    {
        private readonly TextEdit txtName;

        public WorkbookAddGrouping()
        {
            Text = "Grouping";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 85);

            var lblName = new Label { Text = "Grouping name:", Location = new Point(12, 15), AutoSize = true };
            txtName = new TextEdit { Location = new Point(110, 12), Size = new Size(238, 20) };
            var btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 47), Size = new Size(75, 26) };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblName, txtName, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string GroupingName
        {
            get => txtName.Text.Trim();
            set => txtName.Text = value;
        }
    }
}
