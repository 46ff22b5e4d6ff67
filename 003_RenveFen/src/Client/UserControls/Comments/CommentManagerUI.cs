/*
 * A DevExpress user control that shows the comments of one tax period in a grid and, for the
 * focused comment, a checklist panel. The constructor saves the designer layout as a default, then
 * restores the user's saved layout. Later layout changes are saved and passed to
 * CommentsController, except while the UpdatingLayout flag is set. GetComments loads a comment
 * pack, moves its event subscriptions to the new pack, picks the rows to bind and sets the
 * read-only state. CalcOptions must be set before GetComments runs, because SetUILockedStatus
 * reads it.
 */
using DevExpress.Utils;
using DevExpress.Utils.DragDrop;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;
using DevExpress.Utils.VisualEffects;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Tile;
using DevExpress.XtraGrid.Views.WinExplorer;
using DevExpress.XtraLayout;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraWaitForm;
using Serilog;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.UserLayoutPersistance;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using static RenveFen.Client.Helpers.Comments.CommentsController;

namespace RenveFen.Client.UserControls.Comments
{
    public partial class CommentManagerUI : XtraUserControl
    {
        /// <summary>
        /// Key under which the user's own grid layout is saved and restored.
        /// </summary>
        public string LayoutSaveKey = "CommentsList";
        /// <summary>
        /// Key that holds the designer layout, written once in the constructor so SetDefaultLayout
        /// can go back to it.
        /// </summary>
        public string DefaultLayoutSaveKey = "CommentsList_DEFAULT";

        /// <summary>
        /// Comment pack for the current tax period; its HighlightItemChange and DataSourceRefreshed
        /// events stay subscribed only while it is held here.
        /// </summary>
        private PeriodPoolDefinition _comments;
        /// <summary>
        /// The list bound to the grid, either the pack's own commentItems or a separate filtered
        /// list; focused rows index into it by data source row index.
        /// </summary>
        private BindingList<CommentItemDto> _filteredDataSource;
        private BindingList<CommentItemDto.CheckListItemDef> _checkListDataSource;
        /// <summary>
        /// Set while the focused-row handler runs, so any focus change raised during that work
        /// returns early instead of starting again.
        /// </summary>
        private bool _refreshingHighlights;
        public object CalcOptions;
        /// <summary>
        /// While true, GridView_LayoutWasChanged neither saves nor passes on layout changes; both
        /// restore methods and the handler itself set it.
        /// </summary>
        public bool UpdatingLayout;
        public Control FocusedControl;
        /// <summary>
        /// The three flag images are taken from svgImageCollection at indexes 0, 1 and 3 each time
        /// GetComments runs.
        /// </summary>
        private SvgImage _svgOkFlag;
        private SvgImage _svgFailFlag;
        private SvgImage _svgSystemFlag;
        private bool _rebindingData;
        private RepositoryItemButtonEdit _emptyEditor;

        private IContainer components;
        private GridControl gridControl;
        private AdornerUIManager adornerUI;
        private BarDockControl barDockControlLeft;
        private BarManager barManager1;
        private Bar bar1;
        private BarEditItem barAutoFilterItems;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlRight;
        private BarToggleSwitchItem barToggleSwitchItem1;
        private GridView gridView;
        private GridColumn colCommentType;
        private GridColumn colDateCreated;
        private GridColumn colHighlight;
        private GridColumn colItemID;
        private GridColumn colCalcType;
        private GridColumn colCalcState;
        private GridColumn colComment;
        private RepositoryItemRichTextEdit repositoryItemRichTextEdit1;
        private GridColumn colGroupName;
        private GridColumn colColumnName;
        private GridColumn colItemName;
        private SvgImageCollection svgImageCollection;
        private GridColumn CondensedInfo;
        private GridColumn colFlags;
        private RepositoryItemMemoEdit repositoryItemMemoEdit1;
        private LayoutControl layoutControl;
        private LayoutControlGroup Root;
        private LayoutControlItem layoutControlItem1;
        private GridControl gridControlChecklist;
        private GridView gridViewCheckList;
        private LayoutControlItem layoutControlItemCheckList;
        private LabelControl labelControl1;
        private LayoutControlItem layoutControlHeadeChecks;
        private BarStaticItem barStaticItem1;
        private BarToolbarsListItem barToolbarsListItem1;
        private GridColumn colValidate;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private BarButtonItem barButtonEditSCLookup;
        private BarCheckItem barCheckFilterToCell;
        private RepositoryItemRadioGroup AutoFilterList;
        private BarCheckItem barCheckShowSystemComments;
        private GridColumn gridColumnTemplateSection;
        private BarButtonItem barButtonDeleteItem;
        private GridColumn gridColumnCreatedBy;
        private GridColumn gridColumnDateCreated;
        private GridColumn gridColumnValidatedBy;
        private GridColumn gridColumnDateValidated;
        private GridColumn gridColumn1;
        private RepositoryItemLookUpEdit rileUserLookup;
        private GridColumn gridColumnColumnGroupTxt;
        private TileView tileView;
        private TileViewColumn tileViewColumn1;
        private TileViewColumn tileViewColumn2;
        private TileViewColumn tileViewColumn3;
        private TileViewColumn tileViewColumn4;
        private TileViewColumn tileViewColumn5;
        private TileViewColumn tileViewColumn6;
        private TileViewColumn tileViewColumn7;
        private TileViewColumn tileViewColumn8;
        private TileViewColumn tileViewColumn9;
        private TileViewColumn tileViewColumn10;
        private TileViewColumn tileViewColumn11;
        private TileViewColumn tileViewColumn12;
        private TileViewColumn tileViewColumn13;
        private TileViewColumn tileViewColumn14;
        private TileViewColumn tileViewColumn15;
        private TileViewColumn tileViewColumn16;
        private TileViewColumn tileViewColumn17;
        private TileViewColumn tileViewColumn18;
        private TileViewColumn tileViewColumn19;
        private TileViewColumn tileViewColumn20;
        private BarButtonItem barButtonToggleView;
        private BarButtonItem barButtonResetLaayout;
        private BarButtonItem barButtonFind;
        private Bar bar2;
        private BarHeaderItem barUserControlHeaderText;
        private PictureBox LockedPicture;

