// Stand-in for the DevExpress WinForms library (DevExpress.XtraPivotGrid), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }

    /// <summary>A field of the pivot: which source field it reads and in which area it sits.</summary>
    public class PivotGridField : Component
    {
        public PivotGridField() { }
        public PivotGridField(string fieldName, PivotArea area) { FieldName = fieldName; Area = area; }
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public PivotArea Area { get; set; }
        public int AreaIndex { get; set; }
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 100;
        public DevExpress.Utils.FormatInfo CellFormat { get; } = new DevExpress.Utils.FormatInfo();
        public DevExpress.Utils.FormatInfo ValueFormat { get; } = new DevExpress.Utils.FormatInfo();
        public override string ToString() => Caption ?? FieldName;
    }

    public class PivotGridFieldCollection : List<PivotGridField>
    {
        public void AddRange(PivotGridField[] fields) => base.AddRange(fields);
        public PivotGridField this[string fieldName] => Find(f => f.FieldName == fieldName || f.Name == fieldName);
    }

    public class PivotCellValueEventArgs : EventArgs
    {
        private readonly IReadOnlyDictionary<PivotGridField, object> fieldValues;
        internal PivotCellValueEventArgs(PivotGridField dataField, object value, IReadOnlyDictionary<PivotGridField, object> fieldValues) { DataField = dataField; Value = value; this.fieldValues = fieldValues; }
        public PivotGridField DataField { get; }
        public object Value { get; set; }
        public object GetFieldValue(PivotGridField field) => field != null && fieldValues.TryGetValue(field, out var v) ? v : null;
    }

    /// <summary>
    /// A cross table: rows grouped by the row-area fields, columns by the column-area fields, and each data-area field
    /// summed per cell (CustomCellValue may change a cell's value). Shown in a read-only DataGridView.
    /// </summary>
    public class PivotGridControl : DataGridView, ISupportInitialize
    {
        private object dataSource;
        private int refreshLock;
        public PivotGridControl()
        {
            ReadOnly = true; AllowUserToAddRows = false; AllowUserToDeleteRows = false; RowHeadersVisible = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            BackgroundColor = System.Drawing.SystemColors.Window;
        }
        public PivotGridFieldCollection Fields { get; } = new PivotGridFieldCollection();
        public event EventHandler<PivotCellValueEventArgs> CustomCellValue;
        public new object DataSource { get => dataSource; set { dataSource = value; RefreshData(); } }
        /// <summary>Raised before and after the pivot table is rebuilt from the data.</summary>
        public event EventHandler BeginRefresh;
        public event EventHandler EndRefresh;
        public void BeginInit() => refreshLock++;
        public void EndInit() { if (refreshLock > 0) refreshLock--; RefreshData(); }

        private static IList SourceRows(object source) => source is IListSource ls ? ls.GetList() : source is DataTable t ? t.DefaultView : source as IList ?? (source as IEnumerable)?.Cast<object>().ToList();

        private static object Value(object row, string field)
        {
            if (row is DataRowView v) return v.Row.Table.Columns.Contains(field) ? v[field] : null;
            return TypeDescriptor.GetProperties(row).Find(field, true)?.GetValue(row);
        }

        public void RefreshData()
        {
            if (refreshLock > 0) return;
            BeginRefresh?.Invoke(this, EventArgs.Empty);
            try { RefreshCore(); }
            finally { EndRefresh?.Invoke(this, EventArgs.Empty); }
        }

        private void RefreshCore()
        {
            Columns.Clear();
            var rows = SourceRows(dataSource);
            if (rows == null) return;
            var rowFields = Fields.Where(f => f.Visible && f.Area == PivotArea.RowArea).OrderBy(f => f.AreaIndex).ToList();
            var colFields = Fields.Where(f => f.Visible && f.Area == PivotArea.ColumnArea).OrderBy(f => f.AreaIndex).ToList();
            var dataFields = Fields.Where(f => f.Visible && f.Area == PivotArea.DataArea).OrderBy(f => f.AreaIndex).ToList();
            string Key(object row, List<PivotGridField> fields) => string.Join(" | ", fields.Select(f => f.ValueFormat.GetDisplayText(Value(row, f.FieldName))));
            var items = rows.Cast<object>().ToList();
            var colKeys = items.Select(r => Key(r, colFields)).Distinct().OrderBy(k => k).ToList();
            var rowGroups = items.GroupBy(r => Key(r, rowFields)).OrderBy(g => g.Key).ToList();
            foreach (var f in rowFields) Columns.Add(f.FieldName ?? f.Name, f.ToString());
            foreach (var ck in colKeys) foreach (var df in dataFields) Columns.Add(ck + "|" + df.FieldName, (colFields.Count > 0 ? ck + " - " : string.Empty) + df);
            foreach (var g in rowGroups)
            {
                var cells = new List<object>();
                var first = g.First();
                foreach (var f in rowFields) cells.Add(f.ValueFormat.GetDisplayText(Value(first, f.FieldName)));
                foreach (var ck in colKeys)
                    foreach (var df in dataFields)
                    {
                        var inCell = g.Where(r => Key(r, colFields) == ck).ToList();
                        object sum = null;
                        foreach (var r in inCell)
                        {
                            var v = Value(r, df.FieldName);
                            if (v == null || v is DBNull) continue;
                            try { sum = (sum == null ? 0m : (decimal)sum) + Convert.ToDecimal(v); } catch (Exception) { sum = v; }
                        }
                        var values = new Dictionary<PivotGridField, object>();
                        foreach (var f in rowFields) values[f] = Value(first, f.FieldName);
                        if (inCell.Count > 0) foreach (var f in colFields) values[f] = Value(inCell[0], f.FieldName);
                        var e = new PivotCellValueEventArgs(df, sum, values);
                        CustomCellValue?.Invoke(this, e);
                        cells.Add(df.CellFormat.IsEmpty ? e.Value : df.CellFormat.GetDisplayText(e.Value));
                    }
                Rows.Add(cells.ToArray());
            }
        }
    }
}
