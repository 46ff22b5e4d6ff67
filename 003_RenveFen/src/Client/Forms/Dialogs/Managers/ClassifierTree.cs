/*
 * Shows one classifier template's tree in a DevExpress TreeList and lets the user reshape it
 * through server calls made under the base form's lock. On load the lock description is filled in
 * and DoRefresh runs LoadLists, which posts for the template's tree XML, hands it to
 * ParseReceivedXML, and reads the node list back from LocalData under the key
 * ProcessUpdateLocalData fills. It then copies the lock's editable flag, and PopulateGrid rebuilds
 * a DataTable from the list and binds it to the tree. Right-click menus add or remove branches and
 * drag-and-drop moves one; only adding reloads the whole tree afterwards. Every member is wrapped
 * in the same enter/leave tracing, which records a thrown exception and rethrows it.
 */
#pragma warning disable CS8618, CS0168, CS0164, CS0219, CS8424, CS0169

namespace RenveFen.Client.Forms.Dialogs.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using System.Xml.XPath;

    using DevExpress.Utils.Menu;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Menu;
    using DevExpress.XtraTreeList.Nodes;

    using RenveFen.Client.Forms.Base;
    using RenveFen.Client.Forms.Dialogs.Calculations;
    using RenveFen.Client.Helpers;
    using RenveFen.Data;
    using RenveFen.Utilities.Xml;

    using RenveFen.Tracer.Serilog.Adapters;
    using System.Diagnostics;

    public class ClassifierTree : LockBaseForm
    {
        /// <summary>
        /// Shared by all instances. Every traced member asks it first whether to trace, so with
        /// tracing off no enter or leave entry is written and startTicks stays 0.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ClassifierTree));

        /// <summary>
        /// Backing field for Template. The form never assigns it itself, so a caller must set
        /// Template before the form loads, because ClassifierTree_Load, LoadLists and the add
        /// handler all read Template.ID.
        /// </summary>
        private ClassifierTemplate _template;
        /// <summary>
        /// The getter is private, so outside code can only set the template. A null template makes
        /// the first Template.ID read in ClassifierTree_Load throw, and that handler passes the
        /// error to Program.HandleError instead of loading.
        /// </summary>
        public ClassifierTemplate Template
        {
            private get
            {
                const string methodInfo = "get_Template()";
                Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "3") };
                long startTicks = 0;
                // startTicks is only taken when the enter is traced. If ShouldTrace says no here
                // but yes on leave, TraceLeave receives a start of 0.
                if (_logger.ShouldTrace(methodInfo, tags, null, null))
                {
                    _logger.TraceEnter(methodInfo, tags, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }
                object exceptionVar = null;
                ClassifierTemplate result = null;
                try
                {
                    result = _template;
                    return result;
                }
                catch (Exception exception)
                {
                    // The exception is only recorded for the leave trace and is rethrown with a
                    // bare throw, which keeps its original stack trace.
                    exceptionVar = exception;
                    throw;
                }
                finally
                {
                    // A value-returning member reports its result under a single null name. When
                    // an exception escaped, the exception takes that slot under the name
                    // "$exception" instead.
                    string[] leaveNames = exceptionVar == null ? new[] { (string)null } : new[] { "$exception" };
                    object[] leaveValues = exceptionVar == null ? new object[] { result } : new[] { exceptionVar };
                    if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                    {
                        _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                    }
                }
            }
            set
            {
                const string methodInfo = "set_Template(ClassifierTemplate)";
                Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "3") };
                string[] paramNames = { "value" };
                object[] paramValues = { value };
                long startTicks = 0;
                if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
                {
                    _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                    startTicks = Stopwatch.GetTimestamp();
                }
                object exceptionVar = null;
                try
                {
                    _template = value;
                }
                catch (Exception exception)
                {
                    exceptionVar = exception;
                    throw;
                }
                finally
                {
                    // A void member has no result to report, so both leave arrays stay null unless
                    // an exception is being rethrown.
                    string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                    object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                    if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                    {
                        _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                    }
                }
            }
        }

        /// <summary>
        /// Flat list of data-layer nodes from the last LoadLists. Each entry points to its parent
        /// through ParentClassifierTreeID rather than by nesting, and PopulateGrid turns each entry
        /// into one row. The full namespace is needed because this form class has the same name.
        /// </summary>
        private List<RenveFen.Data.ClassifierTree> ClassifierTreeNodes;
        /// <summary>
        /// Rebuilt from scratch on every PopulateGrid and bound to tlCTree. The drag and menu
        /// handlers read ID and ParentID back from its rows as text.
        /// </summary>
        private DataTable _classifierTreeTable;
        /// <summary>
        /// Snapshot of the lock's editable flag, taken in Workflow on each refresh. Only the
        /// context menu items use it.
        /// </summary>
        private bool Editable;
        /// <summary>
        /// Designer container, disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The one control on the form, created and configured in InitializeComponent.
        /// </summary>
        private TreeList tlCTree;

        /// <summary>
        /// Only builds the controls. Data loading waits for the Load event, so Template can be set
        /// between construction and showing.
        /// </summary>
        public ClassifierTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills in the lock description that the server calls send, then loads and shows the tree.
        /// The inner catch passes any failure, such as a null Template or a failed server call, to
        /// Program.HandleError. The error therefore never escapes the event, and the leave trace
        /// records no exception for it.
        /// </summary>
        private void ClassifierTree_Load(object sender, EventArgs e)
        {
            const string methodInfo = "ClassifierTree_Load(Object, EventArgs)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "sender", "e" };
            object[] paramValues = { sender, e };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                try
                {
                    // These must be set before DoRefresh, because LoadLists posts LockInfo with
                    // its request. The item is the template being edited.
                    LockInfo.CalculationType = nameof(ClassifierTree);
                    LockInfo.ItemID = Template.ID;
                    LockInfo.Screen = "ClsTreeMan";
                    DoRefresh();
                }

                catch (Exception ex)
                {
                    // Errors are reported and swallowed here, so the form still opens even if
                    // nothing was loaded.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Public override so the base form can reload. The order matters: PopulateGrid iterates
        /// the ClassifierTreeNodes list that LoadLists replaces. On a first call without LoadLists,
        /// that list would still be null and the foreach would throw.
        /// </summary>
        public override void DoRefresh()
        {
            const string methodInfo = "DoRefresh()";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "1") };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, null, null))
            {
                _logger.TraceEnter(methodInfo, tags, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                LoadLists();
                PopulateGrid();
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        protected override Dictionary<string, dynamic> ProcessUpdateLocalData(XPathNavigator data)
        {
            const string methodInfo = "ProcessUpdateLocalData(XPathNavigator)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "data" };
            object[] paramValues = { data };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            Dictionary<string, dynamic> result = null;
            try
            {
                // The base entries are collected first, so the two keys set below replace any
                // entries of the same name that the base may have produced.
                Dictionary<string, dynamic> localData = base.ProcessUpdateLocalData(data);

                // The template itself is parsed from the root of the response, and the tree nodes
                // from inside the template element, where Template/GetClassifierTemplateTreeXML
                // writes them as its children. Both entries are added on top of whatever the base
                // class collects.
                localData["ClassifierTemplate"] = XmlHelpers.ParseAndCreateFromXML<ClassifierTemplate>(data, null);
                localData["ClassifierTreeNodes"] = XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.ClassifierTree>(data, "clsTem");
                result = localData;
                return result;
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? new[] { (string)null } : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? new object[] { result } : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Asks the server for the template's tree, sending the template ID and the current
        /// LockInfo, and hands the returned XML string to ParseReceivedXML.
        /// </summary>
        private void LoadLists()
        {
            const string methodInfo = "LoadLists()";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, null, null))
            {
                _logger.TraceEnter(methodInfo, tags, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                ParseReceivedXML(
                    Utils.ServerPostCall<string>("Template/GetClassifierTemplateTreeXML", new Dictionary<string, dynamic>
                    {
                        {"ClassifierTemplateID", Template.ID},
                        {"LockInfo", LockInfo}
                    }));

                // Read back from LocalData under the same key that ProcessUpdateLocalData writes,
                // so renaming either side breaks this line. The cast expects a List of the
                // data-layer ClassifierTree type.
                ClassifierTreeNodes = (List<RenveFen.Data.ClassifierTree>)LocalData["ClassifierTreeNodes"];

                // Editable is refreshed on every load, right after the node list.
                Workflow();
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Copies ThisLock.Editable into the Editable field. With a read-only lock, the Add and
        /// Remove menu items still appear but are disabled.
        /// </summary>
        private void Workflow()
        {
            const string methodInfo = "Workflow()";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, null, null))
            {
                _logger.TraceEnter(methodInfo, tags, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                Editable = ThisLock.Editable;
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        private void PopulateGrid()
        {
            const string methodInfo = "PopulateGrid()";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, null, null))
            {
                _logger.TraceEnter(methodInfo, tags, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                // Replaces the "Edit Template Tree" caption set in InitializeComponent once data
                // is shown.
                Text = "Classifier Tree Editor";

                // A new table is built on each refresh instead of clearing the old one. ID and
                // ParentID are the names TreeList uses by default for its key and parent fields,
                // which is what turns this flat table into a hierarchy.
                _classifierTreeTable = new DataTable();
                _classifierTreeTable.Columns.Add("ID");
                _classifierTreeTable.Columns.Add("ParentID");
                _classifierTreeTable.Columns.Add("ClassifierID");
                _classifierTreeTable.Columns.Add("Classifier");

                // BeginLoadData suspends notifications, index upkeep and constraint checks until
                // EndLoadData, so adding many rows costs less.
                _classifierTreeTable.BeginLoadData();

                foreach (RenveFen.Data.ClassifierTree node in ClassifierTreeNodes)
                {
                    DataRow row = _classifierTreeTable.NewRow();

                    row["ID"] = node.ID;
                    // A node whose parent value comes out as empty text becomes a root row. The
                    // handlers below test ParentID for an empty string to refuse dragging or
                    // removing it; DBNull also gives an empty string from ToString.
                    row["ParentID"] = node.ParentClassifierTreeID;
                    row["ClassifierID"] = node.ClassifierID;
                    row["Classifier"] = node.Classifier;

                    _classifierTreeTable.Rows.Add(row);
                }

                _classifierTreeTable.EndLoadData();
                // Binding replaces the tree's nodes with the rows built above.
                tlCTree.DataSource = _classifierTreeTable;

                // With ShowColumns off the captions are never shown, so the blank caption only
                // matters for layout. ClassifierID is hidden first, so the Visible check below
                // skips it and only the remaining columns are sized to their content.
                foreach (TreeListColumn column in tlCTree.Columns)
                {
                    if (column.FieldName == "ClassifierID")
                    {
                        column.Visible = false;
                    }

                    column.Caption = " ";

                    if (column.Visible)
                        column.BestFit();
                }

                // Every level is expanded after each rebuild, so any collapsed state from before a
                // refresh is lost.
                tlCTree.ExpandAll();
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Allows a drag only for a node whose row has a non-empty ParentID, so root rows cannot be
        /// moved. CanDrag is cleared first, so a node with no DataRowView behind it, or a lookup
        /// that throws, leaves dragging off.
        /// </summary>
        private void tlCTree_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            const string methodInfo = "tlCTree_BeforeDragNode(Object, BeforeDragNodeEventArgs)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "sender", "e" };
            object[] paramValues = { sender, e };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                try
                {
                    e.CanDrag = false;

                    if (e.Node.TreeList.GetDataRecordByNode(e.Node) is DataRowView drv && !string.IsNullOrEmpty(drv["ParentID"].ToString()))
                    {
                        e.CanDrag = true;
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Tells the server that the dragged branch now sits under the node it was dropped on. A
        /// drop with no destination node, or where either node has no DataRowView, ends without a
        /// call. Unlike adding, no DoRefresh follows, so the tree is not reloaded from the server
        /// after a move.
        /// </summary>
        private void tlCTree_AfterDropNode(object sender, AfterDropNodeEventArgs e)
        {
            const string methodInfo = "tlCTree_AfterDropNode(Object, AfterDropNodeEventArgs)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "sender", "e" };
            object[] paramValues = { sender, e };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                try
                {
                    if (e.DestinationNode is null) return;

                    TreeList treeList = e.Node.TreeList;
                    if (treeList.GetDataRecordByNode(e.Node) is not DataRowView draggingRow) return;

                    if (treeList.GetDataRecordByNode(e.DestinationNode) is not DataRowView draggedOverRow) return;

                    // Both IDs are stored as text in the table. Guid.Parse throws FormatException
                    // on text that is not a GUID, and the inner catch sends it to
                    // Program.HandleError before any server call.
                    Guid branchID = Guid.Parse(draggingRow["ID"].ToString());
                    Guid newParenetID = Guid.Parse(draggedOverRow["ID"].ToString());

                    Utils.ServerPostCall<string>("Template/ChangeTemplateBranch", new Dictionary<string, dynamic>
                    {
                        {"BranchID", branchID},
                        {"NewParentID", newParenetID},
                        {"LockInfo", LockInfo}
                    });
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Builds a context menu for a right click on a node's cell or expand button. Clicks
        /// anywhere else, or on nodes without a DataRowView, show nothing.
        /// </summary>
        private void tlCTree_MouseDown(object sender, MouseEventArgs e)
        {
            const string methodInfo = "tlCTree_MouseDown(Object, MouseEventArgs)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "sender", "e" };
            object[] paramValues = { sender, e };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                try
                {
                    if (e.Button == MouseButtons.Right)
                    {
                        TreeListHitInfo hitInfo = tlCTree.CalcHitInfo(e.Location);
                        TreeListNode node = null;

                        if (hitInfo.HitInfoType == HitInfoType.Cell || hitInfo.HitInfoType == HitInfoType.Button)
                        {
                            node = hitInfo.Node;
                        }

                        if (node is null) return;

                        if (tlCTree.GetDataRecordByNode(node) is not DataRowView row) return;

                        // sender is the tree that raised the event, since InitializeComponent
                        // wires this handler only to tlCTree.
                        TreeListMenu menu = new TreeListMenu(sender as TreeList);

                        DXMenuItem newMenuItem = new DXMenuItem("Add Classifier", addClassifierMenuItemClick);
                        // The node travels in Tag so the click handler knows which node the menu
                        // was opened on, even if focus moves before the click.
                        newMenuItem.Tag = node;
                        // Both items follow the lock's Editable state as read at the last refresh.
                        newMenuItem.Enabled = Editable;
                        menu.Items.Add(newMenuItem);

                        // Remove is offered only for non-root rows, by the same empty-ParentID
                        // rule used for dragging. A root node's menu holds just Add.
                        if (!string.IsNullOrEmpty(row["ParentID"].ToString()))
                        {
                            newMenuItem = new DXMenuItem("Remove Classifier", removeClassifierMenuItemClick);
                            newMenuItem.BeginGroup = true;
                            newMenuItem.Tag = node;
                            newMenuItem.Enabled = Editable;
                            menu.Items.Add(newMenuItem);
                        }

                        menu.Show(e.Location);
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Opens ClassifierLister modally for the current template and, only on OK, asks the server
        /// to add the chosen classifier as a child of the clicked node. The clicked row's ID is
        /// sent as ParentID. A successful add is followed by DoRefresh, which reloads the tree from
        /// the server and rebuilds the table, so the new node appears as the server stored it.
        /// </summary>
        private void addClassifierMenuItemClick(object sender, EventArgs e)
        {
            const string methodInfo = "addClassifierMenuItemClick(Object, EventArgs)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "sender", "e" };
            object[] paramValues = { sender, e };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                try
                {
                    if (sender is not DXMenuItem menuItem) return;
                    if (menuItem.Tag is not TreeListNode node) return;
                    if (node.TreeList.GetDataRecordByNode(node) is not DataRowView row) return;

                    ClassifierLister frm = new ClassifierLister();

                    frm.CurrentClassifierTemplateID = Template.ID;

                    DialogResult dr = frm.ShowDialog(this);
                    // Any result other than OK, such as closing the dialog, ends here with no
                    // server call.
                    if (dr != DialogResult.OK) return;

                    Guid parentID = Guid.Parse(row["ID"].ToString());

                    Utils.ServerPostCall<string>("Template/AddTemplateBranch", new Dictionary<string, dynamic>
                    {
                        { "ClassifierTemplateID", Template.ID },
                        { "ParentID", parentID },
                        { "ClassifierID", frm.SelectedClassifier.ID },
                        { "LockInfo", LockInfo }
                    });

                    // If the post throws, HandleError runs and this reload is skipped, leaving the
                    // tree as it was.
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Deletes the clicked branch on the server, then removes the node from the tree without a
        /// reload. The ParentID check is repeated here so that a root row is never sent for
        /// deletion, even though the menu already hides Remove for roots.
        /// </summary>
        private void removeClassifierMenuItemClick(object sender, EventArgs e)
        {
            const string methodInfo = "removeClassifierMenuItemClick(Object, EventArgs)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "sender", "e" };
            object[] paramValues = { sender, e };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                try
                {
                    if (sender is not DXMenuItem menuItem) return;
                    if (menuItem.Tag is not TreeListNode node) return;
                    if (node.TreeList.GetDataRecordByNode(node) is not DataRowView row) return;
                    if (string.IsNullOrEmpty(row["ParentID"].ToString())) return;

                    Guid branchID = Guid.Parse(row["ID"].ToString());

                    Utils.ServerPostCall<string>("Template/DeleteTemplateBranch", new Dictionary<string, dynamic>
                    {
                        {"BranchID", branchID},
                        {"LockInfo", LockInfo}
                    });

                    // Runs only after the server call returns. A call that throws skips this line,
                    // so the node stays on screen.
                    node.TreeList.DeleteNode(node);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Releases the designer container only on an explicit dispose, then lets the base form
        /// release the rest, including its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            const string methodInfo = "Dispose(Boolean)";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "disposing" };
            object[] paramValues = { disposing };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, paramNames, paramValues))
            {
                _logger.TraceEnter(methodInfo, tags, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        #region Designer
        /// <summary>
        /// Creates and configures the tree. It fills the form, is read-only with in-place editing
        /// off, and lets one node be dragged at a time. It selects a node on right click and hides
        /// headers, filters, column menus and grid lines. RootValue null sets which parent value
        /// marks a root row. The three tree handlers and the Load handler are wired here, and
        /// PopulateGrid later replaces the caption set here.
        /// </summary>
        private void InitializeComponent()
        {
            const string methodInfo = "InitializeComponent()";
            Tuple<string, string>[] tags = { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (_logger.ShouldTrace(methodInfo, tags, null, null))
            {
                _logger.TraceEnter(methodInfo, tags, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }
            object exceptionVar = null;
            try
            {
                tlCTree = new TreeList();
                ((System.ComponentModel.ISupportInitialize)tlCTree).BeginInit();
                SuspendLayout();
                // 
                // tlCTree
                // 
                tlCTree.Dock = DockStyle.Fill;
                tlCTree.Location = new System.Drawing.Point(0, 0);
                tlCTree.Name = "tlCTree";
                tlCTree.OptionsBehavior.AllowIncrementalSearch = true;
                tlCTree.OptionsBehavior.Editable = false;
                tlCTree.OptionsBehavior.ImmediateEditor = false;
                tlCTree.OptionsCustomization.AllowBandMoving = false;
                tlCTree.OptionsCustomization.AllowColumnMoving = false;
                tlCTree.OptionsCustomization.AllowQuickHideColumns = false;
                tlCTree.OptionsDragAndDrop.DragNodesMode = DragNodesMode.Single;
                tlCTree.OptionsFilter.AllowColumnMRUFilterList = false;
                tlCTree.OptionsFilter.AllowFilterEditor = false;
                tlCTree.OptionsFilter.AllowMRUFilterList = false;
                tlCTree.OptionsMenu.EnableColumnMenu = false;
                tlCTree.OptionsMenu.EnableFooterMenu = false;
                tlCTree.OptionsMenu.ShowAutoFilterRowItem = false;
                tlCTree.OptionsNavigation.UseBandsAdvHorzNavigation = false;
                tlCTree.OptionsNavigation.UseBandsAdvVertNavigation = false;
                tlCTree.OptionsSelection.EnableAppearanceFocusedCell = false;
                tlCTree.OptionsSelection.SelectNodesOnRightClick = true;
                tlCTree.OptionsView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
                tlCTree.OptionsView.ShowColumns = false;
                tlCTree.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
                tlCTree.OptionsView.ShowHorzLines = false;
                tlCTree.OptionsView.ShowVertLines = false;
                tlCTree.RootValue = null;
                tlCTree.Size = new System.Drawing.Size(756, 437);
                tlCTree.TabIndex = 5;
                tlCTree.TreeLineStyle = LineStyle.None;
                tlCTree.BeforeDragNode += tlCTree_BeforeDragNode;
                tlCTree.AfterDropNode += tlCTree_AfterDropNode;
                tlCTree.MouseDown += tlCTree_MouseDown;
                // 
                // ClassifierTree
                // 
                AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
                AutoScaleMode = AutoScaleMode.Font;
                ClientSize = new System.Drawing.Size(756, 437);
                Controls.Add(tlCTree);
                Name = "ClassifierTree";
                StartPosition = FormStartPosition.CenterParent;
                Text = "Edit Template Tree";
                Load += new EventHandler(ClassifierTree_Load);
                ((System.ComponentModel.ISupportInitialize)tlCTree).EndInit();
                ResumeLayout(false);
            }
            catch (Exception exception)
            {
                exceptionVar = exception;
                throw;
            }
            finally
            {
                string[] leaveNames = exceptionVar == null ? null : new[] { "$exception" };
                object[] leaveValues = exceptionVar == null ? null : new[] { exceptionVar };
                if (_logger.ShouldTrace(methodInfo, tags, leaveNames, leaveValues))
                {
                    _logger.TraceLeave(methodInfo, tags, startTicks, Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }
        #endregion
    }
}
