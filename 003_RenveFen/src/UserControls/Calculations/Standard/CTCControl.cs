/*
 * Hosts the grid and toolbar for one tax provision calculation ("TP"), keeping per-calculation
 * state such as company, calculation header, options, currencies, rebate and income categories in
 * instance fields. Ctrl+Alt+F8 and Ctrl+Alt+F9 are intercepted before normal key routing. F8
 * fetches a breakdown workbook from the server behind a blocking wait dialog and opens it in a
 * modal spreadsheet viewer. F9 hands off to DoRefreshWithCapexBreakdowns. CreateMappingMenu
 * extends the grid's context menu with mapping, rebate and audit-log items, and Title reads from
 * the loaded calculation options.
 */
namespace RenveFen.UserControls.Calculations.Standard
{
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Formulas;
    using DevExpress.XtraBars;
    using System;
    using System.Collections.Generic;
    using System.Security.AccessControl;
    using System.Threading;
    using System.Windows.Forms;
    using RenveFen.Data;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.DTO;
    using RenveFen.Data.Utils;
    using RenveFen.Features.GuidedWorkflow;
    using RenveFen.Forms;
    using RenveFen.Forms.Dialogs;
    using RenveFen.Helpers;
    using RenveFen.Helpers.Extensions;
    using RenveFen.Helpers.GridView;
    using RenveFen.Helpers.GridView.GridViewExtensions;
    using RenveFen.UserControls.Base;
    using RenveFen.UserControls.Base.ExportChoosers;
    using RenveFen.UserControls.Deferred;
    using RenveFen.Utilities;

    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Backing fields for the two public ID properties, which store any value with no
        /// validation or change notification.
        /// </summary>
        private int _currentCompanyID;
        private int _currentCalcHeaderID;
        private CTCCalcOptions ThisCTCCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private FixedRebate ThisFixedRebate;
        /// <summary>
        /// Income categories for the company, kept in the only public field of this group.
        /// </summary>
        public List<CompanyIncomeCategory> ThisICs;
        private TaskHeader ThisTaskHeader;
        private TaskMessage ThisTaskMessage;
        private CBC ThisCBC;
        private Group ThisCBCGroup;
        /// <summary>
        /// Fully qualified because both RenveFen.Data and DevExpress.Spreadsheet are imported and
        /// each defines a Workbook type; this one is the RenveFen.Data type, not the DevExpress one
        /// used for the loss breakdown.
        /// </summary>
        private RenveFen.Data.Workbook capexBreakdown;
        private bool _showFC;
        private bool Editable;

        public int CurrentCompanyID
        {
            get
            {
                return this._currentCompanyID;
            }
            set
            {
                this._currentCompanyID = value;
            }
        }

        public int CurrentCalcHeaderID
        {
            get
            {
                return this._currentCalcHeaderID;
            }
            set
            {
                this._currentCalcHeaderID = value;
            }
        }

        /// <summary>
        /// Fixed at TaxProvision for this control, whatever string is later assigned to
        /// CalculationType.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType
        {
            get
            {
                return CalculationSelection.TaxProvision;
            }
        }

        /// <summary>
        /// Context-menu items stay null until CreateMappingMenu builds them and wires their Click
        /// handlers.
        /// </summary>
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
        /// Created in the constructor instead of by the designer field list.
        /// </summary>
        private System.Windows.Forms.Timer AutoOpenWindow_Timer;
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
        private ToolStripSeparator tssTaxRate;
        private ToolStripDropDownButton btnChange;
        private ToolStripMenuItem btnRate;
        private ToolStripMenuItem btnIncomeCategories;
        private ToolStripSeparator tssFC;
        private RenveFen.Helpers.Components.CheckedToolstripButton btnFC;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnShowMappings;
        private ToolStripSeparator tssClone;
        private ToolStripButton btnClone;
        private OneClickEditSpanningDataGridView dgvCTC;
        private ToolStripMenuItem selectICsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem editICsToolStripMenuItem;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripButton tsiManageCfcs;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private ToolStripMenuItem combinedRTCToolStripMenuItem;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private ToolStripButton btnSubmitApproval;
        private ToolStripButton tsbTryDeCalc;
        private ToolStripButton btnDownloadworkbook;
        private ToolStripButton btnUploadWorkbook;

        public CTCControl()
        {
            // The timer is built before InitializeComponent runs, so it already exists while that
            // method executes.
            this.AutoOpenWindow_Timer = new System.Windows.Forms.Timer();
            this.InitializeComponent();
            // Set after InitializeComponent, so the "TP" code is in place once the designer setup
            // has finished.
            this.CalculationType = "TP";
        }

