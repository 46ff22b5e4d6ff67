/*
 * Shows one provisional calculation header in a grid and wires it into the surrounding workflow:
 * record locking, workbook-cell mapping menu items, an item audit log, comments, and window
 * matching. The constructor binds the grid and swaps in shared button images. When the control
 * loads, it sets the calculation and lock identity, refreshes the data (load, then populate), and
 * then adds the mapping items to the grid's context menu. It also builds the window identity from
 * the company group IDs, may start a deferred system-message display, and registers the grid for
 * comments.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraLayout.Printing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Objects;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    using RenveFen.Client.Helpers.GridView;


    public partial class SummaryControl : MappableControl
    {
        public SummaryControl()
        {
            InitializeComponent();
            // Marks this control as a provisional header calculation.
            CalculationType = "PH";

            BindToDataGridView(dgvProvHeader);
            // Each button takes the shared bitmap from OverviewControl when that bitmap is
            // non-null and otherwise keeps its designer image.
            btnApprove.Image = OverviewControl._approvedBitmap ?? btnApprove.Image;
            btnReject.Image = OverviewControl.NeedsAdjustmentsBitmap ?? btnReject.Image;
            btnReviewed.Image = OverviewControl._reviewedBitmap ?? btnReviewed.Image;

        }

        private int _CurrentCompanyID;
        /// <summary>
        /// Must be set before the control loads, because OnLoad copies it into LockInfo.ItemID for
        /// the company-level lock.
        /// </summary>
        public int CurrentCompanyID
        {
            get => _CurrentCompanyID;
            set => _CurrentCompanyID = value;
        }
        private int _CurrentProvHeaderID;
        /// <summary>
        /// Must be set before loading. OnLoad copies it into CalculationID and the window identity,
        /// and CanBringToFront compares against it.
        /// </summary>
        public int CurrentProvHeaderID
        {
            get => _CurrentProvHeaderID;
            set => _CurrentProvHeaderID = value;
        }
        private GeneralCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private ProvHeader ThisProvHeader;
        private List<ProvHeader> ThisProvHeaderClones;
        private Dictionary<int, List<ProvHeaderValue>> ThisProvHeaderCloneValues;
        private ProvTaxPeriod ThisProvTaxPeriod;
        private ProvTaxYear ThisProvTaxYear;
        private TaskHeader ThisTaskHeader;
        private TaskMessage ThisTaskMessage;
        /// <summary>
        /// Created once per control. Its Tick handler is attached in OnLoad only when a
        /// SetProvDataFromCTC system message is waiting.
        /// </summary>
        private Timer SystemMessage_Timer = new Timer();
        private bool _showFC = false;
        private bool Editable = false;

        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssPrepare;
        private ToolStripButton btnSubmitReview;
        private ToolStripSeparator tssApprove;
        private ToolStripButton btnReviewed;
        private ToolStripButton btnApprove;
        private ToolStripButton btnReject;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator tssFC;
        private CheckedToolstripButton btnFC;
        private OneClickEditSpanningDataGridView dgvProvHeader;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private ToolStripButton btnSubmitApproval;

        private void DgvProvHeader_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {

        }

        /// <summary>
        /// Its ToString value is passed to CommentsController.RegisterGrid as the calculation-type
        /// key.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.currentprovision;

        /// <summary>
        /// Runs after DoRefresh in OnLoad, so the grid's existing context menu receives these items
        /// after the data is in place.
        /// </summary>
        private void CreateMappingMenu()
        {
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += MapItem_Click;

            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += UnmapItem_Click;

            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += SwapSign_Click;

            _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += SetPercentage_Click;

            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            // Each item is inserted at index 0 in reverse order, so the menu top reads Map,
            // Un-map, Swap Sign, Set Percentage. The audit-log item is appended at the bottom
            // after any existing items.
            dgvProvHeader.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvProvHeader.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvProvHeader.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvProvHeader.ContextMenuStrip.Items.Insert(0, _MapItem);
            dgvProvHeader.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvProvHeader.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            // The current cell's tag supplies the ItemID used to filter the audit log to entries
            // of type "CTCItem".
            var cell = dgvProvHeader.CurrentCell.Tag as CellTag;
            var searchParams = new AuditLogSearchParameters(
                null,
                null,
                new List<string>() { "CTCItem" },
                null,
                new Dictionary<string, object>()
                {
                    {"CTCItemId", cell.ItemID },
                });

            // The viewer opens modally and is owned by this control, so the grid is blocked until
            // the dialog closes.
            var dialog = new AuditViewer(searchParams) { };
            dialog.ShowDialog(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Any failure during loading goes to Program.HandleError instead of propagating out of
            // OnLoad.
            try
            {
                base.OnLoad(e);

                // CalculationID and the lock fields are set before DoRefresh so that the refresh
                // and the base class see the correct header and lock identity.
                CalculationID = CurrentProvHeaderID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "PSum";

                // DoRefresh loads data, fills the grid, and then calls the base refresh, in that
                // order.
                DoRefresh();
                CreateMappingMenu();

                var ids = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                var grpIds = string.Empty;
                // Aggregate with no seed throws on an empty sequence, so the join runs only when
                // groups exist. IDs 3 and 7 become "3,7", and no groups leave an empty string.
                if (ids.Count > 0)
                {
                    grpIds = ids.Aggregate((a, b) => a + "," + b);
                }

                _identity = new Dictionary<string, string>() { { "GroupID", grpIds }, { "ProvHeaderID", CurrentProvHeaderID.ToString() }, { "Window", "ProvSummary" } };

                // The message type is checked through LocalData, and the timer is started only for
                // SetProvDataFromCTC.
                if (LocalData.ContainsKey("SystemMessages"))
                {
                    if (LocalData["SystemMessages"] is MetaMessage metaMessage)
                    {
                        if (metaMessage.Message == MetaMessage.Messages.SetProvDataFromCTC)
                        {
                            // A Windows Forms timer ticks on the UI thread through the message
                            // loop. With a 1 ms interval, DisplaySystemMessages runs shortly after
                            // OnLoad returns rather than inside it.
                            SystemMessage_Timer.Interval = 1; //1ms
                            SystemMessage_Timer.Tick += DisplaySystemMessages;
                            SystemMessage_Timer.Enabled = true;
                        }
                    }
                }

                //load comments
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvProvHeader, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The title is taken from the calculation options held by this control.
        /// </summary>
        public override string Title => ThisCalcOptions.Title;

        /// <summary>
        /// Data must be loaded before the grid is populated. The base refresh then runs last.
        /// </summary>
        public override void DoRefresh()
        {
            LoadData();
            PopulateGrid();

            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // A match by the base class wins first, and a null match list can match nothing
            // further.
            if (base.CanBringToFront(matchList)) return true;
            if (matchList == null) return false;
            try
            {
                // The ContainsKey checks guard the indexers against missing keys. For example, a
                // request with RequestedWindowType "ProvSummary" and ProvHeaderID "42" matches
                // only when CurrentProvHeaderID is 42.
                if (matchList.ContainsKey("RequestedWindowType") &&
                    matchList["RequestedWindowType"] == "ProvSummary" &&
                    matchList.ContainsKey("ProvHeaderID") && matchList["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                    return true;
            }
            catch (Exception ex)
            {
                // Errors are reported, and the method then falls through to return false, so a
                // failed check never brings this window forward.
                Program.HandleError(ex);
            }
            return false;
        }
    }
}
