/*
 * Lets the user list, add, edit and delete company groups in a grid with a property grid beside
 * it. DoRefresh drives a reload: it clears the pending-edit flag, fetches the groups' XML and the
 * designated-entities setting from the server, and redraws the grid. Each row's LocalData carries
 * a "Group" and an "AddDelete" entry filled by ProcessRowLocalData, and the selection and delete
 * handlers read them. Selecting a row or pressing Add New puts a GroupUI, wrapped in a
 * DynamicTypeDescriptor, into the property grid, and any edit there sets Changes. SaveChanges
 * checks the designated-entity rules, posts AddGroup or UpdateGroup with LockInfo, and then asks
 * the whole program to refresh. The designated-entities flag is shared state: LoadLists sets it,
 * GetGroupUiObject uses it to hide a property, and SaveChanges uses it to drop or require the
 * entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Managers
{
    public class GroupControl : StatusControl
    {
        /// <summary>
        /// One logger for every instance of this control; the isDebugEnabled and
        /// isVerboseDebugEnabled checks keep the entry and leave tracing cheap when it is off.
        /// </summary>
        private static LoggerAdapter iLog = LogManagerAdapter.GetLogger(typeof(GroupControl));
        /// <summary>
        /// Stays false until LoadLists has run, so any descriptor built before the first refresh
        /// has no DesignatedEntity property, and a save drops the entity.
        /// </summary>
        private bool _isDesignatedEntitiesEnabled;

        public GroupControl()
        {
            InitializeComponent();

            dgvMain.OverideCellSkinButtons = true;
            ToggleNumOpVisibility(true);
        }

        #region Public Properties

        /// <summary>Gets the title of the Window</summary>
        public override String Title
        {
            get
            {
                try
                {
                    return "Company Groups";
                }
                catch (Exception exception)
                {
                    iLog.Fatal(exception);
                    throw;
                }
            }
        }

        #endregion // Public Properties

        #region Overrides

        /// <summary>
        /// Any failure during load is passed to Program.HandleError instead of escaping the event,
        /// so the control still opens, possibly with an empty grid.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(e);

            try
            {
                base.OnLoad(e);

                // LockInfo is sent with every AddGroup, UpdateGroup and DeleteGroup call, so it
                // must be filled before the user can trigger one of them.
                LockInfo.CalculationType = "Groups";
                LockInfo.ItemID = 1;
                LockInfo.Screen = "GrpMan";

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        /// <summary>
        /// Reports whether this open window can serve a request: it answers yes when the base check
        /// does, or when the request names the window type "GroupManager".
        /// </summary>
        public override Boolean CanBringToFront(Dictionary<String, String> matchList)
        {
            if (iLog.isVerboseDebugEnabled) iLog.FunctionEntry(matchList);
            Boolean ret;

            try
            {
                bool r = base.CanBringToFront(matchList);

                try
                {
                    // A null matchList leaves the base answer in place. For example,
                    // {RequestedWindowType: "GroupManager"} gives true, and {RequestedWindowType:
                    // "Other"} gives whatever the base returned.
                    if (!r && matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType"))
                        {
                            if (matchList["RequestedWindowType"] == "GroupManager")
                            {
                                r = true;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failure inside the key check is reported but not rethrown, so r keeps the
                    // base result and the outer code still returns a value.
                    Program.HandleError(exception);
                }

                ret = r;
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isVerboseDebugEnabled) iLog.FunctionLeave(ret);
            return ret;
        }

        /// <summary>
        /// Reloads only for refresh requests aimed at this screen. Requests with no "SELF" key are
        /// ignored, and the base handler has already run by then.
        /// </summary>
        protected override void RefreshForm(Object sender, RefreshWindowEventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(sender, e);

            try
            {
                base.RefreshForm(sender, e);

                Boolean doRefresh = false;

                if (e.Objects != null)
                {
                    // Worked cases: {SELF} reloads, {SELF, Window=GroupManager} reloads, {SELF,
                    // Window=Other} does not, and a request without SELF never reloads.
                    if (e.Objects.ContainsKey("SELF"))
                    {
                        if (e.Objects.ContainsKey("Window"))
                        {
                            if (e.Objects["Window"] == "GroupManager")
                            {
                                doRefresh = true;
                            }
                        }
                        else
                        {
                            doRefresh = true;
                        }
                    }
                }

                if (doRefresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        /// <summary>
        /// Throws to the caller instead of handling errors itself, so each event handler that calls
        /// it reports the failure through its own catch.
        /// </summary>
        public override void DoRefresh()
        {
            if (iLog.isVerboseDebugEnabled) iLog.FunctionEntry();

            try
            {
                // Clearing Changes first throws away any unsaved property-grid edit. Callers that
                // want to keep an edit must call SaveChanges before this.
                Changes = false;
                // LoadLists must run before PopulateGrid, because the grid is drawn from the
                // freshly parsed XML and the property grid depends on the flag it loads.
                LoadLists();
                PopulateGrid(true);

                base.DoRefresh();
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isVerboseDebugEnabled) iLog.FunctionLeave();
        }

        /// <summary>
        /// Returns true when there is nothing to save, either no pending edit or nothing in the
        /// property grid, so callers carry on as if a save had worked. It returns false only when a
        /// designated-entity rule blocks the save.
        /// </summary>
        protected override Boolean SaveChanges()
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry();
            Boolean ret;

            try
            {
                if (!Changes)
                {
                    ret = true;
                }
                else if (pgMain.SelectedObject == null)
                {
                    ret = true;
                }
                else
                {
                    // In this control the property grid is only ever given DynamicTypeDescriptor
                    // objects built by GetGroupUiObject, so the descriptor's Component is the
                    // GroupUI the user edited.
                    GroupUI newGroupUI = (pgMain.SelectedObject as DynamicTypeDescriptor).Component as GroupUI;

                    // Populate a Group structure with the values from the property grid
                    Group newGroup = new Group
                    {
                        ID = newGroupUI.GroupID,
                        Name = newGroupUI.GroupName,
                        ForeignCompanyTax = newGroupUI.ForeignCompanyTax,
                        StartingRate = newGroupUI.StartingRate,
                        ExcludeFromAllCompaniesList = newGroupUI.ExcludeFromAllCompaniesList,
                        SortMode = newGroupUI.SortMode,
                        IsTaxPayer = newGroupUI.IsTaxPayer,
                        IsCBCGroup = newGroupUI.IsCBCGroup,
                        DesignatedEntity = (_isDesignatedEntitiesEnabled ? newGroupUI.DesignatedEntity : null),
                    };

                    // Designated-entity rules are checked before any server call. A tax payer
                    // needs an entity, but only while the feature is enabled. A non-tax-payer may
                    // never have one. After a rule failure the method returns false with
                    // Changes left set, so the edit stays pending.
                    if (_isDesignatedEntitiesEnabled && newGroupUI.IsTaxPayer && newGroupUI.DesignatedEntity == null)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(
                            "You have to pick a Designated Entity for a group marked as a Tax Payer.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);

                        ret = false;
                    }
                    else if (newGroupUI.DesignatedEntity != null && !newGroupUI.IsTaxPayer)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(
                            "You cannot pick a Designated Entity for a group not marked as a Tax Payer.",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);

                        ret = false;
                    }
                    else
                    {
                        // An ID of 0 is treated as a group not yet stored, such as one from Add
                        // New, and goes to AddGroup. Any other ID updates the existing group.
                        if (newGroup.ID == 0)
                        {
                            Utils.ServerPostCall<string>("Group/AddGroup", new Dictionary<string, object> { { "Group", newGroup }, { "LockInfo", LockInfo } });
                        }
                        else
                        {
                            Utils.ServerPostCall<string>("Group/UpdateGroup", new Dictionary<string, object> { { "Group", newGroup }, { "LockInfo", LockInfo } });
                        }

                        // Changes is cleared only after the server call returns. If the call
                        // throws, the exception is rethrown with Changes still true, so the edit
                        // stays pending.
                        Changes = false;

                        // Asks the program to refresh its windows after the save, so other open
                        // screens that show groups can reload.
                        Program.DoRefresh(new RefreshData("Group-SaveChanges") { "REFRESH" });

                        ret = true;
                    }
                }
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave(ret);
            return ret;
        }

        /// <summary>
        /// Passes the update data straight to the base class and adds only entry and leave tracing
        /// around it.
        /// </summary>
        protected override Dictionary<String, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            if (iLog.isVerboseDebugEnabled) iLog.FunctionEntry(data);
            Dictionary<String, Object> ret;

            try
            {
                ret = base.ProcessUpdateLocalData(data);
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isVerboseDebugEnabled) iLog.FunctionLeave(ret);
            return ret;
        }

        /// <summary>
        /// Extends the base row data with the parsed group and its add/delete flags. The selection
        /// and delete handlers read these keys later.
        /// </summary>
        protected override Dictionary<String, Object> ProcessRowLocalData(Int32 rowIndex, XPathNavigator data)
        {
            if (iLog.isVerboseDebugEnabled) iLog.FunctionEntry(rowIndex, data);
            Dictionary<String, Object> ret;

            try
            {
                Dictionary<String, Object> localData = base.ProcessRowLocalData(rowIndex, data);

                // When data is null, only the base entries come back. Selecting such a row then
                // shows a blank Group, and Delete does nothing for it.
                if (data != null)
                {
                    // Populate the group from the XML obtained
                    Group group = data.ParseAndCreateFromXML<Group>();
                    localData["Group"] = group;

                    // Attach the Designated Entity when one is present
                    Company company = data.ParseAndCreateFromXML<Company>("grp");
                    if (company.ID != 0)
                    {
                        group.DesignatedEntity = company;
                        localData["Group"] = group;
                    }

                    // The AddDelete entry decides whether the selection handler enables the Delete
                    // button for this row.
                    localData["AddDelete"] = data.ParseAndCreateFromXML<AddDelete>();
                }

                ret = localData;
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isVerboseDebugEnabled) iLog.FunctionLeave(ret);
            return ret;
        }

        #endregion // Overrides

        #region Functionality

        /// <summary>Loads the groups and the designated entities setting from the server</summary>
        private void LoadLists()
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry();

            try
            {
                // The groups are parsed before the flag is read. The flag is fetched again on
                // every refresh, so a change to the setting on the server shows up at the next
                // reload.
                ParseReceivedXML(Utils.ServerPostCall<String>("Group/GetGroupXML", null));
                _isDesignatedEntitiesEnabled = Utils.ServerPostCall<Boolean>("Manager/IsDesignatedEntitiesEnabled", null);
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave();
        }

        private void PopulateGrid(Boolean doRedraw)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(doRedraw);

            try
            {
                // Rebuilds dgvMain from the parsed data. doRedraw is passed through unchanged from
                // DoRefresh, which always passes true.
                DrawGrid(dgvMain, doRedraw, false);

                // With no rows there is no selection left to clear, so the property grid is
                // emptied directly and no stale group stays on screen.
                if (dgvMain.Rows.Count <= 0)
                {
                    pgMain.SelectedObject = null;
                }
                else
                {
                    dgvMain.CurrentCell = null; // Since SelectionChanged is triggered this will clear values if there are no rows
                }
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave();
        }

        /// <summary>
        /// Builds a new descriptor on each call, so the DesignatedEntity property is shown or
        /// hidden according to the flag as it stands now. A null group gives a blank GroupUI for
        /// Add New.
        /// </summary>
        private DynamicTypeDescriptor GetGroupUiObject(Group group = null)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(group);
            DynamicTypeDescriptor ret;

            try
            {
                DynamicTypeDescriptor converter = new DynamicTypeDescriptor(typeof(GroupUI));
                if (!_isDesignatedEntitiesEnabled)
                {
                    // With the feature off, the property is taken out of the descriptor, so the
                    // user cannot see or set a designated entity.
                    converter.RemoveProperty("DesignatedEntity");
                }

                ret = converter.FromComponent(group == null ? new GroupUI() : new GroupUI(group));
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave(ret);
            return ret;
        }

        private void PopulateObject(Group group)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(group);

            try
            {
                // Round-trips StartingRate through PercentageFormat with the invariant culture, so
                // the value holds only the precision that format keeps. For example, a two-decimal
                // format turns 12.3456 into 12.35. Group is a reference type, so this also changes
                // the Group stored in the row's LocalData.
                group.StartingRate = decimal.Parse(
                    group.StartingRate.ToString(PercentageFormat, CultureInfo.InvariantCulture),
                    CultureInfo.InvariantCulture);

                pgMain.SelectedObject = GetGroupUiObject(group);
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave();
        }

        #endregion // Functionality

        #region Event Handlers

        /// <summary>
        /// Offers a blank group for entry. Changes is not set until a property is edited, so saving
        /// an untouched blank group posts nothing.
        /// </summary>
        private void btnAddNew_Click(Object sender, EventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(sender, e);

            try
            {
                pgMain.SelectedObject = GetGroupUiObject();
                btnSave.Enabled = true;
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        private void btnSave_Click(Object sender, EventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(sender, e);

            try
            {
                // SaveChanges returns false after a rule failure, so the screen reloads only when
                // the save goes ahead, and a rejected edit stays pending.
                if (SaveChanges())
                {
                    DoRefresh();
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        /// <summary>
        /// Deletes the selected group after a Yes/No confirmation. Rows with no parsed or populated
        /// Group return quietly, with no server call.
        /// </summary>
        private void btnDelete_Click(Object sender, EventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(sender, e);

            try
            {

                if (DevExpress.XtraEditors.XtraMessageBox.Show(
                    "Delete selected record?",
                    Text,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                Row row = dgvMain.CurrentRow.Tag as Row;
                if (row == null)
                {
                    return;
                }

                Group group = null;
                if (row.LocalData.ContainsKey("Group"))
                {
                    group = row.LocalData["Group"] as Group;
                }

                if (group == null || !group.IsPopulated)
                {
                    return;
                }

                // The delete is sent by group ID together with LockInfo. A server failure ends up
                // in Program.HandleError, and no refresh happens.
                Utils.ServerPostCall<String>("Group/DeleteGroup", new Dictionary<string, object> { { "GroupID", group.ID }, { "LockInfo", LockInfo } });
                
                // DoRefresh redraws the grid first. The property grid is then cleared, so the
                // deleted group's values do not stay on screen.
                DoRefresh();
                pgMain.SelectedObject = null;
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        /// <summary>
        /// Keeps the property grid and the two toolbar buttons in step with the selected row.
        /// </summary>
        private void dgvMain_SelectionChanged(Object sender, EventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(sender, e);

            try
            {
                // Selection events raised while the grid is being redrawn are ignored, so rows
                // that are not fully built are never loaded into the property grid.
                if (dgvMain.Redrawing)
                {
                    return;
                }

                // Both buttons start disabled. Each early return below leaves them off, and only
                // the checks that follow turn them back on.
                btnSave.Enabled = false;
                btnDelete.Enabled = false;

                if (dgvMain.SelectedRows.Count == 0)
                {
                    pgMain.SelectedObject = null;
                    return;
                }

                Row row = dgvMain.SelectedRows[0].Tag as Row;
                if (row == null)
                {
                    return;
                }

                AddDelete addDelete = null;
                if (row.LocalData.ContainsKey("AddDelete"))
                {
                    addDelete = row.LocalData["AddDelete"] as AddDelete;
                }

                // Delete is allowed only when the row's AddDelete data is populated and its Delete
                // flag is set.
                if (addDelete != null && addDelete.IsPopulated && addDelete.Delete)
                {
                    btnDelete.Enabled = true;
                }

                // When the row has no "Group" entry, an empty Group is shown instead, and Save
                // stays available so it can be stored as a new group.
                Group group = new Group();
                if (row.LocalData.ContainsKey("Group"))
                {
                    group = row.LocalData["Group"] as Group;
                }

                PopulateObject(group);

                btnSave.Enabled = true;
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        /// <summary>
        /// Any edit in the property grid marks the screen as having a pending change. SaveChanges
        /// and pgMain_Validating depend on this flag.
        /// </summary>
        private void pgMain_PropertyValueChanged(Object s, PropertyValueChangedEventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(s, e);

            try
            {
                Changes = true;
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        private void pgMain_Validating(Object sender, CancelEventArgs e)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(sender, e);

            try
            {
                if (Changes)
                {
                    DialogResult result;

                    // Leaving the property grid with pending edits asks the user whether to save.
                    // Cancel keeps focus in the grid, No discards nothing but lets focus move, and
                    // Yes saves and reloads. If the designated-entity rules block the save, focus
                    // stays in the grid and the edit stays pending.
                    e.Cancel = false;
                    result = DevExpress.XtraEditors.XtraMessageBox.Show(
                        "Would you like to save your changes?",
                        Text,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);

                    // Cancel keeps focus in the property grid and leaves Changes untouched. A No
                    // answer skips both branches, so Changes stays true and the prompt comes back
                    // the next time focus leaves, until a refresh clears it.
                    if (result == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (result == DialogResult.Yes)
                    {
                        if (!SaveChanges())
                        {
                            e.Cancel = true;
                            return;
                        }
                        // After a successful save the grid is reloaded and the property grid
                        // emptied, so the next selection shows the data as the server now holds
                        // it.
                        Changes = false;
                        DoRefresh();
                        pgMain.SelectedObject = null;
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
            finally
            {
                if (iLog.isDebugEnabled) iLog.FunctionLeave();
            }
        }

        #endregion // Event Handlers

        /// <summary>
        /// Releases the designer's component container only on an explicit dispose. Finalizer calls
        /// go straight to the base.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry(disposing);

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
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave();
        }


        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            if (iLog.isDebugEnabled) iLog.FunctionEntry();

            try
            {
                this.components = new System.ComponentModel.Container();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnSave = new System.Windows.Forms.ToolStripButton();
                this.btnAddNew = new System.Windows.Forms.ToolStripButton();
                this.btnDelete = new System.Windows.Forms.ToolStripButton();
                this.pgMain = new System.Windows.Forms.PropertyGrid();
                this.dgvMain = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.splitContainer1 = new System.Windows.Forms.SplitContainer();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
                this.splitContainer1.Panel1.SuspendLayout();
                this.splitContainer1.Panel2.SuspendLayout();
                this.splitContainer1.SuspendLayout();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSave,
            this.btnAddNew,
            this.btnDelete});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(1077, 31);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "toolStrip1";
                // 
                // btnSave
                // 
                this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnSave.Enabled = false;
                this.btnSave.Image = global::RenveFen.Client.Properties.Resources.disk;
                this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnSave.Name = "btnSave";
                this.btnSave.Size = new System.Drawing.Size(29, 28);
                this.btnSave.Text = "Save";
                this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
                // 
                // btnAddNew
                // 
                this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
                this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnAddNew.Name = "btnAddNew";
                this.btnAddNew.Size = new System.Drawing.Size(29, 28);
                this.btnAddNew.Text = "Add New";
                this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
                // 
                // btnDelete
                // 
                this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnDelete.Enabled = false;
                this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
                this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnDelete.Name = "btnDelete";
                this.btnDelete.Size = new System.Drawing.Size(29, 28);
                this.btnDelete.Text = "Delete";
                this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
                // 
                // pgMain
                // 
                this.pgMain.Dock = System.Windows.Forms.DockStyle.Fill;
                this.pgMain.LineColor = System.Drawing.SystemColors.ControlDark;
                this.pgMain.Location = new System.Drawing.Point(0, 0);
                this.pgMain.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.pgMain.Name = "pgMain";
                this.pgMain.Size = new System.Drawing.Size(428, 860);
                this.pgMain.TabIndex = 0;
                this.pgMain.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgMain_PropertyValueChanged);
                this.pgMain.Validating += new System.ComponentModel.CancelEventHandler(this.pgMain_Validating);
                // 
                // dgvMain
                // 
                this.dgvMain.AllowUserToAddRows = false;
                this.dgvMain.AllowUserToDeleteRows = false;
                this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                this.dgvMain.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvMain.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
                this.dgvMain.Location = new System.Drawing.Point(0, 0);
                this.dgvMain.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.dgvMain.MultiSelect = false;
                this.dgvMain.Name = "dgvMain";
                this.dgvMain.ReadOnly = true;
                this.dgvMain.RowHeadersWidth = 51;
                this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
                this.dgvMain.Size = new System.Drawing.Size(644, 860);
                this.dgvMain.TabIndex = 0;
                this.dgvMain.SelectionChanged += new System.EventHandler(this.dgvMain_SelectionChanged);
                // 
                // splitContainer1
                // 
                this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
                this.splitContainer1.Location = new System.Drawing.Point(0, 31);
                this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.splitContainer1.Name = "splitContainer1";
                // 
                // splitContainer1.Panel1
                // 
                this.splitContainer1.Panel1.Controls.Add(this.dgvMain);
                // 
                // splitContainer1.Panel2
                // 
                this.splitContainer1.Panel2.Controls.Add(this.pgMain);
                this.splitContainer1.Size = new System.Drawing.Size(1077, 860);
                this.splitContainer1.SplitterDistance = 644;
                this.splitContainer1.SplitterWidth = 5;
                this.splitContainer1.TabIndex = 2;
                // 
                // GroupControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.splitContainer1);
                this.Controls.Add(this.tsMain);
                this.Margin = new System.Windows.Forms.Padding(3, 12, 3, 12);
                this.Name = "GroupControl";
                this.Size = new System.Drawing.Size(1077, 891);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.splitContainer1, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
                this.splitContainer1.Panel1.ResumeLayout(false);
                this.splitContainer1.Panel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
                this.splitContainer1.ResumeLayout(false);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception exception)
            {
                iLog.Fatal(exception);
                throw;
            }

            if (iLog.isDebugEnabled) iLog.FunctionLeave();
        }

        #endregion // Designer Generated Code

        #region Control Fields
        /// <summary>
        /// Designer container for non-visual components, released in Dispose.
        /// </summary>
        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton btnSave;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Each row's Tag holds a Row whose LocalData carries the "Group" and "AddDelete" entries.
        /// MultiSelect is off, so SelectedRows[0] is the only selection.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvMain;
        /// <summary>
        /// Holds either null or a DynamicTypeDescriptor that wraps a GroupUI. SaveChanges relies on
        /// that shape when it reads the edited values back.
        /// </summary>
        private PropertyGrid pgMain;
        #endregion // Control Fields
    }
}