        /// <summary>
        /// The comparison is exact: Ctrl+Alt+F8 matches, but Ctrl+Shift+Alt+F8 carries the extra
        /// Shift flag, fails both tests and falls through to the base handler. Returning true marks
        /// the key as handled, so it goes no further.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.F8 | Keys.Control | Keys.Alt))
            {
                this.ShowAssessableLossLimitationBreakdown();
                return true;
            }
            if (keyData == (Keys.F9 | Keys.Control | Keys.Alt))
            {
                this.DoRefreshWithCapexBreakdowns();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Requests the assessable loss limitation breakdown as raw spreadsheet bytes for the
        /// current tax period and shows it read-only in a modal viewer.
        /// </summary>
        private void ShowAssessableLossLimitationBreakdown()
        {
            byte[] wbBytes;
            DevExpress.Spreadsheet.Workbook wb;
            try
            {
                // Runs the server post under an indeterminate wait indicator owned by the parent
                // form and returns its byte array result. The request sends the tax period ID
                // together with the control's LockInfo.
                wbBytes = WaitOperationManager.Instance.StartBlockingWaitOperation(
                FindForm(),
                new IndeterminateWaitOperationTask("Loading assessable loss limitation breakdown...", "Loading..."),
                controller => RenveFen.Helpers.Utils.ServerPostCall<byte[]>("CTC/GetAssessableLossBreakdown", new Dictionary<string, object>()
                {
                    { "TaxPeriodID", ThisTaxPeriod.ID },
                    { "LockInfo", LockInfo },
                }));

                // The bytes are loaded into a DevExpress in-memory workbook, which the viewer then
                // displays under a fixed caption.
                wb = new DevExpress.Spreadsheet.Workbook();
                wb.LoadDocument(wbBytes);

                SpreadsheetViewer form = new SpreadsheetViewer();
                form.DisplayWorkbook("Assessable Loss Limitation Breakdown", wb);
                // Modal, so this method does not return until the viewer is closed.
                form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                // A failure in the server call, the document load or the dialog is reported at
                // High severity, and no viewer is left open.
                Program.HandleError(ex, Program.Severity.High);
            }
        }

        /// <summary>
        /// Each Insert(0, ...) pushes earlier insertions down, so the final top-down order is the
        /// reverse of the call order: Map, Un-map, Swap Sign, Set Mapping Percentage, Set Fixed
        /// Rebate, Change Rebate Percentage, Clear Fixed Rebate, separator, then the menu's
        /// existing items. The audit log entry goes last. Requires dgvCTC.ContextMenuStrip to be
        /// non-null, and a second call would add a duplicate set of items and handlers.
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

            _SetFixedRebate = new ToolStripMenuItem("Set Fixed Rebate...");
            _SetFixedRebate.Click += SetFixedRebate_Click;

            _ChangeRebatePercentage = new ToolStripMenuItem("Change Rebate Percentage...");
            _ChangeRebatePercentage.Click += ChangeRebatePercentage_Click;

            _ClearFixedRebate = new ToolStripMenuItem("Clear Fixed Rebate");
            _ClearFixedRebate.Click += ClearFixedRebate_Click;

            _viewAuditLog = new ToolStripMenuItem("View item audit log...");
            _viewAuditLog.Click += _viewAuditLog_Click;

            _RebateSeparator = new ToolStripSeparator();

            dgvCTC.ContextMenuStrip.Items.Insert(0, _RebateSeparator);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ClearFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ChangeRebatePercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            dgvCTC.ContextMenuStrip.Items.Add(_viewAuditLog);

            // The Opening handler is attached only after every item exists, so it can reference
            // any of them.
            dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Requires the grid's current cell to carry a CellTag in its Tag. Otherwise the `as` cast
        /// yields null and reading ItemID throws before the viewer opens.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            // Search criteria limited to the "CTCItem" entity type and keyed by the selected
            // cell's item ID. The three criteria passed as null are left open.
            var presetCriteria = new AuditLogSearchParameters(
                null,
                null,
                new List<string> { "CTCItem" },
                null,
                new Dictionary<string, object>
                {
                    { "CTCItemId", (this.dgvCTC.CurrentCell.Tag as CellTag).ItemID },
                });

            // Opened modally with this control as owner.
            var frm = new AuditViewer(presetCriteria);
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Reads straight from ThisCTCCalcOptions, so the options must be assigned before anything
        /// asks for Title, or the property access throws.
        /// </summary>
        public override string Title
        {
            get
            {
                return ThisCTCCalcOptions.Title;
            }
        }
    }
}
