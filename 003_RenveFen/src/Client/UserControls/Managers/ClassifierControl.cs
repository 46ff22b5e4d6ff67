/*
 * Lists classifiers in a read-only grid and edits one at a time in a property grid beside it.
 * DoRefresh drives loading: it clears the Changes flag, posts "Template/GetClassifierXML" to the
 * server, hands the reply to ParseReceivedXML and redraws the grid. ProcessRowLocalData stores a
 * Classifier and an AddDelete object for each row, and the selection and delete handlers read them
 * back from row.LocalData. Picking a row wraps its Classifier in a ClassifierUI for editing, and
 * property edits set Changes. Saving posts an add when the ID is zero and an update otherwise, and
 * deleting posts the row's ID; these calls also send the LockInfo set in OnLoad and Program.Roles.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Events;
using RenveFen.Utilities.Xml;
using System.Xml.XPath;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.UserControls.Managers
{
    /// <summary>
    /// Changes, LockInfo, DrawGrid, ParseReceivedXML and the refresh hooks used below are inherited
    /// from StatusControl, since this class declares none of them.
    /// </summary>
    public class ClassifierControl : StatusControl
    {
        #region Methods
        public ClassifierControl() : base()
        {
            InitializeComponent();
            ToggleNumOpVisibility(true);
        }
        /// <summary>
        /// A fixed caption; it does not depend on any state of the control.
        /// </summary>
        public override string Title
        {
            get
            {
                string returnValue = default(string);
                returnValue = "Classifiers";
                return returnValue;
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The base load runs first, so the inherited OnLoad work is done before LockInfo
                // is filled and the lists are fetched.
                base.OnLoad(e);
                // This SHOULD remain a HARDCODED value, but it is OK to place it here, as instantiating the control also requires setting the typename in code (mixed with Designer code)
                LockInfo.CalculationType = "Classifiers";
                // The fake ID of ALL companies
                LockInfo.ItemID = 1;
                // LockInfo is filled before DoRefresh and before any button can be used, so every
                // add, update and delete call carries these values.
                LockInfo.Screen = "ClasMan";
                // Populate the lists
                DoRefresh();
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// Returns the base result, or true when matchList asks for this window. For example,
        /// {"RequestedWindowType": "ClassifierManager"} gives true even if the base says false. A
        /// null matchList or a missing key leaves the base result as it is.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool returnValue = false;
            // First check if we are already visible (to avoid this call)
            returnValue = base.CanBringToFront(matchList);
            try
            {
                if (!returnValue && matchList != null)
                {
                    // Check if there any match from OUR window to force the display
                    if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "ClassifierManager")
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
            return returnValue;
        }
        /// <summary>
        /// Reloads only when e.Objects has a "SELF" key and either has no "Window" key or names
        /// "ClassifierManager". For example, {SELF, Window=Other} does not reload, and {SELF} alone
        /// does. A null Objects never reloads.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                bool mustRefresh = false;
                // Refresh the existing tables, if required
                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("SELF"))
                    {
                        if (!e.Objects.ContainsKey("Window") || e.Objects["Window"] == "ClassifierManager")
                        {
                            mustRefresh = true;
                        }
                    }
                }
                if (mustRefresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// Clearing Changes first drops any unsaved edit, so callers that want to keep an edit must
        /// save before refreshing. The lists are loaded before the grid is drawn, so the grid
        /// always shows the data just received.
        /// </summary>
        public override void DoRefresh()
        {
            // Mark as no changes (in case of API button)
            this.Changes = false;
            // Load everything
            LoadLists();
            // Populate the grid
            PopulateGrid(true);
            base.DoRefresh();
        }
        /// <summary>
        /// Returns true when there is nothing to save, false when validation fails, and true after
        /// a post that does not throw. Exceptions from the server call go to the callers' handlers,
        /// and in that case Changes stays set. btnSave_Click and pgMain_Validating use the false
        /// result to keep the user on the record.
        /// </summary>
        protected override bool SaveChanges()
        {
            // If nothing done, return true (Nothing to do)
            if (!Changes)
            {
                return true;
            }
            // Nothing to do, if Property grid is empty
            if (pgMain.SelectedObject == null)
            {
                return true;
            }
            // Get the classifier
            RenveFen.Client.Helpers.PropertyEditor.ClassifierUI classifierUI;
            // Only ClassifierUI objects or null are ever assigned to pgMain in this control, so
            // the cast matches everything this class puts there.
            classifierUI = (RenveFen.Client.Helpers.PropertyEditor.ClassifierUI)(pgMain.SelectedObject);
            // Convert the classifier to Business
            Classifier classifier = new Classifier()
            {
                ID = classifierUI.ClassifierID,
                Code = classifierUI.ClassifierCode,
                Name = classifierUI.ClassifierName,
                IsSystemClassifier = classifierUI.IsSystemClassifier
            };
            //Validate the classifier
            if (classifier.Code <= 0)
            {
                // A code of 0 or -3 stops the save here with a message, and nothing is sent to the
                // server.
                DevExpress.XtraEditors.XtraMessageBox.Show(this, "The classifier code must be greater than zero", "Invalid code", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            if (string.IsNullOrWhiteSpace(classifier.Name))
            {
                // A name such as "   " is rejected as well as an empty one.
                DevExpress.XtraEditors.XtraMessageBox.Show(this, "The classifier name cannot be empty", "Invalid code", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            //Try to save the classifier
            if (classifier.ID == 0)
            {
                //Insert in the database
                Helpers.Utils.ServerPostCall<string>("Template/AddClassifier", new Dictionary<string, object>()
                {
                    {"Classifier", classifier},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles}
                });
            }
            else
            {
                //Update in the database
                Helpers.Utils.ServerPostCall<string>("Template/UpdateClassifier", new Dictionary<string, object>()
                {
                    {"Classifier", classifier},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles}
                });
            }
            // Mark as changes saved
            Changes = false;
            // The save counts as successful once the post has returned; the reply string is not
            // examined.
            bool successfullSave = true;
            // Notify everybody
            Program.DoRefresh(new RefreshData("Classifiers-SaveChanges") { "REFRESH" });
            return successfullSave;
        }
        /// <summary>
        /// Adds nothing to the base result; the extra data is kept per row in ProcessRowLocalData.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> returnValue = default(Dictionary<string, object>);
            returnValue = base.ProcessUpdateLocalData(data);
            return returnValue;
        }
        /// <summary>
        /// Starts from the base dictionary and, when the row XML is present, parses both a
        /// Classifier and an AddDelete from that same node. When data is null only the base entries
        /// are returned, so neither key exists and the delete and selection handlers fall back to
        /// their defaults.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, object> returnValue = default(Dictionary<string, object>);
            returnValue = base.ProcessRowLocalData(rowIndex, data);
            if (data == null)
            {
                return returnValue;
            }
            returnValue["Classifier"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.Classifier>(data);
            returnValue["AddDelete"] = RenveFen.Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.AddDelete>(data);
            return returnValue;
        }
        /// <summary>
        /// The request carries no parameters, so unlike the write calls it sends no LockInfo or
        /// roles.
        /// </summary>
        private void LoadLists()
        {
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("Template/GetClassifierXML", null));
        }
        /// <summary>
        /// When rows exist, clearing CurrentCell leaves no row selected, so the user must pick a
        /// row before editing. When the grid is empty the property grid is cleared instead, so no
        /// stale classifier stays on show.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvMain, doRedraw, false);
            if (dgvMain.Rows.Count > 0)
            {
                // Unselect any row by setting a null cell
                dgvMain.CurrentCell = null;
            }
            else
            {
                pgMain.SelectedObject = null;
            }
        }
        /// <summary>
        /// The classifier is wrapped rather than shown directly; SaveChanges later copies the ID,
        /// code, name and system flag back out of this wrapper.
        /// </summary>
        private void PopulateObject(Classifier classifier)
        {
            RenveFen.Client.Helpers.PropertyEditor.ClassifierUI classifierUI;
            classifierUI = new RenveFen.Client.Helpers.PropertyEditor.ClassifierUI(classifier);
            pgMain.SelectedObject = classifierUI;
        }
        #endregion
        #region Event responders
        /// <summary>
        /// Shows a fresh ClassifierUI; SaveChanges takes the insert path when its ClassifierID is
        /// zero. The Delete button is left as it was.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty object taht will collect the values
                RenveFen.Client.Helpers.PropertyEditor.ClassifierUI classifierUI;
                classifierUI = new RenveFen.Client.Helpers.PropertyEditor.ClassifierUI();
                // Assign
                pgMain.SelectedObject = classifierUI;
                // Put it in EDIT state
                btnSave.Enabled = true;
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// The list is reloaded only after a successful save, so after a validation failure the
        /// edited values stay in the property grid to be corrected.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (SaveChanges())
                {
                    DoRefresh();
                }
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an explicit No stops here; Yes goes on to the checks below.
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected record?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
                // Get the existing classifier. If none, there is nothing to do
                RenveFen.Data.Grid.Row row;
                // CurrentRow is used here, while the selection handler uses SelectedRows[0]; with
                // single full-row selection these normally point at the same row.
                row = (dgvMain.CurrentRow.Tag as RenveFen.Data.Grid.Row);
                if (row == null)
                {
                    return;
                }
                Classifier classifier;
                classifier = null;
                if (row.LocalData.ContainsKey("Classifier"))
                {
                    classifier = row.LocalData["Classifier"] as Classifier;
                }
                // A row whose classifier is missing or not populated is skipped without a message.
                if (classifier == null || classifier.IsPopulated == false)
                {
                    return;
                }
                //Delete from the database
                Helpers.Utils.ServerPostCall<string>("Template/DeleteClassifier", new Dictionary<string, object>()
                {
                    {"ClassifierID", classifier.ID},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles}
                });
                // Do a refresh (faster)
                DoRefresh();
                // Clear the right pane
                pgMain.SelectedObject = null;
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        private void dgvMain_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Selection events raised while the grid is being redrawn are ignored, so the
                // property grid is not filled from rows that are still being built.
                if (dgvMain.Redrawing == true)
                {
                    return;
                }
                // Disable Save, if there is no selection
                btnSave.Enabled = false;
                // Both buttons are switched off first, so every early return below leaves them
                // disabled.
                btnDelete.Enabled = false;
                // Check the selected rows
                if (dgvMain.SelectedRows.Count == 0)
                {
                    pgMain.SelectedObject = null;
                    return;
                }
                RenveFen.Data.Grid.Row row;
                row = dgvMain.SelectedRows[0].Tag as RenveFen.Data.Grid.Row;
                if (row == null)
                {
                    return;
                }
                // See if we can Delete
                RenveFen.Data.AddDelete addDelete;
                addDelete = null;
                if (row.LocalData.ContainsKey("AddDelete"))
                {
                    addDelete = row.LocalData["AddDelete"] as RenveFen.Data.AddDelete;
                }
                // Delete is enabled only when the row's AddDelete was parsed and allows deletion.
                if (addDelete != null && addDelete.IsPopulated && addDelete.Delete)
                {
                    btnDelete.Enabled = true;
                }
                // Get the classifier
                Classifier classifier;
                // A blank Classifier is the default when the row has no "Classifier" entry, so the
                // property grid still gets an object.
                classifier = new Classifier();
                if (row.LocalData.ContainsKey("Classifier"))
                {
                    classifier = row.LocalData["Classifier"] as Classifier;
                }
                // Assign
                this.PopulateObject(classifier);
                // Display it in EDIT state
                btnSave.Enabled = true;
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// Any property edit marks the record dirty; the flag is checked when the property grid
        /// loses focus and before saving.
        /// </summary>
        private void pgMain_PropertyValueChanged(System.Object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            try
            {
                // Changes are present
                Changes = true;
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        /// <summary>
        /// Runs when focus leaves the property grid. Cancel, or a failed save after Yes, sets
        /// e.Cancel so focus stays on the unsaved record. No only clears the flag and does not
        /// reload the list.
        /// </summary>
        private void pgMain_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                if (Changes == true)
                {
                    e.Cancel = false;
                    // By default
                    System.Windows.Forms.DialogResult promptResult;
                    promptResult = DevExpress.XtraEditors.XtraMessageBox.Show("Would you like to save your changes?", this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (promptResult == DialogResult.Cancel)
                    {
                        // Stay in the same record to save changes
                        e.Cancel = true;
                    }
                    else if (promptResult == DialogResult.Yes)
                    {
                        // Save indeed
                        if (SaveChanges() == false)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // Clear the flag
                        Changes = false;
                        // Refresh the list
                        DoRefresh();
                        // Clear the right pane
                        pgMain.SelectedObject = null;
                    }
                    else
                    {
                        // The user does not want any changes
                        Changes = false;
                    }
                }
            }
            catch (Exception exc)
            {
                // Notify
                Program.HandleError(exc);
            }
        }
        #endregion
        /// <summary>
        /// Disposes the designer container as well as the base control when called with disposing
        /// set to true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the layout: a toolbar on top and a split container below, with the grid on the
        /// left (455 px) and the property grid on the right. Save and Delete start disabled until a
        /// row is selected. The grid is read-only, allows a single selection only and selects whole
        /// rows, so SelectedRows holds at most one row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenveFen.Client.UserControls.Managers.ClassifierControl));
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.pgMain = new System.Windows.Forms.PropertyGrid();
            this.dgvMain = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.splitContainer1 = new SplitContainer();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.dgvMain).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.btnSave,
        this.btnAddNew,
        this.btnDelete});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(760, 25);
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
            this.btnSave.Size = new System.Drawing.Size(23, 22);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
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
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // pgMain
            // 
            this.pgMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgMain.LineColor = System.Drawing.SystemColors.ControlDark;
            this.pgMain.Location = new System.Drawing.Point(0, 0);
            this.pgMain.Name = "pgMain";
            this.pgMain.Size = new System.Drawing.Size(301, 643);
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
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMain.Size = new System.Drawing.Size(455, 643);
            this.dgvMain.TabIndex = 0;
            this.dgvMain.SelectionChanged += new System.EventHandler(this.dgvMain_SelectionChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgvMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pgMain);
            this.splitContainer1.Size = new System.Drawing.Size(760, 643);
            this.splitContainer1.SplitterDistance = 455;
            this.splitContainer1.TabIndex = 1;
            // 
            // ClassifierControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.tsMain);
            this.Name = "ClassifierControl";
            this.Size = new System.Drawing.Size(760, 668);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.dgvMain).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #region Declarations
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnSave;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.SplitContainer splitContainer1;
        /// <summary>
        /// A custom grid type; its Redrawing property is what the selection handler checks.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvMain;
        private System.Windows.Forms.PropertyGrid pgMain;
        #endregion
    }
}
