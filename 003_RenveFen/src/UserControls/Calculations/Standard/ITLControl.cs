/*
 * Hosts one calculation screen as a Windows Forms control built around a single spanning data
 * grid, tied to a company and tax period. The constructor builds the designer components and binds
 * the grid. On load, it fills lock details from the current lock, company and screen name, and
 * refreshes the data. It then builds an identity map from the company's groups, company and tax
 * period, adds the mapping and audit-log entries to the grid's context menu, and registers the
 * grid for comments. Each refresh reloads the lists before repopulating the grid and then defers
 * to the base refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using RenveFen.HelperMethods;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Calculations;
using RenveFen.UserControls.Grids;
using RenveFen.Framework;
using RenveFen.Framework.ViewComponents;
using RenveFen.Data.DTO;
using RenveFen.Data.CalcOptions;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using RenveFen.Framework.ODataService;
using DevExpress.XtraEditors;
using RenveFen.HelperMethods.Excel.Common;
using RenveFen.HelperMethods.Excel;


namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class ITLControl:MappableControl
	{
		/// <summary>
		/// Source of the control's Title, so it has to be set before Title is read.
		/// </summary>
		GeneralCalcOptions ThisCalcOptions;
		private TaxYear ThisLastAcceptedYear;
		private Currency ThisLC;
		private Currency ThisFC;
		private bool _showFC;
		private bool Editable;

        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        private System.ComponentModel.IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem combinedITLToolStripMenuItem;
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
        private ToolStripSeparator tssFC;
        private RenveFen.Helpers.Components.CheckedToolstripButton btnFC;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        private OneClickEditSpanningDataGridView dgvITL;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;

        /// <summary>
        /// Copied into LockInfo.LockID during OnLoad, so callers set it before the control is
        /// loaded.
        /// </summary>
        private Guid _currentLockID;
        public Guid CurrentLockID
        {
            get { return _currentLockID; }
            set { _currentLockID = value; }
        }
        /// <summary>
        /// Used both as the lock's item ID and as the CompanyID entry of the identity map built on
        /// load.
        /// </summary>
        private int _currentCompanyID;
        public int CurrentCompanyID
        {
            get { return _currentCompanyID; }
            set { _currentCompanyID = value; }
        }
        private int _currentTaxPeriodID;
        public int CurrentTaxPeriodID
        {
            get { return _currentTaxPeriodID; }
            set { _currentTaxPeriodID = value; }
        }

        protected override CalculationSelection CurrentCalculationType
        {
            get { return CalculationSelection.ITL; }
        }

        /// <summary>
        /// InitializeComponent has to run first because it creates dgvITL, which is bound on the
        /// next lines.
        /// </summary>
        public ITLControl()
        {
            InitializeComponent();
            CalculationType = "TP";
            BindToDataGridView(this.dgvITL);
        }

        /// <summary>
        /// Each Insert at index 0 pushes earlier items down, so inserting in reverse order leaves
        /// Map, Un-map, Swap Sign and Set Percentage at the top, in that order, ahead of the grid's
        /// existing items. The audit-log entry is appended at the end. OnLoad calls this once; a
        /// second call would add the items and the Opening handler again.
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


            this.dgvITL.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            this.dgvITL.ContextMenuStrip.Items.Insert(0, _SwapSign);
            this.dgvITL.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            this.dgvITL.ContextMenuStrip.Items.Insert(0, _MapItem);
            this.dgvITL.ContextMenuStrip.Items.Add(_viewAuditLog);

            this.dgvITL.ContextMenuStrip.Opening += ContextMenuStrip_Opening;

        }

        /// <summary>
        /// Requires the current cell's Tag to be a CellTag, because its ItemID is what the audit
        /// search uses.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            var currentItemID = (dgvITL.CurrentCell.Tag as CellTag).ItemID;

            // The search is narrowed to the "ITLItem" entity and the ITLItemId of the selected
            // cell; the remaining criteria are passed as null.
            var asl = new RenveFen.Forms.Dialogs.AuditViewer(new AuditLogSearchParameters(null, null, new List<String> { "ITLItem" }, null, new Dictionary<string, object> { { "ITLItemId", currentItemID } }));
            asl.ShowDialog(this);
        }

        public override string Title
        {
            get
            {
                return ThisCalcOptions.Title;
            }
        }

        /// <summary>
        /// Any exception during loading is passed to Program.HandleError at medium severity instead
        /// of reaching the caller, so a failed load leaves the control partly set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "ITL";

                // Runs before ThisCompanyGroups is read below and before the menu and comment
                // registration, so those steps see freshly loaded data.
                DoRefresh();

                string gIDs = string.Empty;
                var igs = from g in ThisCompanyGroups
                          select g.ID.ToString();
                // Aggregate with no seed throws on an empty sequence, so this check leaves gIDs
                // empty when there are no groups. For example, groups with IDs 4 and 9 yield
                // "4,9".
                if (igs.Any())
                {
                    gIDs = igs.Aggregate((a, b) => (a + "," + b));
                }
                this._identity = new Dictionary<string, string> 
                {
                    { "GroupID", gIDs }, 
                    { "CompanyID", CurrentCompanyID.ToString() }, 
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    {"Window","ITL"}
                };
                // Depends on the grid's ContextMenuStrip already existing, since the new items are
                // inserted into it.
                CreateMappingMenu();
                CommentsController.RegisterGrid(this.CalculationID, this.ThisCalcOptions, dgvITL, "ITL", "Template", this.Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// LoadLists runs first so that the grid is repopulated against current lists, and
        /// base.DoRefresh runs only after the grid has been filled.
        /// </summary>
        public override void DoRefresh()
        {

            LoadLists();

            PopulateGrid(refreshOnly: true);

            base.DoRefresh();
        }
    }
}
