namespace RenveFen.Client.CarbonX
{
    partial class IPCCCodeManagement
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            bbiPrintPreview = new DevExpress.XtraBars.BarButtonItem();
            bsiRecordsCount = new DevExpress.XtraBars.BarStaticItem();
            bbiNew = new DevExpress.XtraBars.BarButtonItem();
            bbiEdit = new DevExpress.XtraBars.BarButtonItem();
            bbiDelete = new DevExpress.XtraBars.BarButtonItem();
            bbiRefresh = new DevExpress.XtraBars.BarButtonItem();
            ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            treeList1 = new DevExpress.XtraTreeList.TreeList();
            tlcFullIPCCCode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            tlcFullName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            tlcId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            tlcParentId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            tlcIndividualIPCCCode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            riteIPCCCode = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            tlcName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            tlcDefinition = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            rimeDefinition = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)ribbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)treeList1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)riteIPCCCode).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rimeDefinition).BeginInit();
            SuspendLayout();
            // 
            // ribbonControl
            // 
            ribbonControl.ExpandCollapseItem.Id = 0;
            ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] { ribbonControl.ExpandCollapseItem, ribbonControl.SearchEditItem, bbiPrintPreview, bsiRecordsCount, bbiNew, bbiEdit, bbiDelete, bbiRefresh });
            ribbonControl.Location = new System.Drawing.Point(0, 0);
            ribbonControl.MaxItemId = 20;
            ribbonControl.Name = "ribbonControl";
            ribbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] { ribbonPage1 });
            ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
            ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            ribbonControl.Size = new System.Drawing.Size(800, 132);
            ribbonControl.StatusBar = ribbonStatusBar;
            ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // bbiPrintPreview
            // 
            bbiPrintPreview.Caption = "Print Preview";
            bbiPrintPreview.Id = 14;
            bbiPrintPreview.ImageOptions.ImageUri.Uri = "Preview";
            bbiPrintPreview.Name = "bbiPrintPreview";
            bbiPrintPreview.ItemClick += bbiPrintPreview_ItemClick;
            // 
            // bsiRecordsCount
            // 
            bsiRecordsCount.Caption = "RECORDS : 0";
            bsiRecordsCount.Id = 15;
            bsiRecordsCount.Name = "bsiRecordsCount";
            // 
            // bbiNew
            // 
            bbiNew.Caption = "New";
            bbiNew.Id = 16;
            bbiNew.ImageOptions.ImageUri.Uri = "New";
            bbiNew.Name = "bbiNew";
            bbiNew.ItemClick += bbiNew_ItemClick;
            // 
            // bbiEdit
            // 
            bbiEdit.Caption = "Edit";
            bbiEdit.Id = 17;
            bbiEdit.ImageOptions.ImageUri.Uri = "Edit";
            bbiEdit.Name = "bbiEdit";
            // 
            // bbiDelete
            // 
            bbiDelete.Caption = "Delete";
            bbiDelete.Id = 18;
            bbiDelete.ImageOptions.ImageUri.Uri = "Delete";
            bbiDelete.Name = "bbiDelete";
            // 
            // bbiRefresh
            // 
            bbiRefresh.Caption = "Refresh";
            bbiRefresh.Id = 19;
            bbiRefresh.ImageOptions.ImageUri.Uri = "Refresh";
            bbiRefresh.Name = "bbiRefresh";
            // 
            // ribbonPage1
            // 
            ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] { ribbonPageGroup1, ribbonPageGroup2 });
            ribbonPage1.MergeOrder = 0;
            ribbonPage1.Name = "ribbonPage1";
            ribbonPage1.Text = "Home";
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.AllowTextClipping = false;
            ribbonPageGroup1.CaptionButtonVisible = DevExpress.Utils.DefaultBoolean.False;
            ribbonPageGroup1.ItemLinks.Add(bbiNew);
            ribbonPageGroup1.ItemLinks.Add(bbiEdit);
            ribbonPageGroup1.ItemLinks.Add(bbiDelete);
            ribbonPageGroup1.ItemLinks.Add(bbiRefresh);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.Text = "Tasks";
            // 
            // ribbonPageGroup2
            // 
            ribbonPageGroup2.AllowTextClipping = false;
            ribbonPageGroup2.CaptionButtonVisible = DevExpress.Utils.DefaultBoolean.False;
            ribbonPageGroup2.ItemLinks.Add(bbiPrintPreview);
            ribbonPageGroup2.Name = "ribbonPageGroup2";
            ribbonPageGroup2.Text = "Print and Export";
            // 
            // ribbonStatusBar
            // 
            ribbonStatusBar.ItemLinks.Add(bsiRecordsCount);
            ribbonStatusBar.Location = new System.Drawing.Point(0, 574);
            ribbonStatusBar.Name = "ribbonStatusBar";
            ribbonStatusBar.Ribbon = ribbonControl;
            ribbonStatusBar.Size = new System.Drawing.Size(800, 26);
            // 
            // treeList1
            // 
            treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { tlcFullIPCCCode, tlcFullName, tlcId, tlcParentId, tlcIndividualIPCCCode, tlcName, tlcDefinition });
            treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
            treeList1.KeyFieldName = "Id";
            treeList1.Location = new System.Drawing.Point(0, 132);
            treeList1.MenuManager = ribbonControl;
            treeList1.Name = "treeList1";
            treeList1.OptionsBehavior.AutoPopulateColumns = false;
            treeList1.OptionsBehavior.EditingMode = DevExpress.XtraTreeList.TreeListEditingMode.EditForm;
            treeList1.OptionsEditForm.BindingMode = DevExpress.XtraTreeList.EditFormBindingMode.Direct;
            treeList1.OptionsEditForm.EditFormColumnCount = 1;
            treeList1.ParentFieldName = "ParentId";
            treeList1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { rimeDefinition, riteIPCCCode });
            treeList1.RootValue = null;
            treeList1.Size = new System.Drawing.Size(800, 442);
            treeList1.TabIndex = 4;
            treeList1.EditFormHidden += treeList1_EditFormHidden;
            treeList1.EditFormPrepared += treeList1_EditFormPrepared;
            // 
            // tlcFullIPCCCode
            // 
            tlcFullIPCCCode.Caption = "Full IPCC Code";
            tlcFullIPCCCode.FieldName = "FullIPCCCode";
            tlcFullIPCCCode.Name = "tlcFullIPCCCode";
            tlcFullIPCCCode.OptionsColumn.AllowEdit = false;
            tlcFullIPCCCode.OptionsColumn.ReadOnly = true;
            tlcFullIPCCCode.Visible = true;
            tlcFullIPCCCode.VisibleIndex = 0;
            // 
            // tlcFullName
            // 
            tlcFullName.Caption = "Full Name";
            tlcFullName.FieldName = "FullName";
            tlcFullName.Name = "tlcFullName";
            tlcFullName.OptionsColumn.AllowEdit = false;
            tlcFullName.OptionsColumn.ReadOnly = true;
            tlcFullName.Visible = true;
            tlcFullName.VisibleIndex = 2;
            // 
            // tlcId
            // 
            tlcId.Caption = "Id";
            tlcId.FieldName = "Id";
            tlcId.Name = "tlcId";
            tlcId.OptionsColumn.AllowEdit = false;
            tlcId.OptionsColumn.ReadOnly = true;
            tlcId.OptionsColumn.ShowInCustomizationForm = false;
            tlcId.OptionsColumn.ShowInExpressionEditor = false;
            // 
            // tlcParentId
            // 
            tlcParentId.Caption = "ParentId";
            tlcParentId.FieldName = "ParentId";
            tlcParentId.Name = "tlcParentId";
            tlcParentId.OptionsColumn.AllowEdit = false;
            tlcParentId.OptionsColumn.ReadOnly = true;
            tlcParentId.OptionsColumn.ShowInCustomizationForm = false;
            tlcParentId.OptionsColumn.ShowInExpressionEditor = false;
            // 
            // tlcIndividualIPCCCode
            // 
            tlcIndividualIPCCCode.Caption = "Individual IPCC Code";
            tlcIndividualIPCCCode.ColumnEdit = riteIPCCCode;
            tlcIndividualIPCCCode.FieldName = "IndividualIPCCCode";
            tlcIndividualIPCCCode.Name = "tlcIndividualIPCCCode";
            tlcIndividualIPCCCode.Visible = true;
            tlcIndividualIPCCCode.VisibleIndex = 1;
            // 
            // riteIPCCCode
            // 
            riteIPCCCode.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            riteIPCCCode.AutoHeight = false;
            riteIPCCCode.MaxLength = 1;
            riteIPCCCode.Name = "riteIPCCCode";
            // 
            // tlcName
            // 
            tlcName.Caption = "Name";
            tlcName.FieldName = "Name";
            tlcName.Name = "tlcName";
            tlcName.Visible = true;
            tlcName.VisibleIndex = 3;
            // 
            // tlcDefinition
            // 
            tlcDefinition.Caption = "Definition";
            tlcDefinition.ColumnEdit = rimeDefinition;
            tlcDefinition.FieldName = "Definition";
            tlcDefinition.Name = "tlcDefinition";
            tlcDefinition.Visible = true;
            tlcDefinition.VisibleIndex = 4;
            // 
            // rimeDefinition
            // 
            rimeDefinition.Name = "rimeDefinition";
            // 
            // IPCCCodeManagement
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(treeList1);
            Controls.Add(ribbonStatusBar);
            Controls.Add(ribbonControl);
            Name = "IPCCCodeManagement";
            Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)ribbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)treeList1).EndInit();
            ((System.ComponentModel.ISupportInitialize)riteIPCCCode).EndInit();
            ((System.ComponentModel.ISupportInitialize)rimeDefinition).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem bbiPrintPreview;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
        private DevExpress.XtraBars.BarStaticItem bsiRecordsCount;
        private DevExpress.XtraBars.BarButtonItem bbiNew;
        private DevExpress.XtraBars.BarButtonItem bbiEdit;
        private DevExpress.XtraBars.BarButtonItem bbiDelete;
        private DevExpress.XtraBars.BarButtonItem bbiRefresh;
        private DevExpress.XtraTreeList.TreeList treeList1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcId;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcParentId;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcFullIPCCCode;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcFullName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcDefinition;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcIndividualIPCCCode;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcName;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riteIPCCCode;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit rimeDefinition;
    }
}
