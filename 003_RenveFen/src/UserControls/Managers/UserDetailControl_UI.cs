/*
 * Lists users in a read-only grid, filters the rows by search text and role, and edits the
 * selected user in a property grid. On load, DoRefresh clears Changes, fetches the user XML and
 * the JSON schema through LoadLists, and then redraws and filters the rows in PopulateGrid.
 * ProcessUpdateLocalData adds a SchemaData entry to the local data dictionaries, and
 * ProcessRowLocalData adds User and AddDelete entries to each row's dictionary; the other methods
 * read these back by the same nameof keys. Selecting a row builds a UserUI for pgMain, and any
 * edit sets Changes. The Save button and leaving the grid both route through SaveChanges and then
 * DoRefresh.
 */
namespace RenveFen.UserControls.Managers
{
    using System;
    using System.Collections.Generic;
    using Data;
    using Data.Grid;
    using Data.JsonSchemas;
    using DevExpress.XtraEditors;
    using Helpers;
    using Helpers.GridView;
    using Helpers.PropertyEditor;
    using Newtonsoft.Json;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using Helpers.Events;
    using RenveFen.UserControls.Base;
    using RenveFen.UserControls.JsonSchemaEditors;
    using System.Globalization;
    using Utilities;
    using Utilities.Xml;
    using System.ComponentModel;
    using System.Linq;

    public partial class UserDetailControl : StatusControl
    {
        #region Instance Attributes

        /// <summary>
        /// Schema store data, reloaded by every LoadLists call and replaced after the customise
        /// dialog is confirmed; it is passed into each UserUI built from a grid row.
        /// </summary>
        private JsonSchemaStoreData _jsonSchemaStoreData;

        #endregion

        #region Constructor

        public UserDetailControl()
        {
            this.InitializeComponent();
            this.dgvMain.OverideCellSkinButtons = true;
            ToggleNumOpVisibility(true);
        }

        #endregion

        #region Overrides

        public override String Title
        {
            get
            {
                return "Users";
            }
        }

        /// <summary>
        /// DoRefresh runs before the role combo is filled, so the combo is rebuilt from a separate
        /// server call on each load.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                this.DoRefresh();

                this.btnAddNew.Enabled = true;

                // Get Roles List
                var roles = XmlHelpers.ParseAndCreateListFromXML<Role>(
                    new XPathDocument(new StringReader(Utils.ServerPostCall<String>("Manager/GetRoleListXML"))).CreateNavigator(), "rl").Select(r => r.Value).ToList();

                // Load other combos
                this.ddlSearchRoles.Items.Clear();
                // The empty first entry means "no role filter", because PopulateGrid ignores a
                // selected item whose text is empty. The items are cleared first so that repeated
                // loads don't duplicate the roles.
                this.ddlSearchRoles.Items.Add(String.Empty);
                foreach (var s in roles)
                    this.ddlSearchRoles.Items.Add(s);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Matches when the base class does or when matchList asks for the "UserManager" window
        /// type; an exception is logged and the result found so far is returned.
        /// </summary>
        public override Boolean CanBringToFront(Dictionary<String, String> matchList)
        {
            var found = base.CanBringToFront(matchList);

            try
            {
                if (!found && matchList != null)
                    if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "UserManager")
                        found = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return found;
        }

        /// <summary>
        /// Refreshes only when e.Objects is non-null and either has no "Window" key or that key
        /// equals "UserManager". For example, {"Window":"RoleManager"} is ignored, while
        /// {"Other":"x"} refreshes. A null Objects never refreshes.
        /// </summary>
        protected override void RefreshForm(Object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                var isRefresh = false;
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("Window") && e.Objects["Window"] != "UserManager")
                    {
                        // Ignore
                    }
                    else
                        isRefresh = true;
                }

                if (isRefresh)
                    this.DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        #region Data Methods

        /// <summary>
        /// Clearing Changes first discards any pending edit without a prompt. LoadLists must run
        /// before PopulateGrid, because it clears the search inputs that the filter reads.
        /// </summary>
        public override void DoRefresh()
        {
            this.Changes = false;

            LoadLists();
            PopulateGrid();

            base.DoRefresh();
        }

