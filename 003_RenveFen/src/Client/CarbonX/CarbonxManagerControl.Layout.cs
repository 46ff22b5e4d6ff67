using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
namespace RenveFen.Client.CarbonX {
    using DevExpress.XtraBars;
    using DevExpress.XtraLayout;
    using System;
    
    
    /// <summary>
    ///    Provides the Carbonx Tax management control.  The navigation tree control provides the top level tree view of all Data Providers as requested by
    ///    the user, and displayed with full access to all Companies/divisions, FY's, Facilities, Activities, Devices, and Periods to supply the base
    ///    data supporting reporting requirements.  Events and methods allow for navigation and oversight access to the individual items enabling management
    ///    over the child items.
    /// </summary>
    public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, RenveFen.Client.UserControls.Base.IDocumentControl {

        /// <summary>
        /// Builds the ribbon, tree and layout while layout is suspended. When tracing is enabled,
        /// entry and exit are timed. An exception is traced, then rethrown.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources;
            DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRule treeListFormatRule1;
            DevExpress.XtraEditors.FormatConditionRuleValue formatConditionRuleValue1;
            
            var __telemetry_attributes = new[] {
                System.Tuple.Create("traceLevel", "2"),
            };
            long __hpc_start_ticks = default(long);
            if (CarbonxManagerControlTracer.ShouldTrace("InitializeComponent()", __telemetry_attributes, null, null)) {
                CarbonxManagerControlTracer.TraceEnter("InitializeComponent()", __telemetry_attributes, null, null);
                __hpc_start_ticks = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.components = new System.ComponentModel.Container();
                resources = new System.ComponentModel.ComponentResourceManager(typeof(CarbonxManagerControl));
                treeListFormatRule1 = new DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRule();
                formatConditionRuleValue1 = new DevExpress.XtraEditors.FormatConditionRuleValue();
                this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
                this.skinRibbonGalleryBarItem = new DevExpress.XtraBars.SkinRibbonGalleryBarItem();
                this.customersBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
                this.skinDropDownButtonItem = new DevExpress.XtraBars.SkinDropDownButtonItem();
                this.skinPaletteRibbonGalleryBarItem = new DevExpress.XtraBars.SkinPaletteRibbonGalleryBarItem();
                this.bbiCreateDataProvider = new DevExpress.XtraBars.BarButtonItem();
                this.bbiLinkDivision = new DevExpress.XtraBars.BarButtonItem();
                this.bbiUnlinkDivision = new DevExpress.XtraBars.BarButtonItem();
                this.bbiCreateFacility = new DevExpress.XtraBars.BarButtonItem();
                this.bbiManageAddressBook = new DevExpress.XtraBars.BarButtonItem();
                this.bbiManageContacts = new DevExpress.XtraBars.BarButtonItem();
                this.bbiCreateActivity = new DevExpress.XtraBars.BarButtonItem();
                this.bbiCreateDevice = new DevExpress.XtraBars.BarButtonItem();
                this.bbiCreateTaxYear = new DevExpress.XtraBars.BarButtonItem();
                this.bbiCreateTaxPeriod = new DevExpress.XtraBars.BarButtonItem();
                this.bbiDeleteDataProvider = new DevExpress.XtraBars.BarButtonItem();
                this.bbiDeleteFacility = new DevExpress.XtraBars.BarButtonItem();
                this.bbiDeleteActivity = new DevExpress.XtraBars.BarButtonItem();
                this.bbiDeleteDevice = new DevExpress.XtraBars.BarButtonItem();
                this.bbiDeletePeriod = new DevExpress.XtraBars.BarButtonItem();
                this.bbiDeleteTaxYear = new DevExpress.XtraBars.BarButtonItem();
                this.bbiRefreshTree = new DevExpress.XtraBars.BarButtonItem();
                this.barButtonViewPDFSample = new DevExpress.XtraBars.BarButtonItem();
                this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
                this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
                this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
                this.DA180Selection = new DevExpress.XtraBars.BarEditItem();
                this.repositoryItemCheckedComboBoxEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
                this.rpDataProvider = new DevExpress.XtraBars.Ribbon.RibbonPage();
                this.rpgManageDataProviders = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgDivisions = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgMangeTaxYears = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpEntity = new DevExpress.XtraBars.Ribbon.RibbonPage();
                this.rpgManageFacilties = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgManageActivities = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgManageDevices = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgPeriod = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpView = new DevExpress.XtraBars.Ribbon.RibbonPage();
                this.rpgAppearance = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgMisc = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgPDF = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.rpgFuture = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
                this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                this.repositoryItemCheckedComboBoxEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
                this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
                this.mainAccordionGroup = new DevExpress.XtraBars.Navigation.AccordionControlElement();
                this.lcRoot = new DevExpress.XtraLayout.LayoutControl();
                this.nfContent = new DevExpress.XtraBars.Navigation.NavigationFrame();
                this.npDefault = new DevExpress.XtraBars.Navigation.NavigationPage();
                this.placeholderControl = new RenveFen.Client.CarbonX.Placeholder();
                this.treeList = new DevExpress.XtraTreeList.TreeList();
                this.tlcName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
                this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
                this.splitterItem1 = new DevExpress.XtraLayout.SplitterItem();
                this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
                this.lciNavigation = new DevExpress.XtraLayout.LayoutControlItem();
                this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
                ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEdit1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEdit2)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lcRoot)).BeginInit();
                this.lcRoot.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.nfContent)).BeginInit();
                this.nfContent.SuspendLayout();
                this.npDefault.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.splitterItem1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciNavigation)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
                this.SuspendLayout();
                // 
                // ribbonControl
                // 
                this.ribbonControl.EmptyAreaImageOptions.ImagePadding = new System.Windows.Forms.Padding(45, 48, 45, 48);
                this.ribbonControl.ExpandCollapseItem.Id = 0;
                this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem,
            this.skinRibbonGalleryBarItem,
            this.customersBarButtonItem,
            this.skinDropDownButtonItem,
            this.skinPaletteRibbonGalleryBarItem,
            this.bbiCreateDataProvider,
            this.bbiLinkDivision,
            this.bbiUnlinkDivision,
            this.bbiCreateFacility,
            this.bbiManageAddressBook,
            this.bbiManageContacts,
            this.bbiCreateActivity,
            this.bbiCreateDevice,
            this.bbiCreateTaxYear,
            this.bbiCreateTaxPeriod,
            this.bbiDeleteDataProvider,
            this.bbiDeleteFacility,
            this.bbiDeleteActivity,
            this.bbiDeleteDevice,
            this.bbiDeletePeriod,
            this.bbiDeleteTaxYear,
            this.bbiRefreshTree,
            this.barButtonViewPDFSample,
            this.barButtonItem1,
            this.barButtonItem2,
            this.barButtonItem3,
            this.DA180Selection});
                this.ribbonControl.Location = new System.Drawing.Point(0, 0);
                this.ribbonControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.ribbonControl.MaxItemId = 76;
                this.ribbonControl.MdiMergeStyle = DevExpress.XtraBars.Ribbon.RibbonMdiMergeStyle.Always;
                this.ribbonControl.Name = "ribbonControl";
                this.ribbonControl.OptionsMenuMinWidth = 495;
                this.ribbonControl.OptionsStubGlyphs.AllowStubGlyphs = DevExpress.Utils.DefaultBoolean.False;
                this.ribbonControl.OptionsStubGlyphs.CaseMode = DevExpress.Utils.Drawing.GlyphTextCaseMode.UpperCase;
                this.ribbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpDataProvider,
            this.rpEntity,
            this.rpView});
                this.ribbonControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckedComboBoxEdit1,
            this.repositoryItemComboBox1,
            this.repositoryItemCheckedComboBoxEdit2});
                this.ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.MacOffice2016;
                this.ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.True;
                this.ribbonControl.ShowDisplayOptionsMenuButton = DevExpress.Utils.DefaultBoolean.True;
                this.ribbonControl.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.False;
                this.ribbonControl.ShowQatLocationSelector = false;
                this.ribbonControl.ShowToolbarCustomizeItem = false;
                this.ribbonControl.Size = new System.Drawing.Size(2738, 236);
                this.ribbonControl.StatusBar = this.ribbonStatusBar;
                this.ribbonControl.Toolbar.ShowCustomizeItem = false;
                this.ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Below;
                this.ribbonControl.Merge += new DevExpress.XtraBars.Ribbon.RibbonMergeEventHandler(this.RibbonControl_Merge);
                this.ribbonControl.UnMerge += new DevExpress.XtraBars.Ribbon.RibbonMergeEventHandler(this.RibbonControl_UnMerge);
                // 
                // skinRibbonGalleryBarItem
                // 
                this.skinRibbonGalleryBarItem.Id = 14;
                this.skinRibbonGalleryBarItem.Name = "skinRibbonGalleryBarItem";
                // 
                // customersBarButtonItem
                // 
                this.customersBarButtonItem.Caption = "Customers";
                this.customersBarButtonItem.Id = 47;
                this.customersBarButtonItem.Name = "customersBarButtonItem";
                this.customersBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonNavigation_ItemClick);
                // 
                // skinDropDownButtonItem
                // 
                this.skinDropDownButtonItem.Id = 48;
                this.skinDropDownButtonItem.Name = "skinDropDownButtonItem";
                // 
                // skinPaletteRibbonGalleryBarItem
                // 
                this.skinPaletteRibbonGalleryBarItem.Caption = "$newskinpaletteribbonname$";
                this.skinPaletteRibbonGalleryBarItem.Id = 49;
                this.skinPaletteRibbonGalleryBarItem.Name = "skinPaletteRibbonGalleryBarItem";
                // 
                // bbiCreateDataProvider
                // 
                this.bbiCreateDataProvider.Caption = "Create Data Provider...";
                this.bbiCreateDataProvider.Id = 48;
                this.bbiCreateDataProvider.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiCreateDataProvider.ImageOptions.SvgImage")));
                this.bbiCreateDataProvider.Name = "bbiCreateDataProvider";
                this.bbiCreateDataProvider.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCreateDataProvider_ItemClick);
                // 
                // bbiLinkDivision
                // 
                this.bbiLinkDivision.Caption = "Link RenveFen Company/Division...";
                this.bbiLinkDivision.Enabled = false;
                this.bbiLinkDivision.Id = 49;
                this.bbiLinkDivision.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiLinkDivision.ImageOptions.SvgImage")));
                this.bbiLinkDivision.Name = "bbiLinkDivision";
                this.bbiLinkDivision.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiLinkDivision_ItemClick);
                // 
                // bbiUnlinkDivision
                // 
                this.bbiUnlinkDivision.Caption = "Unlink Company/Division...";
                this.bbiUnlinkDivision.Enabled = false;
                this.bbiUnlinkDivision.Id = 50;
                this.bbiUnlinkDivision.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiUnlinkDivision.ImageOptions.SvgImage")));
                this.bbiUnlinkDivision.Name = "bbiUnlinkDivision";
                this.bbiUnlinkDivision.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiUnlinkDivision_ItemClick);
                // 
                // bbiCreateFacility
                // 
                this.bbiCreateFacility.Caption = "Create Facility...";
                this.bbiCreateFacility.Enabled = false;
                this.bbiCreateFacility.Id = 51;
                this.bbiCreateFacility.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiCreateFacility.ImageOptions.SvgImage")));
                this.bbiCreateFacility.Name = "bbiCreateFacility";
                this.bbiCreateFacility.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCreateFacility_ItemClick);
                // 
                // bbiManageAddressBook
                // 
                this.bbiManageAddressBook.Caption = "Manage AddressBook...";
                this.bbiManageAddressBook.Enabled = false;
                this.bbiManageAddressBook.Id = 52;
                this.bbiManageAddressBook.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiManageAddressBook.ImageOptions.SvgImage")));
                this.bbiManageAddressBook.Name = "bbiManageAddressBook";
                this.bbiManageAddressBook.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiManageAddressBook_ItemClick);
                // 
                // bbiManageContacts
                // 
                this.bbiManageContacts.Caption = "Manage Contacts...";
                this.bbiManageContacts.Enabled = false;
                this.bbiManageContacts.Id = 53;
                this.bbiManageContacts.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiManageContacts.ImageOptions.SvgImage")));
                this.bbiManageContacts.Name = "bbiManageContacts";
                this.bbiManageContacts.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiManageContacts_ItemClick);
                // 
                // bbiCreateActivity
                // 
                this.bbiCreateActivity.Caption = "Create Activity...";
                this.bbiCreateActivity.Enabled = false;
                this.bbiCreateActivity.Id = 54;
                this.bbiCreateActivity.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiCreateActivity.ImageOptions.SvgImage")));
                this.bbiCreateActivity.Name = "bbiCreateActivity";
                this.bbiCreateActivity.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCreateActivity_ItemClick);
                // 
                // bbiCreateDevice
                // 
                this.bbiCreateDevice.Caption = "Create Device...";
                this.bbiCreateDevice.Enabled = false;
                this.bbiCreateDevice.Id = 55;
                this.bbiCreateDevice.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiCreateDevice.ImageOptions.SvgImage")));
                this.bbiCreateDevice.Name = "bbiCreateDevice";
                this.bbiCreateDevice.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCreateDevice_ItemClick);
                // 
                // bbiCreateTaxYear
                // 
                this.bbiCreateTaxYear.Caption = "Create Tax Year";
                this.bbiCreateTaxYear.Enabled = false;
                this.bbiCreateTaxYear.Id = 56;
                this.bbiCreateTaxYear.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiCreateTaxYear.ImageOptions.SvgImage")));
                this.bbiCreateTaxYear.Name = "bbiCreateTaxYear";
                this.bbiCreateTaxYear.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCreateTaxYear_ItemClick);
                // 
                // bbiCreateTaxPeriod
                // 
                this.bbiCreateTaxPeriod.Caption = "Create Calculation Period";
                this.bbiCreateTaxPeriod.Enabled = false;
                this.bbiCreateTaxPeriod.Id = 57;
                this.bbiCreateTaxPeriod.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiCreateTaxPeriod.ImageOptions.SvgImage")));
                this.bbiCreateTaxPeriod.Name = "bbiCreateTaxPeriod";
                this.bbiCreateTaxPeriod.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCreateTaxPeriod_ItemClick);
                // 
                // bbiDeleteDataProvider
                // 
                this.bbiDeleteDataProvider.Caption = "Delete Data Provider";
                this.bbiDeleteDataProvider.Enabled = false;
                this.bbiDeleteDataProvider.Id = 58;
                this.bbiDeleteDataProvider.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiDeleteDataProvider.ImageOptions.SvgImage")));
                this.bbiDeleteDataProvider.Name = "bbiDeleteDataProvider";
                this.bbiDeleteDataProvider.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeleteDataProvider_ItemClick);
                // 
                // bbiDeleteFacility
                // 
                this.bbiDeleteFacility.Caption = "Delete Facility";
                this.bbiDeleteFacility.Enabled = false;
                this.bbiDeleteFacility.Id = 59;
                this.bbiDeleteFacility.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiDeleteFacility.ImageOptions.SvgImage")));
                this.bbiDeleteFacility.Name = "bbiDeleteFacility";
                this.bbiDeleteFacility.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeleteFacility_ItemClick);
                // 
                // bbiDeleteActivity
                // 
                this.bbiDeleteActivity.Caption = "Delete Activity";
                this.bbiDeleteActivity.Enabled = false;
                this.bbiDeleteActivity.Id = 60;
                this.bbiDeleteActivity.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiDeleteActivity.ImageOptions.SvgImage")));
                this.bbiDeleteActivity.Name = "bbiDeleteActivity";
                this.bbiDeleteActivity.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeleteActivity_ItemClick);
                // 
                // bbiDeleteDevice
                // 
                this.bbiDeleteDevice.Caption = "Delete Device";
                this.bbiDeleteDevice.Enabled = false;
                this.bbiDeleteDevice.Id = 61;
                this.bbiDeleteDevice.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiDeleteDevice.ImageOptions.SvgImage")));
                this.bbiDeleteDevice.Name = "bbiDeleteDevice";
                this.bbiDeleteDevice.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeleteDevice_ItemClick);
                // 
                // bbiDeletePeriod
                // 
                this.bbiDeletePeriod.Caption = "Delete Calculation Period";
                this.bbiDeletePeriod.Enabled = false;
                this.bbiDeletePeriod.Id = 62;
                this.bbiDeletePeriod.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiDeletePeriod.ImageOptions.SvgImage")));
                this.bbiDeletePeriod.Name = "bbiDeletePeriod";
                this.bbiDeletePeriod.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeletePeriod_ItemClick);
                // 
                // bbiDeleteTaxYear
                // 
                this.bbiDeleteTaxYear.Caption = "Delete Tax Year";
                this.bbiDeleteTaxYear.Enabled = false;
                this.bbiDeleteTaxYear.Id = 63;
                this.bbiDeleteTaxYear.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiDeleteTaxYear.ImageOptions.SvgImage")));
                this.bbiDeleteTaxYear.Name = "bbiDeleteTaxYear";
                this.bbiDeleteTaxYear.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiDeleteTaxYear_ItemClick);
                // 
                // bbiRefreshTree
                // 
                this.bbiRefreshTree.Caption = "Refresh Tree";
                this.bbiRefreshTree.Id = 64;
                this.bbiRefreshTree.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiRefreshTree.ImageOptions.SvgImage")));
                this.bbiRefreshTree.Name = "bbiRefreshTree";
                this.bbiRefreshTree.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRefreshTree_ItemClick);
                // 
                // barButtonViewPDFSample
                // 
                this.barButtonViewPDFSample.Caption = "View DA180";
                this.barButtonViewPDFSample.Enabled = false;
                this.barButtonViewPDFSample.Id = 65;
                this.barButtonViewPDFSample.Name = "barButtonViewPDFSample";
                this.barButtonViewPDFSample.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonDA180_ItemClick);
                // 
                // barButtonItem1
                // 
                this.barButtonItem1.Caption = "barButtonItem1";
                this.barButtonItem1.Id = 66;
                this.barButtonItem1.Name = "barButtonItem1";
                this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem1_ItemClick);
                // 
                // barButtonItem2
                // 
                this.barButtonItem2.Caption = "Save";
                this.barButtonItem2.Id = 67;
                this.barButtonItem2.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem2.ImageOptions.SvgImage")));
                this.barButtonItem2.Name = "barButtonItem2";
                // 
                // barButtonItem3
                // 
                this.barButtonItem3.Caption = "Cancel";
                this.barButtonItem3.Id = 68;
                this.barButtonItem3.Name = "barButtonItem3";
                // 
                // DA180Selection
                // 
                this.DA180Selection.Edit = this.repositoryItemCheckedComboBoxEdit1;
                this.DA180Selection.EditWidth = 200;
                this.DA180Selection.Enabled = false;
                this.DA180Selection.Id = 73;
                this.DA180Selection.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.documents;
                this.DA180Selection.Name = "DA180Selection";
                this.DA180Selection.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithText;
                this.DA180Selection.EditValueChanged += new System.EventHandler(this.DA180Selection_EditValueChanged);
                // 
                // repositoryItemCheckedComboBoxEdit1
                // 
                this.repositoryItemCheckedComboBoxEdit1.AllowMultiSelect = true;
                this.repositoryItemCheckedComboBoxEdit1.AutoHeight = false;
                this.repositoryItemCheckedComboBoxEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                                                                                                                              new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
                this.repositoryItemCheckedComboBoxEdit1.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
                this.repositoryItemCheckedComboBoxEdit1.DisplayMember = "Name";
                this.repositoryItemCheckedComboBoxEdit1.Name = "repositoryItemCheckedComboBoxEdit1";
                this.repositoryItemCheckedComboBoxEdit1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                this.repositoryItemCheckedComboBoxEdit1.ValueMember = "Id";
                // 
                // rpDataProvider
                // 
                this.rpDataProvider.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgManageDataProviders,
            this.rpgDivisions,
            this.rpgMangeTaxYears,
            this.ribbonPageGroup1});
                this.rpDataProvider.Name = "rpDataProvider";
                this.rpDataProvider.Text = "Data Provider";
                // 
                // rpgManageDataProviders
                // 
                this.rpgManageDataProviders.ItemLinks.Add(this.bbiCreateDataProvider);
                this.rpgManageDataProviders.ItemLinks.Add(this.bbiDeleteDataProvider);
                this.rpgManageDataProviders.Name = "rpgManageDataProviders";
                this.rpgManageDataProviders.Text = "Manage";
                // 
                // rpgDivisions
                // 
                this.rpgDivisions.ItemLinks.Add(this.bbiLinkDivision);
                this.rpgDivisions.ItemLinks.Add(this.bbiUnlinkDivision);
                this.rpgDivisions.ItemLinks.Add(this.bbiManageAddressBook, true);
                this.rpgDivisions.ItemLinks.Add(this.bbiManageContacts);
                this.rpgDivisions.Name = "rpgDivisions";
                this.rpgDivisions.Text = "Companies/Divisions";
                // 
                // rpgMangeTaxYears
                // 
                this.rpgMangeTaxYears.ItemLinks.Add(this.bbiCreateTaxYear);
                this.rpgMangeTaxYears.ItemLinks.Add(this.bbiDeleteTaxYear);
                this.rpgMangeTaxYears.Name = "rpgMangeTaxYears";
                this.rpgMangeTaxYears.Text = global::RenveFen.Client.CarbonX.CarbonxManagerControl.DATA_PROVIDER_YEARS_NODE_NAME;
                // 
                // ribbonPageGroup1
                // 
                this.ribbonPageGroup1.Alignment = DevExpress.XtraBars.Ribbon.RibbonPageGroupAlignment.Far;
                this.ribbonPageGroup1.ItemLinks.Add(this.barButtonItem2);
                this.ribbonPageGroup1.ItemLinks.Add(this.barButtonItem3);
                this.ribbonPageGroup1.Name = "ribbonPageGroup1";
                this.ribbonPageGroup1.Text = "ribbonPageGroup1";
                this.ribbonPageGroup1.Visible = false;
                // 
                // rpEntity
                // 
                this.rpEntity.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgManageFacilties,
            this.rpgManageActivities,
            this.rpgManageDevices,
            this.rpgPeriod});
                this.rpEntity.Name = "rpEntity";
                this.rpEntity.Text = "Entity";
                // 
                // rpgManageFacilties
                // 
                this.rpgManageFacilties.ItemLinks.Add(this.bbiCreateFacility);
                this.rpgManageFacilties.ItemLinks.Add(this.bbiDeleteFacility);
                this.rpgManageFacilties.Name = "rpgManageFacilties";
                this.rpgManageFacilties.Text = "Facilities";
                // 
                // rpgManageActivities
                // 
                this.rpgManageActivities.ItemLinks.Add(this.bbiCreateActivity);
                this.rpgManageActivities.ItemLinks.Add(this.bbiDeleteActivity);
                this.rpgManageActivities.Name = "rpgManageActivities";
                this.rpgManageActivities.Text = global::RenveFen.Client.CarbonX.CarbonxManagerControl.FACILITY_ACTIVITIES_NODE_NAME;
                // 
                // rpgManageDevices
                // 
                this.rpgManageDevices.ItemLinks.Add(this.bbiCreateDevice);
                this.rpgManageDevices.ItemLinks.Add(this.bbiDeleteDevice);
                this.rpgManageDevices.Name = "rpgManageDevices";
                this.rpgManageDevices.Text = global::RenveFen.Client.CarbonX.CarbonxManagerControl.ACTIVITY_DEVICES_NODE_NAME;
                // 
                // rpgPeriod
                // 
                this.rpgPeriod.ItemLinks.Add(this.bbiCreateTaxPeriod);
                this.rpgPeriod.ItemLinks.Add(this.bbiDeletePeriod);
                this.rpgPeriod.Name = "rpgPeriod";
                this.rpgPeriod.Text = global::RenveFen.Client.CarbonX.CarbonxManagerControl.YEARS_PERIODS_NODE_NAME;
                // 
                // rpView
                // 
                this.rpView.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgAppearance,
            this.rpgMisc,
            this.rpgPDF,
            this.rpgFuture});
                this.rpView.Name = "rpView";
                this.rpView.Text = "View";
                // 
                // rpgAppearance
                // 
                this.rpgAppearance.AllowTextClipping = false;
                this.rpgAppearance.CaptionButtonVisible = DevExpress.Utils.DefaultBoolean.True;
                this.rpgAppearance.ItemLinks.Add(this.skinDropDownButtonItem);
                this.rpgAppearance.ItemLinks.Add(this.skinPaletteRibbonGalleryBarItem);
                this.rpgAppearance.Name = "rpgAppearance";
                this.rpgAppearance.Text = "Appearance";
                this.rpgAppearance.Visible = false;
                // 
                // rpgMisc
                // 
                this.rpgMisc.ItemLinks.Add(this.bbiRefreshTree);
                this.rpgMisc.Name = "rpgMisc";
                this.rpgMisc.Text = "Navigation Tree";
                // 
                // rpgPDF
                // 
                this.rpgPDF.ItemLinks.Add(this.DA180Selection);
                this.rpgPDF.ItemLinks.Add(this.barButtonViewPDFSample);
                this.rpgPDF.Name = "rpgPDF";
                this.rpgPDF.Text = "PDF Reports";
                // 
                // rpgFuture
                // 
                this.rpgFuture.ItemLinks.Add(this.barButtonItem1);
                this.rpgFuture.Name = "rpgFuture";
                this.rpgFuture.Text = "ribbonPageGroup3";
                this.rpgFuture.Visible = false;
                // 
                // repositoryItemComboBox1
                // 
                this.repositoryItemComboBox1.AutoHeight = false;
                this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                                                                                                                     new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
                this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
                // 
                // repositoryItemCheckedComboBoxEdit2
                // 
                this.repositoryItemCheckedComboBoxEdit2.AutoHeight = false;
                this.repositoryItemCheckedComboBoxEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                                                                                                                                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
                this.repositoryItemCheckedComboBoxEdit2.Name = "repositoryItemCheckedComboBoxEdit2";
                // 
                // ribbonStatusBar
                // 
                this.ribbonStatusBar.Location = new System.Drawing.Point(0, 1377);
                this.ribbonStatusBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.ribbonStatusBar.Name = "ribbonStatusBar";
                this.ribbonStatusBar.Ribbon = this.ribbonControl;
                this.ribbonStatusBar.Size = new System.Drawing.Size(2738, 38);
                // 
                // mainAccordionGroup
                // 
                this.mainAccordionGroup.Expanded = true;
                this.mainAccordionGroup.HeaderVisible = false;
                this.mainAccordionGroup.Name = "mainAccordionGroup";
                this.mainAccordionGroup.Text = "mainGroup";
                // 
                // lcRoot
                // 
                this.lcRoot.AllowCustomization = false;
                this.lcRoot.Controls.Add(this.nfContent);
                this.lcRoot.Controls.Add(this.treeList);
                this.lcRoot.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lcRoot.Location = new System.Drawing.Point(0, 236);
                this.lcRoot.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.lcRoot.Name = "lcRoot";
                this.lcRoot.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(639, 715, 650, 400);
                this.lcRoot.Root = this.Root;
                this.lcRoot.Size = new System.Drawing.Size(2738, 1141);
                this.lcRoot.TabIndex = 3;
                this.lcRoot.Text = "layoutControl1";
                // 
                // nfContent
                // 
                this.nfContent.Controls.Add(this.npDefault);
                this.nfContent.Location = new System.Drawing.Point(549, 3);
                this.nfContent.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.nfContent.Name = "nfContent";
                this.nfContent.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.npDefault});
                this.nfContent.SelectedPage = this.npDefault;
                this.nfContent.Size = new System.Drawing.Size(2186, 1135);
                this.nfContent.TabIndex = 8;
                this.nfContent.Text = "navigationFrame1";
                this.nfContent.TransitionAnimationProperties.FrameInterval = 1000;
                // 
                // npDefault
                // 
                this.npDefault.Controls.Add(this.placeholderControl);
                this.npDefault.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.npDefault.Name = "npDefault";
                this.npDefault.Size = new System.Drawing.Size(2186, 1135);
                // 
                // placeholderControl
                // 
                this.placeholderControl.Dock = System.Windows.Forms.DockStyle.Fill;
                this.placeholderControl.Location = new System.Drawing.Point(0, 0);
                this.placeholderControl.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
                this.placeholderControl.Name = "placeholderControl";
                this.placeholderControl.Size = new System.Drawing.Size(2186, 1135);
                this.placeholderControl.TabIndex = 0;
                // 
                // treeList
                // 
                this.treeList.Appearance.Row.FontSizeDelta = 3;
                this.treeList.Appearance.Row.Options.UseFont = true;
                this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcName});
                this.treeList.FixedLineWidth = 3;
                treeListFormatRule1.Name = "Format0";
                formatConditionRuleValue1.PredefinedName = "Yellow Fill, Yellow Text";
                treeListFormatRule1.Rule = formatConditionRuleValue1;
                this.treeList.FormatRules.Add(treeListFormatRule1);
                this.treeList.HorzScrollStep = 4;
                this.treeList.Location = new System.Drawing.Point(3, 3);
                this.treeList.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.treeList.MenuManager = this.ribbonControl;
                this.treeList.MinWidth = 30;
                this.treeList.Name = "treeList";
                this.treeList.OptionsBehavior.Editable = false;
                this.treeList.OptionsBehavior.ReadOnly = true;
                this.treeList.OptionsView.ShowTreeLines = DevExpress.Utils.DefaultBoolean.False;
                this.treeList.Size = new System.Drawing.Size(525, 1135);
                this.treeList.TabIndex = 7;
                this.treeList.ToolTipController = this._toolTipController;
                this.treeList.TreeLevelWidth = 27;
                this.treeList.BeforeFocusNode += new DevExpress.XtraTreeList.BeforeFocusNodeEventHandler(this.treeList_BeforeFocusNode);
                this.treeList.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.treeList_AfterFocusNode);
                this.treeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.TreeListNodeCellStyleChange);
                this.treeList.SelectionChanged += new System.EventHandler(this.treeList1_SelectionChanged);
                // 
                // tlcName
                // 
                this.tlcName.Caption = "Name";
                this.tlcName.FieldName = "Name";
                this.tlcName.MinWidth = 30;
                this.tlcName.Name = "tlcName";
                this.tlcName.Visible = true;
                this.tlcName.VisibleIndex = 0;
                this.tlcName.Width = 112;
                // 
                // Root
                // 
                this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
                this.Root.GroupBordersVisible = false;
                this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.splitterItem1,
            this.layoutControlItem5,
            this.lciNavigation});
                this.Root.Name = "Root";
                this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
                this.Root.Size = new System.Drawing.Size(2738, 1141);
                this.Root.TextVisible = false;
                // 
                // splitterItem1
                // 
                this.splitterItem1.AllowHotTrack = true;
                this.splitterItem1.Location = new System.Drawing.Point(531, 0);
                this.splitterItem1.Name = "splitterItem1";
                this.splitterItem1.ShowSplitGlyph = DevExpress.Utils.DefaultBoolean.False;
                this.splitterItem1.Size = new System.Drawing.Size(15, 1141);
                // 
                // layoutControlItem5
                // 
                this.layoutControlItem5.Control = this.treeList;
                this.layoutControlItem5.Location = new System.Drawing.Point(0, 0);
                this.layoutControlItem5.Name = "layoutControlItem5";
                this.layoutControlItem5.Size = new System.Drawing.Size(531, 1141);
                this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
                this.layoutControlItem5.TextVisible = false;
                // 
                // lciNavigation
                // 
                this.lciNavigation.Control = this.nfContent;
                this.lciNavigation.Location = new System.Drawing.Point(546, 0);
                this.lciNavigation.Name = "lciNavigation";
                this.lciNavigation.Size = new System.Drawing.Size(2192, 1141);
                this.lciNavigation.TextSize = new System.Drawing.Size(0, 0);
                this.lciNavigation.TextVisible = false;
                // 
                // CarbonxManagerControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.lcRoot);
                this.Controls.Add(this.ribbonStatusBar);
                this.Controls.Add(this.ribbonControl);
                this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.Name = "CarbonxManagerControl";
                this.Size = new System.Drawing.Size(2738, 1415);
                this.Load += new System.EventHandler(this.CarbonxManagerControl_Load);
                ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEdit1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEdit2)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lcRoot)).EndInit();
                this.lcRoot.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.nfContent)).EndInit();
                this.nfContent.ResumeLayout(false);
                this.npDefault.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.splitterItem1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.lciNavigation)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (System.Exception __hpc_e) {
                var __hpc_namesDouble = new string[] {
                        "$exception",
                    };
                object[] __hpc_valuesDouble = new object[] {
                        __hpc_e,
                    };
                __telemetry_attributes = new[] {
                    System.Tuple.Create("traceLevel", "2"),
                };
                if (CarbonxManagerControlTracer.ShouldTrace("InitializeComponent()", __telemetry_attributes, __hpc_namesDouble, __hpc_valuesDouble)) {
                    CarbonxManagerControlTracer.TraceLeave("InitializeComponent()", __telemetry_attributes, __hpc_start_ticks, System.Diagnostics.Stopwatch.GetTimestamp(), __hpc_namesDouble, __hpc_valuesDouble);
                }
                throw;
            }
            __telemetry_attributes = new[] {
                System.Tuple.Create("traceLevel", "2"),
            };
            if (CarbonxManagerControlTracer.ShouldTrace("InitializeComponent()", __telemetry_attributes, null, null)) {
                CarbonxManagerControlTracer.TraceLeave("InitializeComponent()", __telemetry_attributes, __hpc_start_ticks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

    }
}
