/*
 * Shows the carbon tax calculation grid for the current tax period and its toolbar of menu items
 * that open related views. The constructor builds a period client and sets up the grid's error
 * handling, warning-icon painting and button images. On load the control sets lock info and
 * refreshes the grid, then hooks the context menu and builds an identity map from the company's
 * groups and tax period. If a shortcut name is pending, it starts a timer whose first tick opens
 * the matching view through that view's menu click handler, then clears the shortcut. Both refresh
 * paths load lists, redraw the grid and call the base refresh; they differ only in whether
 * supplied data is passed in.
 */
namespace RenveFen.Client.UserControls.Calculations.CarbonX
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using RenveFen.Client.Forms.Dialogs;
    using RenveFen.Client.Helpers;
    using RenveFen.Client.Properties;
    using RenveFen.Client.UserControls.Base;
    using RenveFen.Client.WebApiClient;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Utilities;

    /// <summary>
    /// User control for Carbon Tax Calculation (CTC) management.
    /// </summary>
    public partial class CarbonTaxControl : MappableControl
    {
        /// <summary>
        /// Backing field that CurrentPeriodId reads and writes with no checks.
        /// </summary>
        private int currentPeriodId;
        /// <summary>
        /// Created once in the constructor from the current server URL and an HTTP client built
        /// with the program's instance token.
        /// </summary>
        private readonly CarbonXPeriodClient _periodClient;
        private CarbonXControlDto _dto = null;
        private (TaskHeader taskHeader, TaskMessage taskMessage) _currentTaskInformation;
        private bool Editable;

        /// <summary>
        /// Designer-created components; the handlers below reach the grid and the toolbar items
        /// through these fields.
        /// </summary>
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
        private ToolStripSeparator tssPrepare;
        private ToolStripButton btnSubmitReview;
        private ToolStripSeparator tssReview;
        private ToolStripSplitButton btnReviewComments;
        private ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
        private ToolStripSeparator tssApprove;
        private ToolStripButton btnReviewed;
        private ToolStripButton btnApprove;
        private ToolStripButton btnReject;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripSeparator tssClone;
        /// <summary>
        /// Grid that the constructor and the load code use for cell painting, error handling, the
        /// context menu and the audit log lookup.
        /// </summary>
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvCTC;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripMenuItem combinedRTCToolStripMenuItem;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private ToolStripButton btnSubmitApproval;
        private ToolStripMenuItem pDFToolStripMenuItem;

        /// <summary>
        /// Gets or sets the current period id.
        /// </summary>
        public int CurrentPeriodId
        {
            get => currentPeriodId;
            set => currentPeriodId = value;
        }

        /// <summary>
        /// Gets the current calculation type.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            // Fixed value: this control reports the CTC selection in every state.
            get { return CalculationSelection.CTC; }
        }

        /// <summary>
        /// Calculation options for CarbonX.
        /// </summary>
        private CarbonxCalcOptions _calcOptions = new CarbonxCalcOptions();

        /// <summary>
        /// Timer to emulate single click.
        /// </summary>
        private System.Windows.Forms.Timer AutoOpenWindow_Timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Warning image.
        /// </summary>
        private static Bitmap warningImage;

        /// <summary>
        /// InitializeComponent must run first, because the lines after it use dgvCTC and the
        /// toolbar buttons that it creates.
        /// </summary>
        public CarbonTaxControl()
        {
            this.InitializeComponent();
            this.CalculationType = "TP";
            _periodClient = new CarbonXPeriodClient(ConnectionUtils.CurrentServerUrl, ConnectionUtils.BuildHttpClient(Program.InstanceToken, ConnectionUtils.CurrentServerUrl));
            // An empty DataError handler keeps the DataGridView from showing its default error
            // dialog when a cell value can't be formatted or parsed.
            dgvCTC.DataError += (sender, args) => { };
            // The field is static, so every construction overwrites the one bitmap that all
            // instances share in CustomImagePainting.
            warningImage = Resources.warning;
            this.dgvCTC.CellPainting += CustomImagePainting;

            // The ?? keeps the designer image on each button when the matching OverviewControl
            // bitmap is null.
            this.btnApprove.Image = OverviewControl._approvedBitmap ?? this.btnApprove.Image;
            this.btnReject.Image = OverviewControl.NeedsAdjustmentsBitmap ?? this.btnReject.Image;
            this.btnReviewed.Image = OverviewControl._reviewedBitmap ?? this.btnReviewed.Image;
        }

        /// <summary>
        /// Paint Tier level on a cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomImagePainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells come through with a row or column index of -1, so they are painted by
            // the grid itself.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                if (sender is DataGridView dataGridView)
                {
                    DataGridViewCell cell = dataGridView[e.ColumnIndex, e.RowIndex];

                    // Check if the cell has the custom image in its Tag
                    if (cell.Tag != null)
                    {
                        // The 'as' cast gives null for tags of any other type, so only cells
                        // tagged with a CellTag whose TagType is exactly "TierTextWithTooltip" get
                        // the icon.
                        var cellTag = cell.Tag as CellTag;
                        if (cellTag is not null && cellTag.Cell.TagType == "TierTextWithTooltip")
                        {
                            // The full default cell is painted first so the icon drawn next sits
                            // on top of the background and text.
                            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
                            // The icon is 10 by 10 pixels, placed 5 px in from the left and 15 px
                            // above the bottom; for bounds X=100, Y=40 and height 22 it is drawn
                            // at (105, 47).
                            e.Graphics.DrawImage(warningImage, e.CellBounds.X + 5, e.CellBounds.Y + e.CellBounds.Height - 15, 10, 10);
                            // Setting Handled stops the grid's own painting for this cell, which
                            // was already painted above before the icon was drawn.
                            e.Handled = true;  // Prevent default painting
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deal with right click shortcut menu.
        /// </summary>
        private void CreateMappingMenu()
        {
            // Each call adds one more subscription, so the handler would run once per call; OnLoad
            // calls this once. It expects the grid to have a ContextMenuStrip.
            this.dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            // Opens a modal audit viewer filtered to CTCItem entries whose CTCItemId matches the
            // current cell's tag. It expects the current cell to carry a CellTag; if it doesn't,
            // reading ItemID throws.
            new RenveFen.Client.Forms.Dialogs.AuditViewer(new RenveFen.Data.DTO.AuditLogSearchParameters(
                null,
                null,
                new List<string>() { "CTCItem" },
                null,
                new Dictionary<string, object> { { "CTCItemId", (this.dgvCTC.CurrentCell.Tag as CellTag).ItemID } })).ShowDialog(this);
        }

        /// <summary>
        /// Gets the title of the control.
        /// </summary>
        public override string Title => _calcOptions.Title;

        /// <summary>
        /// Handler for control load.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Any exception below goes to Program.HandleError at medium severity and skips the
            // remaining load steps, so it doesn't escape OnLoad.
            try
            {
                base.OnLoad(e);
                // Lock info is set before the refresh, so the lock state already names this
                // company-level CTC screen when the grid loads.
                LockInfo.CalculationType = "Company";
                LockInfo.Screen = "CTC";
                this.DoRefresh();
                this.CreateMappingMenu();

                string s = string.Empty;

                // Group IDs are collected as strings to build a comma-separated list.
                var groupList = this.ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();

                if (groupList.Count > 0)
                {
                    // Aggregate throws on an empty sequence, so the count check guards it; IDs 3,
                    // 7 and 12 give "3,7,12", and no groups leaves s empty.
                    s = groupList.Aggregate((a, b) => string.Format("{0},{1}", a, b));
                }

                // Identity pairs the joined group IDs and the tax period ID with the window name
                // "CarbonTaxCalc".
                this._identity = new Dictionary<string, string>() { { "GroupID", s }, { "TaxPeriodID", this.ThisTaxPeriod.ID.ToString() }, { "Window", "CarbonTaxCalc" } };

                if (Program.Shortcut_Show_Control.Length > 0)
                {
                    // The WinForms timer ticks on the UI thread after OnLoad has returned, so the
                    // requested view opens only after loading has run.
                    this.AutoOpenWindow_Timer.Interval = 250;
                    this.AutoOpenWindow_Timer.Tick += AutoOpenDoc;
                    this.AutoOpenWindow_Timer.Enabled = true;

                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
            }
        }

        /// <summary>
        /// Handler for click on different window (auto-open type).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AutoOpenDoc(object sender, EventArgs e)
        {
            // The timer is disabled first so the dispatch runs only once, even though it was
            // started with a repeating interval.
            this.AutoOpenWindow_Timer.Enabled = false;

            // Each name is compared exactly and case-sensitively, and a name that matches nothing
            // opens no view. Both "group>CbCR" and "group>RTC" go to the combined RTC handler.
            if (Program.Shortcut_Show_Control == "workbook")
                workbookToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "dtc")
                dtcToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "itl")
                itlToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "recon")
                reconToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "glrecon")
                glReconToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "disclosure>income_statement")
                incomeStatementToolStripMenuItem_Click_1(null, null);

            if (Program.Shortcut_Show_Control == "disclosure>deferred_tax")
                deferredTaxToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "group>income_statement")
                groupISToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "group>deferred_tax")
                groupDTToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "group>income_tax_liability")
                groupCTLToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "group>combined_CTC")
                combinedCTCToolStripMenuItem_Click(null, null);
            
            if (Program.Shortcut_Show_Control == "group>CbCR")
                combinedRTCToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "journal")
                journalToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "trial_balance")
                trialBalanceToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "CbCR")
                cbcToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "RTC")
                rtcToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "RTL")
                rtlToolStripMenuItem_Click(null, null);

            if (Program.Shortcut_Show_Control == "group>RTC")
                combinedRTCToolStripMenuItem_Click(null, null);


            // The shortcut is cleared so that a later load of this or another control does not
            // open the same view again.
            Program.Shortcut_Show_Control = "";
        }

        /// <summary>
        /// Handler for control refresh.
        /// </summary>
        public override void DoRefresh()
        {
            // Passes null, not supplied data, to LoadLists, then redraws the grid before the base
            // refresh runs.
            LoadLists(null);
            this.PopulateGrid(doRedraw: true);
            base.DoRefresh();
        }
        /// <summary>
        /// Follows the same sequence as DoRefresh but passes the caller's DTO to LoadLists.
        /// </summary>
        public void DoRefreshWithData(RenveFen.Data.DTO.CarbonX.CarbonXControlDto providedData)
        {
            this.LoadLists(providedData);
            this.PopulateGrid(doRedraw: true);
            base.DoRefresh();
        }
    }
}
