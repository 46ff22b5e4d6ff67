using System;

namespace RenveFen.Forms.Integration
{
	//NOTE: DO NOT CHANGE THE NAMESPACE, We need to preserve existing user settings!!
	partial class DataSheetImporter2
	{
		/// <summary>
		///Designer Variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        #region "Windows Form Designer generated code "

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSheetImporter2));
			repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			openFileDialogExcel = new System.Windows.Forms.OpenFileDialog();
			lcRoot = new DevExpress.XtraLayout.LayoutControl();
			barManager1 = new DevExpress.XtraBars.BarManager(components);
			barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			bciAutomaticallyRefreshData = new DevExpress.XtraBars.BarCheckItem();
			propertyGridControl1 = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			riceDefaultBoolean = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			ricbSourceColumns = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			ricbCultures = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			category = new DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow();
			row6 = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
			row7 = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
			row1 = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
			category1 = new DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow();
			row = new DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow();
			sbCredentialManager = new DevExpress.XtraEditors.SimpleButton();
			sbDeletedKeysKeepAll = new DevExpress.XtraEditors.SimpleButton();
			sbDeletedKeysKeepNone = new DevExpress.XtraEditors.SimpleButton();
			sbImport = new DevExpress.XtraEditors.SimpleButton();
			sbCancel = new DevExpress.XtraEditors.SimpleButton();
			clbcIssues = new DevExpress.XtraEditors.CheckedListBoxControl();
			luePreviousImports = new DevExpress.XtraEditors.LookUpEdit();
			ddbRefreshData = new DevExpress.XtraEditors.DropDownButton();
			pmRefreshButton = new DevExpress.XtraBars.PopupMenu(components);
			lblVersion = new System.Windows.Forms.Label();
			navigationPaneSource = new DevExpress.XtraBars.Navigation.NavigationPane();
			DataSheetPreviewBook = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
			dataGridView1 = new System.Windows.Forms.DataGridView();
			btnViewDataImported = new System.Windows.Forms.Button();
			seResultsLimit = new DevExpress.XtraEditors.SpinEdit();
			layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
			lcgSourceDetails = new DevExpress.XtraLayout.LayoutControlGroup();
			lciSource = new DevExpress.XtraLayout.LayoutControlItem();
			lciRefresh = new DevExpress.XtraLayout.LayoutControlItem();
			lcgImportDetails = new DevExpress.XtraLayout.LayoutControlGroup();
			lciViewDataImported = new DevExpress.XtraLayout.LayoutControlItem();
			lciLastRunValue = new DevExpress.XtraLayout.LayoutControlItem();
			lciPreviousImports = new DevExpress.XtraLayout.LayoutControlItem();
			PreviewPanelDevx = new DevExpress.XtraLayout.LayoutControlGroup();
			splitterItem1 = new DevExpress.XtraLayout.SplitterItem();
			lcgDataSourcePreview = new DevExpress.XtraLayout.LayoutControlGroup();
			lciSourcePreview = new DevExpress.XtraLayout.LayoutControlItem();
			lcgDataSheetPreview = new DevExpress.XtraLayout.LayoutControlGroup();
			lciSheetPreview = new DevExpress.XtraLayout.LayoutControlItem();
			sliNewRowCount = new DevExpress.XtraLayout.SimpleLabelItem();
			lciResultsLimit = new DevExpress.XtraLayout.LayoutControlItem();
			lciIssues = new DevExpress.XtraLayout.LayoutControlItem();
			lciKeepAll = new DevExpress.XtraLayout.LayoutControlItem();
			lciKeepNone = new DevExpress.XtraLayout.LayoutControlItem();
			lciColumnProperties = new DevExpress.XtraLayout.LayoutControlItem();
			splitterItem2 = new DevExpress.XtraLayout.SplitterItem();
			layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			lciImportButton = new DevExpress.XtraLayout.LayoutControlItem();
			emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			lciCredentialManager = new DevExpress.XtraLayout.LayoutControlItem();
			imageListSmallIcons = new System.Windows.Forms.ImageList(components);
			dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(components);

			((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit1).BeginInit();
			((System.ComponentModel.ISupportInitialize)lcRoot).BeginInit();
			lcRoot.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
			((System.ComponentModel.ISupportInitialize)propertyGridControl1).BeginInit();
			((System.ComponentModel.ISupportInitialize)riceDefaultBoolean).BeginInit();
			((System.ComponentModel.ISupportInitialize)ricbSourceColumns).BeginInit();
			((System.ComponentModel.ISupportInitialize)ricbCultures).BeginInit();
			((System.ComponentModel.ISupportInitialize)clbcIssues).BeginInit();
			((System.ComponentModel.ISupportInitialize)luePreviousImports.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)pmRefreshButton).BeginInit();
			((System.ComponentModel.ISupportInitialize)navigationPaneSource).BeginInit();
			((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
			((System.ComponentModel.ISupportInitialize)seResultsLimit.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
			((System.ComponentModel.ISupportInitialize)lcgSourceDetails).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciSource).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciRefresh).BeginInit();
			((System.ComponentModel.ISupportInitialize)lcgImportDetails).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciViewDataImported).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciLastRunValue).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciPreviousImports).BeginInit();
			((System.ComponentModel.ISupportInitialize)PreviewPanelDevx).BeginInit();
			((System.ComponentModel.ISupportInitialize)splitterItem1).BeginInit();
			((System.ComponentModel.ISupportInitialize)lcgDataSourcePreview).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciSourcePreview).BeginInit();
			((System.ComponentModel.ISupportInitialize)lcgDataSheetPreview).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciSheetPreview).BeginInit();
			((System.ComponentModel.ISupportInitialize)sliNewRowCount).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciResultsLimit).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciIssues).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciKeepAll).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciKeepNone).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciColumnProperties).BeginInit();
			((System.ComponentModel.ISupportInitialize)splitterItem2).BeginInit();
			((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciImportButton).BeginInit();
			((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
			((System.ComponentModel.ISupportInitialize)lciCredentialManager).BeginInit();
			((System.ComponentModel.ISupportInitialize)behaviorManager1).BeginInit();
			SuspendLayout();


			//
			//openFileDialog1
			//
			openFileDialog1.FileName = "openFileDialog1";
            //
            //repositoryItemTextEdit1
            //
            repositoryItemTextEdit1.AutoHeight = false;
            repositoryItemTextEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            //
            //lcRoot
            //
            lcRoot.Controls.Add(propertyGridControl1);
            lcRoot.Controls.Add(sbCredentialManager);
            lcRoot.Controls.Add(sbDeletedKeysKeepAll);
            lcRoot.Controls.Add(sbDeletedKeysKeepNone);
            lcRoot.Controls.Add(sbImport);
            lcRoot.Controls.Add(sbCancel);
            lcRoot.Controls.Add(clbcIssues);
            lcRoot.Controls.Add(luePreviousImports);
            lcRoot.Controls.Add(ddbRefreshData);
            lcRoot.Controls.Add(lblVersion);
            lcRoot.Controls.Add(navigationPaneSource);
            lcRoot.Controls.Add(DataSheetPreviewBook);
            lcRoot.Controls.Add(dataGridView1);
            lcRoot.Controls.Add(btnViewDataImported);
            lcRoot.Controls.Add(seResultsLimit);
            lcRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            lcRoot.Location = new System.Drawing.Point(0, 0);
            lcRoot.Name = "lcRoot";
            lcRoot.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(717, 28, 650, 738);
            lcRoot.Root = layoutControlGroup1;
            lcRoot.Size = new System.Drawing.Size(1376, 752);
            lcRoot.TabIndex = 24;
            lcRoot.Text = "layoutControl1";
            //
            //barManager1
            //
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { bciAutomaticallyRefreshData });
            barManager1.MaxItemId = 1;
            //
            //barDockControlTop
            //
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager1;
            barDockControlTop.Size = new System.Drawing.Size(1376, 0);
            //
            //barDockControlBottom
            //
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 752);
            barDockControlBottom.Manager = barManager1;
            barDockControlBottom.Size = new System.Drawing.Size(1376, 0);
            //
            //barDockControlLeft
            //
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            barDockControlLeft.Manager = barManager1;
            barDockControlLeft.Size = new System.Drawing.Size(0, 752);
            //
            //barDockControlRight
            //
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(1376, 0);
            barDockControlRight.Manager = barManager1;
            barDockControlRight.Size = new System.Drawing.Size(0, 752);
            //
            //bciAutomaticallyRefreshData
            //
            bciAutomaticallyRefreshData.Caption = "Automatically refresh data when options change";
            bciAutomaticallyRefreshData.Id = 0;
            bciAutomaticallyRefreshData.Name = "bciAutomaticallyRefreshData";
            bciAutomaticallyRefreshData.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(bciAutomaticallyRefreshData_CheckedChanged);
            //
            //propertyGridControl1
            //
            propertyGridControl1.ActiveViewType = DevExpress.XtraVerticalGrid.PropertyGridView.Office;
            propertyGridControl1.AutoGenerateRows = false;
            propertyGridControl1.Cursor = System.Windows.Forms.Cursors.Default;
            propertyGridControl1.DefaultEditors.AddRange(new DevExpress.XtraVerticalGrid.Rows.DefaultEditor[] { new DevExpress.XtraVerticalGrid.Rows.DefaultEditor(typeof(bool), riceDefaultBoolean) });
            propertyGridControl1.Location = new System.Drawing.Point(1130, 89);
            propertyGridControl1.LookAndFeel.SkinName = "The Bezier";
            propertyGridControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            propertyGridControl1.MenuManager = barManager1;
            propertyGridControl1.Name = "propertyGridControl1";
            propertyGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { ricbSourceColumns, ricbCultures, riceDefaultBoolean });
            propertyGridControl1.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] { category, category1 });
            propertyGridControl1.Size = new System.Drawing.Size(222, 283);
            propertyGridControl1.TabIndex = 43;
            //
            //riceDefaultBoolean
            //
            riceDefaultBoolean.AutoHeight = false;
            riceDefaultBoolean.Name = "riceDefaultBoolean";
            //
            //ricbSourceColumns
            //
            ricbSourceColumns.AutoHeight = false;
            ricbSourceColumns.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            ricbSourceColumns.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            ricbSourceColumns.Name = "ricbSourceColumns";
            //
            //ricbCultures
            //
            ricbCultures.AutoHeight = false;
            ricbCultures.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            ricbCultures.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            ricbCultures.Name = "ricbCultures";
            //
            //category
            //
            category.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] { row6, row7, row1 });
            category.Name = "category";
            category.Properties.Caption = "Datasheet Mapping";
            //
            //row6
            //
            row6.Name = "row6";
            row6.Properties.Caption = "Source column";
            row6.Properties.RowEdit = ricbSourceColumns;
            row6.Repository = ricbSourceColumns;
            //
            //row7
            //
            row7.Name = "row7";
            row7.Properties.Caption = "Is unique key?";
            row7.Repository = repositoryItemTextEdit1;
            //
            //row1
            //
            row1.Name = "row1";
            row1.Properties.Caption = "Is recon value column?";
            //
            //category1
            //
            category1.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] { row });
            category1.Name = "category1";
            category1.Properties.Caption = "Import Settings";
            //
            //row
            //
            row.Name = "row";
            row.Properties.Caption = "Number formatting culture";
            row.Properties.RowEdit = ricbCultures;
            row.Repository = ricbCultures;
            //
            //sbCredentialManager
            //
            sbCredentialManager.AutoWidthInLayoutControl = true;
            sbCredentialManager.Location = new System.Drawing.Point(12, 718);
            sbCredentialManager.Name = "sbCredentialManager";
            sbCredentialManager.Size = new System.Drawing.Size(109, 22);
            sbCredentialManager.StyleController = lcRoot;
            sbCredentialManager.TabIndex = 42;
            sbCredentialManager.Text = "Credential Manager";
            sbCredentialManager.Click += new System.EventHandler(sbCredentialManager_Click);
            //
            //sbDeletedKeysKeepAll
            //
            sbDeletedKeysKeepAll.Location = new System.Drawing.Point(1130, 680);
            sbDeletedKeysKeepAll.Name = "sbDeletedKeysKeepAll";
            sbDeletedKeysKeepAll.Size = new System.Drawing.Size(102, 22);
            sbDeletedKeysKeepAll.StyleController = lcRoot;
            sbDeletedKeysKeepAll.TabIndex = 40;
            sbDeletedKeysKeepAll.Text = "Keep all...";
            sbDeletedKeysKeepAll.Click += new System.EventHandler(sbDeletedKeysKeepAll_Click);
            //
            //sbDeletedKeysKeepNone
            //
            sbDeletedKeysKeepNone.Location = new System.Drawing.Point(1236, 680);
            sbDeletedKeysKeepNone.Name = "sbDeletedKeysKeepNone";
            sbDeletedKeysKeepNone.Size = new System.Drawing.Size(116, 22);
            sbDeletedKeysKeepNone.StyleController = lcRoot;
            sbDeletedKeysKeepNone.TabIndex = 39;
            sbDeletedKeysKeepNone.Text = "Keep none...";
            sbDeletedKeysKeepNone.Click += new System.EventHandler(sbDeletedKeysKeepNone_Click);
            //
            //sbImport
            //
            sbImport.ImageOptions.Image = global::RenveFen.Properties.Resources.sortgroupheader_16x16;
            sbImport.Location = new System.Drawing.Point(1110, 718);
            sbImport.MaximumSize = new System.Drawing.Size(150, 0);
            sbImport.MinimumSize = new System.Drawing.Size(150, 0);
            sbImport.Name = "sbImport";
            sbImport.Size = new System.Drawing.Size(150, 22);
            sbImport.StyleController = lcRoot;
            sbImport.TabIndex = 38;
            sbImport.Text = "Import and Save";
            sbImport.Click += new System.EventHandler(sbImport_Click);
            //
            //sbCancel
            //
            sbCancel.ImageOptions.Image = global::RenveFen.Properties.Resources.cancel_16x16;
            sbCancel.Location = new System.Drawing.Point(1264, 718);
            sbCancel.MaximumSize = new System.Drawing.Size(100, 0);
            sbCancel.MinimumSize = new System.Drawing.Size(100, 0);
            sbCancel.Name = "sbCancel";
            sbCancel.Size = new System.Drawing.Size(100, 22);
            sbCancel.StyleController = lcRoot;
            sbCancel.TabIndex = 37;
            sbCancel.Text = "Cancel";
            sbCancel.Click += new System.EventHandler(sbCancel_Click);
            //
            //clbcIssues
            //
            clbcIssues.CheckMember = "Checked";
            clbcIssues.DataSource = typeof(DataSheetImporter2.UnmappedKeyIssue);
            clbcIssues.DisplayMember = "Message";
            clbcIssues.ItemHeight = 19;
            clbcIssues.Location = new System.Drawing.Point(1130, 392);
            clbcIssues.Name = "clbcIssues";
            clbcIssues.Size = new System.Drawing.Size(222, 284);
            clbcIssues.StyleController = lcRoot;
            clbcIssues.TabIndex = 35;
            tableColumnDefinition1.Length.Value = 32D;
            tableColumnDefinition2.Length.Value = 152D;
            itemTemplateBase1.Columns.Add(tableColumnDefinition1);
            itemTemplateBase1.Columns.Add(tableColumnDefinition2);
            templatedItemElement1.ColumnIndex = 1;
            templatedItemElement1.FieldName = "Message";
            templatedItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement1.Text = "Message";
            templatedItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement2.FieldName = null;
            templatedItemElement2.ImageOptions.Image = global::RenveFen.Properties.Resources.deletesheetrows_16x16;
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement2.Text = "";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            itemTemplateBase1.Elements.Add(templatedItemElement1);
            itemTemplateBase1.Elements.Add(templatedItemElement2);
            itemTemplateBase1.Name = "DeletedRow";
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            tableColumnDefinition3.Length.Value = 32D;
            tableColumnDefinition4.Length.Value = 152D;
            itemTemplateBase2.Columns.Add(tableColumnDefinition3);
            itemTemplateBase2.Columns.Add(tableColumnDefinition4);
            templatedItemElement3.ColumnIndex = 1;
            templatedItemElement3.FieldName = "Message";
            templatedItemElement3.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
            templatedItemElement3.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement3.Text = "Message";
            templatedItemElement3.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement4.FieldName = null;
            templatedItemElement4.ImageOptions.Image = global::RenveFen.Properties.Resources.new_star;
            templatedItemElement4.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
            templatedItemElement4.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement4.Text = "";
            templatedItemElement4.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            itemTemplateBase2.Elements.Add(templatedItemElement3);
            itemTemplateBase2.Elements.Add(templatedItemElement4);
            itemTemplateBase2.Name = "UnmappedKey";
            itemTemplateBase2.Rows.Add(tableRowDefinition2);
            tableColumnDefinition5.Length.Value = 32D;
            tableColumnDefinition6.Length.Value = 152D;
            itemTemplateBase3.Columns.Add(tableColumnDefinition5);
            itemTemplateBase3.Columns.Add(tableColumnDefinition6);
            templatedItemElement5.ColumnIndex = 1;
            templatedItemElement5.FieldName = "Message";
            templatedItemElement5.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
            templatedItemElement5.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement5.Text = "Message";
            templatedItemElement5.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement6.FieldName = null;
            templatedItemElement6.ImageOptions.Image = global::RenveFen.Properties.Resources.cross;
            templatedItemElement6.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopCenter;
            templatedItemElement6.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.NoScale;
            templatedItemElement6.Text = "";
            templatedItemElement6.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            itemTemplateBase3.Elements.Add(templatedItemElement5);
            itemTemplateBase3.Elements.Add(templatedItemElement6);
            itemTemplateBase3.Name = "NotUniqueKey";
            itemTemplateBase3.Rows.Add(tableRowDefinition3);
            clbcIssues.Templates.Add(itemTemplateBase1);
            clbcIssues.Templates.Add(itemTemplateBase2);
            clbcIssues.Templates.Add(itemTemplateBase3);
            clbcIssues.ItemChecking += new DevExpress.XtraEditors.Controls.ItemCheckingEventHandler(clbcIssues_ItemChecking);
            clbcIssues.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(clbcIssues_ItemCheck);
            clbcIssues.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(clbcIssues_MeasureItem);
            clbcIssues.CustomItemTemplate += new DevExpress.XtraEditors.CustomItemTemplateEventHandler(clbcIssues_CustomItemTemplate);
            //
            //luePreviousImports
            //
            luePreviousImports.Location = new System.Drawing.Point(131, 12);
            luePreviousImports.MenuManager = barManager1;
            luePreviousImports.Name = "luePreviousImports";
            luePreviousImports.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            luePreviousImports.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            luePreviousImports.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("LastImportDate", "Last Import Date", 91, DevExpress.Utils.FormatType.DateTime, "yyyy/MM/dd", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("LastImportRunBy", "Last Import Run By", 102, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("DataSourceType", "Data Source Type", 96, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("MapVersion", "Map Version", 68, DevExpress.Utils.FormatType.Numeric, "", true, DevExpress.Utils.HorzAlignment.Far, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Id", "ID", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default)});
            luePreviousImports.Properties.DataSource = typeof(RenveFen.Framework.Model.DataImportMapDefinition);
            luePreviousImports.Properties.DisplayMember = "LastImportDate";
            luePreviousImports.Properties.NullText = "click down arrow to view...";
            luePreviousImports.Properties.ValueMember = "LastImportDate";
            luePreviousImports.Size = new System.Drawing.Size(707, 20);
            luePreviousImports.StyleController = lcRoot;
            luePreviousImports.TabIndex = 32;
            luePreviousImports.EditValueChanged += new System.EventHandler(luePreviousImports_EditValueChanged);
            //
            //ddbRefreshData
            //
            ddbRefreshData.Cursor = System.Windows.Forms.Cursors.Default;
            ddbRefreshData.DropDownControl = pmRefreshButton;
            ddbRefreshData.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ddbRefreshData.ImageOptions.Image")));
            ddbRefreshData.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            ddbRefreshData.Location = new System.Drawing.Point(24, 666);
            ddbRefreshData.Name = "ddbRefreshData";
            ddbRefreshData.Size = new System.Drawing.Size(265, 36);
            ddbRefreshData.StyleController = lcRoot;
            ddbRefreshData.TabIndex = 31;
            ddbRefreshData.Text = "Refresh data...";
            ddbRefreshData.Click += new System.EventHandler(ddbRefreshData_Click);
            //
            //pmRefreshButton
            //
            pmRefreshButton.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(bciAutomaticallyRefreshData) });
            pmRefreshButton.Manager = barManager1;
            pmRefreshButton.Name = "pmRefreshButton";
            //
            //lblVersion
            //
            lblVersion.Location = new System.Drawing.Point(1097, 12);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new System.Drawing.Size(267, 20);
            lblVersion.TabIndex = 29;
            lblVersion.Text = "label1";
            lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            //navigationPaneSource
            //
            navigationPaneSource.AllowResize = false;
            navigationPaneSource.Location = new System.Drawing.Point(24, 73);
            navigationPaneSource.LookAndFeel.UseDefaultLookAndFeel = false;
            navigationPaneSource.Name = "navigationPaneSource";
            navigationPaneSource.PageProperties.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 16F);
            navigationPaneSource.PageProperties.AppearanceCaption.Options.UseFont = true;
            navigationPaneSource.PageProperties.ShowCollapseButton = false;
            navigationPaneSource.PageProperties.ShowExpandButton = false;
            navigationPaneSource.RegularSize = new System.Drawing.Size(265, 593);
            navigationPaneSource.SelectedPage = null;
            navigationPaneSource.Size = new System.Drawing.Size(265, 589);
            navigationPaneSource.TabIndex = 27;
            navigationPaneSource.Text = "navigationPane1";
            navigationPaneSource.StateChanging += new DevExpress.XtraBars.Navigation.StateChangingEventHandler(navigationPaneSource_StateChanging);
            //
            //DataSheetPreviewBook
            //
            DataSheetPreviewBook.Location = new System.Drawing.Point(339, 392);
            DataSheetPreviewBook.MenuManager = barManager1;
            DataSheetPreviewBook.Name = "DataSheetPreviewBook";
            DataSheetPreviewBook.Options.Behavior.Column.AutoFit = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Column.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Column.Hide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Column.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Column.Resize = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Column.Unhide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Comment.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Comment.Edit = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Comment.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Comment.Move = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Comment.Resize = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Comment.ShowHide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.CreateNew = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Cut = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Drop = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Paste = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Row.AutoFit = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Row.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Row.Hide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Row.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Row.Resize = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Row.Unhide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.ShowPopupMenu = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Worksheet.Delete = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Worksheet.Hide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Worksheet.Insert = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Worksheet.Rename = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Worksheet.TabColor = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Options.Behavior.Worksheet.Unhide = DevExpress.XtraSpreadsheet.DocumentCapability.Disabled;
            DataSheetPreviewBook.Size = new System.Drawing.Size(775, 274);
            DataSheetPreviewBook.TabIndex = 26;
            DataSheetPreviewBook.Text = "spreadsheetControl1";
            //
            //dataGridView1
            //
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Location = new System.Drawing.Point(339, 110);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersWidth = 51;
            dataGridView1.Size = new System.Drawing.Size(775, 219);
            dataGridView1.TabIndex = 24;
            //
            //btnViewDataImported
            //
            btnViewDataImported.Location = new System.Drawing.Point(842, 12);
            btnViewDataImported.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            btnViewDataImported.Name = "btnViewDataImported";
            btnViewDataImported.Size = new System.Drawing.Size(132, 20);
            btnViewDataImported.TabIndex = 7;
            btnViewDataImported.Text = "View Previous Data Imported";
            btnViewDataImported.UseVisualStyleBackColor = true;
            btnViewDataImported.Click += new System.EventHandler(ViewDataImported_Click);
            //
            //seResultsLimit
            //
            seResultsLimit.EditValue = new decimal(new int[] { 100, 0, 0, 0 });
            seResultsLimit.Location = new System.Drawing.Point(987, 670);
            seResultsLimit.MenuManager = barManager1;
            seResultsLimit.Name = "seResultsLimit";
            seResultsLimit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            seResultsLimit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            seResultsLimit.Properties.EditValueChangedDelay = 500;
            seResultsLimit.Properties.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            seResultsLimit.Properties.IsFloatValue = false;
            seResultsLimit.Properties.Mask.EditMask = "N00";
            seResultsLimit.Size = new System.Drawing.Size(127, 20);
            seResultsLimit.StyleController = lcRoot;
            seResultsLimit.TabIndex = 36;
            seResultsLimit.EditValueChanged += new System.EventHandler(seResultsLimit_EditValueChanged);
            //
            //layoutControlGroup1
            //
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { lcgSourceDetails, lcgImportDetails, PreviewPanelDevx, splitterItem2, layoutControlItem1, lciImportButton, emptySpaceItem1, lciCredentialManager });
            layoutControlGroup1.Name = "Root";
            layoutControlGroup1.Size = new System.Drawing.Size(1376, 752);
            layoutControlGroup1.TextVisible = false;
            //
            //lcgSourceDetails
            //
            lcgSourceDetails.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            lcgSourceDetails.AppearanceGroup.Options.UseFont = true;
            lcgSourceDetails.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { lciSource, lciRefresh });
            lcgSourceDetails.Location = new System.Drawing.Point(0, 24);
            lcgSourceDetails.Name = "lcgSourceDetails";
            lcgSourceDetails.Size = new System.Drawing.Size(293, 682);
            lcgSourceDetails.Text = "Select data source";
            //
            //lciSource
            //
            lciSource.Control = navigationPaneSource;
            lciSource.Location = new System.Drawing.Point(0, 0);
            lciSource.Name = "lciSource";
            lciSource.Size = new System.Drawing.Size(269, 593);
            lciSource.TextSize = new System.Drawing.Size(0, 0);
            lciSource.TextVisible = false;
            //
            //lciRefresh
            //
            lciRefresh.Control = ddbRefreshData;
            lciRefresh.Location = new System.Drawing.Point(0, 593);
            lciRefresh.Name = "lciRefresh";
            lciRefresh.Size = new System.Drawing.Size(269, 40);
            lciRefresh.TextSize = new System.Drawing.Size(0, 0);
            lciRefresh.TextVisible = false;
            //
            //lcgImportDetails
            //
            lcgImportDetails.GroupBordersVisible = false;
            lcgImportDetails.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { lciViewDataImported, lciLastRunValue, lciPreviousImports });
            lcgImportDetails.Location = new System.Drawing.Point(0, 0);
            lcgImportDetails.Name = "lcgImportDetails";
            lcgImportDetails.Size = new System.Drawing.Size(1356, 24);
            //
            //lciViewDataImported
            //
            lciViewDataImported.Control = btnViewDataImported;
            lciViewDataImported.Location = new System.Drawing.Point(830, 0);
            lciViewDataImported.Name = "lciViewDataImported";
            lciViewDataImported.Size = new System.Drawing.Size(136, 24);
            lciViewDataImported.TextSize = new System.Drawing.Size(0, 0);
            lciViewDataImported.TextVisible = false;
            //
            //lciLastRunValue
            //
            lciLastRunValue.Control = lblVersion;
            lciLastRunValue.Location = new System.Drawing.Point(966, 0);
            lciLastRunValue.Name = "lciLastRunValue";
            lciLastRunValue.Size = new System.Drawing.Size(390, 24);
            lciLastRunValue.Text = "Last Run:";
            lciLastRunValue.TextSize = new System.Drawing.Size(116, 13);
            //
            //lciPreviousImports
            //
            lciPreviousImports.Control = luePreviousImports;
            lciPreviousImports.Location = new System.Drawing.Point(0, 0);
            lciPreviousImports.Name = "lciPreviousImports";
            lciPreviousImports.Size = new System.Drawing.Size(830, 24);
            lciPreviousImports.Text = "Previous Imports:";
            lciPreviousImports.TextSize = new System.Drawing.Size(116, 13);
            //
            //PreviewPanelDevx
            //
            PreviewPanelDevx.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { splitterItem1, lcgDataSourcePreview, lcgDataSheetPreview, lciIssues, lciKeepAll, lciKeepNone, lciColumnProperties });
            PreviewPanelDevx.Location = new System.Drawing.Point(303, 24);
            PreviewPanelDevx.Name = "PreviewPanelDevx";
            PreviewPanelDevx.Size = new System.Drawing.Size(1053, 682);
            PreviewPanelDevx.Text = "Data Previews:";
            //
            //splitterItem1
            //
            splitterItem1.AllowHotTrack = true;
            splitterItem1.IsCollapsible = DevExpress.Utils.DefaultBoolean.True;
            splitterItem1.Location = new System.Drawing.Point(0, 272);
            splitterItem1.Name = "splitterItem1";
            splitterItem1.Size = new System.Drawing.Size(803, 10);
            //
            //lcgDataSourcePreview
            //
            lcgDataSourcePreview.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            lcgDataSourcePreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { lciSourcePreview });
            lcgDataSourcePreview.Location = new System.Drawing.Point(0, 0);
            lcgDataSourcePreview.Name = "lcgDataSourcePreview";
            lcgDataSourcePreview.Size = new System.Drawing.Size(803, 272);
            lcgDataSourcePreview.Text = "Data Source Preview";
            //
            //lciSourcePreview
            //
            lciSourcePreview.Control = dataGridView1;
            lciSourcePreview.Location = new System.Drawing.Point(0, 0);
            lciSourcePreview.Name = "lciSourcePreview";
            lciSourcePreview.Size = new System.Drawing.Size(779, 223);
            lciSourcePreview.Text = "Source Data:";
            lciSourcePreview.TextLocation = DevExpress.Utils.Locations.Top;
            lciSourcePreview.TextSize = new System.Drawing.Size(0, 0);
            lciSourcePreview.TextVisible = false;
            //
            //lcgDataSheetPreview
            //
            lcgDataSheetPreview.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            lcgDataSheetPreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { lciSheetPreview, sliNewRowCount, lciResultsLimit });
            lcgDataSheetPreview.Location = new System.Drawing.Point(0, 282);
            lcgDataSheetPreview.Name = "lcgDataSheetPreview";
            lcgDataSheetPreview.Size = new System.Drawing.Size(803, 351);
            lcgDataSheetPreview.Text = "Datasheet Preview";
            //
            //lciSheetPreview
            //
            lciSheetPreview.Control = DataSheetPreviewBook;
            lciSheetPreview.Location = new System.Drawing.Point(0, 0);
            lciSheetPreview.Name = "lciSheetPreview";
            lciSheetPreview.Size = new System.Drawing.Size(779, 278);
            lciSheetPreview.Text = "Datasheet Preview:";
            lciSheetPreview.TextLocation = DevExpress.Utils.Locations.Top;
            lciSheetPreview.TextSize = new System.Drawing.Size(0, 0);
            lciSheetPreview.TextVisible = false;
            //
            //sliNewRowCount
            //
            sliNewRowCount.AllowHotTrack = false;
            sliNewRowCount.Location = new System.Drawing.Point(0, 278);
            sliNewRowCount.Name = "sliNewRowCount";
            sliNewRowCount.Size = new System.Drawing.Size(529, 24);
            sliNewRowCount.TextSize = new System.Drawing.Size(116, 13);
            //
            //lciResultsLimit
            //
            lciResultsLimit.Control = seResultsLimit;
            lciResultsLimit.Location = new System.Drawing.Point(529, 278);
            lciResultsLimit.Name = "lciResultsLimit";
            lciResultsLimit.Size = new System.Drawing.Size(250, 24);
            lciResultsLimit.Text = "Limit preview results:";
            lciResultsLimit.TextSize = new System.Drawing.Size(116, 13);
            //
            //lciIssues
            //
            lciIssues.Control = clbcIssues;
            lciIssues.Location = new System.Drawing.Point(803, 303);
            lciIssues.Name = "lciIssues";
            lciIssues.Size = new System.Drawing.Size(226, 304);
            lciIssues.Text = "Issues:";
            lciIssues.TextLocation = DevExpress.Utils.Locations.Top;
            lciIssues.TextSize = new System.Drawing.Size(116, 13);
            //
            //lciKeepAll
            //
            lciKeepAll.Control = sbDeletedKeysKeepAll;
            lciKeepAll.Location = new System.Drawing.Point(803, 607);
            lciKeepAll.Name = "lciKeepAll";
            lciKeepAll.Size = new System.Drawing.Size(106, 26);
            lciKeepAll.TextSize = new System.Drawing.Size(0, 0);
            lciKeepAll.TextVisible = false;
            //
            //lciKeepNone
            //
            lciKeepNone.Control = sbDeletedKeysKeepNone;
            lciKeepNone.Location = new System.Drawing.Point(909, 607);
            lciKeepNone.Name = "lciKeepNone";
            lciKeepNone.Size = new System.Drawing.Size(120, 26);
            lciKeepNone.TextSize = new System.Drawing.Size(0, 0);
            lciKeepNone.TextVisible = false;
            //
            //lciColumnProperties
            //
            lciColumnProperties.Control = propertyGridControl1;
            lciColumnProperties.Location = new System.Drawing.Point(803, 0);
            lciColumnProperties.Name = "lciColumnProperties";
            lciColumnProperties.Size = new System.Drawing.Size(226, 303);
            lciColumnProperties.Text = "Column Properties:";
            lciColumnProperties.TextLocation = DevExpress.Utils.Locations.Top;
            lciColumnProperties.TextSize = new System.Drawing.Size(116, 13);
            lciColumnProperties.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            //
            //splitterItem2
            //
            splitterItem2.AllowHotTrack = true;
            splitterItem2.IsCollapsible = DevExpress.Utils.DefaultBoolean.True;
            splitterItem2.Location = new System.Drawing.Point(293, 24);
            splitterItem2.Name = "splitterItem2";
            splitterItem2.Size = new System.Drawing.Size(10, 682);
            //
            //layoutControlItem1
            //
            layoutControlItem1.Control = sbCancel;
            layoutControlItem1.Location = new System.Drawing.Point(1252, 706);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(104, 26);
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            //
            //lciImportButton
            //
            lciImportButton.Control = sbImport;
            lciImportButton.Location = new System.Drawing.Point(1098, 706);
            lciImportButton.Name = "lciImportButton";
            lciImportButton.Size = new System.Drawing.Size(154, 26);
            lciImportButton.TextSize = new System.Drawing.Size(0, 0);
            lciImportButton.TextVisible = false;
            //
            //emptySpaceItem1
            //
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(113, 706);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(985, 26);
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            //
            //lciCredentialManager
            //
            lciCredentialManager.Control = sbCredentialManager;
            lciCredentialManager.Location = new System.Drawing.Point(0, 706);
            lciCredentialManager.Name = "lciCredentialManager";
            lciCredentialManager.Size = new System.Drawing.Size(113, 26);
            lciCredentialManager.TextSize = new System.Drawing.Size(0, 0);
            lciCredentialManager.TextVisible = false;
            //
            //imageListSmallIcons
            //
            imageListSmallIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            imageListSmallIcons.ImageSize = new System.Drawing.Size(16, 16);
            imageListSmallIcons.TransparentColor = System.Drawing.Color.Transparent;
            //
            //dataGridViewTextBoxColumn1
            //
            dataGridViewTextBoxColumn1.HeaderText = "Destination Column";
            dataGridViewTextBoxColumn1.MinimumWidth = 100;
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Width = 150;
            //
            //DataSheetImporter2
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1376, 752);
            Controls.Add(lcRoot);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            Name = "DataSheetImporter2";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Import External Data Into Worksheet [Name] For Period [Period]";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            Shown += new System.EventHandler(DataSheetImporter_Shown);
            ((System.ComponentModel.ISupportInitialize)repositoryItemTextEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lcRoot).EndInit();
            lcRoot.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
            ((System.ComponentModel.ISupportInitialize)propertyGridControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)riceDefaultBoolean).EndInit();
            ((System.ComponentModel.ISupportInitialize)ricbSourceColumns).EndInit();
            ((System.ComponentModel.ISupportInitialize)ricbCultures).EndInit();
            ((System.ComponentModel.ISupportInitialize)clbcIssues).EndInit();
            ((System.ComponentModel.ISupportInitialize)luePreviousImports.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)pmRefreshButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)navigationPaneSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)seResultsLimit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lcgSourceDetails).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciRefresh).EndInit();
            ((System.ComponentModel.ISupportInitialize)lcgImportDetails).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciViewDataImported).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciLastRunValue).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciPreviousImports).EndInit();
            ((System.ComponentModel.ISupportInitialize)PreviewPanelDevx).EndInit();
            ((System.ComponentModel.ISupportInitialize)splitterItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lcgDataSourcePreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciSourcePreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)lcgDataSheetPreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciSheetPreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)sliNewRowCount).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciResultsLimit).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciIssues).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciKeepAll).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciKeepNone).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciColumnProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)splitterItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciImportButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciCredentialManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)behaviorManager1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
		#endregion

		#region "Upgrade Support"


		private string[] _ExpressionValuesInValueList_1 = new string[]{"*.xls", "*.xlsx"};


		#endregion

		private DevExpress.XtraLayout.LayoutControl lcRoot;
		private DevExpress.XtraSpreadsheet.SpreadsheetControl DataSheetPreviewBook;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.Label lblVersion;
		private DevExpress.XtraBars.Navigation.NavigationPane navigationPaneSource;
		private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
		private DevExpress.XtraLayout.LayoutControlGroup lcgDataSourcePreview;
		private DevExpress.XtraLayout.LayoutControlItem lciSourcePreview;
		private DevExpress.XtraLayout.LayoutControlGroup lcgDataSheetPreview;
		private DevExpress.XtraLayout.LayoutControlItem lciSheetPreview;
		private DevExpress.XtraEditors.DropDownButton ddbRefreshData;
		private DevExpress.XtraLayout.LayoutControlItem lciRefresh;
		private System.Windows.Forms.ImageList imageListSmallIcons;
		private System.Windows.Forms.Button btnViewDataImported;
		private DevExpress.XtraEditors.LookUpEdit luePreviousImports;
		private DevExpress.XtraLayout.LayoutControlItem lciPreviousImports;
		private DevExpress.XtraLayout.LayoutControlItem lciViewDataImported;
		private DevExpress.XtraLayout.LayoutControlGroup lcgSourceDetails;
		private DevExpress.XtraLayout.LayoutControlItem lciLastRunValue;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarCheckItem bciAutomaticallyRefreshData;
		private DevExpress.XtraBars.PopupMenu pmRefreshButton;
        private DevExpress.XtraEditors.SimpleButton sbImport;
        private DevExpress.XtraEditors.SimpleButton sbCancel;
        private DevExpress.XtraEditors.CheckedListBoxControl clbcIssues;
        private DevExpress.XtraLayout.LayoutControlItem lciIssues;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DevExpress.XtraLayout.LayoutControlGroup lcgImportDetails;
        private DevExpress.XtraEditors.SpinEdit seResultsLimit;
        private DevExpress.XtraLayout.LayoutControlItem lciResultsLimit;
        private DevExpress.XtraEditors.SimpleButton sbDeletedKeysKeepAll;
        private DevExpress.XtraEditors.SimpleButton sbDeletedKeysKeepNone;
        private DevExpress.XtraLayout.LayoutControlItem lciKeepAll;
        private DevExpress.XtraLayout.LayoutControlItem lciKeepNone;
        private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGridControl1;
        private DevExpress.XtraLayout.LayoutControlItem lciColumnProperties;
        private DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow category;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbSourceColumns;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row6;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row7;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row1;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riceDefaultBoolean;
        private DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow category1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbCultures;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem lciImportButton;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.SimpleButton sbCredentialManager;
        private DevExpress.XtraLayout.LayoutControlItem lciCredentialManager;
        private DevExpress.XtraLayout.SimpleLabelItem sliNewRowCount;
        private DevExpress.XtraLayout.SplitterItem splitterItem1;
        private DevExpress.XtraLayout.LayoutControlGroup PreviewPanelDevx;
        private DevExpress.XtraLayout.SplitterItem splitterItem2;
        private DevExpress.XtraLayout.LayoutControlItem lciSource;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        public System.Windows.Forms.OpenFileDialog openFileDialog1;
		public System.Windows.Forms.OpenFileDialog openFileDialogExcel;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
	}
}
