namespace RenveFen.Client.UserControls.Generic
{
    partial class GenericItemEditorControl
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
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            dataLayoutControl1 = new DevExpress.XtraDataLayout.DataLayoutControl();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            mainRibbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            bbiSave = new DevExpress.XtraBars.BarButtonItem();
            bbiSaveAndClose = new DevExpress.XtraBars.BarButtonItem();
            bbiSaveAndNew = new DevExpress.XtraBars.BarButtonItem();
            bbiReset = new DevExpress.XtraBars.BarButtonItem();
            bbiDelete = new DevExpress.XtraBars.BarButtonItem();
            bbiClose = new DevExpress.XtraBars.BarButtonItem();
            bsiModified = new DevExpress.XtraBars.BarStaticItem();
            mainRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            mainRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ribbonStatusBar1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            bindingSource1 = new System.Windows.Forms.BindingSource(components);
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)mainRibbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem2).BeginInit();
            SuspendLayout();
            // 
            // dataLayoutControl1
            // 
            dataLayoutControl1.AllowCustomization = false;
            dataLayoutControl1.Location = new System.Drawing.Point(18, 19);
            dataLayoutControl1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            dataLayoutControl1.Name = "dataLayoutControl1";
            dataLayoutControl1.Root = layoutControlGroup1;
            dataLayoutControl1.Size = new System.Drawing.Size(1624, 893);
            dataLayoutControl1.TabIndex = 0;
            dataLayoutControl1.FieldRetrieved += dataLayoutControl1_FieldRetrieved;
            dataLayoutControl1.FieldRetrieving += dataLayoutControl1_FieldRetrieving;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Name = "Root";
            layoutControlGroup1.Size = new System.Drawing.Size(1624, 893);
            layoutControlGroup1.TextVisible = false;
            // 
            // mainRibbonControl
            // 
            // 
            // 
            // 
            mainRibbonControl.EmptyAreaImageOptions.ImagePadding = new System.Windows.Forms.Padding(45, 48, 45, 48);
            mainRibbonControl.ExpandCollapseItem.Id = 0;
            mainRibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] { mainRibbonControl.ExpandCollapseItem, mainRibbonControl.SearchEditItem, bbiSave, bbiSaveAndClose, bbiSaveAndNew, bbiReset, bbiDelete, bbiClose, bsiModified });
            mainRibbonControl.Location = new System.Drawing.Point(0, 0);
            mainRibbonControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            mainRibbonControl.MaxItemId = 11;
            mainRibbonControl.Name = "mainRibbonControl";
            mainRibbonControl.OptionsMenuMinWidth = 495;
            mainRibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] { mainRibbonPage });
            mainRibbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2016;
            mainRibbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            mainRibbonControl.Size = new System.Drawing.Size(1660, 198);
            mainRibbonControl.StatusBar = ribbonStatusBar1;
            mainRibbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // bbiSave
            // 
            bbiSave.Caption = "Save";
            bbiSave.CausesValidation = true;
            bbiSave.Id = 2;
            bbiSave.ImageOptions.ImageUri.Uri = "Save";
            bbiSave.Name = "bbiSave";
            bbiSave.ItemClick += bbiSave_ItemClick;
            // 
            // bbiSaveAndClose
            // 
            bbiSaveAndClose.Caption = "Save And Close";
            bbiSaveAndClose.CausesValidation = true;
            bbiSaveAndClose.Id = 3;
            bbiSaveAndClose.ImageOptions.ImageUri.Uri = "SaveAndClose";
            bbiSaveAndClose.Name = "bbiSaveAndClose";
            bbiSaveAndClose.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            bbiSaveAndClose.ItemClick += bbiSaveAndClose_ItemClick;
            // 
            // bbiSaveAndNew
            // 
            bbiSaveAndNew.Caption = "Save And New";
            bbiSaveAndNew.CausesValidation = true;
            bbiSaveAndNew.Id = 4;
            bbiSaveAndNew.ImageOptions.ImageUri.Uri = "SaveAndNew";
            bbiSaveAndNew.Name = "bbiSaveAndNew";
            bbiSaveAndNew.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            bbiSaveAndNew.ItemClick += bbiSaveAndNew_ItemClick;
            // 
            // bbiReset
            // 
            bbiReset.Caption = "Reset Changes";
            bbiReset.Enabled = false;
            bbiReset.Id = 5;
            bbiReset.ImageOptions.ImageUri.Uri = "Reset";
            bbiReset.Name = "bbiReset";
            bbiReset.ItemClick += bbiReset_ItemClick;
            // 
            // bbiDelete
            // 
            bbiDelete.Caption = "Delete";
            bbiDelete.Id = 6;
            bbiDelete.ImageOptions.ImageUri.Uri = "Delete";
            bbiDelete.Name = "bbiDelete";
            bbiDelete.ItemClick += bbiDelete_ItemClick;
            // 
            // bbiClose
            // 
            bbiClose.Caption = "Cancel";
            bbiClose.Id = 7;
            bbiClose.ImageOptions.ImageUri.Uri = "Close";
            bbiClose.Name = "bbiClose";
            bbiClose.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            bbiClose.ItemClick += bbiClose_ItemClick;
            // 
            // bsiModified
            // 
            bsiModified.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            bsiModified.Caption = "Modified";
            bsiModified.Id = 10;
            bsiModified.ItemAppearance.Normal.ForeColor = System.Drawing.Color.FromArgb(255, 128, 128);
            bsiModified.ItemAppearance.Normal.Options.UseForeColor = true;
            bsiModified.Name = "bsiModified";
            bsiModified.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            bsiModified.VisibleInSearchMenu = false;
            // 
            // mainRibbonPage
            // 
            mainRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] { mainRibbonPageGroup });
            mainRibbonPage.MergeOrder = 99;
            mainRibbonPage.Name = "mainRibbonPage";
            mainRibbonPage.Text = "Edit Item Actions";
            // 
            // mainRibbonPageGroup
            // 
            mainRibbonPageGroup.AllowTextClipping = false;
            mainRibbonPageGroup.CaptionButtonVisible = DevExpress.Utils.DefaultBoolean.False;
            mainRibbonPageGroup.ItemLinks.Add(bbiSave);
            mainRibbonPageGroup.ItemLinks.Add(bbiSaveAndClose);
            mainRibbonPageGroup.ItemLinks.Add(bbiSaveAndNew);
            mainRibbonPageGroup.ItemLinks.Add(bbiReset);
            mainRibbonPageGroup.ItemLinks.Add(bbiDelete);
            mainRibbonPageGroup.ItemLinks.Add(bbiClose);
            mainRibbonPageGroup.Name = "mainRibbonPageGroup";
            mainRibbonPageGroup.Text = "Tasks";
            // 
            // ribbonStatusBar1
            // 
            ribbonStatusBar1.ItemLinks.Add(bsiModified);
            ribbonStatusBar1.Location = new System.Drawing.Point(0, 1091);
            ribbonStatusBar1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            ribbonStatusBar1.Name = "ribbonStatusBar1";
            ribbonStatusBar1.Ribbon = mainRibbonControl;
            ribbonStatusBar1.Size = new System.Drawing.Size(1660, 38);
            // 
            // layoutControl1
            // 
            layoutControl1.Controls.Add(dataLayoutControl1);
            layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 198);
            layoutControl1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.Root = Root;
            layoutControl1.Size = new System.Drawing.Size(1660, 931);
            layoutControl1.TabIndex = 4;
            layoutControl1.Text = "layoutControl1";
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem2 });
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(1660, 931);
            Root.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = dataLayoutControl1;
            layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new System.Drawing.Size(1630, 899);
            layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // GenericItemEditorControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            Controls.Add(ribbonStatusBar1);
            Controls.Add(layoutControl1);
            Controls.Add(mainRibbonControl);
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Name = "GenericItemEditorControl";
            Size = new System.Drawing.Size(1660, 1129);
            Load += GenericEditorControl_Load;
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
            ((System.ComponentModel.ISupportInitialize)mainRibbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)Root).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem2).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private DevExpress.XtraDataLayout.DataLayoutControl dataLayoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraBars.Ribbon.RibbonControl mainRibbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage mainRibbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup mainRibbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem bbiSave;
        private DevExpress.XtraBars.BarButtonItem bbiSaveAndClose;
        private DevExpress.XtraBars.BarButtonItem bbiSaveAndNew;
        private DevExpress.XtraBars.BarButtonItem bbiReset;
        private DevExpress.XtraBars.BarButtonItem bbiDelete;
        private DevExpress.XtraBars.BarButtonItem bbiClose;
        private System.Windows.Forms.BindingSource bindingSource1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraBars.BarStaticItem bsiModified;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar1;
    }
}
