/*
 * A WinForms control that shows one tax-return grid (dgvDTC) for a single company and tax-return
 * year. The host sets CurrentCompanyID, CurrentTRYearID and CurrentLockID before the control
 * loads. OnLoad then copies these into CalculationID and LockInfo, refreshes lists and grid,
 * builds the identity dictionary, adds the mapping menu items and registers the grid for comments.
 * CanBringToFront lets a request for the same window type and year reuse this instance. Errors
 * during load or matching go to Program.HandleError instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.Layout;
using Newtonsoft.Json.Linq;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Framework;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : MappableControl
    {
        public DTCControl()
        {
            InitializeComponent();
            CalculationType = "TR";

            // Captured only after InitializeComponent, because btnMapping is null until the
            // designer code creates it.
            _savedButtonBgColour = btnMapping.BackColor;
            // Needs dgvDTC to exist, so it must stay after InitializeComponent.
            BindToDataGridView(dgvDTC);

        }

        /// <summary>
        /// Called once from OnLoad and needs dgvDTC.ContextMenuStrip to be non-null. Calling it
        /// again would insert duplicate items and subscribe Opening a second time.
        /// </summary>
        private void CreateContextMenu()
        {
            // Add custom menu items
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += MapItem_Click;
            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += UnmapItem_Click;
            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += SwapSign_Click;
            _SetPercentage =new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += SetPercentage_Click;
            var myMenuSeparator = new ToolStripSeparator();
            _Rollback = new ToolStripMenuItem("Rollback Item...");
            _Rollback.Click += Rollback_Click;

            // Add the menu items to the context menu. (Assumes you already have a context menu assigned.)
            dgvDTC.ContextMenuStrip.Items.Insert(0, _Rollback);
            // Each insert at index 0 pushes the earlier ones down, so the final top-down order is
            // Map, Un-map, Swap Sign, Set Mapping Percentage, separator, Rollback, then the grid's
            // existing items.
            dgvDTC.ContextMenuStrip.Items.Insert(0, myMenuSeparator);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvDTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            // Add an event handler to customize the menu before it is shown.
            dgvDTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;


        }

        /// <summary>
        /// Null until CreateContextMenu runs during OnLoad.
        /// </summary>
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _Rollback;
        private readonly Color _savedButtonBgColour;
        private Guid _currentLockID;

        /// <summary>
        /// Read once in OnLoad into LockInfo.LockID, so it must be set before the control loads;
        /// later changes are not copied there.
        /// </summary>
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

        /// <summary>
        /// Must be set before load, since OnLoad copies it into LockInfo.ItemID and the identity
        /// dictionary.
        /// </summary>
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
        /// Must be set before load; OnLoad uses it as CalculationID, and CanBringToFront compares
        /// against it.
        /// </summary>
        public int CurrentTRYearID
        {
            get
            {
                return _currentTRYearID;
            }
            set
            {
                _currentTRYearID = value;
            }
        }

        private int _currentCompanyID;
        private int _currentTRYearID;

        /// <summary>
        /// Its ToString() value is passed to CommentsController.RegisterGrid as the grid's
        /// calculation type.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.TaxReturns;
            }
        }

        /// <summary>
        /// Reading Title while ThisCalcOptions is still null throws a NullReferenceException.
        /// </summary>
        public override string Title {
            get {
                return ThisCalcOptions.Title;
            }
        }

        private DTCCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private TRYear ThisTRYear;
        private bool _showFC;


        private bool Editable;

        private IContainer components;
        private OneClickEditSpanningDataGridView dgvDTC;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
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
        private ToolStripSeparator tssFC;
        private CheckedToolstripButton btnFC;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripMenuItem intercompanyToolStripMenuItem;

        protected override void OnLoad(EventArgs e)
        {
            string groupIdsString;
            IEnumerable<string> groupIds;
            try
            {
                // base.OnLoad runs first; the lock and calculation setup come after it.
                base.OnLoad(e);

                // CalculationID holds the year ID, while the lock is scoped to the company: type
                // "Company", item = company ID, screen "TDTC".
                CalculationID = CurrentTRYearID;
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TDTC";

                DoRefresh();

                groupIdsString = string.Empty;
                // Joins group IDs with commas; for groups 4 and 9 the result is "4,9".
                groupIds = ThisCompanyGroups.Select(g => g.ID.ToString());
                // Aggregate without a seed throws InvalidOperationException on an empty sequence,
                // so a company with no groups keeps the empty string.
                if (groupIds.Any())
                {
                    groupIdsString = groupIds.Aggregate((a, b) => a + "," + b);
                }

                // "TRDTC" here is the same value CanBringToFront compares against
                // RequestedWindowType.
                this._identity = new Dictionary<string, string>
                {
                    {"GroupID", groupIdsString},
                    {"TRYearID", CurrentTRYearID.ToString()},
                    {"CompanyID", CurrentCompanyID.ToString()},
                    {"Window", "TRDTC"}
                };

                CreateContextMenu();

                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvDTC, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception exc)
            {
                // An exception here is reported at medium severity and swallowed, and the
                // remaining steps are skipped. If DoRefresh throws, no context menu is built and
                // no comment registration happens.
                Program.HandleError(exc, Program.Severity.Medium, null);
            }
        }

        public override void DoRefresh()
        {
            // Lists load before the grid is populated, and base.DoRefresh runs last.
            LoadLists();

            PopulateGrid(true);
            base.DoRefresh();
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            bool result;
            // The base decision wins; the check below only runs when the base declines.
            result = base.CanBringToFront(matchList);

            try
            {
                if (!result)
                {
                    // The null and ContainsKey checks avoid a NullReferenceException and a
                    // KeyNotFoundException. With CurrentTRYearID 17, the entries
                    // RequestedWindowType "TRDTC" and TRYearID "17" give true, but "017" does not,
                    // because this is an exact string comparison. Only window type and year ID are
                    // compared here.
                    if (matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "TRDTC")
                        if (matchList.ContainsKey("TRYearID") && matchList["TRYearID"] == CurrentTRYearID.ToString())
                            result = true;
                }
            }
            catch (Exception exc)
            {
                // On an exception, result keeps whatever the base returned.
                Program.HandleError(exc, Program.Severity.Medium, null);
            }

            return result;
        }
    }
}
