/*
 * Shows the credentials held by a CredentialService in a read-only grid and lets the user add,
 * edit or delete them through CredentialManagerEditForm dialogs, writing each change back to the
 * service. The grid binds to the service when the form is first shown, and ForceDataRefresh
 * rebinds it after every change. When built with a key, the form opens the edit dialog for that
 * key as soon as it is shown. Closing then asks for confirmation if the service still has no
 * credential for that key. Grid handlers pick columns by caption text, so the designer captions
 * "Host Type" and "Password" must stay in step with them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using RenveFen.Client.Credentials;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// Displays an interface for managing credentials stored in the credential service.
    /// </summary>
    public class CredentialManager : XtraForm
    {
        #region Variables and Properties
        /// <summary>
        /// The store that the grid binds to and that every add, edit and delete goes through.
        /// </summary>
        private readonly CredentialService _credentialService;
        /// <summary>
        /// Non-null only when the form was opened to request a credential for one key; Shown and
        /// the Close button both check it.
        /// </summary>
        private ICredentialKey _newKey;
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialManager" /> class.
        /// </summary>
        /// <param name="credentialService">The credential service.</param>
        public CredentialManager(CredentialService credentialService)
        {
            _credentialService = credentialService;
            InitializeComponent();
            // Hides the layout row that holds the request prompt label.
            lciRequestPrompt.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialManager" /> class that will prompt for credentials for a given host when
        /// opened.
        /// </summary>
        /// <param name="credentialService">The credential service.</param>
        /// <param name="newKey">The new key to be entered.</param>
        public CredentialManager(CredentialService credentialService, ICredentialKey newKey) : this(credentialService)
        {
            _newKey = newKey;
            // Must run after the chained constructor's InitializeComponent so the label already
            // holds its designer text; string.Format then replaces the {0} placeholder in that
            // text with the key's string representation.
            this.lcRequestPrompt.Text = string.Format(this.lcRequestPrompt.Text, newKey.KeyStringRepresentation);
        }
        #endregion

        #region Event Handlers

        #region Custom grouping and column customization

        /// <summary>
        /// Handles the CustomColumnGroup event of the gvCredentials control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CustomColumnSortEventArgs"/> instance containing the event data.</param>
        private void gvCredentials_CustomColumnGroup(object sender, CustomColumnSortEventArgs e)
        {
            // Casts each row object to a key/credential pair when it has that type; the pairs are
            // not used after the casts.
            KeyValuePair<ICredentialKey, NetworkCredential> cr1;
            KeyValuePair<ICredentialKey, NetworkCredential> cr2;

            if (e.RowObject1 is KeyValuePair<ICredentialKey, NetworkCredential>)
                cr1 = (KeyValuePair<ICredentialKey, NetworkCredential>)e.RowObject1;

            if (e.RowObject2 is KeyValuePair<ICredentialKey, NetworkCredential>)
                cr2 = (KeyValuePair<ICredentialKey, NetworkCredential>)e.RowObject2;
        }

        /// <summary>
        /// Handles the CustomColumnDisplayText event of the gvCredentials control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CustomColumnDisplayTextEventArgs"/> instance containing the event data.</param>
        private void gvCredentials_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Matches on the caption rather than the field, so renaming the column's caption in
            // the designer stops the masking.
            if (e.Column.Caption == "Password")
            {
                // A value equal to the marker text shows as "Prompt..." and any other value shows
                // as six asterisks, so the real password never appears in the grid.
                e.DisplayText =
                    e.Value.ToString() == "[[{{[[RENVEFEN:NULLPASSWORD]]}}]]" ? "Prompt..." : "******";
            }
        }
        #endregion

        #region Window events
        /// <summary>
        /// Handles the Shown event of the CredentialManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CredentialManager_Shown(object sender, EventArgs e)
        {
            // Binding happens on Shown rather than in the constructor, so the grid reads the
            // service's contents as they are when the form appears.
            gcCredentials.DataSource = _credentialService;
            gcCredentials.RefreshDataSource();

            if (_newKey != null)
            {
                // Opening the edit dialog after binding lets it appear over the visible manager,
                // with the key already filled in.
                PromptForNewCredential(_newKey);
            }
        }

        /// <summary>
        /// Handles the Click event of the sbAddCredential control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sbAddCredential_Click(object sender, EventArgs e)
        {
            PromptForNewCredential();
        }
        #endregion

        #region Adding and removing credentials

        /// <summary>
        /// Prompts for a new credential and adds it to the credential service.
        /// </summary>
        /// <param name="credentialKey">The credential key - optional</param>
        private void PromptForNewCredential(ICredentialKey credentialKey = null)
        {
            // With a key, the form is seeded with an entry holding that key and a null credential;
            // without one, it starts empty.
            CredentialManagerEditForm frm;

            if (credentialKey != null)
            {
                frm = new CredentialManagerEditForm(
                    new CredentialServiceEntry(credentialKey,
                        null));
            }
            else
                frm = new CredentialManagerEditForm();

            // Only an OK result saves; the edited entry from the form goes to AddOrUpdate and the
            // grid is rebound.
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                _credentialService.AddOrUpdate(frm.EditValue);
                ForceDataRefresh();
            }
        }
        /// <summary>
        /// Handles the CustomUnboundColumnData event of the gvCredentials control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CustomColumnDataEventArgs"/> instance containing the event data.</param>
        private void gvCredentials_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            // Supplies values for unbound columns such as "Host Type" (gcCredentialType, declared
            // with an unbound string type), choosing the text by the runtime type of the entry's
            // key.
            var credServiceEntry = e.Row as CredentialServiceEntry;
            if (e.Column.Caption == "Host Type")
            {
                // A key of any type other than the two matched here leaves the cell value unset.
                switch (credServiceEntry.Key)
                {
                    case CredentialUriKey _:
                        e.Value = "URL";
                        break;
                    case CredentialHostKey _:
                        e.Value = "Host & Port";
                        break;
                }
            }

            if (e.Column.Caption == "Password")
            {
                // Gives the password cell the same masking as the display-text handler, again
                // keyed on the marker text.
                e.Value = credServiceEntry.Credential.Password == "[[{{[[RENVEFEN:NULLPASSWORD]]}}]]" ? "Prompt..." : "******";
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the gvCredentials control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void gvCredentials_MouseDown(object sender, MouseEventArgs e)
        {
            // A click count of two is taken as a double-click.
            if (e.Clicks == 2)
            {
                var hi = gvCredentials.CalcHitInfo(e.Location);

                // Hit info turns the mouse point into a grid location; clicks on headers or empty
                // space are ignored.
                if (hi.InDataRow)
                {
                    CredentialServiceEntry obj = gvCredentials.GetRow(hi.RowHandle) as CredentialServiceEntry;

                    CredentialManagerEditForm frm = new CredentialManagerEditForm(obj);

                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        // The old key is removed before the edited entry is added, so if the key
                        // was changed in the form, no entry is left under the former key.
                        _credentialService.Remove(obj.Key);
                        _credentialService.AddOrUpdate(frm.EditValue);
                        ForceDataRefresh();
                    }
                }
            }
        }
        /// <summary>
        /// Handles the Click event of the sbDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sbDelete_Click(object sender, EventArgs e)
        {
            // Only the entry of the first selected row is removed, after an OK/Cancel
            // confirmation.
            int[] selRows = gvCredentials.GetSelectedRows();

            if (selRows.Length > 0)
            {
                if (XtraMessageBox.Show("Are you sure you want to delete the selected credentials?", "Delete Credentials", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    var selconn = gvCredentials.GetRow(selRows[0]) as CredentialServiceEntry;

                    _credentialService.Remove(selconn.Key);
                    ForceDataRefresh();
                }
            }
        }

        /// <summary>
        /// Forces the data refresh.
        /// </summary>
        private void ForceDataRefresh()
        {
            // Clearing the data source before assigning the same service instance again makes the
            // grid bind afresh and show the service's current entries.
            gcCredentials.DataSource = null;
            gcCredentials.DataSource = _credentialService;
            gcCredentials.RefreshDataSource();
        }
        #endregion

        #region Window buttons
        /// <summary>
        /// Handles the Click event of the sbCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void sbCancel_Click(object sender, EventArgs e)
        {
            // The conditions short-circuit: the question is asked only when the form was opened
            // for a key and the service still returns no credential for it.
            if (_newKey != null && // We were opened to provide a prompt.
                _credentialService.GetCredential(_newKey) == null && // but no action has been taken on it
                XtraMessageBox.Show(
                    "There doesn't appear to be a credential configured in the credential manager that matches the request.  Are you sure you want to close this prompt for credentials?",
                    "Prompt for credentials...", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
            {
                // The Close button's designer DialogResult is Cancel, which closes a modal form on
                // click; resetting it to None keeps the form open when the user answers No.
                this.DialogResult = DialogResult.None;
                return; // don't close;
            }
            // Reached when the form was not opened for a key, when a credential now exists for the
            // key, or when the user answers Yes.
            Close();
        }
        #endregion

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Form" /> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container may be null when no components were registered.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lcForm = new DevExpress.XtraLayout.LayoutControl();
            this.lcRequestPrompt = new DevExpress.XtraEditors.LabelControl();
            this.sbDelete = new DevExpress.XtraEditors.SimpleButton();
            this.sbCancel = new DevExpress.XtraEditors.SimpleButton();
            this.sbAddCredential = new DevExpress.XtraEditors.SimpleButton();
            this.gcCredentials = new DevExpress.XtraGrid.GridControl();
            this.gvCredentials = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcCredentialType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcHost = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcDomain = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcUsername = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcPassword = new DevExpress.XtraGrid.Columns.GridColumn();
            this.passwordTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciRequestPrompt = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.lcForm)).BeginInit();
            this.lcForm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcCredentials)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCredentials)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciRequestPrompt)).BeginInit();
            this.SuspendLayout();
            // 
            // lcForm
            // 
            this.lcForm.Controls.Add(this.lcRequestPrompt);
            this.lcForm.Controls.Add(this.sbDelete);
            this.lcForm.Controls.Add(this.sbCancel);
            this.lcForm.Controls.Add(this.sbAddCredential);
            this.lcForm.Controls.Add(this.gcCredentials);
            this.lcForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcForm.Location = new System.Drawing.Point(0, 0);
            this.lcForm.Name = "lcForm";
            this.lcForm.Root = this.layoutControlGroup1;
            this.lcForm.Size = new System.Drawing.Size(591, 356);
            this.lcForm.TabIndex = 0;
            this.lcForm.Text = "lcForm";
            // 
            // lcRequestPrompt
            // 
            this.lcRequestPrompt.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lcRequestPrompt.Location = new System.Drawing.Point(12, 12);
            this.lcRequestPrompt.Name = "lcRequestPrompt";
            this.lcRequestPrompt.Size = new System.Drawing.Size(567, 26);
            this.lcRequestPrompt.StyleController = this.lcForm;
            this.lcRequestPrompt.TabIndex = 10;
            this.lcRequestPrompt.Text = "A request is being made to {0}, for which authentication is required.  No credent" +
    "ials have been found matching that location, so please add suitable credentials " +
    "below.";
            // 
            // sbDelete
            // 
            this.sbDelete.Location = new System.Drawing.Point(116, 322);
            this.sbDelete.MinimumSize = new System.Drawing.Size(100, 0);
            this.sbDelete.Name = "sbDelete";
            this.sbDelete.Size = new System.Drawing.Size(100, 22);
            this.sbDelete.StyleController = this.lcForm;
            this.sbDelete.TabIndex = 8;
            this.sbDelete.Text = "Delete Credential";
            this.sbDelete.Click += new System.EventHandler(this.sbDelete_Click);
            // 
            // sbCancel
            // 
            this.sbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.sbCancel.Location = new System.Drawing.Point(479, 322);
            this.sbCancel.MaximumSize = new System.Drawing.Size(100, 22);
            this.sbCancel.MinimumSize = new System.Drawing.Size(100, 22);
            this.sbCancel.Name = "sbCancel";
            this.sbCancel.Size = new System.Drawing.Size(100, 22);
            this.sbCancel.StyleController = this.lcForm;
            this.sbCancel.TabIndex = 7;
            this.sbCancel.Text = "Close";
            this.sbCancel.Click += new System.EventHandler(this.sbCancel_Click);
            // 
            // sbAddCredential
            // 
            this.sbAddCredential.Location = new System.Drawing.Point(12, 322);
            this.sbAddCredential.MaximumSize = new System.Drawing.Size(100, 22);
            this.sbAddCredential.MinimumSize = new System.Drawing.Size(100, 22);
            this.sbAddCredential.Name = "sbAddCredential";
            this.sbAddCredential.Size = new System.Drawing.Size(100, 22);
            this.sbAddCredential.StyleController = this.lcForm;
            this.sbAddCredential.TabIndex = 5;
            this.sbAddCredential.Text = "Add Credential...";
            this.sbAddCredential.Click += new System.EventHandler(this.sbAddCredential_Click);
            // 
            // gcCredentials
            // 
            this.gcCredentials.Location = new System.Drawing.Point(12, 42);
            this.gcCredentials.MainView = this.gvCredentials;
            this.gcCredentials.Name = "gcCredentials";
            this.gcCredentials.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.passwordTextEdit});
            this.gcCredentials.Size = new System.Drawing.Size(567, 259);
            this.gcCredentials.TabIndex = 4;
            this.gcCredentials.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCredentials});
            // 
            // gvCredentials
            // 
            this.gvCredentials.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcCredentialType,
            this.gcHost,
            this.gcDomain,
            this.gcUsername,
            this.gcPassword});
            this.gvCredentials.GridControl = this.gcCredentials;
            this.gvCredentials.Name = "gvCredentials";
            this.gvCredentials.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvCredentials.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvCredentials.OptionsBehavior.Editable = false;
            this.gvCredentials.OptionsBehavior.ReadOnly = true;
            this.gvCredentials.OptionsCustomization.AllowGroup = false;
            this.gvCredentials.OptionsCustomization.AllowSort = false;
            this.gvCredentials.OptionsMenu.EnableColumnMenu = false;
            this.gvCredentials.OptionsView.ShowGroupPanel = false;
            this.gvCredentials.CustomColumnGroup += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.gvCredentials_CustomColumnGroup);
            this.gvCredentials.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.gvCredentials_CustomUnboundColumnData);
            this.gvCredentials.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gvCredentials_CustomColumnDisplayText);
            this.gvCredentials.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvCredentials_MouseDown);
            // 
            // gcCredentialType
            // 
            this.gcCredentialType.Caption = "Host Type";
            this.gcCredentialType.FieldName = "gcCredentialType";
            this.gcCredentialType.Name = "gcCredentialType";
            this.gcCredentialType.OptionsColumn.AllowEdit = false;
            this.gcCredentialType.UnboundType = DevExpress.Data.UnboundColumnType.String;
            this.gcCredentialType.Visible = true;
            this.gcCredentialType.VisibleIndex = 0;
            // 
            // gcHost
            // 
            this.gcHost.Caption = "Host";
            this.gcHost.FieldName = "Key.KeyStringRepresentation";
            this.gcHost.Name = "gcHost";
            this.gcHost.OptionsColumn.AllowEdit = false;
            this.gcHost.Visible = true;
            this.gcHost.VisibleIndex = 1;
            // 
            // gcDomain
            // 
            this.gcDomain.Caption = "Domain";
            this.gcDomain.FieldName = "Credential.Domain";
            this.gcDomain.Name = "gcDomain";
            this.gcDomain.Visible = true;
            this.gcDomain.VisibleIndex = 2;
            // 
            // gcUsername
            // 
            this.gcUsername.Caption = "Username";
            this.gcUsername.FieldName = "Credential.UserName";
            this.gcUsername.Name = "gcUsername";
            this.gcUsername.Visible = true;
            this.gcUsername.VisibleIndex = 3;
            // 
            // gcPassword
            // 
            this.gcPassword.Caption = "Password";
            this.gcPassword.FieldName = "Credential.Password";
            this.gcPassword.Name = "gcPassword";
            this.gcPassword.Visible = true;
            this.gcPassword.VisibleIndex = 4;
            // 
            // passwordTextEdit
            // 
            this.passwordTextEdit.AutoHeight = false;
            this.passwordTextEdit.Name = "passwordTextEdit";
            this.passwordTextEdit.PasswordChar = '*';
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem4,
            this.emptySpaceItem1,
            this.simpleLabelItem1,
            this.layoutControlItem3,
            this.lciRequestPrompt});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(591, 356);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.gcCredentials;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 30);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(571, 263);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.sbAddCredential;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 310);
            this.layoutControlItem2.MaxSize = new System.Drawing.Size(104, 26);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(104, 26);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(104, 26);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.sbCancel;
            this.layoutControlItem4.Location = new System.Drawing.Point(467, 310);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(104, 26);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(104, 26);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(104, 26);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(208, 310);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(259, 26);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // simpleLabelItem1
            // 
            this.simpleLabelItem1.AllowHotTrack = false;
            this.simpleLabelItem1.Location = new System.Drawing.Point(0, 293);
            this.simpleLabelItem1.Name = "simpleLabelItem1";
            this.simpleLabelItem1.Size = new System.Drawing.Size(571, 17);
            this.simpleLabelItem1.Text = "Credential details will be saved in your user profile.  Passwords will never be s" +
    "aved.";
            this.simpleLabelItem1.TextSize = new System.Drawing.Size(400, 13);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.sbDelete;
            this.layoutControlItem3.Location = new System.Drawing.Point(104, 310);
            this.layoutControlItem3.MaxSize = new System.Drawing.Size(104, 26);
            this.layoutControlItem3.MinSize = new System.Drawing.Size(104, 26);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(104, 26);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // lciRequestPrompt
            // 
            this.lciRequestPrompt.Control = this.lcRequestPrompt;
            this.lciRequestPrompt.Location = new System.Drawing.Point(0, 0);
            this.lciRequestPrompt.Name = "lciRequestPrompt";
            this.lciRequestPrompt.Size = new System.Drawing.Size(571, 30);
            this.lciRequestPrompt.TextSize = new System.Drawing.Size(0, 0);
            this.lciRequestPrompt.TextVisible = false;
            // 
            // CredentialManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 356);
            this.Controls.Add(this.lcForm);
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CredentialManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Credential Manager";
            this.Shown += new System.EventHandler(this.CredentialManager_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.lcForm)).EndInit();
            this.lcForm.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcCredentials)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCredentials)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciRequestPrompt)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Designer container released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraLayout.LayoutControl lcForm;
        private DevExpress.XtraGrid.GridControl gcCredentials;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCredentials;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit passwordTextEdit;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        /// <summary>
        /// Unbound "Host Type" column; it has no data field, so CustomUnboundColumnData fills in
        /// its text.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn gcCredentialType;
        private DevExpress.XtraGrid.Columns.GridColumn gcHost;
        private DevExpress.XtraGrid.Columns.GridColumn gcDomain;
        private DevExpress.XtraGrid.Columns.GridColumn gcUsername;
        private DevExpress.XtraGrid.Columns.GridColumn gcPassword;
        private DevExpress.XtraEditors.SimpleButton sbAddCredential;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.SimpleButton sbCancel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem1;
        private DevExpress.XtraEditors.SimpleButton sbDelete;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        /// <summary>
        /// Its designer text holds the {0} placeholder that the key-taking constructor fills in.
        /// </summary>
        private LabelControl lcRequestPrompt;
        /// <summary>
        /// Layout item wrapping the request prompt label; the base constructor sets it to never
        /// visible.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlItem lciRequestPrompt;
        #endregion
    }
}
