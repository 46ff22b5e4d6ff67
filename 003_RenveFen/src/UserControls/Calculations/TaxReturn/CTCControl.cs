/*
 * Hosts the CTC grid for one company's tax return year, as a mapping-capable control built on
 * MappableControl. The constructor binds the grid to the base class. OnLoad points LockInfo at the
 * company, calls DoRefresh, adds mapping and rebate commands to the grid's context menu, registers
 * the grid for comments and records an identity dictionary of groups, year, company and window.
 * DoRefresh calls LoadLists and then PopulateGrid(true), refreshes a ManageCfcs control if one
 * sits in the split container's second panel, and finishes with the base refresh. Ctrl+Alt+F8
 * fetches an assessable loss limitation breakdown workbook from the server and shows it in a
 * spreadsheet viewer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Reporting;
using RenveFen.Data.DB;
using RenveFen.Data.CalcOptions;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.UserControls.Base;
using SourceGrid.Cells;
using RenveFen.Helpers.Comments;
using SourceGrid;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RenveFen.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Backing field for CurrentCompanyID, with no validation on set.
        /// </summary>
        private int _companyID;

        /// <summary>
        /// OnLoad copies this into LockInfo.ItemID and the identity dictionary, so callers need to
        /// set it before the control loads.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                return _companyID;
            }
            set
            {
                _companyID = value;
            }
        }

        /// <summary>
        /// Supplies the Title and is passed to CommentsController.RegisterGrid in OnLoad, so it is
        /// read after DoRefresh has run.
        /// </summary>
        private CTCCalcOptions _thisCtcCalcOptions;

        private Currency ThisLC;
        private Currency ThisFC;
        private FixedRebate ThisFixedRebate;
        private List<CompanyIncomeCategory> ThisICs;
        private TaskHeader ThisTaskHeader;
        private TaskMessage ThisTaskMessage;
        private TRYear ThisTRYear;
        private bool _showFC = false;
        private bool Editable = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssGo;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripButton btnUp;
        private System.Windows.Forms.ToolStripButton btnDown;
        private System.Windows.Forms.ToolStripButton btnAddComment;
        private System.Windows.Forms.ToolStripButton btnAttachFile;
        private System.Windows.Forms.ToolStripButton btnCalculationDocuments;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssPrepare;
        private System.Windows.Forms.ToolStripButton btnSubmitReview;
        private System.Windows.Forms.ToolStripSeparator tssReview;
        private System.Windows.Forms.ToolStripSplitButton btnReviewComments;
        private System.Windows.Forms.ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssApprove;
        private System.Windows.Forms.ToolStripButton btnReviewed;
        private System.Windows.Forms.ToolStripButton btnApprove;
        private System.Windows.Forms.ToolStripButton btnReject;
        private System.Windows.Forms.ToolStripSeparator tssState;
        private System.Windows.Forms.ToolStripLabel tslState;
        private System.Windows.Forms.ToolStripTextBox txtState;
        private System.Windows.Forms.ToolStripSeparator tssTaxRate;
        private System.Windows.Forms.ToolStripDropDownButton btnChange;
        private System.Windows.Forms.ToolStripMenuItem btnRate;
        private System.Windows.Forms.ToolStripSeparator tssFC;
        private RenveFen.Helpers.Components.CheckedToolstripButton btnFC;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnShowMappings;
        private RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView dgvCTC;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem combinedCTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private System.Windows.Forms.ToolStripButton tsiManageCfcs;
        private System.Windows.Forms.ToolStripMenuItem combinedRTCToolStripMenuItem;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private System.Windows.Forms.ToolStripButton btnSubmitApproval;
        private System.Windows.Forms.ToolStripButton tsbTryDeCalc;

        /// <summary>
        /// Its string form is the calculation type key passed to CommentsController.RegisterGrid.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.CalculationTypeCompanyID;

        /// <summary>
        /// Designer setup has to run before BindToDataGridView, because dgvCTC is only created
        /// there.
        /// </summary>
        public CTCControl()
        {
            InitializeComponent();
            CalculationType = "TR";

            BindToDataGridView(dgvCTC);
        }

        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _SetFixedRebate;
        private ToolStripMenuItem _ChangeRebatePercentage;
        private ToolStripMenuItem _ClearFixedRebate;
        private ToolStripSeparator _RebateSeparator;
        private ToolStripMenuItem _viewAuditLog;

        /// <summary>
        /// Builds the grid's mapping, rebate and audit context menu items. OnLoad calls it once; a
        /// second call would insert another set of items and attach a second Opening handler.
        /// </summary>
        private void CreateMappingMenu()
        {
            // Create Menu Items
            _MapItem = new ToolStripMenuItem("Map Workbook Cell...");
            _MapItem.Click += MapItem_Click;
            _UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
            _UnmapItem.Click += UnmapItem_Click;
            _SwapSign = new ToolStripMenuItem("Swap Sign");
            _SwapSign.Click += SwapSign_Click;
            _SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
            _SetPercentage.Click += SetPercentage_Click;
            _SetFixedRebate = new System.Windows.Forms.ToolStripMenuItem("Set Fixed Rebate...");
            _SetFixedRebate.Click += SetFixedRebate_Click;
            _ChangeRebatePercentage = new System.Windows.Forms.ToolStripMenuItem("Change Rebate Percentage...");
            _ChangeRebatePercentage.Click += ChangeRebatePercentage_Click;
            _ClearFixedRebate = new System.Windows.Forms.ToolStripMenuItem("Clear Fixed Rebate");
            _ClearFixedRebate.Click += ClearFixedRebate_Click;
            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;
            _RebateSeparator = new System.Windows.Forms.ToolStripSeparator();

            // Add Menu Items
            dgvCTC.ContextMenuStrip.Items.Insert(0, _RebateSeparator);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ClearFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ChangeRebatePercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            // The audit log item is appended, so it sits below all existing items rather than in
            // the block above.
            dgvCTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            // Add Events
            dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Only the exact Ctrl+Alt+F8 combination opens the breakdown. Returning true marks the key
        /// as handled so it goes no further, and every other key falls through to the base
        /// handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.F8 | Keys.Control | Keys.Alt))
            {
                ShowAssessableLossLimitationBreakdown();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ShowAssessableLossLimitationBreakdown()
        {
            try
            {
                // The server call runs inside a blocking wait operation owned by the parent form.
                // It sends the tax return year ID and the current LockInfo, and returns the
                // breakdown as a byte array in spreadsheet format.
                byte[] breakdownExcel = Forms.WaitOperationManager.Instance.StartBlockingWaitOperation(FindForm(), new Utilities.IndeterminateWaitOperationTask("Loading assessable loss limitation breakdown...", "Loading..."), controller => Helpers.Utils.ServerPostCall<byte[]>("TRCTC/GetAssessableLossBreakdown", new Dictionary<string, object>() { { "TaxReturnYearId", ThisTRYear.ID }, { "LockInfo", LockInfo } }));
                DevExpress.Spreadsheet.Workbook brekdownWorkbook = new DevExpress.Spreadsheet.Workbook();
                // The bytes are loaded into an in-memory DevExpress workbook, which the viewer
                // then displays modally.
                brekdownWorkbook.LoadDocument(breakdownExcel);
                var excelForm = new Forms.Dialogs.SpreadsheetViewer();
                excelForm.DisplayWorkbook("Assessable Loss Limitation Breakdown", brekdownWorkbook);
                excelForm.ShowDialog(this);
            } catch (Exception e)
            {
                // A failure anywhere in fetching, loading or showing the workbook is reported with
                // High severity, and no viewer is left open.
                Program.HandleError(e, Program.Severity.High);
            }
        }

        private void _viewAuditLog_Click(object sender, System.EventArgs e)
        {
            // The audit viewer is limited to the CTCItem table and to the item ID in the current
            // cell's Tag, which is read as a CellTag.
            var form = new Forms.Dialogs.AuditViewer(new Data.DTO.AuditLogSearchParameters(tables: new List<string> { "CTCItem" }, extraCriteria: new Dictionary<string, object> { { "CTCItemId", (dgvCTC.CurrentCell.Tag as CellTag).ItemID } }));
            form.ShowDialog(this);
        }

        #region Base Functions
        public override string Title
        {
            get
            {
                return _thisCtcCalcOptions.Title;
            }
        }

        /// <summary>
        /// Order matters here: LockInfo is filled in before DoRefresh, so loading runs against this
        /// company's lock. DoRefresh also runs before the menu and comment registration that depend
        /// on its results.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TCTC";

                DoRefresh();
                CreateMappingMenu();
                // This registers the grid for comments, passing the calculation ID, the options,
                // the grid, the calculation type string and the Grid.
                RenveFen.Helpers.Comments.CommentsController.RegisterGrid(CalculationID, _thisCtcCalcOptions, dgvCTC, CurrentCalculationType.ToString(), "Template", Grid, this);

                // Builds a comma-joined list of the company's group IDs; for example, groups 4 and
                // 9 give "4,9".
                string groupings = String.Empty;
                List<string> groupIds = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                // Aggregate without a seed throws on an empty sequence, so with no groups the
                // value stays String.Empty.
                if (groupIds.Count > 0)
                {
                    groupings = groupIds.Aggregate((a, b) => a + "," + b);
                }
                // The identity always holds four keys: GroupID, TRYearID (the CalculationID),
                // CompanyID and Window.
                _identity = new Dictionary<string, string>() { { "GroupID", groupings } };
                _identity.Add("TRYearID", CalculationID.ToString());
                _identity.Add("CompanyID", CurrentCompanyID.ToString());
                _identity.Add("Window", "TRCTC");
            }
            catch (Exception ex)
            {
                // Any failure during load is reported with Medium severity, and the control stays
                // on screen in whatever state it reached.
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Public entry point that reloads all data shown by the control.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
            // Only the first control in Panel2 is refreshed, and it is cast to ManageCfcs.
            if (splitContainerControl1.Panel2.Controls.Count > 0) {
                (splitContainerControl1.Panel2.Controls[0] as ManageCfcs).DoRefresh();
            }
            base.DoRefresh();
        }

        #endregion

    }

}
