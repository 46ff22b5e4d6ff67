using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Workbook
{
    /// <summary>Asks for a worksheet password; the caller reads <see cref="password"/> after the dialog closes.</summary>
    public class EnterPassword : XtraForm
    {
        private readonly TextEdit txtPassword;

        public string password;

        public EnterPassword()
        {
            Text = "Enter Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 85);

            var lblPassword = new Label { Text = "Password:", Location = new Point(12, 15), AutoSize = true };
            txtPassword = new TextEdit { Location = new Point(90, 12), Size = new Size(198, 20) };
            txtPassword.Properties.UseSystemPasswordChar = true;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(132, 47), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 47), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            password = txtPassword.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
