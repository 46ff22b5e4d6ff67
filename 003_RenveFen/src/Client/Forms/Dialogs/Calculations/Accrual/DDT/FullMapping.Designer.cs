using RenveFen.Client.Helpers;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DDT
{
    partial class FullMapping
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRule treeListFormatRule1 = new DevExpress.XtraTreeList.StyleFormatConditions.TreeListFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleValue formatConditionRuleValue1 = new DevExpress.XtraEditors.FormatConditionRuleValue();
            this.tlcParentItemText = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcItemText = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.sbSave = new DevExpress.XtraEditors.SimpleButton();
            this.sbCancel = new DevExpress.XtraEditors.SimpleButton();
            this.tlDestinationItems = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlSourceItems = new DevExpress.XtraTreeList.TreeList();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciSourceItems = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciDestination = new DevExpress.XtraLayout.LayoutControlItem();
            this.esiCentre = new DevExpress.XtraLayout.EmptySpaceItem();
            this.splitterItem1 = new DevExpress.XtraLayout.SplitterItem();
            this.splitterItem2 = new DevExpress.XtraLayout.SplitterItem();
            this.lciCancelButton = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciSaveButton = new DevExpress.XtraLayout.LayoutControlItem();
            this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
            this.destinationDragDropEvents = new DevExpress.Utils.DragDrop.DragDropEvents(this.components);
            this.sourceDragDropEvents = new DevExpress.Utils.DragDrop.DragDropEvents(this.components);
            this.dnDHighlightHelper1 = new DnDHighlightHelper();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tlDestinationItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlSourceItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSourceItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDestination)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.esiCentre)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSaveButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // tlcParentItemText
            // 
            this.tlcParentItemText.Caption = "ParentItemText";
            this.tlcParentItemText.FieldName = "ParentItemText";
            this.tlcParentItemText.Name = "tlcParentItemText";
            // 
            // tlcItemText
            // 
            this.tlcItemText.Caption = "Item";
            this.tlcItemText.FieldName = "ItemText";
            this.tlcItemText.Name = "tlcItemText";
            this.tlcItemText.OptionsColumn.AllowEdit = false;
            this.tlcItemText.OptionsColumn.ReadOnly = true;
            this.tlcItemText.Visible = true;
            this.tlcItemText.VisibleIndex = 0;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.sbSave);
            this.layoutControl1.Controls.Add(this.sbCancel);
            this.layoutControl1.Controls.Add(this.tlDestinationItems);
            this.layoutControl1.Controls.Add(this.tlSourceItems);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(940, 448);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // sbSave
            // 
            this.sbSave.Location = new System.Drawing.Point(776, 414);
            this.sbSave.Name = "sbSave";
            this.sbSave.Size = new System.Drawing.Size(74, 22);
            this.sbSave.StyleController = this.layoutControl1;
            this.sbSave.TabIndex = 7;
            this.sbSave.Text = "simpleButton2";
            // 
            // sbCancel
            // 
            this.sbCancel.Location = new System.Drawing.Point(854, 414);
            this.sbCancel.Name = "sbCancel";
            this.sbCancel.Size = new System.Drawing.Size(74, 22);
            this.sbCancel.StyleController = this.layoutControl1;
            this.sbCancel.TabIndex = 6;
            this.sbCancel.Text = "simpleButton1";
            // 
            // tlDestinationItems
            // 
            this.behaviorManager1.SetBehaviors(this.tlDestinationItems, new DevExpress.Utils.Behaviors.Behavior[] {
            DevExpress.Utils.DragDrop.DragDropBehavior.Create(typeof(DevExpress.XtraTreeList.TreeListDragDropSource), true, true, true, true, this.destinationDragDropEvents)});
            this.tlDestinationItems.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.tlDestinationItems.Location = new System.Drawing.Point(647, 28);
            this.tlDestinationItems.Name = "tlDestinationItems";
            this.tlDestinationItems.Size = new System.Drawing.Size(281, 359);
            this.tlDestinationItems.TabIndex = 5;
            this.tlDestinationItems.DragDrop += new System.Windows.Forms.DragEventHandler(this.tlDestinationItems_DragDrop);
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "Item";
            this.treeListColumn1.FieldName = "ItemText";
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // tlSourceItems
            // 
            this.behaviorManager1.SetBehaviors(this.tlSourceItems, new DevExpress.Utils.Behaviors.Behavior[] {
            DevExpress.Utils.DragDrop.DragDropBehavior.Create(typeof(DevExpress.XtraTreeList.TreeListDragDropSource), true, true, true, true, this.sourceDragDropEvents)});
            this.tlSourceItems.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcItemText,
            this.tlcParentItemText});
            treeListFormatRule1.Column = this.tlcParentItemText;
            treeListFormatRule1.ColumnApplyTo = this.tlcItemText;
            treeListFormatRule1.Name = "Format0";
            formatConditionRuleValue1.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            formatConditionRuleValue1.Appearance.Options.UseFont = true;
            formatConditionRuleValue1.Condition = DevExpress.XtraEditors.FormatCondition.NotEqual;
            formatConditionRuleValue1.PredefinedName = "Bold Text";
            treeListFormatRule1.Rule = formatConditionRuleValue1;
            this.tlSourceItems.FormatRules.Add(treeListFormatRule1);
            this.tlSourceItems.Location = new System.Drawing.Point(12, 28);
            this.tlSourceItems.Name = "tlSourceItems";
            this.tlSourceItems.OptionsBehavior.Editable = false;
            this.tlSourceItems.Size = new System.Drawing.Size(291, 359);
            this.tlSourceItems.TabIndex = 4;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciSourceItems,
            this.lciDestination,
            this.esiCentre,
            this.splitterItem1,
            this.splitterItem2,
            this.lciCancelButton,
            this.emptySpaceItem2,
            this.emptySpaceItem3,
            this.lciSaveButton});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(940, 448);
            this.Root.TextVisible = false;
            // 
            // lciSourceItems
            // 
            this.lciSourceItems.Control = this.tlSourceItems;
            this.lciSourceItems.Location = new System.Drawing.Point(0, 0);
            this.lciSourceItems.Name = "lciSourceItems";
            this.lciSourceItems.Size = new System.Drawing.Size(295, 379);
            this.lciSourceItems.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciSourceItems.TextSize = new System.Drawing.Size(69, 13);
            // 
            // lciDestination
            // 
            this.lciDestination.Control = this.tlDestinationItems;
            this.lciDestination.Location = new System.Drawing.Point(635, 0);
            this.lciDestination.Name = "lciDestination";
            this.lciDestination.Size = new System.Drawing.Size(285, 379);
            this.lciDestination.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciDestination.TextSize = new System.Drawing.Size(69, 13);
            // 
            // esiCentre
            // 
            this.esiCentre.AllowHotTrack = false;
            this.esiCentre.Location = new System.Drawing.Point(305, 0);
            this.esiCentre.Name = "esiCentre";
            this.esiCentre.Size = new System.Drawing.Size(320, 379);
            this.esiCentre.TextSize = new System.Drawing.Size(0, 0);
            esiCentre.CustomDraw += esiCentre_CustomDraw;
            // 
            // splitterItem1
            // 
            this.splitterItem1.AllowHotTrack = true;
            this.splitterItem1.Location = new System.Drawing.Point(625, 0);
            this.splitterItem1.Name = "splitterItem1";
            this.splitterItem1.Size = new System.Drawing.Size(10, 379);
            // 
            // splitterItem2
            // 
            this.splitterItem2.AllowHotTrack = true;
            this.splitterItem2.Location = new System.Drawing.Point(295, 0);
            this.splitterItem2.Name = "splitterItem2";
            this.splitterItem2.Size = new System.Drawing.Size(10, 379);
            // 
            // lciCancelButton
            // 
            this.lciCancelButton.Control = this.sbCancel;
            this.lciCancelButton.Location = new System.Drawing.Point(842, 402);
            this.lciCancelButton.Name = "lciCancelButton";
            this.lciCancelButton.Size = new System.Drawing.Size(78, 26);
            this.lciCancelButton.TextSize = new System.Drawing.Size(0, 0);
            this.lciCancelButton.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 379);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(920, 23);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 402);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(764, 26);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciSaveButton
            // 
            this.lciSaveButton.Control = this.sbSave;
            this.lciSaveButton.Location = new System.Drawing.Point(764, 402);
            this.lciSaveButton.Name = "lciSaveButton";
            this.lciSaveButton.Size = new System.Drawing.Size(78, 26);
            this.lciSaveButton.TextSize = new System.Drawing.Size(0, 0);
            this.lciSaveButton.TextVisible = false;
            // 
            // destinationDragDropEvents
            // 
            this.destinationDragDropEvents.DragEnter += new DevExpress.Utils.DragDrop.DragEnterEventHandler(this.destinationDragDropEvents_DragEnter);
            this.destinationDragDropEvents.DragOver += new DevExpress.Utils.DragDrop.DragOverEventHandler(this.destinationDragDropEvents_DragOver);
            this.destinationDragDropEvents.DragDrop += new DevExpress.Utils.DragDrop.DragDropEventHandler(this.destinationDragDropEvents_DragDrop);
            this.destinationDragDropEvents.DragLeave += new DevExpress.Utils.DragDrop.DragLeaveEventHandler(this.destinationDragDropEvents_DragLeave);
            this.destinationDragDropEvents.BeginDragDrop += destinationDragDropEvents_BeginDragDrop;
            this.destinationDragDropEvents.EndDragDrop += destinationDragDropEvents_EndDragDrop;
            // 
            // sourceDragDropEvents
            // 
            this.sourceDragDropEvents.DragEnter += new DevExpress.Utils.DragDrop.DragEnterEventHandler(this.sourceDragDropEvents_DragEnter);
            this.sourceDragDropEvents.DragOver += new DevExpress.Utils.DragDrop.DragOverEventHandler(this.sourceDragDropEvents_DragOver);
            this.sourceDragDropEvents.DragDrop += new DevExpress.Utils.DragDrop.DragDropEventHandler(this.sourceDragDropEvents_DragDrop);
            this.sourceDragDropEvents.DragLeave += new DevExpress.Utils.DragDrop.DragLeaveEventHandler(this.sourceDragDropEvents_DragLeave);
            this.sourceDragDropEvents.BeginDragDrop += sourceDragDropEvents_BeginDragDrop;
            this.sourceDragDropEvents.EndDragDrop += sourceDragDropEvents_EndDragDrop;
            // 
            // dnDHighlightHelper1
            // 
            this.dnDHighlightHelper1.SelectedTreeList = null;
            // 
            // FullMapping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(940, 448);
            this.Controls.Add(this.layoutControl1);
            this.Name = "FullMapping";
            this.Text = "FullMapping";
            this.Load += new System.EventHandler(this.FullMapping_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tlDestinationItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlSourceItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSourceItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDestination)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.esiCentre)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSaveButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraEditors.SimpleButton sbSave;
        private DevExpress.XtraEditors.SimpleButton sbCancel;
        private DevExpress.XtraTreeList.TreeList tlDestinationItems;
        private DevExpress.XtraTreeList.TreeList tlSourceItems;
        private DevExpress.XtraLayout.LayoutControlItem lciSourceItems;
        private DevExpress.XtraLayout.LayoutControlItem lciDestination;
        private DevExpress.XtraLayout.EmptySpaceItem esiCentre;
        private DevExpress.XtraLayout.SplitterItem splitterItem1;
        private DevExpress.XtraLayout.SplitterItem splitterItem2;
        private DevExpress.XtraLayout.LayoutControlItem lciCancelButton;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.LayoutControlItem lciSaveButton;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcItemText;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private DevExpress.Utils.DragDrop.DragDropEvents destinationDragDropEvents;
        private DevExpress.Utils.DragDrop.DragDropEvents sourceDragDropEvents;
        private DnDHighlightHelper dnDHighlightHelper1;
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(FullMapping));
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcParentItemText;
    }
}
