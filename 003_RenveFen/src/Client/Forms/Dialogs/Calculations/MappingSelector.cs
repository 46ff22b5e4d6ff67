/*
 * Shows the mapping records of one tax-period calculation in a DevExpress grid, bound to a
 * TaxPeriodMapData block. The constructor wires the grid's events, keeps the designer's focus
 * colours and subscribes the control to its own SelectedCellChanged event, so the delete button
 * follows the selection. Either SetCalculationData overload loads a block: it copies the block's
 * Records and linked workbook control, publishes the calculation ID to CalculationMappingManager,
 * links the data to the grid, checks for broken links, then refreshes the delete button. Until a
 * block is loaded, CurrentMapDataBlock is null and selection changes leave the button alone.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid.Rows;
using Syroot.Windows.IO;
using SyroWin = Syroot.Windows.IO;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls;
using Newtonsoft.Json;
using Serilog;
using DevExpress.XtraEditors;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DevExpress.XtraLayout;
using static RenveFen.Client.Helpers.CalculationMappingManager;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraDiagram;
using DevExpress.XtraDiagram.Base;
using RenveFen.Utilities;
using RenveFen.Core;
using AutoMapper;
using DevExpress.Utils.Behaviors;
using DevExpress.XtraBars.Behaviors;
using UnitsNet;
using DevExpress.XtraFilterEditor;
using DevExpress.XtraEditors.Filtering;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    public partial class MappingSelector : XtraUserControl
    {
        public MappingSelector()
        {
            // This runs first because every later statement reads designer-created fields such as
            // gridColumn4, gridView1 and imageList.
            InitializeComponent();
            // The amount column uses the shared RenveFen number format string; FormatType must be
            // Custom for the grid to apply a custom format string rather than its default numeric
            // formatting.
            gridColumn4.DisplayFormat.FormatString = RenveFen.Utilities.Extensions.StringExtensions.RenveFenNumberFormatString;
            gridColumn4.DisplayFormat.FormatType = FormatType.Custom;
            ProgramMainTCForm = Program.MainTCForm;
            WireUpGridViewEvents();
            // Images 0 and 3 of imageList become the icons for mappable cells and lookups, so the
            // list needs at least four images or this throws.
            MappableCellImage = imageList.Images[0];
            MappableLookupImage = imageList.Images[3];

            // With this subscription, raising SelectedCellChanged re-runs CheckDeleteAvailable.
            SelectedCellChanged += new EventHandler(MappingSelector_SelectedCellChanged);
            gridView1.CustomDrawRowIndicator += GridView1_CustomDrawRowIndicator;
            // Field initialisers run before this body, so the focus colours from the designer
            // appearance replace the AliceBlue/Black defaults declared below.
            DefaultRowFocusBackground = gridView1.Appearance.FocusedRow.BackColor;
            DefaultRowFocusForeground = gridView1.Appearance.FocusedRow.ForeColor;
            DefaultCellFocusBackground = gridView1.Appearance.FocusedCell.BackColor;
            DefaultCellFocusForeground = gridView1.Appearance.FocusedCell.ForeColor;
        }

        private void GridView1_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Negative row handles are DevExpress's non-data rows (group rows, the new-item row),
            // so only real records are looked at.
            if (e.RowHandle >= 0)
            {
                var level = gridView1.GetRowCellValue(e.RowHandle, "IsInvalid");
            }
        }

        private void MappingSelector_SelectedCellChanged(object sender, EventArgs e)
        {
            // Selection events can fire before SetCalculationData, and CheckDeleteAvailable would
            // dereference a null block.
            if (CurrentMapDataBlock != null)
            {
                CheckDeleteAvailable();
            }
        }

        /// <summary>
        /// Example: with no selected cell, or a block whose calculation is not editable, the button
        /// is disabled and reads "Delete Selected Mapping". With a selected cell in an editable
        /// block it is enabled, and its caption reads "Un-Delete Mapping" only when that cell's
        /// record is in MarkedForDelete. The button therefore toggles between marking and unmarking
        /// a record.
        /// </summary>
        private void CheckDeleteAvailable()
        {
            if (SelectedCell == null || !CurrentMapDataBlock.IsCalculationEditable())
            {
                btnDeleteMapping.Caption = "Delete Selected Mapping";
                btnDeleteMapping.Enabled = false;
            }
            else
            {
                btnDeleteMapping.Enabled = true;
                // The mapping record is found through the selected worksheet cell's ID.
                var mapRec = CurrentMapDataBlock.GetRecordByMapCellID(SelectedCell.ID);
                //If the record is marked for delete...
                if (CurrentMapDataBlock.MarkedForDelete.Contains(mapRec))
                {
                    btnDeleteMapping.Caption = "Un-Delete Mapping";
                }
                else
                {
                    btnDeleteMapping.Caption = "Delete Selected Mapping";
                }
            }
        }

        #region PublicVariables
        /// <summary>
        /// List of all Children that have been Initialised
        /// </summary>
        List<GridView> ChildrenInitialised = new List<GridView>();
        /// <summary>
        /// These calculation identifiers start at 0 and are public, so the host can set them
        /// directly.
        /// </summary>
        public int CurrentCompanyID = 0;
        public int CurrentCalculationID = 0;
        public string CurrentCalculationType;
        public List<WorksheetMapping> CurrentMappings;
        public int WorkbookCalcID;
        public string SelectedWorkbookTopLeftCell = "";
        bool isDraggingLink = false;
        bool navigateOnly = false;
        /// <summary>
        /// The getter is private, so outside code can set navigate-only mode but cannot read it
        /// back.
        /// </summary>
        public bool NavigateOnly
        {
            private get { return navigateOnly; }
            set
            {
                navigateOnly = value;
            }
        }
        WorksheetCell selectedCell = null;
        /// <summary>
        /// The setter is private and only stores the value. Assigning it does not raise
        /// SelectedCellChanged, so the caller must raise the event itself.
        /// </summary>
        public WorksheetCell SelectedCell
        {
            get
            {
                return selectedCell;
            }
            private set
            {
                selectedCell = value;
            }
        }
        public event EventHandler SelectedCellChanged;
        bool DataModified = false;
        /// <summary>
        /// SetCalculationData replaces this instance with the map block's own list, so this empty
        /// list is used only until data is loaded.
        /// </summary>
        public BindingList<MappableRecord> Records = new BindingList<MappableRecord>();
        public BindingList<MappingEndpointRecord> EndpointRecords = new BindingList<MappingEndpointRecord>();
        RenveFen.Client.UserControls.Base.WorkbookControl LinkedWorkbookControl;
        /// <summary>
        /// The block that is currently loaded. It stays null until SetCalculationData runs, and the
        /// delete-button logic depends on it.
        /// </summary>
        TaxPeriodMapData CurrentMapDataBlock;
        bool DoingReverseLookupFromCalc;
        LockInfo LinkedWindowLockInfo;
        MainForm ProgramMainTCForm;

        public Control ViewingControl;
        #endregion

        #region LayoutManagement
        public string LayoutSaveKey = "MaappingList";
        public string DefaultLayoutSaveKey = "MappingList_DEFAULT";
        bool UpdatingLayout = false;
        /// <summary>
        /// Fallback focus colours. The constructor overwrites all four with the grid's designer
        /// appearance.
        /// </summary>
        Color DefaultRowFocusBackground = Color.AliceBlue;
        Color DefaultRowFocusForeground = Color.Black;
        Color DefaultCellFocusBackground = Color.AliceBlue;
        Color DefaultCellFocusForeground = Color.Black;
        #endregion


        #region User Control Window Interface
        /// <summary>
        /// Shows nothing and always returns Cancel.
        /// </summary>
        public DialogResult ShowDialog(object obj)
        {
            return DialogResult.Cancel;
        }
        #endregion


        bool relinkingDataInProgress = false;

        /// <summary>
        /// Static, so one navigation flag is shared by every MappingSelector instance.
        /// </summary>
        static bool NavigatingToCell = false;

        long ReverseLookupItemID;
        bool isNavToNewRec;
        bool CheckForDrag;
        DateTime DragCheckStart;
        Point DragStartPoint;

        /// <summary>
        /// The lock info is stored before the inner overload runs, because that overload passes
        /// LinkedWindowLockInfo to CheckBrokenLinks. Storing it afterwards would check links
        /// against the previous lock.
        /// </summary>
        public void SetCalculationData(int companyID, int calculationID, int taxPeriodID,
            int taxHeaderID, int workbookCalcID, string currentCalculationType,
            List<WorksheetMapping> currentMappings, string WindowCaption, LockInfo lockInfo, object calcoptions)
        {
            LinkedWindowLockInfo = lockInfo;
            SetCalculationData(GetTaxPeriodMapData(companyID, calculationID, taxPeriodID,
            taxHeaderID, workbookCalcID, currentCalculationType,
            currentMappings, WindowCaption, calcoptions));
        }


        public void SetCalculationData(TaxPeriodMapData MapDataBlock)
        {
            CurrentMapDataBlock = MapDataBlock;
            // The calculation ID goes into CalculationMappingManager's static field before the
            // grid is linked, so that class sees the block being loaded.
            RenveFen.Client.Helpers.CalculationMappingManager.CurrentCalculationID = CurrentMapDataBlock.CurrentCalculationID;
            Records = CurrentMapDataBlock.Records;
            LinkedWorkbookControl = CurrentMapDataBlock.LinkedWorkbookControl;

            //setup the relations
            LinkDataToGrid();

            //check for any broken mappings...
            CheckBrokenLinks(CurrentMapDataBlock, LinkedWindowLockInfo);

            // Refreshes the delete button for the new block, because the old selection state may
            // not apply to it.
            CheckDeleteAvailable();
        }

        /// <summary>
        /// Called once, from the constructor. Running it again would attach every handler a second
        /// time.
        /// </summary>
        private void WireUpGridViewEvents()
        {
            gridView1.RowStyle += GridView_SetRowStyle;
            gridView1.RowClick += GridView_RowClick;
            gridView1.CellValueChanged += GridView_CellValueChanged;
            gridView1.FocusedRowChanged += GridView1_FocusedRowChanged;
            gridView1.CustomDrawCell += GridView1_CustomDrawCell;
            gridView1.MasterRowExpanded += GridView1_MasterRowExpanded;
            gridView1.MasterRowGetRelationDisplayCaption += GridView1_MasterRowGetRelationDisplayCaption;
            // The grid control does not accept drops, but GiveFeedback still fires while it acts
            // as a drag source.
            RootGridControll.AllowDrop = false;
            RootGridControll.GiveFeedback += gridControl1_GiveFeedback;
            // Resets the list of initialised child views, replacing the list created by the field
            // initialiser.
            ChildrenInitialised = new List<GridView>();
            gridView1.Layout += GridView_LayoutWasChanged;
        }

        /// <summary>
        /// Designer-generated components. The three ColumnHeader fields and ColLookupKey are
        /// WinForms list-view headers, unlike the DevExpress grid columns that follow.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader colMapped;
        private System.Windows.Forms.ColumnHeader colInvalid;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ColumnHeader colAmount;
        private System.Windows.Forms.ColumnHeader colSheetName;
        private System.Windows.Forms.ColumnHeader ColLookupKey;
        private System.Windows.Forms.ColumnHeader colCell;
        private DevExpress.XtraGrid.GridControl RootGridControll;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
        private DevExpress.XtraBars.PopupMenu popupNavMenu;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private DevExpress.XtraBars.BarButtonItem goToWorkbookButton;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarStaticItem StatusLabel;
        private System.Windows.Forms.ImageList DragImageOverlays;
        private DevExpress.XtraBars.BarButtonItem hideWindowButton;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarToggleSwitchItem drawConnectorToggle;
        private System.Windows.Forms.PictureBox LockedPicture;
        private DevExpress.XtraBars.BarButtonItem btnDeleteMapping;
        private DevExpress.XtraBars.BarButtonItem barButtonResetLayout;
        private DevExpress.XtraBars.BarButtonItem barButtonFind;
        private DevExpress.XtraBars.Bar barCaptionHolder;
        private DevExpress.XtraBars.BarHeaderItem barUserControlHeader;
    }
}
