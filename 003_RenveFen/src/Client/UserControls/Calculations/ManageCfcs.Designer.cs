namespace RenveFen.Client.UserControls.Calculations
{
    partial class ManageCfcs
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule1 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression1 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule2 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression2 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            this.gvHistory = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ribeHistoryButtons = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.gcCfcCalculations = new DevExpress.XtraGrid.GridControl();
            this.controlledForeignCompanyCalculationStatusBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gvCfcCalculations = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colCfcName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCurrencyId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLinkedToForeignCompany = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colImputation = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFbeStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHteStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHteThreshold = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOwnershipPercentage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.ddbModifyCfc = new DevExpress.XtraEditors.DropDownButton();
            this.sbCreate = new DevExpress.XtraEditors.SimpleButton();
            this.sbSelect = new DevExpress.XtraEditors.SimpleButton();
            this.ddbIT10BReport = new DevExpress.XtraEditors.DropDownButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcgButtons = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.sbDelete = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.gvHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribeHistoryButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCfcCalculations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.controlledForeignCompanyCalculationStatusBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCfcCalculations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // gvHistory
            // 
            this.gvHistory.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn5,
            this.gridColumn4});
            this.gvHistory.DetailHeight = 538;
            this.gvHistory.GridControl = this.gcCfcCalculations;
            this.gvHistory.Name = "gvHistory";
            this.gvHistory.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvHistory.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvHistory.OptionsBehavior.AutoPopulateColumns = false;
            this.gvHistory.OptionsBehavior.ReadOnly = true;
            this.gvHistory.OptionsCustomization.AllowGroup = false;
            this.gvHistory.OptionsEditForm.PopupEditFormWidth = 1200;
            this.gvHistory.OptionsView.ShowGroupPanel = false;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Date";
            this.gridColumn1.FieldName = "ActionDate";
            this.gridColumn1.MinWidth = 30;
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowEdit = false;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 492;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "Action";
            this.gridColumn2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.gridColumn2.FieldName = "Action";
            this.gridColumn2.MinWidth = 30;
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.AllowEdit = false;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            this.gridColumn2.Width = 492;
            // 
            // gridColumn3
            // 
            this.gridColumn3.Caption = "Ownership";
            this.gridColumn3.DisplayFormat.FormatString = "#,##.0000000000000\\%;(#,##.0000000000000\\%);0";
            this.gridColumn3.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn3.FieldName = "OwnershipPercentage";
            this.gridColumn3.MinWidth = 30;
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.AllowEdit = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            this.gridColumn3.Width = 492;
            // 
            // gridColumn5
            // 
            this.gridColumn5.Caption = "Qualifies as CFC";
            this.gridColumn5.FieldName = "CfcQualification";
            this.gridColumn5.MinWidth = 30;
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.AllowEdit = false;
            this.gridColumn5.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 3;
            this.gridColumn5.Width = 112;
            // 
            // gridColumn4
            // 
            this.gridColumn4.ColumnEdit = this.ribeHistoryButtons;
            this.gridColumn4.FieldName = "gridColumn4";
            this.gridColumn4.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Right;
            this.gridColumn4.MinWidth = 30;
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn4.OptionsColumn.AllowMove = false;
            this.gridColumn4.OptionsColumn.AllowShowHide = false;
            this.gridColumn4.OptionsColumn.AllowSize = false;
            this.gridColumn4.OptionsColumn.FixedWidth = true;
            this.gridColumn4.OptionsColumn.ShowCaption = false;
            this.gridColumn4.OptionsColumn.ShowInCustomizationForm = false;
            this.gridColumn4.OptionsColumn.ShowInExpressionEditor = false;
            this.gridColumn4.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gridColumn4.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 4;
            // 
            // ribeHistoryButtons
            // 
            this.ribeHistoryButtons.AutoHeight = false;
            this.ribeHistoryButtons.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
            this.ribeHistoryButtons.Name = "ribeHistoryButtons";
            // 
            // gcCfcCalculations
            // 
            this.gcCfcCalculations.DataSource = this.controlledForeignCompanyCalculationStatusBindingSource;
            this.gcCfcCalculations.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            gridLevelNode1.LevelTemplate = this.gvHistory;
            gridLevelNode1.RelationName = "History";
            this.gcCfcCalculations.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gcCfcCalculations.Location = new System.Drawing.Point(3, 28);
            this.gcCfcCalculations.MainView = this.gvCfcCalculations;
            this.gcCfcCalculations.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gcCfcCalculations.Name = "gcCfcCalculations";
            this.gcCfcCalculations.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ribeHistoryButtons});
            this.gcCfcCalculations.Size = new System.Drawing.Size(1550, 878);
            this.gcCfcCalculations.TabIndex = 12;
            this.gcCfcCalculations.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCfcCalculations,
            this.gvHistory});
            this.gcCfcCalculations.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.gcCfcCalculations_MouseDoubleClick);
            // 
            // controlledForeignCompanyCalculationStatusBindingSource
            // 
            this.controlledForeignCompanyCalculationStatusBindingSource.DataSource = typeof(RenveFen.Data.DTO.CFC.ControlledForeignCompanyCalculationStatus);
            // 
            // gvCfcCalculations
            // 
            this.gvCfcCalculations.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCfcName,
            this.colCurrencyId,
            this.colLinkedToForeignCompany,
            this.colImputation,
            this.colFbeStatus,
            this.colHteStatus,
            this.colHteThreshold,
            this.colOwnershipPercentage});
            this.gvCfcCalculations.DetailHeight = 538;
            gridFormatRule1.Column = this.colHteStatus;
            gridFormatRule1.Name = "Format0";
            formatConditionRuleExpression1.Expression = "[HteCalcStatus] > 0 And [HteCalcStatus] < [HteThreshold]";
            formatConditionRuleExpression1.PredefinedName = "Red Fill, Red Text";
            gridFormatRule1.Rule = formatConditionRuleExpression1;
            gridFormatRule2.Column = this.colHteStatus;
            gridFormatRule2.Name = "Format1";
            formatConditionRuleExpression2.Expression = "[HteCalcStatus] >= [HteThreshold]";
            formatConditionRuleExpression2.PredefinedName = "Green Fill, Green Text";
            gridFormatRule2.Rule = formatConditionRuleExpression2;
            this.gvCfcCalculations.FormatRules.Add(gridFormatRule1);
            this.gvCfcCalculations.FormatRules.Add(gridFormatRule2);
            this.gvCfcCalculations.GridControl = this.gcCfcCalculations;
            this.gvCfcCalculations.Name = "gvCfcCalculations";
            this.gvCfcCalculations.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvCfcCalculations.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvCfcCalculations.OptionsBehavior.AllowSortAnimation = DevExpress.Utils.DefaultBoolean.False;
            this.gvCfcCalculations.OptionsBehavior.AutoPopulateColumns = false;
            this.gvCfcCalculations.OptionsBehavior.Editable = false;
            this.gvCfcCalculations.OptionsBehavior.ReadOnly = true;
            this.gvCfcCalculations.OptionsEditForm.PopupEditFormWidth = 1200;
            this.gvCfcCalculations.OptionsView.ShowFooter = true;
            this.gvCfcCalculations.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            this.gvCfcCalculations.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(this.gvCfcCalculations_CustomSummaryCalculate);
            this.gvCfcCalculations.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvCfcCalculations_FocusedRowChanged);
            // 
            // colCfcName
            // 
            this.colCfcName.Caption = "CFC Name";
            this.colCfcName.FieldName = "CfcName";
            this.colCfcName.MinWidth = 30;
            this.colCfcName.Name = "colCfcName";
            this.colCfcName.OptionsColumn.ReadOnly = true;
            this.colCfcName.Visible = true;
            this.colCfcName.VisibleIndex = 0;
            this.colCfcName.Width = 112;
            // 
            // colCurrencyId
            // 
            this.colCurrencyId.Caption = "Currency";
            this.colCurrencyId.FieldName = "CurrencyId";
            this.colCurrencyId.MinWidth = 30;
            this.colCurrencyId.Name = "colCurrencyId";
            this.colCurrencyId.Visible = true;
            this.colCurrencyId.VisibleIndex = 2;
            this.colCurrencyId.Width = 112;
            // 
            // colLinkedToForeignCompany
            // 
            this.colLinkedToForeignCompany.FieldName = "LinkedToForeignCompany";
            this.colLinkedToForeignCompany.MinWidth = 30;
            this.colLinkedToForeignCompany.Name = "colLinkedToForeignCompany";
            this.colLinkedToForeignCompany.Visible = true;
            this.colLinkedToForeignCompany.VisibleIndex = 3;
            this.colLinkedToForeignCompany.Width = 112;
            // 
            // colImputation
            // 
            this.colImputation.DisplayFormat.FormatString = "#,##.00;(#,##.00);0";
            this.colImputation.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colImputation.FieldName = "ImputationAmount";
            this.colImputation.MinWidth = 30;
            this.colImputation.Name = "colImputation";
            this.colImputation.OptionsColumn.ReadOnly = true;
            this.colImputation.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ImputationAmount", "{0:##,#.00;(##,#.00);0}")});
            this.colImputation.Visible = true;
            this.colImputation.VisibleIndex = 4;
            this.colImputation.Width = 112;
            // 
            // colFbeStatus
            // 
            this.colFbeStatus.Caption = "FBE";
            this.colFbeStatus.FieldName = "FbeStatus";
            this.colFbeStatus.MinWidth = 30;
            this.colFbeStatus.Name = "colFbeStatus";
            this.colFbeStatus.OptionsColumn.ReadOnly = true;
            this.colFbeStatus.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "FbeStatus", "", "Fbe")});
            this.colFbeStatus.Visible = true;
            this.colFbeStatus.VisibleIndex = 5;
            this.colFbeStatus.Width = 112;
            // 
            // colHteStatus
            // 
            this.colHteStatus.Caption = "HTE";
            this.colHteStatus.FieldName = "HteCalcStatus";
            this.colHteStatus.MinWidth = 30;
            this.colHteStatus.Name = "colHteStatus";
            this.colHteStatus.OptionsColumn.ReadOnly = true;
            this.colHteStatus.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "HteCalcStatus", "", "Hte")});
            this.colHteStatus.Visible = true;
            this.colHteStatus.VisibleIndex = 6;
            this.colHteStatus.Width = 112;
            // 
            // colHteThreshold
            // 
            this.colHteThreshold.Caption = "HTE Threshold";
            this.colHteThreshold.FieldName = "HteThreshold";
            this.colHteThreshold.MinWidth = 30;
            this.colHteThreshold.Name = "colHteThreshold";
            this.colHteThreshold.Width = 112;
            // 
            // colOwnershipPercentage
            // 
            this.colOwnershipPercentage.Caption = "Ownership Percentage";
            this.colOwnershipPercentage.DisplayFormat.FormatString = "{0:0.00}%";
            this.colOwnershipPercentage.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colOwnershipPercentage.FieldName = "CurrentOwnershipPercentage";
            this.colOwnershipPercentage.MinWidth = 30;
            this.colOwnershipPercentage.Name = "colOwnershipPercentage";
            this.colOwnershipPercentage.OptionsColumn.ReadOnly = true;
            this.colOwnershipPercentage.VisibleIndex = 1;
            this.colOwnershipPercentage.Width = 112;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.sbDelete);
            this.layoutControl1.Controls.Add(this.ddbModifyCfc);
            this.layoutControl1.Controls.Add(this.gcCfcCalculations);
            this.layoutControl1.Controls.Add(this.sbCreate);
            this.layoutControl1.Controls.Add(this.sbSelect);
            this.layoutControl1.Controls.Add(this.ddbIT10BReport);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Margin = new System.Windows.Forms.Padding(0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(631, 137, 450, 400);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(1556, 949);
            this.layoutControl1.TabIndex = 8;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // ddbModifyCfc
            // 
            this.ddbModifyCfc.Location = new System.Drawing.Point(625, 912);
            this.ddbModifyCfc.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ddbModifyCfc.Name = "ddbModifyCfc";
            this.ddbModifyCfc.Size = new System.Drawing.Size(305, 32);
            this.ddbModifyCfc.StyleController = this.layoutControl1;
            this.ddbModifyCfc.TabIndex = 13;
            this.ddbModifyCfc.Text = "Add CFC History Entry...";
            this.ddbModifyCfc.Click += new System.EventHandler(this.ddbModifyCfc_Click);
            // 
            // sbCreate
            // 
            this.sbCreate.Location = new System.Drawing.Point(3, 912);
            this.sbCreate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.sbCreate.Name = "sbCreate";
            this.sbCreate.Size = new System.Drawing.Size(305, 34);
            this.sbCreate.StyleController = this.layoutControl1;
            this.sbCreate.TabIndex = 10;
            this.sbCreate.Text = "Create or Reactivate...";
            this.sbCreate.Click += new System.EventHandler(this.btnCreateCFC_Click);
            // 
            // sbSelect
            // 
            this.sbSelect.Location = new System.Drawing.Point(1247, 912);
            this.sbSelect.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.sbSelect.Name = "sbSelect";
            this.sbSelect.Size = new System.Drawing.Size(306, 34);
            this.sbSelect.StyleController = this.layoutControl1;
            this.sbSelect.TabIndex = 9;
            this.sbSelect.Text = "Select";
            this.sbSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // ddbIT10BReport
            // 
            this.ddbIT10BReport.Location = new System.Drawing.Point(936, 912);
            this.ddbIT10BReport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ddbIT10BReport.Name = "ddbIT10BReport";
            this.ddbIT10BReport.Size = new System.Drawing.Size(305, 32);
            this.ddbIT10BReport.StyleController = this.layoutControl1;
            this.ddbIT10BReport.TabIndex = 15;
            this.ddbIT10BReport.Text = "Generate IT10B Report";
            this.ddbIT10BReport.Click += new System.EventHandler(this.ddbIT10BReport_Click);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcgButtons,
            this.layoutControlItem6});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(1556, 949);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // lcgButtons
            // 
            this.lcgButtons.GroupBordersVisible = false;
            this.lcgButtons.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem4,
            this.layoutControlItem3,
            this.layoutControlItem1,
            this.layoutControlItem5,
            this.layoutControlItem2});
            this.lcgButtons.Location = new System.Drawing.Point(0, 909);
            this.lcgButtons.Name = "lcgButtons";
            this.lcgButtons.Size = new System.Drawing.Size(1556, 40);
            this.lcgButtons.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.sbCreate;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(0, 40);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(208, 40);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(311, 40);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.sbSelect;
            this.layoutControlItem3.Location = new System.Drawing.Point(1244, 0);
            this.layoutControlItem3.MaxSize = new System.Drawing.Size(0, 40);
            this.layoutControlItem3.MinSize = new System.Drawing.Size(208, 40);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(312, 40);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.ddbModifyCfc;
            this.layoutControlItem1.Location = new System.Drawing.Point(622, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(311, 40);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.ddbIT10BReport;
            this.layoutControlItem5.Location = new System.Drawing.Point(933, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(311, 40);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.gcCfcCalculations;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(1556, 909);
            this.layoutControlItem6.Text = "CFC Calculations";
            this.layoutControlItem6.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem6.TextSize = new System.Drawing.Size(116, 21);
            // 
            // sbDelete
            // 
            this.sbDelete.Location = new System.Drawing.Point(314, 912);
            this.sbDelete.Name = "sbDelete";
            this.sbDelete.Size = new System.Drawing.Size(305, 32);
            this.sbDelete.StyleController = this.layoutControl1;
            this.sbDelete.TabIndex = 16;
            this.sbDelete.Text = "Delete...";
            this.sbDelete.Click += new System.EventHandler(this.sbDelete_Click);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.sbDelete;
            this.layoutControlItem2.Location = new System.Drawing.Point(311, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(311, 40);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // ManageCfcs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ManageCfcs";
            this.Size = new System.Drawing.Size(1556, 949);
            ((System.ComponentModel.ISupportInitialize)(this.gvHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribeHistoryButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCfcCalculations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.controlledForeignCompanyCalculationStatusBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCfcCalculations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraGrid.GridControl gcCfcCalculations;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCfcCalculations;
        private DevExpress.XtraGrid.Columns.GridColumn colCfcName;
        private DevExpress.XtraGrid.Columns.GridColumn colImputation;
        private DevExpress.XtraGrid.Columns.GridColumn colFbeStatus;
        private DevExpress.XtraGrid.Columns.GridColumn colHteStatus;
        private DevExpress.XtraEditors.SimpleButton sbCreate;
        private DevExpress.XtraEditors.SimpleButton sbSelect;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlGroup lcgButtons;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraGrid.Views.Grid.GridView gvHistory;
        private System.Windows.Forms.BindingSource controlledForeignCompanyCalculationStatusBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraEditors.DropDownButton ddbModifyCfc;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit ribeHistoryButtons;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn colCurrencyId;
        private DevExpress.XtraGrid.Columns.GridColumn colLinkedToForeignCompany;
        private DevExpress.XtraEditors.DropDownButton ddbIT10BReport;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraGrid.Columns.GridColumn colHteThreshold;
        private DevExpress.XtraGrid.Columns.GridColumn colOwnershipPercentage;
        private DevExpress.XtraEditors.SimpleButton sbDelete;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    }
}
