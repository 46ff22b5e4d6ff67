/*
 * Builds the five-step wizard's layout: five same-sized group boxes, each holding one configured
 * grid, plus shared navigation buttons and a colour legend, with tracing around construction.
 */
namespace RenveFen.Client.Forms.Base
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Views.Grid;
    using Logic;
    using Utilities;

    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        /// <summary>
        /// Only step 1 starts visible and Back starts disabled; any exception is traced with start
        /// and end timestamps, then rethrown.
        /// </summary>
        private void InitializeComponent()
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTimestamp = 0;
            if (_log.ShouldTrace("InitializeComponent()", traceConfig, null, null))
            {
                _log.TraceEnter("InitializeComponent()", traceConfig, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergedReportWizardBaseForm));
                grpStep1 = new GroupBox();
                gridSelectColumns = new DevExpress.XtraGrid.GridControl();
                gridSelectColumnsView = new DevExpress.XtraGrid.Views.Grid.GridView();
                repositoryItemComboBoxTypes = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                repositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                repositoryItemComboBoxDesignators = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                gridSelectInsDelRows = new DevExpress.XtraGrid.GridControl();
                gridSelectInsDelRowsView = new DevExpress.XtraGrid.Views.Grid.GridView();
                repositoryItemSelectRow = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                btnFinish = new Button();
                btnCancel = new Button();
                btnBack = new Button();
                grpStep3 = new GroupBox();
                gridSelectRows = new DevExpress.XtraGrid.GridControl();
                gridSelectRowsView = new DevExpress.XtraGrid.Views.Grid.GridView();
                repositoryItemSelectRows = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                grpStep4 = new GroupBox();
                gridConfirm = new DevExpress.XtraGrid.GridControl();
                gridConfirmView = new DevExpress.XtraGrid.Views.Grid.GridView();
                repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                grpStep2 = new GroupBox();
                pDeleted = new Panel();
                lblDeleted = new Label();
                lblInserted = new Label();
                pInserted = new Panel();
                grpStep5 = new GroupBox();
                gridClassify = new DevExpress.XtraGrid.GridControl();
                gridClassifyView = new DevExpress.XtraGrid.Views.Grid.GridView();
                repositoryItemClassifierSelect = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                repositoryItemClassifierLookup = new DevExpress.XtraEditors.Repository.RepositoryItemTreeListLookUpEdit();
                label1 = new Label();
                panel1 = new Panel();
                pDuplicate = new Panel();
                lblDuplicate = new Label();
                pReImported = new Panel();
                lblReImported = new Label();
                btnUntick = new Button();
                grpStep1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(gridSelectColumns)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectColumnsView)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemComboBoxTypes)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemComboBoxDesignators)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectInsDelRows)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectInsDelRowsView)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemSelectRow)).BeginInit();
                grpStep3.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(gridSelectRows)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectRowsView)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemSelectRows)).BeginInit();
                grpStep4.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(gridConfirm)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(gridConfirmView)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit1)).BeginInit();
                grpStep2.SuspendLayout();
                grpStep5.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(gridClassify)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(gridClassifyView)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemClassifierSelect)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemClassifierLookup)).BeginInit();
                SuspendLayout();
                // 
                // grpStep1
                // 
                grpStep1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                grpStep1.Controls.Add(gridSelectColumns);
                grpStep1.Location = new Point(12, 12);
                grpStep1.Name = "grpStep1";
                grpStep1.Size = new Size(801, 381);
                grpStep1.TabIndex = 0;
                grpStep1.TabStop = false;
                grpStep1.Text = "Step 1 of 5 - Columns, column types, and designators";
                // 
                // gridSelectColumns
                // 
                gridSelectColumns.Dock = DockStyle.Fill;
                gridSelectColumns.Location = new Point(3, 18);
                gridSelectColumns.MainView = gridSelectColumnsView;
                gridSelectColumns.Name = "gridSelectColumns";
                gridSelectColumns.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemComboBoxTypes, repositoryItemCheckEdit, repositoryItemComboBoxDesignators });
                gridSelectColumns.Size = new Size(795, 360);
                gridSelectColumns.TabIndex = 1;
                gridSelectColumns.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridSelectColumnsView });
                // 
                // gridSelectColumnsView
                // 
                gridSelectColumnsView.Appearance.Row.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                gridSelectColumnsView.Appearance.Row.Options.UseFont = true;
                gridSelectColumnsView.Appearance.Row.Options.UseTextOptions = true;
                gridSelectColumnsView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                gridSelectColumnsView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                gridSelectColumnsView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                gridSelectColumnsView.FixedLineWidth = 4;
                gridSelectColumnsView.GridControl = gridSelectColumns;
                gridSelectColumnsView.IndicatorWidth = 100;
                gridSelectColumnsView.Name = "gridSelectColumnsView";
                gridSelectColumnsView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
                gridSelectColumnsView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
                gridSelectColumnsView.OptionsCustomization.AllowColumnMoving = false;
                gridSelectColumnsView.OptionsCustomization.AllowFilter = false;
                gridSelectColumnsView.OptionsCustomization.AllowGroup = false;
                gridSelectColumnsView.OptionsCustomization.AllowQuickHideColumns = false;
                gridSelectColumnsView.OptionsCustomization.AllowRowSizing = true;
                gridSelectColumnsView.OptionsCustomization.AllowSort = false;
                gridSelectColumnsView.OptionsEditForm.PopupEditFormWidth = 686;
                gridSelectColumnsView.OptionsMenu.EnableColumnMenu = false;
                gridSelectColumnsView.OptionsSelection.EnableAppearanceHideSelection = false;
                gridSelectColumnsView.OptionsView.ColumnAutoWidth = false;
                gridSelectColumnsView.OptionsView.RowAutoHeight = true;
                gridSelectColumnsView.OptionsView.ShowGroupPanel = false;
                gridSelectColumnsView.CustomDrawRowIndicator += gridSelectColumnsView_CustomDrawRowIndicator;
                gridSelectColumnsView.RowStyle += gridSelectColumnsView_RowStyle;
                gridSelectColumnsView.CustomRowCellEdit += gridSelectColumnsView_CustomRowCellEdit;
                gridSelectColumnsView.ShowingEditor += gridSelectColumnsView_ShowingEditor;
                gridSelectColumnsView.CellValueChanged += gridSelectColumnsView_CellValueChanged;
                // 
                // repositoryItemComboBoxTypes
                // 
                repositoryItemComboBoxTypes.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
                repositoryItemComboBoxTypes.AutoHeight = false;
                repositoryItemComboBoxTypes.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
                repositoryItemComboBoxTypes.ImmediatePopup = true;
                repositoryItemComboBoxTypes.Items.AddRange(new object[] { "Standard", "Text" });
                repositoryItemComboBoxTypes.Name = "repositoryItemComboBoxTypes";
                repositoryItemComboBoxTypes.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                repositoryItemComboBoxTypes.EditValueChanged += repositoryItemComboBoxTypes_EditValueChanged;
                // 
                // repositoryItemCheckEdit
                // 
                repositoryItemCheckEdit.AutoHeight = false;
                repositoryItemCheckEdit.Name = "repositoryItemCheckEdit";
                repositoryItemCheckEdit.ValueChecked = "True";
                repositoryItemCheckEdit.ValueUnchecked = "False";
                // 
                // repositoryItemComboBoxDesignators
                // 
                repositoryItemComboBoxDesignators.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
                repositoryItemComboBoxDesignators.AutoHeight = false;
                repositoryItemComboBoxDesignators.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
                repositoryItemComboBoxDesignators.ImmediatePopup = true;
                repositoryItemComboBoxDesignators.Items.AddRange(new object[] { "Unspecified", "Account Number", "Description", "Date", "Amount", "Prior-Year Amount", "YTD Amount", "YTD Prior Year Amount", "Debit", "Credit", "YTD Debit", "YTD Credit" });
                repositoryItemComboBoxDesignators.Name = "repositoryItemComboBoxDesignators";
                repositoryItemComboBoxDesignators.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                repositoryItemComboBoxDesignators.EditValueChanged += repositoryItemComboBoxDesignators_EditValueChanged;
                // 
                // gridSelectInsDelRows
                // 
                gridSelectInsDelRows.Dock = DockStyle.Fill;
                gridSelectInsDelRows.Location = new Point(3, 18);
                gridSelectInsDelRows.MainView = gridSelectInsDelRowsView;
                gridSelectInsDelRows.Name = "gridSelectInsDelRows";
                gridSelectInsDelRows.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemSelectRow });
                gridSelectInsDelRows.Size = new Size(795, 360);
                gridSelectInsDelRows.TabIndex = 2;
                gridSelectInsDelRows.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridSelectInsDelRowsView });
                // 
                // gridSelectInsDelRowsView
                // 
                gridSelectInsDelRowsView.Appearance.Row.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                gridSelectInsDelRowsView.Appearance.Row.Options.UseFont = true;
                gridSelectInsDelRowsView.Appearance.Row.Options.UseTextOptions = true;
                gridSelectInsDelRowsView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                gridSelectInsDelRowsView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                gridSelectInsDelRowsView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                gridSelectInsDelRowsView.FixedLineWidth = 3;
                gridSelectInsDelRowsView.GridControl = gridSelectInsDelRows;
                gridSelectInsDelRowsView.Name = "gridSelectInsDelRowsView";
                gridSelectInsDelRowsView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
                gridSelectInsDelRowsView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
                gridSelectInsDelRowsView.OptionsCustomization.AllowColumnMoving = false;
                gridSelectInsDelRowsView.OptionsCustomization.AllowFilter = false;
                gridSelectInsDelRowsView.OptionsCustomization.AllowGroup = false;
                gridSelectInsDelRowsView.OptionsCustomization.AllowQuickHideColumns = false;
                gridSelectInsDelRowsView.OptionsCustomization.AllowRowSizing = true;
                gridSelectInsDelRowsView.OptionsCustomization.AllowSort = false;
                gridSelectInsDelRowsView.OptionsEditForm.PopupEditFormWidth = 686;
                gridSelectInsDelRowsView.OptionsMenu.EnableColumnMenu = false;
                gridSelectInsDelRowsView.OptionsSelection.EnableAppearanceHideSelection = false;
                gridSelectInsDelRowsView.OptionsView.ColumnAutoWidth = false;
                gridSelectInsDelRowsView.OptionsView.RowAutoHeight = true;
                gridSelectInsDelRowsView.OptionsView.ShowGroupPanel = false;
                gridSelectInsDelRowsView.RowCellStyle += gridSelectInsDelRowsView_RowCellStyle;
                gridSelectInsDelRowsView.RowStyle += gridSelectInsDelRowsView_RowStyle;
                gridSelectInsDelRowsView.CustomRowCellEdit += gridSelectInsDelRowsView_CustomRowCellEdit;
                gridSelectInsDelRowsView.ShowingEditor += gridSelectInsDelRowsView_ShowingEditor;
                // 
                // repositoryItemSelectRow
                // 
                repositoryItemSelectRow.AutoHeight = false;
                repositoryItemSelectRow.Name = "repositoryItemSelectRow";
                repositoryItemSelectRow.ValueChecked = "True";
                repositoryItemSelectRow.ValueUnchecked = "False";
                // 
                // btnFinish
                // 
                btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnFinish.Location = new Point(737, 398);
                btnFinish.Name = "btnFinish";
                btnFinish.Size = new Size(75, 23);
                btnFinish.TabIndex = 11;
                btnFinish.Text = "&Next";
                btnFinish.UseVisualStyleBackColor = true;
                btnFinish.Click += btnFinish_Click;
                // 
                // btnCancel
                // 
                btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.Location = new Point(575, 398);
                btnCancel.Name = "btnCancel";
                btnCancel.Size = new Size(75, 23);
                btnCancel.TabIndex = 9;
                btnCancel.Text = "Cancel";
                btnCancel.UseVisualStyleBackColor = true;
                btnCancel.Click += btnCancel_Click;
                // 
                // btnBack
                // 
                btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnBack.Enabled = false;
                btnBack.Location = new Point(657, 398);
                btnBack.Name = "btnBack";
                btnBack.Size = new Size(75, 23);
                btnBack.TabIndex = 10;
                btnBack.Text = "Back";
                btnBack.UseVisualStyleBackColor = true;
                btnBack.Click += btnBack_Click;
                // 
                // grpStep3
                // 
                grpStep3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                grpStep3.Controls.Add(gridSelectRows);
                grpStep3.Location = new Point(12, 12);
                grpStep3.Name = "grpStep3";
                grpStep3.Size = new Size(801, 381);
                grpStep3.TabIndex = 2;
                grpStep3.TabStop = false;
                grpStep3.Text = "Step 3 of 5 - Final list of rows in new TB";
                grpStep3.Visible = false;
                // 
                // gridSelectRows
                // 
                gridSelectRows.Dock = DockStyle.Fill;
                gridSelectRows.Location = new Point(3, 18);
                gridSelectRows.MainView = gridSelectRowsView;
                gridSelectRows.Name = "gridSelectRows";
                gridSelectRows.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemSelectRows });
                gridSelectRows.Size = new Size(795, 360);
                gridSelectRows.TabIndex = 5;
                gridSelectRows.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridSelectRowsView });
                // 
                // gridSelectRowsView
                // 
                gridSelectRowsView.Appearance.Row.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                gridSelectRowsView.Appearance.Row.Options.UseFont = true;
                gridSelectRowsView.Appearance.Row.Options.UseTextOptions = true;
                gridSelectRowsView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                gridSelectRowsView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                gridSelectRowsView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                gridSelectRowsView.FixedLineWidth = 3;
                gridSelectRowsView.GridControl = gridSelectRows;
                gridSelectRowsView.IndicatorWidth = 70;
                gridSelectRowsView.Name = "gridSelectRowsView";
                gridSelectRowsView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
                gridSelectRowsView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
                gridSelectRowsView.OptionsCustomization.AllowColumnMoving = false;
                gridSelectRowsView.OptionsCustomization.AllowFilter = false;
                gridSelectRowsView.OptionsCustomization.AllowGroup = false;
                gridSelectRowsView.OptionsCustomization.AllowQuickHideColumns = false;
                gridSelectRowsView.OptionsCustomization.AllowRowSizing = true;
                gridSelectRowsView.OptionsCustomization.AllowSort = false;
                gridSelectRowsView.OptionsEditForm.PopupEditFormWidth = 686;
                gridSelectRowsView.OptionsMenu.EnableColumnMenu = false;
                gridSelectRowsView.OptionsSelection.EnableAppearanceHideSelection = false;
                gridSelectRowsView.OptionsView.ColumnAutoWidth = false;
                gridSelectRowsView.OptionsView.RowAutoHeight = true;
                gridSelectRowsView.OptionsView.ShowGroupPanel = false;
                gridSelectRowsView.CustomDrawRowIndicator += gridSelectRowsView_CustomDrawRowIndicator;
                gridSelectRowsView.RowCellStyle += gridSelectRowsView_RowCellStyle;
                gridSelectRowsView.RowStyle += gridSelectRowsView_RowStyle;
                gridSelectRowsView.CustomRowCellEdit += gridSelectRowsView_CustomRowCellEdit;
                gridSelectRowsView.ShowingEditor += gridSelectRowsView_ShowingEditor;
                // 
                // repositoryItemSelectRows
                // 
                repositoryItemSelectRows.AutoHeight = false;
                repositoryItemSelectRows.Name = "repositoryItemSelectRows";
                repositoryItemSelectRows.ValueChecked = "True";
                repositoryItemSelectRows.ValueUnchecked = "False";
                // 
                // grpStep4
                // 
                grpStep4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                grpStep4.Controls.Add(gridConfirm);
                grpStep4.Location = new Point(12, 12);
                grpStep4.Name = "grpStep4";
                grpStep4.Size = new Size(801, 381);
                grpStep4.TabIndex = 3;
                grpStep4.TabStop = false;
                grpStep4.Text = "Step 4 of 5 - Confirm TB";
                grpStep4.Visible = false;
                // 
                // gridConfirm
                // 
                gridConfirm.Dock = DockStyle.Fill;
                gridConfirm.Location = new Point(3, 18);
                gridConfirm.MainView = gridConfirmView;
                gridConfirm.Name = "gridConfirm";
                gridConfirm.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemCheckEdit1 });
                gridConfirm.Size = new Size(795, 360);
                gridConfirm.TabIndex = 6;
                gridConfirm.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridConfirmView });
                // 
                // gridConfirmView
                // 
                gridConfirmView.Appearance.Row.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                gridConfirmView.Appearance.Row.Options.UseFont = true;
                gridConfirmView.Appearance.Row.Options.UseTextOptions = true;
                gridConfirmView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                gridConfirmView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                gridConfirmView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                gridConfirmView.FixedLineWidth = 3;
                gridConfirmView.GridControl = gridConfirm;
                gridConfirmView.IndicatorWidth = 70;
                gridConfirmView.Name = "gridConfirmView";
                gridConfirmView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
                gridConfirmView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
                gridConfirmView.OptionsCustomization.AllowColumnMoving = false;
                gridConfirmView.OptionsCustomization.AllowFilter = false;
                gridConfirmView.OptionsCustomization.AllowGroup = false;
                gridConfirmView.OptionsCustomization.AllowQuickHideColumns = false;
                gridConfirmView.OptionsCustomization.AllowRowSizing = true;
                gridConfirmView.OptionsCustomization.AllowSort = false;
                gridConfirmView.OptionsEditForm.PopupEditFormWidth = 686;
                gridConfirmView.OptionsMenu.EnableColumnMenu = false;
                gridConfirmView.OptionsSelection.EnableAppearanceHideSelection = false;
                gridConfirmView.OptionsView.ColumnAutoWidth = false;
                gridConfirmView.OptionsView.RowAutoHeight = true;
                gridConfirmView.OptionsView.ShowGroupPanel = false;
                gridConfirmView.CustomDrawRowIndicator += gridConfirmView_CustomDrawRowIndicator;
                gridConfirmView.RowStyle += gridConfirmView_RowStyle;
                gridConfirmView.ShowingEditor += gridConfirmView_ShowingEditor;
                // 
                // repositoryItemCheckEdit1
                // 
                repositoryItemCheckEdit1.AutoHeight = false;
                repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
                repositoryItemCheckEdit1.ValueChecked = "True";
                repositoryItemCheckEdit1.ValueUnchecked = "False";
                // 
                // grpStep2
                // 
                grpStep2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                grpStep2.Controls.Add(gridSelectInsDelRows);
                grpStep2.Location = new Point(12, 12);
                grpStep2.Name = "grpStep2";
                grpStep2.Size = new Size(801, 381);
                grpStep2.TabIndex = 1;
                grpStep2.TabStop = false;
                grpStep2.Text = "Step 2 of 5 - List of rows not appearing in new TB";
                grpStep2.Visible = false;
                // 
                // pDeleted
                // 
                pDeleted.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                pDeleted.BackColor = Color.BurlyWood;
                pDeleted.BorderStyle = BorderStyle.FixedSingle;
                pDeleted.Location = new Point(95, 400);
                pDeleted.Name = "pDeleted";
                pDeleted.Size = new Size(22, 22);
                pDeleted.TabIndex = 7;
                // 
                // lblDeleted
                // 
                lblDeleted.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                lblDeleted.AutoSize = true;
                lblDeleted.Location = new Point(123, 404);
                lblDeleted.Name = "lblDeleted";
                lblDeleted.Size = new Size(160, 13);
                lblDeleted.TabIndex = 8;
                lblDeleted.Text = "Row not appearing in new TB";
                // 
                // lblInserted
                // 
                lblInserted.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                lblInserted.AutoSize = true;
                lblInserted.Location = new Point(40, 404);
                lblInserted.Name = "lblInserted";
                lblInserted.Size = new Size(53, 13);
                lblInserted.TabIndex = 6;
                lblInserted.Text = "New row";
                // 
                // pInserted
                // 
                pInserted.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                pInserted.BackColor = Color.Gold;
                pInserted.BorderStyle = BorderStyle.FixedSingle;
                pInserted.Location = new Point(12, 400);
                pInserted.Name = "pInserted";
                pInserted.Size = new Size(22, 22);
                pInserted.TabIndex = 5;
                // 
                // grpStep5
                // 
                grpStep5.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                grpStep5.Controls.Add(gridClassify);
                grpStep5.Location = new Point(12, 12);
                grpStep5.Name = "grpStep5";
                grpStep5.Size = new Size(801, 381);
                grpStep5.TabIndex = 4;
                grpStep5.TabStop = false;
                grpStep5.Text = "Step 5 of 5 - Classify Accounts";
                grpStep5.Visible = false;
                // 
                // gridClassify
                // 
                gridClassify.Dock = DockStyle.Fill;
                gridClassify.Location = new Point(3, 18);
                gridClassify.MainView = gridClassifyView;
                gridClassify.Name = "gridClassify";
                gridClassify.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemClassifierSelect, repositoryItemClassifierLookup });
                gridClassify.Size = new Size(795, 360);
                gridClassify.TabIndex = 0;
                gridClassify.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridClassifyView });
                // 
                // gridClassifyView
                // 
                gridClassifyView.Appearance.Row.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                gridClassifyView.Appearance.Row.Options.UseFont = true;
                gridClassifyView.Appearance.Row.Options.UseTextOptions = true;
                gridClassifyView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                gridClassifyView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                gridClassifyView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                gridClassifyView.FixedLineWidth = 3;
                gridClassifyView.GridControl = gridClassify;
                gridClassifyView.IndicatorWidth = 70;
                gridClassifyView.Name = "gridClassifyView";
                gridClassifyView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
                gridClassifyView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
                gridClassifyView.OptionsCustomization.AllowColumnMoving = false;
                gridClassifyView.OptionsCustomization.AllowFilter = false;
                gridClassifyView.OptionsCustomization.AllowGroup = false;
                gridClassifyView.OptionsCustomization.AllowQuickHideColumns = false;
                gridClassifyView.OptionsCustomization.AllowRowSizing = true;
                gridClassifyView.OptionsCustomization.AllowSort = false;
                gridClassifyView.OptionsEditForm.PopupEditFormWidth = 686;
                gridClassifyView.OptionsMenu.EnableColumnMenu = false;
                gridClassifyView.OptionsSelection.EnableAppearanceHideSelection = false;
                gridClassifyView.OptionsView.ColumnAutoWidth = false;
                gridClassifyView.OptionsView.RowAutoHeight = true;
                gridClassifyView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
                gridClassifyView.OptionsView.ShowGroupPanel = false;
                gridClassifyView.RowCellStyle += gridClassifyView_RowCellStyle;
                gridClassifyView.RowStyle += gridClassifyView_RowStyle;
                gridClassifyView.CustomRowCellEdit += gridClassifyView_CustomRowCellEdit;
                gridClassifyView.ShowingEditor += gridClassifyView_ShowingEditor;
                gridClassifyView.CellValueChanged += gridClassifyView_CellValueChanged;
                // 
                // repositoryItemClassifierSelect
                // 
                repositoryItemClassifierSelect.AutoHeight = false;
                repositoryItemClassifierSelect.Name = "repositoryItemClassifierSelect";
                repositoryItemClassifierSelect.ValueChecked = "True";
                repositoryItemClassifierSelect.ValueUnchecked = "False";
                repositoryItemClassifierSelect.CheckedChanged += repositoryItemClassifierSelect_CheckedChanged;
                // 
                // repositoryItemClassifierLookup
                // 
                repositoryItemClassifierLookup.AutoHeight = false;
                repositoryItemClassifierLookup.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
                repositoryItemClassifierLookup.Name = "repositoryItemClassifierLookup";
                repositoryItemClassifierLookup.EditValueChanged += repositoryItemClassifierLookup_EditValueChanged;
                // 
                // label1
                // 
                label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                label1.AutoSize = true;
                label1.Location = new Point(278, 404);
                label1.Name = "label1";
                label1.Size = new Size(118, 13);
                label1.TabIndex = 10;
                label1.Text = "Blank key / unmappable";
                // 
                // panel1
                // 
                panel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                panel1.BackColor = Color.Coral;
                panel1.BorderStyle = BorderStyle.FixedSingle;
                panel1.Location = new Point(250, 400);
                panel1.Name = "panel1";
                panel1.Size = new Size(22, 22);
                panel1.TabIndex = 9;
                // 
                // pDuplicate
                // 
                pDuplicate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                pDuplicate.BackColor = Color.LightGray;
                pDuplicate.BorderStyle = BorderStyle.FixedSingle;
                pDuplicate.Location = new Point(401, 400);
                pDuplicate.Name = "pDuplicate";
                pDuplicate.Size = new Size(22, 22);
                pDuplicate.TabIndex = 11;
                // 
                // lblDuplicate
                // 
                lblDuplicate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                lblDuplicate.AutoSize = true;
                lblDuplicate.Location = new Point(429, 404);
                lblDuplicate.Name = "lblDuplicate";
                lblDuplicate.Size = new Size(51, 13);
                lblDuplicate.TabIndex = 12;
                lblDuplicate.Text = "Duplicate";
                // 
                // pReImported
                // 
                pReImported.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                pReImported.BackColor = Color.Tan;
                pReImported.BorderStyle = BorderStyle.FixedSingle;
                pReImported.Location = new Point(486, 400);
                pReImported.Name = "pReImported";
                pReImported.Size = new Size(22, 22);
                pReImported.TabIndex = 13;
                // 
                // lblReImported
                // 
                lblReImported.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                lblReImported.AutoSize = true;
                lblReImported.Location = new Point(514, 404);
                lblReImported.Name = "lblReImported";
                lblReImported.Size = new Size(74, 13);
                lblReImported.TabIndex = 14;
                lblReImported.Text = "Re-imported";
                // 
                // btnUntick
                // 
                btnUntick.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnUntick.Location = new Point(495, 398);
                btnUntick.Name = "btnUntick";
                btnUntick.Size = new Size(75, 23);
                btnUntick.TabIndex = 9;
                btnUntick.Text = "Untick All";
                btnUntick.UseVisualStyleBackColor = true;
                btnUntick.Visible = false;
                btnUntick.Click += btnUntick_Click;
                // 
                // MergedReportWizardBaseForm
                // 
                AcceptButton = btnFinish;
                AutoScaleDimensions = new SizeF(6F, 13F);
                AutoScaleMode = AutoScaleMode.Font;
                CancelButton = btnCancel;
                ClientSize = new Size(825, 434);
                Controls.Add(lblReImported);
                Controls.Add(pReImported);
                Controls.Add(lblDuplicate);
                Controls.Add(pDuplicate);
                Controls.Add(label1);
                Controls.Add(lblInserted);
                Controls.Add(panel1);
                Controls.Add(pInserted);
                Controls.Add(lblDeleted);
                Controls.Add(pDeleted);
                Controls.Add(btnUntick);
                Controls.Add(btnCancel);
                Controls.Add(btnBack);
                Controls.Add(btnFinish);
                Controls.Add(grpStep1);
                Controls.Add(grpStep2);
                Controls.Add(grpStep3);
                Controls.Add(grpStep4);
                Controls.Add(grpStep5);
                IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("MergedReportWizardBaseForm.IconOptions.Icon");
                Margin = new Padding(3, 4, 3, 4);
                MinimizeBox = false;
                MinimumSize = new Size(690, 453);
                Name = "MergedReportWizardBaseForm";
                StartPosition = FormStartPosition.CenterParent;
                Text = "Import Trial Balance";
                WindowState = FormWindowState.Maximized;
                Load += MergedReportWizardBaseForm_Load;
                grpStep1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(gridSelectColumns)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectColumnsView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemComboBoxTypes)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemComboBoxDesignators)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectInsDelRows)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectInsDelRowsView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemSelectRow)).EndInit();
                grpStep3.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(gridSelectRows)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(gridSelectRowsView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemSelectRows)).EndInit();
                grpStep4.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(gridConfirm)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(gridConfirmView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit1)).EndInit();
                grpStep2.ResumeLayout(false);
                grpStep5.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(gridClassify)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(gridClassifyView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemClassifierSelect)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(repositoryItemClassifierLookup)).EndInit();
                ResumeLayout(false);
                PerformLayout();
            }
            catch (Exception e)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { e };
                if (_log.ShouldTrace("InitializeComponent()", traceConfig, exceptionNames, exceptionValues))
                {
                    _log.TraceLeave("InitializeComponent()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("InitializeComponent()", traceConfig, null, null))
            {
                _log.TraceLeave("InitializeComponent()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
