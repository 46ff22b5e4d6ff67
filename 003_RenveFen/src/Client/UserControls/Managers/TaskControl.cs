/*
 * Shows the current user's tasks in three tree lists (new, pending and completed), rebuilt from
 * XML the server returns, and offers new, reply, done and archive actions on them. LoadList
 * fetches the XML and keeps one node iterator per section; PopulateTree then turns every message
 * into a DataTable row whose ParentID links it under the message it answers, and binds each table
 * to its list. While the rows are built, the Tasks and Messages dictionaries are filled, keyed by
 * message ID. The display, style, state-image and selection handlers look rows up in those
 * dictionaries, so they must be rebuilt together with the tables. Each action posts to the server,
 * broadcasts a refresh and then reruns LoadList followed by PopulateTree through DoRefresh.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Forms.Dialogs.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Managers
{
    /// <summary>
    /// The three lists share one set of handlers. The handlers that act on the selection work out
    /// which list to use from the list that has focus, falling back to tlNew, and not from the
    /// event's sender.
    /// </summary>
    public class TaskControl : RenveFen.Client.UserControls.Base.StatusControl
    {
        #region Class Data

        /// <summary>
        /// Node iterators for the three task sections, set by LoadList. PopulateTree walks them, so
        /// LoadList has to run first, as it does in OnLoad and DoRefresh.
        /// </summary>
        private XPathNodeIterator NewTasks = null;
        private XPathNodeIterator PendingTasks = null;
        private XPathNodeIterator CompletedTasks = null;
        /// <summary>
        /// Maps every message ID, replies included, to the header of the task it belongs to.
        /// Several keys can therefore share one header. It is replaced with a fresh dictionary on
        /// each PopulateTree.
        /// </summary>
        private Dictionary<Guid, TaskHeader> Tasks = null;
        /// <summary>
        /// Maps every message ID to its message. It is filled in step with Tasks, so an ID found in
        /// one is expected in the other.
        /// </summary>
        private Dictionary<Guid, TaskMessage> Messages = null;
        /// <summary>
        /// Custom .NET format with a four-digit year and a 24-hour clock. The "/" is the culture's
        /// date separator, not always a literal slash.
        /// </summary>
        private readonly string _DateFormat = "yyyy/MM/dd HH:mm";

        /// <summary> Logger class data. </summary>
        private static LoggerAdapter TaskControlTracer = LogManagerAdapter.GetLogger(typeof(TaskControl));

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for this User Control object.
        /// </summary>
        public TaskControl()
        {
            InitializeComponent();
            // The three GetNodeDisplayValue subscriptions are made here and not in
            // InitializeComponent. All the other list events are wired there.
            ToggleNumOpVisibility(true);

            tlNew.GetNodeDisplayValue += new GetNodeDisplayValueEventHandler(treeList_GetNodeDisplayValue);
            tlPending.GetNodeDisplayValue += new GetNodeDisplayValueEventHandler(treeList_GetNodeDisplayValue);
            tlCompleted.GetNodeDisplayValue += new GetNodeDisplayValueEventHandler(treeList_GetNodeDisplayValue);
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Loading is skipped in the designer because LoadList calls the server. In design mode,
        /// base.OnLoad is skipped too. Failures while loading are reported through
        /// Program.HandleError and do not propagate.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                try
                {
                    base.OnLoad(e);

                    // Fetch first, then build: PopulateTree consumes the iterators that LoadList
                    // has just set.
                    LoadList();
                    PopulateTree();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Gets the title of this window. This string is used for tab names and
        /// main window title bar content.
        /// </summary>
        public override string Title
        {
            get
            {
                return "Tasks";
            }
        }

        /// <summary>
        /// Called when something in the data changes somewhere.
        /// </summary>
        public override void DoRefresh()
        {
            // Clears the Changes flag, reloads from the server, rebuilds all three lists and then
            // lets the base class refresh. Exceptions are rethrown unchanged, so they reach the
            // caller: RefreshForm and the button handlers report them through HandleError.
            try
            {
                Changes = false;
                LoadList();
                PopulateTree();
                base.DoRefresh();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Overriden to allow multiple instances of the Tasks windows, based on request from main.
        /// </summary>
        /// <param name="matchList">Dictionary containing the proposed new context.</param>
        /// <returns>True if this form can go to the front based on the given input; False if it cannot.</returns>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool retVal = false;

            // The base class decides first. The check below can only widen a refusal into an
            // acceptance; it never turns a base acceptance into a refusal.
            retVal = base.CanBringToFront(matchList);

            try
            {
                // Accepts a request naming the task manager window type. For example, a list
                // holding RequestedWindowType = "TaskManager" returns true even when the base
                // refused. A null list, or a list missing that key, leaves the base result as it
                // is.
                if (!retVal && matchList != null 
                    && matchList.ContainsKey("RequestedWindowType") 
                    && matchList["RequestedWindowType"] == "TaskManager")
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Refresh notification handler.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                bool doRefresh = false;

                // RELOAD-TASKS always triggers a reload. SELF reloads only when no Window key is
                // present or it names TaskManager, so a SELF refresh aimed at another window type
                // is ignored. A null Objects collection never reloads.
                if (e.Objects != null)
                {
                    // We've been instructed to refresh specifically on this tab.
                    if (e.Objects.ContainsKey("RELOAD-TASKS"))
                    {
                        doRefresh = true;
                    }
                    else if (e.Objects.ContainsKey("SELF"))
                    {
                        if (!e.Objects.ContainsKey("Window") || e.Objects["Window"] == "TaskManager")
                        {
                            doRefresh = true;
                        }
                    }
                }

                if (doRefresh)
                {
                    this.DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// This method should be overridden in the sub forms to accept the changes..
        /// </summary>
        protected override bool SaveChanges()
        {
            // The lists are not editable, so there is nothing to save, and the method always
            // reports success.
            return true;
        }

        #endregion

        #region XML Methods

        /// <summary>
        /// Asks the server for the task list as an XML string and parses it with DTD processing
        /// prohibited and no resolver. The document is expected to have a root named taskl with
        /// new, pend and comp children. A failed call or malformed XML is rethrown and leaves the
        /// previous iterators in place.
        /// </summary>
        private void LoadList()
        {
            try
            {
                // Get messages
                XPathDocument xmlDoc = new XPathDocument(XmlReader.Create(new StringReader(Utils.ServerPostCall<string>("Message/GetTaskListXML")),
                    new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                XPathNavigator xPath = xmlDoc.CreateNavigator();

                // Process messages
                TaskHeader localHeader = new TaskHeader();

                // The TaskHeader instance only supplies the element name that each task is stored
                // under. Each select returns a lazy iterator over the matching task nodes, and
                // PopulateTree walks them afterwards.
                NewTasks = xPath.Select("taskl/new/" + localHeader.XmlElementName);
                PendingTasks = xPath.Select("taskl/pend/" + localHeader.XmlElementName);
                CompletedTasks = xPath.Select("taskl/comp/" + localHeader.XmlElementName);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region Populate TreeList Methods

        /// <summary>
        /// Fills one row from a message and its task. The sender direction decides whether the From
        /// or the To column is written, so the flag has to match the column set chosen in
        /// SetupTableColumns. Otherwise the missing column name makes the row indexer throw. Any
        /// failure is rethrown to the tree-building caller.
        /// </summary>
        private void PopulateDataRow(DataRow row, TaskHeader task, TaskMessage message, TaskMessage latestMessage, bool invertSender)
        {
            try
            {
                row["ID"] = message.ID;
                // ID and ParentID are the names the DevExpress TreeList uses by default for its
                // key and parent fields. A reply is therefore shown under the message it answers.
                // Top-level messages are expected to give an empty ParentID, and the display
                // handler relies on that.
                row["ParentID"] = message.ResponseTo;

                // From column: a message addressed to the task's recipient shows the task's
                // sender, or "RenveFen" when it was generated automatically. Any other message
                // must come back from the recipient, so it shows the recipient's name.
                if (!invertSender)
                {
                    if (task.RecipientID == message.RecipientID)
                    {
                        if (message.IsAutoGenerated)
                        {
                            row["From"] = "RenveFen";
                        }
                        else
                        {
                            row["From"] = task.SenderName;
                        }
                    }
                    else
                    {
                        row["From"] = task.RecipientName;
                    }
                }
                else
                {
                    if (task.RecipientID != message.RecipientID)
                    {
                        if (message.IsAutoGenerated)
                        {
                            row["To"] = "RenveFen";
                        }
                        else
                        {
                            row["To"] = task.SenderName;
                        }
                    }
                    else
                    {
                        row["To"] = task.RecipientName;
                    }
                }

                row["Subject"] = message.Subject;
                row["Date"] = message.DateCreated.ToString(_DateFormat);

                // Tasks without a due date get an empty cell and not a formatted default date.
                if (!task.DueDate.HasValue)
                {
                    row["Due By"] = string.Empty;
                }
                else
                {
                    row["Due By"] = task.DueDate.Value.ToString(_DateFormat);
                }

                // OriginalID always holds the row's own message. When a root row is expanded, the
                // handlers switch to this column, and when it is collapsed they use LatestID.
                row["OriginalID"] = message.ID;
                // LatestID holds the task's latest message only on top-level rows. Nested replies
                // receive their own ID, because only a collapsed top-level row stands in for the
                // whole thread.
                row["LatestID"] = (latestMessage ?? message).ID;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks one msgl level below the given node depth-first. Each message is registered in
        /// both dictionaries and gets a row, and its own replies are handled before the next
        /// sibling. Every message of a task maps to the same header object. A duplicate message ID
        /// overwrites its dictionary entries but still adds a second row.
        /// </summary>
        private void CreateReplyTree(bool invertSender, TaskHeader task, XPathNavigator messageList, TaskMessage latestMessage, DataTable table)
        {
            try
            {
                // This instance is created only to read the element name for the select. Inside
                // the loop it is replaced by each parsed message.
                TaskMessage localMessage = new TaskMessage();

                foreach (XPathNavigator element in messageList.Select("msgl/" + localMessage.XmlElementName))
                {
                    localMessage = element.CreateFromXML<TaskMessage>();
                    Tasks[localMessage.ID] = task;
                    Messages[localMessage.ID] = localMessage;

                    DataRow newRow = table.NewRow();
                    PopulateDataRow(newRow, task, localMessage, latestMessage, invertSender);
                    // The parent row is added before the recursion, so each message's row precedes
                    // the rows of its replies in the table.
                    table.Rows.Add(newRow);

                    // Replies sit in a msgl under their own message element. Passing null makes
                    // every nested row's LatestID its own ID; only the first level receives the
                    // task's latest message.
                    CreateReplyTree(invertSender, task, element, null, table);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the task header and a latest message from one task node, then builds rows for the
        /// task's whole message thread into the given table.
        /// </summary>
        private void CreateTaskTree(XPathNavigator taskXML, bool invertSender, DataTable table)
        {
            try
            {
                TaskHeader header = new TaskHeader();
                header.AssignFromXML(taskXML);

                TaskMessage latestMessage = taskXML.ParseAndCreateFromXML<TaskMessage>();

                // The task node itself is passed as the navigator, so the walk begins at the msgl
                // directly under the task.
                CreateReplyTree(invertSender, header, taskXML, latestMessage, table);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds untyped columns in display order. These names are shared with PopulateDataRow,
        /// SetDisplayValue and the row lookups by ID, LatestID and OriginalID, so renaming one
        /// means renaming it everywhere. Calling this twice on one table throws on the duplicate
        /// names.
        /// </summary>
        private void SetupTableColumns(DataTable table, bool swapSender = false)
        {
            try
            {
                table.Columns.Add("ID");
                table.Columns.Add("ParentID");

                // The pending table gets To instead of From. Only one of the two columns exists in
                // any table.
                if (swapSender)
                {
                    table.Columns.Add("To");
                }
                else
                {
                    table.Columns.Add("From");
                }

                table.Columns.Add("Subject");
                table.Columns.Add("Date");
                table.Columns.Add("Due By");
                table.Columns.Add("OriginalID");
                table.Columns.Add("LatestID");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Leaves every root collapsed with its descendants expanded, then reselects the root whose
        /// ID matches. Only root nodes are searched, so a previously selected reply is not
        /// reselected. Guid.Empty matches nothing unless a row really has that ID.
        /// </summary>
        private void ExpandToSelectedNode(TreeList treeList, Guid selectedID)
        {
            try
            {
                // Expanding everything and then collapsing only the roots keeps the inner levels
                // open. A root that the user later expands shows its whole thread at once.
                // Collapsed roots also make the display handler show each thread's latest message.
                treeList.ExpandAll();

                foreach (TreeListNode rootNode in treeList.Nodes)
                {
                    rootNode.Collapse();
                }

                foreach (TreeListNode rootNode in treeList.Nodes)
                {
                    if (Guid.Parse(rootNode.GetValue("ID").ToString()) == selectedID)
                    {
                        rootNode.Selected = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds all three lists from the current iterators and keeps each list's selected root
        /// and the focused list across the rebind. Order matters: the selection and focus are read
        /// before the data sources are replaced, and the dictionaries are recreated before any rows
        /// are built. The display handlers fire while binding and look IDs up in them.
        /// </summary>
        private void PopulateTree()
        {
            try
            {
                // A selection is remembered by the first selected row's ID. Guid.Empty stands for
                // no selection, and Guid.Parse throws if the cell is not a GUID.
                Guid selectedNewID = Guid.Empty;
                if (tlNew.Selection.Count > 0)
                {
                    selectedNewID = Guid.Parse(tlNew.Selection[0].GetValue("ID").ToString());
                }

                Guid selectedPendID = Guid.Empty;
                if (tlPending.Selection.Count > 0)
                {
                    selectedPendID = Guid.Parse(tlPending.Selection[0].GetValue("ID").ToString());
                }

                Guid selectedCompID = Guid.Empty;
                if (tlCompleted.Selection.Count > 0)
                {
                    selectedCompID = Guid.Parse(tlCompleted.Selection[0].GetValue("ID").ToString());
                }

                // The focused list defaults to tlNew when neither of the other two has focus.
                TreeList treeList = tlNew;
                if (tlPending.Focused)
                {
                    treeList = tlPending;
                }
                else if (tlCompleted.Focused)
                {
                    treeList = tlCompleted;
                }

                // Fresh dictionaries drop entries for messages that are no longer returned, for
                // example archived tasks.
                Tasks = new Dictionary<Guid, TaskHeader>();
                Messages = new Dictionary<Guid, TaskMessage>();

                DataTable newTable = new DataTable();
                SetupTableColumns(newTable);

                // New and completed rows use the From column. Pending rows use To with the sender
                // direction inverted.
                foreach (XPathNavigator task in NewTasks)
                {
                    CreateTaskTree(task, false, newTable);
                }

                tlNew.DataSource = newTable;
                // OriginalID and LatestID are only lookup keys for the handlers, so they are
                // hidden after each rebind creates the columns again.
                tlNew.Columns["OriginalID"].Visible = false;
                tlNew.Columns["LatestID"].Visible = false;
                tlNew.BestFitColumns();

                ExpandToSelectedNode(tlNew, selectedNewID);

                DataTable pendTable = new DataTable();
                SetupTableColumns(pendTable, true);

                foreach (XPathNavigator task in PendingTasks)
                {
                    CreateTaskTree(task, true, pendTable);
                }

                tlPending.DataSource = pendTable;
                tlPending.Columns["OriginalID"].Visible = false;
                tlPending.Columns["LatestID"].Visible = false;
                tlPending.BestFitColumns();

                ExpandToSelectedNode(tlPending, selectedPendID);

                DataTable compTable = new DataTable();
                SetupTableColumns(compTable);

                foreach (XPathNavigator task in CompletedTasks)
                {
                    CreateTaskTree(task, false, compTable);
                }

                tlCompleted.DataSource = compTable;
                tlCompleted.Columns["OriginalID"].Visible = false;
                tlCompleted.Columns["LatestID"].Visible = false;
                tlCompleted.BestFitColumns();

                ExpandToSelectedNode(tlCompleted, selectedCompID);

                // Focus is restored before UpdateSelection, because UpdateSelection picks its list
                // from focus.
                treeList.Focus();
                UpdateSelection();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the Reply, Done and Archive buttons from the single selected row of the focused
        /// list. All three start disabled, and with zero or several rows selected they stay
        /// disabled. An ID missing from Tasks also leaves them disabled.
        /// </summary>
        private void UpdateSelection()
        { 
            try
            {
                // Update button state
                btnReply.Enabled = false;
                btnDone.Enabled = false;
                btnArchive.Enabled = false;

                TreeList treeList = tlNew;

                if (tlPending.Focused)
                {
                    treeList = tlPending;
                }
                else if (tlCompleted.Focused)
                {
                    treeList = tlCompleted;
                }

                if (treeList.Selection.Count == 1)
                {
                    TreeListNode node = treeList.Selection[0];

                    Guid id = Guid.Parse(node.GetValue("LatestID").ToString());

                    if (node.Expanded)
                    {
                        id = Guid.Parse(node.GetValue("OriginalID").ToString());
                    }

                    if (Tasks.ContainsKey(id))
                    {
                        TaskHeader task = Tasks[id];

                        if (!Messages[id].IsAutoGenerated && task.SenderID.HasValue)
                        {
                            btnReply.Enabled = true;
                        }

                        // Done is offered only to the task's sender, and only while the task is
                        // still open.
                        if (!task.IsDone && 
                            task.SenderID.HasValue && task.SenderID.Value == Program.InstanceToken.CurrentUserID)
                        {
                            btnDone.Enabled = true;
                        }

                        // Archive is offered for any finished task, whoever sent it.
                        if (task.IsDone)
                        {
                            btnArchive.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing for a message already read. Otherwise it tells the server, updates the
        /// cached message so the row stops rendering bold, and broadcasts an unread-count update. A
        /// failed server call is rethrown before the local flag changes.
        /// </summary>
        private void MarkMessageAsRead(TaskMessage selectedMsg)
        {
            try
            {
                if (!selectedMsg.IsRead)
                {
                    // The lock is keyed by the message ID's hash code. Two IDs can share a hash,
                    // so the key is not unique per message.
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Message", selectedMsg.ID.GetHashCode(), "Tsks");
                    Utils.ServerPostCall<string>("Message/MarkMessageAsRead", new Dictionary<string, object> {
                        { "MessageID", selectedMsg.ID },
                        { "LockInfo", lockInfo }
                    });
                    selectedMsg.IsRead = true;

                    Program.DoRefresh(new RefreshData("Tasks-MarkAsRead") { "UPDATE-UNREAD-COUNT" });
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the read dialog for the row's own message, taken from ID and not LatestID. A
        /// collapsed root therefore opens its original message even though it displays the latest
        /// one. A null node is ignored, which matters for the double-click handlers that pass the
        /// hit-test result unchecked.
        /// </summary>
        private void ActivateItem(TreeListNode node)
        {
            try
            {
                if (node != null)
                {
                    using (ReadMessage dlg = new ReadMessage())
                    {
                        Guid selectedID = Guid.Parse(node.GetValue("ID").ToString());
                        TaskMessage message = Messages[selectedID];

                        // Only the recipient's reading counts: opening a message you sent does not
                        // mark it read.
                        if (message.RecipientID == Program.InstanceToken.CurrentUserID)
                        {
                            MarkMessageAsRead(message);
                        }

                        dlg.Task = Tasks[selectedID];
                        dlg.Message = message;
                        // Cancel only returns focus to the control. Any other result reloads
                        // everything after the dialog has been disposed.
                        if (dlg.ShowDialog(this) == DialogResult.Cancel) { this.Focus(); return; }
                    }

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces a bound cell's text with values read live from the dictionaries for the given
        /// message ID. The From and To rules are the same as in PopulateDataRow. Columns not listed
        /// keep their bound value, and an empty ID changes nothing. An ID missing from the
        /// dictionaries throws, and the event handler reports it.
        /// </summary>
        private void SetDisplayValue(GetNodeDisplayValueEventArgs e, string selectedID)
        {
            try
            {
                if (!string.IsNullOrEmpty(selectedID))
                {
                    Guid id = Guid.Parse(selectedID);
                    TaskHeader task = Tasks[id];
                    TaskMessage message = Messages[id];

                    // A switch on the column's field name, so only the visible data columns are
                    // rewritten.
                    switch (e.Column.FieldName)
                    {
                        case "From":
                            if (task.RecipientID == message.RecipientID)
                            {
                                e.Value = message.IsAutoGenerated ? "RenveFen" : task.SenderName;
                            }
                            else
                            {
                                e.Value = task.RecipientName;
                            }
                            break;

                        case "To":
                            if (task.RecipientID != message.RecipientID)
                            {
                                e.Value = message.IsAutoGenerated ? "RenveFen" : task.SenderName;
                            }
                            else
                            {
                                e.Value = task.RecipientName;
                            }
                            break;

                        case "Subject":
                            e.Value = message.Subject;
                            break;

                        case "Date":
                            e.Value = message.DateCreated.ToString(_DateFormat);
                            break;

                        case "Due By":
                            e.Value = task.DueDate.HasValue ? task.DueDate.Value.ToString(_DateFormat) : string.Empty;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region Event Handlers

        #region Buttons

        /// <summary>
        /// Creates a task from the NewTask dialog. The header records the current user as sender,
        /// and the first message goes to the chosen user with no attachments. Anything but OK
        /// abandons the action without a server call. A non-empty string from the server is shown
        /// as an informational notice, and the lists still reload.
        /// </summary>
        private void btnNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (NewTask dlg = new NewTask() { AllowCalculationChange = true })
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) { return; }

                    // The task type "T" is sent as it stands, together with the calculation chosen
                    // in the dialog and the due date.
                    TaskHeader header = new TaskHeader()
                    {
                        TaskType = "T",
                        SenderID = Program.InstanceToken.CurrentUserID,
                        RecipientID = dlg.SelectedUserID,
                        AssociatedHeaderID = dlg.AssociatedCalculationID,
                        AssociatedCalculation = dlg.AssociatedCalculation,
                        DueDate = dlg.DueDate
                    };
                    TaskMessage message = new TaskMessage()
                    {
                        RecipientID = dlg.SelectedUserID,
                        IsAutoGenerated = false,
                        Subject = dlg.Subject
                    };

                    message.SetFormattedText(dlg.Message, Program.CurrentUser.ToString());

                    // Unlike the other actions, this lock is keyed by the current user's ID and
                    // not by a hash code.
                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Message", Program.CurrentUser.ID, "Tsks");
                    string retVal = Utils.ServerPostCall<string>("Message/CreateTask", new Dictionary<string, object> {
                        { "Header", header },
                        { "Message", message },
                        { "Attachments", new List<TaskMessageAttachment>() },
                        { "LockInfo", lockInfo }
                    });

                    if (!string.IsNullOrEmpty(retVal))
                    {
                        XtraMessageBox.Show(this, "The following error was returned by the e-mail server:\n\n" + retVal, "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    // The broadcast lets other windows update their unread counts. The DoRefresh
                    // below then rebuilds this control directly.
                    Program.DoRefresh(new RefreshData("Tasks-New") { "UPDATE-UNREAD-COUNT" });

                    // Update the Task trees
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnReply_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                TreeList treeList = tlNew;

                if (tlPending.Focused)
                {
                    treeList = tlPending;
                }
                else if (tlCompleted.Focused)
                {
                    treeList = tlCompleted;
                }

                if (treeList.Selection.Count > 0)
                {
                    Guid id = Guid.Parse(treeList.Selection[0].GetValue("ID").ToString());
                    TaskHeader task = Tasks[id];
                    TaskMessage message = Messages[id];

                    // Do not allow a reply on an automatically generated message.
                    if (!task.SenderID.HasValue || message.IsAutoGenerated)
                    {
                        return;
                    }

                    // Replying counts as reading, but only when the current user is the message's
                    // recipient.
                    if (message.RecipientID == Program.InstanceToken.CurrentUserID)
                    {
                        MarkMessageAsRead(message);
                    }

                    using (MessageReply dlg = new MessageReply()
                    {
                        SelectedTask = task,
                        Subject = "RE: " + message.Subject
                    })
                    {
                        // The reply goes to the other party: to the sender when the current user
                        // is the task's recipient, and otherwise to the recipient.
                        if (task.RecipientID == Program.InstanceToken.CurrentUserID)
                        {
                            dlg.SelectedUserID = task.SenderID.Value;
                            dlg.SelectedUserName = task.SenderName;
                        }
                        else
                        {
                            dlg.SelectedUserID = task.RecipientID;
                            dlg.SelectedUserName = task.RecipientName;
                        }

                        // The dialog starts with a reply body built around the original text, with
                        // the two names and the original's creation time passed in.
                        dlg.Message = TaskMessage.CreateReplyText(string.Empty, message.Text
                        , Program.CurrentUser.ToString(), dlg.SelectedUserName, message.DateCreated);

                        if (dlg.ShowDialog(this) != DialogResult.OK) { return; }

                        LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Task", task.ID.GetHashCode(), "Tsks");
                        // ResponseTo links the new message to the one answered, so after the
                        // reload it appears as a child row of that message.
                        TaskMessage newMessage = new TaskMessage()
                        {
                            RecipientID = dlg.SelectedUserID,
                            Subject = dlg.Subject,
                            Text = dlg.Message,
                            ResponseTo = message.ID // track this is a response if possible
                        };

                        string retVal = Utils.ServerPostCall<string>("Message/SendMessage", new Dictionary<string, object> {
                            { "TaskHeaderID", task.ID },
                            { "Message", newMessage },
                            { "Attachments", new List<TaskMessageAttachment>() },
                            { "LockInfo", lockInfo }
                        });

                        if (!string.IsNullOrEmpty(retVal))
                        {
                            XtraMessageBox.Show(this, "The following error was returned by the e-mail server:\n\n" + retVal, "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        Program.DoRefresh(new RefreshData("Tasks-Reply") { "UPDATE-UNREAD-COUNT" });

                        // Update the Task trees
                        DoRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Marks the selected row's task as done after confirmation. The same guards as Reply
        /// apply, and the row's own ID is used. The read mark happens before the question, so it
        /// stays even when the user declines.
        /// </summary>
        private void btnDone_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                TreeList treeList = tlNew;

                if (tlPending.Focused)
                {
                    treeList = tlPending;
                }
                else if (tlCompleted.Focused)
                {
                    treeList = tlCompleted;
                }

                if (treeList.Selection.Count > 0)
                {
                    Guid id = Guid.Parse(treeList.Selection[0].GetValue("ID").ToString());
                    TaskHeader task = Tasks[id];
                    TaskMessage message = Messages[id];

                    // Do not allow a done on an automatically generated message.
                    if (!task.SenderID.HasValue || message.IsAutoGenerated)
                    {
                        return;
                    }

                    if (message.RecipientID == Program.InstanceToken.CurrentUserID)
                    {
                        MarkMessageAsRead(message);
                    }

                    // Button3 (Cancel) is the default, and only an explicit Yes continues. No and
                    // Cancel both leave the task unchanged.
                    if (DevExpress.XtraEditors.XtraMessageBox.Show(this, "Are you sure you want to mark this as done?"
                    , "Mark as Done", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes) { return; }

                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Message", task.ID.GetHashCode(), "Tsks");
                    Utils.ServerPostCall<string>("Message/MarkTaskAsDone", new Dictionary<string, object> {
                        { "TaskHeaderID", task.ID },
                        { "LockInfo", lockInfo }
                    });

                    Program.DoRefresh(new RefreshData("Tasks-MarkAsDone") { "UPDATE-UNREAD-COUNT" });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnArchive_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                TreeList treeList = tlNew;

                if (tlPending.Focused)
                {
                    treeList = tlPending;
                }
                else if (tlCompleted.Focused)
                {
                    treeList = tlCompleted;
                }

                if (treeList.Selection.Count > 0)
                {
                    Guid id = Guid.Parse(treeList.Selection[0].GetValue("ID").ToString());
                    TaskHeader task = Tasks[id];

                    if (DevExpress.XtraEditors.XtraMessageBox.Show(this, "Are you sure you want to archive this task?"
                    , "Archive Task", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes) { return; }

                    LockInfo lockInfo = Utils.CreateLockInfo(Guid.Empty, "Message", task.ID.GetHashCode(), "Tsks");
                    Utils.ServerPostCall<string>("Message/ArchiveTask", new Dictionary<string, object> {
                        { "TaskHeaderID", task.ID },
                        { "LockInfo", lockInfo }
                    });

                    Program.DoRefresh(new RefreshData("Tasks-Archive") { "UPDATE-UNREAD-COUNT" });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The archive is shown as a modal dialog, and the lists are not reloaded afterwards.
        /// </summary>
        private void btnViewArchive_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (ArchivedTasks dlg = new ArchivedTasks())
                {
                    dlg.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region TreeList Events

        /// <summary>
        /// Only top-level rows are rewritten. An expanded root shows its own message, and a
        /// collapsed root shows its thread's latest message. For example, a collapsed root with two
        /// replies shows the latest message's subject and date until it is expanded. Nested rows
        /// keep their bound values, and a DBNull parent stringifies to empty, so such a row counts
        /// as top level.
        /// </summary>
        private void treeList_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
        {
            try
            {
                string id;

                if (e.Node.Expanded)
                {
                    if (string.IsNullOrEmpty(e.Node.GetValue("ParentID").ToString()))
                    {
                        id = e.Node.GetValue("ID").ToString();
                        SetDisplayValue(e, id);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(e.Node.GetValue("ParentID").ToString()))
                    {
                        id = e.Node.GetValue("LatestID").ToString();
                        SetDisplayValue(e, id);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Bolds rows whose displayed message is unread, choosing LatestID or OriginalID by
        /// expansion just as the display and selection code does. A new Font is created on every
        /// call.
        /// </summary>
        private void treeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            try
            {
                Guid id = Guid.Parse(e.Node.GetValue("LatestID").ToString());

                if (e.Node.Expanded)
                {
                    id = Guid.Parse(e.Node.GetValue("OriginalID").ToString());
                }

                if (!Messages[id].IsRead)
                {
                    e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
                }
                else
                {
                    e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Regular);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Chooses the state image by the task behind the displayed message. Index 2 (green flag)
        /// means done, 1 (yellow) means not yet due or no due date, and 0 (red) means overdue.
        /// </summary>
        private void treeList_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            try
            {
                Guid id = Guid.Parse(e.Node.GetValue("LatestID").ToString());

                if (e.Node.Expanded)
                {
                    id = Guid.Parse(e.Node.GetValue("OriginalID").ToString());
                }

                TaskHeader task = Tasks[id];

                if (task.IsDone)
                {
                    e.NodeImageIndex = 2;
                }
                else if (task.DueDate.HasValue)
                {
                    // This compares the local clock with the due date, and a task is overdue from
                    // the exact due moment onwards, equality included.
                    if (DateTime.Now < task.DueDate)
                    {
                        e.NodeImageIndex = 1;
                    }
                    else
                    {
                        e.NodeImageIndex = 0;
                    }
                }
                else
                {
                    e.NodeImageIndex = 1;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keeps the button states in line with the row the user moves to.
        /// </summary>
        private void treeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            try
            {
                UpdateSelection();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Entering a list changes which list is focused, so the buttons are recomputed for it.
        /// </summary>
        private void treeList_Enter(object sender, EventArgs e)
        {
            try
            {
                UpdateSelection();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region New Tasks

        /// <summary>
        /// Double-clicking opens the message, since expand-on-double-click is turned off in the
        /// designer. A click on empty space gives a null node and does nothing.
        /// </summary>
        private void tlNew_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                TreeListNode node = tlNew.GetNodeAt(e.Location);

                if (node != null)
                {
                    ActivateItem(node);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Enter and Return are the same key value, so this reacts to a plain Enter only; Shift or
        /// Ctrl with Enter is ignored. The first selected row is opened.
        /// </summary>
        private void tlNew_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Modifiers == Keys.None && (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return))
                {
                    if (tlNew.Selection.Count > 0)
                    {
                        TreeListNode node = tlNew.Selection[0];
                        ActivateItem(node);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Pending Tasks

        /// <summary>
        /// The hit-test result goes straight to ActivateItem, which ignores a null node.
        /// </summary>
        private void tlPending_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                TreeListNode node = tlPending.GetNodeAt(e.Location);

                ActivateItem(node);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// This behaves like the new list's Enter handling, but for the pending list.
        /// </summary>
        private void tlPending_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Modifiers == Keys.None && (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return))
                {
                    if (tlPending.Selection.Count > 0)
                    {
                        TreeListNode node = tlPending.Selection[0];
                        ActivateItem(node);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Completed Tasks

        /// <summary>
        /// This behaves like the pending list's double-click, for the completed list.
        /// </summary>
        private void tlCompleted_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                TreeListNode node = tlCompleted.GetNodeAt(e.Location);

                ActivateItem(node);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// This behaves like the new list's Enter handling, but for the completed list.
        /// </summary>
        private void tlCompleted_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Modifiers == Keys.None && (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return))
                {
                    if (tlCompleted.Selection.Count > 0)
                    {
                        TreeListNode node = tlCompleted.Selection[0];
                        ActivateItem(node);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #endregion

        #region Designer Generated Code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // This frees the designer's component container, which owns the bar manager and the
            // image collection.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the toolbar and the three lists. The first two lists are docked to the top and
        /// the completed list fills the rest, with splitters between them. The child-index calls
        /// set the docking order.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskControl));
            this.bmTasks = new DevExpress.XtraBars.BarManager(this.components);
            this.barActions = new DevExpress.XtraBars.Bar();
            this.btnNew = new DevExpress.XtraBars.BarButtonItem();
            this.btnReply = new DevExpress.XtraBars.BarButtonItem();
            this.btnDone = new DevExpress.XtraBars.BarButtonItem();
            this.btnArchive = new DevExpress.XtraBars.BarButtonItem();
            this.btnViewArchive = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.tlNew = new DevExpress.XtraTreeList.TreeList();
            this.icTreeList = new DevExpress.Utils.ImageCollection(this.components);
            this.tlPending = new DevExpress.XtraTreeList.TreeList();
            this.tlCompleted = new DevExpress.XtraTreeList.TreeList();
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.splitterControl2 = new DevExpress.XtraEditors.SplitterControl();
            ((System.ComponentModel.ISupportInitialize)(this.bmTasks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlNew)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlPending)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlCompleted)).BeginInit();
            this.SuspendLayout();
            // 
            // bmTasks
            // 
            this.bmTasks.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barActions});
            this.bmTasks.DockControls.Add(this.barDockControl1);
            this.bmTasks.DockControls.Add(this.barDockControl2);
            this.bmTasks.DockControls.Add(this.barDockControl3);
            this.bmTasks.DockControls.Add(this.barDockControl4);
            this.bmTasks.Form = this;
            this.bmTasks.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnNew,
            this.btnReply,
            this.btnDone,
            this.btnArchive,
            this.btnViewArchive});
            this.bmTasks.MaxItemId = 5;
            // 
            // barActions
            // 
            this.barActions.BarName = "Actions";
            this.barActions.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.barActions.DockCol = 0;
            this.barActions.DockRow = 0;
            this.barActions.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barActions.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnNew, DevExpress.XtraBars.BarItemPaintStyle.ImageAndText),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnReply, DevExpress.XtraBars.BarItemPaintStyle.ImageAndText),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnDone, DevExpress.XtraBars.BarItemPaintStyle.ImageAndText),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnArchive, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.ImageAndText),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnViewArchive, DevExpress.XtraBars.BarItemPaintStyle.ImageAndText)});
            this.barActions.OptionsBar.AllowQuickCustomization = false;
            this.barActions.OptionsBar.DisableClose = true;
            this.barActions.OptionsBar.DisableCustomization = true;
            this.barActions.OptionsBar.DrawDragBorder = false;
            this.barActions.OptionsBar.UseWholeRow = true;
            this.barActions.Text = "Actions";
            // 
            // btnNew
            // 
            this.btnNew.Caption = "&New";
            this.btnNew.Id = 0;
            this.btnNew.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnNew.Name = "btnNew";
            this.btnNew.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnNew_ItemClick);
            // 
            // btnReply
            // 
            this.btnReply.Caption = "&Reply";
            this.btnReply.Id = 1;
            this.btnReply.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.arrow_reply;
            this.btnReply.Name = "btnReply";
            this.btnReply.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnReply_ItemClick);
            // 
            // btnDone
            // 
            this.btnDone.Caption = "Done";
            this.btnDone.Id = 2;
            this.btnDone.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.flag_green;
            this.btnDone.Name = "btnDone";
            this.btnDone.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDone_ItemClick);
            // 
            // btnArchive
            // 
            this.btnArchive.Caption = "Archive Task";
            this.btnArchive.Id = 3;
            this.btnArchive.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.door_in;
            this.btnArchive.Name = "btnArchive";
            this.btnArchive.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnArchive_ItemClick);
            // 
            // btnViewArchive
            // 
            this.btnViewArchive.Caption = "View Archive";
            this.btnViewArchive.Id = 4;
            this.btnViewArchive.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.door;
            this.btnViewArchive.Name = "btnViewArchive";
            this.btnViewArchive.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnViewArchive_ItemClick);
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl1.Location = new System.Drawing.Point(0, 0);
            this.barDockControl1.Manager = this.bmTasks;
            this.barDockControl1.Size = new System.Drawing.Size(800, 31);
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl2.Location = new System.Drawing.Point(0, 605);
            this.barDockControl2.Manager = this.bmTasks;
            this.barDockControl2.Size = new System.Drawing.Size(800, 0);
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl3.Location = new System.Drawing.Point(0, 31);
            this.barDockControl3.Manager = this.bmTasks;
            this.barDockControl3.Size = new System.Drawing.Size(0, 574);
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl4.Location = new System.Drawing.Point(800, 31);
            this.barDockControl4.Manager = this.bmTasks;
            this.barDockControl4.Size = new System.Drawing.Size(0, 574);
            // 
            // tlNew
            // 
            this.tlNew.Caption = "New Tasks";
            this.tlNew.Dock = System.Windows.Forms.DockStyle.Top;
            this.tlNew.Location = new System.Drawing.Point(0, 31);
            this.tlNew.Name = "tlNew";
            this.tlNew.OptionsBehavior.AllowExpandOnDblClick = false;
            this.tlNew.OptionsBehavior.AutoChangeParent = false;
            this.tlNew.OptionsBehavior.Editable = false;
            this.tlNew.OptionsCustomization.AllowBandMoving = false;
            this.tlNew.OptionsCustomization.AllowBandResizing = false;
            this.tlNew.OptionsCustomization.AllowColumnMoving = false;
            this.tlNew.OptionsCustomization.AllowQuickHideColumns = false;
            this.tlNew.OptionsLayout.RemoveOldColumns = true;
            this.tlNew.OptionsView.AutoWidth = false;
            this.tlNew.OptionsView.ShowCaption = true;
            this.tlNew.OptionsView.ShowIndicator = false;
            this.tlNew.Size = new System.Drawing.Size(800, 188);
            this.tlNew.StateImageList = this.icTreeList;
            this.tlNew.TabIndex = 8;
            this.tlNew.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeList_GetStateImage);
            this.tlNew.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.treeList_NodeCellStyle);
            this.tlNew.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList_FocusedNodeChanged);
            this.tlNew.Enter += new System.EventHandler(this.treeList_Enter);
            this.tlNew.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlNew_KeyDown);
            this.tlNew.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tlNew_MouseDoubleClick);
            // 
            // icTreeList
            // 
            this.icTreeList.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icTreeList.ImageStream")));
            this.icTreeList.InsertImage(global::RenveFen.Client.Properties.Resources.flag_red, "flag_red", typeof(global::RenveFen.Client.Properties.Resources), 0);
            this.icTreeList.Images.SetKeyName(0, "flag_red");
            this.icTreeList.InsertImage(global::RenveFen.Client.Properties.Resources.flag_yellow, "flag_yellow", typeof(global::RenveFen.Client.Properties.Resources), 1);
            this.icTreeList.Images.SetKeyName(1, "flag_yellow");
            this.icTreeList.InsertImage(global::RenveFen.Client.Properties.Resources.flag_green, "flag_green", typeof(global::RenveFen.Client.Properties.Resources), 2);
            this.icTreeList.Images.SetKeyName(2, "flag_green");
            // 
            // tlPending
            // 
            this.tlPending.Caption = "Pending Tasks";
            this.tlPending.Dock = System.Windows.Forms.DockStyle.Top;
            this.tlPending.Location = new System.Drawing.Point(0, 224);
            this.tlPending.Name = "tlPending";
            this.tlPending.OptionsBehavior.AllowExpandOnDblClick = false;
            this.tlPending.OptionsBehavior.AutoChangeParent = false;
            this.tlPending.OptionsBehavior.Editable = false;
            this.tlPending.OptionsCustomization.AllowBandMoving = false;
            this.tlPending.OptionsCustomization.AllowBandResizing = false;
            this.tlPending.OptionsCustomization.AllowColumnMoving = false;
            this.tlPending.OptionsCustomization.AllowQuickHideColumns = false;
            this.tlPending.OptionsLayout.RemoveOldColumns = true;
            this.tlPending.OptionsView.AutoWidth = false;
            this.tlPending.OptionsView.ShowCaption = true;
            this.tlPending.OptionsView.ShowIndicator = false;
            this.tlPending.Size = new System.Drawing.Size(800, 188);
            this.tlPending.StateImageList = this.icTreeList;
            this.tlPending.TabIndex = 9;
            this.tlPending.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeList_GetStateImage);
            this.tlPending.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.treeList_NodeCellStyle);
            this.tlPending.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList_FocusedNodeChanged);
            this.tlPending.Enter += new System.EventHandler(this.treeList_Enter);
            this.tlPending.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlPending_KeyDown);
            this.tlPending.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tlPending_MouseDoubleClick);
            // 
            // tlCompleted
            // 
            this.tlCompleted.Caption = "Completed Tasks";
            this.tlCompleted.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlCompleted.Location = new System.Drawing.Point(0, 417);
            this.tlCompleted.Name = "tlCompleted";
            this.tlCompleted.OptionsBehavior.AllowExpandOnDblClick = false;
            this.tlCompleted.OptionsBehavior.AutoChangeParent = false;
            this.tlCompleted.OptionsBehavior.Editable = false;
            this.tlCompleted.OptionsCustomization.AllowBandMoving = false;
            this.tlCompleted.OptionsCustomization.AllowBandResizing = false;
            this.tlCompleted.OptionsCustomization.AllowColumnMoving = false;
            this.tlCompleted.OptionsCustomization.AllowQuickHideColumns = false;
            this.tlCompleted.OptionsLayout.RemoveOldColumns = true;
            this.tlCompleted.OptionsView.AutoWidth = false;
            this.tlCompleted.OptionsView.ShowCaption = true;
            this.tlCompleted.OptionsView.ShowIndicator = false;
            this.tlCompleted.Size = new System.Drawing.Size(800, 188);
            this.tlCompleted.StateImageList = this.icTreeList;
            this.tlCompleted.TabIndex = 10;
            this.tlCompleted.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeList_GetStateImage);
            this.tlCompleted.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.treeList_NodeCellStyle);
            this.tlCompleted.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList_FocusedNodeChanged);
            this.tlCompleted.Enter += new System.EventHandler(this.treeList_Enter);
            this.tlCompleted.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlCompleted_KeyDown);
            this.tlCompleted.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tlCompleted_MouseDoubleClick);
            // 
            // splitterControl1
            // 
            this.splitterControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterControl1.Location = new System.Drawing.Point(0, 219);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(800, 5);
            this.splitterControl1.TabIndex = 11;
            this.splitterControl1.TabStop = false;
            // 
            // splitterControl2
            // 
            this.splitterControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitterControl2.Location = new System.Drawing.Point(0, 412);
            this.splitterControl2.Name = "splitterControl2";
            this.splitterControl2.Size = new System.Drawing.Size(800, 5);
            this.splitterControl2.TabIndex = 12;
            this.splitterControl2.TabStop = false;
            // 
            // TaskControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.tlCompleted);
            this.Controls.Add(this.splitterControl2);
            this.Controls.Add(this.tlPending);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.tlNew);
            this.Controls.Add(this.barDockControl3);
            this.Controls.Add(this.barDockControl4);
            this.Controls.Add(this.barDockControl2);
            this.Controls.Add(this.barDockControl1);
            this.Name = "TaskControl";
            this.Size = new System.Drawing.Size(800, 605);
            this.Controls.SetChildIndex(this.barDockControl1, 0);
            this.Controls.SetChildIndex(this.barDockControl2, 0);
            this.Controls.SetChildIndex(this.barDockControl4, 0);
            this.Controls.SetChildIndex(this.barDockControl3, 0);
            this.Controls.SetChildIndex(this.tlNew, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            this.Controls.SetChildIndex(this.tlPending, 0);
            this.Controls.SetChildIndex(this.splitterControl2, 0);
            this.Controls.SetChildIndex(this.tlCompleted, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bmTasks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlNew)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlPending)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlCompleted)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarManager bmTasks;
        private DevExpress.XtraBars.Bar barActions;
        private DevExpress.XtraBars.BarButtonItem btnNew;
        private DevExpress.XtraBars.BarButtonItem btnReply;
        private DevExpress.XtraBars.BarButtonItem btnDone;
        private DevExpress.XtraBars.BarButtonItem btnArchive;
        private DevExpress.XtraBars.BarButtonItem btnViewArchive;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private DevExpress.XtraTreeList.TreeList tlCompleted;
        private DevExpress.XtraEditors.SplitterControl splitterControl2;
        private DevExpress.XtraTreeList.TreeList tlPending;
        private DevExpress.XtraEditors.SplitterControl splitterControl1;
        private DevExpress.XtraTreeList.TreeList tlNew;
        /// <summary>
        /// Holds the state images at indexes 0, 1 and 2 (red, yellow and green flags), which
        /// treeList_GetStateImage selects by number.
        /// </summary>
        private DevExpress.Utils.ImageCollection icTreeList;
        #endregion
    }
}
