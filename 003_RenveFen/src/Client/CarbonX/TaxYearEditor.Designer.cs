namespace RenveFen.Client.CarbonX
{
    partial class TaxYearEditor
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.Utils.AppearanceObject appearanceObject1 = new DevExpress.Utils.AppearanceObject();
            dataLayoutControl1 = new DevExpress.XtraDataLayout.DataLayoutControl();
            cbeCarbonTaxMethod = new DevExpress.XtraEditors.ComboBoxEdit();
            mainRibbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            bbiSave = new DevExpress.XtraBars.BarButtonItem();
            bbiSaveAndClose = new DevExpress.XtraBars.BarButtonItem();
            bbiSaveAndNew = new DevExpress.XtraBars.BarButtonItem();
            bbiReset = new DevExpress.XtraBars.BarButtonItem();
            bbiDelete = new DevExpress.XtraBars.BarButtonItem();
            bbiClose = new DevExpress.XtraBars.BarButtonItem();
            mainRibbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            mainRibbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            spCarbonTaxRate = new DevExpress.XtraEditors.SpinEdit();
            teDescription = new DevExpress.XtraEditors.TextEdit();
            deEndDate = new DevExpress.XtraEditors.DateEdit();
            deStartDate = new DevExpress.XtraEditors.DateEdit();
            gridControl1 = new DevExpress.XtraGrid.GridControl();
            gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            gcCompany = new DevExpress.XtraGrid.Columns.GridColumn();
            gcFacility = new DevExpress.XtraGrid.Columns.GridColumn();
            gcActivity = new DevExpress.XtraGrid.Columns.GridColumn();
            gcDeviceDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            gcNCVValue = new DevExpress.XtraGrid.Columns.GridColumn();
            rilueNCVValues = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            gcEFCO2Value = new DevExpress.XtraGrid.Columns.GridColumn();
            rilueEFCO2Values = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            gcEFCH4Value = new DevExpress.XtraGrid.Columns.GridColumn();
            rilueEFCH4Values = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            gcEFN2OValue = new DevExpress.XtraGrid.Columns.GridColumn();
            rilueEFN2OValues = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            gcCalculationLabel = new DevExpress.XtraGrid.Columns.GridColumn();
            gcCalculationType = new DevExpress.XtraGrid.Columns.GridColumn();
            spTradeExposureAllowance = new DevExpress.XtraEditors.SpinEdit();
            spBenchmark = new DevExpress.XtraEditors.SpinEdit();
            spEmissionIntensity = new DevExpress.XtraEditors.SpinEdit();
            spCarbonBudgetAllowance = new DevExpress.XtraEditors.SpinEdit();
            spOffsetAllowance = new DevExpress.XtraEditors.SpinEdit();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            lciStartDate = new DevExpress.XtraLayout.LayoutControlItem();
            lciDescription = new DevExpress.XtraLayout.LayoutControlItem();
            lciCarbonTaxRate = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            lciTradeExposureAllowance = new DevExpress.XtraLayout.LayoutControlItem();
            lciBenchmark = new DevExpress.XtraLayout.LayoutControlItem();
            lciCarbonBudgetAllowance = new DevExpress.XtraLayout.LayoutControlItem();
            lciOffsetAllowance = new DevExpress.XtraLayout.LayoutControlItem();
            lciEndDate = new DevExpress.XtraLayout.LayoutControlItem();
            lciEmissionIntensity = new DevExpress.XtraLayout.LayoutControlItem();
            lciCarbonTaxMethod = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            bindingSource1 = new System.Windows.Forms.BindingSource(components);
            behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(components);
            disabledCellEvents1 = new DevExpress.Utils.Behaviors.Common.DisabledCellEvents(components);
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).BeginInit();
            dataLayoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)cbeCarbonTaxMethod.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)mainRibbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spCarbonTaxRate.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)teDescription.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)deEndDate.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)deEndDate.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)deStartDate.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)deStartDate.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rilueNCVValues).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rilueEFCO2Values).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rilueEFCH4Values).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rilueEFN2OValues).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spTradeExposureAllowance.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spBenchmark.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spEmissionIntensity.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spCarbonBudgetAllowance.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spOffsetAllowance.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciStartDate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciDescription).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciCarbonTaxRate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciTradeExposureAllowance).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciBenchmark).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciCarbonBudgetAllowance).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciOffsetAllowance).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciEndDate).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciEmissionIntensity).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciCarbonTaxMethod).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)behaviorManager1).BeginInit();
            SuspendLayout();
            // 
            // dataLayoutControl1
            // 
            dataLayoutControl1.AllowCustomization = false;
            dataLayoutControl1.Controls.Add(cbeCarbonTaxMethod);
            dataLayoutControl1.Controls.Add(spCarbonTaxRate);
            dataLayoutControl1.Controls.Add(teDescription);
            dataLayoutControl1.Controls.Add(deEndDate);
            dataLayoutControl1.Controls.Add(deStartDate);
            dataLayoutControl1.Controls.Add(gridControl1);
            dataLayoutControl1.Controls.Add(spTradeExposureAllowance);
            dataLayoutControl1.Controls.Add(spBenchmark);
            dataLayoutControl1.Controls.Add(spEmissionIntensity);
            dataLayoutControl1.Controls.Add(spCarbonBudgetAllowance);
            dataLayoutControl1.Controls.Add(spOffsetAllowance);
            dataLayoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            dataLayoutControl1.Location = new System.Drawing.Point(0, 132);
            dataLayoutControl1.Name = "dataLayoutControl1";
            dataLayoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(847, 352, 650, 400);
            dataLayoutControl1.Root = layoutControlGroup1;
            dataLayoutControl1.Size = new System.Drawing.Size(800, 468);
            dataLayoutControl1.TabIndex = 0;
            // 
            // cbeCarbonTaxMethod
            // 
            cbeCarbonTaxMethod.Location = new System.Drawing.Point(186, 200);
            cbeCarbonTaxMethod.MenuManager = mainRibbonControl;
            cbeCarbonTaxMethod.Name = "cbeCarbonTaxMethod";
            cbeCarbonTaxMethod.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbeCarbonTaxMethod.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            cbeCarbonTaxMethod.Size = new System.Drawing.Size(602, 20);
            cbeCarbonTaxMethod.StyleController = dataLayoutControl1;
            cbeCarbonTaxMethod.TabIndex = 14;
            cbeCarbonTaxMethod.CustomDisplayText += CbeCarbonTaxMethod_CustomDisplayText;
            cbeCarbonTaxMethod.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // mainRibbonControl
            // 
            // 
            // 
            // 
            mainRibbonControl.ExpandCollapseItem.Id = 0;
            mainRibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] { mainRibbonControl.ExpandCollapseItem, mainRibbonControl.SearchEditItem, bbiSave, bbiSaveAndClose, bbiSaveAndNew, bbiReset, bbiDelete, bbiClose });
            mainRibbonControl.Location = new System.Drawing.Point(0, 0);
            mainRibbonControl.MaxItemId = 10;
            mainRibbonControl.Name = "mainRibbonControl";
            mainRibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] { mainRibbonPage });
            mainRibbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
            mainRibbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            mainRibbonControl.Size = new System.Drawing.Size(800, 132);
            mainRibbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // bbiSave
            // 
            bbiSave.Caption = "Save";
            bbiSave.CausesValidation = true;
            bbiSave.Enabled = false;
            bbiSave.Id = 2;
            bbiSave.ImageOptions.ImageUri.Uri = "Save";
            bbiSave.Name = "bbiSave";
            bbiSave.ItemClick += bbiSave_ItemClick;
            // 
            // bbiSaveAndClose
            // 
            bbiSaveAndClose.Caption = "Save And Close";
            bbiSaveAndClose.Enabled = false;
            bbiSaveAndClose.Id = 3;
            bbiSaveAndClose.ImageOptions.ImageUri.Uri = "SaveAndClose";
            bbiSaveAndClose.Name = "bbiSaveAndClose";
            bbiSaveAndClose.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // bbiSaveAndNew
            // 
            bbiSaveAndNew.Caption = "Save And New";
            bbiSaveAndNew.Enabled = false;
            bbiSaveAndNew.Id = 4;
            bbiSaveAndNew.ImageOptions.ImageUri.Uri = "SaveAndNew";
            bbiSaveAndNew.Name = "bbiSaveAndNew";
            bbiSaveAndNew.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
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
            bbiClose.Caption = "Close";
            bbiClose.Enabled = false;
            bbiClose.Id = 7;
            bbiClose.ImageOptions.ImageUri.Uri = "Close";
            bbiClose.Name = "bbiClose";
            bbiClose.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // mainRibbonPage
            // 
            mainRibbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] { mainRibbonPageGroup });
            mainRibbonPage.MergeOrder = 0;
            mainRibbonPage.Name = "mainRibbonPage";
            mainRibbonPage.Text = "Home";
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
            // spCarbonTaxRate
            // 
            spCarbonTaxRate.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spCarbonTaxRate.Location = new System.Drawing.Point(186, 60);
            spCarbonTaxRate.MenuManager = mainRibbonControl;
            spCarbonTaxRate.Name = "spCarbonTaxRate";
            spCarbonTaxRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            spCarbonTaxRate.Properties.MaskSettings.Set("mask", "c");
            spCarbonTaxRate.Properties.UseMaskAsDisplayFormat = true;
            spCarbonTaxRate.Size = new System.Drawing.Size(602, 20);
            spCarbonTaxRate.StyleController = dataLayoutControl1;
            spCarbonTaxRate.TabIndex = 8;
            spCarbonTaxRate.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // teDescription
            // 
            teDescription.Location = new System.Drawing.Point(186, 36);
            teDescription.MenuManager = mainRibbonControl;
            teDescription.Name = "teDescription";
            teDescription.Size = new System.Drawing.Size(602, 20);
            teDescription.StyleController = dataLayoutControl1;
            teDescription.TabIndex = 7;
            teDescription.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // deEndDate
            // 
            deEndDate.EditValue = null;
            deEndDate.Location = new System.Drawing.Point(576, 12);
            deEndDate.MenuManager = mainRibbonControl;
            deEndDate.Name = "deEndDate";
            deEndDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            deEndDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            deEndDate.Properties.Mask.EditMask = "yyyy";
            deEndDate.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearsGroupView;
            deEndDate.Size = new System.Drawing.Size(212, 20);
            deEndDate.StyleController = dataLayoutControl1;
            deEndDate.TabIndex = 6;
            deEndDate.EditValueChanged += PropertyField_EditValueChanged;
            deEndDate.Enabled = false;
            // 
            // deStartDate
            // 
            deStartDate.EditValue = null;
            deStartDate.Location = new System.Drawing.Point(186, 12);
            deStartDate.MenuManager = mainRibbonControl;
            deStartDate.Name = "deStartDate";
            deStartDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            deStartDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            deStartDate.Properties.Mask.EditMask = "yyyy";
            deStartDate.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearsGroupView;
            deStartDate.Size = new System.Drawing.Size(212, 20);
            deStartDate.StyleController = dataLayoutControl1;
            deStartDate.TabIndex = 5;
            deStartDate.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // gridControl1
            // 
            gridControl1.Enabled = false;
            gridControl1.Location = new System.Drawing.Point(12, 268);
            gridControl1.MainView = gridView1;
            gridControl1.MenuManager = mainRibbonControl;
            gridControl1.Name = "gridControl1";
            gridControl1.Size = new System.Drawing.Size(776, 188);
            gridControl1.TabIndex = 4;
            gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
            gridControl1.MinimumSize = new System.Drawing.Size(167, 300);
            // 
            // gridView1
            // 
            behaviorManager1.SetBehaviors(gridView1, new DevExpress.Utils.Behaviors.Behavior[] { DevExpress.Utils.Behaviors.Common.DisabledCellBehavior.Create(typeof(DevExpress.XtraGrid.Extensions.GridViewDisabledCellSource), "", appearanceObject1, disabledCellEvents1) });
            gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { gcCompany, gcFacility, gcActivity, gcDeviceDescription, gcNCVValue, gcEFCO2Value, gcEFCH4Value, gcEFN2OValue, gcCalculationLabel, gcCalculationType });
            gridView1.GridControl = gridControl1;
            gridView1.GroupCount = 3;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gridView1.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(gcCompany, DevExpress.Data.ColumnSortOrder.Ascending), new DevExpress.XtraGrid.Columns.GridColumnSortInfo(gcFacility, DevExpress.Data.ColumnSortOrder.Ascending), new DevExpress.XtraGrid.Columns.GridColumnSortInfo(gcActivity, DevExpress.Data.ColumnSortOrder.Ascending) });
            gridView1.CustomDrawCell += gridView1_CustomDrawCell;
            gridView1.CustomRowCellEdit += gridView1_CustomRowCellEdit;
            gridView1.PopupMenuShowing += gridView1_PopupMenuShowing;
            gridView1.ShownEditor += gridView1_ShownEditor;
            gridView1.ValidateRow += gridView1_ValidateRow;
            gridView1.RowUpdated += gridView1_RowUpdated;
            gridView1.CustomColumnDisplayText += gridView1_CustomColumnDisplayText;
            gridView1.ValidatingEditor += gridView1_ValidatingEditor;
            gridView1.RowCellStyle += gridView1_RowCellStyle;
            // 
            // gcCompany
            // 
            gcCompany.Caption = "Company";
            gcCompany.FieldName = "CompanyName";
            gcCompany.Name = "gcCompany";
            gcCompany.Visible = true;
            gcCompany.VisibleIndex = 0;
            // 
            // gcFacility
            // 
            gcFacility.Caption = "Facility";
            gcFacility.FieldName = "Facility";
            gcFacility.Name = "gcFacility";
            gcFacility.Visible = true;
            gcFacility.VisibleIndex = 1;
            // 
            // gcActivity
            // 
            gcActivity.Caption = "Activity";
            gcActivity.FieldName = "Activity";
            gcActivity.Name = "gcActivity";
            gcActivity.Visible = true;
            gcActivity.VisibleIndex = 2;
            // 
            // gcDeviceDescription
            // 
            gcDeviceDescription.Caption = "Device";
            gcDeviceDescription.FieldName = "DeviceName";
            gcDeviceDescription.Name = "gcDeviceDescription";
            gcDeviceDescription.Visible = true;
            gcDeviceDescription.VisibleIndex = 0;
            // 
            // gcNCVValue
            // 
            gcNCVValue.Caption = "NCV";
            gcNCVValue.ColumnEdit = rilueNCVValues;
            gcNCVValue.FieldName = "ReferenceTableNCVKey";
            gcNCVValue.Name = "gcNCVValue";
            gcNCVValue.UnboundDataType = typeof(string);
            gcNCVValue.Visible = true;
            gcNCVValue.VisibleIndex = 1;
            // 
            // rilueNCVValues
            // 
            rilueNCVValues.AutoHeight = false;
            rilueNCVValues.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            rilueNCVValues.DisplayMember = "DisplayValue";
            rilueNCVValues.KeyMember = "Id";
            rilueNCVValues.Name = "rilueNCVValues";
            rilueNCVValues.NullText = "Please select value...";
            rilueNCVValues.NullValuePrompt = "Please select value...";
            rilueNCVValues.ValueMember = "Id";
            // 
            // gcEFCO2Value
            // 
            gcEFCO2Value.Caption = "EF CO2";
            gcEFCO2Value.ColumnEdit = rilueEFCO2Values;
            gcEFCO2Value.FieldName = "ReferenceTableEFCO2Key";
            gcEFCO2Value.Name = "gcEFCO2Value";
            gcEFCO2Value.UnboundDataType = typeof(string);
            gcEFCO2Value.Visible = true;
            gcEFCO2Value.VisibleIndex = 2;
            // 
            // rilueEFCO2Values
            // 
            rilueEFCO2Values.AutoHeight = false;
            rilueEFCO2Values.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            rilueEFCO2Values.DisplayMember = "DisplayValue";
            rilueEFCO2Values.KeyMember = "Id";
            rilueEFCO2Values.Name = "rilueEFCO2Values";
            rilueEFCO2Values.NullText = "Please select value...";
            rilueEFCO2Values.NullValuePrompt = "Please select value...";
            rilueEFCO2Values.ValueMember = "Id";
            // 
            // gcEFCH4Value
            // 
            gcEFCH4Value.Caption = "EF CH4";
            gcEFCH4Value.ColumnEdit = rilueEFCH4Values;
            gcEFCH4Value.FieldName = "ReferenceTableEFCH4Key";
            gcEFCH4Value.Name = "gcEFCH4Value";
            gcEFCH4Value.UnboundDataType = typeof(string);
            gcEFCH4Value.Visible = true;
            gcEFCH4Value.VisibleIndex = 3;
            // 
            // rilueEFCH4Values
            // 
            rilueEFCH4Values.AutoHeight = false;
            rilueEFCH4Values.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            rilueEFCH4Values.DisplayMember = "DisplayValue";
            rilueEFCH4Values.KeyMember = "Id";
            rilueEFCH4Values.Name = "rilueEFCH4Values";
            rilueEFCH4Values.NullText = "Please select value...";
            rilueEFCH4Values.NullValuePrompt = "Please select value...";
            rilueEFCH4Values.ValueMember = "Id";
            // 
            // gcEFN2OValue
            // 
            gcEFN2OValue.Caption = "EF N2O";
            gcEFN2OValue.ColumnEdit = rilueEFN2OValues;
            gcEFN2OValue.FieldName = "ReferenceTableEFN2OKey";
            gcEFN2OValue.Name = "gcEFN2OValue";
            gcEFN2OValue.UnboundDataType = typeof(string);
            gcEFN2OValue.Visible = true;
            gcEFN2OValue.VisibleIndex = 4;
            // 
            // rilueEFN2OValues
            // 
            rilueEFN2OValues.AutoHeight = false;
            rilueEFN2OValues.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo), new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            rilueEFN2OValues.DisplayMember = "DisplayValue";
            rilueEFN2OValues.KeyMember = "Id";
            rilueEFN2OValues.Name = "rilueEFN2OValues";
            rilueEFN2OValues.NullText = "Please select value...";
            rilueEFN2OValues.NullValuePrompt = "Please select value...";
            rilueEFN2OValues.ValueMember = "Id";
            // 
            // gcCalculationLabel
            // 
            gcCalculationLabel.Caption = "Calculation";
            gcCalculationLabel.FieldName = "CalculationLabel";
            gcCalculationLabel.Name = "gcCalculationLabel";
            gcCalculationLabel.Visible = true;
            gcCalculationLabel.VisibleIndex = 5;
            // 
            // gcCalculationType
            // 
            gcCalculationType.Caption = "Calculation Type";
            gcCalculationType.FieldName = "CalculationType";
            gcCalculationType.Name = "gcCalculationType";
            gcCalculationType.Visible = true;
            gcCalculationType.VisibleIndex = 6;
            // 
            // spTradeExposureAllowance
            // 
            spTradeExposureAllowance.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spTradeExposureAllowance.Location = new System.Drawing.Point(186, 94);
            spTradeExposureAllowance.MenuManager = mainRibbonControl;
            spTradeExposureAllowance.Name = "spTradeExposureAllowance";
            spTradeExposureAllowance.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            spTradeExposureAllowance.Properties.MaskSettings.Configure<DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric>(delegate (DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric x)
            {
                x.MaskExpression = "###.###############%%";
                x.HideInsignificantZeros = true;
                x.AutoHideDecimalSeparator = true;
                x.ValueType = typeof(decimal);
            });
            spTradeExposureAllowance.Properties.MinValue = 0M;
            spTradeExposureAllowance.Properties.MaxValue = 100M;
            spTradeExposureAllowance.Properties.MaskSettings.UseMaskAsDisplayFormat = true;
            spTradeExposureAllowance.Size = new System.Drawing.Size(602, 20);
            spTradeExposureAllowance.StyleController = dataLayoutControl1;
            spTradeExposureAllowance.TabIndex = 9;
            spTradeExposureAllowance.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // spBenchmark
            // 
            spBenchmark.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spBenchmark.Location = new System.Drawing.Point(186, 118);
            spBenchmark.MenuManager = mainRibbonControl;
            spBenchmark.Name = "spBenchmark";
            spBenchmark.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            spBenchmark.Properties.MaskSettings.Configure<DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric>(delegate (DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric x)
            {
                x.MaskExpression = "0############.###############";
                x.HideInsignificantZeros = true;
                x.AutoHideDecimalSeparator = true;
                x.ValueType = typeof(decimal);
            });
            spBenchmark.Properties.MaskSettings.UseMaskAsDisplayFormat = true;
            spBenchmark.Size = new System.Drawing.Size(212, 20);
            spBenchmark.StyleController = dataLayoutControl1;
            spBenchmark.TabIndex = 10;
            spBenchmark.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // spEmissionIntensity
            // 
            spEmissionIntensity.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spEmissionIntensity.Location = new System.Drawing.Point(576, 118);
            spEmissionIntensity.MenuManager = mainRibbonControl;
            spEmissionIntensity.Name = "spEmissionIntensity";
            spEmissionIntensity.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            spEmissionIntensity.Properties.MaskSettings.Configure<DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric>(delegate (DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric x)
            {
                x.MaskExpression = "0############.###############";
                x.HideInsignificantZeros = true;
                x.AutoHideDecimalSeparator = true;
                x.ValueType = typeof(decimal);
            });
            spEmissionIntensity.Properties.MaskSettings.UseMaskAsDisplayFormat = true;
            spEmissionIntensity.Size = new System.Drawing.Size(212, 20);
            spEmissionIntensity.StyleController = dataLayoutControl1;
            spEmissionIntensity.TabIndex = 11;
            spEmissionIntensity.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // spCarbonBudgetAllowance
            // 
            spCarbonBudgetAllowance.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spCarbonBudgetAllowance.Location = new System.Drawing.Point(186, 142);
            spCarbonBudgetAllowance.MenuManager = mainRibbonControl;
            spCarbonBudgetAllowance.Name = "spCarbonBudgetAllowance";
            spCarbonBudgetAllowance.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            spCarbonBudgetAllowance.Properties.MaskSettings.Configure<DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric>(delegate (DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric x)
            {
                x.MaskExpression = "###.###############%%";
                x.HideInsignificantZeros = true;
                x.AutoHideDecimalSeparator = true;
                x.ValueType = typeof(decimal);
            });
            spCarbonBudgetAllowance.Properties.MinValue = 0M;
            spCarbonBudgetAllowance.Properties.MaxValue = 100M;
            spCarbonBudgetAllowance.Properties.MaskSettings.UseMaskAsDisplayFormat = true;
            spCarbonBudgetAllowance.Size = new System.Drawing.Size(602, 20);
            spCarbonBudgetAllowance.StyleController = dataLayoutControl1;
            spCarbonBudgetAllowance.TabIndex = 12;
            spCarbonBudgetAllowance.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // spOffsetAllowance
            // 
            spOffsetAllowance.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spOffsetAllowance.Location = new System.Drawing.Point(186, 166);
            spOffsetAllowance.MenuManager = mainRibbonControl;
            spOffsetAllowance.Name = "spOffsetAllowance";
            spOffsetAllowance.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            spOffsetAllowance.Properties.MaskSettings.Configure<DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric>(delegate (DevExpress.Data.Mask.Internal.MaskSettings<DevExpress.XtraEditors.Mask.MaskType>.Numeric x)
            {
                x.MaskExpression = "###.###############%%";
                x.HideInsignificantZeros = true;
                x.AutoHideDecimalSeparator = true;
                x.ValueType = typeof(decimal);
            });
            spOffsetAllowance.Properties.MinValue = 0M;
            spOffsetAllowance.Properties.MaxValue = 100M;
            spOffsetAllowance.Properties.MaskSettings.UseMaskAsDisplayFormat = true;
            spOffsetAllowance.Size = new System.Drawing.Size(602, 20);
            spOffsetAllowance.StyleController = dataLayoutControl1;
            spOffsetAllowance.TabIndex = 13;
            spOffsetAllowance.EditValueChanged += PropertyField_EditValueChanged;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem1, lciStartDate, lciDescription, lciCarbonTaxRate, emptySpaceItem1, lciTradeExposureAllowance, lciBenchmark, lciCarbonBudgetAllowance, lciOffsetAllowance, lciEndDate, lciEmissionIntensity, lciCarbonTaxMethod, emptySpaceItem2, emptySpaceItem3 });
            layoutControlGroup1.Name = "Root";
            layoutControlGroup1.Size = new System.Drawing.Size(800, 468);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = gridControl1;
            layoutControlItem1.Location = new System.Drawing.Point(0, 240);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(780, 400);
            layoutControlItem1.Text = "Device TaxYear Values:";
            layoutControlItem1.TextLocation = DevExpress.Utils.Locations.Top;
            layoutControlItem1.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciStartDate
            // 
            lciStartDate.Control = deStartDate;
            lciStartDate.Location = new System.Drawing.Point(0, 0);
            lciStartDate.Name = "lciStartDate";
            lciStartDate.Size = new System.Drawing.Size(390, 24);
            lciStartDate.Text = "Start Date:";
            lciStartDate.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciDescription
            // 
            lciDescription.Control = teDescription;
            lciDescription.Location = new System.Drawing.Point(0, 24);
            lciDescription.Name = "lciDescription";
            lciDescription.Size = new System.Drawing.Size(780, 24);
            lciDescription.Text = "Description:";
            lciDescription.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciCarbonTaxRate
            // 
            lciCarbonTaxRate.Control = spCarbonTaxRate;
            lciCarbonTaxRate.Location = new System.Drawing.Point(0, 48);
            lciCarbonTaxRate.Name = "lciCarbonTaxRate";
            lciCarbonTaxRate.Size = new System.Drawing.Size(780, 24);
            lciCarbonTaxRate.Text = "Carbon Tax Rate";
            lciCarbonTaxRate.TextSize = new System.Drawing.Size(162, 13);
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(0, 212);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(780, 28);
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciTradeExposureAllowance
            // 
            lciTradeExposureAllowance.Control = spTradeExposureAllowance;
            lciTradeExposureAllowance.CustomizationFormText = "Trade Exposure (section 10)";
            lciTradeExposureAllowance.Location = new System.Drawing.Point(0, 82);
            lciTradeExposureAllowance.Name = "lciTradeExposureAllowance";
            lciTradeExposureAllowance.Size = new System.Drawing.Size(780, 24);
            lciTradeExposureAllowance.Text = "Trade Exposure (section 10)";
            lciTradeExposureAllowance.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciBenchmark
            // 
            lciBenchmark.Control = spBenchmark;
            lciBenchmark.CustomizationFormText = "Benchmark";
            lciBenchmark.Location = new System.Drawing.Point(0, 106);
            lciBenchmark.Name = "lciBenchmark";
            lciBenchmark.Size = new System.Drawing.Size(390, 24);
            lciBenchmark.Text = "Benchmark (section 11)";
            lciBenchmark.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciCarbonBudgetAllowance
            // 
            lciCarbonBudgetAllowance.Control = spCarbonBudgetAllowance;
            lciCarbonBudgetAllowance.CustomizationFormText = "Carbon Budget (section 12)";
            lciCarbonBudgetAllowance.Location = new System.Drawing.Point(0, 130);
            lciCarbonBudgetAllowance.Name = "lciCarbonBudgetAllowance";
            lciCarbonBudgetAllowance.Size = new System.Drawing.Size(780, 24);
            lciCarbonBudgetAllowance.Text = "Carbon Budget (section 12)";
            lciCarbonBudgetAllowance.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciOffsetAllowance
            // 
            lciOffsetAllowance.Control = spOffsetAllowance;
            lciOffsetAllowance.CustomizationFormText = "Offset Allowance (section 13)";
            lciOffsetAllowance.Location = new System.Drawing.Point(0, 154);
            lciOffsetAllowance.Name = "lciOffsetAllowance";
            lciOffsetAllowance.Size = new System.Drawing.Size(780, 24);
            lciOffsetAllowance.Text = "Offset Allowance (section 13)";
            lciOffsetAllowance.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciEndDate
            // 
            lciEndDate.Control = deEndDate;
            lciEndDate.Location = new System.Drawing.Point(390, 0);
            lciEndDate.Name = "lciEndDate";
            lciEndDate.Size = new System.Drawing.Size(390, 24);
            lciEndDate.Text = "End Date:";
            lciEndDate.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciEmissionIntensity
            // 
            lciEmissionIntensity.Control = spEmissionIntensity;
            lciEmissionIntensity.CustomizationFormText = "Emission Intensity";
            lciEmissionIntensity.Location = new System.Drawing.Point(390, 106);
            lciEmissionIntensity.Name = "lciEmissionIntensity";
            lciEmissionIntensity.Size = new System.Drawing.Size(390, 24);
            lciEmissionIntensity.Text = "Emission Intensity (section 11)";
            lciEmissionIntensity.TextSize = new System.Drawing.Size(162, 13);
            // 
            // lciCarbonTaxMethod
            // 
            lciCarbonTaxMethod.Control = cbeCarbonTaxMethod;
            lciCarbonTaxMethod.Location = new System.Drawing.Point(0, 188);
            lciCarbonTaxMethod.Name = "lciCarbonTaxMethod";
            lciCarbonTaxMethod.Size = new System.Drawing.Size(780, 24);
            lciCarbonTaxMethod.Text = "Carbon Tax Calculation Method";
            lciCarbonTaxMethod.TextSize = new System.Drawing.Size(162, 13);
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new System.Drawing.Point(0, 72);
            emptySpaceItem2.MaxSize = new System.Drawing.Size(0, 10);
            emptySpaceItem2.MinSize = new System.Drawing.Size(10, 10);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new System.Drawing.Size(780, 10);
            emptySpaceItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new System.Drawing.Point(0, 178);
            emptySpaceItem3.MaxSize = new System.Drawing.Size(0, 10);
            emptySpaceItem3.MinSize = new System.Drawing.Size(10, 10);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new System.Drawing.Size(780, 10);
            emptySpaceItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // disabledCellEvents1
            // 
            disabledCellEvents1.ProcessingCell += disabledCellEvents1_ProcessingCell;
            // 
            // TaxYearEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            Controls.Add(dataLayoutControl1);
            Controls.Add(mainRibbonControl);
            Name = "TaxYearEditor";
            Size = new System.Drawing.Size(800, 600);
            Load += TaxYearEditor_Load;
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).EndInit();
            dataLayoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)cbeCarbonTaxMethod.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)mainRibbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)spCarbonTaxRate.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)teDescription.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)deEndDate.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)deEndDate.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)deStartDate.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)deStartDate.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)rilueNCVValues).EndInit();
            ((System.ComponentModel.ISupportInitialize)rilueEFCO2Values).EndInit();
            ((System.ComponentModel.ISupportInitialize)rilueEFCH4Values).EndInit();
            ((System.ComponentModel.ISupportInitialize)rilueEFN2OValues).EndInit();
            ((System.ComponentModel.ISupportInitialize)spTradeExposureAllowance.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spBenchmark.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spEmissionIntensity.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spCarbonBudgetAllowance.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spOffsetAllowance.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciStartDate).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciDescription).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciCarbonTaxRate).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciTradeExposureAllowance).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciBenchmark).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciCarbonBudgetAllowance).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciOffsetAllowance).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciEndDate).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciEmissionIntensity).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciCarbonTaxMethod).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem3).EndInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource1).EndInit();
            ((System.ComponentModel.ISupportInitialize)behaviorManager1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
