/*
 * Lists items fetched from the server as XML in a grid and edits the selected one in a property
 * grid, with toolbar buttons that add, update or delete it through server post calls. Loading sets
 * LockInfo, and every add, update and delete call carries it. DoRefresh fetches the list, and the
 * grid is then drawn from it. Each row's local data holds the parsed item and its AddDelete
 * permissions, and the selection handler reads both back to build the editor and enable the
 * buttons. The shared Changes flag is set by property edits, cleared on refresh and save, and
 * gates both saving and the save prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.XPath;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Managers
{
	public class ReferenceTypeControl : UserControls.Base.StatusControl
	{
		#region Constructor

		public ReferenceTypeControl()
		{
			InitializeComponent();
			
			ToggleNumOpVisibility(true);
		}

		#endregion Constructor

		#region Properties + Delegates + Fields

		private IContainer components;
		private ToolStrip tsMain;
		private ToolStripButton btnSave;
		private ToolStripButton btnAddNew;
		private ToolStripButton btnDelete;
		private SplitContainer splitContainer1;
		private OneClickEditSpanningDataGridView dgvMain;
		private PropertyGrid pgMain;

		public override string Title
		{
            get
            {
                return "Reference Types";
            }
        }

		// What the managers built on this one (ReferenceCodeControl, ClassifierTemplateControl) change: the item's name
		// (its XML element and LocalData key, its routes, its ID parameter, the window type "<name>Manager"), the route
		// folder, the list route, and the item and property-editor types. The defaults are this screen's own.
		protected virtual string ItemName => "ReferenceType";
		protected virtual string RouteFolder => "Manager";
		protected virtual string ListRoute => "Manager/GetReferenceTypeXML";
		/// <summary>
		/// A null navigator gives an empty ReferenceType, which the selection handler uses as its
		/// fallback; otherwise the item is parsed from the row's XML.
		/// </summary>
		protected virtual XmlObject NewItem(XPathNavigator data) => data == null ? new ReferenceType() : XmlHelpers.ParseAndCreateFromXML<ReferenceType>(data);
		/// <summary>
		/// With null the editor starts blank for Add New. SaveChanges sends an Add only when the ID
		/// copied back from the editor is 0.
		/// </summary>
		protected virtual object NewEditor(XmlObject item) => item == null ? new ReferenceTypeUI() : new ReferenceTypeUI((ReferenceType)item);
		/// <summary>
		/// The cast throws for any item that is not a ReferenceType, so a subclass that changes the
		/// item type must override this along with NewItem.
		/// </summary>
		protected virtual int ItemID(XmlObject item) => ((ReferenceType)item).ID;

		/// <summary>
		/// Only ID, Code and Description are copied back, so no other editor property reaches the
		/// server. The cast throws if the selected object is not a ReferenceTypeUI.
		/// </summary>
		protected virtual XmlObject ItemFromEditor(object editor)
		{
            ReferenceTypeUI referenceType = (ReferenceTypeUI)editor;
            ReferenceType rt =
                new ReferenceType
                {
                    ID          = referenceType.ReferenceTypeID,
                    Code        = referenceType.Code,
                    Description = referenceType.Description
                };
            return rt;
		}

		#endregion Properties + Delegates + Fields

		#region Support Functions

		/// <summary>
		/// LockInfo is filled before the first DoRefresh. CalculationType follows ItemName (here
		/// "ReferenceTypes"), while ItemID is fixed at 1 and Screen does not depend on ItemName.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				base.OnLoad(e);

				LockInfo.CalculationType = ItemName + "s";
				LockInfo.ItemID = 1;
				LockInfo.Screen = "RefTypMan";

				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// The base answer wins when it is true. Only otherwise does a RequestedWindowType equal to
		/// ItemName + "Manager" (here "ReferenceTypeManager") match. A null map or a missing key
		/// leaves the base result.
		/// </summary>
		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
            bool MethodResult = default;

            MethodResult = base.CanBringToFront(matchList);

            try
            {
                if (!MethodResult &&
                    matchList != null &&
                    matchList.ContainsKey("RequestedWindowType") &&
                    matchList["RequestedWindowType"] == ItemName + "Manager")
                {
                    MethodResult = true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            return MethodResult;
        }

		/// <summary>
		/// Reloads only when the event carries a "SELF" key and either has no "Window" key or names
		/// this window type. For example, {SELF, Window=ReferenceCodeManager} on this screen causes
		/// no reload, and null Objects never do.
		/// </summary>
		protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
		{
			try
			{
                base.RefreshForm(sender, e);

                bool refreshMyInfo = false;

                if (e.Objects != null &&
                    e.Objects.ContainsKey("SELF") &&
                    (!e.Objects.ContainsKey("Window") ||
                     e.Objects["Window"] == ItemName + "Manager"))
                {
                    refreshMyInfo = true;
                }

                if (refreshMyInfo)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
		}

		/// <summary>
		/// Changes is cleared first, so a refresh discards unsaved edits without prompting. The
		/// list is fetched before the grid is drawn from it.
		/// </summary>
		public override void DoRefresh()
		{
            Changes = false;
            LoadLists();
            PopulateGrid(true);

            base.DoRefresh();
		}

        /// <summary>
        /// Every return path yields true; no unsaved edits or no selected object counts as nothing
        /// to save. The server reply is ignored. If the post throws, Changes stays true and the
        /// exception reaches the caller's handler.
        /// </summary>
        protected override bool SaveChanges()
        {
            bool MethodResult = default;

            if (!Changes)
            {
                MethodResult = true;
                return MethodResult;
            }

            if (pgMain.SelectedObject == null)
            {
                MethodResult = true;
                return MethodResult;
            }

            XmlObject rt = ItemFromEditor(pgMain.SelectedObject);

            // An ID of 0 posts to RouteFolder + "/Add" + ItemName (e.g.
            // "Manager/AddReferenceType"), and any other ID to the Update route. The item goes
            // under the ItemName key.
            if (ItemID(rt) == 0)
            {
                Utils.ServerPostCall<string>(RouteFolder + "/Add" + ItemName,
                    new Dictionary<string, object>
                    {
                        { ItemName, rt },
                        { "LockInfo",      LockInfo }
                    });
            }
            else
            {
                Utils.ServerPostCall<string>(RouteFolder + "/Update" + ItemName,
                    new Dictionary<string, object>
                    {
                        { ItemName, rt },
                        { "LockInfo",      LockInfo }
                    });
            }

            Changes = false;
            MethodResult = true;

            return MethodResult;
        }

		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			return base.ProcessUpdateLocalData(data);
		}

		/// <summary>
		/// With no row XML the base dictionary is returned without ItemName or "AddDelete" entries.
		/// The selection handler then shows a blank editor and leaves Delete disabled. Both entries
		/// are parsed from the same row XML.
		/// </summary>
		protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
		{
			Dictionary<string, object> localData = base.ProcessRowLocalData(rowIndex, data);
			if (data == null)
			{
				return localData;
			}

			localData[ItemName] = NewItem(data);
			localData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
				
			return localData;
		}

		#endregion Support Functions

		#region Client Functions

		private void LoadLists()
		{
            // The list route takes no parameters, and the whole XML reply goes to
            // ParseReceivedXML.
            ParseReceivedXML(Utils.ServerPostCall<string>(ListRoute, null));
		}
		
		/// <summary>
		/// Clearing CurrentCell after drawing leaves no row current. An empty grid also clears the
		/// editor, since no selection event would do so.
		/// </summary>
		private void PopulateGrid(bool doRedraw)
		{
            DrawGrid(dgvMain, doRedraw);

            if (dgvMain.Rows.Count > 0)
            {
                dgvMain.CurrentCell = null;
            }
            else
            {
                // NO REFERENCE TYPES!
                pgMain.SelectedObject = null;
            }
        }

		private void PopulateObject(XmlObject rt)
		{
            object refTyp =
                NewEditor(rt);

            pgMain.SelectedObject = refTyp;
        }

		#endregion Client Functions

		#region Event Handlers

		/// <summary>
		/// Save is enabled but Changes is not set, so clicking Save does nothing until a property
		/// is edited.
		/// </summary>
		private void btnAddNew_Click(object sender, EventArgs e)
		{
            try
            {
				object refTyp = NewEditor(null);
                pgMain.SelectedObject = refTyp;
                btnSave.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

		/// <summary>
		/// SaveChanges returns true whenever it does not throw, so the grid reloads after every
		/// save that completes.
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
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

		/// <summary>
		/// Only a populated item from the current row's local data is deleted. The ID is posted
		/// under ItemName + "ID" (e.g. "ReferenceTypeID"), after which the grid reloads and the
		/// editor is cleared.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
            try
            {
				if (XtraMessageBox.Show("Delete selected record?",
										this.Text,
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

                XmlObject rt = null;
                if (row.LocalData.ContainsKey(ItemName))
                {
                    rt = row.LocalData[ItemName] as XmlObject;
                }

                if (rt == null || !rt.IsPopulated)
                {
                    return;
                }

				Utils.ServerPostCall<string>(RouteFolder + "/Delete" + ItemName, new Dictionary<string, object> { { ItemName + "ID", ItemID(rt) },{ "LockInfo",      LockInfo } });

				DoRefresh();
				pgMain.SelectedObject = null;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
		
		/// <summary>
		/// Events raised while the grid redraws are ignored. Both buttons are disabled first:
		/// Delete is re-enabled only when the row's AddDelete is populated with Delete set, and
		/// Save for any row tagged with a Row.
		/// </summary>
		private void dgvMain_SelectionChanged(object sender, EventArgs e)
		{
            try
            {
                if (dgvMain.Redrawing)
                {
                    return;
                }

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

                AddDelete addDel = null;
                if (row.LocalData.ContainsKey("AddDelete"))
                {
                    addDel = row.LocalData["AddDelete"] as AddDelete;
                }

                if (addDel != null && addDel.IsPopulated &&
                    addDel.Delete)
                {
                    btnDelete.Enabled = true;
                }

                // If the row's ItemName entry is not an XmlObject, the "as" cast yields null and
                // PopulateObject shows a blank editor.
                XmlObject rt = NewItem(null);
                if (row.LocalData.ContainsKey(ItemName))
                {
                    rt = row.LocalData[ItemName] as XmlObject;
                }

                PopulateObject(rt);
				btnSave.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

		/// <summary>
		/// Any edit in the property grid marks the screen dirty, which enables saving and the leave
		/// prompt.
		/// </summary>
		private void pgMain_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
            try
            {
                Changes = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

		/// <summary>
		/// Runs when focus leaves the property grid with unsaved edits. Cancel keeps focus there.
		/// No leaves Changes set, so the prompt returns on the next leave until a refresh clears
		/// it. Yes saves, reloads and clears the editor.
		/// </summary>
		private void pgMain_Validating(object sender, CancelEventArgs e)
		{
            try
            {
                if (!Changes)
                {
                    return;
                }

                e.Cancel = false;
                DialogResult dialogResult = XtraMessageBox.Show("Would you like to save your changes?",
                                                                this.Text,
                                                                MessageBoxButtons.YesNoCancel,
                                                                MessageBoxIcon.Question);
                if (dialogResult == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }

                if (dialogResult != DialogResult.Yes)
                {
                    return;
                }

                SaveChanges();
                Changes = false;
                DoRefresh();
                pgMain.SelectedObject = null;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

		#endregion Event Handlers

		#region Component Designer generated code

		/// <summary>
		/// Disposes the designer's component container before the base control is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Save and Delete start disabled. The grid is read-only, single-select and whole-row.
		/// Setting the split container to child index 0 last puts the toolstrip behind it in
		/// docking order, so the strip takes the top 25 pixels and the split fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.tsMain = new ToolStrip();
			this.btnSave = new ToolStripButton();
			this.btnAddNew = new ToolStripButton();
			this.btnDelete = new ToolStripButton();
			this.pgMain = new PropertyGrid();
			this.dgvMain = new OneClickEditSpanningDataGridView();
			this.splitContainer1 = new SplitContainer();
			this.tsMain.SuspendLayout();
			((ISupportInitialize)(this.dgvMain)).BeginInit();
			((ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsMain
			// 
			this.tsMain.Items.AddRange(new ToolStripItem[] {
				this.btnSave,
				this.btnAddNew,
				this.btnDelete});
			this.tsMain.Location = new Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new Size(782, 25);
			this.tsMain.TabIndex = 0;
			this.tsMain.Text = "toolStrip1";
			// 
			// btnSave
			// 
			this.btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnSave.Enabled = false;
			this.btnSave.Image = Properties.Resources.disk;
			this.btnSave.ImageTransparentColor = Color.Magenta;
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new Size(23, 22);
			this.btnSave.Text = "Save";
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			// 
			// btnAddNew
			// 
			this.btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnAddNew.Image = Properties.Resources.add;
			this.btnAddNew.ImageTransparentColor = Color.Magenta;
			this.btnAddNew.Name = "btnAddNew";
			this.btnAddNew.Size = new Size(23, 22);
			this.btnAddNew.Text = "Add New";
			this.btnAddNew.Click += new EventHandler(this.btnAddNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnDelete.Enabled = false;
			this.btnDelete.Image = Properties.Resources.delete;
			this.btnDelete.ImageTransparentColor = Color.Magenta;
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new Size(23, 22);
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			// 
			// pgMain
			// 
			this.pgMain.Dock = DockStyle.Fill;
			this.pgMain.LineColor = SystemColors.ControlDark;
			this.pgMain.Location = new Point(0, 0);
			this.pgMain.Name = "pgMain";
			this.pgMain.Size = new Size(310, 564);
			this.pgMain.TabIndex = 0;
			this.pgMain.PropertyValueChanged += new PropertyValueChangedEventHandler(this.pgMain_PropertyValueChanged);
			this.pgMain.Validating += new CancelEventHandler(this.pgMain_Validating);
			// 
			// dgvMain
			// 
			this.dgvMain.AllowUserToAddRows = false;
			this.dgvMain.AllowUserToDeleteRows = false;
			this.dgvMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvMain.Dock = DockStyle.Fill;
			this.dgvMain.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dgvMain.Location = new Point(0, 0);
			this.dgvMain.MultiSelect = false;
			this.dgvMain.Name = "dgvMain";
			this.dgvMain.ReadOnly = true;
			this.dgvMain.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgvMain.Size = new Size(468, 564);
			this.dgvMain.TabIndex = 0;
			this.dgvMain.SelectionChanged += new EventHandler(this.dgvMain_SelectionChanged);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new Point(0, 25);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.dgvMain);
			this.splitContainer1.Panel2.Controls.Add(this.pgMain);
			this.splitContainer1.Size = new Size(782, 564);
			this.splitContainer1.SplitterDistance = 468;
			this.splitContainer1.TabIndex = 2;
			// 
			// ReferenceTypeControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.tsMain);
			this.Name = "ReferenceTypeControl";
			this.Size = new Size(782, 589);
			this.Controls.SetChildIndex(this.tsMain, 0);
			this.Controls.SetChildIndex(this.splitContainer1, 0);
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			((ISupportInitialize)(this.dgvMain)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion Component Designer generated code
	}
}
