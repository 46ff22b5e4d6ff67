using DevExpress.XtraEditors;
using DevExpress.XtraLayout;

namespace RenveFen.Forms.Dialogs
{
	partial class Login
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Login));
			this.btnLogin = new DevExpress.XtraEditors.SimpleButton();
			this.lcMain = new DevExpress.XtraLayout.LayoutControl();
			this.cbeAutoOpen = new DevExpress.XtraEditors.ComboBoxEdit();
			this.peRenveFen = new DevExpress.XtraEditors.PictureEdit();
			this.txtUserName = new DevExpress.XtraEditors.TextEdit();
			this.txtPassword = new DevExpress.XtraEditors.TextEdit();
			this.sbFixDanaLogin = new DevExpress.XtraEditors.SimpleButton();
			this.lcgMain = new DevExpress.XtraLayout.LayoutControlGroup();
			this.lcUserName = new DevExpress.XtraLayout.LayoutControlItem();
			this.lcPassword = new DevExpress.XtraLayout.LayoutControlItem();
			this.sliLicenceWarning = new DevExpress.XtraLayout.SimpleLabelItem();
			this.lciAutoOpen = new DevExpress.XtraLayout.LayoutControlItem();
			this.lcRenveFen = new DevExpress.XtraLayout.LayoutControlItem();
			this.lcSignIn = new DevExpress.XtraLayout.LayoutControlItem();
			this.lciFixDana = new DevExpress.XtraLayout.LayoutControlItem();
			((System.ComponentModel.ISupportInitialize)(this.lcMain)).BeginInit();
			this.lcMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbeAutoOpen.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.peRenveFen.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcgMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcUserName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcPassword)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sliLicenceWarning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lciAutoOpen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcRenveFen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcSignIn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lciFixDana)).BeginInit();
			this.SuspendLayout();
			// 
			// btnLogin
			// 
			this.btnLogin.Appearance.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold);
			this.btnLogin.Appearance.Options.UseFont = true;
			this.btnLogin.Location = new System.Drawing.Point(12, 581);
			this.btnLogin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnLogin.MinimumSize = new System.Drawing.Size(150, 50);
			this.btnLogin.Name = "btnLogin";
			this.btnLogin.Size = new System.Drawing.Size(456, 50);
			this.btnLogin.StyleController = this.lcMain;
			this.btnLogin.TabIndex = 7;
			this.btnLogin.Text = "&Sign In";
			this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
			// 
			// lcMain
			// 
			this.lcMain.AllowCustomization = false;
			this.lcMain.AutoSize = true;
			this.lcMain.Controls.Add(this.cbeAutoOpen);
			this.lcMain.Controls.Add(this.peRenveFen);
			this.lcMain.Controls.Add(this.txtUserName);
			this.lcMain.Controls.Add(this.txtPassword);
			this.lcMain.Controls.Add(this.btnLogin);
			this.lcMain.Controls.Add(this.sbFixDanaLogin);
			this.lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lcMain.Location = new System.Drawing.Point(0, 0);
			this.lcMain.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.lcMain.MinimumSize = new System.Drawing.Size(480, 400);
			this.lcMain.Name = "lcMain";
			this.lcMain.Padding = new System.Windows.Forms.Padding(15, 16, 15, 16);
			this.lcMain.Root = this.lcgMain;
			this.lcMain.Size = new System.Drawing.Size(480, 643);
			this.lcMain.TabIndex = 0;
			this.lcMain.Text = "layoutControl1";
			// 
			// cbeAutoOpen
			// 
			this.cbeAutoOpen.EditValue = "RenveFen Overview";
			this.cbeAutoOpen.Location = new System.Drawing.Point(157, 539);
			this.cbeAutoOpen.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cbeAutoOpen.MinimumSize = new System.Drawing.Size(150, 0);
			this.cbeAutoOpen.Name = "cbeAutoOpen";
			this.cbeAutoOpen.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbeAutoOpen.Properties.Items.AddRange(new object[] {
            "RenveFen Overview",
            "CarbonX Manager",
            "Nothing"});
			this.cbeAutoOpen.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbeAutoOpen.Size = new System.Drawing.Size(311, 28);
			this.cbeAutoOpen.StyleController = this.lcMain;
			this.cbeAutoOpen.TabIndex = 8;
			this.cbeAutoOpen.Visible = false;
			// 
			// peRenveFen
			// 
			this.peRenveFen.CausesValidation = false;
			this.peRenveFen.Cursor = System.Windows.Forms.Cursors.Default;
			this.peRenveFen.EditValue = ((object)(resources.GetObject("peRenveFen.EditValue")));
			this.peRenveFen.Location = new System.Drawing.Point(12, 12);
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
			this.peRenveFen.Size = new System.Drawing.Size(456, 248);
			this.peRenveFen.StyleController = this.lcMain;
			this.peRenveFen.TabIndex = 4;
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(15, 275);
			this.txtUserName.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Properties.AdvancedModeOptions.Label = "User Name";
			this.txtUserName.Properties.UseAdvancedMode = DevExpress.Utils.DefaultBoolean.True;
			this.txtUserName.Size = new System.Drawing.Size(450, 50);
			this.txtUserName.StyleController = this.lcMain;
			this.txtUserName.TabIndex = 5;
			this.txtUserName.DoubleClick += new System.EventHandler(this.txtUserName_DoubleClick);
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(15, 335);
			this.txtPassword.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Properties.AdvancedModeOptions.Label = "Password";
			this.txtPassword.Properties.UseAdvancedMode = DevExpress.Utils.DefaultBoolean.True;
			this.txtPassword.Properties.UseSystemPasswordChar = true;
			this.txtPassword.Size = new System.Drawing.Size(450, 50);
			this.txtPassword.StyleController = this.lcMain;
			this.txtPassword.TabIndex = 6;
			// 
			// sbFixDanaLogin
			// 
			this.sbFixDanaLogin.Location = new System.Drawing.Point(12, 483);
			this.sbFixDanaLogin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.sbFixDanaLogin.Name = "sbFixDanaLogin";
			this.sbFixDanaLogin.Size = new System.Drawing.Size(456, 32);
			this.sbFixDanaLogin.StyleController = this.lcMain;
			this.sbFixDanaLogin.TabIndex = 9;
			this.sbFixDanaLogin.Text = "Try Fix Dana Login";
			this.sbFixDanaLogin.Visible = false;
			this.sbFixDanaLogin.Click += new System.EventHandler(this.sbFixDanaLogin_Click);
			// 
			// lcgMain
			// 
			this.lcgMain.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.lcgMain.GroupBordersVisible = false;
			this.lcgMain.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcUserName,
            this.lcPassword,
            this.sliLicenceWarning,
            this.lciAutoOpen,
            this.lcRenveFen,
            this.lcSignIn,
            this.lciFixDana});
			this.lcgMain.Name = "lcgMain";
			this.lcgMain.Size = new System.Drawing.Size(480, 643);
			this.lcgMain.TextVisible = false;
			// 
			// lcUserName
			// 
			this.lcUserName.Control = this.txtUserName;
			this.lcUserName.Location = new System.Drawing.Point(0, 260);
			this.lcUserName.Name = "lcUserName";
			this.lcUserName.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
			this.lcUserName.Size = new System.Drawing.Size(460, 60);
			this.lcUserName.Text = "User Name:";
			this.lcUserName.TextLocation = DevExpress.Utils.Locations.Top;
			this.lcUserName.TextSize = new System.Drawing.Size(0, 0);
			this.lcUserName.TextVisible = false;
			// 
			// lcPassword
			// 
			this.lcPassword.Control = this.txtPassword;
			this.lcPassword.Location = new System.Drawing.Point(0, 320);
			this.lcPassword.Name = "lcPassword";
			this.lcPassword.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
			this.lcPassword.Size = new System.Drawing.Size(460, 60);
			this.lcPassword.Text = "Password:";
			this.lcPassword.TextLocation = DevExpress.Utils.Locations.Top;
			this.lcPassword.TextSize = new System.Drawing.Size(0, 0);
			this.lcPassword.TextVisible = false;
			// 
			// sliLicenceWarning
			// 
			this.sliLicenceWarning.AllowHotTrack = false;
			this.sliLicenceWarning.AppearanceItemCaption.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
			this.sliLicenceWarning.AppearanceItemCaption.Options.UseFont = true;
			this.sliLicenceWarning.AppearanceItemCaption.Options.UseTextOptions = true;
			this.sliLicenceWarning.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sliLicenceWarning.AppearanceItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.sliLicenceWarning.Location = new System.Drawing.Point(0, 380);
			this.sliLicenceWarning.MaxSize = new System.Drawing.Size(0, 81);
			this.sliLicenceWarning.MinSize = new System.Drawing.Size(1, 81);
			this.sliLicenceWarning.Name = "sliLicenceWarning";
			this.sliLicenceWarning.Size = new System.Drawing.Size(460, 81);
			this.sliLicenceWarning.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.sliLicenceWarning.Text = "The current licence has expired! The licence is now in the renewal grace period (" +
    "{0} day(s) remaining), and if not updated, will not allow logins after {0}.";
			this.sliLicenceWarning.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
			this.sliLicenceWarning.TextSize = new System.Drawing.Size(75, 32);
			this.sliLicenceWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
			// 
			// lciAutoOpen
			// 
			this.lciAutoOpen.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lciAutoOpen.Control = this.cbeAutoOpen;
			this.lciAutoOpen.Location = new System.Drawing.Point(0, 517);
			this.lciAutoOpen.Name = "lciAutoOpen";
			this.lciAutoOpen.Size = new System.Drawing.Size(460, 52);
			this.lciAutoOpen.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 10, 10);
			this.lciAutoOpen.Text = "On login, auto open:";
			this.lciAutoOpen.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.lciAutoOpen.TextSize = new System.Drawing.Size(140, 21);
			this.lciAutoOpen.TextToControlDistance = 5;
			this.lciAutoOpen.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
			// 
			// lcRenveFen
			// 
			this.lcRenveFen.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lcRenveFen.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lcRenveFen.Control = this.peRenveFen;
			this.lcRenveFen.Location = new System.Drawing.Point(0, 0);
			this.lcRenveFen.MaxSize = new System.Drawing.Size(0, 260);
			this.lcRenveFen.MinSize = new System.Drawing.Size(24, 260);
			this.lcRenveFen.Name = "lcRenveFen";
			this.lcRenveFen.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 10);
			this.lcRenveFen.Size = new System.Drawing.Size(460, 260);
			this.lcRenveFen.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lcRenveFen.TextSize = new System.Drawing.Size(0, 0);
			this.lcRenveFen.TextVisible = false;
			// 
			// lcSignIn
			// 
			this.lcSignIn.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lcSignIn.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lcSignIn.Control = this.btnLogin;
			this.lcSignIn.Location = new System.Drawing.Point(0, 569);
			this.lcSignIn.Name = "lcSignIn";
			this.lcSignIn.Size = new System.Drawing.Size(460, 54);
			this.lcSignIn.TextSize = new System.Drawing.Size(0, 0);
			this.lcSignIn.TextVisible = false;
			// 
			// lciFixDana
			// 
			this.lciFixDana.Control = this.sbFixDanaLogin;
			this.lciFixDana.Location = new System.Drawing.Point(0, 461);
			this.lciFixDana.Name = "lciFixDana";
			this.lciFixDana.Size = new System.Drawing.Size(460, 56);
			this.lciFixDana.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 10, 10);
			this.lciFixDana.TextSize = new System.Drawing.Size(0, 0);
			this.lciFixDana.TextVisible = false;
			this.lciFixDana.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
			// 
			// Login
			// 
			this.AcceptButton = this.btnLogin;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(480, 642);
			this.Controls.Add(this.lcMain);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("Login.IconOptions.Icon")));
			this.Margin = new System.Windows.Forms.Padding(6);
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
			((System.ComponentModel.ISupportInitialize)(this.txtUserName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtPassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcgMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcUserName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcPassword)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sliLicenceWarning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lciAutoOpen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcRenveFen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcSignIn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lciFixDana)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private DevExpress.XtraLayout.LayoutControl lcMain;
		private DevExpress.XtraLayout.LayoutControlGroup lcgMain;
		private PictureEdit peRenveFen;
		private TextEdit txtUserName;
		private TextEdit txtPassword;
		private SimpleButton btnLogin;
		private LayoutControlItem lcRenveFen;
		private LayoutControlItem lcUserName;
		private LayoutControlItem lcPassword;
		private LayoutControlItem lcSignIn;
		private ComboBoxEdit cbeAutoOpen;
		private LayoutControlItem lciAutoOpen;
		private SimpleButton sbFixDanaLogin;
		private LayoutControlItem lciFixDana;
		private SimpleLabelItem sliLicenceWarning;
	}
}
