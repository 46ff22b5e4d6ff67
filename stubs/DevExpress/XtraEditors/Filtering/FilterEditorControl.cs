// Stand-in for the DevExpress WinForms library (filter editor: DevExpress.XtraEditors.Filtering, DevExpress.DataAccess.UI), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Filtering
{
    public enum FilterColumnClauseClass { Generic, String, DateTime, Lookup, Blob }

    /// <summary>A field the filter editor offers: its caption, criteria name, type and value editor.</summary>
    public abstract class FilterColumn
    {
        public abstract string ColumnCaption { get; }
        public abstract string FieldName { get; }
        public abstract Type ColumnType { get; }
        public abstract RepositoryItem ColumnEditor { get; }
        public abstract FilterColumnClauseClass ClauseClass { get; }
        public override string ToString() => ColumnCaption;
    }

    public class UnboundFilterColumn : FilterColumn
    {
        private readonly string caption, fieldName;
        private readonly Type type;
        private readonly RepositoryItem editor;
        private readonly FilterColumnClauseClass clauseClass;
        public UnboundFilterColumn(string caption, string fieldName, Type columnType, RepositoryItem columnEditor, FilterColumnClauseClass clauseClass)
        { this.caption = caption; this.fieldName = fieldName; type = columnType; editor = columnEditor; this.clauseClass = clauseClass; }
        public override string ColumnCaption => caption;
        public override string FieldName => fieldName;
        public override Type ColumnType => type;
        public override RepositoryItem ColumnEditor => editor;
        public override FilterColumnClauseClass ClauseClass => clauseClass;
    }

    public class FilterColumnCollection : List<FilterColumn> { }
}

namespace DevExpress.DataAccess.UI
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Filtering;

    /// <summary>
    /// Builds a filter from rows of "column, operator, value" joined with And; FilterString is the criteria text
    /// (e.g. [Field] = 'x' And StartsWith([Other], 'a')).
    /// </summary>
    public class FilterEditorControl : UserControl
    {
        private readonly FlowLayoutPanel rows = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly Button add = new Button { Text = "Add condition", Dock = DockStyle.Top, AutoSize = true };
        private FilterColumnCollection columns = new FilterColumnCollection();
        private static readonly string[] Operators = { "=", "<>", ">", ">=", "<", "<=", "StartsWith", "Contains", "EndsWith" };

        public FilterEditorControl()
        {
            Controls.Add(rows);
            Controls.Add(add);
            add.Click += (s, e) => AddRow();
        }

        public event EventHandler FilterChanged;
        public FilterColumnCollection FilterColumns => columns;
        public void SetFilterColumnsCollection(FilterColumnCollection collection) { columns = collection ?? new FilterColumnCollection(); foreach (Control c in rows.Controls.Cast<Control>().ToList()) c.Dispose(); }

        private void AddRow()
        {
            if (columns.Count == 0) return;
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            var column = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 170 };
            column.Items.AddRange(columns.Cast<object>().ToArray());
            var op = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 90 };
            op.Items.AddRange(Operators);
            op.SelectedIndex = 0;
            Control value = new TextBox { Width = 160 };
            var remove = new Button { Text = "✕", Width = 24 };
            row.Controls.AddRange(new Control[] { column, op, value, remove });
            column.SelectedIndexChanged += (s, e) =>
            {
                var fc = (FilterColumn)column.SelectedItem;
                var editor = fc.ColumnEditor?.CreateEditor() ?? new TextBox();
                editor.Width = 160;
                row.Controls.Remove(value);
                value.Dispose();
                value = editor;
                row.Controls.Add(value);
                row.Controls.SetChildIndex(value, 2);
                HookChange(value);
                FilterChanged?.Invoke(this, EventArgs.Empty);
            };
            op.SelectedIndexChanged += (s, e) => FilterChanged?.Invoke(this, EventArgs.Empty);
            remove.Click += (s, e) => { row.Dispose(); FilterChanged?.Invoke(this, EventArgs.Empty); };
            HookChange(value);
            column.SelectedIndex = 0;
            rows.Controls.Add(row);
        }

        private void HookChange(Control editor)
        {
            if (editor is BaseEdit be) be.EditValueChanged += (s, e) => FilterChanged?.Invoke(this, EventArgs.Empty);
            else if (editor is CheckEdit ce) ce.CheckedChanged += (s, e) => FilterChanged?.Invoke(this, EventArgs.Empty);
            else editor.TextChanged += (s, e) => FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This property is read-only here. In DevExpress, FilterString can also be set, which
        /// rebuilds the conditions from the criteria text.
        /// </summary>
        public string FilterString
        {
            get
            {
                var parts = new List<string>();
                foreach (var row in rows.Controls.OfType<FlowLayoutPanel>())
                {
                    if (!(row.Controls[0] is ComboBox c) || !(c.SelectedItem is FilterColumn fc)) continue;
                    var op = (string)((ComboBox)row.Controls[1]).SelectedItem;
                    var editor = row.Controls[2];
                    var value = editor is BaseEdit be ? be.EditValue : editor is CheckEdit ce ? (object)ce.Checked : editor.Text;
                    var literal = Literal(value);
                    var fieldRef = "[" + fc.FieldName + "]";
                    parts.Add(char.IsLetter(op[0]) ? $"{op}({fieldRef}, {literal})" : $"{fieldRef} {op} {literal}");
                }
                // Rows are always joined with And here. The DevExpress filter editor also builds
                // Or groups and nested conditions.
                return string.Join(" And ", parts);
            }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "null";
                case bool b: return b ? "True" : "False";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case DateTime d: return "#" + d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "#";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
