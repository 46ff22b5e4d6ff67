// The designer part of CommentManagerUI, moved here from the older tree's copy (src/UserControls/Comments/CommentManagerUI.cs):
// the client class calls InitializeComponent but did not hold it.
namespace RenveFen.Client.UserControls.Comments
{
    public partial class CommentManagerUI
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem1 = new DevExpress.XtraEditors.Controls.RadioGroupItem();
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem2 = new DevExpress.XtraEditors.Controls.RadioGroupItem();
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem3 = new DevExpress.XtraEditors.Controls.RadioGroupItem();
            this.AutoFilterList = new DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colCommentType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.colDateCreated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGroupName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnColumnGroupTxt = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHighlight = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCalcType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCalcState = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemRichTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemRichTextEdit();
            this.CondensedInfo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFlags = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colValidate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gridColumnTemplateSection = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnCreatedBy = new DevExpress.XtraGrid.Columns.GridColumn();
            this.rileUserLookup = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.gridColumnDateCreated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnValidatedBy = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnDateValidated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.adornerUI = new DevExpress.Utils.VisualEffects.AdornerUIManager(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barCheckFilterToCell = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckShowSystemComments = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonDeleteItem = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barToggleSwitchItem1 = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.barAutoFilterItems = new DevExpress.XtraBars.BarEditItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barToolbarsListItem1 = new DevExpress.XtraBars.BarToolbarsListItem();
            this.barButtonEditSCLookup = new DevExpress.XtraBars.BarButtonItem();
            this.svgImageCollection = new DevExpress.Utils.SvgImageCollection(this.components);
            this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.gridControlChecklist = new DevExpress.XtraGrid.GridControl();
            this.gridViewCheckList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCheckList = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlHeadeChecks = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.AutoFilterList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRichTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rileUserLookup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adornerUI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.svgImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).BeginInit();
            this.layoutControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChecklist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCheckList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHeadeChecks)).BeginInit();
            this.SuspendLayout();
            // 
            // AutoFilterList
            // 
            radioGroupItem1.Description = "On Cell Selected";
            radioGroupItem1.Value = ((short)(1));
            radioGroupItem2.Description = "Filter to Active Window";
            radioGroupItem2.Value = ((short)(2));
            radioGroupItem3.Description = "Dont Filter";
            radioGroupItem3.Value = ((short)(0));
            this.AutoFilterList.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            radioGroupItem1,
            radioGroupItem2,
            radioGroupItem3});
            this.AutoFilterList.Name = "AutoFilterList";
            // 
            // gridControl
            // 
            this.gridControl.Location = new System.Drawing.Point(12, 12);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemRichTextEdit1,
            this.repositoryItemMemoEdit1,
            this.repositoryItemCheckEdit1,
            this.rileUserLookup});
            this.gridControl.Size = new System.Drawing.Size(1040, 484);
            this.gridControl.TabIndex = 0;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.gridView.Appearance.FocusedRow.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.gridView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.gridView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gridView.Appearance.FocusedRow.Options.UseFont = true;
            this.gridView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gridView.Appearance.GroupRow.BackColor = System.Drawing.Color.LightSteelBlue;
            this.gridView.Appearance.GroupRow.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridView.Appearance.GroupRow.ForeColor = System.Drawing.Color.Black;
            this.gridView.Appearance.GroupRow.Options.UseBackColor = true;
            this.gridView.Appearance.GroupRow.Options.UseFont = true;
            this.gridView.Appearance.GroupRow.Options.UseForeColor = true;
            this.gridView.Appearance.HeaderPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.gridView.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridView.Appearance.HorzLine.Options.UseBackColor = true;
            this.gridView.Appearance.OddRow.BackColor = System.Drawing.Color.WhiteSmoke;
            this.gridView.Appearance.OddRow.Options.UseBackColor = true;
            this.gridView.Appearance.Row.Options.UseTextOptions = true;
            this.gridView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gridView.Appearance.VertLine.Options.UseBackColor = true;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCommentType,
            this.colDateCreated,
            this.colGroupName,
            this.gridColumnColumnGroupTxt,
            this.colColumnName,
            this.colItemName,
            this.colHighlight,
            this.colItemID,
            this.colCalcType,
            this.colCalcState,
            this.colComment,
            this.CondensedInfo,
            this.colFlags,
            this.colValidate,
            this.gridColumnTemplateSection,
            this.gridColumnCreatedBy,
            this.gridColumnDateCreated,
            this.gridColumnValidatedBy,
            this.gridColumnDateValidated,
            this.gridColumn1});
            this.gridView.CustomizationFormBounds = new System.Drawing.Rectangle(602, 614, 250, 280);
            this.gridView.GridControl = this.gridControl;
            this.gridView.GroupCount = 1;
            this.gridView.GroupFormat = "[#image]{1} {2}";
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AllowGroupExpandAnimation = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView.OptionsCustomization.AllowRowSizing = true;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsView.ColumnAutoWidth = false;
            this.gridView.OptionsView.EnableAppearanceOddRow = true;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.RowSeparatorHeight = 3;
            this.gridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colGroupName, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colCommentType, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colItemName, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colColumnName, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
            this.gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
            this.gridView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
            this.gridView.CustomRowCellEditForEditing += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEditForEditing);
            this.gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView_CellValueChanged);
            this.gridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView_CellValueChanging);
            this.gridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.gridView_CustomColumnSort);
            this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
            // 
            // colCommentType
            // 
            this.colCommentType.AppearanceCell.ForeColor = System.Drawing.Color.Black;
            this.colCommentType.AppearanceCell.Options.UseForeColor = true;
            this.colCommentType.AppearanceCell.Options.UseTextOptions = true;
            this.colCommentType.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colCommentType.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCommentType.AppearanceHeader.Options.UseTextOptions = true;
            this.colCommentType.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCommentType.Caption = "Info Type";
            this.colCommentType.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colCommentType.CustomizationCaption = "CommentType";
            this.colCommentType.FieldName = "CommentType";
            this.colCommentType.Name = "colCommentType";
            this.colCommentType.OptionsColumn.AllowFocus = false;
            this.colCommentType.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemMemoEdit1
            // 
            this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
            // 
            // colDateCreated
            // 
            this.colDateCreated.AppearanceCell.Options.UseTextOptions = true;
            this.colDateCreated.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colDateCreated.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colDateCreated.AppearanceHeader.Options.UseTextOptions = true;
            this.colDateCreated.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colDateCreated.Caption = "Created On";
            this.colDateCreated.FieldName = "DateCreated";
            this.colDateCreated.Name = "colDateCreated";
            // 
            // colGroupName
            // 
            this.colGroupName.Caption = "Section";
            this.colGroupName.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colGroupName.FieldName = "GroupName";
            this.colGroupName.Name = "colGroupName";
            this.colGroupName.OptionsColumn.ReadOnly = true;
            this.colGroupName.OptionsColumn.AllowEdit = false;
            this.colGroupName.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            this.colGroupName.Visible = true;
            this.colGroupName.VisibleIndex = 3;
            // 
            // gridColumnColumnGroupTxt
            // 
            this.gridColumnColumnGroupTxt.Caption = "Column Group";
            this.gridColumnColumnGroupTxt.FieldName = "ColumnGroupName";
            this.gridColumnColumnGroupTxt.Name = "gridColumnColumnGroupTxt";
            this.gridColumnColumnGroupTxt.Visible = true;
            this.gridColumnColumnGroupTxt.VisibleIndex = 4;
            // 
            // colColumnName
            // 
            this.colColumnName.AppearanceCell.Options.UseTextOptions = true;
            this.colColumnName.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colColumnName.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colColumnName.AppearanceHeader.Options.UseTextOptions = true;
            this.colColumnName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colColumnName.Caption = "Column Name";
            this.colColumnName.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colColumnName.FieldName = "ColumnName";
            this.colColumnName.Name = "colColumnName";
            this.colColumnName.OptionsColumn.ReadOnly = true;
            this.colColumnName.OptionsColumn.AllowEdit = false;
            this.colColumnName.Visible = true;
            this.colColumnName.VisibleIndex = 2;
            this.colColumnName.Width = 206;
            // 
            // colItemName
            // 
            this.colItemName.AppearanceCell.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.colItemName.AppearanceCell.Options.UseFont = true;
            this.colItemName.AppearanceCell.Options.UseTextOptions = true;
            this.colItemName.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colItemName.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colItemName.AppearanceHeader.Options.UseTextOptions = true;
            this.colItemName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colItemName.Caption = "Item";
            this.colItemName.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colItemName.FieldName = "ItemName";
            this.colItemName.Name = "colItemName";
            this.colItemName.OptionsColumn.ReadOnly = true;
            this.colItemName.OptionsColumn.AllowEdit = false;
            this.colItemName.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            this.colItemName.Visible = true;
            this.colItemName.VisibleIndex = 1;
            this.colItemName.Width = 94;
            // 
            // colHighlight
            // 
            this.colHighlight.Caption = "colHighlight";
            this.colHighlight.FieldName = "colHighlight";
            this.colHighlight.Name = "colHighlight";
            // 
            // colItemID
            // 
            this.colItemID.Caption = "ID";
            this.colItemID.FieldName = "ItemID";
            this.colItemID.Name = "colItemID";
            // 
            // colCalcType
            // 
            this.colCalcType.AppearanceCell.Options.UseTextOptions = true;
            this.colCalcType.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colCalcType.Caption = "Template";
            this.colCalcType.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colCalcType.FieldName = "CalculationType";
            this.colCalcType.Name = "colCalcType";
            this.colCalcType.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            this.colCalcType.OptionsColumn.ReadOnly = true;
            this.colCalcType.OptionsColumn.AllowEdit = false;
            this.colCalcType.Width = 121;
            // 
            // colCalcState
            // 
            this.colCalcState.AppearanceCell.Options.UseTextOptions = true;
            this.colCalcState.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colCalcState.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colCalcState.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCalcState.AppearanceHeader.Options.UseTextOptions = true;
            this.colCalcState.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCalcState.Caption = "Calculation State";
            this.colCalcState.FieldName = "CalculationState";
            this.colCalcState.Name = "colCalcState";
            this.colCalcState.Width = 170;
            // 
            // colComment
            // 
            this.colComment.AppearanceCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.colComment.AppearanceCell.Options.UseBackColor = true;
            this.colComment.AppearanceCell.Options.UseTextOptions = true;
            this.colComment.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colComment.AppearanceHeader.Options.UseTextOptions = true;
            this.colComment.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colComment.Caption = "Details";
            this.colComment.ColumnEdit = this.repositoryItemRichTextEdit1;
            this.colComment.FieldName = "Comment";
            this.colComment.Name = "colComment";
            this.colComment.Visible = true;
            this.colComment.VisibleIndex = 3;
            this.colComment.Width = 278;
            // 
            // repositoryItemRichTextEdit1
            // 
            this.repositoryItemRichTextEdit1.Appearance.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.repositoryItemRichTextEdit1.Appearance.Options.UseFont = true;
            this.repositoryItemRichTextEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemRichTextEdit1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.repositoryItemRichTextEdit1.CustomHeight = 30;
            this.repositoryItemRichTextEdit1.Name = "repositoryItemRichTextEdit1";
            this.repositoryItemRichTextEdit1.ShowCaretInReadOnly = false;
            // 
            // CondensedInfo
            // 
            this.CondensedInfo.AppearanceCell.Options.UseTextOptions = true;
            this.CondensedInfo.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.CondensedInfo.AppearanceHeader.Options.UseTextOptions = true;
            this.CondensedInfo.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.CondensedInfo.Caption = "Info";
            this.CondensedInfo.ColumnEdit = this.repositoryItemRichTextEdit1;
            this.CondensedInfo.FieldName = "CondensedInfo";
            this.CondensedInfo.Name = "CondensedInfo";
            this.CondensedInfo.OptionsColumn.ReadOnly = true;
            this.CondensedInfo.OptionsColumn.AllowEdit = false;
            this.CondensedInfo.Visible = true;
            this.CondensedInfo.VisibleIndex = 5;
            this.CondensedInfo.Width = 124;
            // 
            // colFlags
            // 
            this.colFlags.Caption = "Flags";
            this.colFlags.Name = "colFlags";
            this.colFlags.OptionsColumn.AllowEdit = false;
            this.colFlags.OptionsColumn.ReadOnly = true;
            this.colFlags.Visible = true;
            this.colFlags.VisibleIndex = 0;
            this.colFlags.Width = 32;
            // 
            // colValidate
            // 
            this.colValidate.Caption = "Validated";
            this.colValidate.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colValidate.FieldName = "CheckListValidated";
            this.colValidate.Name = "colValidate";
            this.colValidate.Visible = true;
            this.colValidate.VisibleIndex = 6;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.EditValueChanged += new System.EventHandler(this.repositoryItemCheckEdit1_EditValueChanged);
            // 
            // gridColumnTemplateSection
            // 
            this.gridColumnTemplateSection.Caption = "Template Domain";
            this.gridColumnTemplateSection.FieldName = "Section";
            this.gridColumnTemplateSection.Name = "gridColumnTemplateSection";
            this.gridColumnTemplateSection.OptionsColumn.AllowEdit = false;
            this.gridColumnTemplateSection.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnCreatedBy
            // 
            this.gridColumnCreatedBy.Caption = "Created By";
            this.gridColumnCreatedBy.ColumnEdit = this.rileUserLookup;
            this.gridColumnCreatedBy.FieldName = "CreatedByUserID";
            this.gridColumnCreatedBy.Name = "gridColumnCreatedBy";
            this.gridColumnCreatedBy.OptionsColumn.AllowEdit = false;
            this.gridColumnCreatedBy.OptionsColumn.ReadOnly = true;
            // 
            // rileUserLookup
            // 
            this.rileUserLookup.AutoHeight = false;
            this.rileUserLookup.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.rileUserLookup.Name = "rileUserLookup";
            // 
            // gridColumnDateCreated
            // 
            this.gridColumnDateCreated.Caption = "Date Created";
            this.gridColumnDateCreated.FieldName = "DateCreated";
            this.gridColumnDateCreated.Name = "gridColumnDateCreated";
            this.gridColumnDateCreated.OptionsColumn.AllowEdit = false;
            this.gridColumnDateCreated.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnValidatedBy
            // 
            this.gridColumnValidatedBy.Caption = "Validated By";
            this.gridColumnValidatedBy.ColumnEdit = this.rileUserLookup;
            this.gridColumnValidatedBy.FieldName = "ModifiedByUser";
            this.gridColumnValidatedBy.Name = "gridColumnValidatedBy";
            this.gridColumnValidatedBy.OptionsColumn.AllowEdit = false;
            this.gridColumnValidatedBy.OptionsColumn.ReadOnly = true;
            this.gridColumnValidatedBy.Visible = true;
            this.gridColumnValidatedBy.VisibleIndex = 7;
            // 
            // gridColumnDateValidated
            // 
            this.gridColumnDateValidated.Caption = "Date Validated";
            this.gridColumnDateValidated.FieldName = "DateModified";
            this.gridColumnDateValidated.Name = "gridColumnDateValidated";
            this.gridColumnDateValidated.OptionsColumn.AllowEdit = false;
            this.gridColumnDateValidated.OptionsColumn.ReadOnly = true;
            this.gridColumnDateValidated.Visible = true;
            this.gridColumnDateValidated.VisibleIndex = 8;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Template Sequence";
            this.gridColumn1.FieldName = "Sequence";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowEdit = false;
            this.gridColumn1.OptionsColumn.ReadOnly = true;
            // 
            // adornerUI
            // 
            this.adornerUI.Owner = this;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barToggleSwitchItem1,
            this.barAutoFilterItems,
            this.barStaticItem1,
            this.barToolbarsListItem1,
            this.barButtonEditSCLookup,
            this.barCheckFilterToCell,
            this.barCheckShowSystemComments,
            this.barButtonDeleteItem});
            this.barManager1.MaxItemId = 9;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckFilterToCell),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckShowSystemComments),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonDeleteItem, true)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.Text = "Tools";
            // 
            // barCheckFilterToCell
            // 
            this.barCheckFilterToCell.Caption = "Auto Filter To Selected Cell";
            this.barCheckFilterToCell.CheckBoxVisibility = DevExpress.XtraBars.CheckBoxVisibility.BeforeText;
            this.barCheckFilterToCell.Id = 6;
            this.barCheckFilterToCell.Name = "barCheckFilterToCell";
            this.barCheckFilterToCell.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckFilterToCell_CheckedChanged);
            // 
            // barCheckShowSystemComments
            // 
            this.barCheckShowSystemComments.Caption = "System Comments";
            this.barCheckShowSystemComments.CheckBoxVisibility = DevExpress.XtraBars.CheckBoxVisibility.BeforeText;
            this.barCheckShowSystemComments.Id = 7;
            this.barCheckShowSystemComments.Name = "barCheckShowSystemComments";
            this.barCheckShowSystemComments.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckShowSystemComments_CheckedChanged);
            // 
            // barButtonDeleteItem
            // 
            this.barButtonDeleteItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barButtonDeleteItem.Caption = "Delete Selected";
            this.barButtonDeleteItem.ContentHorizontalAlignment = DevExpress.XtraBars.BarItemContentAlignment.Stretch;
            this.barButtonDeleteItem.Enabled = false;
            this.barButtonDeleteItem.Id = 8;
            this.barButtonDeleteItem.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.barButtonDeleteItem.Name = "barButtonDeleteItem";
            this.barButtonDeleteItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonDeleteItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonDeleteItem_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1064, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 733);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1064, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 733);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1064, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 733);
            // 
            // barToggleSwitchItem1
            // 
            this.barToggleSwitchItem1.Caption = "Filter To Selected Item";
            this.barToggleSwitchItem1.Id = 0;
            this.barToggleSwitchItem1.Name = "barToggleSwitchItem1";
            // 
            // barAutoFilterItems
            // 
            this.barAutoFilterItems.Caption = "Auto Filters:";
            this.barAutoFilterItems.CaptionAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.barAutoFilterItems.CaptionToEditorIndent = 0;
            this.barAutoFilterItems.Edit = this.AutoFilterList;
            this.barAutoFilterItems.EditWidth = 300;
            this.barAutoFilterItems.Hint = "Set Auto Filter Options";
            this.barAutoFilterItems.Id = 1;
            this.barAutoFilterItems.Name = "barAutoFilterItems";
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Caption = "Auto Filter Settings:";
            this.barStaticItem1.Id = 2;
            this.barStaticItem1.Name = "barStaticItem1";
            // 
            // barToolbarsListItem1
            // 
            this.barToolbarsListItem1.Caption = "Auto Filter Settings";
            this.barToolbarsListItem1.Id = 3;
            this.barToolbarsListItem1.Name = "barToolbarsListItem1";
            // 
            // barButtonEditSCLookup
            // 
            this.barButtonEditSCLookup.Caption = "System comment text lookup";
            this.barButtonEditSCLookup.Id = 5;
            this.barButtonEditSCLookup.Name = "barButtonEditSCLookup";
            this.barButtonEditSCLookup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonEditSCLookup_ItemClick);
            // 
            // svgImageCollection
            // 
            this.svgImageCollection.Add("imgOK", "image://svgimages/icon builder/actions_checkcircled.svg");
            this.svgImageCollection.Add("bo_attention", "image://svgimages/business objects/bo_attention.svg");
            this.svgImageCollection.Add("datavalidation", "image://svgimages/spreadsheet/datavalidation.svg");
            this.svgImageCollection.Add("properties", "image://svgimages/setup/properties.svg");
            // 
            // layoutControl
            // 
            this.layoutControl.Controls.Add(this.labelControl1);
            this.layoutControl.Controls.Add(this.gridControlChecklist);
            this.layoutControl.Controls.Add(this.gridControl);
            this.layoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl.Location = new System.Drawing.Point(0, 0);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.Root = this.Root;
            this.layoutControl.Size = new System.Drawing.Size(1064, 733);
            this.layoutControl.TabIndex = 5;
            this.layoutControl.Text = "layoutControl1";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 500);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(95, 13);
            this.labelControl1.StyleController = this.layoutControl;
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "Things to validate:";
            // 
            // gridControlChecklist
            // 
            this.gridControlChecklist.Location = new System.Drawing.Point(12, 517);
            this.gridControlChecklist.MainView = this.gridViewCheckList;
            this.gridControlChecklist.MenuManager = this.barManager1;
            this.gridControlChecklist.MinimumSize = new System.Drawing.Size(785, 180);
            this.gridControlChecklist.Name = "gridControlChecklist";
            this.gridControlChecklist.Size = new System.Drawing.Size(1040, 204);
            this.gridControlChecklist.TabIndex = 4;
            this.gridControlChecklist.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewCheckList});
            // 
            // gridViewCheckList
            // 
            this.gridViewCheckList.GridControl = this.gridControlChecklist;
            this.gridViewCheckList.Name = "gridViewCheckList";
            this.gridViewCheckList.OptionsView.ShowGroupPanel = false;
            this.gridViewCheckList.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewCheckList_CellValueChanged);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItemCheckList,
            this.layoutControlHeadeChecks});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(1064, 733);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.gridControl;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(1044, 488);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItemCheckList
            // 
            this.layoutControlItemCheckList.Control = this.gridControlChecklist;
            this.layoutControlItemCheckList.Location = new System.Drawing.Point(0, 505);
            this.layoutControlItemCheckList.Name = "layoutControlItemCheckList";
            this.layoutControlItemCheckList.Size = new System.Drawing.Size(1044, 208);
            this.layoutControlItemCheckList.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemCheckList.TextVisible = false;
            this.layoutControlItemCheckList.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // layoutControlHeadeChecks
            // 
            this.layoutControlHeadeChecks.Control = this.labelControl1;
            this.layoutControlHeadeChecks.Location = new System.Drawing.Point(0, 488);
            this.layoutControlHeadeChecks.Name = "layoutControlHeadeChecks";
            this.layoutControlHeadeChecks.Size = new System.Drawing.Size(1044, 17);
            this.layoutControlHeadeChecks.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlHeadeChecks.TextVisible = false;
            this.layoutControlHeadeChecks.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // CommentManagerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "CommentManagerUI";
            this.Size = new System.Drawing.Size(1064, 733);
            this.Load += new System.EventHandler(this.CommentManagerUI_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AutoFilterList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRichTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rileUserLookup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adornerUI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.svgImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).EndInit();
            this.layoutControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChecklist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCheckList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHeadeChecks)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
