/*
 * A WinForms control shows the RTC grid for one company and tax period, with dgvRTC handed to the
 * MappableControl base for binding. On load it scopes the lock to the company, fills lists and the
 * grid, and adds mapping and audit-log entries to the grid's context menu. It also stores an
 * identity dictionary of group, company and period keys and registers the grid for comments.
 * Refresh events from other windows are filtered by their keys and by IsMatch to decide whether to
 * reload the grid once or move the selection to a given item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Logic;
using RenveFen.Logic.Extensions;
using RenveFen.Client.Forms.Dialogs;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        private Guid _currentLockID;
        /// <summary>
        /// CurrentCompanyID has to be set before the control loads, because OnLoad copies it into
        /// LockInfo.ItemID and into the identity dictionary.
        /// </summary>
        private int _currentCompanyID;

        public Guid CurrentLockID
        {
            get
            {
                return _currentLockID;
            }
            set
            {
                _currentLockID = value;
            }
        }

        public int CurrentCompanyID
        {
            get
            {
                return _currentCompanyID;
            }
            set
            {
                _currentCompanyID = value;
            }
        }

        /// <summary>
        /// Title reads ThisCalcOptions.Title directly, so reading Title while this field is null
        /// raises a NullReferenceException.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        private Group ThisCBCGroup;

        private bool Editable;

        /// <summary>
        /// These items are built in CreateMappingMenu during OnLoad and stay null until then.
        /// </summary>
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        private System.ComponentModel.IContainer components;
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
        private ToolStripMenuItem groupCTLToolStripMenuItem;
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
        private OneClickEditSpanningDataGridView dgvRTC;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripMenuItem combinedRTCToolStripMenuItem;
        private ToolStripButton tsbTryDeCalc;

        /// <summary>
        /// The base sees this control as CalculationLBM, and the enum's string form is also passed
        /// to the comments controller as the grid type.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType { get { return CalculationSelection.CalculationLBM; } }

        /// <summary>
        /// The designer builds dgvRTC first, so it exists by the time it is bound to the base.
        /// </summary>
        public RTCControl()
        {
            InitializeComponent();
            CalculationType = "TP";
            BindToDataGridView(dgvRTC);
        }

        #region Menu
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

            ToolStripSeparator tsSeparator = new ToolStripSeparator();

            // Each Insert at index 0 pushes earlier entries down, so inserting in reverse leaves
            // Map, Un-map, Swap Sign, Set Percentage at the top of the existing menu; dgvRTC must
            // already have a ContextMenuStrip.
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvRTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            // The audit-log entry is appended, so it appears after any existing context menu
            // items.
            dgvRTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvRTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            // The audit search is restricted to the class "RTCItem" and to the RTCItemId of the
            // current cell; every other search parameter is passed as null.
            var klass = new List<string> { "RTCItem" };
            // The current cell must exist and carry a CellTag, since item.ItemID is read without a
            // null check.
            var item = dgvRTC.CurrentCell.Tag as CellTag;
            var dictionary = new Dictionary<string, object>();
            dictionary.Add("RTCItemId", item.ItemID);
            // Shown modally with this control as owner, so the grid waits until the viewer closes.
            new AuditViewer(
                new AuditLogSearchParameters(
                    null, null, klass, null,
                    dictionary
                    )).ShowDialog(this);
        }

        #endregion

        public override string Title
        {
            get
            {
                return ThisCalcOptions.Title;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // The base load runs first, and the lock fields are set before DoRefresh so
                // refresh sees the company-level lock for screen "RTC".
                base.OnLoad(e);

                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "RTC";

                DoRefresh();
                // The menu is built once per load, which also attaches the Opening handler only
                // once.
                CreateMappingMenu();

                var _GroupStr = string.Empty;
                var _GroupList = (ThisCompanyGroups.Select(g => g.ID.ToString())).ToList();

                // Aggregate throws on an empty sequence, hence the count check; with groups 3 and
                // 7 the string becomes "3,7", and with none it stays empty.
                if (_GroupList.Count > 0)
                {
                    _GroupStr = _GroupList.Aggregate((a, b) => a + "," + b);
                }

                _identity = new Dictionary<string, string>()
                {
                    {"GroupID", _GroupStr},
                    {"CompanyID", CurrentCompanyID.ToString()},
                    {"TaxPeriodID", CalculationID.ToString()},
                    {"Window", "RTC"}
                };

                // Registration happens after DoRefresh, so the comments controller receives an
                // already populated grid.
                Helpers.Comments.CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvRTC, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                // Errors are reported at medium severity and not rethrown, so a failure part way
                // through leaves the control only partly set up.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        public override void DoRefresh()
        {
            // Lists load before the grid is populated, and the base refresh runs last.
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // A match from the base wins; otherwise only a comment navigation request for the
            // "RTC" window that passes IsMatch brings this control forward.
            if (base.CanBringToFront(matchList))
                return true;
            try
            {
                #region Comment Navigation
                // Each guard returns false, so a missing or different RequestedWindowType never
                // matches.
                if (matchList is null) return false;
                if (!matchList.ContainsKey("RequestedWindowType")) return false;
                if (matchList["RequestedWindowType"] != "RTC") return false;
                if (IsMatch(matchList)) return true;
                #endregion Comment Navigation

            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return false;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                if (e.Objects == null) return;

                // The flags gather every reason from one event, so the grid is reloaded at most
                // once per event.
                var RepopGrid = false;
                var SelectCell = false;

                // Mapping value updates only count when the event's keys match this control's
                // identity.
                if ((e.Objects.ContainsKey("UPDATE-MAPPING-VALUES")) && IsMatch(e.Objects))
                {
                    RepopGrid = true;
                }

                if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID"))
                {
                    // The period is compared as text, so the event must carry CalculationID in its
                    // plain ToString form.
                    if (e.Objects["TaxPeriodID"] == CalculationID.ToString())
                    {
                        RepopGrid = true;
                    }
                }

                // Navigation requests select a cell but do not by themselves reload the grid.
                if ((e.Objects.ContainsKey("RTC-NAVIGATE")) && IsMatch(e.Objects))
                {
                    SelectCell = true;
                }

                var uniqueGridId = string.Empty;
                if (e.Objects.ContainsKey("Window"))
                {
                    uniqueGridId = e.Objects["Window"];

                    // If it's not a comment navigation event, exit
                    if (!(uniqueGridId == "CTC" || uniqueGridId == "AccGeneralComments" || uniqueGridId == "AccAttachments" || uniqueGridId == "AccReviewComments"))
                        return;

                    //Here for diff window types Review comment contains only CalculationID and CalculationType
                    if (uniqueGridId == "AccReviewComments")
                    {
                        // Review comment events are matched on CalculationType "RTC" and
                        // CalculationID rather than on TaxPeriodID; a missing key throws and lands
                        // in the catch below.
                        var calcType = e.Objects["CalculationType"];
                        var calcId = e.Objects["CalculationID"];

                        if (calcType == "RTC" && calcId == CalculationID.ToString())
                            RepopGrid = true;

                    }
                    else if (e.Objects.ContainsKey("TaxPeriodID"))
                    {
                        // For the other comment windows the TaxPeriodID value decides the match
                        // against this calculation.
                        uniqueGridId = e.Objects["TaxPeriodID"];

                        if (uniqueGridId == CalculationID.ToString())
                            RepopGrid = true;
                    }


                }

                if (RepopGrid)
                {
                    DoRefresh();
                }

                // Selection runs after any reload, so it acts on the repopulated grid.
                if (SelectCell)
                {
                    // ItemID arrives as a string and is converted to long; a value that does not
                    // parse throws and is handled below.
                    var itemId = Convert.ToInt64(e.Objects["ItemID"]);
                    var qualifier = e.Objects["Qualifier"];
                    this.SelectCell(itemId, Convert.ToString(qualifier));
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
    }
}
