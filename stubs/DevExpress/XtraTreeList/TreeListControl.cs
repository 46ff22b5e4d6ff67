// Stand-in for the DevExpress WinForms library (DevExpress.XtraTreeList.TreeList control over a TreeView), written from the project's callers.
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

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Imitates the DevExpress tree list on a WinForms TreeView: each node holds column values or a
    /// bound record, its text is the first visible column's display text, OnDrawNode paints the
    /// other visible columns beside it, and most option classes only store values.
    /// </summary>
    public enum TreeListEditingMode { Default, Inplace, EditForm }
    public enum DrawFocusRectStyle { None, RowFocus, CellFocus, RowFullFocus }
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }
    public enum EditFormBindingMode { Default, Cached, Direct }
    public enum EditFormResult { Update, Cancel }
    public enum HitInfoType { None, Cell, Button, RowIndicator, Column, Empty, StateImage, SelectImage }

    public class NodeEventArgs : EventArgs { public NodeEventArgs(TreeListNode node) { Node = node; } public TreeListNode Node { get; } }
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs { public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; } public TreeListNode OldNode { get; } }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class BeforeFocusNodeEventArgs : NodeEventArgs { public BeforeFocusNodeEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; } public TreeListNode OldNode { get; } public bool CanFocus { get; set; } = true; }
    public delegate void BeforeFocusNodeEventHandler(object sender, BeforeFocusNodeEventArgs e);

    public class BeforeDragNodeEventArgs : NodeEventArgs { public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { } public bool CanDrag { get; set; } = true; }
    public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);
    public class AfterDropNodeEventArgs : NodeEventArgs { public AfterDropNodeEventArgs(TreeListNode node, TreeListNode destination) : base(node) { DestinationNode = destination; } public TreeListNode DestinationNode { get; } }
    public delegate void AfterDropNodeEventHandler(object sender, AfterDropNodeEventArgs e);

    public class GetStateImageEventArgs : NodeEventArgs { public GetStateImageEventArgs(TreeListNode node) : base(node) { } public int NodeImageIndex { get; set; } = -1; }
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);
    public class GetSelectImageEventArgs : GetStateImageEventArgs { public GetSelectImageEventArgs(TreeListNode node, bool focused) : base(node) { FocusedNode = focused; } public bool FocusedNode { get; } }
    public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs { public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; } public TreeListColumn Column { get; } public AppearanceObject Appearance { get; } }
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public class GetNodeDisplayValueEventArgs : NodeEventArgs { public GetNodeDisplayValueEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; } public TreeListColumn Column { get; } public object Value { get; set; } }
    public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);

    public class CellValueChangedEventArgs : NodeEventArgs { public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; } public TreeListColumn Column { get; } public object Value { get; } }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class EditFormPreparedEventArgs : EventArgs
    {
        public EditFormPreparedEventArgs(TreeListNode node, BindableControlsCollection controls, Form form) { Node = node; BindableControls = controls; Panel = form; }
        /// <summary>The node the edit form edits.</summary>
        public TreeListNode Node { get; }
        public BindableControlsCollection BindableControls { get; }
        public Control Panel { get; }
    }

    /// <summary>The editors of an edit form by column; also reachable by the column's field name.</summary>
    public class BindableControlsCollection : Dictionary<TreeListColumn, Control>
    {
        public Control this[string fieldName] { get { foreach (var pair in this) if (pair.Key.FieldName == fieldName) return pair.Value; return null; } }
    }
    public delegate void EditFormPreparedEventHandler(object sender, EditFormPreparedEventArgs e);
    public class EditFormHiddenEventArgs : EventArgs { public EditFormHiddenEventArgs(EditFormResult result, BindableControlsCollection controls) { Result = result; BindableControls = controls; } public EditFormResult Result { get; } public BindableControlsCollection BindableControls { get; } }
    public delegate void EditFormHiddenEventHandler(object sender, EditFormHiddenEventArgs e);

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        public HitInfoType HitInfoType { get; internal set; }
        public Point MousePoint { get; internal set; }
        public bool InRow => Node != null;
        public bool InRowCell => Node != null && HitInfoType == HitInfoType.Cell;
    }

    /// <summary>
    /// Most of these flags are only stored here, because this stub draws no column headers, row
    /// indicator, grid lines, focused frame, even or odd row colors, auto-filter row or filter
    /// panel; in DevExpress these options show or hide those parts. ShowButtons, ShowRoot,
    /// ShowTreeLines and ShowCheckBoxes do take effect, since they map onto the TreeView's own
    /// properties.
    /// </summary>
    public class TreeListOptionsView
    {
        private readonly TreeList owner;
        internal TreeListOptionsView(TreeList owner) { this.owner = owner; }
        public bool AutoWidth { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowCaption { get; set; }
        public bool ShowColumns { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowButtons { get => owner.ShowPlusMinus; set => owner.ShowPlusMinus = value; }
        public bool ShowRoot { get => owner.ShowRootLines; set => owner.ShowRootLines = value; }
        public DefaultBoolean ShowTreeLines { get => owner.ShowLines ? DefaultBoolean.True : DefaultBoolean.False; set => owner.ShowLines = value != DefaultBoolean.False; }
        public bool ShowFocusedFrame { get; set; } = true;
        public bool ShowCheckBoxes { get => owner.CheckBoxes; set => owner.CheckBoxes = value; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
    }

    /// <summary>
    /// Only AutoPopulateColumns and AllowExpandOnDblClick are read by this stub. Editable,
    /// ReadOnly, EditingMode and ImmediateEditor change nothing because there is no in-place cell
    /// editing, and EnableFiltering changes nothing because there is no filtering. In DevExpress
    /// these options control cell editing and filtering.
    /// </summary>
    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowExpandOnDblClick { get; set; } = true;
        public bool AutoChangeParent { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool PopulateServiceColumns { get; set; }
        public bool AllowRecursiveNodeChecking { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool ImmediateEditor { get; set; } = true;
        public bool AllowIndeterminateCheckState { get; set; }
        public bool KeepSelectedOnClick { get; set; } = true;
        public TreeListEditingMode EditingMode { get; set; }
        public bool ResizeNodes { get; set; } = true;
        public bool SmartMouseHover { get; set; } = true;
        public bool AutoNodeHeight { get; set; } = true;
        public bool CloseEditorOnLostFocus { get; set; } = true;
    }

    public class TreeListOptionsCustomization
    {
        public bool AllowBandMoving { get; set; } = true;
        public bool AllowBandResizing { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool ShowBandsInCustomizationForm { get; set; } = true;
    }

    public class TreeListOptionsMenu { public bool EnableColumnMenu { get; set; } = true; public bool EnableFooterMenu { get; set; } = true; public bool ShowAutoFilterRowItem { get; set; } = true; public bool EnableNodeMenu { get; set; } = true; public bool ShowExpandCollapseItems { get; set; } = true; }
    public class TreeListOptionsLayout { public bool RemoveOldColumns { get; set; } public bool AddNewColumns { get; set; } = true; public bool StoreAppearance { get; set; } }
    public class TreeListOptionsFilter { public bool AllowMRUFilterList { get; set; } = true; public bool AllowFilterEditor { get; set; } = true; public bool ShowAllValuesInFilterPopup { get; set; } public FilterMode FilterMode { get; set; } public bool AllowColumnMRUFilterList { get; set; } = true; }
    public enum FilterMode { Default, Standard, Smart, Extended, ParentBranch, EntireBranch, Matches }
    public class TreeListOptionsSelection { public bool SelectNodesOnRightClick { get; set; } public bool MultiSelect { get; set; } public bool EnableAppearanceFocusedCell { get; set; } = true; public bool EnableAppearanceFocusedRow { get; set; } = true; public bool InvertSelection { get; set; } public bool UseIndicatorForSelection { get; set; } public TreeListMultiSelectMode MultiSelectMode { get; set; } }
    public enum TreeListMultiSelectMode { RowSelect, CellSelect }
    public class TreeListOptionsNavigation { public bool UseBandsAdvVertNavigation { get; set; } public bool UseBandsAdvHorzNavigation { get; set; } public bool AutoMoveRowFocus { get; set; } = true; public bool EnterMovesNextColumn { get; set; } public bool UseTabKey { get; set; } }
    public class TreeListOptionsEditForm { public EditFormBindingMode BindingMode { get; set; } public int EditFormColumnCount { get; set; } = 3; public DefaultBoolean ShowOnDoubleClick { get; set; } public DefaultBoolean ShowOnEnterKey { get; set; } public DefaultBoolean ShowOnF2Key { get; set; } }
    public class TreeListOptionsDragAndDrop { public DragNodesMode DragNodesMode { get; set; } public bool AcceptOuterNodes { get; set; } public DefaultBoolean CanCloneNodesOnDrop { get; set; } }
    public enum DragNodesMode { None, Single, Multiple }
    public enum LineStyle { None, Percent50, Dark, Light, Solid, Large, Wide }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
    }

    /// <summary>The selected nodes of a tree list (the focused node when single-select).</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>, IEnumerable
    {
        private readonly List<TreeListNode> nodes = new List<TreeListNode>();
        private readonly TreeList owner;
        internal TreeListMultiSelection(TreeList owner) { this.owner = owner; }
        public int Count => nodes.Count;
        public TreeListNode this[int index] => nodes[index];
        public bool Contains(TreeListNode node) => nodes.Contains(node);
        public void Add(TreeListNode node) { if (node != null && !nodes.Contains(node)) { if (!owner.OptionsSelection.MultiSelect) nodes.Clear(); nodes.Add(node); owner.SelectionChangedInternal(); } }
        public void Add(IEnumerable<TreeListNode> range) { foreach (var n in range) Add(n); }
        public void Remove(TreeListNode node) { if (nodes.Remove(node)) owner.SelectionChangedInternal(); }
        public void Clear() { if (nodes.Count == 0) return; nodes.Clear(); owner.SelectionChangedInternal(); }
        public void Set(TreeListNode node) { nodes.Clear(); if (node != null) nodes.Add(node); owner.SelectionChangedInternal(); }
        public TreeListNode[] ToArray() => nodes.ToArray();
        internal void Prune() => nodes.RemoveAll(n => n.TreeView == null);
        public IEnumerator<TreeListNode> GetEnumerator() => nodes.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A tree of nodes with column values, over a TreeView. Nodes come from AppendNode (values per column) or from a
    /// DataSource with KeyFieldName/ParentFieldName. Each row draws its visible columns side by side.
    /// </summary>
    public class TreeList : TreeView, ISupportInitialize
    {
        private int nextId;
        private int updateCount;
        private object dataSource;
        private TreeListNode lastFocused;
        private bool settingFocus;
        private object stateImageList;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this);
            Selection = new TreeListMultiSelection(this);
            OptionsView = new TreeListOptionsView(this);
            HideSelection = false;
            FullRowSelect = true;
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        public TreeListColumnCollection Columns { get; }
        public new TreeListNodes Nodes { get; }
        public TreeListMultiSelection Selection { get; }
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsLayout OptionsLayout { get; } = new TreeListOptionsLayout();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();
        public TreeListOptionsEditForm OptionsEditForm { get; } = new TreeListOptionsEditForm();
        public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRuleCollection FormatRules { get; } = new DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRuleCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public object RootValue { get; set; }
        public string Caption { get; set; }
        public LineStyle TreeLineStyle { get => treeLineStyle; set { treeLineStyle = value; ShowLines = value != LineStyle.None; } }
        private LineStyle treeLineStyle = LineStyle.Percent50;
        public int TreeLevelWidth { get => Indent; set => Indent = Math.Max(1, value); }
        public int HorzScrollStep { get; set; }
        public int FixedLineWidth { get; set; }
        public bool IsLoading => updateCount > 0;
        public int AllNodesCount => AllNodes().Count();
        /// <summary>All nodes of the tree (every level), parents before their children.</summary>
        public List<TreeListNode> GetNodeList() => AllNodes().ToList();
        public object SelectImageList { get; set; }
        /// <summary>Geometry of the shown nodes.</summary>
        public TreeListViewInfo ViewInfo => new TreeListViewInfo(this);

        public object StateImageList
        {
            get => stateImageList;
            set { stateImageList = value; ImageList = value as ImageList ?? (value is ImageCollection ic ? (ImageList)ic : null); }
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event BeforeFocusNodeEventHandler BeforeFocusNode;
        public event GetStateImageEventHandler GetStateImage;
        /// <summary>
        /// GetSelectImage is never raised by this stub, and SelectImageList is stored but not
        /// drawn, whereas DevExpress raises this event to choose each node's select image.
        /// </summary>
        public event GetSelectImageEventHandler GetSelectImage;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;
        /// <summary>
        /// No method of this class raises CellValueChanged or NodeChanged, so handlers never run.
        /// Values written through the edit form change nodes silently. DevExpress raises
        /// CellValueChanged after a cell's value is edited.
        /// </summary>
        public event CellValueChangedEventHandler CellValueChanged;
        public event EventHandler SelectionChanged;
        public event NodeEventHandler NodeChanged;
        public event EditFormPreparedEventHandler EditFormPrepared;
        /// <summary>Raised after a node has become the focused node.</summary>
        public event NodeEventHandler AfterFocusNode;
        /// <summary>The narrowest the tree may be made.</summary>
        public int MinWidth { get => MinimumSize.Width; set => MinimumSize = new Size(value, MinimumSize.Height); }
        public event EditFormHiddenEventHandler EditFormHidden;
        public event NodeEventHandler AfterCheckNode;
        public event BeforeDragNodeEventHandler BeforeDragNode;
        public event AfterDropNodeEventHandler AfterDropNode;

        /// <summary>With DragNodesMode set, a node dragged onto another becomes its child (or a root when dropped on empty space).</summary>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (OptionsDragAndDrop.DragNodesMode == DragNodesMode.None || !(e.Item is TreeListNode node)) return;
            var before = new BeforeDragNodeEventArgs(node);
            BeforeDragNode?.Invoke(this, before);
            if (!before.CanDrag) return;
            AllowDrop = true;
            DoDragDrop(node, DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (e.Data.GetDataPresent(typeof(TreeListNode)) && e.Data.GetData(typeof(TreeListNode)) is TreeListNode n && n.TreeView == this) e.Effect = DragDropEffects.Move;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (!(e.Data.GetData(typeof(TreeListNode)) is TreeListNode node) || node.TreeView != this) return;
            var target = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
            for (var p = target; p != null; p = p.ParentNode) if (p == node) return;
            node.Remove();
            if (target == null) base.Nodes.Add(node); else { ((TreeNode)target).Nodes.Add(node); target.Expand(); }
            SelectedNode = node;
            AfterDropNode?.Invoke(this, new AfterDropNodeEventArgs(node, target));
        }

        // ---- nodes --------------------------------------------------------------------------------

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);
        public TreeListNode AppendNode(object nodeData, int parentNodeId) => AppendNode(nodeData, FindNodeByID(parentNodeId), null);

        /// <summary>Adds a node holding nodeData (an array gives one value per column, a record is read by field names).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            var node = new TreeListNode(this, nextId++) { Tag = tag };
            if (nodeData is object[] values) node.Values = values;
            else if (nodeData is DataRow || nodeData is DataRowView || (nodeData != null && !(nodeData is string) && !nodeData.GetType().IsPrimitive)) node.Record = nodeData;
            else node.Values = new[] { nodeData };
            node.Text = NodeText(node);
            if (parentNode == null) base.Nodes.Add(node); else ((TreeNode)parentNode).Nodes.Add(node);
            ApplyNodeStyle(node);
            return node;
        }

        /// <summary>
        /// In bound mode this removes only the tree node and leaves its record in the DataSource,
        /// so the node comes back on the next rebuild. DevExpress also deletes the record from the
        /// data source.
        /// </summary>
        public void DeleteNode(TreeListNode node)
        {
            if (node == null) return;
            node.Remove();
            Selection.Prune();
            SelectionChangedInternal();
        }

        public void ClearNodes() { base.Nodes.Clear(); Selection.Clear(); }

        public IEnumerable<TreeListNode> AllNodes()
        {
            var stack = new Stack<TreeNode>(base.Nodes.Cast<TreeNode>().Reverse());
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                if (n is TreeListNode t) yield return t;
                foreach (TreeNode c in n.Nodes.Cast<TreeNode>().Reverse()) stack.Push(c);
            }
        }

        public TreeListNode FindNodeByID(int id) => AllNodes().FirstOrDefault(n => n.Id == id);
        public TreeListNode FindNodeByKeyID(object keyId) => AllNodes().FirstOrDefault(n => n.Record != null && Equals(Norm(RecordValue(n.Record, KeyFieldName)), Norm(keyId)));
        public TreeListNode FindNodeByFieldValue(string fieldName, object value) => AllNodes().FirstOrDefault(n => Equals(Norm(n.GetValue(fieldName)), Norm(value)));
        public TreeListNode FindNode(Predicate<TreeListNode> match) => AllNodes().FirstOrDefault(n => match(n));
        private static object Norm(object v) => v is IConvertible c && !(v is string) && !(v is DateTime) && !(v is bool) ? (object)Convert.ToDecimal(c) : v;

        public object GetDataRecordByNode(TreeListNode node) => node?.Record;
        public TreeListNode GetNodeByVisibleIndex(int index) { var visible = VisibleNodes().ToList(); return index >= 0 && index < visible.Count ? visible[index] : null; }
        public int GetVisibleIndexByNode(TreeListNode node) => VisibleNodes().ToList().IndexOf(node);
        private IEnumerable<TreeListNode> VisibleNodes() { for (var n = TopNode as TreeListNode; n != null; n = n.NextVisibleNode as TreeListNode) yield return n; }

        public TreeListNode FocusedNode
        {
            get => SelectedNode as TreeListNode;
            set => SetFocusedNode(value);
        }

        public void SetFocusedNode(TreeListNode node)
        {
            if (node == SelectedNode) return;
            SelectedNode = node;
        }

        public TreeListNode GetNodeAt(Point point) => GetNodeAt(point.X, point.Y);
        public new TreeListNode GetNodeAt(int x, int y) => base.GetNodeAt(0 + Math.Max(0, x), y) as TreeListNode ?? base.GetNodeAt(Indent * 2, y) as TreeListNode;

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            var info = new TreeListHitInfo { MousePoint = point };
            var hit = HitTest(point);
            info.Node = hit.Node as TreeListNode ?? GetNodeAt(point);
            info.Column = info.Node == null ? null : ColumnAt(info.Node, point.X);
            switch (hit.Location)
            {
                case TreeViewHitTestLocations.PlusMinus: info.HitInfoType = HitInfoType.Button; break;
                case TreeViewHitTestLocations.Image: case TreeViewHitTestLocations.StateImage: info.HitInfoType = HitInfoType.StateImage; break;
                case TreeViewHitTestLocations.None: info.HitInfoType = info.Node != null ? HitInfoType.Cell : HitInfoType.Empty; break;
                default: info.HitInfoType = info.Node != null ? HitInfoType.Cell : HitInfoType.None; break;
            }
            return info;
        }

        /// <summary>Widens or narrows one column to its widest shown text.</summary>
        internal void BestFitColumn(TreeListColumn c) { if (c == null) return; c.Width = Math.Max(c.MinWidth, AllNodes().Select(n => TextRenderer.MeasureText(DisplayText(n, c) ?? string.Empty, Font).Width + 8).Concat(new[] { TextRenderer.MeasureText(c.GetCaption() ?? string.Empty, Font).Width + 8 }).Max()); Invalidate(); }
        public void BestFitColumns() { foreach (var c in VisibleColumns()) c.Width = Math.Max(c.MinWidth, AllNodes().Select(n => TextRenderer.MeasureText(DisplayText(n, c) ?? string.Empty, Font).Width + 8).DefaultIfEmpty(c.Width).Max()); Invalidate(); }
        public new void BeginUpdate() { updateCount++; base.BeginUpdate(); }
        public new void EndUpdate() { if (updateCount > 0) updateCount--; base.EndUpdate(); if (updateCount == 0) Invalidate(); }
        public void BeginUnboundLoad() => BeginUpdate();
        public void EndUnboundLoad() => EndUpdate();
        public void BeginInit() => updateCount++;
        public void EndInit() { if (updateCount > 0) updateCount--; if (dataSource != null) BuildFromDataSource(); }
        public void ForceInitialize() { if (dataSource != null) BuildFromDataSource(); }
        public void RefreshNode(TreeListNode node) { if (node == null) return; node.Text = NodeText(node); ApplyNodeStyle(node); Invalidate(); }
        public void RefreshDataSource() => BuildFromDataSource();
        private Form editForm;

        /// <summary>Edits the focused node in a form: one editor per shown column (the column's ColumnEdit, else a text editor).
        /// EditFormPrepared is raised before the form shows; OK writes the values into the node, and EditFormHidden tells the result.</summary>
        public void ShowEditForm()
        {
            var node = FocusedNode;
            if (node == null || editForm != null) return;
            var controls = new BindableControlsCollection();
            using (var form = new DevExpress.XtraEditors.XtraForm { Text = "Edit", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                editForm = form;
                int y = 12;
                foreach (var column in VisibleColumns())
                {
                    var label = new Label { Text = column.GetCaption() + ":", Location = new Point(12, y + 3), AutoSize = true };
                    var editor = column.ColumnEdit?.CreateEditor() as DevExpress.XtraEditors.BaseEdit ?? new DevExpress.XtraEditors.TextEdit();
                    editor.Location = new Point(130, y);
                    editor.Width = 260;
                    editor.EditValue = node.GetValue(column);
                    editor.ReadOnly = column.OptionsColumn.ReadOnly || !column.OptionsColumn.AllowEdit;
                    form.Controls.Add(label);
                    form.Controls.Add(editor);
                    controls[column] = editor;
                    y += editor.Height + 8;
                }
                var ok = new DevExpress.XtraEditors.SimpleButton { Text = "Update", DialogResult = DialogResult.OK, Location = new Point(234, y + 8) };
                var cancel = new DevExpress.XtraEditors.SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(315, y + 8) };
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.ClientSize = new Size(404, ok.Bottom + 12);
                EditFormPrepared?.Invoke(this, new EditFormPreparedEventArgs(node, controls, form));
                var result = form.ShowDialog(FindForm()) == DialogResult.OK ? EditFormResult.Update : EditFormResult.Cancel;
                editForm = null;
                if (result == EditFormResult.Update)
                    foreach (var pair in controls) if (pair.Value is DevExpress.XtraEditors.BaseEdit edit && !edit.ReadOnly) node.SetValue(pair.Key, edit.EditValue);
                EditFormHidden?.Invoke(this, new EditFormHiddenEventArgs(result, controls));
                RefreshNode(node);
            }
        }

        /// <summary>Closes an open edit form without writing its values.</summary>
        public void CloseEditForm() { if (editForm != null) editForm.DialogResult = DialogResult.Cancel; }
        /// <summary>
        /// PostEditor, CloseEditor and ShowEditor have empty bodies in this stub. In DevExpress,
        /// ShowEditor opens the in-place editor of the focused cell, PostEditor saves the active
        /// editor's value, and CloseEditor closes that editor.
        /// </summary>
        public void PostEditor() { }
        public void CloseEditor() { }
        public void ShowEditor() { }
        public void MoveFirst() => FocusedNode = Nodes.FirstNode;
        public void MoveNext() => FocusedNode = FocusedNode?.NextVisibleNode as TreeListNode ?? FocusedNode;
        public void MovePrev() => FocusedNode = FocusedNode?.PrevVisibleNode as TreeListNode ?? FocusedNode;

        // ---- data source --------------------------------------------------------------------------

        public object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is IBindingList oldList) oldList.ListChanged -= List_ListChanged;
                dataSource = value;
                if (Rows(value) is IBindingList bl) bl.ListChanged += List_ListChanged;
                if (updateCount == 0) BuildFromDataSource();
            }
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e) => BuildFromDataSource();

        private static IList Rows(object source)
        {
            if (source is IListSource ls) return ls.GetList();
            if (source is DataTable t) return t.DefaultView;
            if (source is IList l) return l;
            if (source is IEnumerable e) return e.Cast<object>().ToList();
            return null;
        }

        /// <summary>Builds the nodes from the records: a record whose ParentFieldName value is a key of another record goes under it; others are roots.</summary>
        private void BuildFromDataSource()
        {
            var rows = Rows(dataSource);
            var expandedKeys = new HashSet<object>(AllNodes().Where(n => n.IsExpanded && n.Record != null).Select(n => Norm(RecordValue(n.Record, KeyFieldName))).Where(k => k != null));
            var focusedKey = FocusedNode?.Record == null ? null : Norm(RecordValue(FocusedNode.Record, KeyFieldName));
            base.BeginUpdate();
            try
            {
                base.Nodes.Clear();
                Selection.Clear();
                if (rows == null) return;
                if (OptionsBehavior.AutoPopulateColumns && Columns.Count == 0 && (rows.Count > 0 || rows is ITypedList)) PopulateColumns(rows);
                var byKey = new Dictionary<object, TreeListNode>();
                var created = new List<TreeListNode>();
                foreach (var row in rows.Cast<object>())
                {
                    var node = new TreeListNode(this, nextId++) { Record = row };
                    node.Text = NodeText(node);
                    var key = Norm(RecordValue(row, KeyFieldName));
                    if (key != null && !byKey.ContainsKey(key)) byKey[key] = node;
                    created.Add(node);
                }
                foreach (var node in created)
                {
                    var parentKey = Norm(RecordValue(node.Record, ParentFieldName));
                    var isRoot = parentKey == null || parentKey is DBNull || Equals(parentKey, Norm(RootValue)) || !byKey.TryGetValue(parentKey, out var parent) || parent == node;
                    if (isRoot) base.Nodes.Add(node);
                    else ((TreeNode)byKey[parentKey]).Nodes.Add(node);
                    ApplyNodeStyle(node);
                }
                foreach (var node in created)
                {
                    var key = Norm(RecordValue(node.Record, KeyFieldName));
                    if (key != null && expandedKeys.Contains(key)) node.Expand();
                    if (key != null && Equals(key, focusedKey)) SelectedNode = node;
                }
            }
            finally { base.EndUpdate(); }
        }

        private void PopulateColumns(IList rows)
        {
            var props = rows is ITypedList typed ? typed.GetItemProperties(null) : TypeDescriptor.GetProperties(rows[0]);
            foreach (PropertyDescriptor p in props)
                if (p.Name != KeyFieldName && p.Name != ParentFieldName && p.IsBrowsable) Columns.AddField(p.Name);
        }

        internal static object RecordValue(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field)) return null;
            if (row is DataRowView view) return view.Row.Table.Columns.Contains(field) ? view[field] : null;
            if (row is DataRow dr) return dr.Table.Columns.Contains(field) ? dr[field] : null;
            var p = TypeDescriptor.GetProperties(row).Find(field, true);
            return p?.GetValue(row) ?? row.GetType().GetField(field)?.GetValue(row);
        }

        internal static void SetRecordValue(object row, string field, object value)
        {
            if (row is DataRowView view) { view[field] = value ?? DBNull.Value; return; }
            if (row is DataRow dr) { dr[field] = value ?? DBNull.Value; return; }
            var p = TypeDescriptor.GetProperties(row).Find(field, true);
            if (p != null && !p.IsReadOnly) p.SetValue(row, value);
        }

        // ---- display ------------------------------------------------------------------------------

        internal void ColumnsChanged()
        {
            if (updateCount > 0) return;
            foreach (var n in AllNodes()) n.Text = NodeText(n);
            Invalidate();
        }

        private IEnumerable<TreeListColumn> VisibleColumns() => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex);

        internal string DisplayText(TreeListNode node, TreeListColumn column)
        {
            if (column == null) return Convert.ToString(node.Values.FirstOrDefault());
            var value = node.GetValue(column);
            if (GetNodeDisplayValue != null) { var e = new GetNodeDisplayValueEventArgs(node, column, value); GetNodeDisplayValue(this, e); value = e.Value; }
            if (column.ColumnEdit != null) return column.ColumnEdit.GetDisplayText(value);
            return column.Format.IsEmpty ? Convert.ToString(value) : column.Format.GetDisplayText(value);
        }

        private string NodeText(TreeListNode node)
        {
            var first = VisibleColumns().FirstOrDefault();
            return first == null ? Convert.ToString(node.Values.FirstOrDefault()) : DisplayText(node, first);
        }

        private void ApplyNodeStyle(TreeListNode node)
        {
            if (GetStateImage != null)
            {
                var e = new GetStateImageEventArgs(node);
                GetStateImage(this, e);
                node.ImageIndex = node.SelectedImageIndex = e.NodeImageIndex;
            }
            var first = VisibleColumns().FirstOrDefault();
            var ap = CellAppearance(node, first);
            node.ForeColor = ap.ForeColor;
            node.BackColor = ap.BackColor;
            node.NodeFont = ap.Font ?? (ap.FontStyleDelta != FontStyle.Regular ? new Font(Font, Font.Style | ap.FontStyleDelta) : null);
        }

        private AppearanceObject CellAppearance(TreeListNode node, TreeListColumn column)
        {
            var ap = new AppearanceObject();
            foreach (var rule in FormatRules.Where(r => r.Enabled && r.Rule != null))
            {
                // ApplyToRow is not read, so a rule colors only its ColumnApplyTo or Column cell;
                // only a rule with neither column set reaches every cell. In DevExpress,
                // ApplyToRow makes the rule's appearance cover the whole row.
                var target = rule.ColumnApplyTo ?? rule.Column;
                if (target != null && column != null && target != column) continue;
                var value = rule.Column == null ? null : node.GetValue(rule.Column);
                if (rule.Rule.IsFit(value, f => node.GetValue(f))) ap.Assign(rule.Rule.Appearance);
            }
            NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, column, ap));
            return ap;
        }

        private TreeListColumn ColumnAt(TreeListNode node, int x)
        {
            var columns = VisibleColumns().ToList();
            if (columns.Count == 0) return null;
            var left = node.Bounds.Left;
            var firstWidth = Math.Max(columns[0].Width - node.Level * Indent, 40);
            if (x < left + firstWidth) return columns[0];
            var pos = left + firstWidth;
            for (int i = 1; i < columns.Count; i++) { if (x < pos + columns[i].Width) return columns[i]; pos += columns[i].Width; }
            return columns.Last();
        }

        /// <summary>Draws the first column's text where the node is, then the other columns at their widths.</summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (!(e.Node is TreeListNode node) || e.Bounds.IsEmpty) { e.DrawDefault = true; return; }
            var columns = VisibleColumns().ToList();
            var selected = (e.State & TreeNodeStates.Selected) != 0;
            // The selected row is painted with system highlight colors, and Appearance.FocusedRow,
            // SelectedRow, Row and HideSelectionRow are never read. DevExpress paints rows with
            // those appearances.
            var back = selected ? (Focused ? SystemColors.Highlight : SystemColors.ControlLight) : (node.BackColor.IsEmpty ? BackColor : node.BackColor);
            var full = new Rectangle(e.Bounds.Left, e.Bounds.Top, Math.Max(e.Bounds.Width, ClientSize.Width - e.Bounds.Left), e.Bounds.Height);
            using (var b = new SolidBrush(back)) e.Graphics.FillRectangle(b, full);
            var x = e.Bounds.Left;
            for (int i = 0; i < Math.Max(1, columns.Count); i++)
            {
                var column = columns.Count > 0 ? columns[i] : null;
                var ap = column == null ? new AppearanceObject() : CellAppearance(node, column);
                var width = i == 0 ? (columns.Count > 1 ? Math.Max(columns[0].Width - node.Level * Indent, 40) : full.Width) : column.Width;
                var fore = selected && Focused ? SystemColors.HighlightText : (ap.ForeColor.IsEmpty ? (node.ForeColor.IsEmpty ? ForeColor : node.ForeColor) : ap.ForeColor);
                var font = ap.Font ?? (ap.FontStyleDelta != FontStyle.Regular ? new Font(Font, Font.Style | ap.FontStyleDelta) : node.NodeFont ?? Font);
                if (!selected && !ap.BackColor.IsEmpty) using (var b = new SolidBrush(ap.BackColor)) e.Graphics.FillRectangle(b, new Rectangle(x, e.Bounds.Top, width, e.Bounds.Height));
                TextRenderer.DrawText(e.Graphics, DisplayText(node, column), font, new Rectangle(x, e.Bounds.Top, width, e.Bounds.Height), fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                x += width;
            }
            if ((e.State & TreeNodeStates.Focused) != 0) ControlPaint.DrawFocusRectangle(e.Graphics, full);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (BeforeFocusNode == null || settingFocus) return;
            var args = new BeforeFocusNodeEventArgs(SelectedNode as TreeListNode, e.Node as TreeListNode);
            BeforeFocusNode(this, args);
            if (!args.CanFocus) e.Cancel = true;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            var node = e.Node as TreeListNode;
            if (!OptionsSelection.MultiSelect || (ModifierKeys & (Keys.Control | Keys.Shift)) == 0) Selection.Set(node);
            else Selection.Add(node);
            if (node != lastFocused)
            {
                var old = lastFocused;
                lastFocused = node;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
                if (node != null) AfterFocusNode?.Invoke(this, new NodeEventArgs(node));
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e) { base.OnAfterCheck(e); if (e.Node is TreeListNode n) AfterCheckNode?.Invoke(this, new NodeEventArgs(n)); }

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            if (!OptionsBehavior.AllowExpandOnDblClick) return;
            base.OnNodeMouseDoubleClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Right clicks focus the node under the mouse, as a DevExpress tree list does.
            if (e.Button == MouseButtons.Right) { var n = GetNodeAt(e.Location); if (n != null) SelectedNode = n; }
            base.OnMouseDown(e);
        }

        internal void SelectionChangedInternal() => SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public class TreeListDragDropSource { }

    public class TreeListViewInfo
    {
        private readonly TreeList tree;
        internal TreeListViewInfo(TreeList tree) { this.tree = tree; }
        public RowInfoCollection RowsInfo => new RowInfoCollection(tree, tree.AllNodes().Where(n => n.IsVisible).Select(n => new RowInfo(tree, n, n.Bounds)));
        public int RowHeight => tree.ItemHeight;
        public RowInfo GetRowInfo(TreeListNode node) => node == null ? null : new RowInfo(tree, node, node.Bounds);
    }

    public class RowInfoCollection : List<RowInfo>
    {
        private readonly TreeList tree;
        internal RowInfoCollection(TreeList tree, IEnumerable<RowInfo> rows) : base(rows) { this.tree = tree; }
        public RowInfo this[TreeListNode node] => Find(r => r.Node == node) ?? (node == null ? null : new RowInfo(tree, node, node.Bounds));
    }

    public class RowInfo
    {
        internal RowInfo(TreeList tree, TreeListNode node, Rectangle bounds)
        {
            Node = node; Bounds = bounds;
            var x = bounds.Left;
            foreach (var c in tree.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var w = Cells.Count == 0 ? Math.Max(c.Width - node.Level * tree.Indent, 40) : c.Width;
                Cells.Add(new CellInfo(c, new Rectangle(x, bounds.Top, w, bounds.Height)));
                x += w;
            }
            if (Cells.Count == 0) Cells.Add(new CellInfo(null, bounds));
        }
        public TreeListNode Node { get; }
        public Rectangle Bounds { get; }
        public Rectangle DataBounds => Bounds;
        public List<CellInfo> Cells { get; } = new List<CellInfo>();
    }

    public class CellInfo
    {
        internal CellInfo(TreeListColumn column, Rectangle bounds) { Column = column; Bounds = bounds; }
        public TreeListColumn Column { get; }
        public Rectangle Bounds { get; }
    }
}

