/*
 * Manages user groups in a WinForms control. It fetches one XML document from the server and
 * parses it into groups, each with its company and user lists and their link row IDs, then shows
 * them as a tree beside a property grid. DoRefresh drives loading: LoadLists calls the server and
 * copies the parsed LocalData entries into the This* fields, then PopulateTree rebuilds the tree
 * from those fields. Selecting a tree node sets CurrentNode, which the toolbar handlers read to
 * choose between add, save, link, unlink and delete. Edits in the grid set the inherited Changes
 * flag, which SaveChanges and the grid's Validating prompt check before posting anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Dialogs.Managers;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Properties;
using RenveFen.Data.DTO;

namespace RenveFen.Client.UserControls.Managers
{
    /// <summary />
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class UserGroupControl : StatusControl
    {
        // The _currentNode field is used to store the private _currentNode field value.
        private SuperTreeNode _currentNode;

        /// <summary>
        /// Holds the node last selected in tvUserGroups. tvTaxYears_AfterSelect assigns it, and the
        /// add, delete and audit-log handlers read its NodeType, Tag and parents. It is null until
        /// the first selection.
        /// </summary>
        internal SuperTreeNode CurrentNode
        {
            get
            {
                return _currentNode;
            }
            set
            {
                _currentNode = value;
            }
        }

        // The UserGroupControl constructor creates an instance of the UserGroupControl class.

        /// <summary />
        public UserGroupControl()
        {
            // Builds the toolbar, split panel, tree and grid, and wires their events. This must
            // run before anything touches those controls.
            InitializeComponent();

            ToggleNumOpVisibility(true);
        }

        /// <summary>
        ///     The Title property gets the title of the user group control.
        /// </summary>
        /// <value>
        ///     The title.
        /// </value>

        public override string Title
        {
            get
            {
                return "User Groups";
            }
        }

        // The OnLoad(EventArgs) method fires when the control loads.

        /// <summary>
        ///     Raises the <see cref="E:System.Windows.Forms.UserControl.Load" /> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The base load runs first. DoRefresh then does the first server fetch and tree
                // build, so the control is filled as soon as it is shown. Any failure goes to
                // Program.HandleError instead of escaping the load event.
                base.OnLoad(e);

                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #region Overrides
        /// <summary>
        ///     The CanBringToFront(Dictionary&lt;String, String&gt;) method checks if this control matches the requested window.
        /// </summary>
        /// <param name="matchList">The values describing the requested window.</param>
        /// <returns>True if this control matches the requested window.</returns>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // A true result from the base check is kept as is. This method only adds a match on
            // top of it.
            var returnObject = base.CanBringToFront(matchList);
            try
            {
                if (!returnObject && matchList != null)
                {
                    // Matches when the request names "UserGroupManager" as its window type. For
                    // example, {"RequestedWindowType": "UserGroupManager"} gives true, while a map
                    // without that key keeps the base result.
                    if ((matchList.ContainsKey("RequestedWindowType")) && (matchList["RequestedWindowType"] == "UserGroupManager"))
                    {
                        returnObject = true;

                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception is reported here, the value computed so far is still returned.
                Program.HandleError(ex);
            }
            return returnObject;
        }

        /// <summary>
        ///     The RefreshForm(Object, RefreshWindowEventArgs) method refreshes the form.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RefreshWindowEventArgs"/> instance containing the event data.</param>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                // The base handler always runs, whether or not this control reloads afterwards.
                base.RefreshForm(sender, e);

                var process = false;
                if (e.Objects != null)
                {
                    // Reloads only for refresh requests carrying "SELF". A "Window" entry naming
                    // another manager stops it early. {"SELF", "Window": "UserGroupManager"}
                    // reloads, {"SELF"} with no Window reloads, and {"SELF", "Window":
                    // "CompanyManager"} returns without reloading.
                    if ((e.Objects.ContainsKey("SELF")))
                    {
                        if ((e.Objects.ContainsKey("Window")) && (e.Objects["Window"] != "UserGroupManager"))
                            return;
                        process = true;
                    }
                }

                if (process) DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        ///     The DoRefresh() method refreshes the control, usually with new data.
        /// </summary>

        public override void DoRefresh()
        {
            // Clears pending edits first, because the reload throws away whatever the grid held.
            // LoadLists must come before PopulateTree, since the tree is built from the This*
            // fields that LoadLists fills.
            Changes = false;

            LoadLists();

            PopulateTree();

            base.DoRefresh();
        }

        /// <summary>
        ///     The SaveChanges() method saves pending changes. It will return True if saving was successful, and False if not.
        /// </summary>
        /// <returns>
        ///     True if saving was successful, and False if not.
        /// </returns>
        protected override bool SaveChanges()
        {
            // With nothing edited, this reports success without calling the server.
            if (!Changes)
            {
                return true;
            }

            // Only user group root nodes and the Add New action put a UserGroupUI into the grid.
            // With no editor there is nothing to send, and that still counts as success.
            var editor = (UserGroupUI)pgDetails.SelectedObject;
            if (editor == null)
            {
                return true;
            }

            // Only the ID and name are sent. The company and user links are changed through their
            // own server calls, not through this save.
            var userGroup = new UserGroup { ID = editor.UserGroupID, Name = editor.UserGroupName };

            // The lock entry names the "UserGroup" table, the group ID and the "UsrGrpMan" source,
            // and the server receives it alongside the entity.
            var lockInfo = Utils.CreateLockInfo(Guid.Empty, "UserGroup", userGroup.ID, "UsrGrpMan");
            // An ID of 0 is treated as a group not yet stored, so it is added. Any other ID
            // updates the existing group.
            if (userGroup.ID == 0)
            {
                Utils.ServerPostCall<string>("Manager/AddUserGroup", new Dictionary<string, object>
                    {
                        {"UserGroup", userGroup},
                        {"LockInfo", lockInfo}
                    });
            }
            else
            {
                Utils.ServerPostCall<string>("Manager/UpdateUserGroup", new Dictionary<string, object>
                    {
                        { "UserGroup", userGroup },
                        { "LockInfo", lockInfo }
                    });
            }
            // The flag is cleared only after the server call returns. If the call throws, Changes
            // stays set and the exception reaches the caller.
            Changes = false;

            // Broadcasts a "REFRESH" notice tagged "UserGroups-SaveChanges" so other windows can
            // react. This control's own reload happens in the callers, btnSave_Click and
            // pgDetails_Validating.
            Program.DoRefresh(new RefreshData("UserGroups-SaveChanges") { "REFRESH" });
            return true;
        }
        #endregion

        #region Support methods
        /// <summary>
        ///     The ProcessUpdateLocalData(XPathNavigator) method parses incoming XML and returns the local data values.
        /// </summary>
        /// <param name="data">
        ///     The data to parse and process.
        /// </param>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var returnObject = base.ProcessUpdateLocalData(data);

            // This instance, like the Company and User instances below, is created first only so
            // that its XmlElementName can build the XPath. The loop then reuses the variable for
            // each parsed group.
            var userGroup = new UserGroup();

            // Parse all user groups
            var userGroups = new List<UserGroup>();
            // The four maps below are keyed by user group ID, so each group gets its own company
            // list, user list and link-ID map. If the same group ID appears twice, the later
            // entries replace the earlier ones, though userGroups keeps both.
            var companies = new Dictionary<int, List<Company>>();
            var companyUserGroups = new Dictionary<int, Dictionary<int, int>>();

            // Parse all users
            var users = new Dictionary<int, List<User>>();
            var userUserGroups = new Dictionary<int, Dictionary<int, int>>();

            // The XPath pattern is "ugl/<group element>" under the root, then "col/<company
            // element>" and "ul/<user element>" inside each group.
            foreach (XPathNavigator navigator in data.Select("ugl/" + ((XmlObject)userGroup).XmlElementName))
            {
                userGroup = XmlHelpers.CreateFromXML<UserGroup>(navigator);
                userGroups.Add(userGroup);

                var company = new Company();
                var comList = new List<Company>();
                var comIDs = new Dictionary<int, int>();
                foreach (XPathNavigator comNavigator in navigator.Select("col/" + ((XmlObject)company).XmlElementName))
                {
                    company = XmlHelpers.CreateFromXML<Company>(comNavigator);
                    comList.Add(company);
                    // The link row is parsed from the same element as the company. comIDs maps
                    // company ID to link row ID; for company 12 linked by row 305 it stores 12 →
                    // 305. btnDelete_Click later sends that row ID to unlink the company.
                    var ugJoin = XmlHelpers.ParseAndCreateFromXML<CompanyUserGroup>(comNavigator);
                    // If the same company ID appears twice in one group, the later link ID wins
                    // here, while comList keeps both companies.
                    comIDs[ugJoin.CompanyID] = ugJoin.ID;
                }
                // Every parsed group gets an entry, even an empty list. This is what keeps the
                // lookups in PopulateTree from missing a key.
                companies[userGroup.ID] = comList;
                companyUserGroups[userGroup.ID] = comIDs;

                var user = new User();
                var userList = new List<User>();
                var userIDs = new Dictionary<int, int>();
                foreach (XPathNavigator comNavigator in navigator.Select("ul/" + ((XmlObject)user).XmlElementName))
                {
                    user = XmlHelpers.CreateFromXML<User>(comNavigator);
                    userList.Add(user);
                    // Same scheme for users: userIDs maps user ID to the UserUserGroup row ID used
                    // when unlinking a user.
                    var ugJoin = XmlHelpers.ParseAndCreateFromXML<UserUserGroup>(comNavigator);
                    userIDs[ugJoin.UserID] = ugJoin.ID;
                }
                users[userGroup.ID] = userList;
                userUserGroups[userGroup.ID] = userIDs;
            }

            // These five keys are the ones LoadLists casts back to their concrete types. Their
            // names and types must stay in step with that method.
            returnObject["UserGroups"] = userGroups;
            returnObject["Companies"] = companies;
            returnObject["CompanyUserGroups"] = companyUserGroups;
            returnObject["Users"] = users;
            returnObject["UserUserGroups"] = userUserGroups;

            return returnObject;
        }
        #endregion


        /// <summary>
        /// These fields are a snapshot of the last server fetch. PopulateTree and btnSearch_Click
        /// rebuild the tree from them without calling the server again.
        /// </summary>
        private List<UserGroup> ThisUserGroups;
        /// <summary>
        /// Company lists per user group ID.
        /// </summary>
        private Dictionary<int, List<Company>> ThisCompanies;
        /// <summary>
        /// Per group, company ID to CompanyUserGroup row ID.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> ThisCompanyUserGroups;

        /// <summary>
        /// User lists per user group ID.
        /// </summary>
        private Dictionary<int, List<User>> ThisUsers;
        /// <summary>
        /// Per group, user ID to UserUserGroup row ID.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> ThisUserUserGroups;

        private void LoadLists()
        {
            // A single call returns every group with its companies and users. The casts below
            // expect LocalData to hold the entries stored by ProcessUpdateLocalData; a missing key
            // or a different type throws here.
            ParseReceivedXML(Utils.ServerPostCall<string>("Manager/GetUserGroupXML"));

            ThisUserGroups = (List<UserGroup>)LocalData["UserGroups"];
            ThisCompanies = (Dictionary<int, List<Company>>)LocalData["Companies"];
            ThisCompanyUserGroups = (Dictionary<int, Dictionary<int, int>>)LocalData["CompanyUserGroups"];
            ThisUsers = (Dictionary<int, List<User>>)LocalData["Users"];
            ThisUserUserGroups = (Dictionary<int, Dictionary<int, int>>)LocalData["UserUserGroups"];
        }

        /// <summary>
        /// Tells the tree's node kinds apart. The toolbar rules in tvTaxYears_AfterSelect,
        /// btnAddNew_Click and btnDelete_Click branch on this value.
        /// </summary>
        internal enum NodeType
        {
            Root, UserGroup, CompanyRoot, Company, UserRoot, User
        }

        /// <summary>
        /// A TreeNode that also carries its NodeType, so handlers can tell a group from a folder or
        /// a linked item without inspecting Tag.
        /// </summary>
        internal class SuperTreeNode : TreeNode
        {
            public NodeType NodeType { get; set; }
        }

        /// <summary>
        /// The Tag payload for tree nodes. Group nodes fill only UserGroup, company nodes fill
        /// Company and CompanyUserGroupID, and user nodes fill User and UserUserGroupID.
        /// </summary>
        internal class SuperTag
        {
            public UserGroup UserGroup { get; set; }
            public Company Company { get; set; }
            public int? CompanyUserGroupID { get; set; }
            public User User { get; set; }
            public int? UserUserGroupID { get; set; }
        }

        private void PopulateTree()
        {
            // BeginUpdate and EndUpdate bracket the rebuild so the tree repaints once rather than
            // after every added node.
            tvUserGroups.BeginUpdate();

            tvUserGroups.Nodes.Clear();

            foreach (var userGroup in ThisUserGroups)
            {
                // Each group becomes a top-level node of type Root, and its Tag holds the group
                // for the grid editor and the delete and audit handlers.
                var ugNode = new SuperTreeNode
                {
                    Text = userGroup.Name,
                    NodeType = NodeType.Root,
                    Tag = new SuperTag
                    {
                        UserGroup = userGroup
                    }
                };

                // The "Companies" and "Users" folder nodes have no Tag. Handlers reach their group
                // through Parent.
                var companyNode = new SuperTreeNode
                {
                    Text = "Companies",
                    NodeType = NodeType.CompanyRoot
                };
                ugNode.Nodes.Add(companyNode);
                // The indexers throw if a group ID or a listed company ID is missing from the
                // maps. ProcessUpdateLocalData fills both from the same elements, so they normally
                // agree.
                var companyList = ThisCompanies[userGroup.ID];
                var thisCompanyUserGroups = ThisCompanyUserGroups[userGroup.ID];
                foreach (var company in companyList)
                {
                    var comNode = new SuperTreeNode
                    {
                        Text = company.Name,
                        NodeType = NodeType.Company,
                        Tag = new SuperTag
                        {
                            Company = company,
                            CompanyUserGroupID = thisCompanyUserGroups[company.ID]
                        }
                    };
                    companyNode.Nodes.Add(comNode);
                }

                var userNode = new SuperTreeNode
                {
                    Text = "Users",
                    NodeType = NodeType.UserRoot
                };
                ugNode.Nodes.Add(userNode);
                var userList = ThisUsers[userGroup.ID];
                var thisUserUserGroups = ThisUserUserGroups[userGroup.ID];
                foreach (var user in userList)
                {
                    var comNode = new SuperTreeNode
                    {
                        Text = user.FirstName + " " + user.LastName,
                        NodeType = NodeType.User,
                        Tag = new SuperTag
                        {
                            User = user,
                            UserUserGroupID = thisUserUserGroups[user.ID]
                        }
                    };
                    userNode.Nodes.Add(comNode);
                }

                tvUserGroups.Nodes.Add(ugNode);
            }

            tvUserGroups.EndUpdate();
            // The tree always starts collapsed after a rebuild, and the selection and grid are
            // cleared just below.
            tvUserGroups.CollapseAll();

            pgDetails.SelectedObject = null;

            // Add New is enabled only when there are no groups at all. With one or more groups,
            // adding has to start from a selected node, as tvTaxYears_AfterSelect allows.
            if (tvUserGroups.Nodes.Count == 0)
            {
                btnAddNew.Enabled = true;
            }
            else
            {
                btnAddNew.Enabled = false;
            }

            // Nothing is selected after a rebuild, so delete and save start disabled.
            btnDelete.Enabled = false;

            btnSave.Enabled = false;
        }

        /// <summary>
        /// Shows an editor in the grid only for nodes whose Tag holds a UserGroup, which are the
        /// group root nodes. Folder, company and user nodes clear the grid.
        /// </summary>
        private void PopulateObject(SuperTreeNode currentNode)
        {
            UserGroupUI editor = null;

            var tag = currentNode.Tag as SuperTag;
            if (tag?.UserGroup != null)
            {
                editor = new UserGroupUI(tag.UserGroup);
            }
            pgDetails.SelectedObject = editor;
        }
        private void tvTaxYears_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // The cast assumes every node in tvUserGroups is a SuperTreeNode, which holds
                // because PopulateTree adds only those.
                CurrentNode = (SuperTreeNode)tvUserGroups.SelectedNode;

                // Every button is switched off first, then the enabled set for the node type is
                // turned back on. Root enables add, delete, save and audit log; the folders enable
                // add only; company and user nodes enable delete only.
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnSave.Enabled = false;
                btnViewAuditLog.Enabled = false;

                if (CurrentNode != null)
                {

                    PopulateObject(CurrentNode);

                    if ((CurrentNode.NodeType == NodeType.Root) || (CurrentNode.NodeType == NodeType.CompanyRoot) || (CurrentNode.NodeType == NodeType.UserRoot))
                    {
                        btnAddNew.Enabled = true;
                        if (CurrentNode.NodeType == NodeType.Root)
                        {
                            btnDelete.Enabled = true;
                            btnSave.Enabled = true;
                            btnViewAuditLog.Enabled = true;
                        }
                    }
                    else if ((CurrentNode.NodeType == NodeType.Company) || (CurrentNode.NodeType == NodeType.User))
                    {
                        btnDelete.Enabled = true;
                    }
                }
                else
                {
                    pgDetails.SelectedObject = null;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // With no selection or a group selected, this starts a blank group in the grid.
                // SaveChanges decides between add and update from the editor's group ID.
                if ((CurrentNode == null) || (CurrentNode.NodeType == NodeType.Root))
                {
                    var selAnalysis = new UserGroupUI();
                    pgDetails.SelectedObject = selAnalysis;
                    btnSave.Enabled = true;
                }
                else if (CurrentNode.NodeType == NodeType.CompanyRoot)
                {
                    // The Companies folder's parent is the group's Root node, whose Tag holds the
                    // group to link to.
                    var selectedObject = CurrentNode.Parent.Tag as SuperTag;
                    var editor = new LinkCompanySelector { UserGroupID = selectedObject.UserGroup.ID };
                    var result = editor.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        if (editor.SelectedCompanies != null)
                        {
                            // The server is called only when the dialog returned OK with at least
                            // one company selected. A cancel or an empty selection changes
                            // nothing.
                            if (editor.SelectedCompanies.Count > 0)
                            {
                                var lockInfo = Utils.CreateLockInfo(Guid.Empty, "UserGroup", selectedObject.UserGroup.ID, "UsrGrpMan");
                                Utils.ServerPostCall<string>("Manager/LinkCompaniesToUserGroup", new Dictionary<string, object>
                                    {
                                        {"UserGroupID", editor.UserGroupID},
                                        {"Companies", editor.SelectedCompanies},
                                        {"LockInfo", lockInfo}
                                    });
                                // Linking a company is announced as "COMPANY-UPDATED" before this
                                // control reloads. Linking users below only reloads locally.
                                Program.DoRefresh(new RefreshData("UserGroups-LinkCompany") { "COMPANY-UPDATED" });
                                DoRefresh();
                            }
                        }
                    }
                }
                else if (CurrentNode.NodeType == NodeType.UserRoot)
                {
                    // The Users folder's parent is likewise the group's Root node.
                    var selectedObject = CurrentNode.Parent.Tag as SuperTag;
                    var editor = new LinkUserSelector { UserGroupID = selectedObject.UserGroup.ID };
                    var result = editor.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        if (editor.SelectedUsers != null)
                        {
                            if (editor.SelectedUsers.Count > 0)
                            {
                                var lockInfo = Utils.CreateLockInfo(Guid.Empty, "UserGroup", selectedObject.UserGroup.ID, "UsrGrpMan");
                                Utils.ServerPostCall<string>("Manager/LinkUsersToUserGroup", new Dictionary<string, object>
                                    {
                                        {"UserGroupID", editor.UserGroupID},
                                        {"Users", editor.SelectedUsers},
                                        {"LockInfo", lockInfo}
                                    });

                                DoRefresh();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The reload runs only when SaveChanges reports success. It rebuilds the tree from
                // the server, so the new or renamed group appears.
                if (SaveChanges())
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Any answer other than No goes ahead, and the branch taken depends on the
                // selected node type.
                if (XtraMessageBox.Show("Delete selected item?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                if (CurrentNode.NodeType == NodeType.Root)
                {
                    // Deleting a Root node removes the whole group by its ID.
                    var userGroup = (CurrentNode.Tag as SuperTag)?.UserGroup;

                    var lockInfo = Utils.CreateLockInfo(Guid.Empty, "UserGroup", userGroup.ID, "UsrGrpMan");

                    Utils.ServerPostCall<string>("Manager/DeleteUserGroup",
                                                    new Dictionary<string, object>
                                                     {
                                                         {"UserGroupID", userGroup.ID},
                                                         {"LockInfo", lockInfo}
                                                     });
                    DoRefresh();
                    pgDetails.SelectedObject = null;
                }
                else if (CurrentNode.NodeType == NodeType.Company)
                {
                    // A company node sits under the Companies folder under the Root. Parent.Parent
                    // therefore reaches the group, which is used only for the lock entry. The row
                    // removed is the link, not the company itself.
                    var userGroup = (CurrentNode.Parent.Parent.Tag as SuperTag)?.UserGroup;
                    var comUserID = (CurrentNode.Tag as SuperTag)?.CompanyUserGroupID;
                    var comUGID = comUserID.Value;

                    var lockInfo = Utils.CreateLockInfo(Guid.Empty, "UserGroup", userGroup.ID, "UsrGrpMan");

                    Utils.ServerPostCall<string>("Manager/DeleteCompanyUserGroup",
                        new Dictionary<string, object>
                                                     {
                                                         {"CompanyUserGroupID", comUGID},
                                                         {"LockInfo", lockInfo}
                                                     });
                    // Unlinking sends the same "COMPANY-UPDATED" notice as linking, followed by a
                    // local reload.
                    Program.DoRefresh(new RefreshData("UserGroups-UnlinkCompany") { "COMPANY-UPDATED" });
                    DoRefresh();
                    pgDetails.SelectedObject = null;
                }
                else if (CurrentNode.NodeType == NodeType.User)
                {
                    // A user node works the same way: Parent.Parent is the group for the lock, and
                    // only the UserUserGroup row is deleted.
                    var userGroup = (CurrentNode.Parent.Parent.Tag as SuperTag)?.UserGroup;
                    var comUserID = (CurrentNode.Tag as SuperTag)?.UserUserGroupID;
                    var comUGID = comUserID.Value;

                    var lockInfo = Utils.CreateLockInfo(Guid.Empty, "UserGroup", userGroup.ID, "UsrGrpMan");

                    Utils.ServerPostCall<string>("Manager/DeleteUserUserGroup",
                        new Dictionary<string, object>
                                                     {
                                                         {"UserUserGroupID", comUGID},
                                                         {"LockInfo", lockInfo}
                                                     });

                    DoRefresh();
                    pgDetails.SelectedObject = null;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        private void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // This rebuilds the tree from the cached This* fields without calling the server.
                PopulateTree();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void pgDetails_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                // Any value edited in the grid marks the control dirty, and that flag gates
                // SaveChanges and the Validating prompt.
                Changes = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void pgDetails_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                // When the grid loses focus with unsaved edits, the user is asked. Cancel keeps
                // focus in the grid, Yes saves and reloads, and No leaves Changes set without
                // saving.
                if (Changes)
                {
                    e.Cancel = false;
                    var result = XtraMessageBox.Show("Would you like to save your changes?", this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (result == DialogResult.Yes)
                    {
                        // The result of SaveChanges is not checked on this path, and the reload
                        // and grid clear follow in any case.
                        SaveChanges();
                        Changes = false;
                        DoRefresh();
                        pgDetails.SelectedObject = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            try
            {
                // This handler runs from btnViewAuditLog, which is enabled only for Root nodes, so
                // the tag normally carries a group.
                var tag = CurrentNode.Tag as SuperTag;
                if (tag?.UserGroup != null)
                {
                    var userGroup = tag.UserGroup;

                    // The audit viewer is limited to the "UserGroup" table and to entries whose
                    // "UserGroupItemId" flag equals this group's ID. The other search parameters
                    // are passed as null.
                    var tableFilter = new List<string>()
                    {
                        "UserGroup"
                    };

                    var flagFilter = new Dictionary<string, object>()
                    {
                        {"UserGroupItemId", userGroup.ID}
                    };

                    var editor = new AuditViewer(new AuditLogSearchParameters(null, null, tableFilter, null, flagFilter));
                    editor.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #region Component Designer generated code

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton btnSave;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        /// <summary>
        /// Split container with the group tree in Panel1 and the property grid in Panel2.
        /// </summary>
        private SplitContainer BTNVwAudtLog;
        private TreeView tvUserGroups;
        private PropertyGrid pgDetails;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        /// <summary>
        /// Its click is wired to toolStripButton1_Click.
        /// </summary>
        private ToolStripButton btnViewAuditLog;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose, not when called from a
            // finalizer, and the base cleanup always runs after it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a toolbar holding Save, Add New, Delete and View Audit Log, all
        /// disabled at start, above a split of tree and grid. It also wires tree selection to
        /// tvTaxYears_AfterSelect and the grid's edit and validation events to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGroupControl));
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnViewAuditLog = new System.Windows.Forms.ToolStripButton();
            this.BTNVwAudtLog = new System.Windows.Forms.SplitContainer();
            this.tvUserGroups = new System.Windows.Forms.TreeView();
            this.pgDetails = new System.Windows.Forms.PropertyGrid();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BTNVwAudtLog)).BeginInit();
            this.BTNVwAudtLog.Panel1.SuspendLayout();
            this.BTNVwAudtLog.Panel2.SuspendLayout();
            this.BTNVwAudtLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 25);
            this.barDockControlTop.Size = new System.Drawing.Size(756, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 606);
            this.barDockControlBottom.Size = new System.Drawing.Size(756, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 25);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 581);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(756, 25);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 581);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSave,
            this.btnAddNew,
            this.btnDelete,
            this.btnViewAuditLog});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(756, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSave.Enabled = false;
            this.btnSave.Image = Resources.disk;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(23, 22);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Enabled = false;
            this.btnAddNew.Image = Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnViewAuditLog
            // 
            this.btnViewAuditLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnViewAuditLog.Enabled = false;
            this.btnViewAuditLog.Image = ((System.Drawing.Image)(resources.GetObject("btnViewAuditLog.Image")));
            this.btnViewAuditLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnViewAuditLog.Name = "btnViewAuditLog";
            this.btnViewAuditLog.Size = new System.Drawing.Size(23, 22);
            this.btnViewAuditLog.Text = "View Audit Log...";
            this.btnViewAuditLog.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // BTNVwAudtLog
            // 
            this.BTNVwAudtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BTNVwAudtLog.Location = new System.Drawing.Point(0, 25);
            this.BTNVwAudtLog.Name = "BTNVwAudtLog";
            // 
            // BTNVwAudtLog.Panel1
            // 
            this.BTNVwAudtLog.Panel1.Controls.Add(this.tvUserGroups);
            // 
            // BTNVwAudtLog.Panel2
            // 
            this.BTNVwAudtLog.Panel2.Controls.Add(this.pgDetails);
            this.BTNVwAudtLog.Size = new System.Drawing.Size(756, 581);
            this.BTNVwAudtLog.SplitterDistance = 488;
            this.BTNVwAudtLog.TabIndex = 3;
            // 
            // tvUserGroups
            // 
            this.tvUserGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvUserGroups.Location = new System.Drawing.Point(0, 0);
            this.tvUserGroups.Name = "tvUserGroups";
            this.tvUserGroups.Size = new System.Drawing.Size(488, 581);
            this.tvUserGroups.TabIndex = 0;
            this.tvUserGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTaxYears_AfterSelect);
            // 
            // pgDetails
            // 
            this.pgDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgDetails.Location = new System.Drawing.Point(0, 0);
            this.pgDetails.Name = "pgDetails";
            this.pgDetails.Size = new System.Drawing.Size(264, 581);
            this.pgDetails.TabIndex = 0;
            this.pgDetails.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgDetails_PropertyValueChanged);
            this.pgDetails.Validating += new System.ComponentModel.CancelEventHandler(this.pgDetails_Validating);
            // 
            // UserGroupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BTNVwAudtLog);
            this.Controls.Add(this.tsMain);
            this.Name = "UserGroupControl";
            this.Size = new System.Drawing.Size(756, 606);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.BTNVwAudtLog.Panel1.ResumeLayout(false);
            this.BTNVwAudtLog.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BTNVwAudtLog)).EndInit();
            this.BTNVwAudtLog.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
