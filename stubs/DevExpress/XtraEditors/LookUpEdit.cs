// Stand-in for the DevExpress WinForms library (LookUpEdit, CheckedComboBoxEdit), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Reads rows and member values out of any list data source (IList, IListSource such as DataTable, IEnumerable).</summary>
    internal static class DataSourceReader
    {
        public static IList<object> Rows(object dataSource)
        {
            if (dataSource == null) return new List<object>();
            if (dataSource is IListSource listSource) dataSource = listSource.GetList();
            if (dataSource is DataTable table) dataSource = table.DefaultView;
            if (dataSource is IEnumerable enumerable && !(dataSource is string)) return enumerable.Cast<object>().ToList();
            return new List<object>();
        }

        public static object Value(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            if (row is DataRowView view) return view.Row.Table.Columns.Contains(member) ? view[member] : null;
            if (row is DataRow dataRow) return dataRow.Table.Columns.Contains(member) ? dataRow[member] : null;
            if (row is IDictionary dictionary) return dictionary.Contains(member) ? dictionary[member] : null;
            var property = TypeDescriptor.GetProperties(row).Find(member, true);
            if (property != null) return property.GetValue(row);
            return row.GetType().GetField(member)?.GetValue(row);
        }

        public static bool ValueEquals(object a, object b)
        {
            if (Equals(a, b)) return true;
            if (a == null || b == null || a is DBNull || b is DBNull) return false;
            try { return a is IConvertible && b is IConvertible && Equals(Convert.ChangeType(b, a.GetType()), a); } catch (Exception) { return false; }
        }
    }

    public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
    {
        private object dataSource;
        private string displayMember = string.Empty, valueMember = string.Empty;
        public object DataSource { get => dataSource; set { dataSource = value; RefreshRows(); OnPropertiesChanged(); } }
        public string DisplayMember { get => displayMember; set { displayMember = value ?? string.Empty; OnPropertiesChanged(); } }
        public string ValueMember { get => valueMember; set { valueMember = value ?? string.Empty; OnPropertiesChanged(); } }
        public string KeyMember { get; set; }
        /// <summary>
        /// ShowFooter, ShowHeader, PopupWidth, BestFitMode, SearchMode and CaseSensitiveSearch are
        /// only stored in this stub and change nothing in the drop-down. In the library they set
        /// the popup's footer, column headers, width, column fitting and how typed text is
        /// searched.
        /// </summary>
        public bool ShowFooter { get; set; } = true;
        public bool ShowHeader { get; set; } = true;
        public int PopupWidth { get; set; }
        public BestFitMode BestFitMode { get; set; }
        public SearchMode SearchMode { get; set; }
        public bool CaseSensitiveSearch { get; set; }
        internal IList<object> RowsCache { get; private set; } = new List<object>();
        internal void RefreshRows() => RowsCache = DataSourceReader.Rows(dataSource);

        public object GetDataSourceRowByKeyValue(object keyValue) => RowsCache.FirstOrDefault(r => DataSourceReader.ValueEquals(DataSourceReader.Value(r, ValueMember), keyValue));
        public object GetDataSourceValue(string fieldName, int rowIndex) => rowIndex >= 0 && rowIndex < RowsCache.Count ? DataSourceReader.Value(RowsCache[rowIndex], fieldName) : null;
        public object GetDataSourceRowByDisplayValue(object displayValue) => RowsCache.FirstOrDefault(r => DataSourceReader.ValueEquals(DataSourceReader.Value(r, DisplayMember), displayValue));
        public object GetDisplayValueByKeyValue(object keyValue) { var row = GetDataSourceRowByKeyValue(keyValue); return row == null ? null : DataSourceReader.Value(row, DisplayMember); }
        public object GetKeyValueByDisplayText(string displayText) { var row = RowsCache.FirstOrDefault(r => Convert.ToString(DataSourceReader.Value(r, DisplayMember)) == displayText); return row == null ? null : DataSourceReader.Value(row, ValueMember); }
        public int GetIndexByKeyValue(object keyValue) { for (int i = 0; i < RowsCache.Count; i++) if (DataSourceReader.ValueEquals(DataSourceReader.Value(RowsCache[i], ValueMember), keyValue)) return i; return -1; }
        public void ForceInitialize() => RefreshRows();

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            if (editValue == null || editValue is DBNull) return base.GetDisplayText(format, editValue);
            if (RowsCache.Count == 0 && dataSource != null) RefreshRows();
            var row = GetDataSourceRowByKeyValue(editValue);
            return row == null ? base.GetDisplayText(format, editValue) : base.GetDisplayText(format, DataSourceReader.Value(row, DisplayMember));
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemLookUpEditBase l) { DisplayMember = l.DisplayMember; ValueMember = l.ValueMember; KeyMember = l.KeyMember; DataSource = l.DataSource; }
        }
    }

    public class LookUpCustomDrawRowArgs : EventArgs
    {
        private readonly RepositoryItemLookUpEdit item;
        private readonly object row;
        internal LookUpCustomDrawRowArgs(RepositoryItemLookUpEdit item, object row, System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds) { this.item = item; this.row = row; Graphics = graphics; Bounds = bounds; }
        public System.Drawing.Graphics Graphics { get; }
        public System.Drawing.Rectangle Bounds { get; }
        public object Row => row;
        public bool Handled { get; set; }
        /// <summary>The row's value of the given lookup column (by index among Columns, else the display member).</summary>
        public object GetCellValue(int columnIndex) => DataSourceReader.Value(row, columnIndex >= 0 && columnIndex < item.Columns.Count ? item.Columns[columnIndex].FieldName : item.DisplayMember);
    }
    public delegate void LookUpCustomDrawRowEventHandler(object sender, LookUpCustomDrawRowArgs e);

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        public event LookUpCustomDrawRowEventHandler CustomDrawRow;
        internal bool HasCustomDrawRow => CustomDrawRow != null;
        internal bool RaiseCustomDrawRow(object sender, object row, System.Drawing.Graphics g, System.Drawing.Rectangle bounds)
        {
            var e = new LookUpCustomDrawRowArgs(this, row, g, bounds);
            CustomDrawRow?.Invoke(sender, e);
            return e.Handled;
        }
        /// <summary>
        /// Columns only feed GetCellValue for CustomDrawRow handlers. The stub's drop-down is a
        /// single owner-drawn ComboBox list of display texts, whereas the library's popup shows one
        /// column per LookUpColumnInfo, with headers.
        /// </summary>
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public int DropDownRows { get; set; } = 7;
        /// <summary>
        /// ShowLines, AutoSearchColumnIndex, AcceptEditorTextAsNewValue and AllowFocusedRowChanged
        /// are only stored here and change no behavior. In the library they shape the popup's grid
        /// lines, incremental search and the handling of typed text.
        /// </summary>
        public bool ShowLines { get; set; } = true;
        public int AutoSearchColumnIndex { get; set; }
        public DefaultBoolean AcceptEditorTextAsNewValue { get; set; }
        public DefaultBoolean AllowFocusedRowChanged { get; set; }
        public override Control CreateEditor() { var e = new LookUpEdit(); e.Properties.Assign(this); return e; }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemLookUpEdit l && Columns.Count == 0) foreach (LookUpColumnInfo c in l.Columns) Columns.Add(c);
        }
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
    {
        private object dataSource;
        public RepositoryItemCheckedComboBoxEdit() { Items.CollectionChanged += (s, e) => OnPropertiesChanged(); TextEditStyle = TextEditStyles.DisableTextEditor; }
        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
        public object DataSource { get => dataSource; set { dataSource = value; RefreshDataSource(); } }
        public string DisplayMember { get; set; } = string.Empty;
        public string ValueMember { get; set; } = string.Empty;
        public char SeparatorChar { get; set; } = ',';
        public EditValueTypeCollection EditValueType { get; set; }
        /// <summary>
        /// SelectAllItemVisible, ShowButtons and AllowMultiSelect are only stored. The popup built
        /// in ShowPopup has no "(Select All)" entry and no OK/Cancel buttons, which the library's
        /// CheckedComboBoxEdit shows by default.
        /// </summary>
        public bool SelectAllItemVisible { get; set; } = true;
        public string SelectAllItemCaption { get; set; } = "(Select All)";
        public int DropDownRows { get; set; } = 7;
        public bool ShowButtons { get; set; } = true;
        public bool AllowMultiSelect { get; set; }
        public override Control CreateEditor() { var e = new CheckedComboBoxEdit(); e.Properties.Assign(this); return e; }

        /// <summary>Rebuilds the items from DataSource (value from ValueMember, text from DisplayMember), keeping checks by value.</summary>
        public void RefreshDataSource()
        {
            if (dataSource == null) return;
            var checkedValues = new HashSet<object>(Items.GetCheckedItems().Select(i => i.Value).Where(v => v != null));
            Items.Clear();
            foreach (var row in DataSourceReader.Rows(dataSource))
            {
                var value = DataSourceReader.Value(row, ValueMember);
                var text = string.IsNullOrEmpty(DisplayMember) ? null : Convert.ToString(DataSourceReader.Value(row, DisplayMember));
                Items.Add(new CheckedListBoxItem(value, text, checkedValues.Contains(value) ? CheckState.Checked : CheckState.Unchecked, true));
            }
            OnPropertiesChanged();
        }

        /// <summary>The checked values in the form of the edit value (separated text or list).</summary>
        public object GetCheckedItems()
        {
            var values = Items.GetCheckedItems().Select(i => i.Value).ToList();
            if (EditValueType == EditValueTypeCollection.List) return values;
            return string.Join(SeparatorChar + " ", values.Select(v => Convert.ToString(v)));
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            IEnumerable<object> values;
            if (editValue is string s) values = s.Split(new[] { SeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Select(x => (object)x.Trim());
            else if (editValue is IEnumerable e) values = e.Cast<object>();
            else return base.GetDisplayText(format, editValue);
            var texts = values.Select(v => { var item = Items.Cast<CheckedListBoxItem>().FirstOrDefault(i => DataSourceReader.ValueEquals(i.Value, v) || Convert.ToString(i.Value) == Convert.ToString(v)); return item?.ToString() ?? Convert.ToString(v); }).ToList();
            return texts.Count == 0 ? NullText : string.Join(SeparatorChar + " ", texts);
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A drop-down list of data source rows: shows DisplayMember, EditValue is the ValueMember of the chosen row.</summary>
    public class LookUpEditBase : ComboBoxHostEdit
    {
        protected LookUpEditBase(RepositoryItemLookUpEditBase properties) : base(properties) { }
        public new RepositoryItemLookUpEditBase Properties => (RepositoryItemLookUpEditBase)base.Properties;
        protected override int ItemCount => Properties.RowsCache.Count;
        protected override object ItemAt(int index) => DataSourceReader.Value(Properties.RowsCache[index], Properties.ValueMember);
        protected override int IndexOfValue(object value) => Properties.GetIndexByKeyValue(value);
        protected override int DropDownRowCount => Properties is RepositoryItemLookUpEdit l ? l.DropDownRows : 7;
        protected override string ItemText(object item) => Properties.GetDisplayText(item);

        protected override void OnPropertiesChanged()
        {
            if (ComboBox != null)
            {
                // The stub edits through a DropDownList ComboBox, so no text can be typed to
                // search or pick a row. The library's LookUpEdit lets the user type in its text
                // box by default.
                ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                if (ComboBox.Items.Count != ItemCount || (ItemCount > 0 && !Equals(ComboBox.Items[0], ItemAt(0) ?? string.Empty))) SyncItems();
            }
            base.OnPropertiesChanged();
            if (ComboBox != null) ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public object GetSelectedDataRow() => Properties.GetDataSourceRowByKeyValue(EditValue);
        public int ItemIndex { get => Properties.GetIndexByKeyValue(EditValue); set => EditValue = value >= 0 && value < ItemCount ? ItemAt(value) : null; }
        public object GetColumnValue(string fieldName) => DataSourceReader.Value(GetSelectedDataRow(), fieldName);
    }

    public class LookUpEdit : LookUpEditBase
    {
        public LookUpEdit() : this(new RepositoryItemLookUpEdit()) { }
        protected LookUpEdit(RepositoryItemLookUpEdit properties) : base(properties)
        {
            // Rows are drawn by CustomDrawRow handlers when there are any; otherwise as text.
            ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            ComboBox.DrawItem += (s, e) =>
            {
                if (e.Index < 0) return;
                e.DrawBackground();
                var row = Properties.RowsCache.Count > e.Index ? Properties.RowsCache[e.Index] : null;
                if (!(Properties.HasCustomDrawRow && Properties.RaiseCustomDrawRow(this, row, e.Graphics, e.Bounds)))
                    TextRenderer.DrawText(e.Graphics, ComboBox.GetItemText(ComboBox.Items[e.Index]), e.Font, e.Bounds, (e.State & DrawItemState.Selected) != 0 ? System.Drawing.SystemColors.HighlightText : e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                e.DrawFocusRectangle();
            };
        }
        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)base.Properties;
    }

    /// <summary>
    /// A text box whose drop-down is a checked list. EditValue holds the checked values: a list when EditValueType is
    /// List, otherwise the values joined by SeparatorChar.
    /// </summary>
    public class CheckedComboBoxEdit : PopupBaseEdit
    {
        private ToolStripDropDown dropDown;
        private CheckedListBox list;

        public CheckedComboBoxEdit() : base(new RepositoryItemCheckedComboBoxEdit())
        {
            if (TextBox != null) { TextBox.ReadOnly = true; TextBox.Click += (s, e) => { if (!IsPopupOpen) ShowPopup(); }; }
        }

        protected override bool AddDefaultButton => true;
        public new RepositoryItemCheckedComboBoxEdit Properties => (RepositoryItemCheckedComboBoxEdit)base.Properties;

        protected override object ParseFromText(string text) => EditValue;

        protected override void ShowValue(object value)
        {
            ApplyChecks(value);
            if (TextBox != null) TextBox.Text = Properties.GetDisplayText(value);
        }

        private void ApplyChecks(object value)
        {
            var values = new List<object>();
            if (value is string s) values.AddRange(s.Split(new[] { Properties.SeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Select(x => (object)x.Trim()));
            else if (value is IEnumerable e) values.AddRange(e.Cast<object>());
            foreach (CheckedListBoxItem item in Properties.Items)
                item.Checked = values.Any(v => DataSourceReader.ValueEquals(item.Value, v) || Convert.ToString(item.Value) == Convert.ToString(v));
        }

        /// <summary>Checks exactly the given values and makes them the edit value.</summary>
        public void SetEditValue(object value)
        {
            ApplyChecks(value);
            EditValue = Properties.GetCheckedItems();
        }

        public void CheckAll() { foreach (CheckedListBoxItem i in Properties.Items) i.Checked = true; EditValue = Properties.GetCheckedItems(); }
        public void UnCheckAll() { foreach (CheckedListBoxItem i in Properties.Items) i.Checked = false; EditValue = Properties.GetCheckedItems(); }

        public override bool IsPopupOpen => dropDown != null && dropDown.Visible;

        public override void ShowPopup()
        {
            if (Properties.ReadOnly || !OnQueryPopUp()) return;
            list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false };
            foreach (CheckedListBoxItem item in Properties.Items) list.Items.Add(item, item.CheckState);
            var rows = Math.Max(1, Math.Min(Properties.Items.Count, Properties.DropDownRows));
            list.Size = new System.Drawing.Size(Math.Max(Width, 120), rows * list.ItemHeight + 6);
            // Each check is pushed to EditValue as soon as it changes. The library's
            // CheckedComboBoxEdit instead commits the checks when its popup closes.
            list.ItemCheck += (s, e) => BeginInvoke(new Action(() =>
            {
                for (int i = 0; i < list.Items.Count; i++) ((CheckedListBoxItem)list.Items[i]).CheckState = list.GetItemCheckState(i);
                UserChanged(Properties.GetCheckedItems());
            }));
            dropDown = new ToolStripDropDown { AutoClose = true, Padding = Padding.Empty };
            dropDown.Items.Add(new ToolStripControlHost(list) { Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false, Size = list.Size });
            dropDown.Closed += (s, e) => { OnPopupClosed(PopupCloseMode.Normal); dropDown.Dispose(); dropDown = null; };
            dropDown.Show(this, new System.Drawing.Point(0, Height));
            OnPopupShown();
        }

        public override void ClosePopup() => dropDown?.Close();
    }
}
