/*
 * Shows a dialog that creates a controlled foreign company record through a server call. On load
 * it fetches a currency list as XML, fills the currency combo, caps the status control's latest
 * date from the parent period, and selects the mode that links an existing foreign company. Radio,
 * name, currency and selector changes all go through CheckFinishState, which enables Create only
 * when the chosen mode's inputs and the status control are valid. Create builds one request from
 * the radio choice, the constructor fields, the selected company and the status control. It posts
 * that request with lock info and closes only if the call succeeds.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.General
{
    using DevExpress.XtraEditors;
    using Exceptionless.DateTimeExtensions;
    using Framework.Model.Entities;
    using System.Collections.Generic;
    using System.Xml.XPath;
    using Utilities;

    public class NewCFCWizard : AutoCloseBaseForm
    {
        #region Private Member Variables

        /// <summary>
        /// Passed to the company selector to scope its list, and sent as ParentCompanyId.
        /// </summary>
        private readonly int _parentCompanyId;
        /// <summary>
        /// Narrowed to int when the request is built.
        /// </summary>
        private readonly long _parentEntityId;
        /// <summary>
        /// Set only when the selector returns OK; sent as LinkedForeignCompanyId in link mode, with
        /// 0 sent in standalone mode.
        /// </summary>
        private int _existingCompanyId;
        /// <summary>
        /// Base from which the status control's maximum effective date is derived on load.
        /// </summary>
        private readonly DateTime _parentPeriodStartDate;
        /// <summary>
        /// Chooses the rule for the maximum date and is sent unchanged in the request.
        /// </summary>
        private readonly Data.DTO.CFC.CfcParent _parentType;

        #endregion Private Member Variables

        #region Public constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public NewCFCWizard(int parentCompanyId, long parentEntityId, DateTime parentPeriodStartDate, Data.DTO.CFC.CfcParent parentType)
        {
            _parentCompanyId = parentCompanyId;
            _parentEntityId = parentEntityId;
            _parentPeriodStartDate = parentPeriodStartDate;
            _parentType = parentType;

            InitializeComponent();
            // InitializeComponent attaches no handler to cbCurrency, so currency changes are
            // hooked here to keep the Create button in step.
            cbCurrency.SelectedIndexChanged += (s, e) => CheckFinishState();
        }

        #endregion Public constructor

        #region Event handlers

        /// <summary>
        /// Called when form is loaded. Loads the currency list, sets the date limits and envokes a check to see if the Finish should be enabled or not.
        /// </summary>
        private void TCCompanyWizard_Load(object sender, EventArgs e)
        {
            try
            {
                // A failed server call or malformed XML throws here and reaches the catch, which
                // reports the error and closes the dialog.
                LoadXML();

                // Items are whole Currency objects, so these member names make the combo show each
                // Name and read each ID.
                cbCurrency.DisplayMember = "Name";
                cbCurrency.ValueMember = "ID";

                // InitializeComponent selects the second page, so loading forces the first page.
                tabPane1.SelectedPageIndex = 0;

                cfcStatusChange1.MinimumDate = DateTime.MinValue;
                // A corporation parent gets a twelve-month cap: its start date plus one year, less
                // one day. Any other parent type is capped at the end of the start date's month.
                cfcStatusChange1.MaximumDate = _parentType == Data.DTO.CFC.CfcParent.ControlledForeignCorporation ? _parentPeriodStartDate.AddYears(1).AddDays(-1) : _parentPeriodStartDate.EndOfMonth();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
                Close();
            }
            // Setting Checked raises CheckedChanged, which enables the link controls and hides
            // currency. This also runs after a failed load.
            rbExistingForeignCompany.Checked = true;
            CheckFinishState();
        }

        private void LoadXML()
        {
            // The reply is parsed as an XML string; only the curr elements under a cl root are
            // read.
            XPathDocument subcontainershowfull = new XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<string>("Manager/GetCurrencyListXML", null)));
            XPathNavigator nav = subcontainershowfull.CreateNavigator();
            // BeginUpdate suppresses redraws while the list is cleared and refilled.
            this.cbCurrency.BeginUpdate();
            this.cbCurrency.Items.Clear();
            foreach (XPathNavigator curr in nav.Select("cl/curr"))
            {
                Data.Currency currtmp = new Data.Currency();
                // Each Currency fills its own fields from its curr element.
                currtmp.AssignFromXML(curr);
                this.cbCurrency.Items.Add(currtmp);
            }
            this.cbCurrency.EndUpdate();
            // Selecting the first entry gives standalone mode a default currency. An empty list
            // leaves none selected, so Create stays disabled in that mode.
            if (cbCurrency.Items.Count > 0)
            {
                cbCurrency.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Method to check if all data is filled in so the Finish Button should be enabled.
        /// </summary>
        private void CheckFinishState()
        {
            // && binds tighter than ||: the chosen mode needs its own name box filled, standalone
            // mode also needs a currency, and the status change control must be valid in both modes.
            this.btnFinish.Enabled = (rbExistingForeignCompany.Checked && !string.IsNullOrWhiteSpace(txtExistingForeignCompany.Text) || !rbExistingForeignCompany.Checked && !string.IsNullOrWhiteSpace(txtCompanyName.Text) && cbCurrency.SelectedItem != null) && this.cfcStatusChange1.IsValid;
        }

        /// <summary>
        /// Method to create the CFC when the finish button is clicked.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            try
            {
                string method = "CFC/CreateCFC";

                // Link mode sends the selected company's id and a null currency. Standalone mode
                // sends link id 0 and the chosen currency's ID. If EffectiveDate has no value,
                // Value throws and the catch below reports it.
                Dictionary<string, object> param = new Dictionary<string, object>()
                {
                    { "CFCData", new Data.DTO.CFC.ControlledForeignCompanyCreateRequest
                                {
                                    Action = (int) cfcStatusChange1.ReasonValue,
                                    ActionDate = cfcStatusChange1.EffectiveDate.Value,
                                    OwnershipPercentage = cfcStatusChange1.OwnershipPercentage,
                                    ParentEntityId = (int) _parentEntityId,
                                    ParentType = _parentType,
                                    CfcQualification = cfcStatusChange1.CfcQualifcation,
                                    Name = rbExistingForeignCompany.Checked ? txtExistingForeignCompany.Text : txtCompanyName.Text,
                                    LinkedForeignCompanyId = rbExistingForeignCompany.Checked ? _existingCompanyId : 0,
                                    CurrencyId = rbExistingForeignCompany.Checked ? null : (int?)(cbCurrency.SelectedItem as Data.Currency).ID,
                                    ParentCompanyId = _parentCompanyId,
                                }
                    },
                    { "LockInfo", Utils.CreateLockInfo(Guid.Empty,"CFCs", 1, "NewCFCWiz", true)},
                };

                // The reply string is not used; only an exception changes what happens next.
                Utils.ServerPostCall<string>(method, param);

                // Reached only after a successful post. On failure the dialog stays open so the
                // user can retry.
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Method to Cancel all data that have been input and close the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This event is raised when the checked state changes.
        /// </summary>
        private void CompanyChoiceRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // One chained assignment sets both the Select button and the read-only name box from
            // link mode.
            sbSelectForeignCompany.Enabled = txtExistingForeignCompany.Enabled = rbExistingForeignCompany.Checked;
            // Standalone mode edits the name and picks a currency; link mode takes its name from
            // the selector.
            txtCompanyName.Enabled = rbCreateCFC.Checked;
            lblCurrency.Visible = rbCreateCFC.Checked;
            cbCurrency.Visible = rbCreateCFC.Checked;

            CheckFinishState();
        }

        /// <summary>
        /// Method to open Select Foreign Company form.
        /// </summary>
        private void btnSelectForeignCompany_Click(object sender, EventArgs e)
        {
            // The selector gets the parent company id and is disposed when the block ends.
            using (CompanySelector selector = new CompanySelector(_parentCompanyId))
            {
                selector.ShowDialog(this);
                if (selector.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Fills the read-only name box that CheckFinishState requires in link mode.
                    txtExistingForeignCompany.Text = selector.SelectedCompany.Name;
                    _existingCompanyId = selector.SelectedCompany.ID;
                    // Clears the currency choice, since link mode sends no currency.
                    cbCurrency.SelectedIndex = -1;
                }

                // A modal form closes once its DialogResult is set, so this keeps the wizard open
                // after the selector returns.
                DialogResult = DialogResult.None;
            }

            // Re-checks Create even on cancel, because the name box may still be empty.
            CheckFinishState();
        }

        /// <summary>
        /// Method is raised any time the date changes.
        /// </summary>
        private void deEffectiveDate_EditValueChanged(object sender, EventArgs e)
        {
            CheckFinishState();
        }

        /// <summary>
        /// Method that is raised every time the ownership changes.
        /// </summary>
        private void teOwnership_EditValueChanged(object sender, EventArgs e)
        {
            CheckFinishState();
        }

        /// <summary>
        /// Method that is raised every time the company name changes.
        /// </summary>
        private void txtCompanyName_TextChanged(object sender, EventArgs e)
        {
            CheckFinishState();
        }

        #endregion Event handlers

        #region CleanUp

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when the call comes from Dispose() and the container was
            // assigned.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base form disposes its own resources and child controls after the container.
            base.Dispose(disposing);
        }

        #endregion CleanUp

        #region Windows Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewCFCWizard));
            this.btnFinish = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPane1 = new DevExpress.XtraBars.Navigation.TabPane();
            this.tabNavigationPage1 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.sbSelectForeignCompany = new DevExpress.XtraEditors.SimpleButton();
            this.lblCurrency = new System.Windows.Forms.Label();
            this.cbCurrency = new System.Windows.Forms.ComboBox();
            this.txtExistingForeignCompany = new System.Windows.Forms.TextBox();
            this.rbCreateCFC = new System.Windows.Forms.RadioButton();
            this.rbExistingForeignCompany = new System.Windows.Forms.RadioButton();
            this.txtCompanyName = new System.Windows.Forms.TextBox();
            this.tabNavigationPage2 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.lblLastUsed = new System.Windows.Forms.Label();
            this.lblCFCType = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbExistingCFC = new System.Windows.Forms.ComboBox();
            this.separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
            this.cfcStatusChange1 = new RenveFen.Client.UserControls.Calculations.CfcStatusChange();
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).BeginInit();
            this.tabPane1.SuspendLayout();
            this.tabNavigationPage1.SuspendLayout();
            this.tabNavigationPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinish.Location = new System.Drawing.Point(309, 332);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(75, 23);
            this.btnFinish.TabIndex = 3;
            this.btnFinish.Text = "&Create";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(228, 332);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(7, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(138, 17);
            this.label2.TabIndex = 46;
            this.label2.Text = "Would you like to:";
            // 
            // tabPane1
            // 
            this.tabPane1.AllowCollapse = DevExpress.Utils.DefaultBoolean.Default;
            this.tabPane1.Controls.Add(this.tabNavigationPage1);
            this.tabPane1.Controls.Add(this.tabNavigationPage2);
            this.tabPane1.Location = new System.Drawing.Point(10, 20);
            this.tabPane1.Margin = new System.Windows.Forms.Padding(1);
            this.tabPane1.Name = "tabPane1";
            this.tabPane1.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.tabNavigationPage1,
            this.tabNavigationPage2});
            this.tabPane1.RegularSize = new System.Drawing.Size(374, 171);
            this.tabPane1.SelectedPage = this.tabNavigationPage2;
            this.tabPane1.Size = new System.Drawing.Size(374, 171);
            this.tabPane1.TabIndex = 48;
            this.tabPane1.Text = "tabPane1";
            // 
            // tabNavigationPage1
            // 
            this.tabNavigationPage1.Caption = "Create a new CFC and calculations...";
            this.tabNavigationPage1.Controls.Add(this.sbSelectForeignCompany);
            this.tabNavigationPage1.Controls.Add(this.lblCurrency);
            this.tabNavigationPage1.Controls.Add(this.cbCurrency);
            this.tabNavigationPage1.Controls.Add(this.txtExistingForeignCompany);
            this.tabNavigationPage1.Controls.Add(this.rbCreateCFC);
            this.tabNavigationPage1.Controls.Add(this.rbExistingForeignCompany);
            this.tabNavigationPage1.Controls.Add(this.txtCompanyName);
            this.tabNavigationPage1.Margin = new System.Windows.Forms.Padding(1);
            this.tabNavigationPage1.Name = "tabNavigationPage1";
            this.tabNavigationPage1.Size = new System.Drawing.Size(374, 144);
            // 
            // sbSelectForeignCompany
            // 
            this.sbSelectForeignCompany.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.information;
            this.sbSelectForeignCompany.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.RightCenter;
            this.sbSelectForeignCompany.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopLeft;
            this.sbSelectForeignCompany.Location = new System.Drawing.Point(237, 20);
            this.sbSelectForeignCompany.Name = "sbSelectForeignCompany";
            this.sbSelectForeignCompany.Size = new System.Drawing.Size(75, 23);
            this.sbSelectForeignCompany.TabIndex = 64;
            this.sbSelectForeignCompany.Text = "Select";
            this.sbSelectForeignCompany.ToolTip = "Only foreign companies with matching tax years are allowed.";
            this.sbSelectForeignCompany.Click += new System.EventHandler(this.btnSelectForeignCompany_Click);
            // 
            // lblCurrency
            // 
            this.lblCurrency.AutoSize = true;
            this.lblCurrency.Location = new System.Drawing.Point(14, 85);
            this.lblCurrency.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblCurrency.Name = "lblCurrency";
            this.lblCurrency.Size = new System.Drawing.Size(91, 13);
            this.lblCurrency.TabIndex = 63;
            this.lblCurrency.Text = "Currency for CFC";
            // 
            // cbCurrency
            // 
            this.cbCurrency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCurrency.FormattingEnabled = true;
            this.cbCurrency.Location = new System.Drawing.Point(17, 101);
            this.cbCurrency.Name = "cbCurrency";
            this.cbCurrency.Size = new System.Drawing.Size(214, 21);
            this.cbCurrency.TabIndex = 62;
            // 
            // txtExistingForeignCompany
            // 
            this.txtExistingForeignCompany.Location = new System.Drawing.Point(17, 22);
            this.txtExistingForeignCompany.Name = "txtExistingForeignCompany";
            this.txtExistingForeignCompany.ReadOnly = true;
            this.txtExistingForeignCompany.Size = new System.Drawing.Size(214, 21);
            this.txtExistingForeignCompany.TabIndex = 60;
            // 
            // rbCreateCFC
            // 
            this.rbCreateCFC.AutoSize = true;
            this.rbCreateCFC.Location = new System.Drawing.Point(1, 42);
            this.rbCreateCFC.Margin = new System.Windows.Forms.Padding(1);
            this.rbCreateCFC.Name = "rbCreateCFC";
            this.rbCreateCFC.Size = new System.Drawing.Size(169, 17);
            this.rbCreateCFC.TabIndex = 59;
            this.rbCreateCFC.TabStop = true;
            this.rbCreateCFC.Text = "Create a new standalone CFC";
            this.rbCreateCFC.UseVisualStyleBackColor = true;
            this.rbCreateCFC.CheckedChanged += new System.EventHandler(this.CompanyChoiceRadioButton_CheckedChanged);
            // 
            // rbExistingForeignCompany
            // 
            this.rbExistingForeignCompany.AutoSize = true;
            this.rbExistingForeignCompany.Location = new System.Drawing.Point(1, 2);
            this.rbExistingForeignCompany.Margin = new System.Windows.Forms.Padding(1);
            this.rbExistingForeignCompany.Name = "rbExistingForeignCompany";
            this.rbExistingForeignCompany.Size = new System.Drawing.Size(288, 17);
            this.rbExistingForeignCompany.TabIndex = 58;
            this.rbExistingForeignCompany.TabStop = true;
            this.rbExistingForeignCompany.Text = "Create a new CFC and link to existing foreign company";
            this.rbExistingForeignCompany.UseVisualStyleBackColor = true;
            this.rbExistingForeignCompany.CheckedChanged += new System.EventHandler(this.CompanyChoiceRadioButton_CheckedChanged);
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.Location = new System.Drawing.Point(17, 61);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Size = new System.Drawing.Size(214, 21);
            this.txtCompanyName.TabIndex = 57;
            this.txtCompanyName.TextChanged += new System.EventHandler(this.txtCompanyName_TextChanged);
            // 
            // tabNavigationPage2
            // 
            this.tabNavigationPage2.Caption = "Reactivate an existing CFC...";
            this.tabNavigationPage2.Controls.Add(this.lblLastUsed);
            this.tabNavigationPage2.Controls.Add(this.lblCFCType);
            this.tabNavigationPage2.Controls.Add(this.label4);
            this.tabNavigationPage2.Controls.Add(this.label3);
            this.tabNavigationPage2.Controls.Add(this.cbExistingCFC);
            this.tabNavigationPage2.Margin = new System.Windows.Forms.Padding(1);
            this.tabNavigationPage2.Name = "tabNavigationPage2";
            this.tabNavigationPage2.Size = new System.Drawing.Size(374, 144);
            // 
            // lblLastUsed
            // 
            this.lblLastUsed.AutoSize = true;
            this.lblLastUsed.Location = new System.Drawing.Point(1, 81);
            this.lblLastUsed.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblLastUsed.Name = "lblLastUsed";
            this.lblLastUsed.Size = new System.Drawing.Size(64, 13);
            this.lblLastUsed.TabIndex = 65;
            this.lblLastUsed.Text = "Last Active:";
            // 
            // lblCFCType
            // 
            this.lblCFCType.AutoSize = true;
            this.lblCFCType.Location = new System.Drawing.Point(1, 63);
            this.lblCFCType.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblCFCType.Name = "lblCFCType";
            this.lblCFCType.Size = new System.Drawing.Size(58, 13);
            this.lblCFCType.TabIndex = 64;
            this.lblCFCType.Text = "CFC Type:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(1, 45);
            this.label4.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 13);
            this.label4.TabIndex = 63;
            this.label4.Text = "Details:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(1, 3);
            this.label3.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 13);
            this.label3.TabIndex = 62;
            this.label3.Text = "Existing CFC";
            // 
            // cbExistingCFC
            // 
            this.cbExistingCFC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExistingCFC.FormattingEnabled = true;
            this.cbExistingCFC.Items.AddRange(new object[] {
            "Acquired Shares",
            "Became CFC through third-party"});
            this.cbExistingCFC.Location = new System.Drawing.Point(3, 19);
            this.cbExistingCFC.Name = "cbExistingCFC";
            this.cbExistingCFC.Size = new System.Drawing.Size(196, 21);
            this.cbExistingCFC.TabIndex = 61;
            // 
            // separatorControl1
            // 
            this.separatorControl1.LineAlignment = DevExpress.XtraEditors.Alignment.Center;
            this.separatorControl1.Location = new System.Drawing.Point(10, 186);
            this.separatorControl1.Margin = new System.Windows.Forms.Padding(1);
            this.separatorControl1.Name = "separatorControl1";
            this.separatorControl1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.separatorControl1.Size = new System.Drawing.Size(378, 12);
            this.separatorControl1.TabIndex = 72;
            // 
            // cfcStatusChange1
            // 
            this.cfcStatusChange1.CfcQualifcation = true;
            this.cfcStatusChange1.EffectiveDate = new System.DateTime(2018, 6, 1, 0, 0, 0, 0);
            this.cfcStatusChange1.EffectiveDateDisabledDateProvider = null;
            this.cfcStatusChange1.Location = new System.Drawing.Point(10, 201);
            this.cfcStatusChange1.Margin = new System.Windows.Forms.Padding(0);
            this.cfcStatusChange1.MaximumDate = new System.DateTime(2018, 6, 30, 23, 59, 59, 999);
            this.cfcStatusChange1.Name = "cfcStatusChange1";
            this.cfcStatusChange1.OwnershipPercentage = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.cfcStatusChange1.ReasonValue = RenveFen.Framework.Model.Entities.ControlledForeignCompanyHistory.EventEntry.OtherReasons;
            this.cfcStatusChange1.Size = new System.Drawing.Size(374, 132);
            this.cfcStatusChange1.TabIndex = 75;
            // 
            // NewCFCWizard
            // 
            this.AcceptButton = this.btnFinish;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(396, 367);
            this.Controls.Add(this.cfcStatusChange1);
            this.Controls.Add(this.tabPane1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.separatorControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(8);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewCFCWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Controlled Foreign Company Calculation";
            this.Load += new System.EventHandler(this.TCCompanyWizard_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).EndInit();
            this.tabPane1.ResumeLayout(false);
            this.tabNavigationPage1.ResumeLayout(false);
            this.tabNavigationPage1.PerformLayout();
            this.tabNavigationPage2.ResumeLayout(false);
            this.tabNavigationPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Designer generated code

        #region member variables

        private System.ComponentModel.IContainer components;     // Required component collaection

        #region Members for controls on wizard

        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        private DevExpress.XtraBars.Navigation.TabPane tabPane1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage1;
        private System.Windows.Forms.Label lblCurrency;
        private System.Windows.Forms.ComboBox cbCurrency;
        private System.Windows.Forms.TextBox txtExistingForeignCompany;
        private System.Windows.Forms.RadioButton rbCreateCFC;
        private System.Windows.Forms.RadioButton rbExistingForeignCompany;
        private System.Windows.Forms.TextBox txtCompanyName;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage2;
        private System.Windows.Forms.Label lblLastUsed;
        private System.Windows.Forms.Label lblCFCType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbExistingCFC;
        private SeparatorControl separatorControl1;
        private UserControls.Calculations.CfcStatusChange cfcStatusChange1;
        private SimpleButton sbSelectForeignCompany;

        #endregion Members for controls on wizard

        #endregion member variables
    }
}
