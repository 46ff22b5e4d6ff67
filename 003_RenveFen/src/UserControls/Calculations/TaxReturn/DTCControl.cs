/*
 * A WinForms control for the DTC tax-return calculation screen, built on MappableControl, showing
 * its data in the dgvDTC grid. The caller sets the lock, company and TR year IDs before the
 * control loads. OnLoad then fills LockInfo, refreshes the lists and grid, builds the mapping
 * identity with the company's group IDs, adds the mapping context-menu items and registers the
 * grid for comments. CanBringToFront lets an already open window answer a request for the same TR
 * year instead of a new one being opened.
 */
using DevExpress.Spreadsheet;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using RenveFen.Data;
using RenveFen.Data.Base;
using RenveFen.Data.WindowMetrics;
using RenveFen.Framework;
using RenveFen.Framework.Entities;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.GridView;
using RenveFen.Logic.Calculations;
using RenveFen.Tracer.Attributes;
using Font = DevExpress.Spreadsheet.Font;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    /// <summary>
    /// Control used by the Download Taxable Calculation screen.
    /// </summary>
    [ClassTraceAttribute(TraceLevels = TraceLevels.Release)]
    public partial class DTCControl : Base.MappableControl
    {
        #region Fields

        /// <summary>
        /// Set by the caller before loading; OnLoad copies it into LockInfo.LockID.
        /// </summary>
        private Guid _currentLockID = default(Guid);
        private int _currentCompanyID = 0;
        private int _currentTRYearID = 0;
        /// <summary>
        /// Read for the Title property and passed to CommentsController.RegisterGrid in OnLoad.
        /// </summary>
        private CalcOptions.DTCCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private TRYear ThisTRYear;
        private bool _showFC = false;
        private bool Editable = false;

        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _Rollback;
        /// <summary>
        /// Captured once in the constructor from btnMapping, so the button's original background
        /// can be restored after it has been recoloured.
        /// </summary>
        private readonly Color _savedButtonBgColour;
        #endregion

        #region Designer fields

        private System.ComponentModel.IContainer components;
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
        private ToolStripSeparator tssSplit;
        private ToolStripButton btnSplit;
        private ToolStripSeparator tssFC;
        private CheckedToolstripButton btnFC;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripMenuItem intercompanyToolStripMenuItem;
        #endregion

        #region properties

        /// <summary>
        /// Get the unique lock ID for the calculation.
        /// </summary>
        public Guid CurrentLockID
        {
            get { return this._currentLockID; }
            set { this._currentLockID = value; }
        }

        /// <summary>
        /// The ID of the Company
        /// </summary>
        public int CurrentCompanyID
        {
            get { return this._currentCompanyID; }
            set { this._currentCompanyID = value; }
        }

        /// <summary>
        /// The ID of the TRYear this object is linked to
        /// </summary>
        public int CurrentTRYearID
        {
            get { return this._currentTRYearID; }
            set { this._currentTRYearID = value; }
        }

        /// <summary>
        /// Get the underlying type of this calculation.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType { get { return CalculationSelection.DTC; } }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor that effectively lets Forms Designer work, it doesn't represent a valid calculation
        /// </summary>
        public DTCControl() : base()
        {
            // The lines below read btnMapping and dgvDTC, so the designer setup has to run first.
            this.InitializeComponent();

            // Initialise calculation base attributes
            CalculationType = "TR";

            // Save colour for future reference when showing mapping button
            _savedButtonBgColour = btnMapping.BackColor;

            BindToDataGridView(dgvDTC);
        }
        #endregion

        #region Methods

        #region Context Menu things
        /// <summary>
        /// Create the unique items for this calculation
        /// </summary>
        private void CreateContextMenu()
        {
            // Each item gets its own click handler here; the handlers' behaviour lives outside
            // this method.
            this._MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += new EventHandler(MapItem_Click);

            this._UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += new EventHandler(UnmapItem_Click);

            this._SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += new EventHandler(SwapSign_Click);

            this._SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += new EventHandler(SetPercentage_Click);

            ToolStripSeparator tssRollback = new ToolStripSeparator();

            this._Rollback = new ToolStripMenuItem("Rollback Item...");
            _Rollback.Click += new EventHandler(Rollback_Click);

            // Every insert goes at index 0 and pushes earlier ones down, so the final menu reads
            // Map, Un-map, Swap Sign, Set Mapping Percentage, separator, Rollback, followed by
            // whatever items the menu already held. Each call to this method adds six more items
            // and one more Opening handler.
            this.dgvDTC.ContextMenuStrip.Items.Insert(0, _Rollback);
            this.dgvDTC.ContextMenuStrip.Items.Insert(0, tssRollback);
            this.dgvDTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            this.dgvDTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            this.dgvDTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            this.dgvDTC.ContextMenuStrip.Items.Insert(0, _MapItem);

            this.dgvDTC.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip_Opening);
        }
        #endregion

        #region Refresh Support

        /// <summary>
        /// Obtain a generic title for this calculation based on the Calculation screen configuration
        /// </summary>
        public override string Title { get { return ThisCalcOptions.Title; } }

        /// <summary>
        /// The whole load sequence sits in one try block, so a failure part way is reported at
        /// Medium severity and leaves the control partly set up; for example, if DoRefresh throws,
        /// no context-menu items are added and the grid is not registered for comments.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                // The calculation is keyed by the TR year, while the lock below is taken on the
                // company, with CalculationType "Company" and ItemID set to the company ID.
                CalculationID = CurrentTRYearID;

                this.LockInfo.LockID = this.CurrentLockID;
                this.LockInfo.CalculationType = "Company";
                this.LockInfo.ItemID = this.CurrentCompanyID;
                this.LockInfo.Screen = "TDTC";

                // Runs before the group list and comment registration below, which read
                // ThisCompanyGroups and the populated grid.
                DoRefresh();

                // Group IDs are joined with commas: groups 4, 7 and 9 give "4,7,9". With no groups
                // the value stays empty, and the Any check is needed because Aggregate without a
                // seed throws on an empty sequence.
                var GroupList = string.Empty;
                var GroupIDs = from g in ThisCompanyGroups
                               select g.ID.ToString();

                if (GroupIDs.Any())
                    GroupList = GroupIDs.Aggregate((a, b) => a + "," + b);

                // configure the options needed for mapping
                this._identity = new Dictionary<string, string>() {
                    {"GroupID", GroupList},
                    {"TRYearID", CurrentTRYearID.ToString() },
                    {"CompanyID", CurrentCompanyID.ToString() },
                    {"Window", "TRDTC" } };

                // Called only after DoRefresh, so the grid's context menu gets its extra items
                // once loading has reached this point.
                CreateContextMenu();
                // CurrentCalculationType always yields CalculationSelection.DTC, so the grid is
                // registered under the type name "DTC" with the TR year as calculation ID.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvDTC, this.CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Order is lists first, then the grid rebuilt from them, then the base refresh.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();

            PopulateGrid(true);

            base.DoRefresh();
        }
        #endregion

        #region BringToFront Support

        /// <summary>
        /// A match from the base class is kept as is. Otherwise this window matches only when
        /// RequestedWindowType is "TRDTC" and TRYearID equals this control's year. The company ID
        /// is not compared.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            var result = base.CanBringToFront(matchList);

            try
            {
                if (!result)
                {
                    // A null match list or a missing key simply means no match, not an error.
                    if (matchList != null)
                    {
                        // drop out straight away if the match request is not for this window type
                        string valueRequestedWindowType;
                        if (matchList.ContainsKey("RequestedWindowType"))
                            valueRequestedWindowType = matchList["RequestedWindowType"];
                        else
                            valueRequestedWindowType = null;

                        // is this request for this window type?
                        if (valueRequestedWindowType == "TRDTC")
                        {
                            string value;
                            if (matchList.ContainsKey("TRYearID"))
                                value = matchList["TRYearID"];
                            else
                                value = null;

                            // The comparison is on strings: with CurrentTRYearID 42, a TRYearID of
                            // "42" matches but "042" does not. A missing key gives null, which
                            // never equals the year's text.
                            if (value == this.CurrentTRYearID.ToString())
                                result = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported rather than thrown, and whatever result was reached so far
                // is returned.
                Program.HandleError(e, Program.Severity.Medium, null);
            }

            return result;
        }
#endregion
#endregion
    }
}
