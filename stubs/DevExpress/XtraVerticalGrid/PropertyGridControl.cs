// Stand-in for the DevExpress WinForms library (DevExpress.XtraVerticalGrid), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class RowProperties
    {
        internal event EventHandler Changed;
        private string caption, fieldName;
        private RepositoryItem rowEdit;
        public string Caption { get => caption; set { caption = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public string FieldName { get => fieldName; set { fieldName = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public RepositoryItem RowEdit { get => rowEdit; set { rowEdit = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool ReadOnly { get; set; }
        public object Value { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();
    }

    public class BaseRow : Component
    {
        public BaseRow() { ChildRows = new VGridRows(null); }
        public string Name { get; set; }
        public RowProperties Properties { get; set; } = new RowProperties();
        public VGridRows ChildRows { get; }
        public bool IsChildRowsLoaded { get; set; }
        public bool Visible { get; set; } = true;
        public bool Expanded { get; set; } = true;
        public object Tag { get; set; }
        public int Height { get; set; } = -1;
    }

    public class EditorRow : BaseRow { }
    public class CategoryRow : BaseRow { }
    public class PGridEditorRow : EditorRow { }
    public class PGridTextEditorRow : PGridEditorRow { }
    public class PGridOfficeCategoryRow : CategoryRow { }

    public class VGridRows : List<BaseRow>
    {
        private readonly PropertyGridControl owner;
        internal VGridRows(PropertyGridControl owner) { this.owner = owner; }
        public void AddRange(BaseRow[] rows) { base.AddRange(rows); owner?.Rebuild(); }
        public new void Add(BaseRow row) { base.Add(row); owner?.Rebuild(); }
        public BaseRow this[string name] => Find(r => r.Name == name);
    }

    /// <summary>The editor used for values of a type when no row names one.</summary>
    public class DefaultEditor
    {
        public DefaultEditor(Type editingType, RepositoryItem editor) { EditingType = editingType; Editor = editor; }
        public Type EditingType { get; }
        public RepositoryItem Editor { get; }
    }

    public class DefaultEditorsCollection : List<DefaultEditor>
    {
        public void AddRange(DefaultEditor[] editors) => base.AddRange(editors);
    }
}

namespace DevExpress.XtraVerticalGrid
{
    public enum PropertyGridView { Classic, Office }

    /// <summary>
    /// ShowRootCategories and AllowReadOnlyRowAppearance are stored but never read by this stub,
    /// whereas DevExpress uses them to hide root category rows and to style read-only rows.
    /// </summary>
    public class VGridOptionsView { public DefaultBoolean AllowReadOnlyRowAppearance { get; set; } public bool ShowRootCategories { get; set; } = true; }

    /// <summary>
    /// A vertical grid of rows: category rows as headings, editor rows as a caption beside an editor made from RowEdit.
    /// With SelectedObject and AutoGenerateRows, a row is made for every browsable property of the object.
    /// </summary>
    public class PropertyGridControl : TableLayoutPanel, ISupportInitialize
    {
        private object selectedObject;
        private bool autoGenerateRows = true;
        private int initCount;
        private readonly Dictionary<BaseRow, Control> editors = new Dictionary<BaseRow, Control>();

        public PropertyGridControl()
        {
            Rows = new VGridRows(this);
            ColumnCount = 2;
            AutoScroll = true;
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));
            ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
            BackColor = SystemColors.Window;
        }

        public VGridRows Rows { get; }
        public DefaultEditorsCollection DefaultEditors { get; } = new DefaultEditorsCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        /// <summary>
        /// ActiveViewType is only stored, so the layout is the same for Classic and Office in this
        /// stub, whereas DevExpress draws the two views differently.
        /// </summary>
        public PropertyGridView ActiveViewType { get; set; }
        public VGridOptionsView OptionsView { get; } = new VGridOptionsView();
        public event EventHandler<CellValueChangedEventArgs> CellValueChanged;
        public bool AutoGenerateRows { get => autoGenerateRows; set { autoGenerateRows = value; Rebuild(); } }
        public object SelectedObject { get => selectedObject; set { selectedObject = value; Rebuild(); } }

        public void BeginInit() => initCount++;
        public void EndInit() { if (initCount > 0) initCount--; Rebuild(); }
        public void RetrieveFields() => Rebuild();
        public void UpdateRows() => Rebuild();

        public object GetCellValue(BaseRow row, int recordIndex = 0) => editors.TryGetValue(row, out var c) ? (c is DevExpress.XtraEditors.BaseEdit be ? be.EditValue : c is DevExpress.XtraEditors.CheckEdit ce ? ce.EditValue : c.Text) : row.Properties.Value;

        internal void Rebuild()
        {
            if (initCount > 0) return;
            SuspendLayout();
            foreach (Control c in Controls.Cast<Control>().ToList()) c.Dispose();
            Controls.Clear();
            RowStyles.Clear();
            editors.Clear();
            RowCount = 0;
            var rows = Rows.ToList();
            if (rows.Count == 0 && autoGenerateRows && selectedObject != null)
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(selectedObject))
                    if (p.IsBrowsable) rows.Add(new PGridEditorRow { Name = p.Name, Properties = { Caption = p.DisplayName, FieldName = p.Name, ReadOnly = p.IsReadOnly } });
            foreach (var row in rows) AddRow(row, 0);
            ResumeLayout(true);
        }

        private void AddRow(BaseRow row, int level)
        {
            if (!row.Visible) return;
            var index = RowCount++;
            // Every row is auto-sized, so BaseRow.Height is never read in this stub, whereas in
            // DevExpress a set Height fixes the row's height.
            RowStyles.Add(new RowStyle(SizeType.AutoSize));
            if (row is CategoryRow)
            {
                var heading = new Label { Text = row.Properties.Caption ?? row.Name, Font = new Font(Font, FontStyle.Bold), AutoSize = true, Margin = new Padding(3 + level * 12, 6, 3, 3) };
                Controls.Add(heading, 0, index);
                SetColumnSpan(heading, 2);
            }
            else
            {
                Controls.Add(new Label { Text = row.Properties.Caption ?? row.Name, AutoSize = true, Margin = new Padding(3 + level * 12, 6, 3, 3) }, 0, index);
                var editor = CreateEditor(row);
                editor.Dock = DockStyle.Fill;
                editors[row] = editor;
                Controls.Add(editor, 1, index);
            }
            // Children are laid out whatever Expanded holds, so a collapsed row still shows them
            // in this stub, whereas the DevExpress grid hides the children of a collapsed row.
            foreach (var child in row.ChildRows) AddRow(child, level + 1);
        }

        private Control CreateEditor(BaseRow row)
        {
            var p = selectedObject == null || string.IsNullOrEmpty(row.Properties.FieldName) ? null : TypeDescriptor.GetProperties(selectedObject).Find(row.Properties.FieldName, false);
            var item = row.Properties.RowEdit ?? DefaultEditors.FirstOrDefault(d => p != null && d.EditingType == p.PropertyType)?.Editor;
            var editor = item?.CreateEditor() ?? new DevExpress.XtraEditors.TextEdit();
            if (editor is DevExpress.XtraEditors.BaseEdit hosted) hosted.InplaceType = DevExpress.XtraEditors.Controls.InplaceType.Grid;
            var value = p != null ? p.GetValue(selectedObject) : row.Properties.Value;
            if (editor is DevExpress.XtraEditors.BaseEdit be)
            {
                be.EditValue = value;
                be.ReadOnly = row.Properties.ReadOnly;
                be.EditValueChanged += (s, e) => Push(row, p, be.EditValue);
            }
            else if (editor is DevExpress.XtraEditors.CheckEdit ce)
            {
                // A CheckEdit here never gets the row's ReadOnly flag, so it stays editable in
                // this stub, whereas in DevExpress a read-only row blocks editing whatever its
                // editor is.
                ce.EditValue = value;
                ce.EditValueChanged += (s, e) => Push(row, p, ce.EditValue);
            }
            return editor;
        }

        private void Push(BaseRow row, PropertyDescriptor p, object value)
        {
            row.Properties.Value = value;
            if (p != null && !p.IsReadOnly)
            {
                try { p.SetValue(selectedObject, value == null || p.PropertyType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)); } catch (Exception) { }
            }
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(row, value));
        }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, object value) { Row = row; Value = value; }
        public BaseRow Row { get; }
        public object Value { get; }
    }

    public class VGridControl : PropertyGridControl { }
}
