/*
 * Collects a user name and password, authenticates them against the server and, on success, fills
 * the Program-wide login state (IsLoggedIn, CurrentUser, InstanceToken user and session, Roles).
 * The caller sets UseAD and Licence before showing the form, because Load reads both to prefill
 * the user name and show the licence message. Shown then focuses the first field still to fill.
 * Sign In closes with OK only after the server call returns a user. The fix button closes with
 * Retry, and any other close becomes Cancel.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Forms;
using RenveFen.Collections;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Logic.Helpers;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities;
using DevExpress.XtraRichEdit.Model;
using RenveFen.Tracer;

namespace RenveFen.Forms.Dialogs
{
    public partial class Login : AutoCloseBaseForm
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(Login));

        private bool useAD;

        private LicenceInfoDto licence;

        /// <summary>
        /// Write-only from outside: the caller decides the mode, and only Load reads it.
        /// </summary>
        public bool UseAD
        {
            private get => useAD;
            set => useAD = value;
        }

        /// <summary>
        /// Read by Load; when null, no licence message is shown.
        /// </summary>
        public LicenceInfoDto Licence
        {
            get => licence;
            set => licence = value;
        }

        /// <summary>
        /// Throws when the combo's EditValue is null; the designer sets it to "RenveFen Overview".
        /// </summary>
        public string AutoOpenTarget => cbeAutoOpen.EditValue.ToString();

        public Login()
        {
            InitializeComponent();
        }

        private bool ValidateUserName()
        {
            if (string.IsNullOrEmpty(txtUserName.Text))
                return false;

            return true;
        }

        private bool ValidatePassword()
        {
            if (string.IsNullOrEmpty(txtPassword.Text))
                return false;

            return true;
        }

        /// <summary>
        /// Both fields must be non-empty; when either is empty, Sign In returns silently without a
        /// message.
        /// </summary>
        private bool ValidateForm()
        {
            if (!(ValidateUserName() && ValidatePassword()))
                return false;

            return true;
        }

        private void Login_Load(object sender, EventArgs e)
        {
            try
            {
                // In Windows mode the user name comes from the current Windows identity and is
                // locked until the user double-clicks it.
                if (UseAD)
                {
                    txtUserName.Text = WindowsIdentity.GetCurrent().Name;
                    txtUserName.ReadOnly = true;
                    txtUserName.Properties.AdvancedModeOptions.Label = "Windows User Name";
                    txtPassword.Properties.AdvancedModeOptions.Label = "Windows Password";
                }
                else
                {
                    // The null-conditional leaves the box empty when no server connection is set.
                    // Any exception here is only logged, so the licence check below still runs.
                    var lastUsedUserName = RenveFenUserSettings.CurrentSettings.CurrentServerConnection?.LastUsedUserName;
                    txtUserName.Text = lastUsedUserName;
                }
            }

            catch (Exception ex)
            {
                logger.LogError("Login_Load(Object, EventArgs)", "Error fetching last login name", ex);
            }

            // The layout item is hidden by default and appears only if there is a warning or an
            // error message.
            if (this.Licence != null)
            {
                if (!string.IsNullOrWhiteSpace(this.Licence.LicenceWarningMessage)
                    || !string.IsNullOrWhiteSpace(this.Licence.LicenceErrorMessage))
                {
                    this.sliLicenceWarning.Visibility = LayoutVisibility.Always;
                    // The error message wins over the warning. For example, with both set, only
                    // the error is shown.
                    this.sliLicenceWarning.Text = !string.IsNullOrWhiteSpace(this.Licence.LicenceErrorMessage) ? this.Licence.LicenceErrorMessage : this.Licence.LicenceWarningMessage;
                }
            }
        }

        private void Login_Shown(object sender, EventArgs e)
        {
            try
            {
                // Focus lands on the first field the user still has to fill: user name if blank,
                // otherwise password.
                if (string.IsNullOrEmpty(txtUserName.Text))
                {
                    txtUserName.Focus();
                }
                else
                {
                    txtPassword.Focus();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void Login_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Turns a close without a chosen result into Cancel, so the caller can tell it
                // apart from OK and Retry.
                if (this.DialogResult == DialogResult.None)
                    this.DialogResult = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                if (!ValidateForm())
                    return;

                // Clears the previous session before the call. If ServerPostCall throws, Program
                // stays logged out, and the dialog stays open because DialogResult is still None.
                this.DialogResult = DialogResult.None;
                Program.IsLoggedIn = false;
                Program.CurrentUser = null;
                Program.InstanceToken.CurrentUserID = default(int);
                Program.InstanceToken.SessionID = string.Empty;
                Program.Roles = new string[] { };

                // The password is encrypted by EncryptionHelper before it goes into the request
                // body.
                var encryptedPassword = EncryptionHelper.Encrypt(this.txtPassword.Text);

                var route = $"Access/AuthenticateUser";

                var body = new Dictionary<string, object>()
                {
                    { "UserName", txtUserName.Text },
                    { "Password", encryptedPassword },
                    { "InstanceID", Program.InstanceToken.InstanceID.ToString() },
                    { "MachineName", Program.InstanceToken.MachineName },
                    { "DBVersion", Program.InstanceToken.DBVersion }
                };

                // An exception here skips everything below and reaches HandleError with High
                // severity. The payload is dereferenced directly, so it is relied on to be
                // non-null when no exception is thrown.
                var payload = Utils.ServerPostCall<User>(route, body);

                Program.IsLoggedIn = true;
                Program.CurrentUser = payload;
                Program.InstanceToken.CurrentUserID = payload.ID;
                Program.InstanceToken.SessionID = payload.SessionID;
                Program.Roles = payload.RolesAsArray;

                // This is nested in its own try so that a failure to save the user name is only
                // logged and does not undo a successful login.
                try
                {
                    RenveFenUserSettings.CurrentSettings.CurrentServerConnection.LastUsedUserName = this.txtUserName.Text;
                    RenveFenUserSettings.SaveSettings();
                }
                catch (Exception ex)
                {
                    logger.LogError("btnLogin_Click(Object, EventArgs)", "Error saving last login name", ex);
                }

                // Setting OK before Close lets FormClosing keep it instead of replacing it with
                // Cancel.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.High);
            }
        }

        private void txtUserName_DoubleClick(object sender, EventArgs e)
        {
            // Lets the user type a different name over the one filled in from the Windows
            // identity.
            this.txtUserName.ReadOnly = false;
        }

        private void sbFixDanaLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // The server's reply text is shown to the user as is. Retry then tells the caller
                // to try logging in again.
                var result = Utils.ServerGetCall<string>("Access/FixDanaLogin");
                XtraMessageBox.Show(result, "Response");
                this.DialogResult = DialogResult.Retry;
                this.Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.High);
            }
        }
    }
}
