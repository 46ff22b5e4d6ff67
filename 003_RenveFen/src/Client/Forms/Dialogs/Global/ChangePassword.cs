/*
 * Takes a new password twice in a modal form and checks that it is present and the same both times
 * before sending it for the signed-in user. All checks and the server call run in the OK handler.
 * The dialog closes with OK only after the call returns without an exception; every other path
 * leaves it open for another try.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// The File > Change Password dialog of a RenveFen (not Active Directory) user: the new password is typed twice
    /// and sent, encrypted as at sign-in, to Access/ChangePassword for the signed-in user.
    /// </summary>
    public class ChangePassword : XtraForm
    {
        private readonly TextEdit txtNewPassword;
        private readonly TextEdit txtConfirmPassword;

        public ChangePassword()
        {
            Text = "Change Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 130);

            var lblNewPassword = new Label { Text = "New password:", Location = new Point(12, 15), AutoSize = true };
            txtNewPassword = new TextEdit { Location = new Point(140, 12), Size = new Size(208, 20) };
            // Both boxes mask their input, so the confirmation entry is the user's only way to
            // catch a typo.
            txtNewPassword.Properties.UseSystemPasswordChar = true;
            var lblConfirmPassword = new Label { Text = "Confirm password:", Location = new Point(12, 47), AutoSize = true };
            txtConfirmPassword = new TextEdit { Location = new Point(140, 44), Size = new Size(208, 20) };
            txtConfirmPassword.Properties.UseSystemPasswordChar = true;
            // OK carries no DialogResult, so both Enter and a click go through the checks before
            // anything closes.
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(192, 92), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 92), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lblNewPassword, txtNewPassword, lblConfirmPassword, txtConfirmPassword, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an empty box is refused; spaces count as content.
                if (string.IsNullOrEmpty(txtNewPassword.Text))
                {
                    XtraMessageBox.Show(this, "Please enter the new password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // The comparison is ordinal and case-sensitive, so "Secret" and "secret" do not
                // match.
                if (txtNewPassword.Text != txtConfirmPassword.Text)
                {
                    XtraMessageBox.Show(this, "The passwords do not match.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // The user name is taken from Program.CurrentUser at click time, and the password
                // goes out only after EncryptionHelper.Encrypt.
                Utils.ServerPostCall<object>("Access/ChangePassword", new Dictionary<string, object>
                {
                    { "UserName", Program.CurrentUser.UserName },
                    { "NewPassword", EncryptionHelper.Encrypt(txtNewPassword.Text) }
                });

                XtraMessageBox.Show(this, "Your password has been changed.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // A failed call is reported through Program.HandleError, and the form stays open
                // with the typed values.
                Program.HandleError(ex);
            }
        }
    }
}
