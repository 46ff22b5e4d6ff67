/*
 * A Windows Forms control that shows one company's items for one tax period in the dgvDTC grid.
 * The constructor builds the designer components and binds the grid. The caller must set
 * CurrentLockID, CurrentCompanyID and CurrentTaxPeriodID before the control loads, because OnLoad
 * copies them into LockInfo and into the _identity dictionary. OnLoad then refreshes lists and
 * grid, adds mapping, rollback and audit-log entries to the grid's context menu, and registers the
 * grid with CommentsController. The audit-log entry opens an audit viewer filtered on the item
 * behind the current cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Handlers;
using RenveFen.Data.CalculationHelper;
using RenveFen.Data.DataHelper;
using RenveFen.Data.DTO;
using RenveFen.Data.FormHelper;
using RenveFen.Data.Session;
using RenveFen.Forms.Base;
using RenveFen.Forms.Calculations;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Misc;
using RenveFen.Helpers.Exporters;
using RenveFen.Logic;
using RenveFen.Logic.Services;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using Group = RenveFen.Data.Group;
using RenveFen.Helpers.GridItemDecorators;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Components;
using RenveFen.Framework.Logic.Services.Cache;
using RenveFen.Helpers.Comments;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DTCControl : MappableControl
    {
        #region Private fields

        /// <summary>
        /// Lock identifier that OnLoad copies into LockInfo.LockID; assign it through CurrentLockID
        /// before the control loads.
        /// </summary>
        private Guid _currentLockID;
        /// <summary>
        /// Company shown by the control; OnLoad uses it as LockInfo.ItemID and as the text of the
        /// "CompanyID" identity entry.
        /// </summary>
        private int _currentCompanyID;
        /// <summary>
        /// Tax period shown by the control; OnLoad writes it as text into the "TaxPeriodID"
        /// identity entry.
        /// </summary>
        private int _currentTaxPeriodID;
        /// <summary>
        /// Options object that supplies Title and is handed to CommentsController.RegisterGrid in
        /// OnLoad.
        /// </summary>
        private DTCCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private bool _showFC;
        private bool Editable;
        private ToolStripMenuItem _mapItem;
        private ToolStripMenuItem _CommentItem;
        private ToolStripMenuItem _unmapItem;
        private ToolStripMenuItem _swapSign;
        private ToolStripMenuItem _setPercentage;
        private ToolStripMenuItem _rollback;
        private ToolStripMenuItem _viewAuditLog;
        /// <summary>
        /// Back colour of btnMapping as set by the designer, read once in the constructor and fixed
        /// after that.
        /// </summary>
        private readonly Color _savedButtonBgColour;

        #endregion

        #region Designer fields

        private IContainer components;
        /// <summary>
        /// Grid bound through BindToDataGridView in the constructor; CreateContextMenu adds entries
        /// to its existing ContextMenuStrip.
        /// </summary>
        private OneClickEditSpanningDataGridView dgvDTC;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem reconToolStripMenuItem;
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem deferredTaxToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupITLToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnSwap;
        private ToolStripButton btnUp;
        private ToolStripButton btnDown;
        private CheckedToolstripButton btnNM;
        private ToolStripSeparator tssPrint;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssReview;
        private ToolStripButton btnReviewComment;
        private ToolStripSeparator tssMapping;
        private ToolStripButton btnMapping;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator tssRate;
        private ToolStripDropDownButton btnRate;
        private ToolStripMenuItem normalTaxRateToolStripMenuItem;
        private ToolStripMenuItem currentYearTaxRateToolStripMenuItem;
        private ToolStripButton btnStatus;
        private ToolStripSeparator tssAdjustment;
        private ToolStripDropDownButton btnAdjustment;
        private ToolStripMenuItem pyaToolStripMenuItem;
        private ToolStripMenuItem revaluationToolStripMenuItem;
        private ToolStripSeparator tssSplit;
        private ToolStripButton btnSplit;
        private ToolStripSeparator tssFCA;
        private ToolStripButton btnFCA;
        private ToolStripSeparator tssFC;
        private CheckedToolstripButton btnFC;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripMenuItem intercompanyToolStripMenuItem;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;

        #endregion

        #region public properties

        /// <summary>
        /// The setter only stores the value; nothing reacts to a change after OnLoad has run.
        /// </summary>
        public Guid CurrentLockID
        {
            [LogLevel(LogLevelDefaults.Trace)]
            get { return _currentLockID; }
            [LogLevel(LogLevelDefaults.Trace)]
            set { _currentLockID = value; }
        }

        public int CurrentCompanyID
        {
            [LogLevel(LogLevelDefaults.Trace)]
            get { return _currentCompanyID; }
            [LogLevel(LogLevelDefaults.Trace)]
            set { _currentCompanyID = value; }
        }

        public int CurrentTaxPeriodID
        {
            [LogLevel(LogLevelDefaults.Trace)]
            get { return _currentTaxPeriodID; }
            [LogLevel(LogLevelDefaults.Trace)]
            set { _currentTaxPeriodID = value; }
        }

        /// <summary>
        /// Always reports CTC, independent of the "TP" string the constructor assigns to
        /// CalculationType.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            [LogLevel(LogLevelDefaults.Trace)]
            get
            {
                return CalculationSelection.CTC;
            }
        }

        /// <summary>
        /// Read straight from ThisCalcOptions, so it reflects whatever options object that field
        /// holds at the time of the call.
        /// </summary>
        public override string Title
        {
            [LogLevel(LogLevelDefaults.Trace)]
            get
            {
                return ThisCalcOptions.Title;
            }
        }
        #endregion

        #region Constructors

        [LogLevel(LogLevelDefaults.Details)]
        public DTCControl()
        {
            // Must run first: btnMapping and dgvDTC are created here, and the next lines read
            // them.
            InitializeComponent();
            CalculationType = "TP";
            _savedButtonBgColour = btnMapping.BackColor;
            BindToDataGridView(dgvDTC);
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The base load runs before LockInfo is filled and the grid is loaded.
                base.OnLoad(e);
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "DTC";
                // Lists and grid are loaded before the identity and context menu are built, so the
                // grid has its rows when the comments controller registers it.
                DoRefresh();

                // Group IDs joined with commas, e.g. groups 4 and 9 give "4,9". With no groups the
                // value stays empty, because Aggregate without a seed throws on an empty sequence
                // and the Any check prevents that call.
                var groupIds = string.Empty;
                var ids = ThisCompanyGroups.Select(g => g.ID.ToString());
                if (ids.Any())
                {
                    groupIds = ids.Aggregate((a, b) => a + "," + b);
                }

                // Identity keys: GroupID, CompanyID, TaxPeriodID and a fixed Window name of "DTC".
                _identity = new Dictionary<string, string>
                {
                    { "GroupID", groupIds },
                    { "CompanyID", CurrentCompanyID.ToString() },
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    { "Window", "DTC" }
                };

                CreateContextMenu();
                // Registers this grid for comments under CalculationID with the "DTC" screen and
                // "Template" labels. It needs ThisCalcOptions and the loaded grid, so it comes
                // last.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvDTC, "DTC", "Template", Grid, this);
            }
            catch (Exception ex)
            {
                // Any exception raised while loading goes to Program.HandleError at Medium
                // severity and is not rethrown. An error before CreateContextMenu therefore leaves
                // the grid without the extra menu entries.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Loads lists with false, fills the grid with true, then runs the base refresh, in that
        /// order.
        /// </summary>
        [LogLevel(LogLevelDefaults.Important)]
        public override void DoRefresh()
        {
            LoadLists(false);
            PopulateGrid(true);
            base.DoRefresh();
        }

        /// <summary>
        /// Each entry is inserted at index 0, so the last insert ends up on top. The final menu
        /// reads Map, Un-map, Swap Sign, Set Mapping Percentage, separator, Rollback, then the
        /// grid's existing items, with View item audit log appended at the bottom.
        /// </summary>
        private void CreateContextMenu()
        {
            _mapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _mapItem.Click += MapItem_Click;
            _unmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _unmapItem.Click += UnmapItem_Click;
            _swapSign = new ToolStripMenuItem("Swap Sign");
            _swapSign.Click += SwapSign_Click;
            _setPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _setPercentage.Click += SetPercentage_Click;
            var tsSep = new ToolStripSeparator();
            _rollback = new ToolStripMenuItem("Rollback Item...");
            _rollback.Click += Rollback_Click;
            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            // Rollback is inserted first, so it sits lowest of the inserted block, directly above
            // the original items.
            dgvDTC.ContextMenuStrip.Items.Insert(0, _rollback);
            dgvDTC.ContextMenuStrip.Items.Insert(0, tsSep);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _setPercentage);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _swapSign);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _unmapItem);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _mapItem);
            // Added rather than inserted, so it stays after every item the menu already had.
            dgvDTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            // The Opening handler runs each time the menu is about to show.
            dgvDTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        #region Private Context Menu Event Handlers

        /// <summary>
        /// Opens a modal audit viewer owned by this control. It has no date range and no entity ID
        /// list, and is restricted to the DTCItem entity type and to the DTCItemId taken from the
        /// ItemID of the current cell's CellTag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            new AuditViewer(parameters: new AuditLogSearchParameters(
                    from: default(DateTime?),
                    until: default(DateTime?),
                    entityTypes: new List<string> { nameof(DTCItem) },
                    entityIds: default(IEnumerable<int>),
                    miscellaneousFilters: new Dictionary<string, object>
                    {
                        [nameof(RenveFen.Data.DTCItem.DTCItemId)] = (dgvDTC.CurrentCell.Tag as CellTag).ItemID,
                    }))
                .ShowDialog(this);
        }

        #endregion
    }
}
