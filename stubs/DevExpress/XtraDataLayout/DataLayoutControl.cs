// Stand-in for the DevExpress WinForms library (DevExpress.XtraDataLayout), written from the project's callers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;

namespace DevExpress.XtraDataLayout
{
    /// <summary>Before an editor is made for a field: handlers may choose the editor type (set Handled).</summary>
    public class FieldRetrievingEventArgs : EventArgs
    {
        public FieldRetrievingEventArgs(string fieldName, Type dataType) { FieldName = fieldName; DataType = dataType; }
        public string FieldName { get; }
        public Type DataType { get; }
        public Type EditorType { get; set; }
        public string PropertyName { get; set; } = "EditValue";
        public DataSourceUpdateMode DataSourceUpdateMode { get; set; } = DataSourceUpdateMode.OnPropertyChanged;
        public bool Visible { get; set; } = true;
        public bool Handled { get; set; }
    }
    public delegate void FieldRetrievingEventHandler(object sender, FieldRetrievingEventArgs e);

    /// <summary>Settings for RetrieveFields: how the made editors write back to the data source.</summary>
    public class RetrieveFieldsParameters
    {
        public DataSourceUpdateMode DataSourceUpdateMode { get; set; } = DataSourceUpdateMode.OnValidation;
    }

    /// <summary>After an editor was made and bound for a field.</summary>
    public class FieldRetrievedEventArgs : EventArgs
    {
        public FieldRetrievedEventArgs(string fieldName, Control control, LayoutControlItem item) { FieldName = fieldName; Control = control; Item = item; }
        public string FieldName { get; }
        public Control Control { get; }
        public LayoutControlItem Item { get; }
        /// <summary>The settings of the editor made for the field (null when the editor is not a DevExpress editor).</summary>
        public DevExpress.XtraEditors.Repository.RepositoryItem RepositoryItem => (Control as DevExpress.XtraEditors.BaseEdit)?.Properties;
    }
    public delegate void FieldRetrievedEventHandler(object sender, FieldRetrievedEventArgs e);

    /// <summary>A layout control that makes a captioned, bound editor for every public property of its data source item.</summary>
    public class DataLayoutControl : LayoutControl
    {
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        public event FieldRetrievingEventHandler FieldRetrieving;
        public event FieldRetrievedEventHandler FieldRetrieved;

        /// <summary>Rebuilds the items: one per browsable property; editors bound to DataSource through data bindings.</summary>
        public void RetrieveFields() => RetrieveFields(new RetrieveFieldsParameters { DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged });

        /// <summary>Rebuilds the items as RetrieveFields() does, the editors' bindings writing back as the parameters say.</summary>
        public void RetrieveFields(RetrieveFieldsParameters parameters)
        {
            var item = DataSource is BindingSource bs ? bs.Current ?? (bs.DataSource is Type t ? null : bs.List.Count > 0 ? bs.List[0] : null) : DataSource is IList l ? (l.Count > 0 ? l[0] : null) : DataSource;
            PropertyDescriptorCollection props = DataSource is BindingSource b2 ? b2.GetItemProperties(null) : item != null ? TypeDescriptor.GetProperties(item) : null;
            if (props == null) return;
            BeginUpdate();
            try
            {
                foreach (var old in Root.Items.ToList()) Remove(old, true);
                foreach (PropertyDescriptor p in props)
                {
                    if (!p.IsBrowsable) continue;
                    var retrieving = new FieldRetrievingEventArgs(p.Name, p.PropertyType) { DataSourceUpdateMode = parameters?.DataSourceUpdateMode ?? DataSourceUpdateMode.OnPropertyChanged };
                    FieldRetrieving?.Invoke(this, retrieving);
                    if (!retrieving.Visible) continue;
                    var editorType = retrieving.Handled && retrieving.EditorType != null ? retrieving.EditorType : DefaultEditorType(p.PropertyType);
                    var editor = (Control)Activator.CreateInstance(editorType);
                    editor.Name = p.Name;
                    try { editor.DataBindings.Add(retrieving.PropertyName, DataSource, p.Name, true, retrieving.DataSourceUpdateMode); } catch (ArgumentException) { }
                    if (p.IsReadOnly) { if (editor is BaseEdit be) be.ReadOnly = true; else editor.Enabled = false; }
                    var layoutItem = Root.AddItem(p.DisplayName, editor);
                    layoutItem.Name = "ItemFor" + p.Name;
                    FieldRetrieved?.Invoke(this, new FieldRetrievedEventArgs(p.Name, editor, layoutItem));
                }
            }
            finally { EndUpdate(); }
        }

        private static Type DefaultEditorType(Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(bool)) return typeof(CheckEdit);
            if (t == typeof(DateTime)) return typeof(DateEdit);
            if (t == typeof(int) || t == typeof(long) || t == typeof(decimal) || t == typeof(double) || t == typeof(float) || t == typeof(short)) return typeof(SpinEdit);
            if (t.IsEnum) return typeof(ComboBoxEdit);
            return typeof(TextEdit);
        }
    }
}
