/*
 * Lays out the importer form with source pane, previews, issue list and buttons.
 */
using System;
using RenveFen.Client.Forms.Base;

namespace RenveFen.Client.Forms.Integration
{
  public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
  {
    /// <summary>
    /// BeginInit/EndInit pairs defer layout until every property is set.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase1 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
      DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition1 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
      DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition2 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
      DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement1 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
      DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
      DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
      DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase2 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
      DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition3 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
      DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition4 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
      DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement3 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
      DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement4 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
      DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
      DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase3 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
      DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition5 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
      DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition6 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
      DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement5 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
      DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement6 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
      DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition3 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (DataSheetImporter2));
      this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.openFileDialogExcel = new System.Windows.Forms.OpenFileDialog();
      this.lcRoot = new DevExpress.XtraLayout.LayoutControl();
      this.propertyGridControl1 = new DevExpress.XtraVerticalGrid.PropertyGridControl();
      this.riceDefaultBoolean = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
      this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.bciAutomaticallyRefreshData = new DevExpress.XtraBars.BarCheckItem();
      this.ricbSourceColumns = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
      this.ricbCultures = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
      this.category = new DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow();
      this.row6 = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
      this.row7 = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
      this.row1 = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
      this.category1 = new DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow();
      this.row = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
      this.sbCredentialManager = new DevExpress.XtraEditors.SimpleButton();
      this.sbImport = new DevExpress.XtraEditors.SimpleButton();
      this.sbCancel = new DevExpress.XtraEditors.SimpleButton();
      this.clbcIssues = new DevExpress.XtraEditors.CheckedListBoxControl();
      this.luePreviousImports = new DevExpress.XtraEditors.LookUpEdit();
      this.ddbRefreshData = new DevExpress.XtraEditors.DropDownButton();
      this.pmRefreshButton = new DevExpress.XtraBars.PopupMenu(this.components);
      this.lblVersion = new System.Windows.Forms.Label();
      this.navigationPaneSource = new DevExpress.XtraBars.Navigation.NavigationPane();
      this.DataSheetPreviewBook = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
      this.dataGridView1 = new System.Windows.Forms.DataGridView();
      this.btnViewDataImported = new System.Windows.Forms.Button();
      this.seResultsLimit = new DevExpress.XtraEditors.SpinEdit();
      this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lcgSourceDetails = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lciSource = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciRefresh = new DevExpress.XtraLayout.LayoutControlItem();
      this.lcgImportDetails = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lciViewDataImported = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciLastRunValue = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciPreviousImports = new DevExpress.XtraLayout.LayoutControlItem();
      this.PreviewPanelDevx = new DevExpress.XtraLayout.LayoutControlGroup();
      this.splitterItem1 = new DevExpress.XtraLayout.SplitterItem();
      this.lcgDataSourcePreview = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lciSourcePreview = new DevExpress.XtraLayout.LayoutControlItem();
      this.lcgDataSheetPreview = new DevExpress.XtraLayout.LayoutControlGroup();
      this.lciSheetPreview = new DevExpress.XtraLayout.LayoutControlItem();
      this.sliNewRowCount = new DevExpress.XtraLayout.SimpleLabelItem();
      this.lciResultsLimit = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciIssues = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciColumnProperties = new DevExpress.XtraLayout.LayoutControlItem();
      this.splitterItem2 = new DevExpress.XtraLayout.SplitterItem();
      this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
      this.lciImportButton = new DevExpress.XtraLayout.LayoutControlItem();
      this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
      this.lciCredentialManager = new DevExpress.XtraLayout.LayoutControlItem();
      this.imageListSmallIcons = new System.Windows.Forms.ImageList(this.components);
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
      ((System.ComponentModel.ISupportInitialize) this.repositoryItemTextEdit1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lcRoot).BeginInit();
      this.lcRoot.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize) this.propertyGridControl1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.riceDefaultBoolean).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.barManager1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.ricbSourceColumns).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.ricbCultures).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.clbcIssues).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.luePreviousImports.Properties).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.pmRefreshButton).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.navigationPaneSource).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.dataGridView1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.seResultsLimit.Properties).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.layoutControlGroup1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgSourceDetails).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciSource).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciRefresh).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgImportDetails).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciViewDataImported).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciLastRunValue).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciPreviousImports).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.PreviewPanelDevx).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.splitterItem1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgDataSourcePreview).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciSourcePreview).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgDataSheetPreview).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciSheetPreview).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.sliNewRowCount).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciResultsLimit).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciIssues).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciColumnProperties).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.splitterItem2).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.layoutControlItem1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciImportButton).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.emptySpaceItem1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.lciCredentialManager).BeginInit();
      ((System.ComponentModel.ISupportInitialize) this.behaviorManager1).BeginInit();
      this.SuspendLayout();
      this.repositoryItemTextEdit1.Appearance.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
      this.repositoryItemTextEdit1.Appearance.Options.UseBorderColor = true;
      this.repositoryItemTextEdit1.AutoHeight = false;
      this.repositoryItemTextEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
      this.openFileDialog1.FileName = "openFileDialog1";
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.propertyGridControl1);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.sbCredentialManager);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.sbImport);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.sbCancel);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.clbcIssues);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.luePreviousImports);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.ddbRefreshData);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.lblVersion);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.navigationPaneSource);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.DataSheetPreviewBook);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.dataGridView1);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.btnViewDataImported);
      this.lcRoot.Controls.Add((System.Windows.Forms.Control) this.seResultsLimit);
      this.lcRoot.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lcRoot.Location = new System.Drawing.Point(0, 0);
      this.lcRoot.Name = "lcRoot";
      this.lcRoot.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle?(new System.Drawing.Rectangle(717, 28, 650, 738));
      this.lcRoot.Root = this.layoutControlGroup1;
      this.lcRoot.Size = new System.Drawing.Size(1376, 752);
      this.lcRoot.TabIndex = 24;
      this.lcRoot.Text = "layoutControl1";
      this.propertyGridControl1.ActiveViewType = DevExpress.XtraVerticalGrid.PropertyGridView.Office;
      this.propertyGridControl1.AutoGenerateRows = false;
      this.propertyGridControl1.Cursor = System.Windows.Forms.Cursors.Default;
      this.propertyGridControl1.DefaultEditors.AddRange(new DevExpress.XtraVerticalGrid.Rows.DefaultEditor[1]
      {
         new DevExpress.XtraVerticalGrid.Rows.DefaultEditor(typeof (bool),
         (DevExpress.XtraEditors.Repository.RepositoryItem) this.riceDefaultBoolean)
      });
      this.propertyGridControl1.Location = new System.Drawing.Point(1130, 89);
      this.propertyGridControl1.LookAndFeel.SkinName = "The Bezier";
      this.propertyGridControl1.LookAndFeel.UseDefaultLookAndFeel = false;
      this.propertyGridControl1.MenuManager = (DevExpress.Utils.Menu.IDXMenuManager)this.barManager1;
      this.propertyGridControl1.Name = "propertyGridControl1";
      this.propertyGridControl1.OptionsView.AllowReadOnlyRowAppearance = DevExpress.Utils.DefaultBoolean.True;
      this.propertyGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[3]
      {
         (DevExpress.XtraEditors.Repository.RepositoryItem) this.ricbSourceColumns,
         (DevExpress.XtraEditors.Repository.RepositoryItem) this.ricbCultures,
         (DevExpress.XtraEditors.Repository.RepositoryItem) this.riceDefaultBoolean
      });
      this.propertyGridControl1.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[2]
      {
         (DevExpress.XtraVerticalGrid.Rows.BaseRow) this.category,
         (DevExpress.XtraVerticalGrid.Rows.BaseRow) this.category1
      });
      this.propertyGridControl1.Size = new System.Drawing.Size(222, 283);
      this.propertyGridControl1.TabIndex = 43;
      this.riceDefaultBoolean.AutoHeight = false;
      this.riceDefaultBoolean.Name = "riceDefaultBoolean";
      this.barManager1.DockControls.Add(this.barDockControlTop);
      this.barManager1.DockControls.Add(this.barDockControlBottom);
      this.barManager1.DockControls.Add(this.barDockControlLeft);
      this.barManager1.DockControls.Add(this.barDockControlRight);
      this.barManager1.Form = (System.Windows.Forms.Control) this;
      this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[1]
      {
         (DevExpress.XtraBars.BarItem) this.bciAutomaticallyRefreshData
      });
      this.barManager1.MaxItemId = 1;
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Manager = this.barManager1;
      this.barDockControlTop.Size = new System.Drawing.Size(1376, 0);
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 752);
      this.barDockControlBottom.Manager = this.barManager1;
      this.barDockControlBottom.Size = new System.Drawing.Size(1376, 0);
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
      this.barDockControlLeft.Manager = this.barManager1;
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 752);
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.barDockControlRight.Location = new System.Drawing.Point(1376, 0);
      this.barDockControlRight.Manager = this.barManager1;
      this.barDockControlRight.Size = new System.Drawing.Size(0, 752);
      this.bciAutomaticallyRefreshData.Caption = "Automatically refresh data when options change";
      this.bciAutomaticallyRefreshData.Id = 0;
      this.bciAutomaticallyRefreshData.Name = "bciAutomaticallyRefreshData";
      this.bciAutomaticallyRefreshData.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.bciAutomaticallyRefreshData_CheckedChanged);
      this.ricbSourceColumns.Appearance.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
      this.ricbSourceColumns.Appearance.Options.UseBorderColor = true;
      this.ricbSourceColumns.AutoHeight = false;
      this.ricbSourceColumns.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.ricbSourceColumns.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
      {
         new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
      });
      this.ricbSourceColumns.Name = "ricbSourceColumns";
      this.ricbCultures.Appearance.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
      this.ricbCultures.Appearance.Options.UseBorderColor = true;
      this.ricbCultures.AutoHeight = false;
      this.ricbCultures.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.ricbCultures.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
      {
         new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
      });
      this.ricbCultures.Name = "ricbCultures";
      this.category.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[3]
      {
         (DevExpress.XtraVerticalGrid.Rows.BaseRow) this.row6,
         (DevExpress.XtraVerticalGrid.Rows.BaseRow) this.row7,
         (DevExpress.XtraVerticalGrid.Rows.BaseRow) this.row1
      });
      this.category.Name = "category";
      this.category.Properties.Caption = "Datasheet Mapping";
      this.row6.IsChildRowsLoaded = true;
      this.row6.Name = "row6";
      this.row6.Properties.Caption = "Source column";
      this.row6.Properties.RowEdit = (DevExpress.XtraEditors.Repository.RepositoryItem) this.ricbSourceColumns;
      this.row7.IsChildRowsLoaded = true;
      this.row7.Name = "row7";
      this.row7.Properties.Caption = "Is unique key?";
      this.row7.Properties.RowEdit = (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemTextEdit1;
      this.row1.IsChildRowsLoaded = true;
      this.row1.Name = "row1";
      this.row1.Properties.Caption = "Is recon value column?";
      this.category1.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[1]
      {
         (DevExpress.XtraVerticalGrid.Rows.BaseRow) this.row
      });
      this.category1.Name = "category1";
      this.category1.Properties.Caption = "Import Settings";
      this.row.IsChildRowsLoaded = true;
      this.row.Name = "row";
      this.row.Properties.Caption = "Number formatting culture";
      this.row.Properties.RowEdit = (DevExpress.XtraEditors.Repository.RepositoryItem)this.ricbCultures;
      this.sbCredentialManager.AutoWidthInLayoutControl = true;
      this.sbCredentialManager.Location = new System.Drawing.Point(12, 718);
      this.sbCredentialManager.Name = "sbCredentialManager";
      this.sbCredentialManager.Size = new System.Drawing.Size(109, 22);
      this.sbCredentialManager.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.sbCredentialManager.TabIndex = 42;
      this.sbCredentialManager.Text = "Credential Manager";
      this.sbCredentialManager.Click += new System.EventHandler(this.sbCredentialManager_Click);
      this.sbImport.ImageOptions.Image = (System.Drawing.Image) RenveFen.Client.Properties.Resources.sortgroupheader_16x16;
      this.sbImport.Location = new System.Drawing.Point(1110, 718);
      this.sbImport.MaximumSize = new System.Drawing.Size(150, 0);
      this.sbImport.MinimumSize = new System.Drawing.Size(150, 0);
      this.sbImport.Name = "sbImport";
      this.sbImport.Size = new System.Drawing.Size(150, 22);
      this.sbImport.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.sbImport.TabIndex = 38;
      this.sbImport.Text = "Import";
      this.sbImport.Click += new System.EventHandler(this.sbImport_Click);
      this.sbCancel.ImageOptions.Image = (System.Drawing.Image) RenveFen.Client.Properties.Resources.cancel_16x16;
      this.sbCancel.Location = new System.Drawing.Point(1264, 718);
      this.sbCancel.MaximumSize = new System.Drawing.Size(100, 0);
      this.sbCancel.MinimumSize = new System.Drawing.Size(100, 0);
      this.sbCancel.Name = "sbCancel";
      this.sbCancel.Size = new System.Drawing.Size(100, 22);
      this.sbCancel.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.sbCancel.TabIndex = 37;
      this.sbCancel.Text = "Cancel";
      this.sbCancel.Click += new System.EventHandler(this.sbCancel_Click);
      this.clbcIssues.CheckMember = "Checked";
      this.clbcIssues.DataSource = (object)typeof (DataSheetImporter2.UnmappedKeyIssue);
      this.clbcIssues.DisplayMember = "Message";
      this.clbcIssues.ItemHeight = 19;
      this.clbcIssues.Location = new System.Drawing.Point(1130, 392);
      this.clbcIssues.Name = "clbcIssues";
      this.clbcIssues.Size = new System.Drawing.Size(222, 310);
      this.clbcIssues.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.clbcIssues.TabIndex = 35;
      tableColumnDefinition1.Length.Value = 32.0;
      tableColumnDefinition2.Length.Value = 152.0;
      itemTemplateBase1.Columns.Add(tableColumnDefinition1);
      itemTemplateBase1.Columns.Add(tableColumnDefinition2);
      templatedItemElement1.ColumnIndex = 1;
      templatedItemElement1.FieldName = "Message";
      templatedItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
      templatedItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomOutside;
      templatedItemElement1.Text = "Message";
      templatedItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
      templatedItemElement2.FieldName = (string) null;
      templatedItemElement2.ImageOptions.Image = (System.Drawing.Image) RenveFen.Client.Properties.Resources.deletesheetrows_16x16;
      templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
      templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
      templatedItemElement2.Text = "";
      templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
      itemTemplateBase1.Elements.Add(templatedItemElement1);
      itemTemplateBase1.Elements.Add(templatedItemElement2);
      itemTemplateBase1.Name = "DeletedRow";
      itemTemplateBase1.Rows.Add(tableRowDefinition1);
      tableColumnDefinition3.Length.Value = 32.0;
      tableColumnDefinition4.Length.Value = 152.0;
      itemTemplateBase2.Columns.Add(tableColumnDefinition3);
      itemTemplateBase2.Columns.Add(tableColumnDefinition4);
      templatedItemElement3.ColumnIndex = 1;
      templatedItemElement3.FieldName = "Message";
      templatedItemElement3.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
      templatedItemElement3.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
      templatedItemElement3.Text = "Message";
      templatedItemElement3.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
      templatedItemElement4.FieldName = (string) null;
      templatedItemElement4.ImageOptions.Image = (System.Drawing.Image) RenveFen.Client.Properties.Resources.new_star;
      templatedItemElement4.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
      templatedItemElement4.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
      templatedItemElement4.Text = "";
      templatedItemElement4.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
      itemTemplateBase2.Elements.Add(templatedItemElement3);
      itemTemplateBase2.Elements.Add(templatedItemElement4);
      itemTemplateBase2.Name = "UnmappedKey";
      itemTemplateBase2.Rows.Add(tableRowDefinition2);
      tableColumnDefinition5.Length.Value = 32.0;
      tableColumnDefinition6.Length.Value = 152.0;
      itemTemplateBase3.Columns.Add(tableColumnDefinition5);
      itemTemplateBase3.Columns.Add(tableColumnDefinition6);
      templatedItemElement5.ColumnIndex = 1;
      templatedItemElement5.FieldName = "Message";
      templatedItemElement5.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
      templatedItemElement5.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
      templatedItemElement5.Text = "Message";
      templatedItemElement5.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
      templatedItemElement6.FieldName = (string) null;
      templatedItemElement6.ImageOptions.Image = (System.Drawing.Image) RenveFen.Client.Properties.Resources.cross;
      templatedItemElement6.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
      templatedItemElement6.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
      templatedItemElement6.Text = "";
      templatedItemElement6.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
      itemTemplateBase3.Elements.Add(templatedItemElement5);
      itemTemplateBase3.Elements.Add(templatedItemElement6);
      itemTemplateBase3.Name = "NotUniqueKey";
      itemTemplateBase3.Rows.Add(tableRowDefinition3);
      this.clbcIssues.Templates.Add(itemTemplateBase1);
      this.clbcIssues.Templates.Add(itemTemplateBase2);
      this.clbcIssues.Templates.Add(itemTemplateBase3);
      this.clbcIssues.ItemChecking += new DevExpress.XtraEditors.Controls.ItemCheckingEventHandler(this.clbcIssues_ItemChecking);
      this.clbcIssues.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.clbcIssues_ItemCheck);
      this.clbcIssues.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.clbcIssues_MeasureItem);
      this.clbcIssues.CustomItemTemplate += new DevExpress.XtraEditors.CustomItemTemplateEventHandler(this.clbcIssues_CustomItemTemplate);
      this.luePreviousImports.Location = new System.Drawing.Point(140, 12);
      this.luePreviousImports.MenuManager = (DevExpress.Utils.Menu.IDXMenuManager)this.barManager1;
      this.luePreviousImports.Name = "luePreviousImports";
      this.luePreviousImports.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.luePreviousImports.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
      {
         new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
      });
      this.luePreviousImports.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[5]
      {
         new DevExpress.XtraEditors.Controls.LookUpColumnInfo("LastImportDate", "Last Import Date", 91, DevExpress.Utils.FormatType.DateTime, "yyyy/MM/dd", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
         new DevExpress.XtraEditors.Controls.LookUpColumnInfo("LastImportRunBy", "Last Import Run By", 102, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
         new DevExpress.XtraEditors.Controls.LookUpColumnInfo("DataSourceType", "Data Source Type", 96, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
         new DevExpress.XtraEditors.Controls.LookUpColumnInfo("MapVersion", "Map Version", 68, DevExpress.Utils.FormatType.Numeric, "", true, DevExpress.Utils.HorzAlignment.Far, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
         new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Id", "ID", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default)
      });
      this.luePreviousImports.Properties.DataSource = (object)typeof (RenveFen.Framework.Model.Entities.DataImportMapDefinition);
      this.luePreviousImports.Properties.DisplayMember = "LastImportDate";
      this.luePreviousImports.Properties.NullText = "click down arrow to view...";
      this.luePreviousImports.Properties.ValueMember = "LastImportDate";
      this.luePreviousImports.Size = new System.Drawing.Size(698, 20);
      this.luePreviousImports.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.luePreviousImports.TabIndex = 32;
      this.luePreviousImports.EditValueChanged += new System.EventHandler(this.luePreviousImports_EditValueChanged);
      this.ddbRefreshData.Cursor = System.Windows.Forms.Cursors.Default;
      this.ddbRefreshData.DropDownControl = (DevExpress.Utils.Menu.IDXDropDownControl)this.pmRefreshButton;
      this.ddbRefreshData.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("ddbRefreshData.ImageOptions.Image");
      this.ddbRefreshData.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
      this.ddbRefreshData.Location = new System.Drawing.Point(24, 666);
      this.ddbRefreshData.Name = "ddbRefreshData";
      this.ddbRefreshData.Size = new System.Drawing.Size(265, 36);
      this.ddbRefreshData.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.ddbRefreshData.TabIndex = 31;
      this.ddbRefreshData.Text = "Refresh data...";
      this.ddbRefreshData.Click += new System.EventHandler(this.ddbRefreshData_Click);
      this.pmRefreshButton.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[1]
      {
         new DevExpress.XtraBars.LinkPersistInfo(
         (DevExpress.XtraBars.BarItem) this.bciAutomaticallyRefreshData)
      });
      this.pmRefreshButton.Manager = (DevExpress.XtraBars.BarManager) this.barManager1;
      this.pmRefreshButton.Name = "pmRefreshButton";
      this.lblVersion.Location = new System.Drawing.Point(1106, 12);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new System.Drawing.Size(258, 20);
      this.lblVersion.TabIndex = 29;
      this.lblVersion.Text = "label1";
      this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.navigationPaneSource.AllowResize = false;
      this.navigationPaneSource.Location = new System.Drawing.Point(24, 73);
      this.navigationPaneSource.LookAndFeel.UseDefaultLookAndFeel = false;
      this.navigationPaneSource.Name = "navigationPaneSource";
      this.navigationPaneSource.PageProperties.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 16f);
      this.navigationPaneSource.PageProperties.AppearanceCaption.Options.UseFont = true;
      this.navigationPaneSource.PageProperties.ShowCollapseButton = false;
      this.navigationPaneSource.PageProperties.ShowExpandButton = false;
      this.navigationPaneSource.RegularSize = new System.Drawing.Size(265, 593);
      this.navigationPaneSource.SelectedPage = (DevExpress.XtraBars.Navigation.NavigationPage) null;
      this.navigationPaneSource.Size = new System.Drawing.Size(265, 589);
      this.navigationPaneSource.TabIndex = 27;
      this.navigationPaneSource.Text = "navigationPane1";
      this.navigationPaneSource.StateChanging += new DevExpress.XtraBars.Navigation.StateChangingEventHandler(this.navigationPaneSource_StateChanging);
      this.DataSheetPreviewBook.Location = new System.Drawing.Point(339, 392);
      this.DataSheetPreviewBook.MenuManager = (DevExpress.Utils.Menu.IDXMenuManager)this.barManager1;
      this.DataSheetPreviewBook.Name = "DataSheetPreviewBook";
      this.DataSheetPreviewBook.Options.Behavior.Column.AutoFit = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Column.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Column.Hide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Column.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Column.Resize = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Column.Unhide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Comment.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Comment.Edit = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Comment.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Comment.Move = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Comment.Resize = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Comment.ShowHide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.CreateNew = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Cut = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Drop = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Paste = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Row.AutoFit = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Row.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Row.Hide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Row.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Row.Resize = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Row.Unhide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.ShowPopupMenu = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Worksheet.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Worksheet.Hide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Worksheet.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Worksheet.Rename = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Worksheet.TabColor = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Options.Behavior.Worksheet.Unhide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
      this.DataSheetPreviewBook.Size = new System.Drawing.Size(775, 274);
      this.DataSheetPreviewBook.TabIndex = 26;
      this.DataSheetPreviewBook.Text = "spreadsheetControl1";
      this.dataGridView1.AllowUserToAddRows = false;
      this.dataGridView1.AllowUserToDeleteRows = false;
      this.dataGridView1.AllowUserToResizeRows = false;
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Location = new System.Drawing.Point(339, 110);
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.ReadOnly = true;
      this.dataGridView1.RowHeadersWidth = 51;
      this.dataGridView1.Size = new System.Drawing.Size(775, 219);
      this.dataGridView1.TabIndex = 24;
      this.btnViewDataImported.Location = new System.Drawing.Point(842, 12);
      this.btnViewDataImported.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
      this.btnViewDataImported.Name = "btnViewDataImported";
      this.btnViewDataImported.Size = new System.Drawing.Size(132, 20);
      this.btnViewDataImported.TabIndex = 7;
      this.btnViewDataImported.Text = "View Previous Data Imported";
      this.btnViewDataImported.UseVisualStyleBackColor = true;
      this.btnViewDataImported.Click += new System.EventHandler(this.ViewDataImported_Click);
      this.seResultsLimit.EditValue = (object) new decimal(new int[4]
      {
         100,
         0,
         0,
         0
      });
      this.seResultsLimit.Location = new System.Drawing.Point(996, 670);
      this.seResultsLimit.MenuManager = (DevExpress.Utils.Menu.IDXMenuManager)this.barManager1;
      this.seResultsLimit.Name = "seResultsLimit";
      this.seResultsLimit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
      this.seResultsLimit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
      {
         new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
      });
      this.seResultsLimit.Properties.EditValueChangedDelay = 500;
      this.seResultsLimit.Properties.Increment = new decimal(new int[4]
      {
         10,
         0,
         0,
         0
      });
      this.seResultsLimit.Properties.IsFloatValue = false;
      this.seResultsLimit.Properties.Mask.EditMask = "N00";
      this.seResultsLimit.Size = new System.Drawing.Size(118, 20);
      this.seResultsLimit.StyleController = (DevExpress.XtraEditors.IStyleController) this.lcRoot;
      this.seResultsLimit.TabIndex = 36;
      this.seResultsLimit.EditValueChanged += new System.EventHandler(this.seResultsLimit_EditValueChanged);
      this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      this.layoutControlGroup1.GroupBordersVisible = false;
      this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[8]
      {
         (DevExpress.XtraLayout.BaseLayoutItem) this.lcgSourceDetails,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lcgImportDetails,
         (DevExpress.XtraLayout.BaseLayoutItem) this.PreviewPanelDevx,
         (DevExpress.XtraLayout.BaseLayoutItem) this.splitterItem2,
         (DevExpress.XtraLayout.BaseLayoutItem) this.layoutControlItem1,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciImportButton,
         (DevExpress.XtraLayout.BaseLayoutItem) this.emptySpaceItem1,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciCredentialManager
      });
      this.layoutControlGroup1.Name = "Root";
      this.layoutControlGroup1.Size = new System.Drawing.Size(1376, 752);
      this.layoutControlGroup1.TextVisible = false;
      this.lcgSourceDetails.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold);
      this.lcgSourceDetails.AppearanceGroup.Options.UseFont = true;
      this.lcgSourceDetails.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[2]
      {
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciSource,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciRefresh
      });
      this.lcgSourceDetails.Location = new System.Drawing.Point(0, 24);
      this.lcgSourceDetails.Name = "lcgSourceDetails";
      this.lcgSourceDetails.Size = new System.Drawing.Size(293, 682);
      this.lcgSourceDetails.Text = "Select data source";
      this.lciSource.Control = (System.Windows.Forms.Control) this.navigationPaneSource;
      this.lciSource.Location = new System.Drawing.Point(0, 0);
      this.lciSource.Name = "lciSource";
      this.lciSource.Size = new System.Drawing.Size(269, 593);
      this.lciSource.TextSize = new System.Drawing.Size(0, 0);
      this.lciSource.TextVisible = false;
      this.lciRefresh.Control = (System.Windows.Forms.Control)this.ddbRefreshData;
      this.lciRefresh.Location = new System.Drawing.Point(0, 593);
      this.lciRefresh.Name = "lciRefresh";
      this.lciRefresh.Size = new System.Drawing.Size(269, 40);
      this.lciRefresh.TextSize = new System.Drawing.Size(0, 0);
      this.lciRefresh.TextVisible = false;
      this.lcgImportDetails.GroupBordersVisible = false;
      this.lcgImportDetails.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[3]
      {
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciViewDataImported,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciLastRunValue,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciPreviousImports
      });
      this.lcgImportDetails.Location = new System.Drawing.Point(0, 0);
      this.lcgImportDetails.Name = "lcgImportDetails";
      this.lcgImportDetails.Size = new System.Drawing.Size(1356, 24);
      this.lciViewDataImported.Control = (System.Windows.Forms.Control)this.btnViewDataImported;
      this.lciViewDataImported.Location = new System.Drawing.Point(830, 0);
      this.lciViewDataImported.Name = "lciViewDataImported";
      this.lciViewDataImported.Size = new System.Drawing.Size(136, 24);
      this.lciViewDataImported.TextSize = new System.Drawing.Size(0, 0);
      this.lciViewDataImported.TextVisible = false;
      this.lciLastRunValue.Control = (System.Windows.Forms.Control) this.lblVersion;
      this.lciLastRunValue.Location = new System.Drawing.Point(966, 0);
      this.lciLastRunValue.Name = "lciLastRunValue";
      this.lciLastRunValue.Size = new System.Drawing.Size(390, 24);
      this.lciLastRunValue.Text = "Last Run:";
      this.lciLastRunValue.TextSize = new System.Drawing.Size(116, 13);
      this.lciPreviousImports.Control = (System.Windows.Forms.Control)this.luePreviousImports;
      this.lciPreviousImports.Location = new System.Drawing.Point(0, 0);
      this.lciPreviousImports.Name = "lciPreviousImports";
      this.lciPreviousImports.Size = new System.Drawing.Size(830, 24);
      this.lciPreviousImports.Text = "Previous Imports:";
      this.lciPreviousImports.TextSize = new System.Drawing.Size(116, 13);
      this.PreviewPanelDevx.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[5]
      {
         (DevExpress.XtraLayout.BaseLayoutItem) this.splitterItem1,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lcgDataSourcePreview,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lcgDataSheetPreview,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciIssues,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciColumnProperties
      });
      this.PreviewPanelDevx.Location = new System.Drawing.Point(303, 24);
      this.PreviewPanelDevx.Name = "PreviewPanelDevx";
      this.PreviewPanelDevx.Size = new System.Drawing.Size(1053, 682);
      this.PreviewPanelDevx.Text = "Data Previews:";
      this.splitterItem1.AllowHotTrack = true;
      this.splitterItem1.IsCollapsible = DevExpress.Utils.DefaultBoolean.True;
      this.splitterItem1.Location = new System.Drawing.Point(0, 272);
      this.splitterItem1.Name = "splitterItem1";
      this.splitterItem1.Size = new System.Drawing.Size(803, 10);
      this.lcgDataSourcePreview.GroupStyle = DevExpress.Utils.GroupStyle.Light;
      this.lcgDataSourcePreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[1]
      {
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciSourcePreview
      });
      this.lcgDataSourcePreview.Location = new System.Drawing.Point(0, 0);
      this.lcgDataSourcePreview.Name = "lcgDataSourcePreview";
      this.lcgDataSourcePreview.Size = new System.Drawing.Size(803, 272);
      this.lcgDataSourcePreview.Text = "Data Source Preview";
      this.lciSourcePreview.Control = (System.Windows.Forms.Control)this.dataGridView1;
      this.lciSourcePreview.Location = new System.Drawing.Point(0, 0);
      this.lciSourcePreview.Name = "lciSourcePreview";
      this.lciSourcePreview.Size = new System.Drawing.Size(779, 223);
      this.lciSourcePreview.Text = "Source Data:";
      this.lciSourcePreview.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciSourcePreview.TextSize = new System.Drawing.Size(0, 0);
      this.lciSourcePreview.TextVisible = false;
      this.lcgDataSheetPreview.GroupStyle = DevExpress.Utils.GroupStyle.Light;
      this.lcgDataSheetPreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[3]
      {
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciSheetPreview,
         (DevExpress.XtraLayout.BaseLayoutItem) this.sliNewRowCount,
         (DevExpress.XtraLayout.BaseLayoutItem) this.lciResultsLimit
      });
      this.lcgDataSheetPreview.Location = new System.Drawing.Point(0, 282);
      this.lcgDataSheetPreview.Name = "lcgDataSheetPreview";
      this.lcgDataSheetPreview.Size = new System.Drawing.Size(803, 351);
      this.lcgDataSheetPreview.Text = "Datasheet Preview";
      this.lciSheetPreview.Control = (System.Windows.Forms.Control)this.DataSheetPreviewBook;
      this.lciSheetPreview.Location = new System.Drawing.Point(0, 0);
      this.lciSheetPreview.Name = "lciSheetPreview";
      this.lciSheetPreview.Size = new System.Drawing.Size(779, 278);
      this.lciSheetPreview.Text = "Datasheet Preview:";
      this.lciSheetPreview.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciSheetPreview.TextSize = new System.Drawing.Size(0, 0);
      this.lciSheetPreview.TextVisible = false;
      this.sliNewRowCount.AllowHotTrack = false;
      this.sliNewRowCount.Location = new System.Drawing.Point(0, 278);
      this.sliNewRowCount.Name = "sliNewRowCount";
      this.sliNewRowCount.Size = new System.Drawing.Size(529, 24);
      this.sliNewRowCount.TextSize = new System.Drawing.Size(116, 13);
      this.lciResultsLimit.Control = (System.Windows.Forms.Control)this.seResultsLimit;
      this.lciResultsLimit.Location = new System.Drawing.Point(529, 278);
      this.lciResultsLimit.Name = "lciResultsLimit";
      this.lciResultsLimit.Size = new System.Drawing.Size(250, 24);
      this.lciResultsLimit.Text = "Limit preview results:";
      this.lciResultsLimit.TextSize = new System.Drawing.Size(116, 13);
      this.lciIssues.Control = (System.Windows.Forms.Control)this.clbcIssues;
      this.lciIssues.Location = new System.Drawing.Point(803, 303);
      this.lciIssues.Name = "lciIssues";
      this.lciIssues.Size = new System.Drawing.Size(226, 330);
      this.lciIssues.Text = "Issues:";
      this.lciIssues.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciIssues.TextSize = new System.Drawing.Size(116, 13);
      this.lciColumnProperties.Control = (System.Windows.Forms.Control)this.propertyGridControl1;
      this.lciColumnProperties.Location = new System.Drawing.Point(803, 0);
      this.lciColumnProperties.Name = "lciColumnProperties";
      this.lciColumnProperties.Size = new System.Drawing.Size(226, 303);
      this.lciColumnProperties.Text = "Column Properties:";
      this.lciColumnProperties.TextLocation = DevExpress.Utils.Locations.Top;
      this.lciColumnProperties.TextSize = new System.Drawing.Size(116, 13);
      this.lciColumnProperties.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
      this.splitterItem2.AllowHotTrack = true;
      this.splitterItem2.IsCollapsible = DevExpress.Utils.DefaultBoolean.True;
      this.splitterItem2.Location = new System.Drawing.Point(293, 24);
      this.splitterItem2.Name = "splitterItem2";
      this.splitterItem2.Size = new System.Drawing.Size(10, 682);
      this.layoutControlItem1.Control = (System.Windows.Forms.Control)this.sbCancel;
      this.layoutControlItem1.Location = new System.Drawing.Point(1252, 706);
      this.layoutControlItem1.Name = "layoutControlItem1";
      this.layoutControlItem1.Size = new System.Drawing.Size(104, 26);
      this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
      this.layoutControlItem1.TextVisible = false;
      this.lciImportButton.Control = (System.Windows.Forms.Control)this.sbImport;
      this.lciImportButton.Location = new System.Drawing.Point(1098, 706);
      this.lciImportButton.Name = "lciImportButton";
      this.lciImportButton.Size = new System.Drawing.Size(154, 26);
      this.lciImportButton.TextSize = new System.Drawing.Size(0, 0);
      this.lciImportButton.TextVisible = false;
      this.emptySpaceItem1.AllowHotTrack = false;
      this.emptySpaceItem1.Location = new System.Drawing.Point(113, 706);
      this.emptySpaceItem1.Name = "emptySpaceItem1";
      this.emptySpaceItem1.Size = new System.Drawing.Size(985, 26);
      this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
      this.lciCredentialManager.Control = (System.Windows.Forms.Control)this.sbCredentialManager;
      this.lciCredentialManager.Location = new System.Drawing.Point(0, 706);
      this.lciCredentialManager.Name = "lciCredentialManager";
      this.lciCredentialManager.Size = new System.Drawing.Size(113, 26);
      this.lciCredentialManager.TextSize = new System.Drawing.Size(0, 0);
      this.lciCredentialManager.TextVisible = false;
      this.imageListSmallIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageListSmallIcons.ImageSize = new System.Drawing.Size(16, 16);
      this.imageListSmallIcons.TransparentColor = System.Drawing.Color.Transparent;
      this.dataGridViewTextBoxColumn1.HeaderText = "Destination Column";
      this.dataGridViewTextBoxColumn1.MinimumWidth = 100;
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      this.dataGridViewTextBoxColumn1.Width = 150;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1376, 752);
      this.Controls.Add((System.Windows.Forms.Control) this.lcRoot);
      this.Controls.Add((System.Windows.Forms.Control) this.barDockControlLeft);
      this.Controls.Add((System.Windows.Forms.Control) this.barDockControlRight);
      this.Controls.Add((System.Windows.Forms.Control) this.barDockControlBottom);
      this.Controls.Add((System.Windows.Forms.Control) this.barDockControlTop);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
      this.IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("DataSheetImporter2.IconOptions.Icon");
      this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.Name = "DataSheetImporter2";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Import External Data Into Worksheet [Name] For Period [Period]";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.Shown += new System.EventHandler(this.DataSheetImporter_Shown);
      ((System.ComponentModel.ISupportInitialize) this.repositoryItemTextEdit1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lcRoot).EndInit();
      this.lcRoot.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize) this.propertyGridControl1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.riceDefaultBoolean).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.barManager1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.ricbSourceColumns).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.ricbCultures).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.clbcIssues).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.luePreviousImports.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.pmRefreshButton).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.navigationPaneSource).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.dataGridView1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.seResultsLimit.Properties).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.layoutControlGroup1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgSourceDetails).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciSource).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciRefresh).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgImportDetails).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciViewDataImported).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciLastRunValue).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciPreviousImports).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.PreviewPanelDevx).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.splitterItem1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgDataSourcePreview).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciSourcePreview).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lcgDataSheetPreview).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciSheetPreview).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.sliNewRowCount).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciResultsLimit).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciIssues).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciColumnProperties).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.splitterItem2).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.layoutControlItem1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciImportButton).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.emptySpaceItem1).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.lciCredentialManager).EndInit();
      ((System.ComponentModel.ISupportInitialize) this.behaviorManager1).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
