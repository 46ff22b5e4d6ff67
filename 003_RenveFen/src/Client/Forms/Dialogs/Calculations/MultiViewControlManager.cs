/*
 * A dialog for managing the views of one area. The user can clone, delete or rename a view, choose
 * which view drives journals, open group mappings, or pick a view to switch to. The views are held
 * in a local BindingList bound to the list box. Each change first posts to a server endpoint named
 * after the area, inside a blocking wait operation, and then updates the local list. After the
 * dialog closes, callers read NeedsRefresh, DeletedViews and SwitchToViewId to learn what
 * happened.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using OF_Client = RenveFen.Client.Helpers;
using OF_Data   = RenveFen.Data;
using OF_Sys    = RenveFen.Utilities;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
	public class MultiViewControlManager : RenveFen.Client.Forms.Base.AutoCloseBaseForm
	{
		private readonly IEnumerable<OF_Data.Group>             _groups;
		private readonly IEnumerable<OF_Data.ViewGroupMapping>  _mappings;
		private readonly String                                 _area;
		private readonly bool                                   _editable;
		/// <summary>
		/// A new list built from the caller's sequence, so adds and removes here leave the caller's
		/// collection alone. The items are shared references, though, so renames and journal-flag
		/// changes are visible through the caller's objects.
		/// </summary>
		private readonly BindingList<OF_Data.CalcOptions.MultiViewItem>  _views;
		/// <summary>
		/// Ids of views deleted on the server during this dialog session, exposed through
		/// DeletedViews.
		/// </summary>
		private readonly List<Int32>                            _deletedViews = new List<int>();
		/// <summary>
		/// True while code itself sets the Journals button's Checked state. The Checked and
		/// Unchecked handlers ignore events while it is set, so they don't treat that change as a
		/// user action.
		/// </summary>
		private bool                                            _updating;

		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraLayout.LayoutControl layoutControl1;
		private DevExpress.XtraEditors.ListBoxControl lbcViews;
		private DevExpress.XtraLayout.LayoutControlGroup Root;
		private DevExpress.XtraLayout.LayoutControlGroup lcgViews;
		private DevExpress.XtraLayout.LayoutControlItem lciViews;
		private DevExpress.XtraEditors.SimpleButton sbClose;
		private DevExpress.XtraEditors.SimpleButton sbSwitch;
		private DevExpress.XtraLayout.LayoutControlItem lciSwitch;
		private DevExpress.XtraLayout.LayoutControlItem lciClose;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
		private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
		private DevExpress.XtraEditors.SimpleButton sbGroupMappings;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;

		/// <summary>
		/// Set after any server-side change and when Switch is clicked; it is never reset to false.
		/// </summary>
		public bool NeedsRefresh { get; private set; }

		public IEnumerable<Int32> DeletedViews { get { return _deletedViews; } }

		/// <summary>
		/// Stays null unless Switch to view was clicked; a later click overwrites the earlier id.
		/// </summary>
		public Int32? SwitchToViewId { get; private set; }


		public MultiViewControlManager(IEnumerable<OF_Data.CalcOptions.MultiViewItem> views, IEnumerable<OF_Data.Group> groups, IEnumerable<OF_Data.ViewGroupMapping> mappings, String area, bool editable)
		{
			InitializeComponent();

			_groups        = groups;
			_mappings      = mappings;
			_area          = area;
			_editable      = editable;
			Text           = $"Manage {area} Views";
			_views         = new BindingList<OF_Data.CalcOptions.MultiViewItem>(new List<OF_Data.CalcOptions.MultiViewItem>(views));

			// The DISBS area hides the journal-view button entirely.
			if (_area == "DISBS")
				lcgViews.CustomHeaderButtons["Journals"].Properties.Visible = false;
		}

		private void MultiViewControlManager_Load(object sender, EventArgs e)
		{
			// The Journals toggle is synced only after binding, because the selected value comes
			// from the bound list.
			lbcViews.DataSource = _views;

			this._updating = true;
			lcgViews.CustomHeaderButtons["Journals"].Properties.Checked = (lbcViews.SelectedValue as OF_Data.CalcOptions.MultiViewItem).UseForJournals;
			this._updating = false;

			// In read-only mode every header button is disabled, but Switch, Close and Group
			// Mappings stay usable.
			if (!this._editable)
			{
				foreach (DevExpress.XtraEditors.ButtonPanel.IBaseButton button in lcgViews.CustomHeaderButtons)
					button.Properties.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void sbClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void lbcViews_CustomItemDisplayText(object sender, CustomItemDisplayTextEventArgs e)
		{
			// The list box shows each item by its Name, not by its ToString.
			e.DisplayText = (e.Value as OF_Data.CalcOptions.MultiViewItem).Name;
		}

		private void lcgViews_CustomButtonClick(object sender, DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e)
		{
			OF_Data.CalcOptions.MultiViewItem  selectedView = lbcViews.SelectedValue as OF_Data.CalcOptions.MultiViewItem;
			string                     buttonCaption = e.Button.Properties.Caption;

			// Cases are matched on the captions given to the header buttons in
			// InitializeComponent.
			switch (buttonCaption)
			{
				case "Clone":
					CloneView(selectedView);
					break;
				case "Delete":
					DeleteView(selectedView);
					break;
				case "Rename":
					RenameView(selectedView);
					break;
				case "Journals":
					ChangeJournalView(selectedView);
					break;
			}
		}

		private void CloneView(OF_Data.CalcOptions.MultiViewItem cloneSource)
		{
			// The input is pre-filled with the source name plus " - Copy". An empty result ends
			// silently; a whitespace-only name such as "   " shows an error instead.
			string newViewName = XtraInputBox.Show("A new view will be created by cloning the layout of the current view.  Please enter a name for the new view:", "Clone and create new view", cloneSource.Name + " - Copy");

			if (newViewName != String.Empty)
			{
				if (String.IsNullOrWhiteSpace(newViewName))
				{
					XtraMessageBox.Show("The name provided for the new view is invalid.  Please try again.", "Clone and create new view", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}


				OF_Sys.WaitOperations.WaitOperationManager.Instance.StartBlockingWaitOperation(
					this,
					new OF_Sys.WaitOperations.IndeterminateWaitOperationTask("Cloning view...", String.Empty),
					controller =>
					{
						// The server returns the new view's id. The new item is added with
						// UseForJournals false, so the existing journal view keeps that role.
						var newViewId = OF_Client.Utils.ServerPostCall<Int32>(_area + "/CloneView", new Dictionary<string, object> {
							{ "ViewID", cloneSource.ViewId },
							{ "NewName", newViewName },
							{ "LockInfo", LockInfo }
						});

						_views.Add(new OF_Data.CalcOptions.MultiViewItem { Name = newViewName, UseForJournals = false, ViewId = newViewId });
					}
				);

				NeedsRefresh = true;
			}
		}

		private void DeleteView(OF_Data.CalcOptions.MultiViewItem target)
		{
			// Guards are checked in order: the last remaining view, then the journal view, then
			// the confirmation. Any answer other than No goes ahead.
			if (_views.Count == 1)
				XtraMessageBox.Show("You cannot delete the only view. Please create a new view before trying to delete this one.", "Delete view", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			else if (target.UseForJournals)
				XtraMessageBox.Show("You cannot delete the view currently being used to drive the Journals.  Please reassign the journals to another view, before trying to delete this one.", "Delete view", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			else if (XtraMessageBox.Show("Deleting a view will remove all the edits and items associated with it, and this " +
											"action cannot be undone.  Are you sure you want to delete the view?", "Delete view?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.No)
			{
				OF_Sys.WaitOperations.WaitOperationManager.Instance.StartBlockingWaitOperation(
					this,
					new OF_Sys.WaitOperations.IndeterminateWaitOperationTask("Deleting view...", String.Empty),
					controller =>
					{
						OF_Client.Utils.ServerPostCall<String>(_area + "/DeleteView", new Dictionary<string, object> {
							{ "ViewID", target.ViewId },
							{ "LockInfo", LockInfo }
						});
					}
				);

				// The local list and DeletedViews change only after the server call in the wait
				// operation.
				_views.Remove(target);
				_deletedViews.Add(target.ViewId);
				this.NeedsRefresh = true;
			}
		}

		private void RenameView(OF_Data.CalcOptions.MultiViewItem target)
		{
			// Same input rules as cloning: an empty result does nothing and a whitespace-only name
			// is rejected.
			var newViewName = XtraInputBox.Show("Please enter the new name for the view...", "Rename view", target.Name);

			if (newViewName != String.Empty)
			{
				if (String.IsNullOrWhiteSpace(newViewName))
				{
					XtraMessageBox.Show("The new name provided for the view is invalid.  Please try again.", "Rename view", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}


				OF_Sys.WaitOperations.WaitOperationManager.Instance.StartBlockingWaitOperation(
					this,
					new OF_Sys.WaitOperations.IndeterminateWaitOperationTask("Renaming view...", String.Empty),
					controller =>
					{
						OF_Client.Utils.ServerPostCall<String>(_area + "/RenameView", new Dictionary<string, object> {
							{ "ViewID", target.ViewId },
							{ "NewName", newViewName },
							{ "LockInfo", LockInfo }
						});
					}
				);

				// The item is mutated in place; the list box gets its text through
				// CustomItemDisplayText.
				target.Name = newViewName;
				this.NeedsRefresh = true;
			}
		}

		private void ChangeJournalView(OF_Data.CalcOptions.MultiViewItem newTarget)
		{
			// Choosing the view that already drives journals does nothing.
			if (!newTarget.UseForJournals)
			{
				if (XtraMessageBox.Show("Changing the view used for journals will delete any mappings in the GL Recon associated with this view.  Are you shure you want to continue?",
										"Change view used for journals", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.Cancel)
				{
					OF_Sys.WaitOperations.WaitOperationManager.Instance.StartBlockingWaitOperation(
						this,
						new OF_Sys.WaitOperations.IndeterminateWaitOperationTask("Updating journal view...", String.Empty),
						controller =>
						{
							OF_Client.Utils.ServerPostCall<String>(_area + "/ChangeViewUsedForJournals", new Dictionary<string, object> {
								{ "ViewID", newTarget.ViewId },
								{ "LockInfo", LockInfo }
							});
						}
					);

					// Single expects exactly one flagged view. Clearing the old flag before
					// setting the new one keeps that count at one. The next journal change would
					// throw if none or several were flagged.
					_views.Single(x => x.UseForJournals).UseForJournals = false;
					newTarget.UseForJournals                            = true;
					// If setting Checked here raises CustomButtonChecked, the nested
					// ChangeJournalView returns at once, because newTarget is already flagged.
					lcgViews.CustomHeaderButtons["Journals"].Properties.Checked = true;
					this.NeedsRefresh                                   = true;
				}
			}
		}

		private void lbcViews_SelectedValueChanged(object sender, EventArgs e)
		{
			// Keeps the Journals toggle in step with the newly selected view, without triggering a
			// journal change.
			OF_Data.CalcOptions.MultiViewItem selectedView = lbcViews.SelectedValue as OF_Data.CalcOptions.MultiViewItem;

			this._updating = true;
			lcgViews.CustomHeaderButtons["Journals"].Properties.Checked = selectedView.UseForJournals;
			this._updating = false;
		}

		private void sbSwitch_Click(object sender, EventArgs e)
		{
			this.NeedsRefresh  = true;
			// Only records the chosen id; the dialog stays open until Close.
			this.SwitchToViewId = (lbcViews.SelectedValue as OF_Data.CalcOptions.MultiViewItem).ViewId;
		}

		private void sbGroupMappings_Click(object sender, EventArgs e)
		{
			// Passes the shared _views list, so the group manager sees clones, deletions and
			// renames made here.
			new MultiViewGroupManager(_groups, _views, _mappings, _area).ShowDialog();
		}

		private void lcgViews_CustomButtonChecked(object sender, DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e)
		{
			// Only the Journals button is a check button; other captions are handled by
			// CustomButtonClick.
			if (!_updating)
			{
				OF_Data.CalcOptions.MultiViewItem selectedView = lbcViews.SelectedValue as OF_Data.CalcOptions.MultiViewItem;
				string caption      = e.Button.Properties.Caption;

				if (caption == "Journals")
					ChangeJournalView(selectedView);
			}
		}

		private void lcgViews_CustomButtonUnchecked(object sender, DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e)
		{
			if (!_updating)
			{ 
				// The journal view can only move by checking another view, so a user uncheck is
				// refused and the button is forced back on.
				XtraMessageBox.Show("Please change the view used for journals, by selecting this option on another view.  You cannot unselect the current view used for journals." , "Change view used for journals...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				e.Button.Properties.Checked = true;
			}
		}

		/// <summary>
		/// Builds the layout. The four header buttons' captions (Clone, Delete, Rename, Journals)
		/// are the strings the click handler and the lookups by name depend on; Journals is the
		/// only check-style button.
		/// </summary>
		private void InitializeComponent()
		{
			DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions1 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
			DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions2 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
			DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions3 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
			DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions4 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiViewControlManager));
			this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
			this.sbGroupMappings = new DevExpress.XtraEditors.SimpleButton();
			this.sbClose = new DevExpress.XtraEditors.SimpleButton();
			this.sbSwitch = new DevExpress.XtraEditors.SimpleButton();
			this.lbcViews = new DevExpress.XtraEditors.ListBoxControl();
			this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
			this.lcgViews = new DevExpress.XtraLayout.LayoutControlGroup();
			this.lciViews = new DevExpress.XtraLayout.LayoutControlItem();
			this.lciSwitch = new DevExpress.XtraLayout.LayoutControlItem();
			this.lciClose = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
			this.layoutControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.lbcViews)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcgViews)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lciViews)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lciSwitch)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lciClose)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			this.SuspendLayout();
			// 
			// layoutControl1
			// 
			this.layoutControl1.Controls.Add(this.sbGroupMappings);
			this.layoutControl1.Controls.Add(this.sbClose);
			this.layoutControl1.Controls.Add(this.sbSwitch);
			this.layoutControl1.Controls.Add(this.lbcViews);
			this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl1.Location = new System.Drawing.Point(0, 0);
			this.layoutControl1.Name = "layoutControl1";
			this.layoutControl1.Root = this.Root;
			this.layoutControl1.Size = new System.Drawing.Size(425, 256);
			this.layoutControl1.TabIndex = 0;
			this.layoutControl1.Text = "layoutControl1";
			// 
			// sbGroupMappings
			// 
			this.sbGroupMappings.Location = new System.Drawing.Point(12, 222);
			this.sbGroupMappings.Name = "sbGroupMappings";
			this.sbGroupMappings.Size = new System.Drawing.Size(96, 22);
			this.sbGroupMappings.StyleController = this.layoutControl1;
			this.sbGroupMappings.TabIndex = 7;
			this.sbGroupMappings.Text = "Group Mappings...";
			this.sbGroupMappings.Click += new System.EventHandler(this.sbGroupMappings_Click);
			// 
			// sbClose
			// 
			this.sbClose.Location = new System.Drawing.Point(313, 222);
			this.sbClose.MinimumSize = new System.Drawing.Size(100, 0);
			this.sbClose.Name = "sbClose";
			this.sbClose.Size = new System.Drawing.Size(100, 22);
			this.sbClose.StyleController = this.layoutControl1;
			this.sbClose.TabIndex = 6;
			this.sbClose.Text = "Close";
			this.sbClose.Click += new System.EventHandler(this.sbClose_Click);
			// 
			// sbSwitch
			// 
			this.sbSwitch.Location = new System.Drawing.Point(209, 222);
			this.sbSwitch.MinimumSize = new System.Drawing.Size(100, 0);
			this.sbSwitch.Name = "sbSwitch";
			this.sbSwitch.Size = new System.Drawing.Size(100, 22);
			this.sbSwitch.StyleController = this.layoutControl1;
			this.sbSwitch.TabIndex = 5;
			this.sbSwitch.Text = "Switch to view";
			this.sbSwitch.Click += new System.EventHandler(this.sbSwitch_Click);
			// 
			// lbcViews
			// 
			this.lbcViews.Location = new System.Drawing.Point(24, 45);
			this.lbcViews.Name = "lbcViews";
			this.lbcViews.Size = new System.Drawing.Size(377, 139);
			this.lbcViews.StyleController = this.layoutControl1;
			this.lbcViews.TabIndex = 4;
			this.lbcViews.SelectedValueChanged += new System.EventHandler(this.lbcViews_SelectedValueChanged);
			this.lbcViews.CustomItemDisplayText += new DevExpress.XtraEditors.CustomItemDisplayTextEventHandler(this.lbcViews_CustomItemDisplayText);
			// 
			// Root
			// 
			this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.Root.GroupBordersVisible = false;
			this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.lcgViews,
			this.lciSwitch,
			this.lciClose,
			this.emptySpaceItem1,
			this.emptySpaceItem2,
			this.layoutControlItem1});
			this.Root.Name = "Root";
			this.Root.Size = new System.Drawing.Size(425, 256);
			this.Root.TextVisible = false;
			// 
			// lcgViews
			// 
			buttonImageOptions1.Image = global::RenveFen.Client.Properties.Resources.add;
			buttonImageOptions2.Image = global::RenveFen.Client.Properties.Resources.delete;
			buttonImageOptions3.Image = global::RenveFen.Client.Properties.Resources.rename;
			buttonImageOptions4.Image = global::RenveFen.Client.Properties.Resources.relationship;
			this.lcgViews.CustomHeaderButtons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
			new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Clone", false, buttonImageOptions1, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "Clone view...", -1, true, null, true, false, true, null, -1),
			new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Delete", false, buttonImageOptions2, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "Delete view...", -1, true, null, true, false, true, null, -1),
			new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Rename", false, buttonImageOptions3, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "Rename view...", -1, true, null, true, false, true, null, -1),
			new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Journals", false, buttonImageOptions4, DevExpress.XtraBars.Docking2010.ButtonStyle.CheckButton, "Use view to drive journals...", -1, true, null, true, false, true, null, -1)});
			this.lcgViews.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
			this.lcgViews.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
			this.lciViews});
			this.lcgViews.Location = new System.Drawing.Point(0, 0);
			this.lcgViews.Name = "lcgViews";
			this.lcgViews.Size = new System.Drawing.Size(405, 188);
			this.lcgViews.Text = "Views";
			this.lcgViews.CustomButtonClick += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgViews_CustomButtonClick);
			this.lcgViews.CustomButtonUnchecked += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgViews_CustomButtonUnchecked);
			this.lcgViews.CustomButtonChecked += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgViews_CustomButtonChecked);
			// 
			// lciViews
			// 
			this.lciViews.Control = this.lbcViews;
			this.lciViews.Location = new System.Drawing.Point(0, 0);
			this.lciViews.Name = "lciViews";
			this.lciViews.Size = new System.Drawing.Size(381, 143);
			this.lciViews.TextSize = new System.Drawing.Size(0, 0);
			this.lciViews.TextVisible = false;
			// 
			// lciSwitch
			// 
			this.lciSwitch.Control = this.sbSwitch;
			this.lciSwitch.Location = new System.Drawing.Point(197, 210);
			this.lciSwitch.MaxSize = new System.Drawing.Size(104, 26);
			this.lciSwitch.MinSize = new System.Drawing.Size(104, 26);
			this.lciSwitch.Name = "lciSwitch";
			this.lciSwitch.Size = new System.Drawing.Size(104, 26);
			this.lciSwitch.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lciSwitch.TextSize = new System.Drawing.Size(0, 0);
			this.lciSwitch.TextVisible = false;
			// 
			// lciClose
			// 
			this.lciClose.Control = this.sbClose;
			this.lciClose.Location = new System.Drawing.Point(301, 210);
			this.lciClose.MaxSize = new System.Drawing.Size(104, 26);
			this.lciClose.MinSize = new System.Drawing.Size(104, 26);
			this.lciClose.Name = "lciClose";
			this.lciClose.Size = new System.Drawing.Size(104, 26);
			this.lciClose.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lciClose.TextSize = new System.Drawing.Size(0, 0);
			this.lciClose.TextVisible = false;
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			this.emptySpaceItem1.Location = new System.Drawing.Point(100, 210);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Size = new System.Drawing.Size(97, 26);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptySpaceItem2
			// 
			this.emptySpaceItem2.AllowHotTrack = false;
			this.emptySpaceItem2.Location = new System.Drawing.Point(0, 188);
			this.emptySpaceItem2.MaxSize = new System.Drawing.Size(0, 22);
			this.emptySpaceItem2.MinSize = new System.Drawing.Size(10, 22);
			this.emptySpaceItem2.Name = "emptySpaceItem2";
			this.emptySpaceItem2.Size = new System.Drawing.Size(405, 22);
			this.emptySpaceItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.sbGroupMappings;
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 210);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new System.Drawing.Size(100, 26);
			this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// MultiViewControlManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(425, 256);
			this.Controls.Add(this.layoutControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MultiViewControlManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Manage Views";
			this.Load += new System.EventHandler(this.MultiViewControlManager_Load);
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
			this.layoutControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.lbcViews)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcgViews)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lciViews)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lciSwitch)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lciClose)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
