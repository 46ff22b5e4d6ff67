/*
 * Prompts for the missing password of a saved credential entry and hands back a completed entry.
 * EditValue starts as the entry passed in and is replaced only by OK, so after Cancel the caller
 * still holds the original. The key, user name and domain carry over unchanged.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Credentials;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// Asks for the password of a saved credential whose password was not stored. The key, domain and user
    /// name are shown as saved; on OK, EditValue holds the same key with the entered password.
    /// </summary>
    public class CredentialManagerPasswordPromptForm : XtraForm
    {
        private readonly CredentialServiceEntry _entry;
        private readonly TextEdit tePassword;

        public CredentialManagerPasswordPromptForm(CredentialServiceEntry entry)
        {
            _entry = entry;
            // This is set before any control exists, so a cancelled or closed dialog still returns
            // the original entry rather than null.
            EditValue = entry;

            Text = "Enter Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 150);

            // The user line reads domain\name when a domain is saved and just the name otherwise.
            // With no saved credential, both paths give null, which prints as an empty user.
            string user = string.IsNullOrEmpty(entry.Credential?.Domain)
                ? entry.Credential?.UserName
                : entry.Credential.Domain + "\\" + entry.Credential.UserName;
            var lblInfo = new Label
            {
                AutoSize = false,
                Location = new Point(12, 12),
                Size = new Size(356, 52),
                Text = "A password is needed for " + entry.Key + Environment.NewLine + "User: " + user
            };
            var lblPassword = new Label { AutoSize = true, Location = new Point(12, 74), Text = "Password:" };
            tePassword = new TextEdit { Location = new Point(90, 70), Size = new Size(278, 22) };
            tePassword.Properties.UseSystemPasswordChar = true;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(212, 112), Size = new Size(75, 26) };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 112), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            Controls.AddRange(new Control[] { lblInfo, lblPassword, tePassword, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>The entry being completed; after OK its credential carries the entered password.</summary>
        public CredentialServiceEntry EditValue { get; private set; }

        private void btnOk_Click(object sender, EventArgs e)
        {
            var saved = _entry.Credential;
            // A new credential object is built rather than changing the saved one. An empty
            // password box is accepted, and with no saved credential the user name and domain are
            // null.
            EditValue = new CredentialServiceEntry(_entry.Key, new NetworkCredential(saved?.UserName, tePassword.Text, saved?.Domain));
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
