/*
 * Shows the archived tasks returned by the server as a tree of messages and lets the user open a
 * message, reply to it or un-archive its task. LoadList fetches the task list XML into ArchTasks,
 * and PopulateTree then builds a flat table with one row per message and fills the Tasks and
 * Messages lookups that every handler reads. Replies are placed under the message they answer. A
 * collapsed top-level row shows its thread's latest message, and an expanded one shows its own.
 * After any server-side change, DoRefresh repeats the load-then-populate sequence, which keeps the
 * current selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml.XPath;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;

using RenveFen.Client.Helpers;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers.Objects;
using DevExpress.XtraTreeList.Nodes;

namespace RenveFen.Client.Forms.Dialogs.Global
{
	public partial class ArchivedTasks : AutoCloseBaseForm
	{
		#region Private Variables
		/// <summary>
		/// Selected task elements from the last LoadList; PopulateTree reads them, so LoadList must
		/// run first.
		/// </summary>
		private XPathNodeIterator ArchTasks;

		/// <summary>
		/// Keyed by message ID, not task ID: every message of a task maps to the same TaskHeader
		/// instance, so any row's ID, LatestID or OriginalID finds its task.
		/// </summary>
		private Dictionary<Guid, TaskHeader> Tasks;
		/// <summary>
		/// Rebuilt on each PopulateTree. MarkMessageAsRead changes IsRead on these instances, so
		/// the bold style changes without a reload.
		/// </summary>
		private Dictionary<Guid, TaskMessage> Messages;
		/// <summary>
		/// Used for both the Date and Due By columns, so both render alike and sort as text in date
		/// order.
		/// </summary>
		private readonly string _DateFormat = "yyyy/MM/dd HH:mm";
		#endregion

		#region Constructor(s)
		/// <summary>
		/// Subscribes GetNodeDisplayValue here, after InitializeComponent, while the other tree
		/// events are wired in InitializeComponent.
		/// </summary>
		public ArchivedTasks()
		{
			InitializeComponent();

			this.tlArchivedTasks.GetNodeDisplayValue += treeList_GetNodeDisplayValue;
		}
		#endregion

		#region Control Event Handlers
		private void ArchivedTasks_Load(object sender, EventArgs e)
		{
			// Skips the server calls when the form is hosted in the designer.
			if (!DesignMode)
			{
				try
				{
					LoadList();
					PopulateTree();
				}
				catch (Exception x)
				{
					Program.HandleError(x);
				}
			}
		}

		private void tlArchivedTasks_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			try
			{
				// Hit-tests the click point, so double-clicking empty space opens nothing.
				TreeListNode CurNode = tlArchivedTasks.GetNodeAt(e.Location);

				if (CurNode != null)
					ActivateItem(CurNode);
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void tlArchivedTasks_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Keys.Return and Keys.Enter are the same value, so this accepts plain Enter only.
				// Enter with Shift, Ctrl or Alt is ignored.
				if (e.Modifiers == Keys.None && (e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter))
				{
					if (tlArchivedTasks.Selection.Count > 0)
					{
						TreeListNode CurNode = tlArchivedTasks.Selection[0];
						ActivateItem(CurNode);
					}
				}
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void treeList_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
		{
			try
			{
				if (e.Node.Expanded)
				{
					// Only top-level rows, whose ParentID reads as an empty string, are rewritten.
					// Reply rows keep the values stored by PopulateDataRow.
					if (e.Node.GetValue("ParentID").ToString() == string.Empty)
					{
						string selectedID = e.Node.GetValue("ID").ToString();
						SetDisplayValue(e, selectedID);
					}
				}
				else
				{
					if (e.Node.GetValue("ParentID").ToString() == string.Empty)
					{
						// Collapsed, the top row stands for the whole thread and shows the latest
						// message's sender, subject and dates in place of its own.
						string selectedID = e.Node.GetValue("LatestID").ToString();
						SetDisplayValue(e, selectedID);
					}
				}
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void treeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
		{
			try
			{
				// OriginalID always equals the row's ID, so an expanded row is styled by its own
				// message and a collapsed one by its latest. The lookup relies on the latest
				// message also being listed in the task, so its ID is a key of Messages.
				Guid LatestID = Guid.Parse(e.Node.GetValue("LatestID").ToString());

				if (e.Node.Expanded)
					LatestID = Guid.Parse(e.Node.GetValue("OriginalID").ToString());

				if (!Messages[LatestID].IsRead)
					e.Appearance.Font = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Bold);
				else
					e.Appearance.Font = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Regular);
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void treeList_GetStateImage(object sender, GetStateImageEventArgs e)
		{
			try
			{
				Guid LatestID = Guid.Parse(e.Node.GetValue("LatestID").ToString());

				if (e.Node.Expanded)
					LatestID = Guid.Parse(e.Node.GetValue("OriginalID").ToString());

				TaskHeader Task = Tasks[LatestID];
				// Indices match the image collection order: 2 is the green flag (done), 1 yellow
				// (open and not yet due, or no due date), 0 red (open and past due). For example,
				// an open task due yesterday gets 0.
				if (Task.IsDone)
					e.NodeImageIndex = 2;
				else
				{
					if (Task.DueDate != null)
					{
						if (DateTime.Now < Task.DueDate)
							e.NodeImageIndex = 1;
						else
							e.NodeImageIndex = 0;
					}
					else
						e.NodeImageIndex = 1;
				}
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void treeList_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			try
			{
				UpdateSelection();
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void treeList_Enter(object sender, EventArgs e)
		{
			try
			{
				UpdateSelection();
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void btnUnArchive_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (tlArchivedTasks.Selection.Count > 0)
				{
					// Acts on the row's own ID, while UpdateSelection enables the buttons from the
					// message the row displays.
					Guid selectedID = Guid.Parse(tlArchivedTasks.Selection[0].GetValue("ID").ToString());
					TaskHeader Task = Tasks[selectedID];
					TaskMessage Msg = Messages[selectedID];

					if (!Task.SenderID.HasValue || Msg.IsAutoGenerated)
						return;

					if (XtraMessageBox.Show(this, "Are you sure you want to un-archive this task?", "Un-archive Task",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes)
						return;

					LockInfo LL = Utils.CreateLockInfo(Guid.Empty, "Task", Task.ID.GetHashCode(), "ArcTsks");

					string RetVal = Utils.ServerPostCall<string>("Message/UnArchiveTask",
						new Dictionary<string, object>()
						{
							{"TaskHeaderID", Task.ID},
							{"LockInfo", LL}
						});

					// Need to reload the data in case the header was deactivated or transferred to another user
					Program.DoRefresh(new RefreshData("ArchivedTasks-Unarchive") { "RELOAD-TASKS" });
					Program.DoRefresh(new RefreshData("ArchivedTasks-Unarchive") { "UPDATE-UNREAD-COUNT" });
				
					// Reloads this dialog's list after the broadcasts, so the un-archived task
					// drops out of the tree.
					DoRefresh();
				}
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void btnReply_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (tlArchivedTasks.Selection.Count > 0)
				{
					Guid selectedID = Guid.Parse(tlArchivedTasks.Selection[0].GetValue("ID").ToString());
					TaskHeader Task = Tasks[selectedID];
					TaskMessage Msg = Messages[selectedID];

					if (!Task.SenderID.HasValue || Msg.IsAutoGenerated)
						return;

					// Only the recipient's own reading counts; opening a message one sent oneself
					// doesn't mark it read.
					if (Msg.RecipientID == Program.InstanceToken.CurrentUserID)
						MarkMessageAsRead(Msg);

					var x_MessageReply = new MessageReply();
					x_MessageReply.SelectedTask = Task;
					x_MessageReply.Subject = "RE: " + Msg.Subject;

					// Addresses the reply to the other party: if the current user is the task's
					// recipient it goes to the sender, otherwise to the recipient.
					if (Task.RecipientID == Program.InstanceToken.CurrentUserID)
					{
						x_MessageReply.SelectedUserID = Task.SenderID.Value;
						x_MessageReply.SelectedUserName = Task.SenderName;
					}
					else
					{
						x_MessageReply.SelectedUserID = Task.RecipientID;
						x_MessageReply.SelectedUserName = Task.RecipientName;
					}

					x_MessageReply.Message = TaskMessage.CreateReplyText(string.Empty, Msg.Text,
						Program.CurrentUser.ToString(), x_MessageReply.SelectedUserName, Msg.DateCreated);

					if (x_MessageReply.ShowDialog(this) == DialogResult.OK)
					{
						LockInfo LL = Utils.CreateLockInfo(Guid.Empty, "Task", Task.ID.GetHashCode(), "ArcTsks");

						var x_Message = new TaskMessage();
						x_Message.RecipientID = x_MessageReply.SelectedUserID;
						x_Message.Subject = x_MessageReply.Subject;
						x_Message.Text = x_MessageReply.Message;
						// Linking to Msg.ID makes the new message a child of the replied one after
						// the refresh.
						x_Message.ResponseTo = Msg.ID;

						string RetVal = Utils.ServerPostCall<string>("Message/SendMessage",
							new Dictionary<string, object>()
							{
								{"TaskHeaderID", Task.ID},
								{"Message", x_Message},
								{"Attachments", new List<TaskMessageAttachment>()},
								{"lockInfo", LL}
							});

						// An empty result means success; any other text comes from the mail server
						// and is shown as information, not as an error.
						if (!string.IsNullOrEmpty(RetVal))
							XtraMessageBox.Show(this, "The following error was returned by the e-mail server:\n\n" +
								RetVal, "E-Mail Server Message", MessageBoxButtons.OK, MessageBoxIcon.Information);

						Program.DoRefresh(new RefreshData("ArchivedTasks-Reply") { "RELOAD-TASKS" });
						Program.DoRefresh(new RefreshData("ArchivedTasks-Reply") { "UPDATE-UNREAD-COUNT" });

						DoRefresh();
					}
				}
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}
		#endregion

		#region Private Methods
		private void SetDisplayValue(DevExpress.XtraTreeList.GetNodeDisplayValueEventArgs e, string selectedID)
		{
			if (!string.IsNullOrEmpty(selectedID))
			{
				Guid ID = Guid.Parse(selectedID);
				TaskHeader Task = Tasks[ID];
				TaskMessage Msg = Messages[ID];

				switch (e.Column.FieldName)
				{
					case "From":
						e.Value = Task.RecipientID == Msg.RecipientID ? (Msg.IsAutoGenerated ? "RenveFen" : Task.SenderName) : Task.RecipientName;
						break;
					case "Subject":
						e.Value = Msg.Subject;
						break;
					case "Date":
						e.Value = Msg.DateCreated.ToString(_DateFormat);
						break;
					case "Due By":
						// A task with no due date shows an empty cell rather than a formatted
						// date.
						e.Value = Task.DueDate != null ? Task.DueDate.Value.ToString(_DateFormat) : string.Empty;
						break;
				}
			}
		}

		private void ActivateItem(TreeListNode node)
		{
			if (node != null)
			{
				using (ReadMessage frmRM = new ReadMessage())
				{
					Guid ID = Guid.Parse(node.GetValue("ID").ToString());
					TaskMessage Msg = Messages[ID];

					// Marked read before the dialog opens, so the unread count updates even if the
					// user cancels.
					if (Msg.RecipientID == Program.InstanceToken.CurrentUserID)
						MarkMessageAsRead(Msg);

					frmRM.Task = Tasks[ID];
					frmRM.Message = Msg;

					// Cancel only returns focus. Any other result reloads the list, after the
					// dialog has been disposed.
					if (frmRM.ShowDialog(this) == DialogResult.Cancel)
					{
						Focus();
						return;
					}
				}

				DoRefresh();
			}
		}

		private void DoRefresh()
		{
			try
			{
				LoadList();
				PopulateTree();
			}
			catch (Exception x)
			{
				Program.HandleError(x);
			}
		}

		private void LoadList()
		{
			// Takes no arguments; the whole archived list comes back as one XML string.
			var x_XPathDocument = new XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<string>("Message/GetArchivedTaskListXML")));

			XPathNavigator TaskML = x_XPathDocument.CreateNavigator();
			var tempTask = new TaskHeader();
			// A throwaway TaskHeader supplies the element name for the path under the taskl root.
			ArchTasks = TaskML.Select(@"taskl/" + tempTask.XmlElementName);
		}

		private void PopulateDataRow(DataRow row, TaskHeader task, TaskMessage message, TaskMessage latestMessage)
		{
			row["ID"] = message.ID;
			// Top-level messages have no ResponseTo, so their ParentID is empty. The display
			// handler uses that to find root rows.
			row["ParentID"] = message.ResponseTo;

			if (task.RecipientID == message.RecipientID)
			{
				if (message.IsAutoGenerated)
					row["From"] = "RenveFen";
				else
					row["From"] = task.SenderName;
			}
			else
				row["From"] = task.RecipientName;

			row["Subject"] = message.Subject;
			row["Date"] = message.DateCreated.ToString(_DateFormat);
			
			if (task.DueDate == null)
				row["Due By"] = string.Empty;
			else
				row["Due By"] = task.DueDate.Value.ToString(_DateFormat);
			
			// OriginalID duplicates ID so the expanded/collapsed checks can read one column or the
			// other in the same way.
			row["OriginalID"] = message.ID;
			// latestMessage is null for replies, which then carry their own ID as LatestID.
			row["LatestID"] = (latestMessage ?? message).ID;
		}

		private void CreateReplyTree(TaskHeader task,
			XPathNavigator messageList,
			TaskMessage latestMessage,
			DataTable table)
		{
			var tempTaskMsg = new TaskMessage();

			// Replies are nested msgl elements inside each message, and the method recurses into
			// them. Only the top-level messages receive latestMessage. Deeper rows get their own
			// ID as LatestID.
			foreach (XPathNavigator msgNav in messageList.Select(@"msgl/" + tempTaskMsg.XmlElementName))
			{
				// A message seen twice overwrites its earlier dictionary entries but still adds a
				// second table row.
				TaskMessage tempMsg = XmlHelpers.CreateFromXML<TaskMessage>(msgNav);
				Tasks[tempMsg.ID] = task;
				Messages[tempMsg.ID] = tempMsg;

				DataRow row = table.NewRow();
				PopulateDataRow(row, task, tempMsg, latestMessage);

				table.Rows.Add(row);

				CreateReplyTree(task, msgNav, null, table);
			}
		}

		private void CreateTaskTree(XPathNavigator taskXML, DataTable table)
		{
			var x_TaskHeader = new TaskHeader();
			x_TaskHeader.AssignFromXML(taskXML);
			// Parsed from the task element itself; it becomes the LatestID of each top-level
			// message of this task.
			TaskMessage latestMessage = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(taskXML);

			CreateReplyTree(x_TaskHeader, taskXML, latestMessage, table);
		}

		private void SetupTableColumns(DataTable table)
		{
			// Every column is added as text, so handlers read values with ToString and Guid.Parse.
			table.Columns.Add("ID");
			table.Columns.Add("ParentID");
			table.Columns.Add("From");
			table.Columns.Add("Subject");
			table.Columns.Add("Date");
			table.Columns.Add("Due By");
			table.Columns.Add("OriginalID");
			table.Columns.Add("LatestID");
		}

		private void ExpandToSelectedNode(TreeList treeList, Guid selectedID)
		{
			// Expanding everything, then collapsing only the roots, leaves reply levels open
			// beneath each collapsed thread.
			treeList.ExpandAll();

			foreach (TreeListNode node in treeList.Nodes)
				node.Collapse(false);

			// Only root nodes are compared, so a previously selected reply is not reselected.
			foreach (TreeListNode node in treeList.Nodes)
			{
				if (Guid.Parse(node.GetValue("ID").ToString()) == selectedID)
				{
					node.Selected = true;
					break;
				}
			}
		}

		private void PopulateTree()
		{
			// Selection is read before the data source is replaced, because the rebuild discards
			// the old nodes.
			Guid selectedID = Guid.Empty;

			if (tlArchivedTasks.Selection.Count > 0)
				selectedID = Guid.Parse(tlArchivedTasks.Selection[0].GetValue("ID").ToString());

			// The lookups are replaced before the loop, so entries from a previous load never
			// survive.
			Tasks = new System.Collections.Generic.Dictionary<Guid, TaskHeader>();
			Messages = new System.Collections.Generic.Dictionary<Guid, TaskMessage>();
			DataTable table = new DataTable();

			SetupTableColumns(table);

			foreach (XPathNavigator taskNav in ArchTasks)
				CreateTaskTree(taskNav, table);

			tlArchivedTasks.DataSource = table;
			// These two columns only drive display and style lookups, so they are hidden from the
			// grid.
			tlArchivedTasks.Columns["OriginalID"].Visible = false;
			tlArchivedTasks.Columns["LatestID"].Visible = false;

			tlArchivedTasks.BestFitColumns();

			ExpandToSelectedNode(tlArchivedTasks, selectedID);

			tlArchivedTasks.Focus();
			// Called directly because the rebuild may not raise FocusedNodeChanged, and the
			// buttons would keep stale states.
			UpdateSelection();
		}

		private void UpdateSelection()
		{
			btnUnArchive.Enabled = false;
			btnReply.Enabled = false;

			// Both buttons stay disabled for zero or several selected rows.
			if (tlArchivedTasks.Selection.Count == 1)
			{
				btnUnArchive.Enabled = true;

				TreeListNode node = tlArchivedTasks.Selection[0];
				Guid selectedID = Guid.Parse(node.GetValue("LatestID").ToString());

				if (node.Expanded)
					selectedID = Guid.Parse(node.GetValue("OriginalID").ToString());

				TaskHeader Task = Tasks[selectedID];

				if (!Messages[selectedID].IsAutoGenerated && (Task.SenderID != null))
					btnReply.Enabled = true;
			}
		}

		private void MarkMessageAsRead(TaskMessage selectedMsg)
		{
			// Already-read messages make no server call and send no unread-count broadcast.
			if (!selectedMsg.IsRead)
			{
				LockInfo LL = Utils.CreateLockInfo(Guid.Empty, "Message", selectedMsg.ID.GetHashCode(), "ArcTsks");

				Utils.ServerPostCall<string>("Message/MarkMessageAsRead",
					new Dictionary<string, object>()
					{
						{"MessageID", selectedMsg.ID},
						{"LockInfo", LL}
					});

				selectedMsg.IsRead = true;
				Program.DoRefresh(new RefreshData("ArchivedTasks-MarkAsRead") { "UPDATE-UNREAD-COUNT" });
			}
		}
		#endregion
	}
}
