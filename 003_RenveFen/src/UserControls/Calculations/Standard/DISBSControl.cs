/*
 * Shows a grid-based calculation screen that derives from MappableControl and binds the dgvDISBS
 * grid as soon as it is built. When the control loads, it fills in the lock details for the
 * current company and screen, then reloads its lists and grid. It then builds an identity
 * dictionary from the company's groups, the company, the tax period and the window name. Finally
 * it adds mapping and audit entries to the grid's context menu and registers the grid with the
 * comments controller. DoRefresh sets the _loading flag around the whole reload sequence.
 */
using DevExpress.Spreadsheet;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
        /// <summary>
        /// True only while DoRefresh runs LoadLists, PopulateGrid and the base refresh, and false
        /// again once they return.
        /// </summary>
        bool _loading;
        /// <summary>
        /// OnLoad copies this into LockInfo.LockID, so it has to be assigned before the control
        /// loads.
        /// </summary>
        private Guid _CurrentLockID;
        public Guid CurrentLockID
        {
            get { return _CurrentLockID; }
            set { _CurrentLockID = value; }
        }

        /// <summary>
        /// OnLoad uses this both as LockInfo.ItemID and as the "CompanyID" identity entry, so it
        /// has to be set before load.
        /// </summary>
        private int _CurrentCompanyID;
        public int CurrentCompanyID
        {
            [DebuggerStepThrough]
            get { return _CurrentCompanyID; }
            [DebuggerStepThrough]
            set { _CurrentCompanyID = value; }
        }

        /// <summary>
        /// Used only in the "TaxPeriodID" entry of the identity dictionary built in OnLoad.
        /// </summary>
        private int _CurrentTaxPeriodID;
        public int CurrentTaxPeriodID
        {
            [DebuggerStepThrough]
            get { return _CurrentTaxPeriodID; }
            [DebuggerStepThrough]
            set { _CurrentTaxPeriodID = value; }
        }

        /// <summary>
        /// Title reads this with no null check, and OnLoad passes it to
        /// CommentsController.RegisterGrid, so it must be assigned before either happens.
        /// </summary>
        DISBSCalcOptions ThisCalcOptions;
        Currency ThisLC;
        Currency ThisFC;

        List<MultiViewItem> Views;
        List<ViewGroupMapping> ViewGroupMappings;


        bool Editable;
        bool _split;

        CurrencyType _curType;
        DISBSType _disbsType;

        int? _reportingCurrencyID;

        /// <summary>
        /// Taken from btnMapping in the constructor after InitializeComponent, so it holds the
        /// colour the designer gave the button.
        /// </summary>
        private System.Drawing.Color _SavedButtonBGColour;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripMenuItem ctcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem itlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem glReconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupISToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupDTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupITLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssGo;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripButton btnUp;
        private System.Windows.Forms.ToolStripButton btnDown;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssReview;
        private System.Windows.Forms.ToolStripButton btnReviewComment;
        private System.Windows.Forms.ToolStripSeparator tssMapping;
        private System.Windows.Forms.ToolStripSeparator tssSplit;
        private System.Windows.Forms.ToolStripDropDownButton btnSplit;
        private System.Windows.Forms.ToolStripMenuItem showSplitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editSplitItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssFC;
        private System.Windows.Forms.ToolStripDropDownButton btnCurrency;
        private System.Windows.Forms.ToolStripMenuItem functionalCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportingCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem changeReportingCurrencyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem asPercentageToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnShowMappings;
        private RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView dgvDISBS;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox tscbViews;
        private System.Windows.Forms.ToolStripButton tsbManageViews;
        private System.Windows.Forms.ToolStripDropDownButton btnMapping;
        private System.Windows.Forms.ToolStripMenuItem currentYearMappingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem previousYearMappingsToolStripMenuItem;

        public override string Title
        {
            [DebuggerStepThrough]
            get { return ThisCalcOptions.Title; }
        }

        protected override CalculationSelection CurrentCalculationType
        {
            [DebuggerStepThrough]
            get { return CalculationSelection.DISBS; }
        }
        /// <summary>
        /// InitializeComponent has to run first, because btnMapping and dgvDISBS are created there
        /// and the next lines use both.
        /// </summary>
        public DISBSControl()
            : base()
        {
            InitializeComponent();
            CalculationType = "TP";
            _SavedButtonBGColour = btnMapping.BackColor;

            BindToDataGridView(dgvDISBS);
        }

        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        /// <summary>
        /// Each item is inserted at index 0 in reverse order. The top of the menu therefore reads
        /// Map, Un-map, Swap Sign, Set Percentage, followed by the items already there, with the
        /// audit log entry appended last. This assumes dgvDISBS.ContextMenuStrip is already set.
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

            dgvDISBS.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvDISBS.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvDISBS.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvDISBS.ContextMenuStrip.Items.Insert(0, _MapItem);
            dgvDISBS.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvDISBS.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }
        /// <summary>
        /// Opens the audit viewer modally, filtered to the "DISBSCItem" entity and to the ItemID of
        /// the current cell. It requires a current cell whose Tag is a CellTag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            new AuditViewer(new AuditLogSearchParameters(
                null,
                null,
                new List<string> { "DISBSCItem" },
                null,
                new Dictionary<string, object>
                        {
                            { "DISBSCItemId", (dgvDISBS.CurrentCell.Tag as CellTag).ItemID }
                        })).ShowDialog(this);
        }
        /// <summary>
        /// Any exception in these steps goes to Program.HandleError at medium severity and does not
        /// propagate. Steps after the failing one do not run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // The lock is described as a "Company" lock on the "DISBS" screen for the current
                // company. These values are set before DoRefresh runs.
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "DISBS";

                DoRefresh();

                // Stays empty when the company has no groups, so the "GroupID" entry becomes an
                // empty string.
                string groupIDs = string.Empty;

                IEnumerable<string> ids = ThisCompanyGroups.Select(g => g.ID.ToString());

                // Aggregate with no seed throws on an empty sequence, which is why Any is checked
                // first.
                if (ids.Any())
                {
                    // Joins the IDs with commas. For example, groups 4 and 9 give "4,9", and a
                    // single group 4 gives "4".
                    groupIDs = ids.Aggregate((a, b) => $"{a},{b}");
                }

                // Describes which group, company, tax period and window this screen belongs to.
                _identity = new Dictionary<string, string>
                {
                    { "GroupID", groupIDs },
                    { "CompanyID", CurrentCompanyID.ToString() },
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    { "Window", "DISBS" }
                };

                // Runs after DoRefresh, so the menu is added to a grid that has already been
                // populated.
                CreateMappingMenu();

                // The grid is registered under this control's CalculationID and the "DISBS"
                // calculation type, with "Template" as the fixed argument.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvDISBS, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Loads the lists first, then repopulates the grid with true, then calls the base refresh,
        /// all while _loading is true.
        /// </summary>
        public override void DoRefresh()
        {
            _loading = true;

            LoadLists();
            PopulateGrid(true);

            base.DoRefresh();

            _loading = false;
        }
    }
}
