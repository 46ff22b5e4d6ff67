/*
 * Edits the system template comment text lookup in a grid, one group of screen codes at a time. On
 * load the form pulls the lookup lists from CommentsController, derives group prefixes from each
 * column's screen code for the left list box, and builds two lookup editors. The grid is then
 * bound to the controller's comment list and filtered to rows whose GroupCode starts with the
 * selected group. Picking another group refilters the grid and narrows both editors to codes with
 * that prefix. Save sends the list through the controller and reloads; deleting a saved row asks
 * the controller to delete it first.
 */
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Utilities.Comments;

namespace RenveFen.Client.Forms.Comments
{
    public class EditSystemTemplateInfoLookup : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// One option in the column code editor: key is the column code as text and is the value
        /// stored in the grid cell, name is what the user sees, and screen holds the screen code
        /// and is only filled on load.
        /// </summary>
        public class colKeyEntry
        {
            public string key { get; set; }
            public string name { get; set; }
            public string screen { get; set; }
        }

        public EditSystemTemplateInfoLookup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Narrows the group code editor to the controller's codes that start with code. For
        /// example, code "INC" keeps "INC" and "INC_A" but drops "EXP", and an empty code keeps
        /// all. It then narrows the column editor by the same prefix.
        /// </summary>
        public void FilterFormToCode(string code)
        {
            var validCodes = new Dictionary<string, string>();

            foreach (var codeEntry in CommentsController.TemplateGroupCodes)
            {
                if (codeEntry.Key.StartsWith(code))
                    validCodes.Add(codeEntry.Key, codeEntry.Value);
            }

            lookUpEdit.DataSource = validCodes;

            RefilterColumnList(code);
        }

        /// <summary>
        /// Reloads from the server first so the grid and the filtered editors are built from fresh
        /// controller lists.
        /// </summary>
        public void RefilterMainData(string code)
        {
            ReloadDataFromServer(code);

            FilterFormToCode(code);
        }

        public void RefilterColumnList(string selectedGroup)
        {
            // The guard lets this run before Load creates the column editor, since Load selects a
            // list item before that point.
            if (lookUpEditColumns != null)
            {
                var validCodes = new List<colKeyEntry>();

                // The empty key lets a row store no column code, shown as "(Flags Only)"; it stays
                // at the top whatever the group.
                validCodes.Add(new colKeyEntry { key = "", name = "(Flags Only)" });

                foreach (var codeEntry in CommentsController.ColumnCodeLookup)
                {
                    if (codeEntry.ScreenCode.StartsWith(selectedGroup))
                    {
                        var newItem = new colKeyEntry { key = codeEntry.ColumnCode.ToString(), name = codeEntry.Description };

                        validCodes.Add(newItem);
                    }
                }


                lookUpEditColumns.DataSource = validCodes;
            }
        }

        private void EditSystemTemplateInfoLookup_Load(object sender, EventArgs e)
        {
            // Lookups must be loaded before the editors and list box are built from them.
            CommentsController.LoadSystemTemplateCommentsTextLookup();


            lookUpEdit = new RepositoryItemLookUpEdit();
            lookUpEdit.DataSource = CommentsController.TemplateGroupCodes;
            lookUpEdit.NullText = "(select a group code)";

            var colsInfoUsed = new List<colKeyEntry>();
            var groupsForList = new List<string>();

            foreach (var colItem in CommentsController.ColumnCodeLookup)
            {
                var newItem = new colKeyEntry { key = colItem.ColumnCode.ToString(), name = colItem.Description, screen = colItem.ScreenCode };


                colsInfoUsed.Add(newItem);


                // The group prefix is the screen code up to the first underscore: "INC_MAIN" gives
                // "INC", while "INC" stays as is. Each prefix is listed once, in first-seen order.
                var groupSmall = colItem.ScreenCode;

                if (groupSmall.Contains("_"))
                {
                    groupSmall = colItem.ScreenCode.Split('_')[0];
                }

                if (!groupsForList.Contains(groupSmall))
                {
                    groupsForList.Add(groupSmall);
                }
            }


            listBoxControl.DataSource = groupsForList;
            // At least one column code must exist here, or no item is selected and the call at the
            // end of Load has no group to read.
            listBoxControl.SelectedIndex = 0;



            lookUpEditColumns = new RepositoryItemLookUpEdit();
            lookUpEditColumns.DataSource = colsInfoUsed;
            // Cells store key and show name.
            lookUpEditColumns.ValueMember = "key";
            lookUpEditColumns.DisplayMember = "name";
            lookUpEditColumns.NullText = "(select a column code)";

            RefilterMainData(listBoxControl.SelectedItem.ToString());
        }

