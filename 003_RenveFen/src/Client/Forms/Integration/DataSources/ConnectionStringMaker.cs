using System;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    /// <summary>
    /// Builds an OLE DB connection string from its parts (provider, data source and the optional catalog, user and
    /// password) and, on OK, writes it into the ResultString box the caller hands in. The box's current string is
    /// shown split into those parts when the dialog opens.
    /// </summary>
    public class ConnectionStringMaker : XtraForm
    {
        private readonly TextEdit txtProvider;
        private readonly TextEdit txtDataSource;
        private readonly TextEdit txtCatalog;
        private readonly TextEdit txtUser;
        private readonly TextEdit txtPassword;
        private readonly CheckEdit chkIntegratedSecurity;

        public ConnectionStringMaker()
        {
            Text = "OLE DB Connection String";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 235);

            txtProvider = AddRow("Provider:", 12);
            txtDataSource = AddRow("Data source:", 42);
            txtCatalog = AddRow("Initial catalog:", 72);
            chkIntegratedSecurity = new CheckEdit { Text = "Integrated security (Windows user)", Location = new Point(128, 100), Size = new Size(280, 20) };
            chkIntegratedSecurity.CheckedChanged += (sender, e) => txtUser.Enabled = txtPassword.Enabled = !chkIntegratedSecurity.Checked;
            txtUser = AddRow("User:", 127);
            txtPassword = AddRow("Password:", 157);
            txtPassword.Properties.UseSystemPasswordChar = true;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(252, 197), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 197), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { chkIntegratedSecurity, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Shown += ConnectionStringMaker_Shown;
        }

        /// <summary>The box that holds the connection string: read when the dialog opens, written on OK.</summary>
        public TextBox ResultString { get; set; }

        private TextEdit AddRow(string caption, int top)
        {
            var label = new Label { Text = caption, Location = new Point(12, top + 3), AutoSize = true };
            var edit = new TextEdit { Location = new Point(128, top), Size = new Size(280, 20) };
            Controls.AddRange(new Control[] { label, edit });
            return edit;
        }

        private void ConnectionStringMaker_Shown(object sender, EventArgs e)
        {
            try
            {
                var builder = new OleDbConnectionStringBuilder(ResultString?.Text ?? string.Empty);
                txtProvider.Text = string.IsNullOrEmpty(builder.Provider) ? "SQLOLEDB" : builder.Provider;
                txtDataSource.Text = builder.DataSource;
                txtCatalog.Text = builder.TryGetValue("Initial Catalog", out var catalog) ? catalog as string : null;
                chkIntegratedSecurity.Checked = builder.ContainsKey("Integrated Security");
                txtUser.Text = builder.TryGetValue("User ID", out var user) ? user as string : null;
                txtPassword.Text = builder.TryGetValue("Password", out var password) ? password as string : null;
            }
            catch (ArgumentException)
            {
                // A string that is no connection string is not split; the parts start empty.
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtProvider.Text) || string.IsNullOrWhiteSpace(txtDataSource.Text))
            {
                XtraMessageBox.Show(this, "Please enter the provider and the data source.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            var builder = new OleDbConnectionStringBuilder { Provider = txtProvider.Text.Trim(), DataSource = txtDataSource.Text.Trim() };
            if (!string.IsNullOrWhiteSpace(txtCatalog.Text)) builder["Initial Catalog"] = txtCatalog.Text.Trim();
            if (chkIntegratedSecurity.Checked)
                builder["Integrated Security"] = "SSPI";
            else
            {
                if (!string.IsNullOrWhiteSpace(txtUser.Text)) builder["User ID"] = txtUser.Text.Trim();
                if (!string.IsNullOrEmpty(txtPassword.Text)) builder["Password"] = txtPassword.Text;
            }

            if (ResultString != null) ResultString.Text = builder.ConnectionString;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
