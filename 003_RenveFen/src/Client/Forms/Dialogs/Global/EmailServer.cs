using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// The System Admin > Email Server dialog: edits the server's mail settings (server, SMTP port, sender address,
    /// user name, password, SSL, authentication) read with Global/GetEmailServerInformation and saved with
    /// Global/SetEmailServerInformation (the server's EmailServerInfo).
    /// </summary>
    public class EmailServer : XtraForm
    {
        private readonly TextEdit txtServer;
        private readonly TextEdit txtPort;
        private readonly TextEdit txtAddress;
        private readonly TextEdit txtUsername;
        private readonly TextEdit txtPassword;
        private readonly CheckEdit chkUseSsl;
        private readonly CheckEdit chkUseAuthentication;

        public EmailServer()
        {
            Text = "Email Server";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 250);

            TextEdit AddRow(string caption, int row)
            {
                Controls.Add(new Label { Text = caption, Location = new Point(12, 15 + row * 28), AutoSize = true });
                var edit = new TextEdit { Location = new Point(130, 12 + row * 28), Size = new Size(238, 20) };
                Controls.Add(edit);
                return edit;
            }

            txtServer = AddRow("Server:", 0);
            txtPort = AddRow("SMTP port:", 1);
            txtAddress = AddRow("Sender address:", 2);
            txtUsername = AddRow("User name:", 3);
            txtPassword = AddRow("Password:", 4);
            txtPassword.Properties.UseSystemPasswordChar = true;
            chkUseSsl = new CheckEdit { Text = "Use SSL", Location = new Point(130, 152), Size = new Size(238, 20) };
            chkUseAuthentication = new CheckEdit { Text = "Use authentication", Location = new Point(130, 176), Size = new Size(238, 20) };
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(212, 214), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 214), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { chkUseSsl, chkUseAuthentication, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;
            try
            {
                var info = Utils.ServerPostCall<JObject>("Global/GetEmailServerInformation", null);
                if (info == null)
                    return;
                txtServer.Text = (string)info["Server"];
                txtPort.Text = (string)info["Port"];
                txtAddress.Text = (string)info["Address"];
                txtUsername.Text = (string)info["Username"];
                txtPassword.Text = (string)info["Password"];
                chkUseSsl.Checked = (bool?)info["UseSsl"] ?? false;
                chkUseAuthentication.Checked = (bool?)info["UseAuthentication"] ?? false;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.ServerPostCall<bool>("Global/SetEmailServerInformation", new Dictionary<string, object>
                {
                    {
                        "EmailServerInfo", new Dictionary<string, object>
                        {
                            { "Server", txtServer.Text },
                            { "Port", txtPort.Text },
                            { "Address", txtAddress.Text },
                            { "Username", txtUsername.Text },
                            { "Password", txtPassword.Text },
                            { "UseSsl", chkUseSsl.Checked },
                            { "UseAuthentication", chkUseAuthentication.Checked }
                        }
                    },
                    { "LockInfo", Utils.CreateLockInfo(Guid.Empty, "EmailServer", 0, "EmlSrv") }
                });
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