namespace DevExpress.XtraTreeList.StyleFormatConditions
{
    public class TreeListFormatRule
    {
        public string Name { get; set; }
        public Columns.TreeListColumn Column { get; set; }
        public Columns.TreeListColumn ColumnApplyTo { get; set; }
        public bool Enabled { get; set; } = true;
        public bool ApplyToRow { get; set; }
        public DevExpress.XtraEditors.FormatConditionRuleBase Rule { get; set; }
    }
    public class TreeListFormatRuleCollection : List<TreeListFormatRule> { }
}

namespace DevExpress.XtraTreeList.Menu
{
    /// <summary>A context menu for a tree list; Show opens it at a point of the tree.</summary>
    public class TreeListMenu : DevExpress.Utils.Menu.DXPopupMenu
    {
        public TreeListMenu(TreeList treeList) { TreeList = treeList; }
        public TreeList TreeList { get; }
        public void Show(System.Drawing.Point point) { if (TreeList != null) ShowAt(TreeList, point); }
    }
}
namespace DevExpress.XtraTreeList.Frames { internal static class FramesNamespace { } }
namespace DevExpress.XtraTreeList.Receptacle { internal static class ReceptacleNamespace { } }
namespace DevExpress.XtraTreeList.Registrator { internal static class RegistratorNamespace { } }
