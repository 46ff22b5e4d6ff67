// Stand-in for the DevExpress WinForms library (BaseView, ColumnView, GridView over a DataGridView), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>The base of grid views: the grid control showing it and the data rows.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        /// <summary>The geometry of the view's rows and cells (a GridViewInfo for a grid view).</summary>
        public object GetViewInfo() => ViewInfoCore();
        internal virtual object ViewInfoCore() => null;
        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public string ViewCaption { get; set; }
        public bool IsLoading { get; private set; }
        /// <summary>
        /// IsDetailView is always false and ParentView always null in this stub; in DevExpress they
        /// identify a clone view shown as the detail of a master row.
        /// </summary>
        public bool IsDetailView => false;
        public BaseView ParentView => null;
        public event EventHandler Layout;
        public event EventHandler DataSourceChanged;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event EventHandler Click;
        public event EventHandler DoubleClick;

        public void BeginInit() => IsLoading = true;
        public void EndInit() { IsLoading = false; OnLoaded(); }
        protected virtual void OnLoaded() { }
        public virtual void RefreshData() { }
        public virtual void CloseEditor() { }
        public virtual object GetRow(int rowHandle) => null;
        public object DataSource => GridControl?.DataSource;
        public void Invalidate() => GridControl?.Invalidate();
        public void LayoutChanged() { GridControl?.Invalidate(); Layout?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// BeginUpdate and EndUpdate have empty bodies here, and GridView below does not override
        /// them, so nothing is held back between the two calls; DevExpress locks painting until the
        /// matching EndUpdate.
        /// </summary>
        public virtual void BeginUpdate() { }
        public virtual void EndUpdate() { }
        public void BeginDataUpdate() => BeginUpdate();
        public void EndDataUpdate() => EndUpdate();
        /// <summary>
        /// BeginSort, EndSort, BeginSelection and EndSelection do nothing in this stub; DevExpress
        /// holds back sort and selection processing until the matching End call.
        /// </summary>
        public void BeginSort() { }
        public void EndSort() { }
        public void BeginSelection() { }
        public void EndSelection() { }
        public void Focus() => GridControl?.Focus();
        public bool IsFocusedView => GridControl != null && GridControl.Focused;

        internal void RaiseDataSourceChanged() => DataSourceChanged?.Invoke(this, EventArgs.Empty);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseKeyUp(KeyEventArgs e) => KeyUp?.Invoke(this, e);
        internal void RaiseKeyPress(KeyPressEventArgs e) => KeyPress?.Invoke(this, e);
        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void RaiseMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
        internal void RaiseGotFocus() => GotFocus?.Invoke(this, EventArgs.Empty);
        internal void RaiseLostFocus() => LostFocus?.Invoke(this, EventArgs.Empty);
        internal void RaiseLayout() => Layout?.Invoke(this, EventArgs.Empty);

        /// <summary>Saves the columns' order, width and visibility as XML.</summary>
        public virtual void SaveLayoutToStream(Stream stream) { }
        public virtual void RestoreLayoutFromStream(Stream stream) { }
        public void SaveLayoutToXml(string path) { using (var s = File.Create(path)) SaveLayoutToStream(s); }
        public void RestoreLayoutFromXml(string path) { if (File.Exists(path)) using (var s = File.OpenRead(path)) RestoreLayoutFromStream(s); }

        internal abstract void Attach(GridControl grid);
        internal abstract void Detach();
        internal abstract void DataSourceSet();
    }

    public class ColumnViewOptionsBehavior
    {
        private readonly ColumnView view;
        private bool editable = true, readOnly;
        internal ColumnViewOptionsBehavior(ColumnView view) { this.view = view; }
        public bool Editable { get => editable; set { editable = value; view.ApplyOptions(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; view.ApplyOptions(); } }
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public DefaultBoolean AlignGroupSummaryInGroupRow { get; set; }
        public DefaultBoolean AllowSortAnimation { get; set; }
        public bool AutoSelectAllInEditor { get; set; } = true;
        public DevExpress.XtraGrid.Views.Grid.EditorShowMode EditorShowMode { get; set; }
        public bool AutoUpdateTotalSummary { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; }
        public bool CacheValuesOnRowUpdating { get; set; }
        public bool CopyToClipboardWithColumnHeaders { get; set; } = true;
        public bool FocusLeaveOnTab { get; set; }
        public bool ImmediateUpdateRowPosition { get; set; } = true;
        public bool SmartVertScrollBar { get; set; } = true;
        public bool KeepFocusedRowOnUpdate { get; set; } = true;
        public DefaultBoolean AllowFixedGroups { get; set; }
        public DefaultBoolean AllowGroupExpandAnimation { get; set; }
        public DefaultBoolean AllowPixelScrolling { get; set; }
        /// <summary>Group rows start expanded.</summary>
        public bool AutoExpandAllGroups { get; set; }
    }

    public class ColumnViewOptionsSelection
    {
        private readonly ColumnView view;
        private bool multiSelect;
        internal ColumnViewOptionsSelection(ColumnView view) { this.view = view; }
        public bool MultiSelect { get => multiSelect; set { multiSelect = value; view.ApplyOptions(); } }
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public bool InvertSelection { get; set; }
        public bool UseIndicatorForSelection { get; set; } = true;
        public DefaultBoolean ShowCheckBoxSelectorInColumnHeader { get; set; }
    }

    public class ColumnViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject GroupRow { get; } = new AppearanceObject();
        public AppearanceObject FooterPanel { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject ViewCaption { get; } = new AppearanceObject();
        public AppearanceObject GroupPanel { get; } = new AppearanceObject();
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject VertLine { get; } = new AppearanceObject();
    }

    /// <summary>A view made of columns; the data row handles are the shown row indexes.</summary>
    public abstract class ColumnView : BaseView
    {
        /// <summary>Lets handlers change the text a cell shows.</summary>
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        internal bool HasCustomColumnDisplayText => CustomColumnDisplayText != null;
        internal void RaiseCustomColumnDisplayText(CustomColumnDisplayTextEventArgs e) => CustomColumnDisplayText?.Invoke(this, e);
        protected ColumnView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior = new ColumnViewOptionsBehavior(this);
            OptionsSelection = new ColumnViewOptionsSelection(this);
        }
        public GridColumnCollection Columns { get; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; }
        public ColumnViewOptionsSelection OptionsSelection { get; }
        public GridFormatRuleCollection FormatRules { get; } = new GridFormatRuleCollection();
        public ColumnViewAppearances Appearance { get; } = new ColumnViewAppearances();
        public ColumnViewAppearances AppearancePrint { get; } = new ColumnViewAppearances();

        /// <summary>The find panel's visibility (the stand-in grid has no find panel of its own).</summary>
        public bool IsFindPanelVisible { get; private set; }
        public void ShowFindPanel() { IsFindPanelVisible = true; }
        public void HideFindPanel() { IsFindPanelVisible = false; }

        internal abstract void ColumnChanged(GridColumn column);
        internal abstract void ColumnsChanged();
        internal abstract void ApplyOptions();
        internal abstract void ApplySort(GridColumn column);
        internal abstract void BestFitColumn(GridColumn column);
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused, DoubleClick }

    public class GridOptionsView
    {
        private readonly GridView view;
        private bool showGroupPanel = true, showIndicator = true, showColumnHeaders = true, showHorizontalLines = true, showVerticalLines = true, columnAutoWidth = true;
        private NewItemRowPosition newItemRowPosition;
        internal GridOptionsView(GridView view) { this.view = view; }
        public bool ShowGroupPanel { get => showGroupPanel; set => showGroupPanel = value; }
        public bool ShowIndicator { get => showIndicator; set { showIndicator = value; view.ApplyOptions(); } }
        public bool ShowColumnHeaders { get => showColumnHeaders; set { showColumnHeaders = value; view.ApplyOptions(); } }
        public bool ColumnAutoWidth { get => columnAutoWidth; set { columnAutoWidth = value; view.ApplyOptions(); } }
        public NewItemRowPosition NewItemRowPosition { get => newItemRowPosition; set { newItemRowPosition = value; view.ApplyOptions(); } }
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowDetailButtons { get; set; } = true;
        public bool ShowGroupedColumns { get; set; }
        public bool ShowViewCaption { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool RowAutoHeight { get; set; }
        public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
        public bool AllowCellMerge { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public GroupDrawMode GroupDrawMode { get; set; }
        public bool ShowChildrenInGroupPanel { get; set; }
        public bool ShowPreview { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool AllowHtmlDrawHeaders { get; set; }
        public bool AllowHtmlDrawGroups { get; set; }
    }

    public enum GroupDrawMode { Default, Standard, Office, Office2003 }
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class GridOptionsCustomization
    {
        public bool AllowGroup { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowRowSizing { get; set; }
        public bool AllowChangeColumnParent { get; set; }
        public bool AllowBandMoving { get; set; } = true;
        public bool AllowBandResizing { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool ShowAutoFilterRowItem { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool AllowExpandEmptyDetails { get; set; }
        public bool EnableMasterViewMode { get; set; } = true;
        public bool ShowDetailTabs { get; set; } = true;
        public bool SmartDetailExpand { get; set; } = true;
        public DefaultBoolean AllowOnlyOneMasterRowExpanded { get; set; }
        public DefaultBoolean ShowEmbeddedDetailIndent { get; set; }
    }

    public class GridOptionsEditForm
    {
        public int PopupEditFormWidth { get; set; }
        public DefaultBoolean ShowOnDoubleClick { get; set; }
        public DefaultBoolean ShowOnEnterKey { get; set; }
        public DefaultBoolean ShowOnF2Key { get; set; }
    }

    public class GridOptionsNavigation
    {
        public bool AutoFocusNewRow { get; set; }
        public bool AutoMoveRowFocus { get; set; } = true;
        public bool EnterMoveNextColumn { get; set; }
        public bool UseTabKey { get; set; } = true;
    }

    public class GridOptionsFind
    {
        public bool AlwaysVisible { get; set; }
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowFindButton { get; set; } = true;
        public bool ShowClearButton { get; set; } = true;
        public string FindNullPrompt { get; set; }
        public int FindDelay { get; set; } = 1000;
        public FindMode FindMode { get; set; }
        public bool HighlightFindResults { get; set; } = true;
    }
    public enum FindMode { Default, Always, FindClick }

    public class GridOptionsClipboard
    {
        /// <summary>Update: pasted rows overwrite rows from the focused one; Append: they are added as new rows.</summary>
        public DevExpress.Export.PasteMode PasteMode { get; set; }
        public DefaultBoolean AllowCopy { get; set; }
        public DefaultBoolean CopyColumnHeaders { get; set; }
        public DefaultBoolean AllowExcelFormat { get; set; }
    }

    public class GridOptionsPrint
    {
        public bool AutoWidth { get; set; } = true;
        public bool PrintHeader { get; set; } = true;
        public bool PrintFooter { get; set; } = true;
        public bool PrintGroupFooter { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool ExpandAllDetails { get; set; }
        public bool PrintDetails { get; set; }
    }
}
