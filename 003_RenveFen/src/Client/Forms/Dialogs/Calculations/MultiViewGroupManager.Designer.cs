namespace RenveFen.Client.Forms.Dialogs.Calculations {

    partial class MultiViewGroupManager {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiViewGroupManager));
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.cbeViews = new DevExpress.XtraEditors.ComboBoxEdit();
            this.sbClose = new DevExpress.XtraEditors.SimpleButton();
            this.lbcGroups = new DevExpress.XtraEditors.ListBoxControl();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcgViews = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciViews = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciViewMapping = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            this.lciClose = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.cliGroupWarning = new DevExpress.XtraLayout.SimpleLabelItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbeViews.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbcGroups)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgViews)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciViews)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciViewMapping)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cliGroupWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.cbeViews);
            this.layoutControl1.Controls.Add(this.sbClose);
            this.layoutControl1.Controls.Add(this.lbcGroups);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(560, 256);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // cbeViews
            // 
            this.cbeViews.Location = new System.Drawing.Point(302, 45);
            this.cbeViews.Name = "cbeViews";
            this.cbeViews.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeViews.Properties.Sorted = true;
            this.cbeViews.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbeViews.Size = new System.Drawing.Size(234, 20);
            this.cbeViews.StyleController = this.layoutControl1;
            this.cbeViews.TabIndex = 7;
            this.cbeViews.SelectedIndexChanged += new System.EventHandler(this.cbeViews_SelectedIndexChanged);
            // 
            // sbClose
            // 
            this.sbClose.Location = new System.Drawing.Point(448, 222);
            this.sbClose.MinimumSize = new System.Drawing.Size(100, 0);
            this.sbClose.Name = "sbClose";
            this.sbClose.Size = new System.Drawing.Size(100, 22);
            this.sbClose.StyleController = this.layoutControl1;
            this.sbClose.TabIndex = 6;
            this.sbClose.Text = "Close";
            this.sbClose.Click += new System.EventHandler(this.sbClose_Click);
            // 
            // lbcGroups
            // 
            this.lbcGroups.Location = new System.Drawing.Point(24, 45);
            this.lbcGroups.Name = "lbcGroups";
            this.lbcGroups.Size = new System.Drawing.Size(202, 139);
            this.lbcGroups.StyleController = this.layoutControl1;
            this.lbcGroups.TabIndex = 4;
            this.lbcGroups.SelectedValueChanged += new System.EventHandler(this.lbcGroups_SelectedValueChanged);
            this.lbcGroups.CustomItemDisplayText += new DevExpress.XtraEditors.CustomItemDisplayTextEventHandler(this.lbcGroups_CustomItemDisplayText);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgViews,
            this.lciClose,
            this.emptySpaceItem1,
            this.emptySpaceItem2});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(560, 256);
            this.Root.TextVisible = false;
            // 
            // lcgViews
            // 
            this.lcgViews.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.lcgViews.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciViews,
            this.lciViewMapping,
            this.emptySpaceItem3,
            this.simpleLabelItem1,
            this.cliGroupWarning});
            this.lcgViews.Location = new System.Drawing.Point(0, 0);
            this.lcgViews.Name = "lcgViews";
            this.lcgViews.Size = new System.Drawing.Size(540, 188);
            this.lcgViews.Text = "Group Mappings";
            // 
            // lciViews
            // 
            this.lciViews.Control = this.lbcGroups;
            this.lciViews.Location = new System.Drawing.Point(0, 0);
            this.lciViews.Name = "lciViews";
            this.lciViews.Size = new System.Drawing.Size(206, 143);
            this.lciViews.TextSize = new System.Drawing.Size(0, 0);
            this.lciViews.TextVisible = false;
            // 
            // lciViewMapping
            // 
            this.lciViewMapping.Control = this.cbeViews;
            this.lciViewMapping.Location = new System.Drawing.Point(206, 0);
            this.lciViewMapping.Name = "lciViewMapping";
            this.lciViewMapping.Size = new System.Drawing.Size(310, 24);
            this.lciViewMapping.Text = "View Mapping:";
            this.lciViewMapping.TextSize = new System.Drawing.Size(69, 13);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(206, 76);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(310, 31);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // simpleLabelItem1
            // 
            this.simpleLabelItem1.AllowHotTrack = false;
            this.simpleLabelItem1.AppearanceItemCaption.Options.UseTextOptions = true;
            this.simpleLabelItem1.AppearanceItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.simpleLabelItem1.Location = new System.Drawing.Point(206, 107);
            this.simpleLabelItem1.MinSize = new System.Drawing.Size(54, 24);
            this.simpleLabelItem1.Name = "simpleLabelItem1";
            this.simpleLabelItem1.Size = new System.Drawing.Size(310, 36);
            this.simpleLabelItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.simpleLabelItem1.Text = "Select which view to use when including this company in the named group's reports...";
            this.simpleLabelItem1.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.simpleLabelItem1.TextSize = new System.Drawing.Size(50, 20);
            // 
            // lciClose
            // 
            this.lciClose.Control = this.sbClose;
            this.lciClose.Location = new System.Drawing.Point(436, 210);
            this.lciClose.MaxSize = new System.Drawing.Size(104, 26);
            this.lciClose.MinSize = new System.Drawing.Size(104, 26);
            this.lciClose.Name = "lciClose";
            this.lciClose.Size = new System.Drawing.Size(104, 26);
            this.lciClose.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciClose.TextSize = new System.Drawing.Size(0, 0);
            this.lciClose.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 210);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(436, 26);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 188);
            this.emptySpaceItem2.MaxSize = new System.Drawing.Size(0, 22);
            this.emptySpaceItem2.MinSize = new System.Drawing.Size(10, 22);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(540, 22);
            this.emptySpaceItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // cliGroupWarning
            // 
            this.cliGroupWarning.AllowHotTrack = false;
            this.cliGroupWarning.AppearanceItemCaption.ForeColor = DevExpress.LookAndFeel.DXSkinColors.ForeColors.Warning;
            this.cliGroupWarning.AppearanceItemCaption.Options.UseForeColor = true;
            this.cliGroupWarning.AppearanceItemCaption.Options.UseTextOptions = true;
            this.cliGroupWarning.AppearanceItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.cliGroupWarning.Location = new System.Drawing.Point(206, 24);
            this.cliGroupWarning.MinSize = new System.Drawing.Size(54, 24);
            this.cliGroupWarning.Name = "cliGroupWarning";
            this.cliGroupWarning.Size = new System.Drawing.Size(310, 52);
            this.cliGroupWarning.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.cliGroupWarning.Text = "This group has never been mapped.  Please select a view mapping, otherwise the first view will automatically be selected when group reports are run.";
            this.cliGroupWarning.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.cliGroupWarning.TextSize = new System.Drawing.Size(50, 20);
            this.cliGroupWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // MultiViewGroupManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 256);
            this.Controls.Add(this.layoutControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiViewGroupManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Group/View Mappings";
            this.Load += new System.EventHandler(this.MultiViewControlManager_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbeViews.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbcGroups)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgViews)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciViews)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciViewMapping)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cliGroupWarning)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.ListBoxControl lbcGroups;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlGroup lcgViews;
        private DevExpress.XtraLayout.LayoutControlItem lciViews;
        private DevExpress.XtraEditors.SimpleButton sbClose;
        private DevExpress.XtraLayout.LayoutControlItem lciClose;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraEditors.ComboBoxEdit cbeViews;
        private DevExpress.XtraLayout.LayoutControlItem lciViewMapping;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.SimpleLabelItem simpleLabelItem1;
        private DevExpress.XtraLayout.SimpleLabelItem cliGroupWarning;

    }

}
