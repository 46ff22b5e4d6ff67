/*
 * Shows a Windows Forms dialog, built on SelectorBaseForm, where one user is picked from a list as
 * a message recipient. The caller assigns UserList, and optionally SelectedUser, before the dialog
 * loads. PopulateList fills lvItems with one row per user, stores each User in its row's Tag, and
 * preselects the row whose ID matches SelectedUser. DoSelect copies the first selected row's User
 * back into SelectedUser before the base selection handling runs, and the selection-changed
 * handler enables btnSelect only while a row is selected. Most members trace their entry and exit
 * through one static logger.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using RenveFen.Data;
using RenveFen.Client.Forms.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// Select a list of users for the message.
    /// </summary>
    public class MessageUserSelector : SelectorBaseForm
    {
        #region Class Member Declarations
        /// <summary>
        /// Gets/sets the User List.
        /// </summary>
        public List<User> UserList
        {
            // The getter is private, so outside code can only assign the list and cannot read it
            // back through this property.
            private get
            {
                LoggerAdapter.Get().TraceDebug("get_UserList()");
                List<User> _ = default;

                // The local is assigned before the return so that the trace in the finally block
                // records the value actually returned.
                try
                {
                    _ = m_userList;
                    return _;
                }
                finally
                {
                    LoggerAdapter.Get().TraceDebug("get_UserList() returns {@ret}", 
                        new { ret= _ });
                }
            }
            set
            {
                LoggerAdapter.Get().TraceDebug("set_UserList(List`1)", 
                    new { value= value });
                try
                {
                    m_userList = value;
                }
                finally
                {
                    LoggerAdapter.Get().TraceDebug("set_UserList(List`1) returns");
                }
            }
        }

        /// <summary>
        /// Gets or sets selected user.
        /// </summary>
        public User SelectedUser
        {
            get
            {
                LoggerAdapter.Get().TraceDebug("get_SelectedUser()");
                User _ = default;

                try
                {
                    _ = m_selectedUser;
                    return _;
                }
                finally
                {
                    LoggerAdapter.Get().TraceDebug("get_SelectedUser() returns {@ret}", 
                        new { ret= _ });
                }
            }
            set
            {
                LoggerAdapter.Get().TraceDebug("set_SelectedUser(User)", 
                    new { value= value });
                try
                {
                    m_selectedUser = value;
                }
                finally
                {
                    LoggerAdapter.Get().TraceDebug("set_SelectedUser(User) returns");
                }
            }
        }

        /// <summary>
        /// This stays null until a caller assigns UserList; PopulateList then replaces null with an
        /// empty list.
        /// </summary>
        private List<User> m_userList = default;
        /// <summary>
        /// A null value means no row is preselected, and DoSelect leaves it unchanged if nothing is
        /// selected.
        /// </summary>
        private User m_selectedUser = default;
        /// <summary>
        /// Nothing is ever added to this container here, so Dispose checks it for null before
        /// disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        public MessageUserSelector()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        #region Class Event Handling
        /// <summary>
        /// Load data into the form
        /// </summary>
        protected override void LoadData()
        {
            LoggerAdapter.Get().TraceVerbose("LoadData()");
            try
            {
                base.LoadData();
            }
            finally
            {
                LoggerAdapter.Get().TraceVerbose("LoadData() returns");
            }
        }//LoadData

        /// <summary>
        /// Populate the list box with the results of the search
        /// </summary>
        protected override void PopulateList()
        {
            LoggerAdapter.Get().TraceVerbose("PopulateList()");
            try
            {
                // Replacing null with an empty list makes the loop below run zero times, so the
                // dialog shows an empty list instead of throwing.
                if (UserList == null)
                {
                    UserList = new List<User>();
                }
                // The suffix is set only for a user whose Email equals "" and is reset after each
                // row. For example, a user named Ann Lee with an empty Email shows "Ann Lee  No
                // email address" (two spaces), and with any other Email shows "Ann Lee " (trailing
                // space). A null Email is not equal to "", so it gets no suffix.
                string noEmail = "";

                // Clearing first keeps repeated calls from adding the same users twice.
                lvItems.Items.Clear();
                foreach (User user in UserList)
                {
                    if (user.Email == "")
                        noEmail = " No email address";
                    // The Tag holds the User so that DoSelect can get it back from the selected
                    // row.
                    ListViewItem lvItem = new ListViewItem(user.FirstName + " " + user.LastName + " " + noEmail) { Tag = user };
                    noEmail = "";
                    lvItems.Items.Add(lvItem);
                    if (SelectedUser != null)
                    {
                        // Matching by ID rather than by reference lets a different User instance
                        // with the same ID still be preselected.
                        if (SelectedUser.ID == user.ID)
                        {
                            lvItem.Selected = true;
                            lvItem.Focused = true;
                        }
                    }
                }

                base.PopulateList();

                // This only ever enables the button; disabling it when nothing is selected is left
                // to lvItems_SelectedIndexChanged.
                if (lvItems.SelectedItems.Count > 0)
                    btnSelect.Enabled = true;

            }
            finally
            {
                LoggerAdapter.Get().TraceVerbose("PopulateList() returns");
            }
        }//PopulateList

        /// <summary>
        /// Select the user
        /// </summary>
        protected override void DoSelect()
        {
            LoggerAdapter.Get().TraceVerbose("DoSelect()");
            try
            {
                // Only the first selected row is used; with no selection, SelectedUser keeps its
                // earlier value.
                if (lvItems.SelectedItems.Count > 0)
                {
                    // The cast relies on PopulateList having put a User in every row's Tag.
                    User user = (User)lvItems.SelectedItems[0].Tag;
                    this.SelectedUser = user;
                }
                base.DoSelect();
            }
            finally
            {
                LoggerAdapter.Get().TraceVerbose("DoSelect() returns");
            }

        }

        /// <summary>
        /// If the user selects a different row, enable or disable the select button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoggerAdapter.Get().TraceVerbose("lvItems_SelectedIndexChanged(Object, EventArgs)", 
                new { sender= sender, e= e });
            try
            {
                if (lvItems.SelectedItems.Count > 0)
                    btnSelect.Enabled = true;
                else
                    btnSelect.Enabled = false;
            }
            catch (Exception ex)
            {
                // The error is reported through Program.HandleError at Medium severity instead of
                // escaping from the event handler.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
            finally
            {
                LoggerAdapter.Get().TraceVerbose("lvItems_SelectedIndexChanged(Object, EventArgs) returns");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            LoggerAdapter.Get().TraceVerbose("Dispose(Boolean)", 
                new { disposing= disposing });
            try
            {
            // Owned components are released only on an explicit dispose, while base.Dispose runs
            // in both cases.
            if (disposing) 
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            }
            finally
            {
                LoggerAdapter.Get().TraceVerbose("Dispose(Boolean) returns");
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            LoggerAdapter.Get().TraceVerbose("InitializeComponent()");
            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageUserSelector));
                this.SuspendLayout();
                // 
                // lvItems
                // 
                this.lvItems.Size = new System.Drawing.Size(314, 307);
                this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
                // 
                // lblListTitle
                // 
                this.lblListTitle.Size = new System.Drawing.Size(40, 13);
                this.lblListTitle.Text = "Users :";
                // 
                // btnCancel
                // 
                this.btnCancel.Location = new System.Drawing.Point(251, 338);
                // 
                // btnSelect
                // 
                this.btnSelect.Location = new System.Drawing.Point(170, 338);
                // 
                // MessageUserSelector
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.ClientSize = new System.Drawing.Size(338, 373);
                this.Name = "MessageUserSelector";
                this.Text = "Select user to send to";
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            finally
            {
                LoggerAdapter.Get().TraceVerbose("InitializeComponent() returns");
            }
        }
        #endregion
        /// <summary>
        /// One logger is created per type and shared by all instances of the dialog.
        /// </summary>
        private static LoggerAdapter LoggerAdapter = LogManagerAdapter.GetLogger(typeof(MessageUserSelector));

    }
}
