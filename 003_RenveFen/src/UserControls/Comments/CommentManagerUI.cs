/*
 * Shows the comments of one tax period in a DevExpress grid, with a checklist grid for the focused
 * comment, and saves checklist edits through CommentsController. GetComments loads the comment
 * pack, subscribes to its highlight and refresh events and binds a filtered list. Later rebinding
 * goes through BindDataWithFilters, driven by the toolbar check items and the focused window. The
 * shared _refreshingHighlights flag stops focus changes made during rebinding or highlight
 * searches from syncing back to the documents. The same flag also suppresses custom cell drawing
 * and display text while it is set. Cell and row indicator colours depend on the pack's current
 * highlight address and on each comment's checklist state.
 */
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
        /// <summary>
        /// Comment pack for the loaded tax period; replaced on every GetComments call, which moves
        /// the event subscriptions to the new pack.
        /// </summary>
        PeriodPoolDefinition _comments;
        /// <summary>
        /// List the grid is bound to; every row handle is turned into an index into it through
        /// GetDataSourceRowIndex. When no grid type is registered it is the pack's own commentItems
        /// list, so system comments appended to it go into that list too.
        /// </summary>
        private BindingList<CommentItemDto> _filteredDataSource;
        /// <summary>
        /// Copy of the focused comment's checklist shown in the checklist grid; its edited rows are
        /// read back when saving.
        /// </summary>
        private BindingList<CommentItemDto.CheckListItemDef> _checkListDataSource;
        /// <summary>
        /// Re-entrancy guard: while true, focus changes do not sync to documents, highlight
        /// refreshes are skipped and custom drawing and display text fall back to defaults.
        /// </summary>
        private bool _refreshingHighlights = false;
        public object CalcOptions;
        public Control FocusedControl;
        /// <summary>
        /// Flag icons taken from svgImageCollection in GetComments and drawn in the flags column.
        /// </summary>
        SvgImage _svgOkFlag, _svgFailFlag, _svgSystemFlag;
        /// <summary>
        /// Editor with no buttons and text editing disabled, created on load; it replaces the
        /// Validated cell editor for comments without checklist items.
        /// </summary>
        RepositoryItemButtonEdit _emptyEditor;
        /// <summary>
        /// Guard so a rebind started from inside another rebind returns at once.
        /// </summary>
        private bool _rebindingData;

        public CommentManagerUI()
        {
            InitializeComponent();
            // Subscribed here rather than in the designer, so focus handling is active from
            // construction on.
            gridView.FocusedRowChanged += GridViewTable_FocusedRowChanged;
        }

        private void GridViewTable_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Negative handles are not data rows and have no index in _filteredDataSource.
            if (e.FocusedRowHandle < 0)
                return;

            // Focus moves made while rebinding or searching for the highlighted row must not be
            // sent back to the documents.
            if (_refreshingHighlights)
                return;

            int j = gridView.GetDataSourceRowIndex(e.FocusedRowHandle);
            if (e.FocusedRowHandle != e.PrevFocusedRowHandle)
            {
                // Set before syncing so any rebind or focus change this sync triggers is not
                // handled again here.
                _refreshingHighlights = true;

                CommentItemDto elem = _filteredDataSource[j];
                barButtonDeleteItem.Enabled = true;
                SyncSelectionToDocuments(_comments.TaxPeriodId, elem);
                List<CommentItemDto.CheckListItemDef> checklist = elem.GetChecklist();
                // The checklist panel appears only for more than one item; a comment with exactly
                // one item still gets a fail or ok flag icon but shows no checklist grid.
                if (checklist.Count > 1)
                {
                    _checkListDataSource = new BindingList<CommentItemDto.CheckListItemDef>(checklist);
                    gridControlChecklist.DataSource = _checkListDataSource;
                    gridControlChecklist.ForceInitialize();

                    // ForceInitialize has created the columns from the item type, so all but
                    // Description, Validated and Notes are hidden here.
                    foreach (GridColumn col in gridViewCheckList.Columns)
                    {
                        if (col.FieldName != "Description" && col.FieldName != "Validated" && col.FieldName != "Notes")
                            col.Visible = false;
                    }
                    // Both layout items are hidden by HideCheckList, so both are brought back when
                    // a list is shown again.
                    layoutControlItemCheckList.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    layoutControlHeadeChecks.RestoreFromCustomization();
                    layoutControlItemCheckList.RestoreFromCustomization();
                }
                else
                    HideCheckList();

                _refreshingHighlights = false;
            }
        }

        private void HideCheckList()
        {
            try
            {
                // Unbinding first keeps the checklist grid from holding the previous comment's
                // items while hidden.
                gridControlChecklist.DataSource = null;
                layoutControl.HideItem(layoutControlItemCheckList);
                layoutControl.HideItem(layoutControlHeadeChecks);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GetComments(int taxPeriodId)
        {
            // Index 2 of the collection is not used; the system flag is taken from index 3.
            _svgOkFlag = svgImageCollection[0];
            _svgFailFlag = svgImageCollection[1];
            _svgSystemFlag = svgImageCollection[3];
            this.gridControl.SuspendLayout();

            // Handlers must come off the old pack before the field is replaced, otherwise it would
            // still call into this control.
            if (_comments != null)
            {
                // Unregister the event handler to avoid memory leaks or unwanted behavior
                _comments.HighlightItemChange -= Comments_HighlightItemChange;
                _comments.DataSourceRefreshed -= Comments_DataSourceRefreshed;
            }

            _comments = CommentsController.GetCommentPack(taxPeriodId, CalcOptions);
            _comments.HighlightItemChange += Comments_HighlightItemChange;
            _comments.DataSourceRefreshed += Comments_DataSourceRefreshed;

            // A null registration means no grid-type filter, so all comments of the pack are bound
            // directly.
            GridRegistationDef grid = CommentsController.ActiveUiGridType[_comments.TaxPeriodId];
            
            _filteredDataSource = (grid == null) ? _comments.commentItems : new BindingList<CommentItemDto>(_comments.commentItems.Where(x => x.CalculationType == grid.WindowName).ToList());           

            // Runs before binding so system comments are removed and, if the toolbar option is
            // checked, added again for the active grid.
            this.AppendSystemComments();
            
            gridControl.DataSource = _filteredDataSource;
            gridControl.MainView = gridView;
            gridControl.Refresh();
            this.gridControl.ResumeLayout();
            // Editable state is applied after each load because CalcOptions can differ between
            // calls.
            this.SetUILockedStatus();            
        }

        public void SetUILockedStatus()
        {
            try
            {
                // Not editable: the grid becomes read-only and the delete button is hidden;
                // otherwise both are restored, so calling it again after a change in CalcOptions
                // switches the UI back.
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
        /// The focused control decides in BindDataWithFilters whether Workbook comments or grid
        /// comments are listed, so the data is rebound at once.
        /// </summary>
        public void SetFocusedWindow(Control control)
        {
            this.FocusedControl = control;
            this.RebindDataSource();
        }

        /// <summary>
        /// Raised by the pack when its data changes; the bound list is rebuilt without syncing
        /// focus back.
        /// </summary>
        private void Comments_DataSourceRefreshed(object sender, EventArgs e)
        {
            this.RebindDataSource();
        }

        /// <summary>
        /// Rebinds the filtered list for the new highlight, then focuses the first row that belongs
        /// to it.
        /// </summary>
        private void Comments_HighlightItemChange(object sender, EventArgs e)
        {
                RefreshHighlights();

                // Focus moves made here must not sync back to the documents.
                bool wasRefreshing = _refreshingHighlights;
                _refreshingHighlights = true;

                // find and focus appropriate row
                try
                {
                    for (int i = 0; i < gridView.RowCount; i++)
                    {
                        int j = gridView.GetDataSourceRowIndex(i);
                        if (j >= 0)
                        {
                            // Workbook comments match the highlight by sheet cell name; all other
                            // comments match when their ID is among the comments attached to the
                            // highlighted address.
                            if (_filteredDataSource[j].SourceType == "Workbook")
                            {
                                if (_comments.HighlightSheetCell == _filteredDataSource[j].ItemName)
                                {
                                    // Only the first matching row in view order is focused.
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
                // Any exception in the search ends it, and focus stays on whatever row was last
                // set.
                _refreshingHighlights = wasRefreshing;
        }

        /// <summary>
        /// Skips the rebind if one is already running under the flag; otherwise rebinds with the
        /// flag set so focus events from the new data source are ignored.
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
        /// Draws the flags column as an icon and colours rows belonging to the highlighted address.
        /// </summary>
        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // No highlight refresh during rebind operations
            if (_refreshingHighlights)
                return;

            // The flags column ignores the highlight and only reflects checklist state or comment
            // type.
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
                if (checklist.Count > 0)
                {
                    // Condense the composition of check list items into an icon type indicator

                    //clear cell
                    e.DisplayText = "";

                    // Any unvalidated item gives the fail flag, otherwise the ok flag; for example
                    // two items with one unchecked draw the fail flag. The icon is always 24 by 24
                    // at the cell's top-left corner.
                    e.Cache.DrawSvgImage(checklist.Any(x => !x.Validated) ? this._svgFailFlag : this._svgOkFlag, new Rectangle(e.Bounds.X, e.Bounds.Y, 24, 24), null);
                }
                else
                {
                    e.DisplayText = "";
                    // Comments without a checklist show the system flag when their type is System,
                    // otherwise the ok flag.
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
                    // Rows at the highlighted address are tinted across every column, darker for
                    // the focused row.
                    e.Appearance.BackColor = e.RowHandle == gridView.FocusedRowHandle ? System.Drawing.Color.LightBlue : System.Drawing.Color.LightCyan;
                    e.DefaultDraw();
                    e.Handled = true;
                    return;
                }
                else if (e.Column == this.colComment)
                {
                    // The comment cell of a row whose state is (all) is shaded grey, but only when
                    // the row is not at the highlighted address.
                    if (row.CalculationState == "(all)")
                    {
                        e.Appearance.BackColor = System.Drawing.Color.LightGray;
                        e.DefaultDraw();
                        e.Handled = true;
                    }
                }

                if (e.Column == this.colItemName)
                {
                    // Only the appearance is changed and the event is not handled, so the grid
                    // still draws the empty item name cell itself with the grey background.
                    if(e.CellValue.ToString() == "")
                    {
                        e.Appearance.BackColor = System.Drawing.Color.LightGray;
                    }
                }
            }
        }

        /// <summary>
        /// Colours the row indicator of comments attached to the highlighted address: light coral
        /// when a checklist item is unvalidated, light blue otherwise; other rows get white. With
        /// no highlight address, the default indicator is drawn.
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
                    // Marked handled before filling so the grid does not draw its own indicator
                    // over the colour.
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
                    e.Handled = true;

                    // simply appear as normal (uneditable) indicator
                    e.Appearance.BackColor = System.Drawing.Color.White;
                    e.Appearance.FillRectangle(e.Cache, e.Bounds);
                }
            }
        }

        /// <summary>
        /// Removes every row with ID -101, the ID that marks system comments here. It walks
        /// backwards so removing an item does not shift the indexes still to be checked.
        /// </summary>
        private void DumpSystemComments()
        {
            for (int i = this._filteredDataSource.Count-1; i >=0; i--)
                if (this._filteredDataSource[i].ID == -101)
                    this._filteredDataSource.RemoveAt(i);
        }

        /// <summary>
        /// Adds the system comments of the active grid, or, with the filter-to-cell option on, only
        /// those at the highlighted address. This runs after the old ones are removed, so calling
        /// it twice adds no duplicates.
        /// </summary>
        private void AppendSystemComments()
        {
            // refresh system comments
            DumpSystemComments();
            if (this.barCheckShowSystemComments.Checked)
            {
                // The lookup uses ActiveUiGrid, not ActiveUiGridType used elsewhere; with no entry
                // for this tax period no system comments are added.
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
        /// Rebuilds _filteredDataSource from the pack according to the toolbar options and the
        /// focused control, then rebinds the grid.
        /// </summary>
        private void BindDataWithFilters()
        {
            if (this._rebindingData)
                return;
            this._rebindingData = true;
            this.gridControl.SuspendLayout();
            // Unbinding before the list is replaced keeps the grid from reading the old list while
            // it changes.
            this.gridControl.DataSource = null;
            // Four cases without system comments: no cell filter on a workbook gives all Workbook
            // comments, no cell filter elsewhere gives the registered grid's comments, and with
            // the cell filter on, the highlighted sheet cell or address narrows either of them.
            if (!barCheckShowSystemComments.Checked)
            {
                if (!barCheckFilterToCell.Checked)
                {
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
                // With system comments shown, the list starts empty, so only system comments are
                // listed and user comments are hidden.
                this._filteredDataSource = new BindingList<CommentItemDto>();
                this.AppendSystemComments();
            }
            gridControl.DataSource = this._filteredDataSource;
            this.gridControl.ResumeLayout();
            // Not reset on an exception, so a failing rebind leaves later rebinds disabled.
            this._rebindingData = false;
        }

        /// <summary>
        /// Public entry for rebinding; the flag suppresses focus sync and custom drawing while the
        /// data source is swapped.
        /// </summary>
        public void RebindDataSource()
        {
            _refreshingHighlights = true;            
            this.BindDataWithFilters();
            _refreshingHighlights = false;
        }

        private void gridViewCheckList_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            //save validations and updates to the database
            if (e.Column.FieldName == "Validated")
            {
                // The checklist belongs to the comment focused in the main grid, so that row is
                // the one saved.
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                // Copied from the bound list so the edited values, including the one just changed,
                // are written back with UpdateCheckList.
                var checklist = new List<CommentItemDto.CheckListItemDef>(_checkListDataSource);
                int rowNo = gridViewCheckList.GetDataSourceRowIndex(e.RowHandle);
                // Checking an item records the current user and sets the comment value; unchecking
                // clears the user and updates the comment anchor address instead.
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
                // Refreshing the main row redraws its flag icon and indicator for the new
                // checklist state.
                this.gridView.RefreshRow(this.gridView.FocusedRowHandle);
                this.UseWaitCursor = false;
            }


            //save updates to calc comments
            if (e.Column.FieldName == "Notes")
            {
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                var checklist = new List<CommentItemDto.CheckListItemDef>(_checkListDataSource);
                // Notes edits save the whole checklist as it stands without changing who modified
                // the items.
                r.UpdateCheckList(checklist);
                this.UseWaitCursor = true;
                CommentsController.SaveComment(r);
                this.UseWaitCursor = false;

            }
        }


        private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // The main grid's Validate column sets every checklist item to the new value at once
            // and records the current user on each item, also when unchecking.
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
                    // Only the unchecking path repaints the grids of the tax period's library
                    // after the anchor address is updated.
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

        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                var caption = e.Column.Caption;
                CommentItemDto r = _filteredDataSource[gridView.GetDataSourceRowIndex(e.RowHandle)];

                // Comments without checklist items get the buttonless editor so their Validated
                // cell cannot be toggled.
                if (caption == "Validated" && r.GetChecklist().Count <= 0)
                    e.RepositoryItem = _emptyEditor;
            }
        }

        private void CommentManagerUI_Load(object sender, EventArgs e)
        {
            //create a read only edit
            _emptyEditor = new RepositoryItemButtonEdit();
            // Removing the default button and disabling text editing makes the cell show a value
            // that cannot be edited.
            _emptyEditor.Buttons.Clear();
            _emptyEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // Editors must be registered with the grid control before CustomRowCellEdit can assign
            // them to cells.
            gridControl.RepositoryItems.Add(_emptyEditor);

            this.rileUserLookup.DataSource = CommentsController.UserNameLookup;
        }//end form_load

        private void gridView_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
        {
        }

        /// <summary>
        /// Opens the template lookup form as a modeless window; each click creates a new one.
        /// </summary>
        private void barButtonEditSCLookup_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var scLookup = new RenveFen.Forms.Comments.EditSystemTemplateInfoLookup();
            scLookup.Show();
        }

        /// <summary>
        /// Both toolbar check items change the filters read by BindDataWithFilters, so each just
        /// rebinds.
        /// </summary>
        private void barCheckFilterToCell_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RebindDataSource();
        }

        private void barCheckShowSystemComments_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RebindDataSource();
        }

        private void barButtonDeleteItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (gridView.FocusedRowHandle >= 0)
            {
                CommentItemDto comment = this._filteredDataSource[gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)];
                // Positive IDs are stored comments: after confirmation they are deleted through
                // the controller and removed from the pack only if that succeeds.
                if (comment.ID > 0)
                {
                    var dr = MessageBox.Show("Delete focused comment? This can not be undone. Are you sure?", "Delete Comment:", MessageBoxButtons.OKCancel);
                    if(dr == DialogResult.OK)
                    {
                        if (CommentsController.DeleteComment(comment.ID))
                        {
                            // Address anchors are cleared and grids repainted so the documents no
                            // longer mark the deleted comment.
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
                    {
                        this._comments.commentItems.Remove(comment);
                        this.RebindDataSource();
                    }
                }
            }
        }

        private void gridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Item name and group name columns sort by Sequence instead of text, for example
            // Sequence 3 against 5 gives -1 and sorts first.
            if(e.Column == this.colItemName || e.Column == this.colGroupName)
            {
                CommentItemDto comment1 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex1)) as CommentItemDto;
                CommentItemDto comment2 = gridView.GetRow(gridView.GetRowHandle(e.ListSourceRowIndex2)) as CommentItemDto;

                // A row that cannot be resolved is treated as smaller than the other.
                if (comment1 == null || comment2 == null)
                {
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
            // Posting the editor at once commits the check so CellValueChanged fires and saves
            // without leaving the cell.
            gridView.PostEditor();
            gridView.UnselectRow(gridView.FocusedRowHandle);
        }

        /// <summary>
        /// Workbook rows show their column name in the item name column; other rows keep the bound
        /// value.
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
                    // ListSourceRowIndex already indexes the data source, so no conversion from a
                    // row handle is needed.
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

        /// <summary>
        /// Disposes the designer component container along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-created controls; the main grid, checklist grid, layout items and toolbar items
        /// below are the ones the handlers above use.
        /// </summary>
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
