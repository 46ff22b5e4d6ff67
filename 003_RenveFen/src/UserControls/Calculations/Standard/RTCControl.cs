/*
 * A Windows Forms control that shows the RTC calculation in the dgvRTC grid. It adds mapping and
 * audit-log items to the grid's context menu and registers the grid for comments. On load it fills
 * in the lock details for the current company, refreshes the lists and the grid, and then builds
 * the context menu and an identity dictionary from the company's group IDs, the company, the tax
 * period and the window name. CanBringToFront asks the base class first and otherwise accepts only
 * requests for the "RTC" window type that IsMatch approves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        /// <summary>
        /// Fixed to RTC. OnLoad passes this value as a string to CommentsController.RegisterGrid.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get { return CalculationSelection.RTC; }
        }

        private Guid currentLockID;

      public Guid CurrentLockID
        {
            get { return currentLockID; }
            set { currentLockID = value; }
        }

        private int currentCompanyID;

      /// <summary>
      /// Must be set before the control loads, because OnLoad copies it into LockInfo.ItemID and
      /// into the CompanyID identity entry.
      /// </summary>
      public int CurrentCompanyID
        {
            get { return currentCompanyID; }
            set { currentCompanyID = value; }
        }

        /// <summary>
        /// Supplies Title and is passed to the comments registration in OnLoad.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions = new GeneralCalcOptions(0, TaxCodeEnum.GenCalcRTC);
        private Group ThisCBCGroup = new Group(PriorityGroup.GenRTCGroup, Group.GroupTypeEnum.Company);
        private bool Editable;

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem dtcToolStripMenuItem;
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
        private ToolStripMenuItem combinedCTCToolStripMenuItem;
        private ToolStripMenuItem groupCBCToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripMenuItem cbcToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnUp;
        private ToolStripButton btnDown;
        private ToolStripButton btnAddComment;
        private ToolStripButton btnAttachFile;
        private ToolStripButton btnCalculationDocuments;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssReview;
        private ToolStripSplitButton btnReviewComments;
        private ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        private OneClickEditSpanningDataGridView dgvRTC;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripMenuItem combinedRTCToolStripMenuItem;
        private ToolStripButton tsbTryDeCalc;

        /// <summary>
        /// InitializeComponent has to run first so that dgvRTC exists before it is bound.
        /// </summary>
        public RTCControl() : base()
        {
            InitializeComponent();
            this.CalculationType = "TP";
            this.BindToDataGridView(this.dgvRTC);
        }

        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;

        private ToolStripMenuItem _viewAuditLog;

        /// <summary>
        /// Each item is inserted at index 0 in reverse order, so the menu starts with Map, Un-map,
        /// Swap Sign and Set Percentage ahead of the existing items. The audit-log item is added at
        /// the end. The grid must already have a ContextMenuStrip. Calling this again would add
        /// duplicate items and a second Opening handler, so OnLoad calls it once.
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
            var separator = new ToolStripSeparator();

            dgvRTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            dgvRTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvRTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Limits the audit search to the "RTCItem" entity and the ItemID in the current cell's
        /// CellTag, with no date range or ID list. It relies on the current cell carrying a
        /// CellTag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            var auditLogSearchParameters =
            new AuditLogSearchParameters(
                default(DateTime?),
                default(DateTime?),
                new List<string>() { "RTCItem" },
                default(IEnumerable<int>),
                new Dictionary<string, object>()
                {
                { "RTCItemId", (dgvRTC.CurrentCell.Tag as CellTag).ItemID }
                }
            );
            // The viewer is modal, with this control as its owner.
            new AuditViewer(auditLogSearchParameters).ShowDialog(this);
        }

        public override string Title
        {
            get { return ThisCalcOptions.Title; }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The base load runs before the lock details are set and the grid is refreshed.
                base.OnLoad(e);
                // LockInfo is filled in before DoRefresh, so the refresh runs with company-level
                // lock details for this screen.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "RTC";
                DoRefresh();
                CreateMappingMenu();
                string str = string.Empty;
                // For groups with IDs 4 and 7 this gives "4,7". With no groups the string stays
                // empty, because Aggregate would throw on an empty sequence.
                List<string> idList = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                if (idList.Count > 0)
                {
                    str = idList.Aggregate((a, b) => a + "," + b);
                }
                this._identity = new Dictionary<string, string>() 
            {    
                   {"GroupID",str},
                   {"CompanyID", this.CurrentCompanyID.ToString()},
                   {"TaxPeriodID", this.CalculationID.ToString()},
                   {"Window", "RTC"}
            };
                // Registration comes after the grid is populated and the menu is built, so it sees
                // the loaded rows.
                CommentsController.RegisterGrid(this.CalculationID, ThisCalcOptions, dgvRTC,
                    this.CurrentCalculationType.ToString(), "Template", this.Grid, this);
            }
            catch (Exception ex)
            {
                // Any failure is reported at medium severity and not rethrown, so the steps after
                // the failing one are skipped.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        public override void DoRefresh()
        {
            // The lists are loaded before PopulateGrid(true) runs, and the base refresh comes
            // last.
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // A match from the base class wins and skips the RTC-specific checks.
            if (base.CanBringToFront(matchList))
                return true;
            try
            {
                // For example, {"RequestedWindowType":"RTC"} goes on to IsMatch. A null list, a
                // missing key or another window type returns false.
                if (matchList == null || !matchList.ContainsKey("RequestedWindowType"))
                    return false;
                else if (matchList["RequestedWindowType"] != "RTC")
                    return false;
                else if (IsMatch(matchList))
                    return true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            // Reached when IsMatch rejects the list or an exception was handled.
            return false;
        }
    }
}
