using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data.CalcOptions;
using RenveFen.Helpers.Comments;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Comments;
using static RenveFen.Helpers.Comments.CommentsController;

namespace RenveFen.UserControls.Comments
{
    public class CommentManagerUI : DevExpress.XtraEditors.XtraUserControl
    {
        PeriodPoolDefinition _comments;
        private BindingList<CommentItemDto> _filteredDataSource;
        private BindingList<CommentItemDto.CheckListItemDef> _checkListDataSource;
        private bool _refreshingHighlights = false;
        public object CalcOptions;
        public Control FocusedControl;
        SvgImage _svgOkFlag, _svgFailFlag, _svgSystemFlag;
        RepositoryItemButtonEdit _emptyEditor;
        private bool _rebindingData;

        public CommentManagerUI()
        {
            InitializeComponent();
            gridView.FocusedRowChanged += GridViewTable_FocusedRowChanged;
        }

        /// <summary>
        /// Reacts to a focus move in the comment grid: enables delete, syncs the selection to the
        /// documents and shows or hides that comment's checklist.
        /// </summary>
        private void GridViewTable_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Negative handles are group or special rows with no comment behind them.
            if (e.FocusedRowHandle < 0)
                return;

            // Focus changes caused by rebinding or by Comments_HighlightItemChange must not sync
            // back to the documents, or the two sides would keep re-triggering each other.
            if (_refreshingHighlights)
                return;

            // Translate the view handle to an index into _filteredDataSource, because grouping and
            // sorting make visible order differ from list order.
            int j = gridView.GetDataSourceRowIndex(e.FocusedRowHandle);
            if (e.FocusedRowHandle != e.PrevFocusedRowHandle)
            {
                // Held true while the checklist grid rebinds so that nested focus and draw events
                // are ignored.
                _refreshingHighlights = true;

                CommentItemDto elem = _filteredDataSource[j];
                barButtonDeleteItem.Enabled = true;
                SyncSelectionToDocuments(_comments.TaxPeriodId, elem);
                List<CommentItemDto.CheckListItemDef> checklist = elem.GetChecklist();
                // A checklist with one item or none hides the panel; only two or more items show
                // the checklist grid.
                if (checklist.Count > 1)
                {
                    _checkListDataSource = new BindingList<CommentItemDto.CheckListItemDef>(checklist);
                    gridControlChecklist.DataSource = _checkListDataSource;
                    gridControlChecklist.ForceInitialize();

                    // Only the Description, Validated and Notes columns stay visible after
                    // ForceInitialize has populated the columns.
                    foreach (GridColumn col in gridViewCheckList.Columns)
                    {
                        if (col.FieldName != "Description" && col.FieldName != "Validated" && col.FieldName != "Notes")
                            col.Visible = false;
                    }
                    layoutControlItemCheckList.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    // RestoreFromCustomization puts the header and grid back into the layout after
                    // HideItem took them out.
                    layoutControlHeadeChecks.RestoreFromCustomization();
                    layoutControlItemCheckList.RestoreFromCustomization();
                }
                else
                    HideCheckList();

                // Cleared here only on the changed-focus path; the flag is never left set by this
                // handler.
                _refreshingHighlights = false;
            }
        }

        private void HideCheckList()
        {
            try
            {
                gridControlChecklist.DataSource = null;
                layoutControl.HideItem(layoutControlItemCheckList);
                layoutControl.HideItem(layoutControlHeadeChecks);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the comment pack for a tax period and binds it, moving the event subscriptions
        /// from the previous pack to the new one.
        /// </summary>
        public void GetComments(int taxPeriodId)
        {
            // Index 3 is used for the system flag and index 2 is skipped; reordering
            // svgImageCollection changes which icons are drawn.
            _svgOkFlag = svgImageCollection[0];
            _svgFailFlag = svgImageCollection[1];
            _svgSystemFlag = svgImageCollection[3];
            this.gridControl.SuspendLayout();

            // On the first call there is no earlier pack, so there is nothing to unsubscribe.
            if (_comments != null)
            {
                // Unregister the event handler to avoid memory leaks or unwanted behavior
                _comments.HighlightItemChange -= Comments_HighlightItemChange;
                _comments.DataSourceRefreshed -= Comments_DataSourceRefreshed;
            }

            _comments = CommentsController.GetCommentPack(taxPeriodId, CalcOptions);
            _comments.HighlightItemChange += Comments_HighlightItemChange;
            _comments.DataSourceRefreshed += Comments_DataSourceRefreshed;

            // A null registration means no window filter, and the full commentItems list is bound
            // directly.
            GridRegistationDef grid = CommentsController.ActiveUiGridType[_comments.TaxPeriodId];
            
            // With no window the grid shares commentItems itself, so later Add or Remove on
            // _filteredDataSource also changes the pack's list.
            _filteredDataSource = (grid == null) ? _comments.commentItems : new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == grid.WindowName).ToList());           

            // Must follow the assignment of _filteredDataSource, since system comments are
            // appended to that list.
            this.AppendSystemComments();
            
            gridControl.DataSource = _filteredDataSource;
            gridControl.MainView = gridView;
            gridControl.Refresh();
            this.gridControl.ResumeLayout();
            // Runs after binding so the read-only state applies to the freshly bound view.
            this.SetUILockedStatus();            
        }

