/*
 * Runs a modal login dialog that signs the user in by one of three providers: a typed user name
 * and password, the current Windows identity through Active Directory, or a Microsoft access token
 * for Entra ID. While loading, it shows licence warnings and fills in the last user name. It then
 * asks the server which providers are active, hides the tabs of the others and reselects the tab
 * of the last provider used. Each sign-in path first clears the shared static session state on
 * Program, fills it from the returned User on success, saves user settings and closes with
 * DialogResult.OK. Errors whose message contains "unauthorized" produce a per-provider "not
 * allowed" warning instead of the general error handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using RenveFen.Client.Credentials;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Helpers;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    public partial class Login : AutoCloseBaseForm
    {
        /// <summary>
        /// When set before the dialog loads, Login_Load fills the user name from the current
        /// Windows identity and locks the field; only this class can read it.
        /// </summary>
        public bool UseAD { private get; set; }
        /// <summary>
        /// Optional licence details supplied by the caller; when set, its error message takes
        /// precedence over its warning message in the licence label at load.
        /// </summary>
        public LicenceInfoDto Licence { get; set; }

        private readonly IRestClient _restClient = RestClient.Instance;
        private readonly IExternalAuthenticationService _thirdPartyAuthService = ExternalAuthenticationService.Instance;
        /// <summary>
        /// Tab position of each provider's page when all three tabs are present, matching the order
        /// of tabbedControlGroup1.TabPages in InitializeComponent; EnableAlternativeLoginButtons
        /// uses it to reselect the last provider's tab.
        /// </summary>
        private readonly Dictionary<AuthenticationProviders, int> _authProviderTabIndexMap = new Dictionary<AuthenticationProviders, int>
        {
            { AuthenticationProviders.RenveFen, 0 }, { AuthenticationProviders.ActiveDirectory, 1 }, { AuthenticationProviders.EntraID, 2 }
        };

        private RenveFenUserSettingsManager _renveFenUserSettingsManager;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Text of the selected auto-open choice; the designer default is "RenveFen Overview".
        /// </summary>
        public string AutoOpenTarget => cbeAutoOpen.EditValue.ToString();

        public Login()
        {
            InitializeComponent();

            // Settings are read in Login_Load and EnableAlternativeLoginButtons and written after
            // each successful sign-in.
            _renveFenUserSettingsManager = RenveFenUserSettingsManager.Instance;
        }

        /// <summary>
        /// Only an empty or null name fails; a name of spaces passes.
        /// </summary>
        private bool ValidateUserName()
        {
            return !string.IsNullOrEmpty(txtUserName.Text);
        }

        private bool ValidatePassword()
        {
            return !string.IsNullOrEmpty(txtPassword.Text);
        }

        /// <summary>
        /// Both fields must be filled; when this fails btnLogin_Click returns without any message.
        /// </summary>
        private bool ValidateForm()
        {
            return ValidateUserName() && ValidatePassword();
        }

        /// <summary>
        /// Raised from base.OnLoad inside the OnLoad override, so it finishes before the provider
        /// tabs are configured.
        /// </summary>
        private void Login_Load(object sender, EventArgs e)
        {
            try
            {
                // A negative AvailableLicenceCount on the "RenveFen User" entry means more users
                // are assigned than licensed; other entries are ignored.
                var results = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicenceDetail");
                foreach (var detail in results.LicenceCounts)
                {
                    if (detail.Name == "RenveFen User" && detail.AvailableLicenceCount < 0)
                    {
                        sliLicenceWarning.Visibility = LayoutVisibility.Always;
                        sliLicenceWarning.Text = "The number of assigned RenveFen users exceeds the number of available licences. You can continue working on existing calculations, but you will " +
                                                 "not be able to create new tax calculations until this issue is resolved. Please contact your User Administrator.";
                    }
                }


                // In Windows mode the name comes from the process identity and the saved name and
                // auto-open choice are not restored.
                if (UseAD)
                {
                    txtUserName.Text = WindowsIdentity.GetCurrent().Name;
                    txtUserName.ReadOnly = true;
                    txtUserName.Properties.AdvancedModeOptions.Label = "Windows User Name";
                    txtPassword.Properties.AdvancedModeOptions.Label = "Windows Password";
                }
                else
                {
                    var lastUsedUserName = _renveFenUserSettingsManager.CurrentSettings.CurrentServerConnection?.LastUsedUserName;
                    var lastSavedValue = _renveFenUserSettingsManager.CurrentSettings.LastLoginAutoOpen;
                    txtUserName.Text = lastUsedUserName;

                    // The auto-open choice is stored as the combo index in text form by
                    // btnLogin_Click, so "1" reselects "CarbonX Manager"; unparsable text leaves
                    // the designer default.
                    if (lastSavedValue != null && int.TryParse(lastSavedValue, out int lastSelectedIndex))
                    {
                        cbeAutoOpen.SelectedIndex = lastSelectedIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error fetching last login name");
            }

            // Runs after the licence-count check and outside its try, so a caller-supplied message
            // replaces the over-allocation text when both apply.
            if (Licence != null)
            {
                if (!string.IsNullOrWhiteSpace(Licence.LicenceWarningMessage) || !string.IsNullOrWhiteSpace(Licence.LicenceErrorMessage))
                {
                    sliLicenceWarning.Visibility = LayoutVisibility.Always;
                    sliLicenceWarning.Text = string.IsNullOrWhiteSpace(Licence.LicenceErrorMessage) ? Licence.LicenceWarningMessage : Licence.LicenceErrorMessage;
                }
            }
        }

        private void Login_Shown(object sender, EventArgs e)
        {
            try
            {
                // Focus goes to the first field still needing input: the password when a name was
                // prefilled.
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
                // Sign-in attempts reset DialogResult to None, so a failed attempt followed by
                // closing the dialog reports Cancel rather than None.
                if (DialogResult == DialogResult.None)
                {
                    DialogResult = DialogResult.Cancel;
                }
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
                {
                    return;
                }

                // Session state is cleared before the server call so a failed attempt never leaves
                // an earlier user logged in.
                DialogResult = DialogResult.None;
                Program.IsLoggedIn = false;
                Program.CurrentUser = null;
                Program.InstanceToken.CurrentUserID = 0;
                Program.InstanceToken.SessionID = string.Empty;
                Program.Roles = new string[] { };

                // Only the encrypted password goes into the request body.
                var encryptedPassword = EncryptionHelper.Encrypt(txtPassword.Text);

                // A failed call throws into the outer catch, leaving the session cleared and the
                // dialog open.
                var user = Utils.ServerPostCall<User>
                (
                    "Access/AuthenticateUser",
                    new Dictionary<string, object>
                    {
                        { "UserName", txtUserName.Text },
                        { "Password", encryptedPassword },
                        { "InstanceID", Program.InstanceToken.InstanceID.ToString() },
                        { "MachineName", Program.InstanceToken.MachineName },
                        { "DBVersion", Program.InstanceToken.DBVersion }
                    }
                );

                Program.IsLoggedIn = true;
                Program.CurrentUser = user;
                Program.InstanceToken.CurrentUserID = user.ID;
                Program.InstanceToken.SessionID = user.SessionID;
                Program.Roles = user.RolesAsArray;

                // Settings are saved in their own try so a save failure is only logged and does
                // not undo the completed login; recording RenveFen as provider reselects tab 0
                // next time.
                try
                {
                    _renveFenUserSettingsManager.CurrentSettings.CurrentServerConnection.LastUsedUserName = txtUserName.Text;
                    _renveFenUserSettingsManager.CurrentSettings.LastLoginAutoOpen = cbeAutoOpen.SelectedIndex.ToString();
                    _renveFenUserSettingsManager.CurrentSettings.LastUsedAuthenticationProvider = AuthenticationProviders.RenveFen.ToString();
                    _renveFenUserSettingsManager.SaveSettings();
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error saving last login name");
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Authorization refusals get a warning and keep the dialog open; everything else
                // goes to the general handler at high severity.
                if (HandleUnauthorizedLogin(ex.Message, AuthenticationProviders.RenveFen))
                {
                    return;
                }

                Program.HandleError(ex, Program.Severity.High);
            }
        }

        private void txtUserName_DoubleClick(object sender, EventArgs e)
        {
            // Unlocks the name field that Login_Load makes read-only in Windows mode.
            txtUserName.ReadOnly = false;
        } 
        
        private void sbFixSamLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the server's response text as it is, then closes with Retry instead of OK,
                // so the caller gets neither a login nor a cancel.
                XtraMessageBox.Show(Utils.ServerGetCall<string>("Access/FixSamLogin"), "Response");

                DialogResult = DialogResult.Retry;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.High);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load first, so Login_Load's licence and user-name setup precedes
            // the tab setup below.
            base.OnLoad(e);

            EnableAlternativeLoginButtons();
        }

        private void EnableAlternativeLoginButtons()
        {
            // Blocks the UI thread until the provider list arrives; on error the list is empty,
            // all three groups are hidden, and the else branch below falls back to tab 0 because
            // Count is 0, not 1.
            var allowedProviders = AsyncExtensions.RunSynchronously(GetAuthenticationProviders);

            lcgRenveFen.Visibility = allowedProviders.Contains(AuthenticationProviders.RenveFen) ? LayoutVisibility.Always : LayoutVisibility.Never;
            lcgActiveDirectory.Visibility = allowedProviders.Contains(AuthenticationProviders.ActiveDirectory) ? LayoutVisibility.Always : LayoutVisibility.Never;
            lcgEntraID.Visibility = allowedProviders.Contains(AuthenticationProviders.EntraID) ? LayoutVisibility.Always : LayoutVisibility.Never;

            // A missing or unparsable saved provider falls back to RenveFen, which is tab 0 in the
            // map.
            if (!Enum.TryParse(_renveFenUserSettingsManager.CurrentSettings.LastUsedAuthenticationProvider, out AuthenticationProviders lastAuthProvider))
            {
                lastAuthProvider = AuthenticationProviders.RenveFen;
            }

            if (allowedProviders.Count == 1)
            {
                // With a single provider its page is the only one left, so the tab headers are
                // hidden rather than selected.
                tabbedControlGroup1.ShowTabHeader = DefaultBoolean.False;
            }
            else
            {
                // Original positions of the hidden providers, highest first, so First() below is
                // the highest hidden position.
                var missingIndexes = _authProviderTabIndexMap
                    .Where(x => !allowedProviders.Contains(x.Key))
                    .Select(x => x.Value)
                    .OrderByDescending(x => x)
                    .ToList();

                // Each allowed provider's index is shifted down by the number of hidden tabs only
                // when it lies above the highest hidden one. Example: with ActiveDirectory (1)
                // hidden, missingIndexes is [1], so RenveFen stays 0 and EntraId becomes 2 - 1 = 1.
                // With RenveFen (0) and EntraId (2) hidden, missingIndexes is [2, 0] and
                // ActiveDirectory keeps 1, because 1 is not above 2.
                var indexMap = _authProviderTabIndexMap
                    .Where(x => allowedProviders.Contains(x.Key))
                    .Select(x => new
                    {
                        Provider = x.Key,
                        Value = missingIndexes.Any() && x.Value > missingIndexes.First() ? x.Value - missingIndexes.Count : x.Value
                    })
                    .Where(x => x.Value >= 0)
                    .ToDictionary(x => x.Provider, x => x.Value);

                // Falls back to the first tab when two providers would share a position, or when
                // the saved provider is hidden or absent from the map.
                if (indexMap.GroupBy(x => x.Value).Any(g => g.Count() > 1) || !indexMap.TryGetValue(lastAuthProvider, out int tabIndex) ||
                    !allowedProviders.Contains(lastAuthProvider))
                {
                    tabbedControlGroup1.SelectedTabPageIndex = 0;
                }
                else
                {
                    tabbedControlGroup1.SelectedTabPageIndex = tabIndex;
                }
            }
        }

        private async Task<List<AuthenticationProviders>> GetAuthenticationProviders()
        {
            // Failures are reported through Program.HandleError and yield an empty list instead of
            // throwing to the caller.
            try
            {
                return await _restClient.GetAsync<List<AuthenticationProviders>>("AuthenticationProviders/ActiveAuthenticationProviders",
                    headers: _restClient.NewRenveFenRequestHeaders());
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.High);

                return new List<AuthenticationProviders>();
            }
        }


        /// <summary>
        /// Async void handler wired to btnEntraIDLogin, so every exception must be caught here; the
        /// same header set is passed both to the Microsoft sign-in and to the server call.
        /// </summary>
        private async void LoginEntraID(object sender, EventArgs e)
        {
            try
            {
                ClearLoginDetail();

                var requestHeaders = _restClient.NewRenveFenRequestHeaders(AuthenticationProviders.EntraID);
                var accessToken = await _thirdPartyAuthService.TryAuthenticateUserWithMicrosoft(requestHeaders);

                // An empty token returns quietly, leaving the session cleared and the dialog open.
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    return;
                }

                var user = await _restClient.GetAsync<User>("Access/AuthenticateUserNew", requestHeaders, accessToken);

                // Only set in memory here; SetLoginDataAndSaveLoginName persists it through
                // SaveSettings.
                _renveFenUserSettingsManager.CurrentSettings.LastUsedAuthenticationProvider = AuthenticationProviders.EntraID.ToString();
                SetLoginDataAndSaveLoginName(user);
            }
            catch (Exception ex)
            {
                HandleExternalAuthenticationLoginException(ex.Message, AuthenticationProviders.EntraID);
            }
        }

        /// <summary>
        /// Async void handler wired to btnActiveDirectoryLogin; no user name or password is sent,
        /// only the Active Directory request headers.
        /// </summary>
        private async void LoginActiveDirectory(object sender, EventArgs e)
        {
            try
            {
                ClearLoginDetail();

                var contextType = ContextType.Domain;
                using var context = new PrincipalContext(contextType);

                // Checks that the current Windows identity is authenticated before contacting the
                // server.
                if (!WindowsIdentity.GetCurrent().IsAuthenticated)
                {
                    MessageBox.Show("Authentication failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var user = await _restClient.GetAsync<User>("Access/AuthenticateUserNew",
                    headers: _restClient.NewRenveFenRequestHeaders(AuthenticationProviders.ActiveDirectory));

                _renveFenUserSettingsManager.CurrentSettings.LastUsedAuthenticationProvider = AuthenticationProviders.ActiveDirectory.ToString();
                SetLoginDataAndSaveLoginName(user);
            }
            catch (Exception ex)
            {
                HandleExternalAuthenticationLoginException(ex.Message, AuthenticationProviders.ActiveDirectory);
            }
        }

        /// <summary>
        /// Any error that is not an authorization refusal is reported as a missing linked account,
        /// whatever its actual cause.
        /// </summary>
        private void HandleExternalAuthenticationLoginException(string exceptionMessage, AuthenticationProviders authProvider)
        {
            if (HandleUnauthorizedLogin(exceptionMessage, authProvider))
            {
                return;
            }

            MessageBox.Show($"Unable to login, no account linked to this {authProvider.GetEnumDescription()}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Case-insensitive substring test on the exception message; returns true only when it has
        /// shown the warning.
        /// </summary>
        private static bool HandleUnauthorizedLogin(string exceptionMessage, AuthenticationProviders authProvider)
        {
            if (exceptionMessage.ToLower().Contains("unauthorized"))
            {
                MessageBox.Show($"{authProvider.GetEnumDescription()} authentication is not allowed for this user", "Not Allowed", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared success path of the external providers; it stores the user name returned by the
        /// server and, unlike btnLogin_Click, does not save the auto-open choice.
        /// </summary>
        private void SetLoginDataAndSaveLoginName(User user)
        {
            Program.IsLoggedIn = true;
            Program.CurrentUser = user;
            Program.InstanceToken.CurrentUserID = user.ID;
            Program.InstanceToken.SessionID = user.SessionID;
            Program.Roles = user.RolesAsArray;

            try
            {
                _renveFenUserSettingsManager.CurrentSettings.CurrentServerConnection.LastUsedUserName = user.UserName;
                _renveFenUserSettingsManager.SaveSettings();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error saving last login name");
            }

            // Reached only after the session state is filled, so the caller sees OK only with a
            // populated Program.CurrentUser.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Same reset as at the start of btnLogin_Click; it also sets DialogResult to None so
        /// Login_FormClosing turns a later close into Cancel.
        /// </summary>
        private void ClearLoginDetail()
        {
            DialogResult = DialogResult.None;
            Program.IsLoggedIn = false;
            Program.CurrentUser = null;
            Program.InstanceToken.CurrentUserID = 0;
            Program.InstanceToken.SessionID = string.Empty;
            Program.Roles = new string[] { };
        } 

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Login));
            this.lcMain = new DevExpress.XtraLayout.LayoutControl();
            this.cbeAutoOpen = new DevExpress.XtraEditors.ComboBoxEdit();
            this.peRenveFen = new DevExpress.XtraEditors.PictureEdit();
            this.sbFixSamLogin = new DevExpress.XtraEditors.SimpleButton();
            this.btnEntraIDLogin = new DevExpress.XtraEditors.SimpleButton();
            this.pictureEdit2 = new DevExpress.XtraEditors.PictureEdit();
            this.btnActiveDirectoryLogin = new DevExpress.XtraEditors.SimpleButton();
            this.btnLogin = new DevExpress.XtraEditors.SimpleButton();
            this.txtUserName = new DevExpress.XtraEditors.TextEdit();
            this.txtPassword = new DevExpress.XtraEditors.TextEdit();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.lcgMain = new DevExpress.XtraLayout.LayoutControlGroup();
            this.sliLicenceWarning = new DevExpress.XtraLayout.SimpleLabelItem();
            this.lciAutoOpen = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcRenveFen = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciFixSam = new DevExpress.XtraLayout.LayoutControlItem();
            this.tabbedControlGroup1 = new DevExpress.XtraLayout.TabbedControlGroup();
            this.lcgEntraID = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciEntraId = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcgRenveFen = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcUserName = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcPassword = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciSignIn = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcgActiveDirectory = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciActiveDirectory = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.lcMain)).BeginInit();
            this.lcMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbeAutoOpen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peRenveFen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliLicenceWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciAutoOpen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcRenveFen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFixSam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgEntraID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEntraId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgRenveFen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSignIn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgActiveDirectory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciActiveDirectory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // lcMain
            // 
            this.lcMain.AllowCustomization = false;
            this.lcMain.AutoSize = true;
            this.lcMain.Controls.Add(this.cbeAutoOpen);
            this.lcMain.Controls.Add(this.peRenveFen);
            this.lcMain.Controls.Add(this.sbFixSamLogin);
            this.lcMain.Controls.Add(this.btnEntraIDLogin);
            this.lcMain.Controls.Add(this.pictureEdit2);
            this.lcMain.Controls.Add(this.btnActiveDirectoryLogin);
            this.lcMain.Controls.Add(this.btnLogin);
            this.lcMain.Controls.Add(this.txtUserName);
            this.lcMain.Controls.Add(this.txtPassword);
            this.lcMain.Controls.Add(this.pictureEdit1);
            this.lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcMain.Location = new System.Drawing.Point(0, 0);
            this.lcMain.MinimumSize = new System.Drawing.Size(320, 248);
            this.lcMain.Name = "lcMain";
            this.lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(715, 278, 650, 400);
            this.lcMain.Padding = new System.Windows.Forms.Padding(10, 10, 10, 10);
            this.lcMain.Root = this.lcgMain;
            this.lcMain.Size = new System.Drawing.Size(320, 570);
            this.lcMain.TabIndex = 0;
            this.lcMain.Text = "layoutControl1";
            // 
            // cbeAutoOpen
            // 
            this.cbeAutoOpen.EditValue = "RenveFen Overview";
            this.cbeAutoOpen.Location = new System.Drawing.Point(122, 257);
            this.cbeAutoOpen.MinimumSize = new System.Drawing.Size(100, 0);
            this.cbeAutoOpen.Name = "cbeAutoOpen";
            this.cbeAutoOpen.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeAutoOpen.Properties.Items.AddRange(new object[] {
            "RenveFen Overview",
            "CarbonX Manager",
            "Nothing"});
            this.cbeAutoOpen.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeAutoOpen.Size = new System.Drawing.Size(190, 20);
            this.cbeAutoOpen.StyleController = this.lcMain;
            this.cbeAutoOpen.TabIndex = 8;
            // 
            // peRenveFen
            // 
            this.peRenveFen.CausesValidation = false;
            this.peRenveFen.Cursor = System.Windows.Forms.Cursors.Default;
            this.peRenveFen.EditValue = resources.GetObject("peRenveFen.EditValue");
            this.peRenveFen.Location = new System.Drawing.Point(8, 8);
            this.peRenveFen.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.peRenveFen.Name = "peRenveFen";
            this.peRenveFen.Properties.AllowFocused = false;
            this.peRenveFen.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this.peRenveFen.Properties.Appearance.Options.UseBackColor = true;
            this.peRenveFen.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peRenveFen.Properties.OptionsMask.Size = new System.Drawing.Size(30, 20);
            this.peRenveFen.Properties.ReadOnly = true;
            this.peRenveFen.Properties.ShowEditMenuItem = DevExpress.Utils.DefaultBoolean.False;
            this.peRenveFen.Properties.ShowMenu = false;
            this.peRenveFen.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
            this.peRenveFen.Properties.ZoomPercent = 1D;
            this.peRenveFen.Size = new System.Drawing.Size(304, 230);
            this.peRenveFen.StyleController = this.lcMain;
            this.peRenveFen.TabIndex = 4;
            // 
            // sbFixSamLogin
            // 
            this.sbFixSamLogin.Location = new System.Drawing.Point(8, 457);
            this.sbFixSamLogin.Name = "sbFixSamLogin";
            this.sbFixSamLogin.Size = new System.Drawing.Size(304, 22);
            this.sbFixSamLogin.StyleController = this.lcMain;
            this.sbFixSamLogin.TabIndex = 9;
            this.sbFixSamLogin.Text = "Try Fix Sam Login";
            this.sbFixSamLogin.Click += new System.EventHandler(this.sbFixSamLogin_Click);
            // 
            // btnEntraIDLogin
            // 
            this.btnEntraIDLogin.Appearance.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold);
            this.btnEntraIDLogin.Appearance.Options.UseFont = true;
            this.btnEntraIDLogin.Location = new System.Drawing.Point(16, 407);
            this.btnEntraIDLogin.MinimumSize = new System.Drawing.Size(100, 31);
            this.btnEntraIDLogin.Name = "btnEntraIDLogin";
            this.btnEntraIDLogin.Size = new System.Drawing.Size(288, 31);
            this.btnEntraIDLogin.StyleController = this.lcMain;
            this.btnEntraIDLogin.TabIndex = 11;
            this.btnEntraIDLogin.Text = "&Sign In";
            this.btnEntraIDLogin.Click += this.LoginEntraID;
            // 
            // pictureEdit2
            // 
            this.pictureEdit2.EditValue = global::RenveFen.Client.Properties.Resources.Entra_Id_Banner;
            this.pictureEdit2.Location = new System.Drawing.Point(16, 323);
            this.pictureEdit2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pictureEdit2.MinimumSize = new System.Drawing.Size(273, 71);
            this.pictureEdit2.Name = "pictureEdit2";
            this.pictureEdit2.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit2.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit2.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Disabled;
            this.pictureEdit2.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
            this.pictureEdit2.Properties.SvgImageSize = new System.Drawing.Size(200, 35);
            this.pictureEdit2.Size = new System.Drawing.Size(288, 82);
            this.pictureEdit2.StyleController = this.lcMain;
            this.pictureEdit2.TabIndex = 15;
            // 
            // btnActiveDirectoryLogin
            // 
            this.btnActiveDirectoryLogin.Appearance.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold);
            this.btnActiveDirectoryLogin.Appearance.Options.UseFont = true;
            this.btnActiveDirectoryLogin.Location = new System.Drawing.Point(16, 407);
            this.btnActiveDirectoryLogin.MinimumSize = new System.Drawing.Size(100, 31);
            this.btnActiveDirectoryLogin.Name = "btnActiveDirectoryLogin";
            this.btnActiveDirectoryLogin.Size = new System.Drawing.Size(288, 31);
            this.btnActiveDirectoryLogin.StyleController = this.lcMain;
            this.btnActiveDirectoryLogin.TabIndex = 10;
            this.btnActiveDirectoryLogin.Text = "&Sign In";
            this.btnActiveDirectoryLogin.Visible = false;
            this.btnActiveDirectoryLogin.Click += this.LoginActiveDirectory;
            // 
            // btnLogin
            // 
            this.btnLogin.Appearance.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold);
            this.btnLogin.Appearance.Options.UseFont = true;
            this.btnLogin.Location = new System.Drawing.Point(16, 407);
            this.btnLogin.MinimumSize = new System.Drawing.Size(100, 31);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(288, 31);
            this.btnLogin.StyleController = this.lcMain;
            this.btnLogin.TabIndex = 7;
            this.btnLogin.Text = "&Sign In";
            this.btnLogin.Visible = false;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(19, 326);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Properties.AdvancedModeOptions.Label = "User Name";
            this.txtUserName.Properties.UseAdvancedMode = DevExpress.Utils.DefaultBoolean.True;
            this.txtUserName.Size = new System.Drawing.Size(282, 34);
            this.txtUserName.StyleController = this.lcMain;
            this.txtUserName.TabIndex = 5;
            this.txtUserName.Visible = false;
            this.txtUserName.DoubleClick += new System.EventHandler(this.txtUserName_DoubleClick);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(19, 368);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Properties.AdvancedModeOptions.Label = "Password";
            this.txtPassword.Properties.UseAdvancedMode = DevExpress.Utils.DefaultBoolean.True;
            this.txtPassword.Properties.UseSystemPasswordChar = true;
            this.txtPassword.Size = new System.Drawing.Size(282, 34);
            this.txtPassword.StyleController = this.lcMain;
            this.txtPassword.TabIndex = 6;
            this.txtPassword.Visible = false;
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.EditValue = global::RenveFen.Client.Properties.Resources.ActiveDirectory;
            this.pictureEdit1.Location = new System.Drawing.Point(16, 323);
            this.pictureEdit1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pictureEdit1.MinimumSize = new System.Drawing.Size(273, 71);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Disabled;
            this.pictureEdit1.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
            this.pictureEdit1.Properties.SvgImageSize = new System.Drawing.Size(200, 35);
            this.pictureEdit1.Size = new System.Drawing.Size(288, 82);
            this.pictureEdit1.StyleController = this.lcMain;
            this.pictureEdit1.TabIndex = 14;
            this.pictureEdit1.Visible = false;
            // 
            // lcgMain
            // 
            this.lcgMain.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.lcgMain.GroupBordersVisible = false;
            this.lcgMain.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.sliLicenceWarning,
            this.lciAutoOpen,
            this.lcRenveFen,
            this.lciFixSam,
            this.tabbedControlGroup1});
            this.lcgMain.Name = "Root";
            this.lcgMain.Size = new System.Drawing.Size(320, 570);
            this.lcgMain.TextVisible = false;
            // 
            // sliLicenceWarning
            // 
            this.sliLicenceWarning.AppearanceItemCaption.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.sliLicenceWarning.AppearanceItemCaption.Options.UseFont = true;
            this.sliLicenceWarning.AppearanceItemCaption.Options.UseTextOptions = true;
            this.sliLicenceWarning.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.sliLicenceWarning.AppearanceItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.sliLicenceWarning.Location = new System.Drawing.Point(0, 483);
            this.sliLicenceWarning.MaxSize = new System.Drawing.Size(0, 75);
            this.sliLicenceWarning.MinSize = new System.Drawing.Size(1, 75);
            this.sliLicenceWarning.Name = "sliLicenceWarning";
            this.sliLicenceWarning.Size = new System.Drawing.Size(306, 75);
            this.sliLicenceWarning.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.sliLicenceWarning.Text = "The current licence has expired! The licence is now in the renewal grace period ({0} day(s) remaining), and if not updated, will not allow logins after {0}.";
            this.sliLicenceWarning.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.sliLicenceWarning.TextSize = new System.Drawing.Size(75, 30);
            this.sliLicenceWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lciAutoOpen
            // 
            this.lciAutoOpen.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lciAutoOpen.Control = this.cbeAutoOpen;
            this.lciAutoOpen.Location = new System.Drawing.Point(0, 241);
            this.lciAutoOpen.Name = "lciAutoOpen";
            this.lciAutoOpen.Size = new System.Drawing.Size(306, 40);
            this.lciAutoOpen.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 9, 9);
            this.lciAutoOpen.Text = "On login, auto open:";
            this.lciAutoOpen.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.lciAutoOpen.TextSize = new System.Drawing.Size(109, 13);
            this.lciAutoOpen.TextToControlDistance = 5;
            this.lciAutoOpen.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lcRenveFen
            // 
            this.lcRenveFen.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lcRenveFen.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lcRenveFen.Control = this.peRenveFen;
            this.lcRenveFen.Location = new System.Drawing.Point(0, 0);
            this.lcRenveFen.MaxSize = new System.Drawing.Size(0, 241);
            this.lcRenveFen.MinSize = new System.Drawing.Size(24, 241);
            this.lcRenveFen.Name = "lcRenveFen";
            this.lcRenveFen.Padding = new DevExpress.XtraLayout.Utils.Padding(1, 1, 2, 9);
            this.lcRenveFen.Size = new System.Drawing.Size(306, 241);
            this.lcRenveFen.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lcRenveFen.TextVisible = false;
            // 
            // lciFixSam
            // 
            this.lciFixSam.Control = this.sbFixSamLogin;
            this.lciFixSam.Location = new System.Drawing.Point(0, 441);
            this.lciFixSam.Name = "lciFixSam";
            this.lciFixSam.Size = new System.Drawing.Size(306, 42);
            this.lciFixSam.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 9, 9);
            this.lciFixSam.TextVisible = false;
            this.lciFixSam.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // tabbedControlGroup1
            // 
            this.tabbedControlGroup1.Location = new System.Drawing.Point(0, 281);
            this.tabbedControlGroup1.Name = "tabbedControlGroup1";
            this.tabbedControlGroup1.SelectedTabPage = this.lcgActiveDirectory;
            this.tabbedControlGroup1.Size = new System.Drawing.Size(306, 160);
            this.tabbedControlGroup1.TabPages.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgRenveFen,
            this.lcgActiveDirectory,
            this.lcgEntraID});
            // 
            // lcgEntraID
            // 
            this.lcgEntraID.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciEntraId,
            this.layoutControlItem2});
            this.lcgEntraID.Location = new System.Drawing.Point(0, 0);
            this.lcgEntraID.Name = "lcgEntraID";
            this.lcgEntraID.Size = new System.Drawing.Size(290, 117);
            this.lcgEntraID.Text = "Entra ID";
            // 
            // lciEntraId
            // 
            this.lciEntraId.ContentVertAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.lciEntraId.Control = this.btnEntraIDLogin;
            this.lciEntraId.ImageOptions.SvgImageSize = new System.Drawing.Size(276, 115);
            this.lciEntraId.Location = new System.Drawing.Point(0, 84);
            this.lciEntraId.Name = "lciEntraId";
            this.lciEntraId.Size = new System.Drawing.Size(290, 33);
            this.lciEntraId.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.pictureEdit2;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(290, 84);
            this.layoutControlItem2.TextVisible = false;
            // 
            // lcgRenveFen
            // 
            this.lcgRenveFen.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcUserName,
            this.lcPassword,
            this.lciSignIn});
            this.lcgRenveFen.Location = new System.Drawing.Point(0, 0);
            this.lcgRenveFen.Name = "lcgRenveFen";
            this.lcgRenveFen.Size = new System.Drawing.Size(290, 117);
            this.lcgRenveFen.Text = "RenveFen";
            // 
            // lcUserName
            // 
            this.lcUserName.Control = this.txtUserName;
            this.lcUserName.Location = new System.Drawing.Point(0, 0);
            this.lcUserName.Name = "lcUserName";
            this.lcUserName.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 4, 4, 4);
            this.lcUserName.Size = new System.Drawing.Size(290, 42);
            this.lcUserName.Text = "User Name:";
            this.lcUserName.TextLocation = DevExpress.Utils.Locations.Top;
            this.lcUserName.TextVisible = false;
            // 
            // lcPassword
            // 
            this.lcPassword.Control = this.txtPassword;
            this.lcPassword.Location = new System.Drawing.Point(0, 42);
            this.lcPassword.Name = "lcPassword";
            this.lcPassword.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 4, 4, 4);
            this.lcPassword.Size = new System.Drawing.Size(290, 42);
            this.lcPassword.Text = "Password:";
            this.lcPassword.TextLocation = DevExpress.Utils.Locations.Top;
            this.lcPassword.TextVisible = false;
            // 
            // lciSignIn
            // 
            this.lciSignIn.Control = this.btnLogin;
            this.lciSignIn.Location = new System.Drawing.Point(0, 84);
            this.lciSignIn.Name = "lciSignIn";
            this.lciSignIn.Size = new System.Drawing.Size(290, 33);
            this.lciSignIn.TextVisible = false;
            // 
            // lcgActiveDirectory
            // 
            this.lcgActiveDirectory.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciActiveDirectory,
            this.layoutControlItem1});
            this.lcgActiveDirectory.Location = new System.Drawing.Point(0, 0);
            this.lcgActiveDirectory.Name = "lcgActiveDirectory";
            this.lcgActiveDirectory.Size = new System.Drawing.Size(290, 117);
            this.lcgActiveDirectory.Text = "Active Directory";
            // 
            // lciActiveDirectory
            // 
            this.lciActiveDirectory.ContentVertAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.lciActiveDirectory.Control = this.btnActiveDirectoryLogin;
            this.lciActiveDirectory.Location = new System.Drawing.Point(0, 84);
            this.lciActiveDirectory.Name = "lciActiveDirectory";
            this.lciActiveDirectory.Size = new System.Drawing.Size(290, 33);
            this.lciActiveDirectory.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.pictureEdit1;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(290, 84);
            this.layoutControlItem1.TextVisible = false;
            // 
            // Login
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(361, 500);
            this.Controls.Add(this.lcMain);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("Login.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Login";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Login_FormClosing);
            this.Load += new System.EventHandler(this.Login_Load);
            this.Shown += new System.EventHandler(this.Login_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.lcMain)).EndInit();
            this.lcMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbeAutoOpen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peRenveFen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliLicenceWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciAutoOpen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcRenveFen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciFixSam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgEntraID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEntraId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgRenveFen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSignIn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgActiveDirectory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciActiveDirectory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl lcMain;
        private DevExpress.XtraLayout.LayoutControlGroup lcgMain;
        private DevExpress.XtraEditors.PictureEdit peRenveFen;
        private DevExpress.XtraEditors.TextEdit txtUserName;
        private DevExpress.XtraEditors.TextEdit txtPassword;
        private DevExpress.XtraLayout.LayoutControlItem lcRenveFen;
        /// <summary>
        /// Item order defines the index saved in LastLoginAutoOpen; reordering the items changes
        /// what saved values reselect.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit cbeAutoOpen;
        private DevExpress.XtraLayout.LayoutControlItem lciAutoOpen;
        private DevExpress.XtraEditors.SimpleButton sbFixSamLogin;
        private DevExpress.XtraLayout.LayoutControlItem lciFixSam;
        /// <summary>
        /// Hidden by the designer; Login_Load makes it visible and replaces its placeholder text.
        /// </summary>
        private DevExpress.XtraLayout.SimpleLabelItem sliLicenceWarning;
        private DevExpress.XtraEditors.SimpleButton btnActiveDirectoryLogin;
        private DevExpress.XtraEditors.SimpleButton btnEntraIDLogin;
        private DevExpress.XtraLayout.LayoutControlItem lciEntraId;
        private DevExpress.XtraLayout.LayoutControlItem lciActiveDirectory;
        /// <summary>
        /// The form's AcceptButton, so pressing Enter runs btnLogin_Click.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton btnLogin;
        /// <summary>
        /// Page order RenveFen, Active Directory, Entra ID must stay aligned with
        /// _authProviderTabIndexMap for tab restore to select the right page.
        /// </summary>
        private TabbedControlGroup tabbedControlGroup1;
        private LayoutControlGroup lcgActiveDirectory;
        private LayoutControlGroup lcgRenveFen;
        private LayoutControlItem lcUserName;
        private LayoutControlItem lcPassword;
        private LayoutControlItem lciSignIn;
        private LayoutControlGroup lcgEntraID;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.PictureEdit pictureEdit2;
        private LayoutControlItem layoutControlItem2;
    }
}