        /// <summary>
        /// SchemaData is parsed from the whole received document and later read back by LoadLists
        /// under the same key.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<String, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            localData[nameof(SchemaData)] = XmlHelpers.ParseAndCreateFromXML<SchemaData>(data, null);
            return localData;
        }

        /// <summary>
        /// A null row node gets only the base entries, so PopulateGrid and delete skip that row,
        /// and selecting it shows a blank User.
        /// </summary>
        protected override Dictionary<String, Object> ProcessRowLocalData(Int32 rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
                return localData;

            localData[nameof(User)] = XmlHelpers.ParseAndCreateFromXML<User>(data, null);
            localData[nameof(AddDelete)] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);

            return localData;
        }

        private void LoadLists()
        {
            ParseReceivedXML(Utils.ServerPostCall<String>("Manager/GetUserXML"));
            var schemaData = LocalData[nameof(SchemaData)] as SchemaData;
            // The decoded schema is used to build every UserUI from a row, and it is what the
            // customise dialog edits.
            _jsonSchemaStoreData = JsonConvert.DeserializeObject<JsonSchemaStoreData>(schemaData.EncodedSchemaData);

            // Resetting both filters makes the following PopulateGrid show every populated row.
            this.txtSearch.Text = String.Empty;
            this.ddlSearchRoles.SelectedItem = String.Empty;
        }

        private void PopulateGrid()
        {
            this.DrawGrid((RedrawingDataGridView)dgvMain, true, false);

            // Once set, show stays true. Because the search inputs don't change inside the loop,
            // either every populated row takes the combined branch or none does.
            var show = false;

            foreach (DataGridViewRow row in this.dgvMain.Rows)
            {
                // Skips only this row; later rows are still filtered.
                if (row.Tag is not Row r)
                    continue;

                User user = null;
                
                if (r.LocalData.ContainsKey(nameof(User)))
                    user = r.LocalData[nameof(User)] as User;

                // Skips this row too, when it has no populated user.
                if (user == null || !user.IsPopulated)
                    continue;

                Boolean? searchResult = null;

                // DO Combined Search
                if (!String.IsNullOrEmpty(this.txtSearch.Text) &&
                    this.ddlSearchRoles.SelectedItem != null && !String.IsNullOrEmpty(this.ddlSearchRoles.SelectedItem.ToString()))
                {
                    // First condition
                    show = true;
                    var list = new List<String> { user.UserName.ToUpperInvariant(), user.FirstName.ToUpperInvariant(), user.LastName.ToUpperInvariant() };
                    var request = this.txtSearch.Text.ToUpperInvariant();
                    // Case-insensitive substring match on user name, first name or last name:
                    // "smi" matches "Smith".
                    searchResult = list.Any(str => str.Contains(request));

                    // With both filters set, a row is visible only if the text matches and its
                    // roles include the selected role.
                    if (searchResult == true)
                    {
                        // Combine with second condition
                        var req = this.ddlSearchRoles.SelectedItem.ToString().ToLower(CultureInfo.InvariantCulture);
                        var arry = user.RolesAsArray.Select(s => s.ToLower()).ToArray();
                        searchResult = arry.Contains(req);
                    }
                    else
                        searchResult = false;
                }

                // Reached only when at most one filter is set, so the text and role checks below
                // never overwrite each other.
                if (!show)
                {
                    if (!String.IsNullOrEmpty(this.txtSearch.Text))
                    {
                        var request = this.txtSearch.Text.ToUpperInvariant();
                        var list = new List<String> { user.UserName.ToUpperInvariant(), user.FirstName.ToUpperInvariant(), user.LastName.ToUpperInvariant() };

                        searchResult = list.Any(str => str.Contains(request));
                    }

                    if (this.ddlSearchRoles.SelectedItem != null && !String.IsNullOrEmpty(this.ddlSearchRoles.SelectedItem.ToString()))
                    {
                        var request = this.ddlSearchRoles.SelectedItem.ToString().ToLower(CultureInfo.InvariantCulture);
                        var arry = user.RolesAsArray.Select(s => s.ToLower()).ToArray();
                        searchResult = arry.Contains(request);
                    }
                }

                // Example: text "an" and no role gives true for "Dana" and false for "Lee"; with
                // no filters the result is null, so the row is visible.
                row.Visible = searchResult ?? true;
            }

            // With rows present, clearing the current cell leaves no row selected; with none, the
            // property grid is emptied directly.
            if (this.dgvMain.Rows.Count > 0)
                this.dgvMain.CurrentCell = null;
            else
                this.pgMain.SelectedObject = null;
        }

        private void PopulateObject(User user)
        {
            this.pgMain.SelectedObject = this.GetUserUiObject(user, _jsonSchemaStoreData);
        }

        /// <summary>
        /// Wraps the UserUI in a DynamicTypeDescriptor so the Password property can be removed
        /// under AD; SaveChanges unwraps it again through Component. With no user, a blank UserUI
        /// is created without schema data.
        /// </summary>
        private DynamicTypeDescriptor GetUserUiObject(User user = null, JsonSchemaStoreData jsonSchemaStoreData = null)
        {
            var td = new DynamicTypeDescriptor(typeof(UserUI));
            
            if (Program.MainTCForm.UseAD)
                td.RemoveProperty(nameof(UserUI.Password));

            return td.FromComponent(user == null ? new UserUI() : new UserUI(user, jsonSchemaStoreData));
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Shows a blank record and enables Save. Changes stays false until a property is edited,
        /// so saving an untouched record posts nothing.
        /// </summary>
        private void btnAddNew_Click(Object sender, EventArgs e)
        {
            try
            {
                this.pgMain.SelectedObject = this.GetUserUiObject();
                this.btnSave.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The grid is reloaded only after a successful save; on a validation failure the edits
        /// stay in the property grid.
        /// </summary>
        private void btnSave_Click(Object sender, EventArgs e)
        {
            try
            {
                if (this.SaveChanges())
                    this.DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Asks for confirmation first, then skips rows with no populated User and refuses when the
        /// name equals the current user's name. After a successful delete it reloads the grid and
        /// then clears the property grid.
        /// </summary>
        private void btnDelete_Click(Object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Delete selected record?", this.Text, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                    return;

                var r = dgvMain.CurrentRow.Tag as Row;
                if (r == null)
                    return;

                User user = null;
                if (r.LocalData.ContainsKey(nameof(User)))
                    user = r.LocalData[nameof(User)] as User;
                if (user == null || !user.IsPopulated)
                    return;

                // If the user is trying to delete themselves - Exit
                if (Program.CurrentUser.UserName == user.UserName)
                {
                    XtraMessageBox.Show("You cannot delete yourself.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var li = Utils.CreateLockInfo(Guid.Empty, "User", user.ID, "UsrMan", true);

                Utils.ServerPostCall<String>("Manager/DeleteUser",
                                             new Dictionary<String, Object> { { "UserID", user.ID }, { "LockInfo", li } });

                this.DoRefresh();

                this.pgMain.SelectedObject = null;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Reruns only PopulateGrid with the current search inputs; it doesn't call LoadLists, so
        /// the search boxes keep their values.
        /// </summary>
        private void btnSearch_Click(Object sender, EventArgs e)
        {
            try
            {
                this.PopulateGrid();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void dgvMain_SelectionChanged(Object sender, EventArgs e)
        {
            try
            {
                // Ignored while the grid is redrawing, so a PopulateGrid redraw doesn't rebuild
                // the property grid for each intermediate selection.
                if (!this.dgvMain.Redrawing)
                {
                    // Both buttons start disabled. Delete is re-enabled only when the row's
                    // AddDelete is populated with Delete set, and Save whenever a row is shown.
                    this.btnSave.Enabled = false;
                    this.btnDelete.Enabled = false;

                    if (this.dgvMain.SelectedRows.Count == 0)
                    {
                        this.pgMain.SelectedObject = null;
                        return;
                    }

                    var r = dgvMain.SelectedRows[0].Tag as Row;
                    if (r == null)
                        return;

                    AddDelete addDelete = null;
                    
                    if (r.LocalData.ContainsKey(nameof(AddDelete)))
                        addDelete = r.LocalData[nameof(AddDelete)] as AddDelete;
                    
                    if (addDelete is { IsPopulated: true } && addDelete.Delete)
                        this.btnDelete.Enabled = true;

                    // A row without a User entry shows an empty User.
                    var user = new User();
                    
                    if (r.LocalData.ContainsKey(nameof(User)))
                        user = r.LocalData[nameof(User)] as User;

                    this.PopulateObject(user);

                    this.btnSave.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void pgMain_PropertyValueChanged(Object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                // The only place that sets Changes, which SaveChanges and pgMain_Validating rely
                // on.
                this.Changes = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Runs when focus leaves the property grid with unsaved edits. Cancel keeps focus, and No
        /// lets focus leave with Changes still set. Yes saves, and on success it reloads the grid
        /// and clears the property grid.
        /// </summary>
        private void pgMain_Validating(Object sender, CancelEventArgs e)
        {
            try
            {
                if (this.Changes)
                {
                    e.Cancel = false;

                    DialogResult dr = XtraMessageBox.Show("Would you like to save your changes?", this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (dr == DialogResult.Yes)
                    {
                        // A failed save keeps focus and the edits, as Cancel does.
                        if (!this.SaveChanges())
                        {
                            e.Cancel = true;
                            return;
                        }
                        this.Changes = false;
                        this.DoRefresh();
                        this.pgMain.SelectedObject = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void dgvMain_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void dgvMain_CellContentClick_1(object sender, DataGridViewCellEventArgs e)
        {
        }
        
        /// <summary>
        /// Opens the schema editor on the current store data. On confirm, it posts the result as
        /// JSON under the "UserJsonSchemaData" reference code, then keeps it locally. If the post
        /// throws, the local copy is left unchanged.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            var result = JsonSchemaEditor.ShowEditorDialog(_jsonSchemaStoreData);

            if (!result.Cancelled)
            {
                var encodedData = JsonConvert.SerializeObject(result.Result);

                Utils.ServerPostCall<String>("Manager/AddOrUpdateHiddenReferenceCodeValue", new Dictionary<String, Object>
                {
                    {
                        "ReferenceCode", "UserJsonSchemaData"
                    },
                    {
                        "NewValue", encodedData
                    }
                });

                _jsonSchemaStoreData = result.Result;
            }
        }

        /// <summary>
        /// Builds tab-separated text: a header line with every column header, then one line per
        /// visible row, so the output follows the current filter. For three columns, the first line
        /// reads "Name\tRole\tActive".
        /// </summary>
        private void CopyToClipboard_Click(object sender, EventArgs e)
        {
            var Result = "";
            int i;
            int j;

            for (i = 0; i < (dgvMain.ColumnCount); i++)
            {
                if (Result.Length > 0)
                {
                    Result += "\t";
                }
                Result += dgvMain.Columns[i].HeaderText;

            }

            Result += Environment.NewLine;

            for (j = 0; j < (dgvMain.RowCount); j++)
            {
                if (dgvMain.Rows[j].Visible)
                {
                    string tmpLine = "";
                    for (i = 0; i < (dgvMain.ColumnCount); i++)
                    {
                        if (tmpLine.Length > 0)
                        {
                            tmpLine += "\t";
                        }
                        DataGridViewCell cell = dgvMain.Rows[j].Cells[i];

                        // Cells without a Tag add nothing, but the tab before them is still added,
                        // which keeps the columns aligned.
                        if (cell.Tag != null)
                        {
                            // Image cells are written by their bitmap's Tag: "blank" or no tag
                            // gives a space, "tick" gives ✓, "tick_yellow" gives ✓✓, and any other
                            // tag adds nothing.
                            if (cell is DataGridViewSpanningImageCell)
                            {
                                var ImageTag = "";

                                if ((cell.FormattedValue as Bitmap).Tag != null)
                                {
                                    ImageTag = (cell.FormattedValue as Bitmap).Tag.ToString();
                                }

                                if (ImageTag == "blank" || ImageTag.Length == 0)
                                {
                                    tmpLine += " ";
                                }
                                if (ImageTag == "tick")
                                {
                                    tmpLine += "✓";
                                }
                                if (ImageTag == "tick_yellow")
                                {
                                    tmpLine += "✓✓";
                                }

                            }
                            else
                            {
                                tmpLine += cell.Value?.ToString();
                            }
                        }
                    }

                    Result += tmpLine + Environment.NewLine;
                }
            }

            Clipboard.Clear();
            Clipboard.SetText(Result);
            XtraMessageBox.Show("Successfully copied the information to the clipboard.", "Copy to clipboard", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer's component container before the base control.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
