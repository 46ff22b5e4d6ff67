/*
 * Shows the RTL calculation for one company and tax period in an editable grid, building on
 * MappableControl. The constructor binds the grid. OnLoad then fills in the shared LockInfo,
 * refreshes the data and builds the identity dictionary from the company's groups. After that it
 * adds the workbook-mapping and audit-log items to the grid's context menu and registers the grid
 * for comments. CanBringToFront lets the host reuse an open RTL window instead of opening a new
 * one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTLControl : MappableControl
    {
        #region vars

        /// <summary>
        /// OnLoad copies this into LockInfo.LockID, so it has to be set before the control loads.
        /// </summary>
        private Guid _CurrentLockID;

        private ToolStripMenuItem _MapItem;

        private ToolStripMenuItem _UnmapItem;

        private ToolStripMenuItem _SwapSign;

        private ToolStripMenuItem _SetPercentage;

        private ToolStripMenuItem _viewAuditLog;

        /// <summary>
        /// Becomes LockInfo.ItemID and the "CompanyID" identity entry when the control loads.
        /// </summary>
        private int _CurrentCompanyID;

        /// <summary>
        /// Used here only for the "TaxPeriodID" entry of the identity dictionary.
        /// </summary>
        private int _CurrentTaxPeriodID;

        /// <summary>
        /// Supplies Title and is passed to CommentsController.RegisterGrid.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;

        public RTL ThisRTL;

        public TaxYear ThisLastAcceptedYear;

        private bool Editable;

        private System.ComponentModel.IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem reconToolStripMenuItem;
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem deferredTaxToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupCTLToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripDropDownButton btnAdd;
        private ToolStripMenuItem btnAddTaxYear;
        private ToolStripSeparator tssAddTaxYear;
        private ToolStripMenuItem btnAddItem;
        private ToolStripDropDownButton btnDelete;
        private ToolStripMenuItem btnDeleteTaxYear;
        private ToolStripSeparator tssDeleteTaxYear;
        private ToolStripMenuItem btnDeleteItem;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssReview;
        private ToolStripButton btnReviewComment;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator tssAccept;
        private ToolStripButton btnAccept;
        private OneClickEditSpanningDataGridView dgvRTL;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem cbcToolStripMenuItem;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;

        public Guid CurrentLockID
        {
            get
            {
                return this._CurrentLockID;
            }
            set
            {
                this._CurrentLockID = value;
            }
        }

        public int CurrentCompanyID
        {
            get
            {
                return this._CurrentCompanyID;
            }
            set
            {
                this._CurrentCompanyID = value;
            }
        }

        public int CurrentTaxPeriodID
        {
            get
            {
                return this._CurrentTaxPeriodID;
            }
            set
            {
                this._CurrentTaxPeriodID = value;
            }
        }

        /// <summary>
        /// Its ToString value is the calculation-type name passed to
        /// CommentsController.RegisterGrid.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.RTL;
            }
        }

        #endregion

        #region Constructor(s)
        /// <summary>
        /// InitializeComponent has to run first because it creates dgvRTL, which BindToDataGridView
        /// then receives.
        /// </summary>
        public RTLControl()
        {
            InitializeComponent();
            CalculationType = "TP";
            BindToDataGridView(dgvRTL);
        }

        /// <summary>
        /// Each item is inserted at index 0 in reverse order, so the menu starts Map, Un-map, Swap
        /// Sign, Set Mapping Percentage, and the audit-log item is appended last. Every call adds
        /// another copy of these items and another Opening handler, so OnLoad calls it once. The
        /// grid's ContextMenuStrip must already exist when this runs.
        /// </summary>
        private void CreateMappingMenu()
        {
            this._MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            this._MapItem.Click += MapItem_Click;
            this._UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            this._UnmapItem.Click += UnmapItem_Click;
            this._SwapSign = new ToolStripMenuItem("Swap Sign");
            this._SwapSign.Click += SwapSign_Click;
            this._SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            this._SetPercentage.Click += SetPercentage_Click;
            this._viewAuditLog = new ToolStripMenuItem("View item audit log...");
            this._viewAuditLog.Click += _viewAuditLog_Click;
            this.dgvRTL.ContextMenuStrip.Items.Insert(0, this._SetPercentage);
            this.dgvRTL.ContextMenuStrip.Items.Insert(0, this._SwapSign);
            this.dgvRTL.ContextMenuStrip.Items.Insert(0, this._UnmapItem);
            this.dgvRTL.ContextMenuStrip.Items.Insert(0, this._MapItem);
            this.dgvRTL.ContextMenuStrip.Items.Add(this._viewAuditLog);
            this.dgvRTL.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Opens a modal audit viewer limited to "RTLItem" entries whose RTLItemId equals the
        /// ItemID held in the current cell's CellTag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            new AuditViewer(new AuditLogSearchParameters(
                null,
                null,
                new List<string> { "RTLItem" },
                null,
                new Dictionary<string, object> { { "RTLItemId", (this.dgvRTL.CurrentCell.Tag as CellTag).ItemID } }
            )).ShowDialog(this);
        }

        public override string Title
        {
            get
            {
                return this.ThisCalcOptions.Title;
            }
        }

        #endregion

        /// <summary>
        /// Any exception from base loading, refresh, menu creation or comment registration goes to
        /// Program.HandleError at Medium severity and is not rethrown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                // The lock is described as a company-level lock on the "RTL" screen, keyed by the
                // current company.
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = this.CurrentCompanyID;
                LockInfo.Screen = "RTL";
                this.DoRefresh();
                // Defaults to an empty string when the company has no groups.
                string groupID = string.Empty;
                var groupIDs = ThisCompanyGroups.Select(g => g.ID.ToString());
                // Aggregate with no seed throws on an empty sequence, hence the Any check. For
                // groups 4 and 7 the result is "4,7".
                if (groupIDs.Any())
                {
                    groupID = groupIDs.Aggregate((a, b) => a + "," + b);
                }
                // Records which company, tax period, groups and window this control represents.
                this._identity = new Dictionary<string, string> { { "GroupID", groupID }, { "CompanyID", this.CurrentCompanyID.ToString() }, { "TaxPeriodID", this.CurrentTaxPeriodID.ToString() }, { "Window", "RTL" } };
                this.CreateMappingMenu();
                // Registration happens last so that ThisCalcOptions and the grid have been loaded
                // by DoRefresh.
                CommentsController.RegisterGrid(this.CalculationID, this.ThisCalcOptions, this.dgvRTL, this.CurrentCalculationType.ToString(), "Template", this.Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Lists are loaded before the grid is populated, and the base refresh runs last.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }

        /// <summary>
        /// A true result from the base check returns at once. Otherwise the request must carry
        /// RequestedWindowType "RTL" and pass IsMatch. A null matchList, a missing key or a type
        /// such as "CTL" gives false.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool result = base.CanBringToFront(matchList);
            if (result)
            {
                return true;
            }
            try
            {
                if (matchList == null || !matchList.ContainsKey("RequestedWindowType") || matchList["RequestedWindowType"] != "RTL")
                {
                    return false;
                }
                if (IsMatch(matchList))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported rather than thrown, and the method then returns the base
                // result, which is false at this point.
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
            return result;
        }
    }
}
