namespace RenveFen.Client.Forms
{
    partial class MainForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.sfdUpdate = new System.Windows.Forms.SaveFileDialog();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barMain = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.bmMain = new DevExpress.XtraBars.BarManager(this.components);
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.tvMain = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
            this.dockMananager = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
            this.defaultToolTipController1 = new DevExpress.Utils.DefaultToolTipController(this.components);
            this.taskbarAssistant1 = new DevExpress.Utils.Taskbar.TaskbarAssistant(this.components);
            this.hideContainerRight = new DevExpress.XtraBars.Docking.AutoHideContainer();
            this.taskPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.flyoutPanel1 = new DevExpress.Utils.FlyoutPanel();
            this.MainFlyoutPanel = new DevExpress.Utils.FlyoutPanelControl();
            this.SharedImageCollection = new DevExpress.Utils.SvgImageCollection(this.components);
            this.BrokenLinksLabel = new DevExpress.XtraEditors.LabelControl();
            this.tcTasks = new RenveFen.Client.UserControls.Managers.TaskControl();
            ((System.ComponentModel.ISupportInitialize)this.bmMain).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.tvMain).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.dockMananager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.hideContainerRight).BeginInit();
            this.hideContainerRight.SuspendLayout();
            this.taskPanel.SuspendLayout();
            this.flyoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.MainFlyoutPanel).BeginInit();
            this.MainFlyoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.SharedImageCollection).BeginInit();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(262, 17);
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "Ready";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sfdUpdate
            // 
            this.sfdUpdate.Filter = "ActiveScript|*.exe";
            this.sfdUpdate.Title = "Select the installer";
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Guid = new System.Guid("a3c426f9-59f9-44b8-bdd8-ea0a3a501f9e");
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 31);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 592);
            // 
            // barMain
            // 
            this.barMain.BarName = "Tools";
            this.barMain.DockCol = 0;
            this.barMain.DockRow = 0;
            this.barMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barMain.FloatLocation = new System.Drawing.Point(260, 239);
            this.barMain.IsMainMenu = true;
            this.barMain.OptionsBar.AllowQuickCustomization = false;
            this.barMain.OptionsBar.DisableClose = true;
            this.barMain.OptionsBar.DisableCustomization = true;
            this.barMain.OptionsBar.DrawBorder = false;
            this.barMain.OptionsBar.DrawDragBorder = false;
            this.barMain.OptionsBar.MultiLine = true;
            this.barMain.OptionsBar.UseWholeRow = true;
            this.barMain.StandaloneBarDockControl = this.barDockControlTop;
            this.barMain.Text = "Tools";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Guid = new System.Guid("005784b0-161e-45c0-a9bd-82903590626c");
            this.barDockControlTop.Size = new System.Drawing.Size(431, 31);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Guid = new System.Guid("e1f3d2a3-3626-4904-9c18-1008178257a9");
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 623);
            this.barDockControlBottom.Size = new System.Drawing.Size(431, 30);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Guid = new System.Guid("af598a6c-ad9b-4023-93ed-7362fc27bec3");
            this.barDockControlRight.Location = new System.Drawing.Point(0, 31);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 592);
            // 
            // bmMain
            // 
            this.bmMain.AllowCustomization = false;
            this.bmMain.AllowMoveBarOnToolbar = false;
            this.bmMain.AllowQuickCustomization = false;
            this.bmMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barMain});
            this.bmMain.DockControls.Add(this.barDockControlTop);
            this.bmMain.DockControls.Add(this.barDockControlBottom);
            this.bmMain.DockControls.Add(this.barDockControlLeft);
            this.bmMain.DockControls.Add(this.barDockControlRight);
            this.bmMain.DockManager = this.dockMananager;
            this.bmMain.Form = this;
            this.bmMain.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem1,
            this.barButtonItem2});
            this.bmMain.MainMenu = this.barMain;
            this.bmMain.MaxItemId = 2;
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "NewScript";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "LinkActiveDirectory";
            // 
            // tvMain
            // 
            this.tvMain.AppearancePage.PageCaptionNormal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.tvMain.AppearancePage.PageCaptionNormal.Options.UseFont = true;
            this.tvMain.AppearancePage.PageCaptionSelected.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.tvMain.AppearancePage.PageCaptionSelected.Options.UseFont = true;
            this.tvMain.DocumentGroupProperties.ShowCaptionImage = true;
            this.tvMain.DocumentProperties.Buttons.Buttons = new DevExpress.Utils.ButtonPanel.IBaseButton[] {
        new DevExpress.Utils.Menu.CloseButton()};
            this.tvMain.DocumentProperties.ShowCaptionImage = true;
            this.tvMain.RootContainer.Dock = DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingStyle.Fill;
            // 
            // dockMananager
            // 
            this.dockMananager.AutoHideContainers.AddRange(new DevExpress.XtraBars.Docking.AutoHideContainer[] {
            this.hideContainerRight});
            this.dockMananager.DockingOptions.ShowCloseButton = false;
            this.dockMananager.DockingOptions.ShowMaximizeButton = false;
            this.dockMananager.DockingOptions.ShowMinimizeButton = false;
            this.dockMananager.DockingOptions.ShowPinButton = false;
            this.dockMananager.FloatOnMouseDrag = false;
            this.dockMananager.Form = this;
            this.dockMananager.MenuManager = this.bmMain;
            // 
            // documentManager
            // 
            this.documentManager.Form = this;
            this.documentManager.MenuManager = this.bmMain;
            this.documentManager.View = this.tvMain;
            this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tvMain});
            // documentManager1_CustomDrawGroupCaption exists in no version of the form, so it is not wired.
            // this.documentManager.CustomDrawGroupCaption += new DevExpress.XtraBars.Docking2010.Views.Tabbed.CustomDrawGroupCaptionEventHandler(this.documentManager1_CustomDrawGroupCaption);
            // 
            // taskbarAssistant1
            // 
            this.taskbarAssistant1.Control = this;
            // 
            // hideContainerRight
            // 
            this.hideContainerRight.AutoHidePanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.taskPanel});
            this.hideContainerRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.hideContainerRight.Location = new System.Drawing.Point(0, 31);
            this.hideContainerRight.Size = new System.Drawing.Size(18, 592);
            // 
            // taskPanel
            // 
            this.taskPanel.Controls.Add(this.dockPanel1_Container);
            this.taskPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
            this.taskPanel.ID = new System.Guid("56f106f4-dcd6-43d6-b71a-bf0894816b55");
            this.taskPanel.Location = new System.Drawing.Point(215, 31);
            this.taskPanel.Name = "taskPanel";
            this.taskPanel.OriginalSize = new System.Drawing.Size(200, 200);
            this.taskPanel.Options.ShowCloseButton = false;
            this.taskPanel.Options.ShowMaximizeButton = false;
            this.taskPanel.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Right;
            this.taskPanel.SavedIndex = 0;
            this.taskPanel.SavedParent = this.hideContainerRight;
            this.taskPanel.TabText = "Tasks";
            this.taskPanel.Text = "Tasks";
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Controls.Add(this.tcTasks);
            this.dockPanel1_Container.Location = new System.Drawing.Point(2, 30);
            this.dockPanel1_Container.Size = new System.Drawing.Size(196, 168);
            // 
            // tcTasks
            // 
            this.tcTasks.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // flyoutPanel1
            // 
            this.flyoutPanel1.Controls.Add(this.MainFlyoutPanel);
            this.flyoutPanel1.FlyoutDirection = DevExpress.Utils.FlyoutDirection.DropDown;
            this.flyoutPanel1.Location = new System.Drawing.Point(18, 42);
            this.flyoutPanel1.Name = "flyoutPanel1";
            this.flyoutPanel1.OptionsButtonPanel.ButtonPanelVisibility = DevExpress.Utils.FlyoutPanelButtonPanelVisibility.Visible;
            this.flyoutPanel1.OptionsButtonPanel.ShowExpandButton = false;
            this.flyoutPanel1.Size = new System.Drawing.Size(356, 65);
            this.flyoutPanel1.TabIndex = 6;
            // 
            // MainFlyoutPanel
            // 
            this.MainFlyoutPanel.Controls.Add(this.BrokenLinksLabel);
            this.MainFlyoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainFlyoutPanel.Location = new System.Drawing.Point(0, 40);
            this.MainFlyoutPanel.Name = "MainFlyoutPanel";
            this.MainFlyoutPanel.Size = new System.Drawing.Size(356, 20);
            this.MainFlyoutPanel.TabIndex = 7;
            this.MainFlyoutPanel.Visible = false;
            // 
            // SharedImageCollection
            // 
            this.SharedImageCollection.ParentControl = this;
            // 
            // BrokenLinksLabel
            // 
            this.BrokenLinksLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BrokenLinksLabel.ImageOptions.PaddingLeft = 10;
            this.BrokenLinksLabel.LineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.BrokenLinksLabel.Location = new System.Drawing.Point(0, 0);
            this.BrokenLinksLabel.LookAndFeel.UseDefaultLookAndFeel = false;
            this.BrokenLinksLabel.Name = "BrokenLinksLabel";
            this.BrokenLinksLabel.Size = new System.Drawing.Size(356, 20);
            this.BrokenLinksLabel.TabIndex = 0;
            // 
            // RenveFenClient
            // 
            this.AllowDrop = true;
            this.Appearance.Options.UseFont = true;
            this.Appearance.Options.UseTextOptions = true;
            this.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.None;
            this.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.ClientSize = new System.Drawing.Size(431, 653);
            this.Controls.Add(this.flyoutPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.hideContainerRight);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.IsMdiContainer = true;
            this.Name = "RenveFenClient";
            this.Text = "RenveFen";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            // The drag handlers RenveFenClient_DragDrop/_DragEnter exist in no version of the form, so they are not wired.
            // this.DragDrop += new System.Windows.Forms.DragEventHandler(this.RenveFenClient_DragDrop);
            // this.DragEnter += new System.Windows.Forms.DragEventHandler(this.RenveFenClient_DragEnter);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)this.bmMain).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.tvMain).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.dockMananager).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.hideContainerRight).EndInit();
            this.hideContainerRight.ResumeLayout(false);
            this.taskPanel.ResumeLayout(false);
            this.flyoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.MainFlyoutPanel).EndInit();
            this.MainFlyoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.SharedImageCollection).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.SaveFileDialog sfdUpdate;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        internal DevExpress.XtraBars.Bar barMain;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        internal DevExpress.XtraBars.BarManager bmMain;
        internal DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tvMain;
        internal DevExpress.XtraBars.Docking.DockManager dockMananager;
        internal DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
        private DevExpress.XtraBars.Docking.DockPanel taskPanel;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private UserControls.Managers.TaskControl tcTasks;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.Utils.DefaultToolTipController defaultToolTipController1;
        private DevExpress.Utils.Taskbar.TaskbarAssistant taskbarAssistant1;
        private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerRight;
        private DevExpress.Utils.FlyoutPanel flyoutPanel1;
        private DevExpress.Utils.FlyoutPanelControl MainFlyoutPanel;
        private DevExpress.XtraEditors.LabelControl BrokenLinksLabel;
        internal DevExpress.Utils.SvgImageCollection SharedImageCollection;
    }
}