        private void ReloadDataFromServer(string filterCode = "")
        {
            // Suspending layout keeps the grid from redrawing while the list box, data source and
            // column editor are replaced.
            gridControl.SuspendLayout();

            CommentsController.LoadSystemTemplateCommentsTextLookup();

            var groupsForList = new List<string>();

            foreach (var colItem in CommentsController.ColumnCodeLookup)
            {
                var groupSmall = colItem.ScreenCode;

                if (groupSmall.Contains("_"))
                {
                    groupSmall = colItem.ScreenCode.Split('_')[0];
                }

                if (!groupsForList.Contains(groupSmall))
                {
                    groupsForList.Add(groupSmall);
                }
            }


            // Rebuilding the list box resets the selection to the first group.
            listBoxControl.DataSource = groupsForList;
            listBoxControl.SelectedIndex = 0;





            // The BindingList wraps the controller's list rather than copying it, so grid edits
            // and new rows land in the list that Save sends.
            datasource = new BindingList<SystemTemplateInfoLookupDto>(CommentsController.SystemTemplateCommentsTextLookup);

            gridControl.DataSource = datasource;

            // Initializing now creates the grid columns from the new source, so ColumnKey is
            // available when its editor is assigned next.
            gridControl.ForceInitialize();

            gridView.Columns["ColumnKey"].ColumnEdit = lookUpEditColumns;

            // An empty filterCode leaves the grid's previous filter in place.
            if (filterCode.Length > 0)
            {
                gridView.ActiveFilterCriteria = new FunctionOperator(FunctionOperatorType.StartsWith, new OperandProperty("GroupCode"), new OperandValue(filterCode));
                gridView.ActiveFilterEnabled = true;
            }

            gridControl.ResumeLayout();
        }

        /// <summary>
        /// Grid binding over the controller's comment list. It is replaced on every reload and read
        /// by row deletion and SyncSubSetSource.
        /// </summary>
        private BindingList<SystemTemplateInfoLookupDto> datasource = new BindingList<SystemTemplateInfoLookupDto>();

        /// <summary>
        /// Adds to the controller's list any bound item whose ID is not found there. It returns
        /// true if at least one was added; items already present are left unchanged.
        /// </summary>
        private bool SyncSubSetSource()
        {
            var replaced = false;

            foreach (var itemToSync in datasource)
            {
                var inMasterList = CommentsController.SystemTemplateCommentsTextLookup.FirstOrDefault(x => x.ID == itemToSync.ID);

                if (inMasterList == null)
                {
                    CommentsController.SystemTemplateCommentsTextLookup.Add(itemToSync);

                    replaced = true;
                }
            }

            return replaced;
        }

        private void simpleButtonSave_Click(object sender, EventArgs e)
        {
            SaveToServer();
        }

        private void SaveToServer()
        {
            CommentsController.SaveSystemTemplateCommentsTextLookup();

            // The group is read before the reload rebuilds the list box, so the grid filter stays
            // on the group selected when Save was clicked.
            ReloadDataFromServer(listBoxControl.SelectedItem.ToString());
        }