        /// <summary>
        /// The order matters: the designer layout is saved as the default before the Layout handler
        /// is attached and before the user layout is restored. So the default key never holds a
        /// user layout.
        /// </summary>
        public CommentManagerUI()
        {
            InitializeComponent();

            // Subscribe to focus row change event
            gridView.FocusedRowChanged += GridViewTable_FocusedRowChanged;
            gridView.CustomColumnSort += gridView_CustomColumnSort;

            DevXLayoutUtils.SaveRenveFenLayout(gridView, DefaultLayoutSaveKey);
            gridView.Layout += GridView_LayoutWasChanged;

            LoadPersistantLayout();
        }

        /// <summary>
        /// Restoring a layout raises the Layout event, so the flag keeps the restored layout from
        /// being saved back and passed on. The finally block clears the flag even if the restore
        /// throws.
        /// </summary>
        public void LoadPersistantLayout()
        {
            UpdatingLayout = true;
            try
            {
                DevXLayoutUtils.RestoreRenveFenLayout(gridView, LayoutSaveKey);
            }
            finally
            {
                UpdatingLayout = false;
            }
        }

        /// <summary>
        /// Because UpdatingLayout is set, the default layout is only shown here and is not written
        /// under LayoutSaveKey. The saved user layout stays as it was until the next layout change.
        /// </summary>
        public void SetDefaultLayout()
        {
            UpdatingLayout = true;
            try
            {
                DevXLayoutUtils.RestoreRenveFenLayout(gridView, DefaultLayoutSaveKey);
            }
            finally
            {
                UpdatingLayout = false;
            }
        }

        /// <summary>
        /// A layout change made by the user is saved under LayoutSaveKey and then passed to
        /// CommentsController with this control. The flag is set meanwhile, so any Layout event
        /// raised during that work does not save again.
        /// </summary>
        private void GridView_LayoutWasChanged(object sender, EventArgs e)
        {
            if (!UpdatingLayout)
            {
                UpdatingLayout = true;

                DevXLayoutUtils.SaveRenveFenLayout(gridView, LayoutSaveKey);
                CommentsController.UpdateCommentUILayouts(this);

                UpdatingLayout = false;
            }
        }

        /// <summary>
        /// Moves the delete button, the document selection and the checklist panel to the newly
        /// focused comment.
        /// </summary>
        private void GridViewTable_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Negative handles are not data rows, so there is nothing to look up.
            if (e.FocusedRowHandle < 0)
                return;
            if (_refreshingHighlights)
                return;

            // The row handle follows the grid's sort and filter order, so it is turned into an
            // index into _filteredDataSource. For example, handle 0 after a descending sort can be
            // source index 4.
            var selectedRow = gridView.GetDataSourceRowIndex(e.FocusedRowHandle);

            if (e.FocusedRowHandle == e.PrevFocusedRowHandle)
                return;

