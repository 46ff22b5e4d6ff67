// Stand-in for the DevExpress WinForms library (grid view event types), written from the project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn prev, GridColumn focused) { PrevFocusedColumn = prev; FocusedColumn = focused; }
        public GridColumn PrevFocusedColumn { get; }
        public GridColumn FocusedColumn { get; }
    }
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(int listSourceRowIndex, GridColumn column, object value, string displayText) { ListSourceRowIndex = listSourceRowIndex; Column = column; Value = value; DisplayText = displayText; }
        public int ListSourceRowIndex { get; }
        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        /// <summary>
        /// Always false in this stub, so handlers never learn that text is for a group row, whereas
        /// DevExpress sets it to true when the display text is asked for a group row.
        /// </summary>
        public bool IsForGroupRow => false;
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object row, bool isGetData, object value) { Column = column; ListSourceRowIndex = listSourceRowIndex; Row = row; IsGetData = isGetData; Value = value; }
        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Row { get; }
        public bool IsGetData { get; }
        public bool IsSetData => !IsGetData;
        public object Value { get; set; }
    }
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, object value1, object value2, DevExpress.Data.ColumnSortOrder sortOrder, int listSourceRowIndex1, int listSourceRowIndex2)
        { Column = column; Value1 = value1; Value2 = value2; SortOrder = sortOrder; ListSourceRowIndex1 = listSourceRowIndex1; ListSourceRowIndex2 = listSourceRowIndex2; }
        public GridColumn Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public int ListSourceRowIndex1 { get; }
        public int ListSourceRowIndex2 { get; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; }
        public object RowObject1 => (Column?.View as DevExpress.XtraGrid.Views.Grid.GridView)?.GetRow(ListSourceRowIndex1);
        public object RowObject2 => (Column?.View as DevExpress.XtraGrid.Views.Grid.GridView)?.GetRow(ListSourceRowIndex2);
        public int Result { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public class BaseContainerValidateEditorEventArgs : CancelEventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; Valid = true; }
        public object Value { get; set; }
        public bool Valid { get => !Cancel; set => Cancel = !value; }
        public string ErrorText { get; set; }
    }
    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

    public class ValidateRowEventArgs : EventArgs
    {
        public ValidateRowEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
        public int RowHandle { get; }
        public object Row { get; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }
    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

    public class RowObjectEventArgs : EventArgs
    {
        public RowObjectEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
        public int RowHandle { get; }
        public object Row { get; }
    }
    public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, int rowHandle, GridColumn column, object cellValue, string displayText, AppearanceObject appearance)
        { Graphics = graphics; Bounds = bounds; RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText; Appearance = appearance; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
        public GraphicsCache Cache => new GraphicsCache(Graphics);
        /// <summary>
        /// Empty in this stub, so a handler that calls it to get the default look draws nothing,
        /// whereas DevExpress draws the cell's standard content at that point.
        /// </summary>
        public void DefaultDraw() { }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public enum NewItemRowPosition { None, Top, Bottom }
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
    public enum DrawFocusRectStyle { None, RowFocus, CellFocus, RowFullFocus }
    public enum GridGroupPanelVisibility { Default, Visible, Hidden }

    /// <summary>One pasted row: the values per column, which handlers may change; Cancel skips the row.</summary>
    public class ClipboardRowPastingEventArgs : CancelEventArgs
    {
        public ClipboardRowPastingEventArgs(int rowHandle, ClipboardRowValues values) { RowHandle = rowHandle; Values = values; }
        public int RowHandle { get; }
        public ClipboardRowValues Values { get; }
        public bool IsRowValid { get; set; } = true;
    }
    public delegate void ClipboardRowPastingEventHandler(object sender, ClipboardRowPastingEventArgs e);

    /// <summary>The values of one pasted row by column; also reachable by the column's field name.</summary>
    public class ClipboardRowValues : System.Collections.Generic.Dictionary<GridColumn, object>
    {
        public object this[string fieldName]
        {
            get { foreach (var pair in this) if (pair.Key.FieldName == fieldName) return pair.Value; return null; }
            set { foreach (var key in new System.Collections.Generic.List<GridColumn>(Keys)) if (key.FieldName == fieldName) { this[key] = value; return; } }
        }
    }

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
        public bool HighPriority { get; set; }
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance, object cellValue) { RowHandle = rowHandle; Column = column; Appearance = appearance; CellValue = cellValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
        public object CellValue { get; }
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowClickEventArgs : MouseEventArgs
    {
        public RowClickEventArgs(MouseEventArgs me, int rowHandle) : base(me.Button, me.Clicks, me.X, me.Y, me.Delta) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public bool Handled { get; set; }
    }
    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

    public class RowCellClickEventArgs : MouseEventArgs
    {
        public RowCellClickEventArgs(MouseEventArgs me, int rowHandle, GridColumn column, object cellValue) : base(me.Button, me.Clicks, me.X, me.Y, me.Delta) { RowHandle = rowHandle; Column = column; CellValue = cellValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public bool Handled { get; set; }
    }
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public RowIndicatorCustomDrawEventArgs(Graphics graphics, Rectangle bounds, int rowHandle) { Graphics = graphics; Bounds = bounds; Info = new IndicatorObjectInfoArgs(rowHandle); }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int RowHandle => Info.RowHandle;
        public IndicatorObjectInfoArgs Info { get; }
        public bool Handled { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public GraphicsCache Cache => new GraphicsCache(Graphics);
        /// <summary>Draws the indicator's standard look now, so the handler can draw over it.</summary>
        public void DefaultDraw() { using (var b = new SolidBrush(SystemColors.Control)) Graphics.FillRectangle(b, Bounds); ControlPaint.DrawBorder3D(Graphics, Bounds, Border3DStyle.Etched); Handled = true; }
    }

    public class IndicatorObjectInfoArgs
    {
        public IndicatorObjectInfoArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public string DisplayText { get; set; }
        public int ImageIndex { get; set; } = -1;
        /// <summary>
        /// Fixed at true here, whereas DevExpress gives false when the indicator cell being drawn
        /// does not belong to a data row, such as the corner above the indicator column.
        /// </summary>
        public bool IsRowIndicator => true;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    public class RowHeightEventArgs : EventArgs
    {
        public RowHeightEventArgs(int rowHandle, int rowHeight) { RowHandle = rowHandle; RowHeight = rowHeight; }
        public int RowHandle { get; }
        public int RowHeight { get; set; }
    }
    public delegate void RowHeightEventHandler(object sender, RowHeightEventArgs e);

    public class MasterRowEmptyEventArgs : EventArgs
    {
        public MasterRowEmptyEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
        public bool IsEmpty { get; set; }
    }
    public delegate void MasterRowEmptyEventHandler(object sender, MasterRowEmptyEventArgs e);

    public class MasterRowGetChildListEventArgs : EventArgs
    {
        public MasterRowGetChildListEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
        public System.Collections.IList ChildList { get; set; }
    }
    public delegate void MasterRowGetChildListEventHandler(object sender, MasterRowGetChildListEventArgs e);

    public class MasterRowGetRelationCountEventArgs : EventArgs
    {
        public MasterRowGetRelationCountEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public int RelationCount { get; set; }
    }
    public delegate void MasterRowGetRelationCountEventHandler(object sender, MasterRowGetRelationCountEventArgs e);

    public class MasterRowGetRelationNameEventArgs : EventArgs
    {
        public MasterRowGetRelationNameEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
        public string RelationName { get; set; }
    }
    public delegate void MasterRowGetRelationNameEventHandler(object sender, MasterRowGetRelationNameEventArgs e);

    public class CustomMasterRowEventArgs : EventArgs
    {
        public CustomMasterRowEventArgs(int rowHandle, int relationIndex) { RowHandle = rowHandle; RelationIndex = relationIndex; }
        public int RowHandle { get; }
        public int RelationIndex { get; }
    }
    public delegate void CustomMasterRowEventHandler(object sender, CustomMasterRowEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo, Point point) { HitInfo = hitInfo; Point = point; Menu = new DevExpress.XtraGrid.Menu.GridViewMenu(); }
        public DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo HitInfo { get; }
        public Point Point { get; }
        public DevExpress.XtraGrid.Menu.GridViewMenu Menu { get; set; }
        /// <summary>
        /// Derived here only from the hit: Column when HitInfo.InColumn, else Row when InRow, else
        /// User, so Summary and Group never come back, whereas DevExpress reports those for footer
        /// and group panel menus.
        /// </summary>
        public GridMenuType MenuType => HitInfo.InColumn ? GridMenuType.Column : HitInfo.InRow ? GridMenuType.Row : GridMenuType.User;
        public bool Allow { get; set; } = true;
    }
    public enum GridMenuType { User, Summary, Column, Group, Row }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class CustomColumnGroupEventArgs : CustomColumnSortEventArgs
    {
        public CustomColumnGroupEventArgs(GridColumn column, object value1, object value2, int row1, int row2) : base(column, value1, value2, DevExpress.Data.ColumnSortOrder.Ascending, row1, row2) { }
    }
    public delegate void CustomColumnGroupEventHandler(object sender, CustomColumnGroupEventArgs e);
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);
    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }
}

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>The context menu a grid shows; handlers add DX menu items to it.</summary>
    public class GridViewMenu : DevExpress.Utils.Menu.DXPopupMenu
    {
        public GridViewMenu() { }
        public GridViewMenu(DevExpress.XtraGrid.Views.Grid.GridView view) { View = view; }
        public DevExpress.XtraGrid.Views.Grid.GridView View { get; }
    }
}
