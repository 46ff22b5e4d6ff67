using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Layout of the mapping manager (the fields are declared in MappingSelector.cs): a caption bar, a tool bar
    /// (go to workbook, delete mapping, find, reset layout, draw connectors, hide), the master grid of mappable
    /// cells (gridView1, bound to CalculationMappingManager.MappableRecord) whose detail rows are the linked
    /// calculation items (LinkedEndpoints), and a status bar.
    /// </summary>
    public partial class MappingSelector
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList = new ImageList(this.components);
            this.DragImageOverlays = new ImageList(this.components);
            this.RootGridControll = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barCaptionHolder = new DevExpress.XtraBars.Bar();
            this.barUserControlHeader = new DevExpress.XtraBars.BarHeaderItem();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.goToWorkbookButton = new DevExpress.XtraBars.BarButtonItem();
            this.btnDeleteMapping = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonFind = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonResetLayout = new DevExpress.XtraBars.BarButtonItem();
            this.drawConnectorToggle = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.hideWindowButton = new DevExpress.XtraBars.BarButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.StatusLabel = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.popupNavMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
            this.LockedPicture = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.RootGridControll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupNavMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LockedPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList: 0 mapped cell, 1 balance grouping open, 2 balance grouping close, 3 lookup cell
            // 
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(16, 16);
            this.imageList.Images.Add("MappedCell_ListIcon.png", RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappedCellBitmap24 ?? new Bitmap(16, 16));
            this.imageList.Images.Add("BalanceGroupingOpen_ListIcon.png", new Bitmap(16, 16));
            this.imageList.Images.Add("BalanceGroupingClose_ListIcon.png", new Bitmap(16, 16));
            this.imageList.Images.Add("LookupCell_ListIcon.png", RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.MappableCellBitmap24 ?? new Bitmap(16, 16));
            // 
            // DragImageOverlays
            // 
            this.DragImageOverlays.ColorDepth = ColorDepth.Depth32Bit;
            this.DragImageOverlays.ImageSize = new Size(24, 24);
            // 
            // RootGridControll: master rows are the mappable cells, detail rows their linked calculation items
            // 
            this.RootGridControll.Dock = DockStyle.Fill;
            this.RootGridControll.MainView = this.gridView1;
            this.RootGridControll.Name = "RootGridControll";
            this.RootGridControll.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView1 });
            this.RootGridControll.MouseClick += new MouseEventHandler(this.gridControl1_MouseClick);
            this.RootGridControll.MouseDoubleClick += new MouseEventHandler(this.gridControl1_MouseDoubleClick);
            this.RootGridControll.MouseDown += new MouseEventHandler(this.gridControl1_MouseDown);
            this.RootGridControll.MouseMove += new MouseEventHandler(this.gridControl1_MouseMove);
            this.RootGridControll.MouseUp += new MouseEventHandler(this.gridControl1_MouseUp);
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                this.gridColumn1, this.gridColumn2, this.gridColumn3, this.gridColumn4,
                this.gridColumn5, this.gridColumn6, this.gridColumn7, this.gridColumn8 });
            this.gridView1.GridControl = this.RootGridControll;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = true;
            this.gridView1.RowClick += new DevExpress.XtraGrid.Views.Grid.RowClickEventHandler(this.gridView1_RowClick);
            // 
            // columns (FieldName = MappableRecord property)
            // 
            this.gridColumn1.Caption = "Cell Name";
            this.gridColumn1.FieldName = "Name";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn2.Caption = "Mapped";
            this.gridColumn2.FieldName = "MappedCount";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.ReadOnly = true;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            this.gridColumn3.Caption = "Invalid";
            this.gridColumn3.FieldName = "IsInvalid";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.ReadOnly = true;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            this.gridColumn4.Caption = "Value";
            this.gridColumn4.FieldName = "Value";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.ReadOnly = true;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 3;
            this.gridColumn5.Caption = "Recon/Datasheet";
            this.gridColumn5.FieldName = "SheetName";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.ReadOnly = true;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 4;
            this.gridColumn6.Caption = "Lookup Key";
            this.gridColumn6.FieldName = "LookupKey";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.OptionsColumn.ReadOnly = true;
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 5;
            this.gridColumn7.Caption = " ";
            this.gridColumn7.FieldName = "Icon";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.OptionsColumn.ReadOnly = true;
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 6;
            this.gridColumn8.Caption = "Cell";
            this.gridColumn8.FieldName = "SheetLocation";
            this.gridColumn8.Name = "gridColumn8";
            this.gridColumn8.OptionsColumn.ReadOnly = true;
            this.gridColumn8.Visible = true;
            this.gridColumn8.VisibleIndex = 7;
            // 
            // barManager
            // 
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] { this.barCaptionHolder, this.bar1, this.bar2 });
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                this.barUserControlHeader, this.goToWorkbookButton, this.btnDeleteMapping, this.barButtonFind, this.barSubItem1,
                this.barButtonResetLayout, this.drawConnectorToggle, this.barButtonItem1, this.hideWindowButton, this.StatusLabel });
            this.barManager.StatusBar = this.bar2;
            // 
            // barCaptionHolder / barUserControlHeader
            // 
            this.barCaptionHolder.BarName = "Caption";
            this.barCaptionHolder.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barCaptionHolder.AddItem(this.barUserControlHeader);
            this.barUserControlHeader.Caption = "Mapping Manager:";
            this.barUserControlHeader.Name = "barUserControlHeader";
            // 
            // bar1: tools
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.AddItem(this.goToWorkbookButton);
            this.bar1.AddItem(this.btnDeleteMapping);
            this.bar1.AddItem(this.barButtonFind);
            this.bar1.AddItem(this.barSubItem1);
            this.bar1.AddItem(this.hideWindowButton);
            this.goToWorkbookButton.Caption = "Go To Workbook";
            this.goToWorkbookButton.Name = "goToWorkbookButton";
            this.goToWorkbookButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.goToWorkbookButton_ItemClick);
            this.btnDeleteMapping.Caption = "Delete Selected Mapping";
            this.btnDeleteMapping.Enabled = false;
            this.btnDeleteMapping.Name = "btnDeleteMapping";
            this.btnDeleteMapping.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDeleteMapping_ItemClick);
            this.barButtonFind.Caption = "Find";
            this.barButtonFind.Name = "barButtonFind";
            this.barButtonFind.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonFind_ItemClick);
            this.barSubItem1.Caption = "Options";
            this.barSubItem1.Name = "barSubItem1";
            this.barSubItem1.AddItem(this.drawConnectorToggle);
            this.barSubItem1.AddItem(this.barButtonResetLayout);
            this.barSubItem1.AddItem(this.barButtonItem1);
            this.drawConnectorToggle.Caption = "Draw Connectors";
            this.drawConnectorToggle.Name = "drawConnectorToggle";
            this.barButtonResetLayout.Caption = "Reset Layout";
            this.barButtonResetLayout.Name = "barButtonResetLayout";
            this.barButtonResetLayout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonResetLayout_ItemClick);
            this.barButtonItem1.Caption = "Refresh";
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem1_ItemClick);
            this.hideWindowButton.Caption = "Hide";
            this.hideWindowButton.Name = "hideWindowButton";
            this.hideWindowButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.hideWindowButton_ItemClick);
            // 
            // bar2: status
            // 
            this.bar2.BarName = "Status";
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar2.AddItem(this.StatusLabel);
            this.StatusLabel.Caption = "Workbook is up to date.";
            this.StatusLabel.Name = "StatusLabel";
            // 
            // popupNavMenu
            // 
            this.popupNavMenu.Manager = this.barManager;
            this.popupNavMenu.Name = "popupNavMenu";
            // 
            // LockedPicture: covers the grid while the shown screen has no mapping options
            // 
            this.LockedPicture.BackColor = SystemColors.Control;
            this.LockedPicture.Dock = DockStyle.Fill;
            this.LockedPicture.Name = "LockedPicture";
            this.LockedPicture.TabStop = false;
            this.LockedPicture.Visible = false;
            // 
            // MappingSelector
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.LockedPicture);
            this.Controls.Add(this.RootGridControll);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "MappingSelector";
            this.Size = new Size(900, 420);
            this.Load += new System.EventHandler(this.MappingSelector_Load);
            this.EnabledChanged += new System.EventHandler(this.MappingSelector_EnabledChanged);
            ((System.ComponentModel.ISupportInitialize)(this.RootGridControll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupNavMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LockedPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
