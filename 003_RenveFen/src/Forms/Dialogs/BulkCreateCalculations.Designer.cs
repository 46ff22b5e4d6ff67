using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Forms.Dialogs
{
    partial class BulkCreateCalculations
    {
        private static LoggerAdapter BulkCreateCalculationsTracer = LogManagerAdapter.GetLogger(typeof(BulkCreateCalculations));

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
            this.grcTPEndDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.grcTPDesc = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grcTPRate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnSelectCompany = new DevExpress.XtraEditors.SimpleButton();
            this.txtCompany = new DevExpress.XtraEditors.TextEdit();
            this.checkEditGenerateITL = new DevExpress.XtraEditors.CheckEdit();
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
            ((System.ComponentModel.ISupportInitialize)(this.dtTaxPeriodEnd.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTaxPeriodEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompanies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompany.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditGenerateITL.Properties)).BeginInit();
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
            this.lcMain.Controls.Add(this.checkEditGenerateITL);
            this.lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcMain.Location = new System.Drawing.Point(0, 0);
            this.lcMain.Name = "lcMain";
            this.lcMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(890, 196, 650, 400);
            this.lcMain.Root = this.layoutControlGroup1;
            this.lcMain.Size = new System.Drawing.Size(843, 431);
            this.lcMain.TabIndex = 0;
            this.lcMain.Text = "layoutControl1";
            // 
            // chkForeign
            // 
            this.chkForeign.AutoSizeInLayoutControl = true;
            this.chkForeign.Location = new System.Drawing.Point(145, 110);
            this.chkForeign.Name = "chkForeign";
            this.chkForeign.Properties.Caption = "";
            this.chkForeign.Size = new System.Drawing.Size(20, 20);
            this.chkForeign.StyleController = this.lcMain;
            this.chkForeign.TabIndex = 8;
            // 
            // chkCBC
            // 
            this.chkCBC.AutoSizeInLayoutControl = true;
            this.chkCBC.Location = new System.Drawing.Point(573, 110);
            this.chkCBC.Name = "chkCBC";
            this.chkCBC.Properties.Caption = "";
            this.chkCBC.Size = new System.Drawing.Size(20, 20);
            this.chkCBC.StyleController = this.lcMain;
            this.chkCBC.TabIndex = 10;
            // 
            // chkDivision
            // 
            this.chkDivision.AutoSizeInLayoutControl = true;
            this.chkDivision.Location = new System.Drawing.Point(145, 86);
            this.chkDivision.Name = "chkDivision";
            this.chkDivision.Properties.Caption = "";
            this.chkDivision.Size = new System.Drawing.Size(20, 20);
            this.chkDivision.StyleController = this.lcMain;
            this.chkDivision.TabIndex = 7;
            // 
            // chkRoyalties
            // 
            this.chkRoyalties.AutoSizeInLayoutControl = true;
            this.chkRoyalties.Location = new System.Drawing.Point(145, 62);
            this.chkRoyalties.Name = "chkRoyalties";
            this.chkRoyalties.Properties.Caption = "";
            this.chkRoyalties.Size = new System.Drawing.Size(20, 20);
            this.chkRoyalties.StyleController = this.lcMain;
            this.chkRoyalties.TabIndex = 9;
            // 
            // chkConsolidation
            // 
            this.chkConsolidation.AutoSizeInLayoutControl = true;
            this.chkConsolidation.Location = new System.Drawing.Point(573, 86);
            this.chkConsolidation.Name = "chkConsolidation";
            this.chkConsolidation.Properties.Caption = "";
            this.chkConsolidation.Size = new System.Drawing.Size(20, 20);
            this.chkConsolidation.StyleController = this.lcMain;
            this.chkConsolidation.TabIndex = 6;
            // 
            // dtTaxPeriodEnd
            // 
            this.dtTaxPeriodEnd.EditValue = null;
            this.dtTaxPeriodEnd.Location = new System.Drawing.Point(145, 38);
            this.dtTaxPeriodEnd.Name = "dtTaxPeriodEnd";
            this.dtTaxPeriodEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtTaxPeriodEnd.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.dtTaxPeriodEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtTaxPeriodEnd.Properties.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.TouchUI;
            this.dtTaxPeriodEnd.Properties.DisplayFormat.FormatString = "dd MMM yyyy";
            this.dtTaxPeriodEnd.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dtTaxPeriodEnd.Properties.EditFormat.FormatString = "dd MMM yyyy";
            this.dtTaxPeriodEnd.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.dtTaxPeriodEnd.Properties.Mask.EditMask = "dd MMM yyyy";
            this.dtTaxPeriodEnd.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.False;
            this.dtTaxPeriodEnd.Size = new System.Drawing.Size(686, 20);
            this.dtTaxPeriodEnd.StyleController = this.lcMain;
            this.dtTaxPeriodEnd.TabIndex = 3;
            this.dtTaxPeriodEnd.EditValueChanged += new System.EventHandler(this.dtTaxPeriodEnd_EditValueChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(663, 395);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(82, 24);
            this.btnOK.StyleController = this.lcMain;
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(749, 395);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(82, 24);
            this.btnCancel.StyleController = this.lcMain;
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "C&ancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gcCompanies
            // 
            this.gcCompanies.Location = new System.Drawing.Point(12, 174);
            this.gcCompanies.MainView = this.gvCompanies;
            this.gcCompanies.Name = "gcCompanies";
            this.gcCompanies.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemDateEdit});
            this.gcCompanies.Size = new System.Drawing.Size(819, 217);
            this.gcCompanies.TabIndex = 11;
            this.gcCompanies.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCompanies});
            // 
            // gvCompanies
            // 
            this.gvCompanies.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.grcName,
            this.grcNumber,
            this.grcTPEndDate,
            this.grcTPDesc,
            this.grcTPRate});
            this.gvCompanies.GridControl = this.gcCompanies;
            this.gvCompanies.Name = "gvCompanies";
            this.gvCompanies.NewItemRowText = "Add another company";
            this.gvCompanies.OptionsBehavior.AlignGroupSummaryInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            this.gvCompanies.OptionsCustomization.AllowGroup = false;
            this.gvCompanies.OptionsNavigation.AutoFocusNewRow = true;
            this.gvCompanies.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gvCompanies.OptionsView.ShowGroupPanel = false;
            this.gvCompanies.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvCompanies_CellValueChanged);
            // 
            // grcName
            // 
            this.grcName.Caption = "Name";
            this.grcName.FieldName = "Name";
            this.grcName.Name = "grcName";
            this.grcName.Visible = true;
            this.grcName.VisibleIndex = 0;
            // 
            // grcNumber
            // 
            this.grcNumber.Caption = "Company No.";
            this.grcNumber.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.grcNumber.FieldName = "CompanyNo";
            this.grcNumber.Name = "grcNumber";
            this.grcNumber.Visible = true;
            this.grcNumber.VisibleIndex = 1;
            // 
            // grcTPEndDate
            // 
            this.grcTPEndDate.Caption = "Tax Period End";
            this.grcTPEndDate.ColumnEdit = this.repositoryItemDateEdit;
            this.grcTPEndDate.DisplayFormat.FormatString = "dd MMM yyyy";
            this.grcTPEndDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.grcTPEndDate.FieldName = "TaxPeriodEnd";
            this.grcTPEndDate.Name = "grcTPEndDate";
            this.grcTPEndDate.Visible = true;
            this.grcTPEndDate.VisibleIndex = 2;
            // 
            // repositoryItemDateEdit
            // 
            this.repositoryItemDateEdit.AutoHeight = false;
            this.repositoryItemDateEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemDateEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.TouchUI;
            this.repositoryItemDateEdit.DisplayFormat.FormatString = "dd MMM yyyy";
            this.repositoryItemDateEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemDateEdit.EditFormat.FormatString = "dd MMM yyyy";
            this.repositoryItemDateEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemDateEdit.Mask.EditMask = "dd MMM yyyy";
            this.repositoryItemDateEdit.Name = "repositoryItemDateEdit";
            this.repositoryItemDateEdit.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.False;
            // 
            // grcTPDesc
            // 
            this.grcTPDesc.Caption = "Tax Period Description";
            this.grcTPDesc.FieldName = "TaxPeriodDescription";
            this.grcTPDesc.Name = "grcTPDesc";
            this.grcTPDesc.Visible = true;
            this.grcTPDesc.VisibleIndex = 3;
            // 
            // grcTPRate
            // 
            this.grcTPRate.Caption = "Tax Period Rate";
            this.grcTPRate.DisplayFormat.FormatString = "0.######";
            this.grcTPRate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.grcTPRate.FieldName = "TaxPeriodRate";
            this.grcTPRate.Name = "grcTPRate";
            this.grcTPRate.Visible = true;
            this.grcTPRate.VisibleIndex = 4;
            // 
            // btnSelectCompany
            // 
            this.btnSelectCompany.Location = new System.Drawing.Point(756, 12);
            this.btnSelectCompany.Name = "btnSelectCompany";
            this.btnSelectCompany.Size = new System.Drawing.Size(75, 22);
            this.btnSelectCompany.StyleController = this.lcMain;
            this.btnSelectCompany.TabIndex = 1;
            this.btnSelectCompany.Text = "&Select...";
            this.btnSelectCompany.Click += new System.EventHandler(this.btnSelectCompany_Click);
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(145, 12);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Properties.ReadOnly = true;
            this.txtCompany.Size = new System.Drawing.Size(607, 20);
            this.txtCompany.StyleController = this.lcMain;
            this.txtCompany.TabIndex = 0;
            // 
            // checkEditGenerateITL
            // 
            this.checkEditGenerateITL.AutoSizeInLayoutControl = true;
            this.checkEditGenerateITL.Location = new System.Drawing.Point(145, 134);
            this.checkEditGenerateITL.Name = "checkEditGenerateITL";
            this.checkEditGenerateITL.Properties.Caption = "";
            this.checkEditGenerateITL.Size = new System.Drawing.Size(20, 20);
            this.checkEditGenerateITL.StyleController = this.lcMain;
            this.checkEditGenerateITL.TabIndex = 14;
            this.checkEditGenerateITL.CheckStateChanged += new System.EventHandler(this.checkEditGenerateITL_CheckStateChanged);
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
            this.layoutControlGroup1.Size = new System.Drawing.Size(843, 431);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // lcCompany
            // 
            this.lcCompany.Control = this.txtCompany;
            this.lcCompany.Location = new System.Drawing.Point(0, 0);
            this.lcCompany.Name = "lcCompany";
            this.lcCompany.Size = new System.Drawing.Size(744, 26);
            this.lcCompany.Text = "Source Company :";
            this.lcCompany.TextSize = new System.Drawing.Size(130, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 383);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(651, 28);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lcNewCompanies
            // 
            this.lcNewCompanies.Control = this.gcCompanies;
            this.lcNewCompanies.Enabled = false;
            this.lcNewCompanies.Location = new System.Drawing.Point(0, 146);
            this.lcNewCompanies.Name = "lcNewCompanies";
            this.lcNewCompanies.Size = new System.Drawing.Size(823, 237);
            this.lcNewCompanies.Text = "New Companies :";
            this.lcNewCompanies.TextLocation = DevExpress.Utils.Locations.Top;
            this.lcNewCompanies.TextSize = new System.Drawing.Size(130, 13);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnSelectCompany;
            this.layoutControlItem2.Location = new System.Drawing.Point(744, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(79, 26);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.btnOK;
            this.layoutControlItem5.Location = new System.Drawing.Point(651, 383);
            this.layoutControlItem5.MaxSize = new System.Drawing.Size(86, 28);
            this.layoutControlItem5.MinSize = new System.Drawing.Size(86, 28);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(86, 28);
            this.layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.btnCancel;
            this.layoutControlItem4.Location = new System.Drawing.Point(737, 383);
            this.layoutControlItem4.MaxSize = new System.Drawing.Size(86, 28);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(86, 28);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(86, 28);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // lcTaxPeriodEnd
            // 
            this.lcTaxPeriodEnd.Control = this.dtTaxPeriodEnd;
            this.lcTaxPeriodEnd.Enabled = false;
            this.lcTaxPeriodEnd.Location = new System.Drawing.Point(0, 26);
            this.lcTaxPeriodEnd.Name = "lcTaxPeriodEnd";
            this.lcTaxPeriodEnd.Size = new System.Drawing.Size(823, 24);
            this.lcTaxPeriodEnd.Text = "Tax Period End :";
            this.lcTaxPeriodEnd.TextSize = new System.Drawing.Size(130, 13);
            this.lcTaxPeriodEnd.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lcRoyalties
            // 
            this.lcRoyalties.Control = this.chkRoyalties;
            this.lcRoyalties.Enabled = false;
            this.lcRoyalties.Location = new System.Drawing.Point(0, 50);
            this.lcRoyalties.Name = "lcRoyalties";
            this.lcRoyalties.Size = new System.Drawing.Size(157, 24);
            this.lcRoyalties.Text = "Pays Mining Royalties :";
            this.lcRoyalties.TextSize = new System.Drawing.Size(130, 13);
            // 
            // lcDivision
            // 
            this.lcDivision.Control = this.chkDivision;
            this.lcDivision.Enabled = false;
            this.lcDivision.Location = new System.Drawing.Point(0, 74);
            this.lcDivision.Name = "lcDivision";
            this.lcDivision.Size = new System.Drawing.Size(157, 24);
            this.lcDivision.Text = "Division :";
            this.lcDivision.TextSize = new System.Drawing.Size(130, 13);
            // 
            // lcForeign
            // 
            this.lcForeign.Control = this.chkForeign;
            this.lcForeign.Enabled = false;
            this.lcForeign.Location = new System.Drawing.Point(0, 98);
            this.lcForeign.Name = "lcForeign";
            this.lcForeign.Size = new System.Drawing.Size(157, 24);
            this.lcForeign.Text = "Foreign Company :";
            this.lcForeign.TextSize = new System.Drawing.Size(130, 13);
            // 
            // lcConsolidation
            // 
            this.lcConsolidation.Control = this.chkConsolidation;
            this.lcConsolidation.Enabled = false;
            this.lcConsolidation.Location = new System.Drawing.Point(428, 74);
            this.lcConsolidation.Name = "lcConsolidation";
            this.lcConsolidation.Size = new System.Drawing.Size(157, 24);
            this.lcConsolidation.Text = "Consolidation Company :";
            this.lcConsolidation.TextSize = new System.Drawing.Size(130, 13);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.checkEditGenerateITL;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 122);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(157, 24);
            this.layoutControlItem1.Text = "Generate ITL/RTL:";
            this.layoutControlItem1.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(130, 13);
            this.layoutControlItem1.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lcCBC
            // 
            this.lcCBC.Control = this.chkCBC;
            this.lcCBC.Enabled = false;
            this.lcCBC.Location = new System.Drawing.Point(428, 98);
            this.lcCBC.Name = "lcCBC";
            this.lcCBC.Size = new System.Drawing.Size(157, 24);
            this.lcCBC.Text = "CbC Reporting :";
            this.lcCBC.TextSize = new System.Drawing.Size(130, 13);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(157, 74);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(271, 24);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(585, 74);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(238, 24);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(157, 98);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(271, 24);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(585, 98);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(238, 24);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.AllowHotTrack = false;
            this.emptySpaceItem6.Location = new System.Drawing.Point(157, 50);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new System.Drawing.Size(666, 24);
            this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new System.Drawing.Point(157, 122);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(666, 24);
            this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // BulkCreateCalculations
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(843, 431);
            this.Controls.Add(this.lcMain);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("BulkCreateCalculations.IconOptions.Icon")));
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
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompany.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditGenerateITL.Properties)).EndInit();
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
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit;
        private DevExpress.XtraGrid.Columns.GridColumn grcTPRate;
        private DevExpress.XtraEditors.CheckEdit checkEditGenerateITL;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
    }
}
