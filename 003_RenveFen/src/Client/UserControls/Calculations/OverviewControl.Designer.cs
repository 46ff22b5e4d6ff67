namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl
    {
        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverviewControl));
            DevExpress.XtraBars.Bar bar1;
            this.components = new System.ComponentModel.Container();
            this.FilterGroupDropDown = new DevExpress.XtraBars.BarEditItem();
            this.CompanyListDropDown = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.SearchCompanyTextEdit = new DevExpress.XtraBars.BarEditItem();
            this.CompanySearchText = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.ClearCompanyFilterButton = new DevExpress.XtraBars.BarButtonItem();
            this.DateFilterStart = new DevExpress.XtraBars.BarEditItem();
            this.dateYearMin = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.DateFilterEnd = new DevExpress.XtraBars.BarEditItem();
            this.dateYearMax = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.ButtonRefreshWithDateFilter = new DevExpress.XtraBars.BarButtonItem();
            this.FilterCalculationTypeOptions = new DevExpress.XtraBars.BarEditItem();
            this.UserViewOptionsCheckList = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            this.LegendPopupList = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_Accrual = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_Provisional = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_TaxReturn = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_CarbonTax = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_Icons = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_New = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_PendingReview = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_Reviewed = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_PendingApproval = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_Approved = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_NeedsAdjustment = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_Locked = new DevExpress.XtraBars.BarButtonItem();
            this.Legend_AquiredDisposed = new DevExpress.XtraBars.BarButtonItem();
            this.calcTypeDropDownList = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.gOverview = new SourceGrid.Grid();
            this.tTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.imageListToolTips = new System.Windows.Forms.ImageList(this.components);
            this.ToolTipTimer = new System.Windows.Forms.Timer(this.components);
            this.ShortcutMenuStripDevX = new DevExpress.XtraBars.PopupMenu(this.components);
            this.popupHeader = new DevExpress.XtraBars.BarHeaderItem();
            this.createNewTaxYearAndPeriodToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.createNewPeriodToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.updatePeriodDateToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.deleteCalculationToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.viewToolStripMenuItem = new DevExpress.XtraBars.BarSubItem();
            this.cTCToolStripMenuItem_View_CTC = new DevExpress.XtraBars.BarButtonItem();
            this.dTCToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.iTLToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.royaltiesToolStripMenuItem = new DevExpress.XtraBars.BarSubItem();
            this.rTCToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.rTLToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.reconToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.gLReconToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.disclosureToolStripMenuItem = new DevExpress.XtraBars.BarSubItem();
            this.statementToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.deferredTaxToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.groupToolStripMenuItem = new DevExpress.XtraBars.BarSubItem();
            this.incomeStatementToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.deferredTaxToolStripMenuItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.incomeTaxLiabilityToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.combinedCTCToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.combinedRTCToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.cbCRToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.journalToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.trialBalanceToolStripMenuItem = new DevExpress.XtraBars.BarButtonItem();
            this.workbookToolStripMenuItem_View = new DevExpress.XtraBars.BarButtonItem();
            this.cbCRToolStripMenuItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.taskMessagesBtn = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.LegendDropDown = new DevExpress.XtraBars.BarEditItem();
            this.barStaticItem3 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem4 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem6 = new DevExpress.XtraBars.BarStaticItem();
            this.repositoryItemCheckedComboBoxEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            bar1 = new DevExpress.XtraBars.Bar();
            ((System.ComponentModel.ISupportInitialize)(this.CompanyListDropDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CompanySearchText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateYearMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateYearMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UserViewOptionsCheckList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calcTypeDropDownList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShortcutMenuStripDevX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // bar1
            // 
            bar1.BarItemHorzIndent = 5;
            bar1.BarName = "Main Menu";
            bar1.DockCol = 0;
            bar1.DockRow = 0;
            bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.FilterGroupDropDown, "", false, true, true, 249),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.SearchCompanyTextEdit, "", false, true, true, 159),
            new DevExpress.XtraBars.LinkPersistInfo(this.ClearCompanyFilterButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.DateFilterStart),
            new DevExpress.XtraBars.LinkPersistInfo(this.DateFilterEnd),
            new DevExpress.XtraBars.LinkPersistInfo(this.ButtonRefreshWithDateFilter),
            new DevExpress.XtraBars.LinkPersistInfo(this.FilterCalculationTypeOptions),
            new DevExpress.XtraBars.LinkPersistInfo(this.LegendPopupList)});
            bar1.OptionsBar.AllowQuickCustomization = false;
            bar1.OptionsBar.DrawBorder = false;
            bar1.OptionsBar.DrawDragBorder = false;
            bar1.OptionsBar.MinHeight = 20;
            bar1.OptionsBar.MultiLine = true;
            bar1.OptionsBar.UseWholeRow = true;
            bar1.Text = "Main Menu";
            // 
            // FilterGroupDropDown
            // 
            this.FilterGroupDropDown.AccessibleName = "tscGroup";
            this.FilterGroupDropDown.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.FilterGroupDropDown.Caption = "&Group:";
            this.FilterGroupDropDown.Edit = this.CompanyListDropDown;
            this.FilterGroupDropDown.Hint = "Select a group...";
            this.FilterGroupDropDown.Id = 32;
            this.FilterGroupDropDown.Name = "FilterGroupDropDown";
            this.FilterGroupDropDown.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.FilterGroupDropDown.Size = new System.Drawing.Size(250, 0);
            this.FilterGroupDropDown.EditValueChanged += new System.EventHandler(this.FilterGroupDropDown_EditValueChanged);
            // 
            // CompanyListDropDown
            // 
            this.CompanyListDropDown.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.CompanyListDropDown.Name = "CompanyListDropDown";
            this.CompanyListDropDown.Sorted = true;
            // 
            // SearchCompanyTextEdit
            // 
            this.SearchCompanyTextEdit.AccessibleName = "SearchCompanyTextEdit";
            this.SearchCompanyTextEdit.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.SearchCompanyTextEdit.Caption = "Search:";
            this.SearchCompanyTextEdit.Edit = this.CompanySearchText;
            this.SearchCompanyTextEdit.Id = 58;
            this.SearchCompanyTextEdit.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F));
            this.SearchCompanyTextEdit.Name = "SearchCompanyTextEdit";
            this.SearchCompanyTextEdit.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            // 
            // CompanySearchText
            // 
            this.CompanySearchText.AdvancedModeOptions.UseDirectXPaint = DevExpress.Utils.DefaultBoolean.False;
            this.CompanySearchText.AllowButtonNavigation = DevExpress.Utils.DefaultBoolean.False;
            this.CompanySearchText.Appearance.BackColor = System.Drawing.Color.White;
            this.CompanySearchText.Appearance.Options.UseBackColor = true;
            this.CompanySearchText.AppearanceFocused.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.CompanySearchText.AppearanceFocused.Options.UseBackColor = true;
            this.CompanySearchText.LookAndFeel.UseDefaultLookAndFeel = false;
            this.CompanySearchText.Name = "CompanySearchText";
            this.CompanySearchText.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.CompanySearchText_EditValueChanging);
            // 
            // ClearCompanyFilterButton
            // 
            this.ClearCompanyFilterButton.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.ClearCompanyFilterButton.Caption = "X";
            this.ClearCompanyFilterButton.Hint = "Clear Filter";
            this.ClearCompanyFilterButton.Id = 60;
            this.ClearCompanyFilterButton.ImageOptions.SvgImage = global::RenveFen.Client.Properties.Resources.clearheaderandfooter1;
            this.ClearCompanyFilterButton.ImageOptions.SvgImageSize = new System.Drawing.Size(20, 20);
            this.ClearCompanyFilterButton.Name = "ClearCompanyFilterButton";
            this.ClearCompanyFilterButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.ClearCompanyFilterButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ClearCompanyFilterButton_ItemClick);
            // 
            // DateFilterStart
            // 
            this.DateFilterStart.AccessibleName = "cmbStartYear";
            this.DateFilterStart.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.DateFilterStart.Caption = "Financial Years:";
            this.DateFilterStart.Edit = this.dateYearMin;
            this.DateFilterStart.EditWidth = 60;
            this.DateFilterStart.Hint = "Overview range start year";
            this.DateFilterStart.Id = 51;
            this.DateFilterStart.Name = "DateFilterStart";
            this.DateFilterStart.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.DateFilterStart.EditValueChanged += new System.EventHandler(this.DateFilterStart_EditValueChanged);
            // 
            // dateYearMin
            // 
            this.dateYearMin.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateYearMin.Name = "dateYearMin";
            // 
            // DateFilterEnd
            // 
            this.DateFilterEnd.AccessibleName = "cmbToYear";
            this.DateFilterEnd.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.DateFilterEnd.Caption = "to";
            this.DateFilterEnd.Edit = this.dateYearMax;
            this.DateFilterEnd.EditWidth = 60;
            this.DateFilterEnd.Hint = "Overview range end year";
            this.DateFilterEnd.Id = 53;
            this.DateFilterEnd.Name = "DateFilterEnd";
            this.DateFilterEnd.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.DateFilterEnd.EditValueChanged += new System.EventHandler(this.DateFilterEnd_EditValueChanged);
            // 
            // dateYearMax
            // 
            this.dateYearMax.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateYearMax.Name = "dateYearMax";
            // 
            // ButtonRefreshWithDateFilter
            // 
            this.ButtonRefreshWithDateFilter.AccessibleName = "bntRefreshOverview";
            this.ButtonRefreshWithDateFilter.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.ButtonRefreshWithDateFilter.Caption = "Reload Overview";
            this.ButtonRefreshWithDateFilter.Hint = "Reload Overview";
            this.ButtonRefreshWithDateFilter.Id = 54;
            this.ButtonRefreshWithDateFilter.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("ButtonRefreshWithDateFilter.ImageOptions.SvgImage")));
            this.ButtonRefreshWithDateFilter.Name = "ButtonRefreshWithDateFilter";
            this.ButtonRefreshWithDateFilter.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionInMenu;
            this.ButtonRefreshWithDateFilter.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ButtonRefreshWithDateFilter_ItemClick);
            // 
            // FilterCalculationTypeOptions
            // 
            this.FilterCalculationTypeOptions.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.FilterCalculationTypeOptions.Caption = "Show:";
            this.FilterCalculationTypeOptions.Edit = this.UserViewOptionsCheckList;
            this.FilterCalculationTypeOptions.Id = 62;
            this.FilterCalculationTypeOptions.Name = "FilterCalculationTypeOptions";
            this.FilterCalculationTypeOptions.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            this.FilterCalculationTypeOptions.Size = new System.Drawing.Size(200, 0);
            this.FilterCalculationTypeOptions.EditValueChanged += new System.EventHandler(this.FilterCalculationTypeOptions_EditValueChanged);
            // 
            // UserViewOptionsCheckList
            // 
            this.UserViewOptionsCheckList.AutoHeight = false;
            this.UserViewOptionsCheckList.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.UserViewOptionsCheckList.Items.AddRange(new DevExpress.XtraEditors.Controls.CheckedListBoxItem[] {
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Accrual", System.Windows.Forms.CheckState.Checked),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Provisional", System.Windows.Forms.CheckState.Checked),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Tax Return", System.Windows.Forms.CheckState.Checked),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Carbon Tax", System.Windows.Forms.CheckState.Checked)});
            this.UserViewOptionsCheckList.Name = "UserViewOptionsCheckList";
            // 
            // LegendPopupList
            // 
            this.LegendPopupList.AccessibleName = "btnLegend";
            this.LegendPopupList.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.LegendPopupList.Caption = "Legend";
            this.LegendPopupList.Hint = "Legend";
            this.LegendPopupList.Id = 33;
            this.LegendPopupList.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("LegendPopupList.ImageOptions.Image")));
            this.LegendPopupList.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem3),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_Accrual, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_Provisional),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_TaxReturn),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_CarbonTax),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_Icons, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_New, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_PendingReview),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_Reviewed),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_PendingApproval),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_Approved),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_NeedsAdjustment),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_Locked),
            new DevExpress.XtraBars.LinkPersistInfo(this.Legend_AquiredDisposed)});
            this.LegendPopupList.Name = "LegendPopupList";
            this.LegendPopupList.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.AccessibleName = "btnCalculationTypes";
            this.barButtonItem3.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.barButtonItem3.Caption = "Calculation Types";
            this.barButtonItem3.Hint = null;
            this.barButtonItem3.Id = 34;
            this.barButtonItem3.Name = "barButtonItem3";
            this.barButtonItem3.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_Accrual
            // 
            this.Legend_Accrual.AccessibleName = "btnAccrual";
            this.Legend_Accrual.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_Accrual.Caption = "Accrual";
            this.Legend_Accrual.Hint = null;
            this.Legend_Accrual.Id = 35;
            this.Legend_Accrual.Name = "Legend_Accrual";
            this.Legend_Accrual.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_Provisional
            // 
            this.Legend_Provisional.AccessibleName = "btnProvisional";
            this.Legend_Provisional.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_Provisional.Caption = "Provisional";
            this.Legend_Provisional.Hint = null;
            this.Legend_Provisional.Id = 36;
            this.Legend_Provisional.Name = "Legend_Provisional";
            this.Legend_Provisional.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_TaxReturn
            // 
            this.Legend_TaxReturn.AccessibleName = "btnTaxReturn";
            this.Legend_TaxReturn.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_TaxReturn.Caption = "Tax Return";
            this.Legend_TaxReturn.Hint = null;
            this.Legend_TaxReturn.Id = 37;
            this.Legend_TaxReturn.Name = "Legend_TaxReturn";
            this.Legend_TaxReturn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_CarbonTax
            // 
            this.Legend_CarbonTax.AccessibleName = "btnCarbonTax";
            this.Legend_CarbonTax.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_CarbonTax.Caption = "Carbon Tax";
            this.Legend_CarbonTax.Hint = null;
            this.Legend_CarbonTax.Id = 38;
            this.Legend_CarbonTax.Name = "Legend_CarbonTax";
            this.Legend_CarbonTax.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_Icons
            // 
            this.Legend_Icons.AccessibleName = "btnIcons";
            this.Legend_Icons.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_Icons.Caption = "Icons";
            this.Legend_Icons.Hint = null;
            this.Legend_Icons.Id = 39;
            this.Legend_Icons.Name = "Legend_Icons";
            this.Legend_Icons.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_New
            // 
            this.Legend_New.AccessibleName = "btnLegendNew";
            this.Legend_New.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_New.Caption = "New";
            this.Legend_New.Hint = null;
            this.Legend_New.Id = 40;
            this.Legend_New.Name = "Legend_New";
            this.Legend_New.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_PendingReview
            // 
            this.Legend_PendingReview.AccessibleName = "btnPendingReview";
            this.Legend_PendingReview.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_PendingReview.Caption = "Review Requested";
            this.Legend_PendingReview.Hint = null;
            this.Legend_PendingReview.Id = 41;
            this.Legend_PendingReview.Name = "Legend_PendingReview";
            this.Legend_PendingReview.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_Reviewed
            // 
            this.Legend_Reviewed.AccessibleName = "btnReviewed";
            this.Legend_Reviewed.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_Reviewed.Caption = "Reviewed";
            this.Legend_Reviewed.Hint = null;
            this.Legend_Reviewed.Id = 42;
            this.Legend_Reviewed.Name = "Legend_Reviewed";
            this.Legend_Reviewed.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_PendingApproval
            // 
            this.Legend_PendingApproval.AccessibleName = "btnPendingApproval";
            this.Legend_PendingApproval.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_PendingApproval.Caption = "Approval Requested";
            this.Legend_PendingApproval.Hint = null;
            this.Legend_PendingApproval.Id = 43;
            this.Legend_PendingApproval.Name = "Legend_PendingApproval";
            this.Legend_PendingApproval.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_Approved
            // 
            this.Legend_Approved.AccessibleName = "btnApproved";
            this.Legend_Approved.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_Approved.Caption = "Approved";
            this.Legend_Approved.Hint = null;
            this.Legend_Approved.Id = 44;
            this.Legend_Approved.Name = "Legend_Approved";
            this.Legend_Approved.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_NeedsAdjustment
            // 
            this.Legend_NeedsAdjustment.AccessibleName = "btnNeedsAdjustments";
            this.Legend_NeedsAdjustment.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_NeedsAdjustment.Caption = "Needs Adjustments";
            this.Legend_NeedsAdjustment.Hint = null;
            this.Legend_NeedsAdjustment.Id = 45;
            this.Legend_NeedsAdjustment.Name = "Legend_NeedsAdjustment";
            this.Legend_NeedsAdjustment.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_Locked
            // 
            this.Legend_Locked.AccessibleName = "btnLocked";
            this.Legend_Locked.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_Locked.Caption = "Locked";
            this.Legend_Locked.Hint = null;
            this.Legend_Locked.Id = 46;
            this.Legend_Locked.Name = "Legend_Locked";
            this.Legend_Locked.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // Legend_AquiredDisposed
            // 
            this.Legend_AquiredDisposed.AccessibleName = "btnAcquiredDisposed";
            this.Legend_AquiredDisposed.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.Legend_AquiredDisposed.Caption = "Acquired / Disposed";
            this.Legend_AquiredDisposed.Hint = null;
            this.Legend_AquiredDisposed.Id = 47;
            this.Legend_AquiredDisposed.Name = "Legend_AquiredDisposed";
            this.Legend_AquiredDisposed.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // calcTypeDropDownList
            // 
            this.calcTypeDropDownList.AutoHeight = false;
            this.calcTypeDropDownList.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.calcTypeDropDownList.Items.AddRange(new object[] {
            "All",
            "Accrual",
            "Provisional",
            "Tax Return",
            "Carbon Tax"});
            this.calcTypeDropDownList.Name = "calcTypeDropDownList";
            // 
            // gOverview
            // 
            this.gOverview.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.gOverview.BackColor = System.Drawing.SystemColors.Control;
            this.gOverview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gOverview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gOverview.EnableSort = false;
            this.gOverview.Location = new System.Drawing.Point(0, 46);
            this.gOverview.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gOverview.Name = "gOverview";
            this.gOverview.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.gOverview.SelectionMode = SourceGrid.GridSelectionMode.Row;
            this.gOverview.Size = new System.Drawing.Size(1584, 746);
            this.gOverview.TabIndex = 1;
            this.gOverview.TabStop = true;
            this.gOverview.ToolTipText = "";
            this.gOverview.RangePaint += new SourceGrid.RangePaintEventHandler(this.gOverview_RangePaint);
            this.gOverview.MouseClick += gOverview_MouseClick;
            // 
            // tTipController
            // 
            this.tTipController.ImageList = this.imageListToolTips;
            this.tTipController.Rounded = true;
            this.tTipController.ShowBeak = true;
            // 
            // imageListToolTips
            // 
            this.imageListToolTips.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolTips.ImageStream")));
            this.imageListToolTips.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListToolTips.Images.SetKeyName(0, "clock.png");
            this.imageListToolTips.Images.SetKeyName(1, "new.png");
            this.imageListToolTips.Images.SetKeyName(2, "tick.png");
            this.imageListToolTips.Images.SetKeyName(3, "cross.png");
            this.imageListToolTips.Images.SetKeyName(4, "lock.png");
            this.imageListToolTips.Images.SetKeyName(5, "tick_blue.png");
            this.imageListToolTips.Images.SetKeyName(6, "tick-yellow.png");
            this.imageListToolTips.Images.SetKeyName(7, "clock_blue.png");
            // 
            // ToolTipTimer
            // 
            this.ToolTipTimer.Enabled = true;
            this.ToolTipTimer.Tick += new System.EventHandler(this.ToolTipTimer_Tick);
            // 
            // ShortcutMenuStripDevX
            // 
            this.ShortcutMenuStripDevX.DrawMenuSideStrip = DevExpress.Utils.DefaultBoolean.False;
            this.ShortcutMenuStripDevX.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.popupHeader),
            new DevExpress.XtraBars.LinkPersistInfo(this.createNewTaxYearAndPeriodToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.createNewPeriodToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.updatePeriodDateToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.deleteCalculationToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.viewToolStripMenuItem)});
            this.ShortcutMenuStripDevX.Manager = this.barManager1;
            this.ShortcutMenuStripDevX.Name = "ShortcutMenuStripDevX";
            this.ShortcutMenuStripDevX.ShowCaption = true;
            // 
            // popupHeader
            // 
            this.popupHeader.Caption = "Action Menu";
            this.popupHeader.Id = 27;
            this.popupHeader.Name = "popupHeader";
            // 
            // createNewTaxYearAndPeriodToolStripMenuItem
            // 
            this.createNewTaxYearAndPeriodToolStripMenuItem.Caption = "Create Accrual Calculation and Financial Tax Year...";
            this.createNewTaxYearAndPeriodToolStripMenuItem.Id = 0;
            this.createNewTaxYearAndPeriodToolStripMenuItem.Name = "createNewTaxYearAndPeriodToolStripMenuItem";
            this.createNewTaxYearAndPeriodToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.createNewTaxYearAndPeriodToolStripMenuItem_ItemClick);
            // 
            // createNewPeriodToolStripMenuItem
            // 
            this.createNewPeriodToolStripMenuItem.Caption = "Create Accrual Calculation...";
            this.createNewPeriodToolStripMenuItem.Id = 1;
            this.createNewPeriodToolStripMenuItem.Name = "createNewPeriodToolStripMenuItem";
            this.createNewPeriodToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.createNewPeriodToolStripMenuItem_ItemClick);
            // 
            // updatePeriodDateToolStripMenuItem
            // 
            this.updatePeriodDateToolStripMenuItem.Caption = "Edit Accrual Calculation...";
            this.updatePeriodDateToolStripMenuItem.Id = 2;
            this.updatePeriodDateToolStripMenuItem.Name = "updatePeriodDateToolStripMenuItem";
            this.updatePeriodDateToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.updatePeriodDateToolStripMenuItem_ItemClick);
            // 
            // deleteCalculationToolStripMenuItem
            // 
            this.deleteCalculationToolStripMenuItem.Caption = "Delete Accrual Calculation";
            this.deleteCalculationToolStripMenuItem.Id = 3;
            this.deleteCalculationToolStripMenuItem.Name = "deleteCalculationToolStripMenuItem";
            this.deleteCalculationToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.deleteCalculationToolStripMenuItem_ItemClick);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.Caption = "Go...";
            this.viewToolStripMenuItem.Id = 4;
            this.viewToolStripMenuItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.cTCToolStripMenuItem_View_CTC),
            new DevExpress.XtraBars.LinkPersistInfo(this.dTCToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.iTLToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.royaltiesToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.reconToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.gLReconToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.disclosureToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.groupToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.journalToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.trialBalanceToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.workbookToolStripMenuItem_View),
            new DevExpress.XtraBars.LinkPersistInfo(this.cbCRToolStripMenuItem1)});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            // 
            // cTCToolStripMenuItem_View_CTC
            // 
            this.cTCToolStripMenuItem_View_CTC.Caption = "CTC";
            this.cTCToolStripMenuItem_View_CTC.Id = 5;
            this.cTCToolStripMenuItem_View_CTC.Name = "cTCToolStripMenuItem_View_CTC";
            this.cTCToolStripMenuItem_View_CTC.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cTCToolStripMenuItem_View_CTC_ItemClick);
            // 
            // dTCToolStripMenuItem
            // 
            this.dTCToolStripMenuItem.Caption = "DTC";
            this.dTCToolStripMenuItem.Id = 6;
            this.dTCToolStripMenuItem.Name = "dTCToolStripMenuItem";
            this.dTCToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.dTCToolStripMenuItem_ItemClick);
            // 
            // iTLToolStripMenuItem
            // 
            this.iTLToolStripMenuItem.Caption = "CTL";
            this.iTLToolStripMenuItem.Id = 7;
            this.iTLToolStripMenuItem.Name = "iTLToolStripMenuItem";
            this.iTLToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.iTLToolStripMenuItem_ItemClick);
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.Caption = "Royalties";
            this.royaltiesToolStripMenuItem.Id = 8;
            this.royaltiesToolStripMenuItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.rTCToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.rTLToolStripMenuItem)});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            // 
            // rTCToolStripMenuItem
            // 
            this.rTCToolStripMenuItem.Caption = "RTC";
            this.rTCToolStripMenuItem.Id = 9;
            this.rTCToolStripMenuItem.Name = "rTCToolStripMenuItem";
            this.rTCToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rTCToolStripMenuItem_ItemClick);
            // 
            // rTLToolStripMenuItem
            // 
            this.rTLToolStripMenuItem.Caption = "RTL";
            this.rTLToolStripMenuItem.Id = 10;
            this.rTLToolStripMenuItem.Name = "rTLToolStripMenuItem";
            this.rTLToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.rTLToolStripMenuItem_ItemClick);
            // 
            // reconToolStripMenuItem
            // 
            this.reconToolStripMenuItem.Caption = "Recon";
            this.reconToolStripMenuItem.Id = 11;
            this.reconToolStripMenuItem.Name = "reconToolStripMenuItem";
            this.reconToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.reconToolStripMenuItem_ItemClick);
            // 
            // gLReconToolStripMenuItem
            // 
            this.gLReconToolStripMenuItem.Caption = "GL Recon";
            this.gLReconToolStripMenuItem.Id = 12;
            this.gLReconToolStripMenuItem.Name = "gLReconToolStripMenuItem";
            this.gLReconToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.gLReconToolStripMenuItem_ItemClick);
            // 
            // disclosureToolStripMenuItem
            // 
            this.disclosureToolStripMenuItem.Caption = "Disclosure";
            this.disclosureToolStripMenuItem.Id = 13;
            this.disclosureToolStripMenuItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.statementToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.deferredTaxToolStripMenuItem)});
            this.disclosureToolStripMenuItem.Name = "disclosureToolStripMenuItem";
            // 
            // statementToolStripMenuItem
            // 
            this.statementToolStripMenuItem.Caption = "Income Statement";
            this.statementToolStripMenuItem.Id = 14;
            this.statementToolStripMenuItem.Name = "statementToolStripMenuItem";
            this.statementToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.statementToolStripMenuItem_ItemClick);
            // 
            // deferredTaxToolStripMenuItem
            // 
            this.deferredTaxToolStripMenuItem.Caption = "Deferred Tax";
            this.deferredTaxToolStripMenuItem.Id = 15;
            this.deferredTaxToolStripMenuItem.Name = "deferredTaxToolStripMenuItem";
            this.deferredTaxToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.deferredTaxToolStripMenuItem_ItemClick);
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.Caption = "Group";
            this.groupToolStripMenuItem.Id = 16;
            this.groupToolStripMenuItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.incomeStatementToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.deferredTaxToolStripMenuItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.incomeTaxLiabilityToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.combinedCTCToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.combinedRTCToolStripMenuItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.cbCRToolStripMenuItem)});
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            // 
            // incomeStatementToolStripMenuItem
            // 
            this.incomeStatementToolStripMenuItem.Caption = "Income Statement";
            this.incomeStatementToolStripMenuItem.Id = 17;
            this.incomeStatementToolStripMenuItem.Name = "incomeStatementToolStripMenuItem";
            this.incomeStatementToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.incomeStatementToolStripMenuItem_ItemClick);
            // 
            // deferredTaxToolStripMenuItem1
            // 
            this.deferredTaxToolStripMenuItem1.Caption = "Deferred Tax";
            this.deferredTaxToolStripMenuItem1.Id = 18;
            this.deferredTaxToolStripMenuItem1.Name = "deferredTaxToolStripMenuItem1";
            this.deferredTaxToolStripMenuItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.deferredTaxToolStripMenuItem1_ItemClick);
            // 
            // incomeTaxLiabilityToolStripMenuItem
            // 
            this.incomeTaxLiabilityToolStripMenuItem.Caption = "Current Tax Liability";
            this.incomeTaxLiabilityToolStripMenuItem.Id = 19;
            this.incomeTaxLiabilityToolStripMenuItem.Name = "incomeTaxLiabilityToolStripMenuItem";
            this.incomeTaxLiabilityToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.incomeTaxLiabilityToolStripMenuItem_ItemClick);
            // 
            // combinedCTCToolStripMenuItem
            // 
            this.combinedCTCToolStripMenuItem.Caption = "Combined CTC";
            this.combinedCTCToolStripMenuItem.Id = 20;
            this.combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
            this.combinedCTCToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.combinedCTCToolStripMenuItem_ItemClick);
            // 
            // combinedRTCToolStripMenuItem
            // 
            this.combinedRTCToolStripMenuItem.Caption = "Combined RTC";
            this.combinedRTCToolStripMenuItem.Id = 21;
            this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            this.combinedRTCToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.combinedRTCToolStripMenuItem_ItemClick);
            // 
            // cbCRToolStripMenuItem
            // 
            this.cbCRToolStripMenuItem.Caption = "CbCR";
            this.cbCRToolStripMenuItem.Id = 22;
            this.cbCRToolStripMenuItem.Name = "cbCRToolStripMenuItem";
            this.cbCRToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cbCRToolStripMenuItem_ItemClick);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Caption = "Journal";
            this.journalToolStripMenuItem.Id = 23;
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.journalToolStripMenuItem_ItemClick);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Caption = "Trial Balance";
            this.trialBalanceToolStripMenuItem.Id = 24;
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.trialBalanceToolStripMenuItem_ItemClick);
            // 
            // workbookToolStripMenuItem_View
            // 
            this.workbookToolStripMenuItem_View.Caption = "Workbook";
            this.workbookToolStripMenuItem_View.Id = 25;
            this.workbookToolStripMenuItem_View.Name = "workbookToolStripMenuItem_View";
            this.workbookToolStripMenuItem_View.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.workbookToolStripMenuItem_View_ItemClick);
            // 
            // cbCRToolStripMenuItem1
            // 
            this.cbCRToolStripMenuItem1.Caption = "CbCR";
            this.cbCRToolStripMenuItem1.Id = 26;
            this.cbCRToolStripMenuItem1.Name = "cbCRToolStripMenuItem1";
            this.cbCRToolStripMenuItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cbCRToolStripMenuItem1_ItemClick);
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            bar1,
            this.bar2});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.createNewTaxYearAndPeriodToolStripMenuItem,
            this.createNewPeriodToolStripMenuItem,
            this.updatePeriodDateToolStripMenuItem,
            this.deleteCalculationToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.cTCToolStripMenuItem_View_CTC,
            this.dTCToolStripMenuItem,
            this.iTLToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
            this.rTCToolStripMenuItem,
            this.rTLToolStripMenuItem,
            this.reconToolStripMenuItem,
            this.gLReconToolStripMenuItem,
            this.disclosureToolStripMenuItem,
            this.statementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem,
            this.groupToolStripMenuItem,
            this.incomeStatementToolStripMenuItem,
            this.deferredTaxToolStripMenuItem1,
            this.incomeTaxLiabilityToolStripMenuItem,
            this.combinedCTCToolStripMenuItem,
            this.combinedRTCToolStripMenuItem,
            this.cbCRToolStripMenuItem,
            this.journalToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem_View,
            this.cbCRToolStripMenuItem1,
            this.popupHeader,
            this.barButtonItem1,
            this.barStaticItem1,
            this.barStaticItem2,
            this.FilterGroupDropDown,
            this.barButtonItem3,
            this.Legend_Accrual,
            this.Legend_Provisional,
            this.Legend_TaxReturn,
            this.Legend_CarbonTax,
            this.Legend_Icons,
            this.Legend_New,
            this.Legend_PendingReview,
            this.Legend_Reviewed,
            this.Legend_PendingApproval,
            this.Legend_Approved,
            this.Legend_NeedsAdjustment,
            this.Legend_Locked,
            this.Legend_AquiredDisposed,
            this.LegendPopupList,
            this.LegendDropDown,
            this.barStaticItem3,
            this.barStaticItem4,
            this.DateFilterStart,
            this.DateFilterEnd,
            this.ButtonRefreshWithDateFilter,
            this.barStaticItem6,
            this.SearchCompanyTextEdit,
            this.ClearCompanyFilterButton,
            this.FilterCalculationTypeOptions,
            this.taskMessagesBtn});
            this.barManager1.MaxItemId = 66;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.calcTypeDropDownList,
            this.CompanySearchText,
            this.repositoryItemCheckedComboBoxEdit1,
            this.UserViewOptionsCheckList});
            this.barManager1.StatusBar = this.bar2;
            // 
            // bar2
            // 
            this.bar2.BarName = "footerBar";
            this.bar2.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.taskMessagesBtn)});
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "footerBar";
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.AccessibleName = "tsddbRefresh";
            this.barButtonItem1.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.barButtonItem1.Caption = "Refresh (F5)";
            this.barButtonItem1.Hint = "Refresh (F5)";
            this.barButtonItem1.Id = 28;
            this.barButtonItem1.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.arrow_refresh;
            this.barButtonItem1.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem1.ImageOptions.SvgImage")));
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.tsddbRefresh_Click);
            // 
            // taskMessagesBtn
            // 
            this.taskMessagesBtn.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.taskMessagesBtn.Caption = "0 Messages";
            this.taskMessagesBtn.Id = 65;
            this.taskMessagesBtn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("taskMessagesBtn.ImageOptions.SvgImage")));
            this.taskMessagesBtn.ImageToTextAlignment = DevExpress.XtraBars.BarItemImageToTextAlignment.BeforeText;
            this.taskMessagesBtn.Name = "taskMessagesBtn";
            this.taskMessagesBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.taskMessagesBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.tsddbMessages_Click);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1584, 46);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 792);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1584, 38);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 46);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 746);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1584, 46);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 746);
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.AccessibleName = "tsslSpacer";
            this.barStaticItem1.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.barStaticItem1.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem1.Hint = null;
            this.barStaticItem1.Id = 29;
            this.barStaticItem1.Name = "barStaticItem1";
            this.barStaticItem1.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.AccessibleName = "tslGroup";
            this.barStaticItem2.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.barStaticItem2.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem2.Caption = "&Group :";
            this.barStaticItem2.Hint = null;
            this.barStaticItem2.Id = 31;
            this.barStaticItem2.Name = "barStaticItem2";
            this.barStaticItem2.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // LegendDropDown
            // 
            this.LegendDropDown.AccessibleName = "tscShow";
            this.LegendDropDown.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.LegendDropDown.Edit = null;
            this.LegendDropDown.Hint = null;
            this.LegendDropDown.Id = 48;
            this.LegendDropDown.Name = "LegendDropDown";
            this.LegendDropDown.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // barStaticItem3
            // 
            this.barStaticItem3.AccessibleName = "tslShow";
            this.barStaticItem3.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barStaticItem3.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem3.Caption = "&Show: ";
            this.barStaticItem3.Hint = null;
            this.barStaticItem3.Id = 49;
            this.barStaticItem3.Name = "barStaticItem3";
            this.barStaticItem3.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // barStaticItem4
            // 
            this.barStaticItem4.AccessibleName = "lblStartYear";
            this.barStaticItem4.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.barStaticItem4.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem4.Caption = "Financial Years:";
            this.barStaticItem4.Hint = null;
            this.barStaticItem4.Id = 50;
            this.barStaticItem4.Name = "barStaticItem4";
            this.barStaticItem4.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // barStaticItem6
            // 
            this.barStaticItem6.AccessibleName = "toolStripLabel1";
            this.barStaticItem6.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.barStaticItem6.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barStaticItem6.Caption = "Search:";
            this.barStaticItem6.Hint = null;
            this.barStaticItem6.Id = 55;
            this.barStaticItem6.Name = "barStaticItem6";
            this.barStaticItem6.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // repositoryItemCheckedComboBoxEdit1
            // 
            this.repositoryItemCheckedComboBoxEdit1.AutoHeight = false;
            this.repositoryItemCheckedComboBoxEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemCheckedComboBoxEdit1.Items.AddRange(new DevExpress.XtraEditors.Controls.CheckedListBoxItem[] {
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("All"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Accrual"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Provisional"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Tax Return"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Carbon Tax")});
            this.repositoryItemCheckedComboBoxEdit1.Name = "repositoryItemCheckedComboBoxEdit1";
            // 
            // OverviewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gOverview);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.Name = "OverviewControl";
            this.Size = new System.Drawing.Size(1584, 830);
            ((System.ComponentModel.ISupportInitialize)(this.CompanyListDropDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CompanySearchText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateYearMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateYearMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UserViewOptionsCheckList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calcTypeDropDownList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShortcutMenuStripDevX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEdit1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraBars.BarEditItem FilterGroupDropDown;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox CompanyListDropDown;
        private DevExpress.XtraBars.BarEditItem DateFilterStart;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox dateYearMin;
        private DevExpress.XtraBars.BarEditItem DateFilterEnd;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox dateYearMax;
        private DevExpress.XtraBars.BarButtonItem ButtonRefreshWithDateFilter;
        private DevExpress.XtraBars.BarEditItem SearchCompanyTextEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit CompanySearchText;
        private DevExpress.XtraBars.BarButtonItem ClearCompanyFilterButton;
        private DevExpress.XtraBars.BarEditItem FilterCalculationTypeOptions;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit UserViewOptionsCheckList;
        private DevExpress.XtraBars.BarSubItem LegendPopupList;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.BarButtonItem Legend_Accrual;
        private DevExpress.XtraBars.BarButtonItem Legend_Provisional;
        private DevExpress.XtraBars.BarButtonItem Legend_TaxReturn;
        private DevExpress.XtraBars.BarButtonItem Legend_CarbonTax;
        private DevExpress.XtraBars.BarButtonItem Legend_Icons;
        private DevExpress.XtraBars.BarButtonItem Legend_New;
        private DevExpress.XtraBars.BarButtonItem Legend_PendingReview;
        private DevExpress.XtraBars.BarButtonItem Legend_Reviewed;
        private DevExpress.XtraBars.BarButtonItem Legend_PendingApproval;
        private DevExpress.XtraBars.BarButtonItem Legend_Approved;
        private DevExpress.XtraBars.BarButtonItem Legend_NeedsAdjustment;
        private DevExpress.XtraBars.BarButtonItem Legend_Locked;
        private DevExpress.XtraBars.BarButtonItem Legend_AquiredDisposed;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox calcTypeDropDownList;


        private SourceGrid.Grid gOverview;
        private System.Windows.Forms.Timer ToolTipTimer;
        private System.Windows.Forms.ImageList imageListToolTips;
        private DevExpress.Utils.ToolTipController tTipController;

        private DevExpress.XtraBars.PopupMenu ShortcutMenuStripDevX;
        private DevExpress.XtraBars.BarHeaderItem popupHeader;
        private DevExpress.XtraBars.BarButtonItem createNewTaxYearAndPeriodToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem createNewPeriodToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem updatePeriodDateToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem deleteCalculationToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem viewToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem cTCToolStripMenuItem_View_CTC;
        private DevExpress.XtraBars.BarButtonItem dTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem iTLToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem royaltiesToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem rTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem rTLToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem reconToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem gLReconToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem disclosureToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem statementToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem deferredTaxToolStripMenuItem;
        private DevExpress.XtraBars.BarSubItem groupToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem incomeStatementToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem deferredTaxToolStripMenuItem1;
        private DevExpress.XtraBars.BarButtonItem incomeTaxLiabilityToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem combinedCTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem combinedRTCToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem cbCRToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem journalToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem trialBalanceToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem workbookToolStripMenuItem_View;
        private DevExpress.XtraBars.BarButtonItem cbCRToolStripMenuItem1;
        #region Main MenuStrip
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem taskMessagesBtn;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarStaticItem barStaticItem2;
        private DevExpress.XtraBars.BarEditItem LegendDropDown;
        private DevExpress.XtraBars.BarStaticItem barStaticItem3;
        private DevExpress.XtraBars.BarStaticItem barStaticItem4;
        private DevExpress.XtraBars.BarStaticItem barStaticItem6;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit1;
        #endregion

    }


}
