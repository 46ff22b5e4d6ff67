namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    partial class BulkCreateCalculations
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulkCreateCalculations));
            this.lcMain = new DevExpress.XtraLayout.LayoutControl();
            this.chkForeign = new DevExpress.XtraEditors.CheckEdit();
            this.chkCBC = new DevExpress.XtraEditors.CheckEdit();
            this.chkDivision = new DevExpress.XtraEditors.CheckEdit();
            this.chkRoyalties = new DevExpress.XtraEditors.CheckEdit();
            this.chkConsolidation = new DevExpress.XtraEditors.CheckEdit();
            this.dtTaxPeriodEnd = new DevExpress.XtraEditors.DateEdit();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.gcCompanies = new DevExpress.XtraGrid.GridControl();
            this.gvCompanies = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.grcName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grcNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grcFYStartDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemFinancialYearDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.grcTPEndDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.grcTPDesc = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grcTPRate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnSelectCompany = new DevExpress.XtraEditors.SimpleButton();
            this.txtCompany = new DevExpress.XtraEditors.TextEdit();
            this.checkEditGenerateCTL = new DevExpress.XtraEditors.CheckEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lcCompany = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lcNewCompanies = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcTaxPeriodEnd = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcRoyalties = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcDivision = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcForeign = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcConsolidation = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcCBC = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.lcMain)).BeginInit();
            this.lcMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkForeign.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCBC.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDivision.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRoyalties.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkConsolidation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTaxPeriodEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTaxPeriodEnd.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemFinancialYearDateEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemFinancialYearDateEdit.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompany.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditGenerateCTL.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCompany)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcNewCompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcTaxPeriodEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcRoyalties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcDivision)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcForeign)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcConsolidation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCBC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            this.SuspendLayout();
            // 
            // lcMain
            // 
            this.lcMain.Controls.Add(this.chkForeign);
            this.lcMain.Controls.Add(this.chkCBC);
            this.lcMain.Controls.Add(this.chkDivision);
            this.lcMain.Controls.Add(this.chkRoyalties);
            this.lcMain.Controls.Add(this.chkConsolidation);
            this.lcMain.Controls.Add(this.dtTaxPeriodEnd);
            this.lcMain.Controls.Add(this.btnOK);
            this.lcMain.Controls.Add(this.btnCancel);
            this.lcMain.Controls.Add(this.gcCompanies);
            this.lcMain.Controls.Add(this.btnSelectCompany);
            this.lcMain.Controls.Add(this.txtCompany);
            this.lcMain.Controls.Add(this.checkEditGenerateCTL);
            this.lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcMain.Location = new System.Drawing.Point(0, 0);
            this.lcMain.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lcMain.Name = "lcMain";
            this.lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(890, 196, 650, 400);
            this.lcMain.Root = this.layoutControlGroup1;
            this.lcMain.Size = new System.Drawing.Size(1264, 696);
            this.lcMain.TabIndex = 0;
            this.lcMain.Text = "layoutControl1";
            // 
            // chkForeign
            // 
            this.chkForeign.AutoSizeInLayoutControl = true;
            this.chkForeign.Location = new System.Drawing.Point(210, 159);
            this.chkForeign.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkForeign.Name = "chkForeign";
            this.chkForeign.Properties.Caption = "";
            this.chkForeign.Size = new System.Drawing.Size(28, 28);
            this.chkForeign.StyleController = this.lcMain;
            this.chkForeign.TabIndex = 8;
            // 
            // chkCBC
            // 
            this.chkCBC.AutoSizeInLayoutControl = true;
            this.chkCBC.Location = new System.Drawing.Point(846, 159);
            this.chkCBC.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkCBC.Name = "chkCBC";
            this.chkCBC.Properties.Caption = "";
            this.chkCBC.Size = new System.Drawing.Size(28, 28);
            this.chkCBC.StyleController = this.lcMain;
            this.chkCBC.TabIndex = 10;
            // 
            // chkDivision
            // 
            this.chkDivision.AutoSizeInLayoutControl = true;
            this.chkDivision.Location = new System.Drawing.Point(210, 125);
            this.chkDivision.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkDivision.Name = "chkDivision";
            this.chkDivision.Properties.Caption = "";
            this.chkDivision.Size = new System.Drawing.Size(28, 28);
            this.chkDivision.StyleController = this.lcMain;
            this.chkDivision.TabIndex = 7;
            // 
            // chkRoyalties
            // 
            this.chkRoyalties.AutoSizeInLayoutControl = true;
            this.chkRoyalties.Location = new System.Drawing.Point(210, 91);
            this.chkRoyalties.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkRoyalties.Name = "chkRoyalties";
            this.chkRoyalties.Properties.Caption = "";
            this.chkRoyalties.Size = new System.Drawing.Size(28, 28);
            this.chkRoyalties.StyleController = this.lcMain;
            this.chkRoyalties.TabIndex = 9;
            // 
            // chkConsolidation
            // 
            this.chkConsolidation.AutoSizeInLayoutControl = true;
            this.chkConsolidation.Location = new System.Drawing.Point(846, 125);
            this.chkConsolidation.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkConsolidation.Name = "chkConsolidation";
            this.chkConsolidation.Properties.Caption = "";
            this.chkConsolidation.Size = new System.Drawing.Size(28, 28);
            this.chkConsolidation.StyleController = this.lcMain;
            this.chkConsolidation.TabIndex = 6;
            // 
            // dtTaxPeriodEnd
            // 
            this.dtTaxPeriodEnd.EditValue = null;
            this.dtTaxPeriodEnd.Location = new System.Drawing.Point(210, 57);
            this.dtTaxPeriodEnd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.dtTaxPeriodEnd.Name = "dtTaxPeriodEnd";
            this.dtTaxPeriodEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtTaxPeriodEnd.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.dtTaxPeriodEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtTaxPeriodEnd.Properties.DisplayFormat.FormatString = "dd MMM yyyy";
            this.dtTaxPeriodEnd.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dtTaxPeriodEnd.Properties.EditFormat.FormatString = "dd MMM yyyy";
            this.dtTaxPeriodEnd.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dtTaxPeriodEnd.Properties.Mask.EditMask = "dd MMM yyyy";
            this.dtTaxPeriodEnd.Properties.ShowToday = false;
            this.dtTaxPeriodEnd.Properties.UseMaskAsDisplayFormat = true;
            this.dtTaxPeriodEnd.Properties.VistaCalendarInitialViewStyle = DevExpress.XtraEditors.VistaCalendarInitialViewStyle.YearView;
            this.dtTaxPeriodEnd.Properties.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
            this.dtTaxPeriodEnd.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            this.dtTaxPeriodEnd.Size = new System.Drawing.Size(1036, 28);
            this.dtTaxPeriodEnd.StyleController = this.lcMain;
            this.dtTaxPeriodEnd.TabIndex = 3;
            this.dtTaxPeriodEnd.EditValueChanged += new System.EventHandler(this.dtTaxPeriodEnd_EditValueChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(994, 638);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(123, 39);
            this.btnOK.StyleController = this.lcMain;
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(1123, 638);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(123, 39);
            this.btnCancel.StyleController = this.lcMain;
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "C&ancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gcCompanies
            // 
            this.gcCompanies.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.gcCompanies.Location = new System.Drawing.Point(18, 252);
            this.gcCompanies.MainView = this.gvCompanies;
            this.gcCompanies.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gcCompanies.Name = "gcCompanies";
            this.gcCompanies.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemFinancialYearDateEdit,
            this.repositoryItemDateEdit});
            this.gcCompanies.Size = new System.Drawing.Size(1228, 380);
            this.gcCompanies.TabIndex = 11;
            this.gcCompanies.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCompanies});
            // 
            // gvCompanies
            // 
            this.gvCompanies.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.grcName,
            this.grcNumber,
            this.grcFYStartDate,
            this.grcTPEndDate,
            this.grcTPDesc,
            this.grcTPRate});
            this.gvCompanies.DetailHeight = 565;
            this.gvCompanies.GridControl = this.gcCompanies;
            this.gvCompanies.Name = "gvCompanies";
            this.gvCompanies.NewItemRowText = "Add another company";
            this.gvCompanies.OptionsBehavior.AlignGroupSummaryInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            this.gvCompanies.OptionsCustomization.AllowGroup = false;
            this.gvCompanies.OptionsEditForm.PopupEditFormWidth = 1200;
            this.gvCompanies.OptionsNavigation.AutoFocusNewRow = true;
            this.gvCompanies.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gvCompanies.OptionsView.ShowGroupPanel = false;
            this.gvCompanies.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvCompanies_CellValueChanged);
            // 
            // grcName
            // 
            this.grcName.Caption = "Name";
            this.grcName.FieldName = "Name";
            this.grcName.MinWidth = 30;
            this.grcName.Name = "grcName";
            this.grcName.Visible = true;
            this.grcName.VisibleIndex = 0;
            this.grcName.Width = 112;
            // 
            // grcNumber
            // 
            this.grcNumber.Caption = "Company No.";
            this.grcNumber.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.grcNumber.FieldName = "CompanyNo";
            this.grcNumber.MinWidth = 30;
            this.grcNumber.Name = "grcNumber";
            this.grcNumber.Visible = true;
            this.grcNumber.VisibleIndex = 1;
            this.grcNumber.Width = 112;
            // 
            // grcFYStartDate
            // 
            this.grcFYStartDate.Caption = "Financial Year Start";
            this.grcFYStartDate.ColumnEdit = this.repositoryItemFinancialYearDateEdit;
            this.grcFYStartDate.DisplayFormat.FormatString = "MMM yyyy";
            this.grcFYStartDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.grcFYStartDate.FieldName = "TaxPeriodStart";
            this.grcFYStartDate.MinWidth = 30;
            this.grcFYStartDate.Name = "grcFYStartDate";
            this.grcFYStartDate.Visible = true;
            this.grcFYStartDate.VisibleIndex = 2;
            this.grcFYStartDate.Width = 112;
            // 
            // repositoryItemFinancialYearDateEdit
            // 
            this.repositoryItemFinancialYearDateEdit.AutoHeight = false;
            this.repositoryItemFinancialYearDateEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemFinancialYearDateEdit.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemFinancialYearDateEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemFinancialYearDateEdit.DisplayFormat.FormatString = "MMM yyyy";
            this.repositoryItemFinancialYearDateEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemFinancialYearDateEdit.EditFormat.FormatString = "MMM yyyy";
            this.repositoryItemFinancialYearDateEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemFinancialYearDateEdit.Mask.EditMask = "MMM yyyy";
            this.repositoryItemFinancialYearDateEdit.ShowToday = false;
            this.repositoryItemFinancialYearDateEdit.UseMaskAsDisplayFormat = true;
            this.repositoryItemFinancialYearDateEdit.VistaCalendarInitialViewStyle = DevExpress.XtraEditors.VistaCalendarInitialViewStyle.YearView;
            this.repositoryItemFinancialYearDateEdit.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
            this.repositoryItemFinancialYearDateEdit.Name = "repositoryItemFinancialYearDateEdit";
            this.repositoryItemFinancialYearDateEdit.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            // 
            // grcTPEndDate
            // 
            this.grcTPEndDate.Caption = "Tax Period End";
            this.grcTPEndDate.ColumnEdit = this.repositoryItemDateEdit;
            this.grcTPEndDate.DisplayFormat.FormatString = "MMM yyyy";
            this.grcTPEndDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.grcTPEndDate.FieldName = "TaxPeriodEnd";
            this.grcTPEndDate.MinWidth = 30;
            this.grcTPEndDate.Name = "grcTPEndDate";
            this.grcTPEndDate.Visible = true;
            this.grcTPEndDate.VisibleIndex = 3;
            this.grcTPEndDate.Width = 112;
            // 
            // repositoryItemDateEdit
            // 
            this.repositoryItemDateEdit.AutoHeight = false;
            this.repositoryItemDateEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemDateEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit.DisplayFormat.FormatString = "MMM yyyy";
            this.repositoryItemDateEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemDateEdit.EditFormat.FormatString = "MMM yyyy";
            this.repositoryItemDateEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemDateEdit.Mask.EditMask = "MMM yyyy";
            this.repositoryItemDateEdit.ShowToday = false;
            this.repositoryItemDateEdit.UseMaskAsDisplayFormat = true;
            this.repositoryItemDateEdit.VistaCalendarInitialViewStyle = DevExpress.XtraEditors.VistaCalendarInitialViewStyle.YearView;
            this.repositoryItemDateEdit.VistaCalendarViewStyle = DevExpress.XtraEditors.VistaCalendarViewStyle.YearView;
            this.repositoryItemDateEdit.Name = "repositoryItemDateEdit";
            this.repositoryItemDateEdit.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            // 
            // grcTPDesc
            // 
            this.grcTPDesc.Caption = "Tax Period Description";
            this.grcTPDesc.FieldName = "TaxPeriodDescription";
            this.grcTPDesc.MinWidth = 30;
            this.grcTPDesc.Name = "grcTPDesc";
            this.grcTPDesc.Visible = true;
            this.grcTPDesc.VisibleIndex = 4;
            this.grcTPDesc.Width = 112;
            // 
            // grcTPRate
            // 
            this.grcTPRate.Caption = "Tax Period Rate";
            this.grcTPRate.DisplayFormat.FormatString = "0.######";
            this.grcTPRate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.grcTPRate.FieldName = "TaxPeriodRate";
            this.grcTPRate.MinWidth = 30;
            this.grcTPRate.Name = "grcTPRate";
            this.grcTPRate.Visible = true;
            this.grcTPRate.VisibleIndex = 5;
            this.grcTPRate.Width = 112;
            // 
            // btnSelectCompany
            // 
            this.btnSelectCompany.Location = new System.Drawing.Point(1134, 19);
            this.btnSelectCompany.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnSelectCompany.Name = "btnSelectCompany";
            this.btnSelectCompany.Size = new System.Drawing.Size(112, 32);
            this.btnSelectCompany.StyleController = this.lcMain;
            this.btnSelectCompany.TabIndex = 1;
            this.btnSelectCompany.Text = "&Select...";
            this.btnSelectCompany.Click += new System.EventHandler(this.btnSelectCompany_Click);
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(210, 19);
            this.txtCompany.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Properties.ReadOnly = true;
            this.txtCompany.Size = new System.Drawing.Size(918, 28);
            this.txtCompany.StyleController = this.lcMain;
            this.txtCompany.TabIndex = 0;
            // 
            // checkEditGenerateCTL
            // 
            this.checkEditGenerateCTL.AutoSizeInLayoutControl = true;
            this.checkEditGenerateCTL.Location = new System.Drawing.Point(210, 193);
            this.checkEditGenerateCTL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkEditGenerateCTL.Name = "checkEditGenerateCTL";
            this.checkEditGenerateCTL.Properties.Caption = "";
            this.checkEditGenerateCTL.Size = new System.Drawing.Size(28, 28);
            this.checkEditGenerateCTL.StyleController = this.lcMain;
            this.checkEditGenerateCTL.TabIndex = 14;
            this.checkEditGenerateCTL.CheckStateChanged += new System.EventHandler(this.checkEditGenerateCTL_CheckStateChanged);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lcCompany,
            this.emptySpaceItem1,
            this.lcNewCompanies,
            this.layoutControlItem2,
            this.layoutControlItem5,
            this.layoutControlItem4,
            this.lcTaxPeriodEnd,
            this.lcRoyalties,
            this.lcDivision,
            this.lcForeign,
            this.lcConsolidation,
            this.layoutControlItem1,
            this.lcCBC,
            this.emptySpaceItem2,
            this.emptySpaceItem3,
            this.emptySpaceItem4,
            this.emptySpaceItem5,
            this.emptySpaceItem6,
            this.emptySpaceItem7});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1264, 696);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // lcCompany
            // 
            this.lcCompany.Control = this.txtCompany;
            this.lcCompany.Location = new System.Drawing.Point(0, 0);
            this.lcCompany.Name = "lcCompany";
            this.lcCompany.Size = new System.Drawing.Size(1116, 38);
            this.lcCompany.Text = "Source Company :";
            this.lcCompany.TextSize = new System.Drawing.Size(174, 21);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 619);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(976, 45);
            // 
            // lcNewCompanies
            // 
            this.lcNewCompanies.Control = this.gcCompanies;
            this.lcNewCompanies.Enabled = false;
            this.lcNewCompanies.Location = new System.Drawing.Point(0, 208);
            this.lcNewCompanies.Name = "lcNewCompanies";
            this.lcNewCompanies.Size = new System.Drawing.Size(1234, 411);
            this.lcNewCompanies.Text = "New Companies :";
            this.lcNewCompanies.TextLocation = DevExpress.Utils.Locations.Top;
            this.lcNewCompanies.TextSize = new System.Drawing.Size(174, 21);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnSelectCompany;
            this.layoutControlItem2.Location = new System.Drawing.Point(1116, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(118, 38);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.btnOK;
            this.layoutControlItem5.Location = new System.Drawing.Point(976, 619);
            this.layoutControlItem5.MaxSize = new System.Drawing.Size(129, 45);
            this.layoutControlItem5.MinSize = new System.Drawing.Size(129, 45);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(129, 45);
            this.layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.btnCancel;
            this.layoutControlItem4.Location = new System.Drawing.Point(1105, 619);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(129, 45);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(129, 45);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(129, 45);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextVisible = false;
            // 
            // lcTaxPeriodEnd
            // 
            this.lcTaxPeriodEnd.Control = this.dtTaxPeriodEnd;
            this.lcTaxPeriodEnd.Enabled = false;
            this.lcTaxPeriodEnd.Location = new System.Drawing.Point(0, 38);
            this.lcTaxPeriodEnd.Name = "lcTaxPeriodEnd";
            this.lcTaxPeriodEnd.Size = new System.Drawing.Size(1234, 34);
            this.lcTaxPeriodEnd.Text = "Source Tax Period :";
            this.lcTaxPeriodEnd.TextSize = new System.Drawing.Size(174, 21);
            this.lcTaxPeriodEnd.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lcRoyalties
            // 
            this.lcRoyalties.Control = this.chkRoyalties;
            this.lcRoyalties.Enabled = false;
            this.lcRoyalties.Location = new System.Drawing.Point(0, 72);
            this.lcRoyalties.Name = "lcRoyalties";
            this.lcRoyalties.Size = new System.Drawing.Size(226, 34);
            this.lcRoyalties.Text = "Pays Mining Royalties :";
            this.lcRoyalties.TextSize = new System.Drawing.Size(174, 21);
            // 
            // lcDivision
            // 
            this.lcDivision.Control = this.chkDivision;
            this.lcDivision.Enabled = false;
            this.lcDivision.Location = new System.Drawing.Point(0, 106);
            this.lcDivision.Name = "lcDivision";
            this.lcDivision.Size = new System.Drawing.Size(226, 34);
            this.lcDivision.Text = "Division :";
            this.lcDivision.TextSize = new System.Drawing.Size(174, 21);
            // 
            // lcForeign
            // 
            this.lcForeign.Control = this.chkForeign;
            this.lcForeign.Enabled = false;
            this.lcForeign.Location = new System.Drawing.Point(0, 140);
            this.lcForeign.Name = "lcForeign";
            this.lcForeign.Size = new System.Drawing.Size(226, 34);
            this.lcForeign.Text = "Foreign Company :";
            this.lcForeign.TextSize = new System.Drawing.Size(174, 21);
            // 
            // lcConsolidation
            // 
            this.lcConsolidation.Control = this.chkConsolidation;
            this.lcConsolidation.Enabled = false;
            this.lcConsolidation.Location = new System.Drawing.Point(636, 106);
            this.lcConsolidation.Name = "lcConsolidation";
            this.lcConsolidation.Size = new System.Drawing.Size(226, 34);
            this.lcConsolidation.Text = "Consolidation Company :";
            this.lcConsolidation.TextSize = new System.Drawing.Size(174, 21);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.checkEditGenerateCTL;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 174);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(226, 34);
            this.layoutControlItem1.Text = "Generate CTL/RTL:";
            this.layoutControlItem1.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(174, 21);
            this.layoutControlItem1.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lcCBC
            // 
            this.lcCBC.Control = this.chkCBC;
            this.lcCBC.Enabled = false;
            this.lcCBC.Location = new System.Drawing.Point(636, 140);
            this.lcCBC.Name = "lcCBC";
            this.lcCBC.Size = new System.Drawing.Size(226, 34);
            this.lcCBC.Text = "CbC Reporting :";
            this.lcCBC.TextSize = new System.Drawing.Size(174, 21);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.Location = new System.Drawing.Point(226, 106);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(410, 34);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.Location = new System.Drawing.Point(862, 106);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(372, 34);
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.Location = new System.Drawing.Point(226, 140);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(410, 34);
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.Location = new System.Drawing.Point(862, 140);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(372, 34);
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.Location = new System.Drawing.Point(226, 72);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new System.Drawing.Size(1008, 34);
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.Location = new System.Drawing.Point(226, 174);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(1008, 34);
            // 
            // BulkCreateCalculations
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1264, 696);
            this.Controls.Add(this.lcMain);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("BulkCreateCalculations.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "BulkCreateCalculations";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Clone Company and Create First Calculations";
            this.Load += new System.EventHandler(this.BulkCreateCalculations_Load);
            ((System.ComponentModel.ISupportInitialize)(this.lcMain)).EndInit();
            this.lcMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkForeign.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCBC.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDivision.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRoyalties.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkConsolidation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTaxPeriodEnd.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTaxPeriodEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCompanies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompanies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemFinancialYearDateEdit.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemFinancialYearDateEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompany.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditGenerateCTL.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCompany)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcNewCompanies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcTaxPeriodEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcRoyalties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcDivision)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcForeign)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcConsolidation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCBC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl lcMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraGrid.GridControl gcCompanies;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCompanies;
        private DevExpress.XtraEditors.SimpleButton btnSelectCompany;
        private DevExpress.XtraEditors.TextEdit txtCompany;
        private DevExpress.XtraLayout.LayoutControlItem lcCompany;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem lcNewCompanies;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraEditors.DateEdit dtTaxPeriodEnd;
        private DevExpress.XtraLayout.LayoutControlItem lcTaxPeriodEnd;
        private DevExpress.XtraGrid.Columns.GridColumn grcName;
        private DevExpress.XtraGrid.Columns.GridColumn grcNumber;
        private DevExpress.XtraGrid.Columns.GridColumn grcFYStartDate;
        private DevExpress.XtraGrid.Columns.GridColumn grcTPEndDate;
        private DevExpress.XtraEditors.CheckEdit chkConsolidation;
        private DevExpress.XtraLayout.LayoutControlItem lcConsolidation;
        private DevExpress.XtraEditors.CheckEdit chkForeign;
        private DevExpress.XtraEditors.CheckEdit chkCBC;
        private DevExpress.XtraEditors.CheckEdit chkDivision;
        private DevExpress.XtraEditors.CheckEdit chkRoyalties;
        private DevExpress.XtraLayout.LayoutControlItem lcRoyalties;
        private DevExpress.XtraLayout.LayoutControlItem lcDivision;
        private DevExpress.XtraLayout.LayoutControlItem lcCBC;
        private DevExpress.XtraLayout.LayoutControlItem lcForeign;
        private DevExpress.XtraGrid.Columns.GridColumn grcTPDesc;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemFinancialYearDateEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit;
        private DevExpress.XtraGrid.Columns.GridColumn grcTPRate;
        private DevExpress.XtraEditors.CheckEdit checkEditGenerateCTL;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
    }
}
