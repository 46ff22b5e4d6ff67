namespace RenveFen.Client.Forms.Dialogs.Global
{
	partial class ArchivedTasks
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchivedTasks));
			this.ilTreeList = new DevExpress.Utils.ImageCollection(this.components);
			this.bar3 = new DevExpress.XtraBars.Bar();
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.bmArchivedTasks = new DevExpress.XtraBars.BarManager(this.components);
			this.barActions = new DevExpress.XtraBars.Bar();
			this.btnUnArchive = new DevExpress.XtraBars.BarButtonItem();
			this.btnReply = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.tlArchivedTasks = new DevExpress.XtraTreeList.TreeList();
			((System.ComponentModel.ISupportInitialize)(this.ilTreeList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bmArchivedTasks)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlArchivedTasks)).BeginInit();
			this.SuspendLayout();
			// ilTreeList
			this.ilTreeList.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("ilTreeList.ImageStream")));
			this.ilTreeList.InsertImage(global::RenveFen.Client.Properties.Resources.flag_red, "flag_red", typeof(global::RenveFen.Client.Properties.Resources), 0);
			this.ilTreeList.Images.SetKeyName(0, "flag_red");
			this.ilTreeList.InsertImage(global::RenveFen.Client.Properties.Resources.flag_yellow, "flag_yellow", typeof(global::RenveFen.Client.Properties.Resources), 1);
			this.ilTreeList.Images.SetKeyName(1, "flag_yellow");
			this.ilTreeList.InsertImage(global::RenveFen.Client.Properties.Resources.flag_green, "flag_green", typeof(global::RenveFen.Client.Properties.Resources), 2);
			this.ilTreeList.Images.SetKeyName(2, "flag_green");
			// bar3
			this.bar3.BarName = "Status bar";
			this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.bar3.DockCol = 0;
			this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.bar3.OptionsBar.AllowQuickCustomization = false;
			this.bar3.OptionsBar.DrawDragBorder = false;
			this.bar3.OptionsBar.UseWholeRow = true;
			this.bar3.Text = "Status bar";
			// bar1
			this.bar1.BarName = "Tools";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 1;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.Text = "Tools";
			this.bar1.Visible = false;
			// bmArchivedTasks
			this.bmArchivedTasks.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
			this.barActions});
			this.bmArchivedTasks.DockControls.Add(this.barDockControlTop);
			this.bmArchivedTasks.DockControls.Add(this.barDockControlBottom);
			this.bmArchivedTasks.DockControls.Add(this.barDockControlLeft);
			this.bmArchivedTasks.DockControls.Add(this.barDockControlRight);
			this.bmArchivedTasks.Form = this;
			this.bmArchivedTasks.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			this.btnUnArchive,
			this.btnReply});
			this.bmArchivedTasks.MaxItemId = 2;
			// barActions
			this.barActions.BarName = "Actions";
			this.barActions.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
			this.barActions.DockCol = 0;
			this.barActions.DockRow = 0;
			this.barActions.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.barActions.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnUnArchive, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
			new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnReply, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
			this.barActions.OptionsBar.AllowQuickCustomization = false;
			this.barActions.OptionsBar.DisableClose = true;
			this.barActions.OptionsBar.DisableCustomization = true;
			this.barActions.OptionsBar.DrawDragBorder = false;
			this.barActions.OptionsBar.UseWholeRow = true;
			this.barActions.Text = "Actions";
			// btnUnArchive
			this.btnUnArchive.Caption = "Un-Archive";
			this.btnUnArchive.Id = 0;
			this.btnUnArchive.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.door_out;
			this.btnUnArchive.Name = "btnUnArchive";
			this.btnUnArchive.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnUnArchive_ItemClick);
			// btnReply
			this.btnReply.Caption = "&Reply...";
			this.btnReply.Id = 1;
			this.btnReply.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.arrow_reply;
			this.btnReply.Name = "btnReply";
			this.btnReply.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnReply_ItemClick);
			// barDockControlTop
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Manager = this.bmArchivedTasks;
			this.barDockControlTop.Size = new System.Drawing.Size(804, 31);
			// barDockControlBottom
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 549);
			this.barDockControlBottom.Manager = this.bmArchivedTasks;
			this.barDockControlBottom.Size = new System.Drawing.Size(804, 0);
			// barDockControlLeft
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 31);
			this.barDockControlLeft.Manager = this.bmArchivedTasks;
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 518);
			// barDockControlRight
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(804, 31);
			this.barDockControlRight.Manager = this.bmArchivedTasks;
			this.barDockControlRight.Size = new System.Drawing.Size(0, 518);
			// tlArchivedTasks
			this.tlArchivedTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlArchivedTasks.Location = new System.Drawing.Point(0, 31);
			this.tlArchivedTasks.Name = "tlArchivedTasks";
			this.tlArchivedTasks.OptionsBehavior.AllowExpandOnDblClick = false;
			this.tlArchivedTasks.OptionsBehavior.AutoChangeParent = false;
			this.tlArchivedTasks.OptionsBehavior.Editable = false;
			this.tlArchivedTasks.OptionsCustomization.AllowBandMoving = false;
			this.tlArchivedTasks.OptionsCustomization.AllowBandResizing = false;
			this.tlArchivedTasks.OptionsCustomization.AllowColumnMoving = false;
			this.tlArchivedTasks.OptionsCustomization.AllowQuickHideColumns = false;
			this.tlArchivedTasks.OptionsLayout.RemoveOldColumns = true;
			this.tlArchivedTasks.OptionsView.AutoWidth = false;
			this.tlArchivedTasks.OptionsView.ShowIndicator = false;
			this.tlArchivedTasks.Size = new System.Drawing.Size(804, 518);
			this.tlArchivedTasks.StateImageList = this.ilTreeList;
			this.tlArchivedTasks.TabIndex = 9;
			this.tlArchivedTasks.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeList_GetStateImage);
			this.tlArchivedTasks.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.treeList_NodeCellStyle);
			this.tlArchivedTasks.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList_FocusedNodeChanged);
			this.tlArchivedTasks.Enter += new System.EventHandler(this.treeList_Enter);
			this.tlArchivedTasks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlArchivedTasks_KeyDown);
			this.tlArchivedTasks.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tlArchivedTasks_MouseDoubleClick);
			// ArchivedTasks
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(804, 549);
			this.Controls.Add(this.tlArchivedTasks);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "ArchivedTasks";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Archived Tasks";
			this.Load += new System.EventHandler(this.ArchivedTasks_Load);
			((System.ComponentModel.ISupportInitialize)(this.ilTreeList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bmArchivedTasks)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlArchivedTasks)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private DevExpress.Utils.ImageCollection ilTreeList;
		private DevExpress.XtraBars.Bar bar3;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarManager bmArchivedTasks;
		private DevExpress.XtraBars.Bar barActions;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem btnUnArchive;
		private DevExpress.XtraBars.BarButtonItem btnReply;
		private DevExpress.XtraTreeList.TreeList tlArchivedTasks;
	}
}
