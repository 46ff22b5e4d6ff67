/*
 * Loads, checks and lays out the fields of the credential edit dialog. On Load, LoadExistingData
 * copies the key and credential of EditValue into the controls, overwriting the defaults the Load
 * handler sets first. Changing the credential type calls UpdateLayout to swap the host/port fields
 * and the URL field. The OK handler calls isInfoValid and builds a new entry only when it returns
 * an empty string.
 */
namespace RenveFen.Client.Forms.Dialogs.Global
{
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraLayout.Utils;
    using EnumsNET;
    using RenveFen.Client.Credentials;

    public partial class CredentialManagerEditForm : XtraForm
    {
        #region Private Methods

        /// <summary>
        /// Check if the required fields are completed.
        /// </summary>
        /// <returns>The name of the first missing field, or an empty string if all required fields are completed.</returns>
        private string isInfoValid()
        {
            string invalidField;

            // Fields are checked in a fixed order and only the first gap is reported. The user
            // name is required unless default credentials are chosen.
            if (!this.ceDefaultCredentials.Checked && this.teUsername.Text.Trim().Length == 0)
            {
                invalidField = "User Name";
                return invalidField;
            }

            if (this.cbeAuthenticationType.Text.Trim().Length == 0)
            {
                invalidField = "Authentication Type";
                return invalidField;
            }

            // The URL must be absolute here, so a relative path such as /a/b is rejected even
            // though teUri_Validating accepts relative input.
            if (this.cbeCredentialType.Text == "URL")
            {
                if (this.teUri.Text.Trim().Length == 0 || !Uri.TryCreate(this.teUri.Text, UriKind.Absolute, out _))
                {
                    invalidField = "URL";
                }
                else
                {
                    invalidField = string.Empty;
                }
            }
            else if (this.cbeCredentialType.Text == "Host & Port")
            {
                // Only emptiness is checked for the port; the editor's regex mask limits what can
                // be typed into it.
                if (this.teHost.Text.Trim().Length == 0)
                {
                    invalidField = "Host";
                }
                else if (this.tePort.Text.Trim().Length == 0)
                {
                    invalidField = "Port";
                }
                else
                {
                    invalidField = string.Empty;
                }
            }
            else
            {
                // Any other credential-type text counts as complete, but sbOK_Click then builds no
                // entry for it and EditValue is left unchanged.
                invalidField = string.Empty;
            }

            return invalidField;
        }

        /// <summary>
        /// Load any existing data into the controls.
        /// </summary>
        private void LoadExistingData()
        {
            // The key's runtime type decides which fields are filled. Setting
            // cbeCredentialType.EditValue raises EditValueChanged, which runs UpdateLayout so the
            // matching fields become visible. A key of any other type throws.
            switch (this.EditValue.Key)
            {
                case CredentialUriKey uriKey:
                    this.cbeCredentialType.EditValue = "URL";
                    this.teUri.Text = uriKey.UriPrefix.ToString();
                    break;

                case CredentialHostKey hostKey:
                    this.cbeCredentialType.EditValue = "Host & Port";
                    this.teHost.Text = hostKey.Host;
                    this.tePort.Text = hostKey.Port.ToString();
                    break;

                default:
                    throw new ArgumentException();
            }

            // Replaces the Basic default chosen in the Load handler.
            this.cbeAuthenticationType.EditValue = this.EditValue.Key.AuthenticationType;

            // Compares against the same object that sbOK_Click stores when default credentials are
            // checked. Checking the box fires ceCredentials_CheckedChanged, which disables the
            // domain, user and password boxes.
            if (this.EditValue.Credential == CredentialService.DefaultNetworkCredentials)
            {
                this.ceDefaultCredentials.Checked = true;
            }
            else
            {
                this.teDomain.Text = this.EditValue.Credential?.Domain;
                this.teUsername.Text = this.EditValue.Credential?.UserName;

                // When the stored password equals this fixed marker, the password box stays empty
                // and the prompt label, hidden by the Load handler, is shown.
                if (this.EditValue.Credential?.Password == "[[{{[[RENVEFEN:NULLPASSWORD]]}}]]")
                {
                    this.tePassword.Text = string.Empty;
                    this.sliPasswordPrompt.Visibility = LayoutVisibility.Always;
                }
                else
                {
                    this.tePassword.Text = this.EditValue.Credential?.Password;
                }
            }
        }

        /// <summary>
        /// Show either the host and port fields or the URL field, based on the credential type.
        /// </summary>
        private void UpdateLayout()
        {
            // Any text other than "URL", including empty text, shows the host and port fields.
            if (this.cbeCredentialType.Text == "URL")
            {
                this.lciHost.Visibility = LayoutVisibility.Never;
                this.lciPort.Visibility = LayoutVisibility.Never;
                this.lciUri.Visibility = LayoutVisibility.Always;
            }
            else
            {
                this.lciHost.Visibility = LayoutVisibility.Always;
                this.lciPort.Visibility = LayoutVisibility.Always;
                this.lciUri.Visibility = LayoutVisibility.Never;
            }
        }

        #endregion Private Methods
    }
}
