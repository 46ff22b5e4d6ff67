// Stand-in for the DevExpress WinForms library (GridView over a DataGridView), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// A table view shown by the GridControl's DataGridView. Each visible GridColumn is a DataGridView column bound to its
    /// FieldName (unbound columns take values from CustomUnboundColumnData); the row handle of a row is its shown index.
    /// Editors come from the column's ColumnEdit: check, combo and lookup items get matching cell types.
    /// </summary>
    public class GridView : ColumnView
    {
        /// <summary>
        /// Each constant is one above the DevExpress GridControl value (InvalidRowHandle is
        /// int.MinValue there), so code that compares against literal numbers sees different
        /// handles in this stub.
        /// </summary>
        public const int InvalidRowHandle = int.MinValue + 1;
        public const int NewItemRowHandle = int.MinValue + 2;
        public const int AutoFilterRowHandle = int.MinValue + 3;

        private DataGridView grid;
        private readonly Dictionary<GridColumn, DataGridViewColumn> map = new Dictionary<GridColumn, DataGridViewColumn>();
        private int lastFocusedRow = InvalidRowHandle;
        private GridColumn lastFocusedColumn;
        private bool rebuilding;

        public GridView() { OptionsView = new GridOptionsView(this); }
        public GridView(GridControl grid) : this() { grid?.SetMainView(this); }

        public GridOptionsView OptionsView { get; }
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsEditForm OptionsEditForm { get; } = new GridOptionsEditForm();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
        public GridOptionsClipboard OptionsClipboard { get; } = new GridOptionsClipboard();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public int FixedLineWidth { get; set; } = 2;
        private GridColumn autoFillColumn;
        /// <summary>The column that takes the width left over by the others.</summary>
        public GridColumn AutoFillColumn { get => autoFillColumn; set { autoFillColumn = value; if (grid != null) foreach (var pair in map) pair.Value.AutoSizeMode = pair.Key == value ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet; } }
        public int DetailHeight { get; set; } = 350;
        public string NewItemRowText { get; set; }
        public string ChildGridLevelName { get; set; }
        /// <summary>The number of grouped columns (the stand-in keeps the count; rows are shown ungrouped).</summary>
        public int GroupCount { get; set; }
        public int RowHeight { get; set; } = -1;
        /// <summary>The space left between rows (added below each row).</summary>
        public int RowSeparatorHeight { get => rowSeparatorHeight; set { rowSeparatorHeight = Math.Max(0, value); if (grid != null) grid.RowTemplate.DividerHeight = rowSeparatorHeight; } }
        private int rowSeparatorHeight;
        /// <summary>The text of a group row: {0} the column caption, {1} the value, {2} the summary; [#image] the row image.</summary>
        public string GroupFormat { get; set; } = "{0}: [#image]{1} {2}";
        /// <summary>Where the column customization form opens.</summary>
        public Rectangle CustomizationFormBounds { get; set; }
        public int IndicatorWidth { get; set; } = -1;
        public int LevelIndent { get; set; }
        public int HorzScrollVisibility { get; set; }
        private DevExpress.Data.Filtering.CriteriaOperator activeFilterCriteria;
        private bool activeFilterEnabled = true;
        private int[] rowMap = new int[0];
        private GridColumn sortColumn;
        private ColumnSortOrder sortOrder;
        /// <summary>
        /// The setter ignores its value, so a filter string never filters rows here; DevExpress
        /// parses the string into criteria and applies it. Only ActiveFilterCriteria filters in
        /// this stub.
        /// </summary>
        public string ActiveFilterString { get => DevExpress.Data.Filtering.CriteriaOperator.ToString(activeFilterCriteria); set { } }
        public bool ActiveFilterEnabled { get => activeFilterEnabled; set { activeFilterEnabled = value; RefreshData(); ColumnFilterChanged?.Invoke(this, EventArgs.Empty); } }
        /// <summary>Rows not fitting the criteria are hidden (StartsWith/EndsWith/Contains/IsNullOrEmpty over fields, combined with And/Or).</summary>
        public DevExpress.Data.Filtering.CriteriaOperator ActiveFilterCriteria { get => activeFilterCriteria; set { activeFilterCriteria = value; RefreshData(); ColumnFilterChanged?.Invoke(this, EventArgs.Empty); } }
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
        public bool IsEditing => grid != null && grid.IsCurrentCellInEditMode;

        /// <summary>
        /// Reads and writes the editing control's Text, so the value is a string, or null when no
        /// editor is open; DevExpress gives the active editor's typed edit value.
        /// </summary>
        public object EditingValue { get => grid?.EditingControl?.Text; set { if (grid?.EditingControl != null) grid.EditingControl.Text = Convert.ToString(value); } }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomColumnSortEventHandler CustomColumnSort;
        /// <summary>
        /// Never raised in this stub, since rows are never grouped; DevExpress raises it to compare
        /// rows when grouping by a column with custom grouping.
        /// </summary>
        public event CustomColumnSortEventHandler CustomColumnGroup;
        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowClickEventHandler RowClick;
        public event RowCellClickEventHandler RowCellClick;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;
        public event RowHeightEventHandler CalcRowHeight;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event ValidateRowEventHandler ValidateRow;
        public event RowObjectEventHandler RowUpdated;
        public event InitNewRowEventHandler InitNewRow;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event SelectionChangedEventHandler SelectionChanged;
        public event RowDeletingEventHandler RowDeleting;
        public event CustomSummaryEventHandler CustomSummaryCalculate;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event ClipboardRowPastingEventHandler ClipboardRowPasting;

        /// <summary>Pastes tab-separated clipboard rows into the columns from the focused one on, starting at the focused row; rows past the end are added when the list allows.</summary>
        public void PasteFromClipboard()
        {
            if (grid == null || !Clipboard.ContainsText() || !OptionsBehavior.Editable || OptionsBehavior.ReadOnly) return;
            var lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            var columns = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var startColumn = Math.Max(0, columns.IndexOf(FocusedColumn));
            var row = OptionsClipboard.PasteMode == DevExpress.Export.PasteMode.Append ? RowCount : Math.Max(0, FocusedRowHandle);
            foreach (var line in lines)
            {
                var cells = line.Split('\t');
                var values = new ClipboardRowValues();
                for (int i = 0; i < cells.Length && startColumn + i < columns.Count; i++) values[columns[startColumn + i]] = cells[i];
                var e = new ClipboardRowPastingEventArgs(row, values);
                ClipboardRowPasting?.Invoke(this, e);
                if (e.Cancel || !e.IsRowValid) { row++; continue; }
                if (row >= RowCount) { if (DataList() is IBindingList bl && bl.AllowNew) { bl.AddNew(); RefreshData(); } else break; }
                foreach (var pair in e.Values) if (pair.Key.OptionsColumn.AllowEdit && !pair.Key.OptionsColumn.ReadOnly) SetRowCellValue(row, pair.Key, pair.Value);
                row++;
            }
            RefreshData();
        }
        /// <summary>
        /// Never raised here; DevExpress raises it to choose the editor used while a cell is being
        /// edited.
        /// </summary>
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
        /// <summary>
        /// The master-detail events below are never raised in this stub, and GetDetailView returns
        /// null, since no detail rows exist; DevExpress raises them for master rows.
        /// </summary>
        public event MasterRowEmptyEventHandler MasterRowEmpty;
        public event MasterRowGetChildListEventHandler MasterRowGetChildList;
        public event MasterRowGetRelationCountEventHandler MasterRowGetRelationCount;
        public event MasterRowGetRelationNameEventHandler MasterRowGetRelationName;
        public event MasterRowGetRelationNameEventHandler MasterRowGetRelationDisplayCaption;
        public event CustomMasterRowEventHandler MasterRowExpanded;
        public event CustomMasterRowEventHandler MasterRowCollapsed;
        public event EventHandler ColumnFilterChanged;

        // ---- attaching to the grid control -------------------------------------------------------

        /// <summary>The border of the grid the view is shown in (NoBorder: none).</summary>
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get => borderStyle; set { borderStyle = value; ApplyBorderStyle(); } }
        private DevExpress.XtraEditors.Controls.BorderStyles borderStyle;
        private void ApplyBorderStyle() { if (grid != null && borderStyle != DevExpress.XtraEditors.Controls.BorderStyles.Default) grid.BorderStyle = borderStyle == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }

        internal override void Attach(GridControl control)
        {
            GridControl = control;
            grid = control;
            ApplyBorderStyle();
            if (rowSeparatorHeight > 0) grid.RowTemplate.DividerHeight = rowSeparatorHeight;
            grid.AutoGenerateColumns = false;
            grid.VirtualMode = true;
            grid.CellValueNeeded += Grid_CellValueNeeded;
            grid.CellValuePushed += Grid_CellValuePushed;
            grid.CellFormatting += Grid_CellFormatting;
            grid.CellPainting += Grid_CellPainting;
            grid.RowPostPaint += Grid_RowPostPaint;
            grid.CurrentCellChanged += Grid_CurrentCellChanged;
            grid.CellValueChanged += Grid_CellValueChanged;
            grid.CurrentCellDirtyStateChanged += Grid_CurrentCellDirtyStateChanged;
            grid.CellBeginEdit += Grid_CellBeginEdit;
            grid.CellEndEdit += (s, e) => HiddenEditor?.Invoke(this, EventArgs.Empty);
            grid.EditingControlShowing += (s, e) => ShownEditor?.Invoke(this, EventArgs.Empty);
            grid.CellValidating += Grid_CellValidating;
            grid.RowValidating += Grid_RowValidating;
            grid.RowValidated += (s, e) => { if (e.RowIndex >= 0 && e.RowIndex < grid.Rows.Count) RowUpdated?.Invoke(this, new RowObjectEventArgs(e.RowIndex, GetRow(e.RowIndex))); };
            grid.UserDeletingRow += Grid_UserDeletingRow;
            grid.NewRowNeeded += (s, e) =>
            {
                // The new-item row becomes a real item of the list as soon as the user starts typing in it.
                if (DataList() is IBindingList bl && bl.AllowNew) { bl.AddNew(); BuildRowMap(); InitNewRow?.Invoke(this, new InitNewRowEventArgs(rowMap.Length - 1)); }
            };
            grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, FocusedRowHandle));
            grid.CellMouseClick += Grid_CellMouseClick;
            grid.CellContentClick += Grid_CellContentClick;
            grid.MouseUp += Grid_MouseUp;
            grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            grid.DataError += (s, e) => e.ThrowException = false;
            grid.RowHeightInfoNeeded += (s, e) => { if (CalcRowHeight != null) { var a = new RowHeightEventArgs(e.RowIndex, e.Height); CalcRowHeight(this, a); e.Height = Math.Max(2, a.RowHeight); } };
            ApplyOptions();
            Rebuild();
        }

        internal override void Detach()
        {
            if (grid == null) return;
            grid.CellValueNeeded -= Grid_CellValueNeeded;
            grid.CellValuePushed -= Grid_CellValuePushed;
            grid.CellFormatting -= Grid_CellFormatting;
            grid.CellPainting -= Grid_CellPainting;
            grid.RowPostPaint -= Grid_RowPostPaint;
            grid.CurrentCellChanged -= Grid_CurrentCellChanged;
            grid.CellValueChanged -= Grid_CellValueChanged;
            grid = null;
        }

        protected override void OnLoaded() => Rebuild();

        internal override void DataSourceSet()
        {
            if (grid == null) return;
            if (OptionsBehavior.AutoPopulateColumns && Columns.Count == 0) PopulateColumns();
            Rebuild();
            RaiseDataSourceChanged();
            FireFocusedRowChanged();
        }

        /// <summary>Creates a column for every public property (or data column) of the data source.</summary>
        public void PopulateColumns()
        {
            var props = ItemProperties();
            if (props == null) return;
            var index = 0;
            foreach (PropertyDescriptor p in props)
            {
                if (!p.IsBrowsable) continue;
                if (Columns.ColumnByFieldName(p.Name) != null) continue;
                var c = new GridColumn { FieldName = p.Name, Caption = SplitName(p.DisplayName) };
                c.VisibleIndex = index++;
                c.ColumnType = p.PropertyType;
                Columns.Add(c);
            }
        }

        /// <summary>Adds a column for each property of the given source's items (the view's own source when null).</summary>
        public void PopulateColumns(object dataSource) { populateSource = dataSource; try { PopulateColumns(); } finally { populateSource = null; } }
        private object populateSource;

        private static string SplitName(string name) => System.Text.RegularExpressions.Regex.Replace(name ?? string.Empty, "(?<=[a-z])([A-Z])", " $1");

        private PropertyDescriptorCollection ItemProperties()
        {
            var list = populateSource != null ? ListOf(populateSource) : DataList();
            if (list is ITypedList typed) return typed.GetItemProperties(null);
            if (list == null) return null;
            var itemType = ListBindingHelper.GetListItemType(list);
            if (itemType != null && itemType != typeof(object)) return TypeDescriptor.GetProperties(itemType);
            return list.Count > 0 && list[0] != null ? TypeDescriptor.GetProperties(list[0]) : null;
        }

        internal IList DataList() => ListOf(GridControl?.DataSource);

        private static IList ListOf(object source)
        {
            if (source == null) return null;
            if (source is IListSource ls) return ls.GetList();
            if (source is DataTable t) return t.DefaultView;
            if (source is IList l) return l;
            if (source is IEnumerable e) return e.Cast<object>().ToList();
            return null;
        }

        // ---- columns ------------------------------------------------------------------------------

        internal override void ColumnsChanged() => Rebuild();
        internal override void ColumnChanged(GridColumn column) { if (!rebuilding) Rebuild(); }

        /// <summary>Recreates the DataGridView columns from the visible GridColumns in VisibleIndex order and rebinds the rows.</summary>
        private void Rebuild()
        {
            if (grid == null || IsLoading || rebuilding) return;
            rebuilding = true;
            try
            {
                var focused = FocusedRowHandle;
                grid.SuspendLayout();
                grid.Columns.Clear();
                map.Clear();
                var props = ItemProperties();
                foreach (var c in Columns.Where(c => c.Visible).OrderBy(c => c.RawVisibleIndex < 0 ? int.MaxValue : c.RawVisibleIndex))
                {
                    var col = CreateColumn(c);
                    col.HeaderText = c.OptionsColumn.ShowCaption ? c.Caption : string.Empty;
                    col.Name = c.Name ?? c.FieldName;
                    col.Width = Math.Max(c.MinWidth, c.Width);
                    col.MinimumWidth = Math.Max(2, c.MinWidth);
                    col.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly || !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    col.Resizable = c.OptionsColumn.AllowSize && OptionsCustomization.AllowColumnResizing ? DataGridViewTriState.True : DataGridViewTriState.False;
                    col.SortMode = OptionsCustomization.AllowSort ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
                    col.Frozen = false;
                    col.Tag = c;
                    var p = props?.Find(c.FieldName, true);
                    if (p != null) c.ColumnType = p.PropertyType;
                    if (c.AppearanceCell.TextOptions.HAlignment != HorzAlignment.Default) col.DefaultCellStyle.Alignment = (DataGridViewContentAlignment)c.AppearanceCell.TextOptions.ToContentAlignment();
                    if (!c.AppearanceCell.BackColor.IsEmpty) col.DefaultCellStyle.BackColor = c.AppearanceCell.BackColor;
                    if (!c.AppearanceCell.ForeColor.IsEmpty) col.DefaultCellStyle.ForeColor = c.AppearanceCell.ForeColor;
                    if (c.AppearanceCell.Font != null) col.DefaultCellStyle.Font = c.AppearanceCell.Font;
                    map[c] = col;
                    grid.Columns.Add(col);
                }
                grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                BuildRowMap();
                var extra = grid.AllowUserToAddRows ? 1 : 0;
                grid.RowCount = rowMap.Length + extra;
                grid.ResumeLayout();
                if (focused >= 0 && focused < RowCount) FocusedRowHandle = focused;
            }
            finally { rebuilding = false; }
            grid.Invalidate();
            RaiseLayout();
        }

        private DataGridViewColumn CreateColumn(GridColumn c)
        {
            var edit = c.ColumnEdit;
            switch (edit)
            {
                case RepositoryItemCheckEdit _:
                    return new DataGridViewCheckBoxColumn { ThreeState = ((RepositoryItemCheckEdit)edit).AllowGrayed };
                case RepositoryItemLookUpEditBase look:
                    var lookColumn = new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, FlatStyle = FlatStyle.Flat };
                    look.RefreshRows();
                    foreach (var row in look.RowsCache) lookColumn.Items.Add(new LookupItem(DataSourceValue(row, look.ValueMember), Convert.ToString(DataSourceValue(row, look.DisplayMember))));
                    lookColumn.DisplayMember = "Text"; lookColumn.ValueMember = "Value";
                    return lookColumn;
                case RepositoryItemComboBox combo:
                    var comboColumn = new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, FlatStyle = FlatStyle.Flat };
                    foreach (var item in combo.Items) comboColumn.Items.Add(item is ImageComboBoxItem ic ? (object)new LookupItem(ic.Value, ic.Description) : item);
                    if (combo is RepositoryItemImageComboBox) { comboColumn.DisplayMember = "Text"; comboColumn.ValueMember = "Value"; }
                    return comboColumn;
                case RepositoryItemButtonEdit be when be.TextEditStyle == TextEditStyles.HideTextEditor:
                    return new DataGridViewButtonColumn { Text = be.Buttons.Count > 0 ? be.Buttons[0].Caption : string.Empty, UseColumnTextForButtonValue = be.Buttons.Count > 0 && !string.IsNullOrEmpty(be.Buttons[0].Caption) };
                case RepositoryItemPictureEdit _:
                    return new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Zoom };
                default:
                    return new DataGridViewTextBoxColumn();
            }
        }

        private sealed class LookupItem
        {
            public LookupItem(object value, string text) { Value = value; Text = text; }
            public object Value { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }

        internal static object DataSourceValue(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            if (row is DataRowView view) return view.Row.Table.Columns.Contains(member) ? view[member] : null;
            if (row is DataRow dr) return dr.Table.Columns.Contains(member) ? dr[member] : null;
            var p = TypeDescriptor.GetProperties(row).Find(member, true);
            return p?.GetValue(row) ?? row.GetType().GetField(member)?.GetValue(row);
        }

        internal override void ApplyOptions()
        {
            if (grid == null) return;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
            grid.AllowUserToAddRows = OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && OptionsBehavior.AllowAddRows != DefaultBoolean.False && (OptionsView.NewItemRowPosition != NewItemRowPosition.None || OptionsBehavior.AllowAddRows == DefaultBoolean.True) && DataList() is IBindingList bl && bl.AllowNew;
            grid.AllowUserToDeleteRows = OptionsBehavior.AllowDeleteRows == DefaultBoolean.True || (OptionsBehavior.AllowDeleteRows == DefaultBoolean.Default && OptionsBehavior.Editable && !OptionsBehavior.ReadOnly);
            grid.MultiSelect = OptionsSelection.MultiSelect;
            grid.SelectionMode = OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect || (!OptionsSelection.MultiSelect && FocusRectStyle == DrawFocusRectStyle.CellFocus) ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            grid.AllowUserToResizeColumns = OptionsCustomization.AllowColumnResizing;
            grid.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
            grid.AllowUserToResizeRows = OptionsCustomization.AllowRowSizing;
            grid.EditMode = OptionsBehavior.EditorShowMode == EditorShowMode.DoubleClick ? DataGridViewEditMode.EditOnF2 : DataGridViewEditMode.EditOnKeystrokeOrF2;
        }

        // ---- rows ---------------------------------------------------------------------------------

        /// <summary>Recomputes which list rows are shown and in which order (filter, then sort); the row handle indexes this map.</summary>
        private void BuildRowMap()
        {
            var list = DataList();
            var count = list?.Count ?? 0;
            var indexes = Enumerable.Range(0, count);
            // Only And/Or groups and the four string functions are evaluated by Fits. A comparison
            // such as [Qty] = 5 falls to its default branch, where Operand returns null, so every
            // row passes; DevExpress applies the comparison.
            if (activeFilterEnabled && !ReferenceEquals(activeFilterCriteria, null)) indexes = indexes.Where(i => Fits(activeFilterCriteria, list[i]));
            var result = indexes.ToList();
            // Only the one column set by the latest ApplySort orders the rows, although SortInfo
            // can hold several entries; DevExpress sorts by every column in SortInfo in turn.
            if (sortColumn != null && sortOrder != ColumnSortOrder.None)
            {
                var sign = sortOrder == ColumnSortOrder.Descending ? -1 : 1;
                var values = result.ToDictionary(i => i, i => sortColumn.IsUnbound ? UnboundValueAt(sortColumn, i) : DataSourceValue(list[i], sortColumn.FieldName));
                result.Sort((a, b) =>
                {
                    if (CustomColumnSort != null)
                    {
                        var e = new CustomColumnSortEventArgs(sortColumn, values[a], values[b], sortOrder, a, b);
                        CustomColumnSort(this, e);
                        if (e.Handled) return sign * e.Result;
                    }
                    var va = values[a] is DBNull ? null : values[a]; var vb = values[b] is DBNull ? null : values[b];
                    int r;
                    try { r = Comparer.Default.Compare(va, vb); } catch (ArgumentException) { r = string.Compare(Convert.ToString(va), Convert.ToString(vb), StringComparison.CurrentCulture); }
                    return r != 0 ? sign * r : a.CompareTo(b);
                });
            }
            rowMap = result.ToArray();
        }

        private static bool Fits(DevExpress.Data.Filtering.CriteriaOperator criteria, object row)
        {
            switch (criteria)
            {
                case null: return true;
                case DevExpress.Data.Filtering.GroupOperator g:
                    return g.OperatorType == DevExpress.Data.Filtering.GroupOperatorType.And ? g.Operands.All(o => Fits(o, row)) : g.Operands.Any(o => Fits(o, row));
                case DevExpress.Data.Filtering.FunctionOperator f:
                    var a = Convert.ToString(Operand(f.Operands.ElementAtOrDefault(0), row)) ?? string.Empty;
                    var b = Convert.ToString(Operand(f.Operands.ElementAtOrDefault(1), row)) ?? string.Empty;
                    switch (f.OperatorType)
                    {
                        case DevExpress.Data.Filtering.FunctionOperatorType.StartsWith: return a.StartsWith(b, StringComparison.CurrentCultureIgnoreCase);
                        case DevExpress.Data.Filtering.FunctionOperatorType.EndsWith: return a.EndsWith(b, StringComparison.CurrentCultureIgnoreCase);
                        case DevExpress.Data.Filtering.FunctionOperatorType.Contains: return a.IndexOf(b, StringComparison.CurrentCultureIgnoreCase) >= 0;
                        case DevExpress.Data.Filtering.FunctionOperatorType.IsNullOrEmpty: return string.IsNullOrEmpty(a);
                        default: return true;
                    }
                default: return Operand(criteria, row) is bool v ? v : true;
            }
        }

        private static object Operand(DevExpress.Data.Filtering.CriteriaOperator operand, object row)
        {
            switch (operand)
            {
                case DevExpress.Data.Filtering.OperandValue v: return v.Value;
                case DevExpress.Data.Filtering.OperandProperty p: return DataSourceValue(row, p.PropertyName);
                default: return null;
            }
        }

        private object UnboundValueAt(GridColumn column, int listIndex)
        {
            var list = DataList();
            var e = new CustomColumnDataEventArgs(column, listIndex, list != null && listIndex < list.Count ? list[listIndex] : null, true, null);
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        public int RowCount => rowMap.Length;
        public int DataRowCount => RowCount;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;
        public bool IsDataRow(int rowHandle) => IsValidRowHandle(rowHandle);
        /// <summary>
        /// Always false, and ExpandAllGroups and CollapseAllGroups do nothing, because this stub
        /// shows no group rows; DevExpress gives group rows negative handles.
        /// </summary>
        public bool IsGroupRow(int rowHandle) => false;
        public bool IsNewItemRow(int rowHandle) => rowHandle == NewItemRowHandle || (grid != null && rowHandle == grid.Rows.Count - 1 && grid.AllowUserToAddRows);
        public int GetVisibleIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? rowHandle : -1;
        public int GetVisibleRowHandle(int visibleIndex) => IsValidRowHandle(visibleIndex) ? visibleIndex : InvalidRowHandle;
        public int GetRowHandle(int listSourceRowIndex) { var h = Array.IndexOf(rowMap, listSourceRowIndex); return h >= 0 ? h : InvalidRowHandle; }
        public int GetDataSourceRowIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? rowMap[rowHandle] : -1;

        public override object GetRow(int rowHandle)
        {
            var list = DataList();
            var index = GetDataSourceRowIndex(rowHandle);
            return list != null && index >= 0 && index < list.Count ? list[index] : null;
        }

        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row ?? GetRow(rowHandle) as DataRow;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public DataRow GetFocusedDataRow() => GetDataRow(FocusedRowHandle);

        public int FocusedRowHandle
        {
            get => grid?.CurrentCell != null ? grid.CurrentCell.RowIndex : (RowCount > 0 && grid?.CurrentRow != null ? grid.CurrentRow.Index : InvalidRowHandle);
            set
            {
                if (grid == null || value < 0 || value >= grid.Rows.Count) return;
                var col = grid.CurrentCell?.ColumnIndex ?? FirstVisibleColumnIndex();
                if (col < 0) return;
                try { grid.CurrentCell = grid.Rows[value].Cells[col]; } catch (InvalidOperationException) { }
                FireFocusedRowChanged();
            }
        }

        private int FirstVisibleColumnIndex() { foreach (DataGridViewColumn c in grid.Columns) if (c.Visible) return c.Index; return -1; }

        public GridColumn FocusedColumn
        {
            get => grid?.CurrentCell == null ? null : grid.Columns[grid.CurrentCell.ColumnIndex].Tag as GridColumn;
            set { if (grid != null && value != null && map.TryGetValue(value, out var col) && grid.CurrentCell != null) grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[col.Index]; }
        }

        public int TopRowIndex { get => grid?.FirstDisplayedScrollingRowIndex ?? 0; set { if (grid != null && value >= 0 && value < grid.Rows.Count) grid.FirstDisplayedScrollingRowIndex = value; } }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (column == null) return null;
            if (column.IsUnbound) return UnboundValue(column, rowHandle);
            return DataSourceValue(GetRow(rowHandle), column.FieldName);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var c = Columns.ColumnByFieldName(fieldName);
            return c != null ? GetRowCellValue(rowHandle, c) : DataSourceValue(GetRow(rowHandle), fieldName);
        }

        /// <summary>
        /// The list-source index is passed on as a row handle, so after sorting or filtering this
        /// reads the row shown at that position; DevExpress reads the data-source row with that
        /// index.
        /// </summary>
        public object GetListSourceRowCellValue(int listSourceRowIndex, string fieldName) => GetRowCellValue(listSourceRowIndex, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public object GetFocusedValue() => FocusedColumn == null ? null : GetRowCellValue(FocusedRowHandle, FocusedColumn);
        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => DisplayText(rowHandle, column, GetRowCellValue(rowHandle, column));
        public string GetRowCellDisplayText(int rowHandle, string fieldName) { var c = Columns.ColumnByFieldName(fieldName); return c == null ? Convert.ToString(GetRowCellValue(rowHandle, fieldName)) : GetRowCellDisplayText(rowHandle, c); }
        public string GetFocusedDisplayText() => FocusedColumn == null ? string.Empty : GetRowCellDisplayText(FocusedRowHandle, FocusedColumn);

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (column == null) return;
            if (column.IsUnbound) { CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, GetDataSourceRowIndex(rowHandle), GetRow(rowHandle), false, value)); }
            else SetFieldValue(GetRow(rowHandle), column.FieldName, value);
            grid?.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var c = Columns.ColumnByFieldName(fieldName);
            if (c != null) SetRowCellValue(rowHandle, c, value); else { SetFieldValue(GetRow(rowHandle), fieldName, value); grid?.InvalidateRow(rowHandle); }
        }

        public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(FocusedRowHandle, column, value);
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(FocusedRowHandle, fieldName, value);
        public void SetFocusedValue(object value) { if (FocusedColumn != null) SetRowCellValue(FocusedRowHandle, FocusedColumn, value); }

        private static void SetFieldValue(object row, string member, object value)
        {
            if (row == null || string.IsNullOrEmpty(member)) return;
            if (row is DataRowView view) { view[member] = value ?? DBNull.Value; return; }
            if (row is DataRow dr) { dr[member] = value ?? DBNull.Value; return; }
            var p = TypeDescriptor.GetProperties(row).Find(member, true);
            if (p == null || p.IsReadOnly) return;
            if (value != null && !p.PropertyType.IsInstanceOfType(value))
            {
                var target = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                try { value = target.IsEnum ? Enum.Parse(target, Convert.ToString(value)) : Convert.ChangeType(value, target); } catch (Exception) { return; }
            }
            p.SetValue(row, value);
        }

        private object UnboundValue(GridColumn column, int rowHandle)
        {
            var e = new CustomColumnDataEventArgs(column, GetDataSourceRowIndex(rowHandle), GetRow(rowHandle), true, null);
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        private string DisplayText(int rowHandle, GridColumn column, object value)
        {
            string text;
            if (column.ColumnEdit != null && !(column.ColumnEdit is RepositoryItemCheckEdit)) text = column.ColumnEdit.GetDisplayText(column.DisplayFormat.IsEmpty ? null : column.DisplayFormat, value);
            else text = column.DisplayFormat.IsEmpty ? Convert.ToString(value) : column.DisplayFormat.GetDisplayText(value);
            if (HasCustomColumnDisplayText)
            {
                var e = new CustomColumnDisplayTextEventArgs(rowHandle, column, value, text);
                RaiseCustomColumnDisplayText(e);
                text = e.DisplayText;
            }
            return text;
        }

        public int[] GetSelectedRows()
        {
            if (grid == null) return new int[0];
            var rows = grid.SelectionMode == DataGridViewSelectionMode.FullRowSelect
                ? grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)
                : grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex);
            var result = rows.Where(IsValidRowHandle).Distinct().OrderBy(i => i).ToArray();
            if (result.Length == 0 && IsValidRowHandle(FocusedRowHandle)) result = new[] { FocusedRowHandle };
            return result;
        }

        public GridCell[] GetSelectedCells() => grid == null ? new GridCell[0] : grid.SelectedCells.Cast<DataGridViewCell>().Where(c => c.RowIndex >= 0).Select(c => new GridCell(c.RowIndex, grid.Columns[c.ColumnIndex].Tag as GridColumn)).ToArray();
        public int SelectedRowsCount => GetSelectedRows().Length;
        public bool IsRowSelected(int rowHandle) => GetSelectedRows().Contains(rowHandle);
        public void SelectRow(int rowHandle) { if (grid != null && IsValidRowHandle(rowHandle)) grid.Rows[rowHandle].Selected = true; }
        public void UnselectRow(int rowHandle) { if (grid != null && IsValidRowHandle(rowHandle)) grid.Rows[rowHandle].Selected = false; }
        public void SelectRows(int startRowHandle, int endRowHandle) { for (int i = Math.Min(startRowHandle, endRowHandle); i <= Math.Max(startRowHandle, endRowHandle); i++) SelectRow(i); }
        public void SelectAll() => grid?.SelectAll();
        public void ClearSelection() => grid?.ClearSelection();
        public void SelectCell(int rowHandle, GridColumn column) { if (grid != null && column != null && map.TryGetValue(column, out var c) && IsValidRowHandle(rowHandle)) grid.Rows[rowHandle].Cells[c.Index].Selected = true; }

        public void MoveFirst() => FocusedRowHandle = 0;
        public void MoveLast() => FocusedRowHandle = RowCount - 1;
        public void MoveNext() => FocusedRowHandle = Math.Min(RowCount - 1, FocusedRowHandle + 1);
        public void MovePrev() => FocusedRowHandle = Math.Max(0, FocusedRowHandle - 1);
        public void MakeRowVisible(int rowHandle) { if (grid != null && IsValidRowHandle(rowHandle) && !grid.Rows[rowHandle].Displayed) grid.FirstDisplayedScrollingRowIndex = rowHandle; }

        public override void RefreshData()
        {
            if (grid == null) return;
            BuildRowMap();
            var extra = grid.AllowUserToAddRows ? 1 : 0;
            var wanted = rowMap.Length + extra;
            if (grid.RowCount != wanted) { try { grid.RowCount = wanted; } catch (InvalidOperationException) { Rebuild(); } }
            grid.Invalidate();
        }

        public void RefreshRow(int rowHandle) { if (grid != null && rowHandle >= 0 && rowHandle < grid.Rows.Count) grid.InvalidateRow(rowHandle); }
        public void RefreshRowCell(int rowHandle, GridColumn column) => RefreshRow(rowHandle);
        public void UpdateCurrentRow() { grid?.EndEdit(); }
        public bool PostEditor() => grid == null || grid.EndEdit();
        public override void CloseEditor() { grid?.EndEdit(); }
        public void ShowEditor() { grid?.BeginEdit(true); }
        public void HideEditor() { grid?.CancelEdit(); grid?.EndEdit(); }
        public void CancelUpdateCurrentRow() { grid?.CancelEdit(); }
        public void AddNewRow()
        {
            if (DataList() is IBindingList bl && bl.AllowNew) { bl.AddNew(); RefreshData(); FocusedRowHandle = RowCount - 1; InitNewRow?.Invoke(this, new InitNewRowEventArgs(FocusedRowHandle)); }
        }

        public void DeleteRow(int rowHandle)
        {
            var list = DataList();
            if (list == null || !IsValidRowHandle(rowHandle)) return;
            var e = new RowDeletingEventArgs(rowHandle, GetRow(rowHandle));
            RowDeleting?.Invoke(this, e);
            if (e.Cancel) return;
            list.RemoveAt(GetDataSourceRowIndex(rowHandle));
            RefreshData();
        }

        public void DeleteSelectedRows() { foreach (var r in GetSelectedRows().OrderByDescending(i => i)) DeleteRow(r); }

        public void BestFitColumns() => grid?.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        internal override void BestFitColumn(GridColumn column) { if (grid != null && column != null && map.TryGetValue(column, out var c)) grid.AutoResizeColumn(c.Index, DataGridViewAutoSizeColumnMode.AllCells); }
        public void ExpandAllGroups() { }
        public void CollapseAllGroups() { }
        public void CollapseAllDetails() { }
        public void ExpandMasterRow(int rowHandle) { }
        public void ExpandMasterRow(int rowHandle, int relationIndex) { }
        public void CollapseMasterRow(int rowHandle) { }
        public bool GetMasterRowExpanded(int rowHandle) => false;
        public BaseView GetDetailView(int rowHandle, int relationIndex) => null;
        public int GetVisibleDetailRelationIndex(int rowHandle) => -1;

        /// <summary>
        /// Has an empty body, so find text filters nothing here; DevExpress filters the rows by the
        /// text.
        /// </summary>
        public void ApplyFindFilter(string text) { }
        public void ClearColumnsFilter() { ActiveFilterString = null; ActiveFilterCriteria = null; ColumnFilterChanged?.Invoke(this, EventArgs.Empty); }
        public void ClearSorting() { SortInfo.Clear(); foreach (var c in Columns) c.SortIndex = -1; sortColumn = null; sortOrder = ColumnSortOrder.None; RefreshData(); }
        public void CopyToClipboard() { if (grid != null && grid.GetCellCount(DataGridViewElementStates.Selected) > 0) Clipboard.SetDataObject(grid.GetClipboardContent()); }
        /// <summary>
        /// ShowCustomization and HideCustomization do nothing; DevExpress opens and closes the
        /// column customization form.
        /// </summary>
        public void ShowCustomization() { }
        public void HideCustomization() { }
        /// <summary>
        /// Has an empty body; DevExpress moves focus back to the row that failed validation.
        /// </summary>
        public void FocusInvalidRow() { }

        public GridHitInfo CalcHitInfo(Point point)
        {
            var info = new GridHitInfo { HitPoint = point };
            if (grid == null) return info;
            var hit = grid.HitTest(point.X, point.Y);
            info.RowHandle = hit.RowIndex >= 0 ? hit.RowIndex : InvalidRowHandle;
            info.Column = hit.ColumnIndex >= 0 ? grid.Columns[hit.ColumnIndex].Tag as GridColumn : null;
            switch (hit.Type)
            {
                case DataGridViewHitTestType.Cell: info.HitTest = GridHitTest.RowCell; break;
                case DataGridViewHitTestType.ColumnHeader: info.HitTest = GridHitTest.Column; break;
                case DataGridViewHitTestType.RowHeader: info.HitTest = GridHitTest.RowIndicator; break;
                case DataGridViewHitTestType.None: info.HitTest = GridHitTest.EmptyRow; break;
                default: info.HitTest = GridHitTest.None; break;
            }
            return info;
        }

        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
        public new GridViewInfo GetViewInfo() => new GridViewInfo(this);
        internal override object ViewInfoCore() => GetViewInfo();
        /// <summary>Reads and writes row values, as the DevExpress data controller does.</summary>
        public GridDataController DataController => dataController ?? (dataController = new GridDataController(this));
        private GridDataController dataController;

        internal Rectangle CellBounds(int rowHandle, GridColumn column) => grid != null && column != null && map.TryGetValue(column, out var c) && IsValidRowHandle(rowHandle) ? grid.GetCellDisplayRectangle(c.Index, rowHandle, false) : Rectangle.Empty;
        internal Rectangle RowBounds(int rowHandle) => grid != null && IsValidRowHandle(rowHandle) ? grid.GetRowDisplayRectangle(rowHandle, false) : Rectangle.Empty;

        // ---- sorting ------------------------------------------------------------------------------

        internal override void ApplySort(GridColumn column)
        {
            if (grid == null || column == null) return;
            SortInfo.RemoveAll(s => s.Column == column);
            if (column.SortOrder != ColumnSortOrder.None) SortInfo.Insert(0, new GridColumnSortInfo(column, column.SortOrder));
            SortData(column, column.SortOrder);
        }

        /// <summary>Shows the rows ordered by the column (the data source itself is not reordered).</summary>
        private void SortData(GridColumn column, ColumnSortOrder order)
        {
            sortColumn = order == ColumnSortOrder.None ? null : column;
            sortOrder = order;
            RefreshData();
            foreach (DataGridViewColumn c in grid.Columns) c.HeaderCell.SortGlyphDirection = SortOrder.None;
            if (sortColumn != null && map.TryGetValue(column, out var col)) col.HeaderCell.SortGlyphDirection = order == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
            grid.Invalidate();
        }

        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !OptionsCustomization.AllowSort || e.ColumnIndex < 0) return;
            if (!(grid.Columns[e.ColumnIndex].Tag is GridColumn column) || column.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            column.SortOrder = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
        }

        // ---- DataGridView events -----------------------------------------------------------------

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!(grid.Columns[e.ColumnIndex].Tag is GridColumn column) || e.RowIndex >= RowCount) return;
            var value = GetRowCellValue(e.RowIndex, column);
            if (grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn && column.ColumnEdit is RepositoryItemCheckEdit check)
                value = Equals(value, check.ValueChecked) || (value is bool b && b) ? (object)true : Equals(value, check.ValueGrayed) && check.AllowGrayed ? (object)CheckState.Indeterminate : false;
            else if (grid.Columns[e.ColumnIndex] is DataGridViewImageColumn && value is byte[] bytes)
                try { using (var ms = new MemoryStream(bytes)) value = Image.FromStream(ms); } catch (Exception) { value = null; }
            e.Value = value;
        }

        private void Grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!(grid.Columns[e.ColumnIndex].Tag is GridColumn column)) return;
            var value = e.Value;
            if (column.ColumnEdit is RepositoryItemCheckEdit check && value is bool b) value = b ? check.ValueChecked : check.ValueUnchecked;
            if (CellValueChanging != null) CellValueChanging(this, new CellValueChangedEventArgs(e.RowIndex, column, value));
            if (ValidatingEditor != null)
            {
                var v = new BaseContainerValidateEditorEventArgs(value);
                ValidatingEditor(this, v);
                if (!v.Valid) { if (!string.IsNullOrEmpty(v.ErrorText)) grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = v.ErrorText; return; }
                grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = string.Empty;
                value = v.Value;
            }
            if (e.RowIndex >= RowCount) return;
            if (column.IsUnbound) CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, GetDataSourceRowIndex(e.RowIndex), GetRow(e.RowIndex), false, value));
            else SetFieldValue(GetRow(e.RowIndex), column.FieldName, value);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, column, value));
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e) { }

        private void Grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Check boxes and combos commit at once, as DevExpress cell editors do.
            if (grid.IsCurrentCellDirty && (grid.CurrentCell is DataGridViewCheckBoxCell || grid.CurrentCell is DataGridViewComboBoxCell)) grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= RowCount || !(grid.Columns[e.ColumnIndex].Tag is GridColumn column)) return;
            if (grid.Columns[e.ColumnIndex] is DataGridViewTextBoxColumn)
            {
                e.Value = DisplayText(e.RowIndex, column, e.Value);
                e.FormattingApplied = true;
            }
            var ap = new AppearanceObject();
            foreach (var rule in FormatRules.Where(r => r.Enabled && r.Rule != null))
            {
                var target = rule.ColumnApplyTo ?? rule.Column;
                if (!rule.ApplyToRow && target != column) continue;
                var value = rule.Column == null ? null : GetRowCellValue(e.RowIndex, rule.Column);
                if (rule.Rule.IsFit(value, f => GetRowCellValue(e.RowIndex, f))) ap.Assign(rule.Rule.Appearance);
            }
            RowStyle?.Invoke(this, new RowStyleEventArgs(e.RowIndex, ap));
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(e.RowIndex, column, ap, GetRowCellValue(e.RowIndex, column)));
            if (!ap.BackColor.IsEmpty) e.CellStyle.BackColor = ap.BackColor;
            if (!ap.ForeColor.IsEmpty) e.CellStyle.ForeColor = ap.ForeColor;
            if (ap.Font != null) e.CellStyle.Font = ap.Font;
            else if (ap.FontStyleDelta != FontStyle.Regular) e.CellStyle.Font = new Font(e.CellStyle.Font ?? grid.Font, (e.CellStyle.Font ?? grid.Font).Style | ap.FontStyleDelta);
        }

        /// <summary>The editor of one cell: the column's, unless CustomRowCellEdit handlers pick another (or none).</summary>
        public RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
        {
            var args = new CustomRowCellEditEventArgs(rowHandle, column, column?.ColumnEdit);
            CustomRowCellEdit?.Invoke(this, args);
            return args.RepositoryItem;
        }

        private bool CellHasNoEditor(int rowHandle, GridColumn column) => CustomRowCellEdit != null && column?.ColumnEdit != null && GetRowCellRepositoryItem(rowHandle, column) == null;

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A cell whose CustomRowCellEdit handler removed the editor shows no value (for example, no check box).
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.RowIndex < RowCount && grid.Columns[e.ColumnIndex].Tag is GridColumn gc && CellHasNoEditor(e.RowIndex, gc))
            {
                e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);
                e.Handled = true;
                return;
            }
            if (CustomDrawCell == null || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= RowCount) return;
            if (!(grid.Columns[e.ColumnIndex].Tag is GridColumn column)) return;
            var args = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, e.RowIndex, column, GetRowCellValue(e.RowIndex, column), Convert.ToString(e.FormattedValue), new AppearanceObject());
            CustomDrawCell(this, args);
            if (args.Handled) e.Handled = true;
        }

        private void Grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (CustomDrawRowIndicator == null || !grid.RowHeadersVisible) return;
            var bounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height);
            var args = new RowIndicatorCustomDrawEventArgs(e.Graphics, bounds, e.RowIndex);
            CustomDrawRowIndicator(this, args);
            if (!string.IsNullOrEmpty(args.Info.DisplayText))
                TextRenderer.DrawText(e.Graphics, args.Info.DisplayText, grid.Font, bounds, grid.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e) => FireFocusedRowChanged();

        private void FireFocusedRowChanged()
        {
            if (grid == null) return;
            var row = FocusedRowHandle;
            var column = FocusedColumn;
            if (row != lastFocusedRow)
            {
                var prev = lastFocusedRow;
                lastFocusedRow = row;
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, row));
            }
            if (column != lastFocusedColumn)
            {
                var prev = lastFocusedColumn;
                lastFocusedColumn = column;
                FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, column));
            }
        }

        private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var cancel = new CancelEventArgs();
            ShowingEditor?.Invoke(this, cancel);
            if (cancel.Cancel || (grid.Columns[e.ColumnIndex].Tag is GridColumn gc && CellHasNoEditor(e.RowIndex, gc))) e.Cancel = true;
        }

        private void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) { }

        private void Grid_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (ValidateRow == null || e.RowIndex < 0 || e.RowIndex >= RowCount) return;
            var args = new ValidateRowEventArgs(e.RowIndex, GetRow(e.RowIndex));
            ValidateRow(this, args);
            if (!args.Valid) { grid.Rows[e.RowIndex].ErrorText = args.ErrorText ?? string.Empty; e.Cancel = true; }
            else grid.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        private void Grid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            var args = new RowDeletingEventArgs(e.Row.Index, GetRow(e.Row.Index));
            RowDeleting?.Invoke(this, args);
            if (args.Cancel) { e.Cancel = true; return; }
            var list = DataList();
            var index = GetDataSourceRowIndex(e.Row.Index);
            if (list != null && index >= 0 && index < list.Count) { e.Cancel = true; list.RemoveAt(index); RefreshData(); }
        }

        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0) return;
            var me = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
            var column = e.ColumnIndex >= 0 ? grid.Columns[e.ColumnIndex].Tag as GridColumn : null;
            RowCellClick?.Invoke(this, new RowCellClickEventArgs(me, e.RowIndex, column, column == null ? null : GetRowCellValue(e.RowIndex, column)));
            RowClick?.Invoke(this, new RowClickEventArgs(me, e.RowIndex));
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(grid.Columns[e.ColumnIndex].Tag is GridColumn column)) return;
            if (column.ColumnEdit is RepositoryItemButtonEdit be && grid.Columns[e.ColumnIndex] is DataGridViewButtonColumn && be.Buttons.Count > 0)
            {
                FocusedRowHandle = e.RowIndex;
                be.RaiseButtonClick(grid, new ButtonPressedEventArgs(be.Buttons[0]));
            }
        }

        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || PopupMenuShowing == null) return;
            var hit = CalcHitInfo(e.Location);
            if (hit.InRow && !IsRowSelected(hit.RowHandle)) FocusedRowHandle = hit.RowHandle;
            var args = new PopupMenuShowingEventArgs(hit, e.Location);
            PopupMenuShowing(this, args);
            if (args.Allow && args.Menu != null && args.Menu.Items.Count > 0) args.Menu.ShowAt(grid, e.Location);
        }

        internal void RaiseCustomSummary(CustomSummaryEventArgs e) => CustomSummaryCalculate?.Invoke(this, e);

        // ---- layout persistence ------------------------------------------------------------------

        public override void SaveLayoutToStream(Stream stream)
        {
            // Writes only each column's Field, Name, Width and VisibleIndex in this stub's own XML
            // shape, and the restore reads back only width and visible index; DevExpress also
            // saves sorting, grouping and filters in its own layout format.
            var doc = new XElement("GridLayout", Columns.Select(c => new XElement("Column", new XAttribute("Field", c.FieldName ?? string.Empty), new XAttribute("Name", c.Name ?? string.Empty), new XAttribute("Width", c.Width), new XAttribute("VisibleIndex", c.VisibleIndex))));
            doc.Save(stream);
        }

        public override void RestoreLayoutFromStream(Stream stream)
        {
            var doc = XElement.Load(stream);
            rebuilding = true;
            try
            {
                foreach (var x in doc.Elements("Column"))
                {
                    var c = Columns.FirstOrDefault(col => (col.Name ?? string.Empty) == (string)x.Attribute("Name") && !string.IsNullOrEmpty(col.Name)) ?? Columns.ColumnByFieldName((string)x.Attribute("Field"));
                    if (c == null) continue;
                    c.Width = (int?)x.Attribute("Width") ?? c.Width;
                    c.VisibleIndex = (int?)x.Attribute("VisibleIndex") ?? c.VisibleIndex;
                }
            }
            finally { rebuilding = false; }
            Rebuild();
        }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class GridDataController
    {
        private readonly GridView view;
        internal GridDataController(GridView view) { this.view = view; }
        public int ListSourceRowCount => view.DataList()?.Count ?? 0;
        /// <summary>
        /// The index is used as a row handle, so with sorting or filtering active this returns the
        /// shown row at that position rather than the data-source row DevExpress returns.
        /// </summary>
        public object GetListSourceRow(int listSourceRowIndex) => view.GetRow(listSourceRowIndex);
        public object GetListSourceRowValue(int listSourceRowIndex, string fieldName) => view.GetRowCellValue(listSourceRowIndex, fieldName);
        public void SetRowValue(int rowHandle, string fieldName, object value) => view.SetRowCellValue(rowHandle, fieldName, value);
        public void RefreshData() => view.RefreshData();
        /// <summary>Whether IEnumerable properties of the rows (not only lists) give detail rows.</summary>
        public bool AllowIEnumerableDetails { get; set; }
    }

    public class GridCell
    {
        public GridCell(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, RowCell, Row, RowIndicator, Column, ColumnButton, EmptyRow, GroupPanel, Footer, RowDetail, MasterTabPageHeader }

    public class GridHitInfo
    {
        public Point HitPoint { get; internal set; }
        public int RowHandle { get; internal set; } = GridView.InvalidRowHandle;
        public DevExpress.XtraGrid.Columns.GridColumn Column { get; internal set; }
        public GridHitTest HitTest { get; internal set; }
        public bool InRow => HitTest == GridHitTest.RowCell || HitTest == GridHitTest.Row || HitTest == GridHitTest.RowIndicator;
        public bool InRowCell => HitTest == GridHitTest.RowCell;
        public bool InColumn => HitTest == GridHitTest.Column;
        public bool InColumnPanel => HitTest == GridHitTest.Column;
        public bool InDataRow => InRow && RowHandle >= 0;
        public bool InGroupPanel => false;
        public bool IsValid => HitTest != GridHitTest.None;
        public DevExpress.XtraGrid.Views.Base.BaseView View { get; internal set; }
    }

    /// <summary>Geometry of the shown rows and cells.</summary>
    public class GridViewInfo
    {
        private readonly GridView view;
        internal GridViewInfo(GridView view) { this.view = view; }
        public GridCellInfo GetGridCellInfo(int rowHandle, DevExpress.XtraGrid.Columns.GridColumn column) => new GridCellInfo(view.CellBounds(rowHandle, column), rowHandle, column);
        public GridCellInfo GetGridCellInfo(GridHitInfo hit) => GetGridCellInfo(hit.RowHandle, hit.Column);
        public GridRowInfo GetGridRowInfo(int rowHandle) => new GridRowInfo(view.RowBounds(rowHandle), rowHandle);
        public List<GridRowInfo> RowsInfo
        {
            get
            {
                var rows = new List<GridRowInfo>();
                for (int i = 0; i < view.RowCount; i++) { var b = view.RowBounds(i); if (!b.IsEmpty) rows.Add(new GridRowInfo(b, i)); }
                return rows;
            }
        }
        public Rectangle ViewRects => view.GridControl?.ClientRectangle ?? Rectangle.Empty;
    }

    public class GridCellInfo
    {
        internal GridCellInfo(Rectangle bounds, int rowHandle, DevExpress.XtraGrid.Columns.GridColumn column) { Bounds = bounds; CellValueRect = bounds; RowHandle = rowHandle; Column = column; }
        public Rectangle Bounds { get; }
        public Rectangle CellValueRect { get; }
        public int RowHandle { get; }
        public DevExpress.XtraGrid.Columns.GridColumn Column { get; }
    }

    public class GridRowInfo
    {
        internal GridRowInfo(Rectangle bounds, int rowHandle) { Bounds = bounds; RowHandle = rowHandle; }
        public Rectangle Bounds { get; }
        public Rectangle DataBounds => Bounds;
        public int RowHandle { get; }
    }
}
