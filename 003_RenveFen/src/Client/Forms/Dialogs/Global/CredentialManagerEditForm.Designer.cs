namespace RenveFen.Client.Forms.Dialogs.Global
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Net;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Mask;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraLayout;
    using DevExpress.XtraLayout.Utils;
    using EnumsNET;
    using RenveFen.Client.Credentials;

    public partial class CredentialManagerEditForm
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialManagerEditForm"/> class.
        /// </summary>
        public CredentialManagerEditForm()
        {
            this.InitializeComponent();

            this.cbeAuthenticationType.Properties.Items.Clear();

            var authTypesNotHidden = Enums.GetMembers<AuthenticationType>()
                .Where(x => !x.Attributes.Has<CredentialManagerHiddenAttribute>()).ToList();

            this.cbeAuthenticationType.Properties.Items.AddRange(authTypesNotHidden.Select(x => x.Value.ToString()).ToList());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialManagerEditForm"/> class.
        /// </summary>
        public CredentialManagerEditForm(CredentialServiceEntry editValue)
            : this()
        {
            this.EditValue = editValue;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="CredentialServiceEntry"/>
        /// </summary>
        public CredentialServiceEntry EditValue { get; private set; }

        #endregion Public Properties

        #region Private Methods

        private void teHost_Validating(object sender, CancelEventArgs e)
        {
            if (this.teHost.EditValue != null && Uri.CheckHostName(this.teHost.EditValue.ToString()) == UriHostNameType.Unknown)
            {
                e.Cancel = true;
            }
        }

        private void teUri_Validating(object sender, CancelEventArgs e)
        {
            if (this.teUri.EditValue != null)
            {
                e.Cancel = !Uri.TryCreate(this.teUri.Text, UriKind.RelativeOrAbsolute, out _);
            }
        }

        /// <summary>
        /// A new form is being displayed. If a credential was supplied on entry, display the current values on the form
        /// for possible editing.
        /// </summary>
        private void CredentialManagerEditForm_Load(object sender, EventArgs e)
        {
            this.sliPasswordPrompt.Visibility = LayoutVisibility.Never;
            this.cbeCredentialType.Text = "URL";
            this.cbeAuthenticationType.Text = AuthenticationType.Basic.ToString();

            if (this.EditValue != null)
            {
                this.LoadExistingData();
            }
        }

        private void cbeCredentialType_EditValueChanged(object sender, EventArgs e)
        {
            this.UpdateLayout();
        }

        private void teUri_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
        }

        private void tePassword_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            this.tePassword.Properties.Buttons[0].Caption = "Show";
            this.tePassword.Properties.PasswordChar = '*';
        }

        private void tePassword_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            this.tePassword.Properties.Buttons[0].Caption = "Hide";
            this.tePassword.Properties.PasswordChar = '\0';
        }

        private void teUri_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            this.popupMenu1.ItemLinks.Clear();
            this.barManager1.Items.Clear();
            if (Uri.TryCreate(this.teUri.EditValue as string, UriKind.RelativeOrAbsolute, out Uri currentUri) && currentUri.IsAbsoluteUri)
            {
                var currentUrl = currentUri.Scheme + "://" + currentUri.Authority;
                if (currentUri.Segments.Length != 1)
                {
                    foreach (var segment in currentUri.Segments)
                    {
                        currentUrl += segment;

                        var buttonItem = new BarButtonItem(this.barManager1, currentUrl);
                        buttonItem.ItemClick += this.BarButtonItem_ItemClick;
                        this.popupMenu1.AddItem(buttonItem);
                    }

                    if (!string.IsNullOrWhiteSpace(currentUri.Query))
                    {
                        var buttonItem = new BarButtonItem(this.barManager1, currentUrl + currentUri.Query);
                        buttonItem.ItemClick += this.BarButtonItem_ItemClick;
                        this.popupMenu1.AddItem(buttonItem);
                    }

                    this.popupMenu1.ShowPopup(Control.MousePosition);
                }
            }
        }

        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.teUri.Text = e.Item.Caption;
        }

        /// <summary>
        /// The user has finished editing a credential. Check the required fields and build the entry from them.
        /// </summary>
        private void sbOK_Click(object sender, EventArgs e)
        {
            var invalidField = this.isInfoValid();

            if (invalidField.Length > 0)
            {
                MessageBox.Show($"Please fill the required field '{invalidField}' to add a new credential.", "Missing Information:", MessageBoxButtons.OK);
                this.DialogResult = DialogResult.None;
            }
            else
            {
                if (this.cbeCredentialType.Text == "URL")
                {
                    var uriKey = new CredentialUriKey(new Uri(this.teUri.Text), this.cbeAuthenticationType.Text);
                    var netCredential = this.ceDefaultCredentials.Checked ? CredentialService.DefaultNetworkCredentials : new NetworkCredential(this.teUsername.Text, this.tePassword.Text, this.teDomain.Text);
                    this.EditValue = new CredentialServiceEntry(uriKey, netCredential);
                }
                else if (this.cbeCredentialType.Text == "Host & Port")
                {
                    var hostKey = new CredentialHostKey(this.teHost.Text, int.Parse(this.tePort.Text), this.cbeAuthenticationType.Text);
                    var netCredential = this.ceDefaultCredentials.Checked ? CredentialService.DefaultNetworkCredentials : new NetworkCredential(this.teUsername.Text, this.tePassword.Text, this.teDomain.Text);
                    this.EditValue = new CredentialServiceEntry(hostKey, netCredential);
                }

                this.Close();
            }
        }

        /// <summary>
        /// Clicked Cancel; cancel without updating anything.
        /// </summary>
        private void sbCancel_Click(object sender, EventArgs e)
        {
            this.EditValue = null;
            this.Close();
        }

        private void cbeAuthenticationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Enum.TryParse(this.cbeAuthenticationType.Text, out AuthenticationType authType);

            switch (authType)
            {
                case AuthenticationType.Negotiate:
                case AuthenticationType.NTLM:
                case AuthenticationType.Kerberos:
                    this.ceDefaultCredentials.Enabled = true;
                    this.ceDefaultCredentials.Checked = true;
                    break;

                case AuthenticationType.Basic:
                    this.ceDefaultCredentials.Enabled = false;
                    this.ceSpecifyCredentials.Checked = true;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ceCredentials_CheckedChanged(object sender, EventArgs e)
        {
            this.teDomain.Enabled = this.teUsername.Enabled = this.tePassword.Enabled = this.ceSpecifyCredentials.Checked;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new Container();
            var editorButtonImageOptions1 = new EditorButtonImageOptions();
            var serializableAppearanceObject1 = new SerializableAppearanceObject();
            var serializableAppearanceObject2 = new SerializableAppearanceObject();
            var serializableAppearanceObject3 = new SerializableAppearanceObject();
            var serializableAppearanceObject4 = new SerializableAppearanceObject();
            this.lcMain = new LayoutControl();
            this.ceSpecifyCredentials = new CheckEdit();
            this.barManager1 = new BarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.ceDefaultCredentials = new CheckEdit();
            this.cbeAuthenticationType = new ComboBoxEdit();
            this.cbeCredentialType = new ComboBoxEdit();
            this.sbCancel = new SimpleButton();
            this.sbOK = new SimpleButton();
            this.teDomain = new TextEdit();
            this.teUsername = new TextEdit();
            this.teHost = new TextEdit();
            this.tePort = new TextEdit();
            this.tePassword = new ButtonEdit();
            this.teUri = new ButtonEdit();
            this.lcgRoot = new LayoutControlGroup();
            this.lciOK = new LayoutControlItem();
            this.lciCancel = new LayoutControlItem();
            this.emptySpaceItem2 = new EmptySpaceItem();
            this.lciCredentialType = new LayoutControlItem();
            this.lciAuthType = new LayoutControlItem();
            this.lcgHostAndCredentials = new LayoutControlGroup();
            this.layoutControlGroup2 = new LayoutControlGroup();
            this.lciHost = new LayoutControlItem();
            this.lciPort = new LayoutControlItem();
            this.lciUri = new LayoutControlItem();
            this.lcgCredentials = new LayoutControlGroup();
            this.lciDomain = new LayoutControlItem();
            this.lciUsername = new LayoutControlItem();
            this.lciPassword = new LayoutControlItem();
            this.sliPasswordPrompt = new SimpleLabelItem();
            this.layoutControlItem1 = new LayoutControlItem();
            this.layoutControlItem2 = new LayoutControlItem();
            this.popupMenu1 = new PopupMenu(this.components);
            ((ISupportInitialize)(this.lcMain)).BeginInit();
            this.lcMain.SuspendLayout();
            ((ISupportInitialize)(this.ceSpecifyCredentials.Properties)).BeginInit();
            ((ISupportInitialize)(this.barManager1)).BeginInit();
            ((ISupportInitialize)(this.ceDefaultCredentials.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbeAuthenticationType.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbeCredentialType.Properties)).BeginInit();
            ((ISupportInitialize)(this.teDomain.Properties)).BeginInit();
            ((ISupportInitialize)(this.teUsername.Properties)).BeginInit();
            ((ISupportInitialize)(this.teHost.Properties)).BeginInit();
            ((ISupportInitialize)(this.tePort.Properties)).BeginInit();
            ((ISupportInitialize)(this.tePassword.Properties)).BeginInit();
            ((ISupportInitialize)(this.teUri.Properties)).BeginInit();
            ((ISupportInitialize)(this.lcgRoot)).BeginInit();
            ((ISupportInitialize)(this.lciOK)).BeginInit();
            ((ISupportInitialize)(this.lciCancel)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((ISupportInitialize)(this.lciCredentialType)).BeginInit();
            ((ISupportInitialize)(this.lciAuthType)).BeginInit();
            ((ISupportInitialize)(this.lcgHostAndCredentials)).BeginInit();
            ((ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((ISupportInitialize)(this.lciHost)).BeginInit();
            ((ISupportInitialize)(this.lciPort)).BeginInit();
            ((ISupportInitialize)(this.lciUri)).BeginInit();
            ((ISupportInitialize)(this.lcgCredentials)).BeginInit();
            ((ISupportInitialize)(this.lciDomain)).BeginInit();
            ((ISupportInitialize)(this.lciUsername)).BeginInit();
            ((ISupportInitialize)(this.lciPassword)).BeginInit();
            ((ISupportInitialize)(this.sliPasswordPrompt)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // lcMain
            // 
            this.lcMain.Controls.Add(this.ceSpecifyCredentials);
            this.lcMain.Controls.Add(this.ceDefaultCredentials);
            this.lcMain.Controls.Add(this.cbeAuthenticationType);
            this.lcMain.Controls.Add(this.cbeCredentialType);
            this.lcMain.Controls.Add(this.sbCancel);
            this.lcMain.Controls.Add(this.sbOK);
            this.lcMain.Controls.Add(this.teDomain);
            this.lcMain.Controls.Add(this.teUsername);
            this.lcMain.Controls.Add(this.teHost);
            this.lcMain.Controls.Add(this.tePort);
            this.lcMain.Controls.Add(this.tePassword);
            this.lcMain.Controls.Add(this.teUri);
            this.lcMain.Dock = DockStyle.Fill;
            this.lcMain.Location = new Point(0, 0);
            this.lcMain.Name = "lcMain";
            this.lcMain.Root = this.lcgRoot;
            this.lcMain.Size = new Size(466, 398);
            this.lcMain.TabIndex = 1;
            this.lcMain.Text = "lcMain";
            // 
            // ceSpecifyCredentials
            // 
            this.ceSpecifyCredentials.Location = new Point(24, 210);
            this.ceSpecifyCredentials.MenuManager = this.barManager1;
            this.ceSpecifyCredentials.Name = "ceSpecifyCredentials";
            this.ceSpecifyCredentials.Properties.Caption = "Specify credentials...";
            this.ceSpecifyCredentials.Properties.CheckBoxOptions.Style = CheckBoxStyle.SvgCheckBox1;
            this.ceSpecifyCredentials.Properties.RadioGroupIndex = 1;
            this.ceSpecifyCredentials.Size = new Size(418, 20);
            this.ceSpecifyCredentials.StyleController = this.lcMain;
            this.ceSpecifyCredentials.TabIndex = 23;
            this.ceSpecifyCredentials.TabStop = false;
            this.ceSpecifyCredentials.CheckedChanged += this.ceCredentials_CheckedChanged;
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = DockStyle.Top;
            this.barDockControlTop.Location = new Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new Size(466, 0);
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = DockStyle.Bottom;
            this.barDockControlBottom.Location = new Point(0, 398);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new Size(466, 0);
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = DockStyle.Left;
            this.barDockControlLeft.Location = new Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new Size(0, 398);
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = DockStyle.Right;
            this.barDockControlRight.Location = new Point(466, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new Size(0, 398);
            // 
            // ceDefaultCredentials
            // 
            this.ceDefaultCredentials.Location = new Point(24, 186);
            this.ceDefaultCredentials.MenuManager = this.barManager1;
            this.ceDefaultCredentials.Name = "ceDefaultCredentials";
            this.ceDefaultCredentials.Properties.Caption = "Use default credentials (Current User)";
            this.ceDefaultCredentials.Properties.CheckBoxOptions.Style = CheckBoxStyle.SvgCheckBox1;
            this.ceDefaultCredentials.Properties.RadioGroupIndex = 1;
            this.ceDefaultCredentials.Size = new Size(418, 20);
            this.ceDefaultCredentials.StyleController = this.lcMain;
            this.ceDefaultCredentials.TabIndex = 22;
            this.ceDefaultCredentials.TabStop = false;
            this.ceDefaultCredentials.CheckedChanged += this.ceCredentials_CheckedChanged;
            // 
            // cbeAuthenticationType
            // 
            this.cbeAuthenticationType.Location = new Point(116, 36);
            this.cbeAuthenticationType.Name = "cbeAuthenticationType";
            this.cbeAuthenticationType.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
            this.cbeAuthenticationType.Properties.Items.AddRange(new object[] { "Basic", "Kerberos", "Negotiate", "NTLM" });
            this.cbeAuthenticationType.Properties.Sorted = true;
            this.cbeAuthenticationType.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.cbeAuthenticationType.Size = new Size(338, 20);
            this.cbeAuthenticationType.StyleController = this.lcMain;
            this.cbeAuthenticationType.TabIndex = 21;
            this.cbeAuthenticationType.SelectedIndexChanged += this.cbeAuthenticationType_SelectedIndexChanged;
            // 
            // cbeCredentialType
            // 
            this.cbeCredentialType.Location = new Point(116, 12);
            this.cbeCredentialType.Name = "cbeCredentialType";
            this.cbeCredentialType.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
            this.cbeCredentialType.Properties.Items.AddRange(new object[] { "Host & Port", "URL" });
            this.cbeCredentialType.Properties.Sorted = true;
            this.cbeCredentialType.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.cbeCredentialType.Size = new Size(338, 20);
            this.cbeCredentialType.StyleController = this.lcMain;
            this.cbeCredentialType.TabIndex = 20;
            this.cbeCredentialType.EditValueChanged += this.cbeCredentialType_EditValueChanged;
            // 
            // sbCancel
            // 
            this.sbCancel.DialogResult = DialogResult.Cancel;
            this.sbCancel.Location = new Point(354, 364);
            this.sbCancel.MaximumSize = new Size(100, 22);
            this.sbCancel.MinimumSize = new Size(100, 22);
            this.sbCancel.Name = "sbCancel";
            this.sbCancel.Size = new Size(100, 22);
            this.sbCancel.StyleController = this.lcMain;
            this.sbCancel.TabIndex = 19;
            this.sbCancel.Text = "Cancel";
            this.sbCancel.Click += this.sbCancel_Click;
            // 
            // sbOK
            // 
            this.sbOK.DialogResult = DialogResult.OK;
            this.sbOK.Location = new Point(250, 364);
            this.sbOK.MaximumSize = new Size(100, 22);
            this.sbOK.MinimumSize = new Size(100, 22);
            this.sbOK.Name = "sbOK";
            this.sbOK.Size = new Size(100, 22);
            this.sbOK.StyleController = this.lcMain;
            this.sbOK.TabIndex = 18;
            this.sbOK.Text = "OK";
            this.sbOK.Click += this.sbOK_Click;
            // 
            // teDomain
            // 
            this.teDomain.Location = new Point(79, 234);
            this.teDomain.Name = "teDomain";
            this.teDomain.Size = new Size(363, 20);
            this.teDomain.StyleController = this.lcMain;
            this.teDomain.TabIndex = 16;
            // 
            // teUsername
            // 
            this.teUsername.Location = new Point(79, 258);
            this.teUsername.Name = "teUsername";
            this.teUsername.Size = new Size(363, 20);
            this.teUsername.StyleController = this.lcMain;
            this.teUsername.TabIndex = 15;
            // 
            // teHost
            // 
            this.teHost.Location = new Point(79, 93);
            this.teHost.Name = "teHost";
            this.teHost.Size = new Size(197, 20);
            this.teHost.StyleController = this.lcMain;
            this.teHost.TabIndex = 13;
            this.teHost.Validating += this.teHost_Validating;
            // 
            // tePort
            // 
            this.tePort.Location = new Point(335, 93);
            this.tePort.Name = "tePort";
            this.tePort.Properties.Mask.EditMask = "(6553[0-5]|655[0-2]\\d|65[0-4]\\d\\d|6[0-4]\\d{3}|[1-5]\\d{4}|[1-9]\\d{0,3}|0)";
            this.tePort.Properties.Mask.MaskType = MaskType.RegEx;
            this.tePort.Size = new Size(107, 20);
            this.tePort.StyleController = this.lcMain;
            this.tePort.TabIndex = 12;
            // 
            // tePassword
            // 
            this.tePassword.Location = new Point(79, 282);
            this.tePassword.Name = "tePassword";
            this.tePassword.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Glyph, "Show", -1, true, true, false, editorButtonImageOptions1, new KeyShortcut(Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, ToolTipAnchor.Default) });
            this.tePassword.Properties.PasswordChar = '*';
            this.tePassword.Size = new Size(363, 22);
            this.tePassword.StyleController = this.lcMain;
            this.tePassword.TabIndex = 14;
            this.tePassword.ButtonClick += this.tePassword_ButtonClick;
            this.tePassword.ButtonPressed += this.tePassword_ButtonPressed;
            // 
            // teUri
            // 
            this.teUri.Location = new Point(79, 117);
            this.teUri.Name = "teUri";
            this.teUri.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.OpenMenu) });
            this.teUri.Size = new Size(363, 20);
            this.teUri.StyleController = this.lcMain;
            this.teUri.TabIndex = 11;
            this.teUri.ButtonClick += this.teUri_ButtonClick;
            this.teUri.ButtonPressed += this.teUri_ButtonPressed;
            this.teUri.Validating += this.teUri_Validating;
            // 
            // lcgRoot
            // 
            this.lcgRoot.EnableIndentsWithoutBorders = DefaultBoolean.True;
            this.lcgRoot.GroupBordersVisible = false;
            this.lcgRoot.Items.AddRange(new BaseLayoutItem[] { this.lciOK, this.lciCancel, this.emptySpaceItem2, this.lciCredentialType, this.lciAuthType, this.lcgHostAndCredentials });
            this.lcgRoot.Name = "lcgRoot";
            this.lcgRoot.Size = new Size(466, 398);
            this.lcgRoot.TextVisible = false;
            // 
            // lciOK
            // 
            this.lciOK.ContentVertAlignment = VertAlignment.Bottom;
            this.lciOK.Control = this.sbOK;
            this.lciOK.Location = new Point(238, 352);
            this.lciOK.Name = "lciOK";
            this.lciOK.Size = new Size(104, 26);
            this.lciOK.TextSize = new Size(0, 0);
            this.lciOK.TextVisible = false;
            // 
            // lciCancel
            // 
            this.lciCancel.ContentVertAlignment = VertAlignment.Bottom;
            this.lciCancel.Control = this.sbCancel;
            this.lciCancel.Location = new Point(342, 352);
            this.lciCancel.Name = "lciCancel";
            this.lciCancel.Size = new Size(104, 26);
            this.lciCancel.TextSize = new Size(0, 0);
            this.lciCancel.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new Point(0, 352);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new Size(238, 26);
            this.emptySpaceItem2.TextSize = new Size(0, 0);
            // 
            // lciCredentialType
            // 
            this.lciCredentialType.Control = this.cbeCredentialType;
            this.lciCredentialType.Location = new Point(0, 0);
            this.lciCredentialType.Name = "lciCredentialType";
            this.lciCredentialType.Size = new Size(446, 24);
            this.lciCredentialType.Text = "Credential Type:";
            this.lciCredentialType.TextSize = new Size(101, 13);
            // 
            // lciAuthType
            // 
            this.lciAuthType.Control = this.cbeAuthenticationType;
            this.lciAuthType.Location = new Point(0, 24);
            this.lciAuthType.Name = "lciAuthType";
            this.lciAuthType.Size = new Size(446, 24);
            this.lciAuthType.Text = "Authentication Type:";
            this.lciAuthType.TextSize = new Size(101, 13);
            // 
            // lcgHostAndCredentials
            // 
            this.lcgHostAndCredentials.GroupBordersVisible = false;
            this.lcgHostAndCredentials.Items.AddRange(new BaseLayoutItem[] { this.layoutControlGroup2, this.lcgCredentials });
            this.lcgHostAndCredentials.Location = new Point(0, 48);
            this.lcgHostAndCredentials.Name = "lcgHostAndCredentials";
            this.lcgHostAndCredentials.OptionsItemText.TextAlignMode = TextAlignModeGroup.CustomSize;
            this.lcgHostAndCredentials.Size = new Size(446, 304);
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] { this.lciHost, this.lciPort, this.lciUri });
            this.layoutControlGroup2.Location = new Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new Size(446, 93);
            this.layoutControlGroup2.Text = "Host Details:";
            // 
            // lciHost
            // 
            this.lciHost.Control = this.teHost;
            this.lciHost.Location = new Point(0, 0);
            this.lciHost.Name = "lciHost";
            this.lciHost.Size = new Size(256, 24);
            this.lciHost.Text = "Host:";
            this.lciHost.TextSize = new Size(52, 13);
            this.lciHost.Visibility = LayoutVisibility.Never;
            // 
            // lciPort
            // 
            this.lciPort.Control = this.tePort;
            this.lciPort.Location = new Point(256, 0);
            this.lciPort.Name = "lciPort";
            this.lciPort.Size = new Size(166, 24);
            this.lciPort.Text = "Port:";
            this.lciPort.TextSize = new Size(52, 13);
            this.lciPort.Visibility = LayoutVisibility.Never;
            // 
            // lciUri
            // 
            this.lciUri.Control = this.teUri;
            this.lciUri.Location = new Point(0, 24);
            this.lciUri.Name = "lciUri";
            this.lciUri.Size = new Size(422, 24);
            this.lciUri.Text = "URL:";
            this.lciUri.TextSize = new Size(52, 13);
            // 
            // lcgCredentials
            // 
            this.lcgCredentials.Items.AddRange(new BaseLayoutItem[] { this.lciDomain, this.lciUsername, this.lciPassword, this.sliPasswordPrompt, this.layoutControlItem1, this.layoutControlItem2 });
            this.lcgCredentials.Location = new Point(0, 93);
            this.lcgCredentials.Name = "lcgCredentials";
            this.lcgCredentials.Size = new Size(446, 211);
            this.lcgCredentials.Text = "Credentials:";
            // 
            // lciDomain
            // 
            this.lciDomain.Control = this.teDomain;
            this.lciDomain.Location = new Point(0, 48);
            this.lciDomain.Name = "lciDomain";
            this.lciDomain.Size = new Size(422, 24);
            this.lciDomain.Text = "Domain:";
            this.lciDomain.TextSize = new Size(52, 13);
            // 
            // lciUsername
            // 
            this.lciUsername.Control = this.teUsername;
            this.lciUsername.Location = new Point(0, 72);
            this.lciUsername.Name = "lciUsername";
            this.lciUsername.Size = new Size(422, 24);
            this.lciUsername.Text = "Username:";
            this.lciUsername.TextSize = new Size(52, 13);
            // 
            // lciPassword
            // 
            this.lciPassword.Control = this.tePassword;
            this.lciPassword.Location = new Point(0, 96);
            this.lciPassword.Name = "lciPassword";
            this.lciPassword.Size = new Size(422, 26);
            this.lciPassword.Text = "Password:";
            this.lciPassword.TextSize = new Size(52, 13);
            // 
            // sliPasswordPrompt
            // 
            this.sliPasswordPrompt.AllowHotTrack = false;
            this.sliPasswordPrompt.AppearanceItemCaption.Options.UseTextOptions = true;
            this.sliPasswordPrompt.AppearanceItemCaption.TextOptions.WordWrap = WordWrap.Wrap;
            this.sliPasswordPrompt.Location = new Point(0, 122);
            this.sliPasswordPrompt.Name = "sliPasswordPrompt";
            this.sliPasswordPrompt.Size = new Size(422, 44);
            this.sliPasswordPrompt.Text = "These credentials were previously saved, so you can enter the password for them now, " +
                                          "or you will be prompted when they are used.";
            this.sliPasswordPrompt.TextAlignMode = TextAlignModeItem.CustomSize;
            this.sliPasswordPrompt.TextSize = new Size(50, 40);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.ceDefaultCredentials;
            this.layoutControlItem1.Location = new Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new Size(422, 24);
            this.layoutControlItem1.TextSize = new Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.ceSpecifyCredentials;
            this.layoutControlItem2.Location = new Point(0, 24);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new Size(422, 24);
            this.layoutControlItem2.TextSize = new Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // popupMenu1
            // 
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // CredentialManagerEditForm
            // 
            this.AcceptButton = this.sbOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.sbCancel;
            this.ClientSize = new Size(466, 398);
            this.ControlBox = false;
            this.Controls.Add(this.lcMain);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CredentialManagerEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add/Edit Credential...";
            this.Load += this.CredentialManagerEditForm_Load;
            ((ISupportInitialize)(this.lcMain)).EndInit();
            this.lcMain.ResumeLayout(false);
            ((ISupportInitialize)(this.ceSpecifyCredentials.Properties)).EndInit();
            ((ISupportInitialize)(this.barManager1)).EndInit();
            ((ISupportInitialize)(this.ceDefaultCredentials.Properties)).EndInit();
            ((ISupportInitialize)(this.cbeAuthenticationType.Properties)).EndInit();
            ((ISupportInitialize)(this.cbeCredentialType.Properties)).EndInit();
            ((ISupportInitialize)(this.teDomain.Properties)).EndInit();
            ((ISupportInitialize)(this.teUsername.Properties)).EndInit();
            ((ISupportInitialize)(this.teHost.Properties)).EndInit();
            ((ISupportInitialize)(this.tePort.Properties)).EndInit();
            ((ISupportInitialize)(this.tePassword.Properties)).EndInit();
            ((ISupportInitialize)(this.teUri.Properties)).EndInit();
            ((ISupportInitialize)(this.lcgRoot)).EndInit();
            ((ISupportInitialize)(this.lciOK)).EndInit();
            ((ISupportInitialize)(this.lciCancel)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((ISupportInitialize)(this.lciCredentialType)).EndInit();
            ((ISupportInitialize)(this.lciAuthType)).EndInit();
            ((ISupportInitialize)(this.lcgHostAndCredentials)).EndInit();
            ((ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((ISupportInitialize)(this.lciHost)).EndInit();
            ((ISupportInitialize)(this.lciPort)).EndInit();
            ((ISupportInitialize)(this.lciUri)).EndInit();
            ((ISupportInitialize)(this.lcgCredentials)).EndInit();
            ((ISupportInitialize)(this.lciDomain)).EndInit();
            ((ISupportInitialize)(this.lciUsername)).EndInit();
            ((ISupportInitialize)(this.lciPassword)).EndInit();
            ((ISupportInitialize)(this.sliPasswordPrompt)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Private Methods

        #region Private Fields

        private IContainer components;
        private LayoutControl lcMain;
        private TextEdit teDomain;
        private TextEdit teUsername;
        private TextEdit teHost;
        private TextEdit tePort;
        private LayoutControlGroup lcgRoot;
        private LayoutControlItem lciUri;
        private LayoutControlGroup layoutControlGroup2;
        private LayoutControlItem lciHost;
        private LayoutControlItem lciPort;
        private LayoutControlGroup lcgCredentials;
        private LayoutControlItem lciDomain;
        private LayoutControlItem lciUsername;
        private LayoutControlItem lciPassword;
        private SimpleButton sbCancel;
        private SimpleButton sbOK;
        private LayoutControlItem lciOK;
        private LayoutControlItem lciCancel;
        private EmptySpaceItem emptySpaceItem2;
        private ComboBoxEdit cbeAuthenticationType;
        private ComboBoxEdit cbeCredentialType;
        private LayoutControlItem lciCredentialType;
        private LayoutControlItem lciAuthType;
        private LayoutControlGroup lcgHostAndCredentials;
        private ButtonEdit tePassword;
        private ButtonEdit teUri;
        private PopupMenu popupMenu1;
        private BarManager barManager1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private SimpleLabelItem sliPasswordPrompt;
        private CheckEdit ceSpecifyCredentials;
        private CheckEdit ceDefaultCredentials;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem2;

        #endregion Private Fields
    }
}