        private void gridView_RowDeleting(object sender, DevExpress.Data.RowDeletingEventArgs e)
        {
            // The row handle is a view position; GetDataSourceRowIndex maps it to the index in
            // datasource, which differs once the grid is filtered or sorted.
            var valueToDelete = datasource[gridView.GetDataSourceRowIndex(e.RowHandle)];

            // Only rows with a positive ID are sent to the controller; others, such as new unsaved
            // rows, are removed locally. If the controller returns false, the deletion is
            // cancelled and the row stays.
            if ( valueToDelete != null && valueToDelete.ID > 0)
            {
                if (!CommentsController.DeleteSystemTemplateCommentsTextLookup(valueToDelete.ID))
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds a stand-alone filter editor over three unbound fields whose names are expressions
        /// on Row and Cell: a whole-number sequence of at least 1, a group code picked from the
        /// controller's codes or typed freely, and a true/false field computed from
        /// Cell.ColumnIndex.
        /// </summary>
        public static DevExpress.DataAccess.UI.FilterEditorControl BuildFilterEditorControl()
        {
            var filterEditorControl = new DevExpress.DataAccess.UI.FilterEditorControl() { Dock = DockStyle.Fill };

            var filterColumns = new FilterColumnCollection();

            filterColumns.Add(new UnboundFilterColumn("Row Sequence Number", "Row.CalculationItemSequence.HasValue && Row.CalculationItemSequence", typeof(int),
                new RepositoryItemSpinEdit() { IsFloatValue = false, MinValue = 1 }, FilterColumnClauseClass.Generic));

            filterColumns.Add(new UnboundFilterColumn("Calculation Group Code", "Row.CalculationGroupCode", typeof(string),
                new RepositoryItemLookUpEdit()
                {
                    AcceptEditorTextAsNewValue = DevExpress.Utils.DefaultBoolean.True,
                    DataSource = CommentsController.TemplateGroupCodes,
                    TextEditStyle = TextEditStyles.Standard
                }, FilterColumnClauseClass.String));

            filterColumns.Add(new UnboundFilterColumn("Is Income Category Column", "(Cell.ColumnIndex > 4)", typeof(bool),
                new RepositoryItemCheckEdit(), FilterColumnClauseClass.Generic));

            filterEditorControl.SetFilterColumnsCollection(filterColumns);


            return filterEditorControl;
        }

        private void gridView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
        }

        private void listBoxControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection, as while the list is rebound, is ignored, and an empty group
            // leaves the filter and editors unchanged. Unlike RefilterMainData, this does not
            // reload from the server.
            if (listBoxControl.SelectedItem != null)
            {
                var code = listBoxControl.SelectedItem.ToString();

                gridControl.SuspendLayout();

                if (code.Length > 0)
                {
                    gridView.ActiveFilterCriteria = new FunctionOperator(FunctionOperatorType.StartsWith, new OperandProperty("GroupCode"), new OperandValue(code));
                    gridView.ActiveFilterEnabled = true;

                    RefilterColumnList(code);
                    FilterFormToCode(code);
                }

                gridControl.ResumeLayout();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components before the base form disposes its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout = new DevExpress.XtraLayout.LayoutControl();
            this.listBoxControl = new DevExpress.XtraEditors.ListBoxControl();
            this.simpleButtonSave = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.gridControl1item = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout)).BeginInit();
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1item)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            this.gridControl.Location = new System.Drawing.Point(234, 12);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.Size = new System.Drawing.Size(670, 556);
            this.gridControl.TabIndex = 0;
            this.gridControl.UseEmbeddedNavigator = true;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView_CellValueChanging);
            this.gridView.RowDeleting += new DevExpress.Data.RowDeletingEventHandler(this.gridView_RowDeleting);
            // 
            // EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout
            // 
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Controls.Add(this.listBoxControl);
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Controls.Add(this.simpleButtonSave);
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Controls.Add(this.gridControl);
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Location = new System.Drawing.Point(0, 0);
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Name = "EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout";
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Root = this.layoutControlGroup1;
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.Size = new System.Drawing.Size(916, 606);
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.TabIndex = 1;
            // 
            // listBoxControl
            // 
            this.listBoxControl.Location = new System.Drawing.Point(12, 12);
            this.listBoxControl.Name = "listBoxControl";
            this.listBoxControl.Size = new System.Drawing.Size(218, 556);
            this.listBoxControl.StyleController = this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout;
            this.listBoxControl.TabIndex = 5;
            this.listBoxControl.SelectedIndexChanged += new System.EventHandler(this.listBoxControl_SelectedIndexChanged);
            // 
            // simpleButtonSave
            // 
            this.simpleButtonSave.Location = new System.Drawing.Point(12, 572);
            this.simpleButtonSave.Name = "simpleButtonSave";
            this.simpleButtonSave.Size = new System.Drawing.Size(892, 22);
            this.simpleButtonSave.StyleController = this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout;
            this.simpleButtonSave.TabIndex = 4;
            this.simpleButtonSave.Text = "Save";
            this.simpleButtonSave.Click += new System.EventHandler(this.simpleButtonSave_Click);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.gridControl1item,
            this.layoutControlItem1,
            this.layoutControlItem2});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(916, 606);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // gridControl1item
            // 
            this.gridControl1item.Control = this.gridControl;
            this.gridControl1item.Location = new System.Drawing.Point(222, 0);
            this.gridControl1item.Name = "gridControl1item";
            this.gridControl1item.Size = new System.Drawing.Size(674, 560);
            this.gridControl1item.TextSize = new System.Drawing.Size(0, 0);
            this.gridControl1item.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.simpleButtonSave;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 560);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(896, 26);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.listBoxControl;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(222, 560);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // EditSystemTemplateInfoLookup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(916, 606);
            this.Controls.Add(this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout);
            this.Name = "EditSystemTemplateInfoLookup";
            this.Text = "Edit Template System Comments:";
            this.Load += new System.EventHandler(this.EditSystemTemplateInfoLookup_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout)).EndInit();
            this.EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1item)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Group code editor; FilterFormToCode swaps its source to the selected group's codes.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit lookUpEdit;
        /// <summary>
        /// Column code editor for the grid's ColumnKey column; it is null until Load creates it.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit lookUpEditColumns;
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraLayout.LayoutControl EditSystemTemplateInfoLookuplayoutControl1ConvertedLayout;
        private DevExpress.XtraEditors.SimpleButton simpleButtonSave;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem gridControl1item;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.ListBoxControl listBoxControl;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    }
}