            _refreshingHighlights = true;
            var CondDto = _filteredDataSource[selectedRow];
            barButtonDeleteItem.Enabled = true;
            SyncSelectionToDocuments(_comments.TaxPeriodId, CondDto);
            var checkList = CondDto.GetChecklist();
            // The checklist panel shows only when a comment has more than one check. With zero or
            // one check it is hidden.
            if (checkList.Count > 1)
            {
                _checkListDataSource = new BindingList<CommentItemDto.CheckListItemDef>(checkList);
                gridControlChecklist.DataSource = _checkListDataSource;

                // Creates the checklist columns from the new data source now, so the loop below
                // can hide every column except Description, Validated and Notes.
                gridControlChecklist.ForceInitialize();

                foreach (GridColumn col in gridViewCheckList.Columns)
                {
                    if (col.FieldName != "Description"
                        && col.FieldName != "Validated" && col.FieldName != "Notes")
                    {
                        col.Visible = false;
                    }
                }

                layoutControlItemCheckList.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                // Both layout items may have been removed by HideCheckList, so they are restored
                // to the layout before showing.
                layoutControlHeadeChecks.RestoreFromCustomization();
                layoutControlItemCheckList.RestoreFromCustomization();
            }
            else
            {
                HideCheckList();
            }

            _refreshingHighlights = false;
        }

        /// <summary>
        /// Unbinds the checklist and removes its grid and header from the layout.
        /// </summary>
        private void HideCheckList()
        {
            gridControlChecklist.DataSource = null;
            layoutControl.HideItem(layoutControlItemCheckList);
            layoutControl.HideItem(layoutControlHeadeChecks);
        }

        /// <summary>
        /// Loads the comment pack for taxPeriodId with the current CalcOptions and binds it to the
        /// grid. Layout is suspended while the data source changes.
        /// </summary>
        public void GetComments(int taxPeriodId)
        {
            gridControl.SuspendLayout();
            _svgOkFlag = svgImageCollection[0];
            _svgFailFlag = svgImageCollection[1];
            _svgSystemFlag = svgImageCollection[3];

            //update the references
            if (_comments != null)
            {
                _comments.HighlightItemChange -= Comments_HighlightItemChange;
                _comments.DataSourceRefreshed -= Comments_DataSourceRefreshed;
            }

            _comments = GetCommentPack(taxPeriodId, CalcOptions);

            _comments.HighlightItemChange += Comments_HighlightItemChange;
            _comments.DataSourceRefreshed += Comments_DataSourceRefreshed;

            // An ActiveUiGridType entry for the period limits the rows. A null entry, or no entry,
            // binds the pack's list directly. Otherwise a new list holds only the comments whose
            // CalculationType equals the grid's WindowName. That list is separate from the pack's
            // list, so later additions to the pack appear only after another rebind.
            if (ActiveUiGridType.ContainsKey(_comments.TaxPeriodId))
            {
                var grid = ActiveUiGridType[_comments.TaxPeriodId];
                // assign the datasource
                _filteredDataSource = grid is null
               ? _comments.commentItems
               : new BindingList<CommentItemDto>([.. _comments.commentItems
               .Where((cond) =>
                // A grid's comments carry the grid's window name as their CalculationType.
                (cond.CalculationType == grid.WindowName))]
               );
            }
            else
            {
                _filteredDataSource = _comments.commentItems;
            }

            // Runs after the rows are chosen and before binding, so its changes are part of what
            // the grid shows.
            AppendSystemComments();

            gridControl.DataSource = _filteredDataSource;
            gridControl.MainView = gridView;
            gridControl.Refresh();
            gridControl.ResumeLayout();
            // Runs last, so read-only and delete visibility follow the CalcOptions that loaded
            // these rows.
            SetUILockedStatus();
        }

        /// <summary>
        /// Editable is read from the BaseCalcOptions cast, so CalcOptions must hold that type or a
        /// subclass. When not editable, the grid is read-only and the delete button is hidden.
        /// Otherwise both are turned back on.
        /// </summary>
        public void SetUILockedStatus()
        {
            // Editable lives on BaseCalcOptions, so GeneralCalcOptions and CfcCalcOptions, which
            // RegisterGrid accepts, are both read here.
            var calcOpts = CalcOptions as BaseCalcOptions;
            if (!calcOpts.Editable)
            {
                gridView.OptionsBehavior.ReadOnly = true;
                barButtonDeleteItem.Visibility = BarItemVisibility.Never;
            }
            else
            {
                gridView.OptionsBehavior.ReadOnly = false;
                barButtonDeleteItem.Visibility = BarItemVisibility.Always;
            }
        }

        /// <summary>
        /// Stores the control that now has focus and rebinds at once, so the grid reflects the new
        /// window.
        /// </summary>
        public void SetFocusedWindow(Control control)
        {
            FocusedControl = control;
            RebindDataSource();
        }

        /// <summary>
        /// Raised by the current pack when its data is refreshed. The grid is rebound so it does
        /// not keep showing the old list.
        /// </summary>
        private void Comments_DataSourceRefreshed(object sender, EventArgs e)
        {
            RebindDataSource();
        }
    }
}