        public void SetUILockedStatus()
        {
            try
            {
                // CalcOptions must be a GeneralCalcOptions; any other type or null gives a
                // NullReferenceException here.
                if (!(this.CalcOptions as GeneralCalcOptions).Editable)
                {
                    gridView.OptionsBehavior.ReadOnly = true;
                    barButtonDeleteItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    return;
                }
                gridView.OptionsBehavior.ReadOnly = false;
                barButtonDeleteItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Records the active window so the next filter pass can tell workbook controls apart from
        /// calculation grids.
        /// </summary>
        public void SetFocusedWindow(Control control)
        {
            this.FocusedControl = control;
            this.RebindDataSource();
        }

        private void Comments_DataSourceRefreshed(object sender, EventArgs e)
        {
            this.RebindDataSource();
        }

        /// <summary>
        /// Rebuilds the list for the new highlight, then focuses the first row that matches it.
        /// </summary>
        private void Comments_HighlightItemChange(object sender, EventArgs e)
        {
                RefreshHighlights();

                // find and focus appropriate row
                try
                {
                    // Walks visible rows in view order so the focused row is the first match as
                    // shown on screen.
                    for (int i = 0; i < gridView.RowCount; i++)
                    {
                        int j = gridView.GetDataSourceRowIndex(i);
                        if (j >= 0)
                        {
                            // Workbook rows match on the highlighted sheet cell name; all others
                            // match when the highlighted address has a comment with the same ID
                            // attached.
                            if (_filteredDataSource[j].SourceType == "Workbook")
                            {
                                if (_comments.HighlightSheetCell == _filteredDataSource[j].ItemName)
                                {
                                    gridView.FocusedRowHandle = i;
                                    break;
                                }
                            }
                            else
                            {
                                if (_comments.HighlightItemAddress != null && _comments.HighlightItemAddress.AttachedComments.Any(x => x.ID == this._filteredDataSource[j].ID))
                                {
                                    gridView.FocusedRowHandle = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch { }
        }

        /// <summary>
        /// Guarded so a highlight change arriving during a rebind does not start a second rebind.
        /// </summary>
        private void RefreshHighlights()
        {
            if (_refreshingHighlights)
                return;

            _refreshingHighlights = true;
            BindDataWithFilters();
            _refreshingHighlights = false;
        }

        /// <summary>
        /// Draws the flag icon and the highlight colours; every branch that sets e.Handled draws
        /// the cell itself.
        /// </summary>
        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // No highlight refresh during rebind operations
            if (_refreshingHighlights)
                return;

            // The flag column has no FieldName, so its content comes entirely from this drawing.
            if (e.Column.Name == "colFlags")
            {
                // Don't do for headers
                if (e.RowHandle < 0)
                {
                    e.DefaultDraw();
                    e.Handled = true;
                    return;
                }

                CommentItemDto comment = this._filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
                if (comment == null)
                    return;

                List<CommentItemDto.CheckListItemDef> checklist = comment.GetChecklist();
                // Any unvalidated checklist item shows the fail icon; a fully validated or empty
                // checklist shows the OK icon, except system comments, which show their own icon.
                if (checklist.Count > 0)
                {
                    // Condense the composition of check list items into an icon type indicator

                    //clear cell
                    e.DisplayText = "";

                    e.Cache.DrawSvgImage(checklist.Any(x => !x.Validated) ? this._svgFailFlag : this._svgOkFlag, new Rectangle(e.Bounds.X, e.Bounds.Y, 24, 24), null);
                }
                else
                {
                    e.DisplayText = "";
                    e.Cache.DrawSvgImage(comment.CommentType == "System" ? this._svgSystemFlag : this._svgOkFlag, new Rectangle(e.Bounds.X, e.Bounds.Y, 24, 24), null);
                }
                e.Handled = true;
                return;
            }

            // Don't do for headers
            if (e.RowHandle < 0)
            {
                e.DefaultDraw();
                e.Handled = true;
                return;
            }

            // Get data       
            CommentItemDto row = this._filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
            if (row == null)
                return;

            // Bullet proof against no highlight defined
            if (_comments.HighlightItemAddress != null)
            {
                if (row.IsAddressEqual(_comments.HighlightItemAddress))
                {
                    // Highlighted rows get a darker blue when focused, so the focus stays visible
                    // inside the highlight.
                    e.Appearance.BackColor = e.RowHandle == gridView.FocusedRowHandle ? System.Drawing.Color.LightBlue : System.Drawing.Color.LightCyan;
                    e.DefaultDraw();
                    e.Handled = true;
                    return;
                }
                else if (e.Column == this.colComment)
                {
                    // A calculation state of "(all)" greys the details cell of rows outside the
                    // highlight.
                    if (row.CalculationState == "(all)")
                    {
                        e.Appearance.BackColor = System.Drawing.Color.LightGray;
                        e.DefaultDraw();
                        e.Handled = true;
                    }
                }

                if (e.Column == this.colItemName)
                {
                    if(e.CellValue.ToString() == "")
                    {
                        e.Appearance.BackColor = System.Drawing.Color.LightGray;
                    }
                }
            }
        }

        /// <summary>
        /// Colours the row indicator for comments attached to the highlighted address: coral while
        /// any checklist item is unvalidated, blue otherwise.
        /// </summary>
        private void gridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (e.RowHandle < 0)
            {
                e.DefaultDraw();
                e.Handled = true;
                return;
            }

            var comment = this._filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];
            if (_comments.HighlightItemAddress != null)
            {
                if (_comments.HighlightItemAddress.AttachedComments.Any(x => x.ID == comment.ID))
                {
                    e.Handled = true;

                    // Get checklist
                    List<CommentItemDto.CheckListItemDef> checklist = comment.GetChecklist();
                    if (checklist.Count > 0)
                    {
                        // If any check items are incomplete this should be flagged red
                        if (checklist.Any(x => !x.Validated))
                        {
                            e.Appearance.BackColor = System.Drawing.Color.LightCoral;
                            e.Appearance.FillRectangle(e.Cache, e.Bounds);
                            return;
                        }
                        else
                        {
                            e.Appearance.BackColor = System.Drawing.Color.LightBlue;
                            e.Appearance.FillRectangle(e.Cache, e.Bounds);
                            return;
                        }
                    }
                    else
                    {
                        // default back color highlight for applicable 
                        e.Appearance.BackColor = System.Drawing.Color.LightBlue;
                        e.Appearance.FillRectangle(e.Cache, e.Bounds);
                        return;
                    }
                }
                else
                {
                    // Rows not attached to the highlight are painted white rather than given the
                    // default indicator.
                    e.Handled = true;

                    // simply appear as normal (uneditable) indicator
                    e.Appearance.BackColor = System.Drawing.Color.White;
                    e.Appearance.FillRectangle(e.Cache, e.Bounds);
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift the indexes still to be visited.
        /// </summary>
        private void DumpSystemComments()
        {
            for (int i = this._filteredDataSource.Count-1; i >=0; i--)
                if (this._filteredDataSource[i].ID == -101)
                    this._filteredDataSource.RemoveAt(i);
        }

        /// <summary>
        /// Removes earlier appended rows first, so calling this repeatedly never duplicates system
        /// comments.
        /// </summary>
        private void AppendSystemComments()
        {
            // refresh system comments
            DumpSystemComments();
            if (this.barCheckShowSystemComments.Checked)
            {
                if(CommentsController.ActiveUiGrid.ContainsKey(_comments.TaxPeriodId))
                {
                    var grid = CommentsController.ActiveUiGrid[_comments.TaxPeriodId];
                    foreach (var comment in _comments.GetGridLinkDefByGrid(grid).SystemComments)
                        if(!this.barCheckFilterToCell.Checked)
                            this._filteredDataSource.Add(comment);
                        else if (comment.IsAddressEqual(_comments.HighlightItemAddress))
                            this._filteredDataSource.Add(comment);
                }
            }
        }
        
        /// <summary>
        /// Rebuilds _filteredDataSource from the active window, cell filter and system comment
        /// toggles; the _rebindingData flag makes reentrant calls return at once.
        /// </summary>
        private void BindDataWithFilters()
        {
            if (this._rebindingData)
                return;
            this._rebindingData = true;
            this.gridControl.SuspendLayout();
            // Detaching first keeps the grid from reading the list while it is being replaced.
            this.gridControl.DataSource = null;
            if (!barCheckShowSystemComments.Checked)
            {
                if (!barCheckFilterToCell.Checked)
                {
                    // Workbook controls filter by the literal "Workbook" calculation type, not by
                    // a registered grid.
                    if (this.FocusedControl is WorkbookControl)
                    {
                        this._filteredDataSource = new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == "Workbook").ToList());
                    }
                    else
                    {
                        GridRegistationDef grid = CommentsController.ActiveUiGridType[_comments.TaxPeriodId];
                        _filteredDataSource = (grid == null) ? _comments.commentItems : new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == grid.WindowName).ToList());
                    }
                }
                else
                {
                    if (this.FocusedControl is WorkbookControl)
                    {
                        this._filteredDataSource = new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == "Workbook" && x.ItemName == this._comments.HighlightSheetCell).ToList());
                    }
                    else
                    {
                        this._filteredDataSource = new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.IsAddressEqual(_comments.HighlightItemAddress)).ToList());
                    }
                }
            }
            else
            {
                this._filteredDataSource = new BindingList<CommentItemDto>();
                this.AppendSystemComments();
            }
            gridControl.DataSource = this._filteredDataSource;
            this.gridControl.ResumeLayout();
            this._rebindingData = false;
        }

        /// <summary>
        /// Sets _refreshingHighlights so draw, display-text and focus handlers skip work while the
        /// source is swapped.
        /// </summary>
        public void RebindDataSource()
        {
            _refreshingHighlights = true;            
            this.BindDataWithFilters();
            _refreshingHighlights = false;
        }

        /// <summary>
        /// Saves a checklist edit against the comment focused in the main grid, which must still be
        /// the one whose checklist is shown.
        /// </summary>
        private void gridViewCheckList_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            //save validations and updates to the database
            if (e.Column.FieldName == "Validated")
            {
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                // Copies the bound list so UpdateCheckList receives a plain List.
                var checklist = new List<CommentItemDto.CheckListItemDef>(_checkListDataSource);
                int rowNo = gridViewCheckList.GetDataSourceRowIndex(e.RowHandle);
                // Ticking stamps the current user and calls SetCommentValue; unticking clears the
                // stamp and calls UpdateCommentAnchorAddress instead.
                if ((bool)e.Value)
                {
                    checklist[rowNo].SetModifiedBy(Program.CurrentUser.ID);
                    CommentsController.SetCommentValue(r);
                }
                else
                {
                    checklist[rowNo].ClearModifiedBy();
                    CommentsController.UpdateCommentAnchorAddress(r);
                }
                r.UpdateCheckList(checklist);
                this.UseWaitCursor = true;
                CommentsController.SaveComment(r);
                this.gridView.RefreshRow(this.gridView.FocusedRowHandle);
                this.UseWaitCursor = false;
            }


            //save updates to calc comments
            if (e.Column.FieldName == "Notes")
            {
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                var checklist = new List<CommentItemDto.CheckListItemDef>(_checkListDataSource);
                r.UpdateCheckList(checklist);
                this.UseWaitCursor = true;
                CommentsController.SaveComment(r);
                this.UseWaitCursor = false;

            }
        }


        /// <summary>
        /// The Validated column sets or clears every checklist item at once and stamps the current
        /// user on each, in both directions.
        /// </summary>
        private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column == this.colValidate)
            {
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                var checklist = r.GetChecklist();
                if ((bool)e.Value)
                {
                    foreach (var rt in checklist)
                    {
                        rt.SetModifiedBy(Program.CurrentUser.ID);
                        rt.Validated = true;
                    }

                    r.UpdateCheckList(checklist);
                    CommentsController.SetCommentValue(r);
                }
                else
                {
                        foreach (var rt in checklist)
                        {
                            rt.SetModifiedBy(Program.CurrentUser.ID);
                            rt.Validated = false;
                        }

                    r.UpdateCheckList(checklist);
                    CommentsController.UpdateCommentAnchorAddress(r);
                    // Repainting runs only on the unticked path so the grids pick up the changed
                    // anchor.
                    CommentsController.LoadedLibraries[r.TaxPeriodID].RepaintGrids(r);
                }
                this.UseWaitCursor = true;

                CommentsController.SaveComment(r);

                this.gridView.RefreshRow(this.gridView.FocusedRowHandle);
                this.UseWaitCursor = false;

            }
        }

        private void gridView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Rows with no checklist get the button-less, non-typing editor instead of the checkbox.
        /// </summary>
        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                var caption = e.Column.Caption;
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];

                if (caption == "Validated" && r.GetChecklist().Count <= 0)
                    e.RepositoryItem = _emptyEditor;
            }
        }

        /// <summary>
        /// The empty editor must be in RepositoryItems before CustomRowCellEdit hands it out.
        /// </summary>
        private void CommentManagerUI_Load(object sender, EventArgs e)
        {
            //create a read only edit
            _emptyEditor = new RepositoryItemButtonEdit();
            _emptyEditor.Buttons.Clear();
            _emptyEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            gridControl.RepositoryItems.Add(_emptyEditor);

            this.rileUserLookup.DataSource = CommentsController.UserNameLookup;
        }//end form_load

        private void gridView_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
        {
        }

        private void barButtonEditSCLookup_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var scLookup = new RenveFen.Forms.Comments.EditSystemTemplateInfoLookup();
            scLookup.Show();
        }

        private void barCheckFilterToCell_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RebindDataSource();
        }

        private void barCheckShowSystemComments_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RebindDataSource();
        }

        /// <summary>
        /// Positive IDs are deleted in storage and then removed from memory; other workbook rows
        /// are only removed from memory, and only when their ID is -1.
        /// </summary>
        private void barButtonDeleteItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (gridView.FocusedRowHandle >= 0)
            {
                CommentItemDto comment = this._filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                if (comment.ID > 0)
                {
                    var dr = MessageBox.Show("Delete focused comment? This can not be undone. Are you sure?", "Delete Comment:", MessageBoxButtons.OKCancel);
                    if(dr == DialogResult.OK)
                    {
                        if (CommentsController.DeleteComment(comment.ID))
                        {
                            // Anchors are cleared and the row removed only after DeleteComment
                            // reports success.
                            CommentsController.ClearCommentAddressAnchors(comment);
                            this._comments.commentItems.Remove(comment);
                            this.RebindDataSource();
                            this._comments.RepaintGrids();
                        }
                    }
                }
                else if(comment.CalculationType == "Workbook")
                {
                    var dr = MessageBox.Show("Delete focused workbook comment? This can not be undone. Are you sure?", "Delete Comment:", MessageBoxButtons.OKCancel);
                    if(dr == DialogResult.OK && comment.ID == -1)
                        this._comments.commentItems.Remove(comment);
                }
            }
        }

        /// <summary>
        /// Item and section columns sort by Sequence rather than by text, keeping template order.
        /// </summary>
        private void gridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if(e.Column == this.colItemName || e.Column == this.colGroupName)
            {
                CommentItemDto comment1 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex1)) as CommentItemDto;
                CommentItemDto comment2 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex2)) as CommentItemDto;

                if (comment1 == null || comment2 == null)
                {
                    // A pair with a missing row is ordered as less, so such rows sort ahead.
                    e.Result = -1;
                }
                else
                {
                    e.Result = comment1.Sequence > comment2.Sequence ? 1 :
                       (comment1.Sequence == comment2.Sequence) ? 0 : -1;
                }

                e.Handled = true;
            }
        }

        private void repositoryItemCheckEdit1_EditValueChanged(object sender, EventArgs e)
        {
            // Posting at once makes the checkbox raise CellValueChanged without leaving the cell
            // first.
            gridView.PostEditor();
            gridView.UnselectRow(gridView.FocusedRowHandle);
        }

        /// <summary>
        /// Workbook rows show their ColumnName in the item column.
        /// </summary>
        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // No highlight refresh during rebind operations
            if (_refreshingHighlights)
                return;

            if (e.Column.Name == "colItemName")
            {
                if (e.ListSourceRowIndex >= 0)
                {
                    CommentItemDto row = this._filteredDataSource[e.ListSourceRowIndex];

                    if (row == null)
                    {
                        e.DisplayText = "";
                        return;
                    }

                    if (row.CalculationType == "Workbook")
                    {
                        e.DisplayText = row.ColumnName;
                    }
                }
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem1 = new DevExpress.XtraEditors.Controls.RadioGroupItem();
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem2 = new DevExpress.XtraEditors.Controls.RadioGroupItem();
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem3 = new DevExpress.XtraEditors.Controls.RadioGroupItem();
            this.AutoFilterList = new DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colCommentType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.colDateCreated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGroupName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnColumnGroupTxt = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHighlight = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCalcType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCalcState = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemRichTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemRichTextEdit();
            this.CondensedInfo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFlags = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colValidate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gridColumnTemplateSection = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnCreatedBy = new DevExpress.XtraGrid.Columns.GridColumn();
            this.rileUserLookup = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.gridColumnDateCreated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnValidatedBy = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnDateValidated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.adornerUI = new DevExpress.Utils.VisualEffects.AdornerUIManager(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barCheckFilterToCell = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckShowSystemComments = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonDeleteItem = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barToggleSwitchItem1 = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.barAutoFilterItems = new DevExpress.XtraBars.BarEditItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barToolbarsListItem1 = new DevExpress.XtraBars.BarToolbarsListItem();
            this.barButtonEditSCLookup = new DevExpress.XtraBars.BarButtonItem();
            this.svgImageCollection = new DevExpress.Utils.SvgImageCollection(this.components);
            this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.gridControlChecklist = new DevExpress.XtraGrid.GridControl();
            this.gridViewCheckList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCheckList = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlHeadeChecks = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.AutoFilterList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRichTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rileUserLookup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adornerUI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.svgImageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).BeginInit();
            this.layoutControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChecklist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCheckList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHeadeChecks)).BeginInit();
            this.SuspendLayout();
            // 
            // AutoFilterList
            // 
            radioGroupItem1.Description = "On Cell Selected";
            radioGroupItem1.Value = ((short)(1));
            radioGroupItem2.Description = "Filter to Active Window";
            radioGroupItem2.Value = ((short)(2));
            radioGroupItem3.Description = "Dont Filter";
            radioGroupItem3.Value = ((short)(0));
            this.AutoFilterList.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            radioGroupItem1,
            radioGroupItem2,
            radioGroupItem3});
            this.AutoFilterList.Name = "AutoFilterList";
            // 
            // gridControl
            // 
            this.gridControl.Location = new System.Drawing.Point(12, 12);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemRichTextEdit1,
            this.repositoryItemMemoEdit1,
            this.repositoryItemCheckEdit1,
            this.rileUserLookup});
            this.gridControl.Size = new System.Drawing.Size(1040, 484);
            this.gridControl.TabIndex = 0;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.gridView.Appearance.FocusedRow.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.gridView.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.gridView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gridView.Appearance.FocusedRow.Options.UseFont = true;
            this.gridView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gridView.Appearance.GroupRow.BackColor = System.Drawing.Color.LightSteelBlue;
            this.gridView.Appearance.GroupRow.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridView.Appearance.GroupRow.ForeColor = System.Drawing.Color.Black;
            this.gridView.Appearance.GroupRow.Options.UseBackColor = true;
            this.gridView.Appearance.GroupRow.Options.UseFont = true;
            this.gridView.Appearance.GroupRow.Options.UseForeColor = true;
            this.gridView.Appearance.HeaderPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.gridView.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridView.Appearance.HorzLine.Options.UseBackColor = true;
            this.gridView.Appearance.OddRow.BackColor = System.Drawing.Color.WhiteSmoke;
            this.gridView.Appearance.OddRow.Options.UseBackColor = true;
            this.gridView.Appearance.Row.Options.UseTextOptions = true;
            this.gridView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gridView.Appearance.VertLine.Options.UseBackColor = true;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCommentType,
            this.colDateCreated,
            this.colGroupName,
            this.gridColumnColumnGroupTxt,
            this.colColumnName,
            this.colItemName,
            this.colHighlight,
            this.colItemID,
            this.colCalcType,
            this.colCalcState,
            this.colComment,
            this.CondensedInfo,
            this.colFlags,
            this.colValidate,
            this.gridColumnTemplateSection,
            this.gridColumnCreatedBy,
            this.gridColumnDateCreated,
            this.gridColumnValidatedBy,
            this.gridColumnDateValidated,
            this.gridColumn1});
            this.gridView.CustomizationFormBounds = new System.Drawing.Rectangle(602, 614, 250, 280);
            this.gridView.GridControl = this.gridControl;
            this.gridView.GroupCount = 1;
            this.gridView.GroupFormat = "[#image]{1} {2}";
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AllowGroupExpandAnimation = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView.OptionsCustomization.AllowRowSizing = true;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsView.ColumnAutoWidth = false;
            this.gridView.OptionsView.EnableAppearanceOddRow = true;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.RowSeparatorHeight = 3;
            this.gridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colGroupName, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colCommentType, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colItemName, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colColumnName, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
            this.gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
            this.gridView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
            this.gridView.CustomRowCellEditForEditing += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEditForEditing);
            this.gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView_CellValueChanged);
            this.gridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView_CellValueChanging);
            this.gridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.gridView_CustomColumnSort);
            this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
            // 
            // colCommentType
            // 
            this.colCommentType.AppearanceCell.ForeColor = System.Drawing.Color.Black;
            this.colCommentType.AppearanceCell.Options.UseForeColor = true;
            this.colCommentType.AppearanceCell.Options.UseTextOptions = true;
            this.colCommentType.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colCommentType.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCommentType.AppearanceHeader.Options.UseTextOptions = true;
            this.colCommentType.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCommentType.Caption = "Info Type";
            this.colCommentType.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colCommentType.CustomizationCaption = "CommentType";
            this.colCommentType.FieldName = "CommentType";
            this.colCommentType.Name = "colCommentType";
            this.colCommentType.OptionsColumn.AllowFocus = false;
            this.colCommentType.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemMemoEdit1
            // 
            this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
            // 
            // colDateCreated
            // 
            this.colDateCreated.AppearanceCell.Options.UseTextOptions = true;
            this.colDateCreated.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colDateCreated.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colDateCreated.AppearanceHeader.Options.UseTextOptions = true;
            this.colDateCreated.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colDateCreated.Caption = "Created On";
            this.colDateCreated.FieldName = "DateCreated";
            this.colDateCreated.Name = "colDateCreated";
            // 
            // colGroupName
            // 
            this.colGroupName.Caption = "Section";
            this.colGroupName.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colGroupName.FieldName = "GroupName";
            this.colGroupName.Name = "colGroupName";
            this.colGroupName.OptionsColumn.ReadOnly = true;
            this.colGroupName.OptionsColumn.AllowEdit = false;
            this.colGroupName.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            this.colGroupName.Visible = true;
            this.colGroupName.VisibleIndex = 3;
            // 
            // gridColumnColumnGroupTxt
            // 
            this.gridColumnColumnGroupTxt.Caption = "Column Group";
            this.gridColumnColumnGroupTxt.FieldName = "ColumnGroupName";
            this.gridColumnColumnGroupTxt.Name = "gridColumnColumnGroupTxt";
            this.gridColumnColumnGroupTxt.Visible = true;
            this.gridColumnColumnGroupTxt.VisibleIndex = 4;
            // 
            // colColumnName
            // 
            this.colColumnName.AppearanceCell.Options.UseTextOptions = true;
            this.colColumnName.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colColumnName.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colColumnName.AppearanceHeader.Options.UseTextOptions = true;
            this.colColumnName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colColumnName.Caption = "Column Name";
            this.colColumnName.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colColumnName.FieldName = "ColumnName";
            this.colColumnName.Name = "colColumnName";
            this.colColumnName.OptionsColumn.ReadOnly = true;
            this.colColumnName.OptionsColumn.AllowEdit = false;
            this.colColumnName.Visible = true;
            this.colColumnName.VisibleIndex = 2;
            this.colColumnName.Width = 206;
            // 
            // colItemName
            // 
            this.colItemName.AppearanceCell.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.colItemName.AppearanceCell.Options.UseFont = true;
            this.colItemName.AppearanceCell.Options.UseTextOptions = true;
            this.colItemName.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colItemName.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colItemName.AppearanceHeader.Options.UseTextOptions = true;
            this.colItemName.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colItemName.Caption = "Item";
            this.colItemName.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colItemName.FieldName = "ItemName";
            this.colItemName.Name = "colItemName";
            this.colItemName.OptionsColumn.ReadOnly = true;
            this.colItemName.OptionsColumn.AllowEdit = false;
            this.colItemName.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            this.colItemName.Visible = true;
            this.colItemName.VisibleIndex = 1;
            this.colItemName.Width = 94;
            // 
            // colHighlight
            // 
            this.colHighlight.Caption = "colHighlight";
            this.colHighlight.FieldName = "colHighlight";
            this.colHighlight.Name = "colHighlight";
            // 
            // colItemID
            // 
            this.colItemID.Caption = "ID";
            this.colItemID.FieldName = "ItemID";
            this.colItemID.Name = "colItemID";
            // 
            // colCalcType
            // 
            this.colCalcType.AppearanceCell.Options.UseTextOptions = true;
            this.colCalcType.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colCalcType.Caption = "Template";
            this.colCalcType.ColumnEdit = this.repositoryItemMemoEdit1;
            this.colCalcType.FieldName = "CalculationType";
            this.colCalcType.Name = "colCalcType";
            this.colCalcType.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            this.colCalcType.OptionsColumn.ReadOnly = true;
            this.colCalcType.OptionsColumn.AllowEdit = false;
            this.colCalcType.Width = 121;
            // 
            // colCalcState
            // 
            this.colCalcState.AppearanceCell.Options.UseTextOptions = true;
            this.colCalcState.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colCalcState.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.colCalcState.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCalcState.AppearanceHeader.Options.UseTextOptions = true;
            this.colCalcState.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colCalcState.Caption = "Calculation State";
            this.colCalcState.FieldName = "CalculationState";
            this.colCalcState.Name = "colCalcState";
            this.colCalcState.Width = 170;
            // 
            // colComment
            // 
            this.colComment.AppearanceCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.colComment.AppearanceCell.Options.UseBackColor = true;
            this.colComment.AppearanceCell.Options.UseTextOptions = true;
            this.colComment.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colComment.AppearanceHeader.Options.UseTextOptions = true;
            this.colComment.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colComment.Caption = "Details";
            this.colComment.ColumnEdit = this.repositoryItemRichTextEdit1;
            this.colComment.FieldName = "Comment";
            this.colComment.Name = "colComment";
            this.colComment.Visible = true;
            this.colComment.VisibleIndex = 3;
            this.colComment.Width = 278;
            // 
            // repositoryItemRichTextEdit1
            // 
            this.repositoryItemRichTextEdit1.Appearance.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.repositoryItemRichTextEdit1.Appearance.Options.UseFont = true;
            this.repositoryItemRichTextEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemRichTextEdit1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.repositoryItemRichTextEdit1.CustomHeight = 30;
            this.repositoryItemRichTextEdit1.Name = "repositoryItemRichTextEdit1";
            this.repositoryItemRichTextEdit1.ShowCaretInReadOnly = false;
            // 
            // CondensedInfo
            // 
            this.CondensedInfo.AppearanceCell.Options.UseTextOptions = true;
            this.CondensedInfo.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.CondensedInfo.AppearanceHeader.Options.UseTextOptions = true;
            this.CondensedInfo.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.CondensedInfo.Caption = "Info";
            this.CondensedInfo.ColumnEdit = this.repositoryItemRichTextEdit1;
            this.CondensedInfo.FieldName = "CondensedInfo";
            this.CondensedInfo.Name = "CondensedInfo";
            this.CondensedInfo.OptionsColumn.ReadOnly = true;
            this.CondensedInfo.OptionsColumn.AllowEdit = false;
            this.CondensedInfo.Visible = true;
            this.CondensedInfo.VisibleIndex = 5;
            this.CondensedInfo.Width = 124;
            // 
            // colFlags
            // 
            this.colFlags.Caption = "Flags";
            this.colFlags.Name = "colFlags";
            this.colFlags.OptionsColumn.AllowEdit = false;
            this.colFlags.OptionsColumn.ReadOnly = true;
            this.colFlags.Visible = true;
            this.colFlags.VisibleIndex = 0;
            this.colFlags.Width = 32;
            // 
            // colValidate
            // 
            this.colValidate.Caption = "Validated";
            this.colValidate.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colValidate.FieldName = "CheckListValidated";
            this.colValidate.Name = "colValidate";
            this.colValidate.Visible = true;
            this.colValidate.VisibleIndex = 6;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.EditValueChanged += new System.EventHandler(this.repositoryItemCheckEdit1_EditValueChanged);
            // 
            // gridColumnTemplateSection
            // 
            this.gridColumnTemplateSection.Caption = "Template Domain";
            this.gridColumnTemplateSection.FieldName = "Section";
            this.gridColumnTemplateSection.Name = "gridColumnTemplateSection";
            this.gridColumnTemplateSection.OptionsColumn.AllowEdit = false;
            this.gridColumnTemplateSection.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnCreatedBy
            // 
            this.gridColumnCreatedBy.Caption = "Created By";
            this.gridColumnCreatedBy.ColumnEdit = this.rileUserLookup;
            this.gridColumnCreatedBy.FieldName = "CreatedByUserID";
            this.gridColumnCreatedBy.Name = "gridColumnCreatedBy";
            this.gridColumnCreatedBy.OptionsColumn.AllowEdit = false;
            this.gridColumnCreatedBy.OptionsColumn.ReadOnly = true;
            // 
            // rileUserLookup
            // 
            this.rileUserLookup.AutoHeight = false;
            this.rileUserLookup.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.rileUserLookup.Name = "rileUserLookup";
            // 
            // gridColumnDateCreated
            // 
            this.gridColumnDateCreated.Caption = "Date Created";
            this.gridColumnDateCreated.FieldName = "DateCreated";
            this.gridColumnDateCreated.Name = "gridColumnDateCreated";
            this.gridColumnDateCreated.OptionsColumn.AllowEdit = false;
            this.gridColumnDateCreated.OptionsColumn.ReadOnly = true;
            // 
            // gridColumnValidatedBy
            // 
            this.gridColumnValidatedBy.Caption = "Validated By";
            this.gridColumnValidatedBy.ColumnEdit = this.rileUserLookup;
            this.gridColumnValidatedBy.FieldName = "ModifiedByUser";
            this.gridColumnValidatedBy.Name = "gridColumnValidatedBy";
            this.gridColumnValidatedBy.OptionsColumn.AllowEdit = false;
            this.gridColumnValidatedBy.OptionsColumn.ReadOnly = true;
            this.gridColumnValidatedBy.Visible = true;
            this.gridColumnValidatedBy.VisibleIndex = 7;
            // 
            // gridColumnDateValidated
            // 
            this.gridColumnDateValidated.Caption = "Date Validated";
            this.gridColumnDateValidated.FieldName = "DateModified";
            this.gridColumnDateValidated.Name = "gridColumnDateValidated";
            this.gridColumnDateValidated.OptionsColumn.AllowEdit = false;
            this.gridColumnDateValidated.OptionsColumn.ReadOnly = true;
            this.gridColumnDateValidated.Visible = true;
            this.gridColumnDateValidated.VisibleIndex = 8;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Template Sequence";
            this.gridColumn1.FieldName = "Sequence";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowEdit = false;
            this.gridColumn1.OptionsColumn.ReadOnly = true;
            // 
            // adornerUI
            // 
            this.adornerUI.Owner = this;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barToggleSwitchItem1,
            this.barAutoFilterItems,
            this.barStaticItem1,
            this.barToolbarsListItem1,
            this.barButtonEditSCLookup,
            this.barCheckFilterToCell,
            this.barCheckShowSystemComments,
            this.barButtonDeleteItem});
            this.barManager1.MaxItemId = 9;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckFilterToCell),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckShowSystemComments),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonDeleteItem, true)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.Text = "Tools";
            // 
            // barCheckFilterToCell
            // 
            this.barCheckFilterToCell.Caption = "Auto Filter To Selected Cell";
            this.barCheckFilterToCell.CheckBoxVisibility = DevExpress.XtraBars.CheckBoxVisibility.BeforeText;
            this.barCheckFilterToCell.Id = 6;
            this.barCheckFilterToCell.Name = "barCheckFilterToCell";
            this.barCheckFilterToCell.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckFilterToCell_CheckedChanged);
            // 
            // barCheckShowSystemComments
            // 
            this.barCheckShowSystemComments.Caption = "System Comments";
            this.barCheckShowSystemComments.CheckBoxVisibility = DevExpress.XtraBars.CheckBoxVisibility.BeforeText;
            this.barCheckShowSystemComments.Id = 7;
            this.barCheckShowSystemComments.Name = "barCheckShowSystemComments";
            this.barCheckShowSystemComments.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckShowSystemComments_CheckedChanged);
            // 
            // barButtonDeleteItem
            // 
            this.barButtonDeleteItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barButtonDeleteItem.Caption = "Delete Selected";
            this.barButtonDeleteItem.ContentHorizontalAlignment = DevExpress.XtraBars.BarItemContentAlignment.Stretch;
            this.barButtonDeleteItem.Enabled = false;
            this.barButtonDeleteItem.Id = 8;
            this.barButtonDeleteItem.ImageOptions.Image = global::RenveFen.Properties.Resources.delete;
            this.barButtonDeleteItem.Name = "barButtonDeleteItem";
            this.barButtonDeleteItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonDeleteItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonDeleteItem_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1064, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 733);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1064, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 733);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1064, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 733);
            // 
            // barToggleSwitchItem1
            // 
            this.barToggleSwitchItem1.Caption = "Filter To Selected Item";
            this.barToggleSwitchItem1.Id = 0;
            this.barToggleSwitchItem1.Name = "barToggleSwitchItem1";
            // 
            // barAutoFilterItems
            // 
            this.barAutoFilterItems.Caption = "Auto Filters:";
            this.barAutoFilterItems.CaptionAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.barAutoFilterItems.CaptionToEditorIndent = 0;
            this.barAutoFilterItems.Edit = this.AutoFilterList;
            this.barAutoFilterItems.EditWidth = 300;
            this.barAutoFilterItems.Hint = "Set Auto Filter Options";
            this.barAutoFilterItems.Id = 1;
            this.barAutoFilterItems.Name = "barAutoFilterItems";
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Caption = "Auto Filter Settings:";
            this.barStaticItem1.Id = 2;
            this.barStaticItem1.Name = "barStaticItem1";
            // 
            // barToolbarsListItem1
            // 
            this.barToolbarsListItem1.Caption = "Auto Filter Settings";
            this.barToolbarsListItem1.Id = 3;
            this.barToolbarsListItem1.Name = "barToolbarsListItem1";
            // 
            // barButtonEditSCLookup
            // 
            this.barButtonEditSCLookup.Caption = "System comment text lookup";
            this.barButtonEditSCLookup.Id = 5;
            this.barButtonEditSCLookup.Name = "barButtonEditSCLookup";
            this.barButtonEditSCLookup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonEditSCLookup_ItemClick);
            // 
            // svgImageCollection
            // 
            this.svgImageCollection.Add("imgOK", "image://svgimages/icon builder/actions_checkcircled.svg");
            this.svgImageCollection.Add("bo_attention", "image://svgimages/business objects/bo_attention.svg");
            this.svgImageCollection.Add("datavalidation", "image://svgimages/spreadsheet/datavalidation.svg");
            this.svgImageCollection.Add("properties", "image://svgimages/setup/properties.svg");
            // 
            // layoutControl
            // 
            this.layoutControl.Controls.Add(this.labelControl1);
            this.layoutControl.Controls.Add(this.gridControlChecklist);
            this.layoutControl.Controls.Add(this.gridControl);
            this.layoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl.Location = new System.Drawing.Point(0, 0);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.Root = this.Root;
            this.layoutControl.Size = new System.Drawing.Size(1064, 733);
            this.layoutControl.TabIndex = 5;
            this.layoutControl.Text = "layoutControl1";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 500);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(95, 13);
            this.labelControl1.StyleController = this.layoutControl;
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "Things to validate:";
            // 
            // gridControlChecklist
            // 
            this.gridControlChecklist.Location = new System.Drawing.Point(12, 517);
            this.gridControlChecklist.MainView = this.gridViewCheckList;
            this.gridControlChecklist.MenuManager = this.barManager1;
            this.gridControlChecklist.MinimumSize = new System.Drawing.Size(785, 180);
            this.gridControlChecklist.Name = "gridControlChecklist";
            this.gridControlChecklist.Size = new System.Drawing.Size(1040, 204);
            this.gridControlChecklist.TabIndex = 4;
            this.gridControlChecklist.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewCheckList});
            // 
            // gridViewCheckList
            // 
            this.gridViewCheckList.GridControl = this.gridControlChecklist;
            this.gridViewCheckList.Name = "gridViewCheckList";
            this.gridViewCheckList.OptionsView.ShowGroupPanel = false;
            this.gridViewCheckList.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewCheckList_CellValueChanged);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItemCheckList,
            this.layoutControlHeadeChecks});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(1064, 733);
            this.Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.gridControl;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(1044, 488);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItemCheckList
            // 
            this.layoutControlItemCheckList.Control = this.gridControlChecklist;
            this.layoutControlItemCheckList.Location = new System.Drawing.Point(0, 505);
            this.layoutControlItemCheckList.Name = "layoutControlItemCheckList";
            this.layoutControlItemCheckList.Size = new System.Drawing.Size(1044, 208);
            this.layoutControlItemCheckList.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemCheckList.TextVisible = false;
            this.layoutControlItemCheckList.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // layoutControlHeadeChecks
            // 
            this.layoutControlHeadeChecks.Control = this.labelControl1;
            this.layoutControlHeadeChecks.Location = new System.Drawing.Point(0, 488);
            this.layoutControlHeadeChecks.Name = "layoutControlHeadeChecks";
            this.layoutControlHeadeChecks.Size = new System.Drawing.Size(1044, 17);
            this.layoutControlHeadeChecks.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlHeadeChecks.TextVisible = false;
            this.layoutControlHeadeChecks.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // CommentManagerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "CommentManagerUI";
            this.Size = new System.Drawing.Size(1064, 733);
            this.Load += new System.EventHandler(this.CommentManagerUI_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AutoFilterList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRichTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rileUserLookup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adornerUI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.svgImageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).EndInit();
            this.layoutControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChecklist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewCheckList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHeadeChecks)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.Utils.VisualEffects.AdornerUIManager adornerUI;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarEditItem barAutoFilterItems;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarToggleSwitchItem barToggleSwitchItem1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn colCommentType;
        private DevExpress.XtraGrid.Columns.GridColumn colDateCreated;
        private DevExpress.XtraGrid.Columns.GridColumn colHighlight;
        private DevExpress.XtraGrid.Columns.GridColumn colItemID;
        private DevExpress.XtraGrid.Columns.GridColumn colCalcType;
        private DevExpress.XtraGrid.Columns.GridColumn colCalcState;
        private DevExpress.XtraGrid.Columns.GridColumn colComment;
        private DevExpress.XtraEditors.Repository.RepositoryItemRichTextEdit repositoryItemRichTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colGroupName;
        private DevExpress.XtraGrid.Columns.GridColumn colColumnName;
        private DevExpress.XtraGrid.Columns.GridColumn colItemName;
        private DevExpress.Utils.SvgImageCollection svgImageCollection;
        private DevExpress.XtraGrid.Columns.GridColumn CondensedInfo;
        private DevExpress.XtraGrid.Columns.GridColumn colFlags;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit1;
        private DevExpress.XtraLayout.LayoutControl layoutControl;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraGrid.GridControl gridControlChecklist;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewCheckList;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCheckList;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlHeadeChecks;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarToolbarsListItem barToolbarsListItem1;
        private DevExpress.XtraGrid.Columns.GridColumn colValidate;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraBars.BarButtonItem barButtonEditSCLookup;
        private DevExpress.XtraBars.BarCheckItem barCheckFilterToCell;
        private DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup AutoFilterList;
        private DevExpress.XtraBars.BarCheckItem barCheckShowSystemComments;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTemplateSection;
        private DevExpress.XtraBars.BarButtonItem barButtonDeleteItem;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCreatedBy;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDateCreated;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnValidatedBy;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDateValidated;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit rileUserLookup;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnColumnGroupTxt;
    }
}
