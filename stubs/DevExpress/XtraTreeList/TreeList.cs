// Stand-in for the DevExpress WinForms library (DevExpress.XtraTreeList over a TreeView), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A tree list node: a TreeNode holding one value per column (or a data source record).</summary>
    public class TreeListNode : TreeNode
    {
        internal object[] Values = new object[0];
        internal object Record;
        public TreeListNode() { Nodes = new TreeListNodes(this); }
        internal TreeListNode(TreeList owner, int id) : this() { OwnerTree = owner; Id = id; }
        internal TreeList OwnerTree { get; set; }
        public int Id { get; internal set; }
        public new TreeListNodes Nodes { get; }
        public TreeList TreeList => OwnerTree;
        public TreeListNode ParentNode => Parent as TreeListNode;
        public TreeListNode RootNode { get { var n = this; while (n.ParentNode != null) n = n.ParentNode; return n; } }
        public bool HasChildren => base.Nodes.Count > 0;
        public bool Expanded { get => IsExpanded; set { if (value) Expand(); else Collapse(); } }
        /// <summary>
        /// Visible is only stored in this stub: a node set to false still shows in the tree, unlike
        /// DevExpress, which hides it.
        /// </summary>
        public bool Visible { get; set; } = true;
        public bool Selected { get => OwnerTree != null && OwnerTree.Selection.Contains(this); set { if (OwnerTree == null) return; if (value) OwnerTree.Selection.Add(this); else OwnerTree.Selection.Remove(this); } }
        public bool Focused => OwnerTree?.FocusedNode == this;
        /// <summary>
        /// An Indeterminate value is written and read back as Unchecked in this stub, unlike
        /// DevExpress, which keeps a third, indeterminate check state for the node.
        /// </summary>
        public CheckState CheckState { get => Checked ? CheckState.Checked : CheckState.Unchecked; set => Checked = value == CheckState.Checked; }
        public TreeListNode FirstNode => Nodes.FirstNode;
        public TreeListNode LastNode => Nodes.LastNode;

        public object GetValue(TreeListColumn column) => column == null ? null : GetValue(column.FieldName, column.AbsoluteIndex);
        public object GetValue(string fieldName) => GetValue(fieldName, OwnerTree?.Columns.ColumnByFieldName(fieldName)?.AbsoluteIndex ?? -1);
        public object GetValue(int columnIndex) => GetValue(OwnerTree != null && columnIndex >= 0 && columnIndex < OwnerTree.Columns.Count ? OwnerTree.Columns[columnIndex].FieldName : null, columnIndex);
        public object this[object columnOrField] { get => columnOrField is TreeListColumn c ? GetValue(c) : columnOrField is int i ? GetValue(i) : GetValue(Convert.ToString(columnOrField)); set => SetValue(columnOrField, value); }

        private object GetValue(string fieldName, int index)
        {
            if (Record != null && !string.IsNullOrEmpty(fieldName)) return TreeList.RecordValue(Record, fieldName);
            return index >= 0 && index < Values.Length ? Values[index] : null;
        }

        public void SetValue(object columnOrField, object value)
        {
            var column = columnOrField as TreeListColumn ?? (columnOrField is int i && OwnerTree != null && i < OwnerTree.Columns.Count ? OwnerTree.Columns[i] : OwnerTree?.Columns.ColumnByFieldName(Convert.ToString(columnOrField)));
            if (column == null) return;
            if (Record != null && !string.IsNullOrEmpty(column.FieldName)) TreeList.SetRecordValue(Record, column.FieldName, value);
            else
            {
                var index = column.AbsoluteIndex;
                if (index >= Values.Length) Array.Resize(ref Values, index + 1);
                Values[index] = value;
            }
            OwnerTree?.RefreshNode(this);
        }

        public string GetDisplayText(TreeListColumn column) => OwnerTree?.DisplayText(this, column) ?? Convert.ToString(GetValue(column));
        public string GetDisplayText(string fieldName) => GetDisplayText(OwnerTree?.Columns.ColumnByFieldName(fieldName));
        public string GetDisplayText(int columnIndex) => OwnerTree != null && columnIndex >= 0 && columnIndex < OwnerTree.Columns.Count ? GetDisplayText(OwnerTree.Columns[columnIndex]) : Convert.ToString(GetValue(columnIndex));
    }

    /// <summary>The auto-filter row's node (the stand-in tree has no filter row, so none is ever shown).</summary>
    public class TreeListAutoFilterNode : TreeListNode { }

    /// <summary>Child nodes of a node, or the root nodes of a tree list.</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>, IEnumerable
    {
        private readonly TreeNodeCollection inner;
        internal TreeListNodes(TreeListNode owner) { inner = ((TreeNode)owner).Nodes; }
        internal TreeListNodes(TreeView owner) { inner = owner.Nodes; }
        public int Count => inner.Count;
        public TreeListNode this[int index] => (TreeListNode)inner[index];
        public TreeListNode FirstNode => inner.Count > 0 ? (TreeListNode)inner[0] : null;
        public TreeListNode LastNode => inner.Count > 0 ? (TreeListNode)inner[inner.Count - 1] : null;
        internal void AddNode(TreeListNode node) => inner.Add(node);
        public void Remove(TreeListNode node) => inner.Remove(node);
        public void Clear() => inner.Clear();
        public int IndexOf(TreeListNode node) => inner.IndexOf(node);
        public bool Contains(TreeListNode node) => inner.Contains(node);
        public IEnumerator<TreeListNode> GetEnumerator() => inner.Cast<TreeListNode>().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations { internal static class OperationsNamespace { } }

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    public class TreeListColumn : Component
    {
        private bool visible = true;
        private int visibleIndex = -1;
        public string Name { get; set; }
        public string FieldName { get; set; } = string.Empty;
        public string Caption { get; set; }
        public int Width { get; set; } = 100;
        public int MinWidth { get; set; } = 20;
        public object Tag { get; set; }
        public bool Visible { get => visible; set { visible = value; if (!value) visibleIndex = -1; TreeList?.ColumnsChanged(); } }
        public int VisibleIndex { get => visible ? visibleIndex : -1; set { visibleIndex = value; visible = value >= 0; TreeList?.ColumnsChanged(); } }
        public int AbsoluteIndex => TreeList?.Columns.IndexOf(this) ?? -1;
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public RepositoryItem ColumnEdit { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }
        public TreeList TreeList { get; internal set; }
        public void BestFit() => TreeList?.BestFitColumn(this);
        public string GetCaption() => Caption ?? FieldName;
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>, IEnumerable
    {
        private readonly List<TreeListColumn> columns = new List<TreeListColumn>();
        private readonly TreeList owner;
        internal TreeListColumnCollection(TreeList owner) { this.owner = owner; }
        public int Count => columns.Count;
        public TreeListColumn this[int index] => columns[index];
        public TreeListColumn this[string fieldName] => ColumnByFieldName(fieldName) ?? ColumnByName(fieldName);
        public TreeListColumn ColumnByFieldName(string fieldName) => columns.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        public TreeListColumn ColumnByName(string name) => columns.FirstOrDefault(c => c.Name == name);
        public int IndexOf(TreeListColumn column) => columns.IndexOf(column);
        public TreeListColumn Add() { var c = new TreeListColumn(); Add(c); return c; }
        public void Add(TreeListColumn column) { if (column == null || columns.Contains(column)) return; columns.Add(column); column.TreeList = owner; if (column.VisibleIndex < 0 && column.Visible) column.VisibleIndex = columns.Count(x => x.Visible) - 1; owner.ColumnsChanged(); }
        public void AddRange(TreeListColumn[] range) { foreach (var c in range) if (!columns.Contains(c)) { columns.Add(c); c.TreeList = owner; } owner.ColumnsChanged(); }
        public TreeListColumn AddField(string fieldName) { var c = new TreeListColumn { FieldName = fieldName, Caption = fieldName }; Add(c); return c; }
        public TreeListColumn AddVisible(string fieldName) => AddField(fieldName);
        public void Remove(TreeListColumn column) { columns.Remove(column); owner.ColumnsChanged(); }
        public void Clear() { columns.Clear(); owner.ColumnsChanged(); }
        public IEnumerator<TreeListColumn> GetEnumerator() => columns.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
