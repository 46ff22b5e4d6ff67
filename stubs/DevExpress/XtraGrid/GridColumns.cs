// Stand-in for the DevExpress WinForms library (DevExpress.XtraGrid.Columns and summaries), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition { Default, Like, Equals, Contains, BeginsWith, EndsWith, DoesNotContain, DoesNotEqual, Greater, GreaterOrEqual, Less, LessOrEqual }
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public DefaultBoolean AllowGroup { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; }
        public bool FixedWidth { get; set; }
        public bool ShowCaption { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
        public bool TabStop { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public AutoFilterCondition AutoFilterCondition { get; set; }
        public bool AllowFilter { get; set; } = true;
        public bool AllowAutoFilter { get; set; } = true;
    }

    public class GridColumnAppearance
    {
        public AppearanceObject Header { get; } = new AppearanceObject();
        public AppearanceObject Cell { get; } = new AppearanceObject();
    }

    /// <summary>A column of a grid view: the field it shows, caption, width, order, format and editor.</summary>
    public class GridColumn : Component
    {
        private bool visible = true;
        private int visibleIndex = -1, width = 75;
        private string caption, fieldName = string.Empty;
        private RepositoryItem columnEdit;
        private ColumnSortOrder sortOrder;

        public GridColumn() { DisplayFormat.Changed += (s, e) => Changed(); }
        public ColumnView View { get; internal set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public string FieldName { get => fieldName; set { fieldName = value ?? string.Empty; Changed(); } }
        public string Caption { get => caption ?? fieldName; set { caption = value; Changed(); } }
        public string CustomizationCaption { get; set; }
        public string ToolTip { get; set; }
        public string GetCaption() => Caption;
        public string GetTextCaption() => Caption;
        public int Width { get => width; set { width = value; Changed(); } }
        public int MinWidth { get; set; } = 20;
        public int MaxWidth { get; set; }
        public int VisibleWidth => visible ? width : 0;
        public int AbsoluteIndex => View == null ? -1 : View.Columns.IndexOf(this);
        public int ColumnHandle => AbsoluteIndex;
        public FixedStyle Fixed { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        /// <summary>The type of an unbound column's values; setting it makes the column unbound.</summary>
        public Type UnboundDataType
        {
            get => UnboundType == UnboundColumnType.Bound ? null : ColumnType;
            set
            {
                ColumnType = value ?? typeof(object);
                UnboundType = value == null ? UnboundColumnType.Bound : value == typeof(string) ? UnboundColumnType.String : value == typeof(int) || value == typeof(long) ? UnboundColumnType.Integer
                    : value == typeof(decimal) || value == typeof(double) || value == typeof(float) ? UnboundColumnType.Decimal : value == typeof(DateTime) ? UnboundColumnType.DateTime : value == typeof(bool) ? UnboundColumnType.Boolean : UnboundColumnType.Object;
            }
        }
        public string UnboundExpression { get; set; }
        public Type ColumnType { get; internal set; } = typeof(object);
        public bool IsUnbound => UnboundType != UnboundColumnType.Bound || string.IsNullOrEmpty(fieldName);
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public GridSummaryItem SummaryItem => Summary.Count > 0 ? Summary[0] : null;
        public int GroupIndex { get; set; } = -1;
        public int SortIndex { get; set; } = -1;
        public DevExpress.XtraGrid.ColumnSortMode SortMode { get; set; }
        public ColumnSortOrder SortOrder { get => sortOrder; set { sortOrder = value; View?.ApplySort(this); } }
        public object ImageOptions { get; set; }

        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; Changed(); } }
        /// <summary>
        /// Here this is null whenever ColumnEdit is unset. In DevExpress it gives the editor the
        /// column actually uses, falling back to the view's default editor for the column's type.
        /// </summary>
        public RepositoryItem RealColumnEdit => columnEdit;

        public bool Visible
        {
            get => visible;
            set { visible = value; if (value && visibleIndex < 0 && View != null) visibleIndex = View.Columns.Count(c => c.visible && c.visibleIndex >= 0 && c != this); if (!value) visibleIndex = -1; Changed(); }
        }

        public int VisibleIndex
        {
            get => visible ? visibleIndex : -1;
            set { visibleIndex = value; visible = value >= 0; Changed(); }
        }

        internal int RawVisibleIndex => visibleIndex;

        public void BestFit() => View?.BestFitColumn(this);
        /// <summary>
        /// Does nothing in this stub. In DevExpress it removes the column's filter condition from
        /// the view.
        /// </summary>
        public void ClearFilter() { }
        public void SetFilterCondition() { }

        private void Changed() => View?.ColumnChanged(this);
        public override string ToString() => Caption;
    }

    public class GridColumnCollection : IEnumerable<GridColumn>, IEnumerable
    {
        private readonly List<GridColumn> columns = new List<GridColumn>();
        private readonly ColumnView view;
        internal GridColumnCollection(ColumnView view) { this.view = view; }
        public int Count => columns.Count;
        public GridColumn this[int index] => columns[index];
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public GridColumn ColumnByFieldName(string fieldName) => columns.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.Ordinal)) ?? columns.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        public GridColumn ColumnByName(string name) => columns.FirstOrDefault(c => c.Name == name);
        public int IndexOf(GridColumn column) => columns.IndexOf(column);
        public bool Contains(GridColumn column) => columns.Contains(column);

        public GridColumn Add() { var c = new GridColumn(); Add(c); return c; }
        public void Add(GridColumn column)
        {
            if (column == null || columns.Contains(column)) return;
            columns.Add(column);
            column.View = view;
            view.ColumnsChanged();
        }
        public void AddRange(GridColumn[] range) { foreach (var c in range) if (c != null && !columns.Contains(c)) { columns.Add(c); c.View = view; } view.ColumnsChanged(); }
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
        public GridColumn AddVisible(string fieldName) { var c = new GridColumn { FieldName = fieldName, Visible = true }; c.VisibleIndex = columns.Count(x => x.Visible); Add(c); return c; }
        public GridColumn AddVisible(string fieldName, string caption) { var c = AddVisible(fieldName); c.Caption = caption; return c; }
        public void Remove(GridColumn column) { if (columns.Remove(column)) { column.View = null; view.ColumnsChanged(); } }
        public void Clear() { foreach (var c in columns) c.View = null; columns.Clear(); view.ColumnsChanged(); }
        public IEnumerator<GridColumn> GetEnumerator() => columns.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }
}

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }

    /// <summary>A summary (sum, count, ...) over a column's values.</summary>
    public class GridSummaryItem
    {
        public GridSummaryItem() { }
        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) { SummaryType = summaryType; FieldName = fieldName; DisplayFormat = displayFormat; }
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public object Tag { get; set; }
        public object SummaryValue { get; internal set; }
        public string GetDisplayText(object value) => string.IsNullOrEmpty(DisplayFormat) ? Convert.ToString(value) : string.Format(DisplayFormat, value);
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) : base(summaryType, fieldName, displayFormat) { }
        public GridColumnSummaryItem(SummaryItemType summaryType) { SummaryType = summaryType; }
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat, object tag) : base(summaryType, fieldName, displayFormat) { Tag = tag; }
    }

    public class GridGroupSummaryItem : GridSummaryItem { public Columns.GridColumn ShowInGroupColumnFooter { get; set; } }

    public class GridColumnSummaryItemCollection : List<GridSummaryItem>
    {
        public void AddRange(GridSummaryItem[] items) => base.AddRange(items);
    }

    public class GridGroupSummaryItemCollection : List<GridSummaryItem>
    {
        public void AddRange(GridSummaryItem[] items) => base.AddRange(items);
    }

    /// <summary>A conditional format: when the rule holds for a row, its appearance applies to the column's cells.</summary>
    public class GridFormatRule
    {
        public string Name { get; set; }
        public Columns.GridColumn Column { get; set; }
        public Columns.GridColumn ColumnApplyTo { get; set; }
        public bool ApplyToRow { get; set; }
        public bool Enabled { get; set; } = true;
        public DevExpress.XtraEditors.FormatConditionRuleBase Rule { get; set; }
        public object Tag { get; set; }
    }

    public class GridFormatRuleCollection : List<GridFormatRule> { }
}
