using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Data.SqlTypes;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using EnumsNET;
using DevExpress.Spreadsheet;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        #region Constructor, Load and TextBox events

        /// <summary>
        /// Both timers are created with the control, so they exist even if they are never started.
        /// </summary>
        System.Windows.Forms.Timer AutoOpenWindow_Timer = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer SystemMessage_Timer = new System.Windows.Forms.Timer();
        public CTCControl()
        {
            InitializeComponent();
            // "TP" identifies this control's calculation type to the base class. It is set before
            // BindToDataGridView so the binding can see it.
            CalculationType = "TP";
            BindToDataGridView(dgvCTC);
            // The shared overview bitmaps are used when they are available. Otherwise the button
            // keeps the image from the designer.
            btnApprove.Image=OverviewControl._approvedBitmap ?? btnApprove.Image;
            btnReject.Image=OverviewControl.NeedsAdjustmentsBitmap?? btnReject.Image;
            btnReviewed.Image=OverviewControl._reviewedBitmap?? btnReviewed.Image;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+Alt+F8 opens the breakdown. Returning true marks the key as handled so it does
            // not reach the grid or the base control.
            if (keyData == (Keys.F8 | Keys.Control | Keys.Alt))
            {
                ShowAssessableLossLimitationBreakdown();
                return true;
            }

            // Ctrl+Alt+F9 refreshes with the capex breakdowns. Any other key falls through to the
            // base handling.
            if (keyData == (Keys.F9 | Keys.Control | Keys.Alt))
            {
                DoRefreshWithCapexBreakdowns();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ShowAssessableLossLimitationBreakdown()
        {
            try
            {
                // The server returns the breakdown as a spreadsheet file in a byte array. The form
                // is blocked with an indeterminate progress display while it loads.
                var result = WaitOperationManager.Instance.StartBlockingWaitOperation(
                    FindForm(),
                    new IndeterminateWaitOperationTask(
                        "Loading assessable loss limitation breakdown...",
                        "Loading..."
                    ),
                    _ => Utils.ServerPostCall<byte[]>("CTC/GetAssessableLossBreakdown", new Dictionary<string, object>
                    {

                        { "TaxPeriodID", ThisTaxPeriod.ID },
                        { "LockInfo", LockInfo},
                    })
                );

                DevExpress.Spreadsheet.Workbook wb = new DevExpress.Spreadsheet.Workbook();
                // The workbook is loaded from the server bytes, so bytes the spreadsheet engine
                // cannot read throw and are routed to Program.HandleError.
                wb.LoadDocument(result);

                var frm = new Forms.Dialogs.SpreadsheetViewer();
                frm.DisplayWorkbook("Assessable Loss Limitation Breakdown", wb);
                // The viewer is modal and owned by this control, so the screen stays inactive
                // until it is closed.
                frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                // Any failure, whether in the server call, the document load or the viewer, is
                // reported through the shared handler instead of propagating out of the key
                // handler.
                Program.HandleError(ex);
            }
        }
        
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

            // The destination submenu is only built when the calculation options allow it, so
            // _ociEquityDestination stays null otherwise. The insert further down is guarded by
            // the same flag.
            if (ThisCTCCalcOptions.AllowIncomeStatementDestination)
            {
                _ociEquityDestination = new ToolStripMenuItem(
                    "Income Statement Destination...",
                    null,
                    Enums.GetMembers<IncomeStatementDestination>()
                        .Select(x => new ToolStripMenuItem(x.AsString(EnumFormat.Description), null, OciEquityMenuItem_Click))
                        .ToArray()
                );
            }

            _RebateSeparator = new ToolStripSeparator();

            if (ThisCTCCalcOptions.AllowIncomeStatementDestination)
            {
                // Every item is inserted at index 0, so each insert lands above the previous one.
                // The final order from the top is Map, Un-map, Swap Sign, Set Percentage, Set
                // Fixed Rebate, Change Rebate Percentage, Clear Fixed Rebate, the rebate
                // separator, then the destination submenu when it is enabled, followed by the
                // menu's existing items. Reordering these calls reorders the menu.
                dgvCTC.ContextMenuStrip.Items.Insert(0, _ociEquityDestination);
            }

            dgvCTC.ContextMenuStrip.Items.Insert(0, _RebateSeparator);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ClearFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ChangeRebatePercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            // The audit log entry is appended rather than inserted, so it always sits below any
            // items the context menu already had.
            dgvCTC.ContextMenuStrip.Items.Add(_viewAuditLog);
            dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        void OciEquityMenuItem_Click(object sender, EventArgs e)
        {
            // The cast assumes the current cell's Tag is either a CellTag or null. If there is no
            // current cell, this line throws before the null check below runs.
            var cell = (CellTag)dgvCTC.CurrentCell.Tag;
            if (cell != null)
            {
                // An item without an ItemID is sent as 0, because GetValueOrDefault is used.
                var itemId = cell.ItemID.GetValueOrDefault();
                var menuItem = sender as ToolStripMenuItem;
                // The clicked item's text is parsed case-sensitively (ignoreCase false) by
                // Description. Text that matches no member's description makes Parse throw.
                var incomeStatementDestination = Enums.Parse<IncomeStatementDestination>(menuItem.Text, false, EnumFormat.Description);

                // This call blocks the parent form until the server update finishes, so the reload
                // below reads the updated destination values.
                WaitOperationManager.Instance.StartBlockingWaitOperation(
                    ParentForm,
                    WaitOperationTask.CreateIndeterminateTask("Updating income statement destination for item..."),
                    _ =>
                    {
                        Utils.ServerPostCall<string>("CTC/UpdateReconChargedAmount", new Dictionary<string, object>
                        {
                            {"calculationHeaderId", CurrentCalcHeaderID},
                            {"itemId", itemId },
                            {"incomeStatementDestination", incomeStatementDestination},
                        });
                    });

                // Reload Grid with updated Recon Charged Destination values.
                LoadLists(false);
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
        }
        #region Properties
        public int CurrentCompanyID { get; set; }
        public int CurrentCalcHeaderID { get; set; }
        /// <summary>
        /// The base class uses this to know the control edits the CTC calculation.
        /// </summary>
        protected override CalculationSelection CurrentCalculationType => CalculationSelection.CTC;

        private bool _showFC;
        private RenveFen.Data.CalcOptions.CTCCalcOptions ThisCTCCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private FixedRebate ThisFixedRebate;
        public List<CompanyIncomeCategory> ThisICs;
        private TaskHeader ThisTaskHeader;
        private TaskMessage ThisTaskMessage;
        private CBC ThisCBC;
        private Group ThisCBCGroup;
        private RenveFen.Data.Workbook capexBreakdown;
        private bool Editable;
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _SetFixedRebate;
        private ToolStripMenuItem _ChangeRebatePercentage;
        private ToolStripMenuItem _ClearFixedRebate;
        private ToolStripSeparator _RebateSeparator;
        private ToolStripMenuItem _viewAuditLog;
        private ToolStripMenuItem _ociEquityDestination;
        #endregion

        #endregion

        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripSeparator tssGo;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ToolStripButton btnUp;
        private System.Windows.Forms.ToolStripButton btnDown;
        private System.Windows.Forms.ToolStripButton btnAddComment;
        private System.Windows.Forms.ToolStripButton btnAttachFile;
        private System.Windows.Forms.ToolStripButton btnCalculationDocuments;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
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
        private System.Windows.Forms.ToolStripMenuItem btnIncomeCategories;
        private Helpers.Components.CheckedToolstripButton btnFC;
        private System.Windows.Forms.ToolStripSeparator tssClone;
        private System.Windows.Forms.ToolStripButton btnClone;
        private Helpers.GridView.OneClickEditSpanningDataGridView dgvCTC;
        private System.Windows.Forms.ToolStripMenuItem dtcToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem itlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem glReconToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disclosureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem incomeStatementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deferredTaxToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem selectICsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem editICsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton tsiManageCfcs;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private System.Windows.Forms.ToolStripMenuItem combinedCTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem combinedRTCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private System.Windows.Forms.ToolStripButton btnSubmitApproval;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupISToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupDTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupCTLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupCBCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cbcToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton tsbTryDeCalc;
        private System.Windows.Forms.ToolStripButton btnDownloadworkbook;
        private System.Windows.Forms.ToolStripButton btnUploadWorkbook;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
#if RENVEFEN_OTHER_VERSION // declared again in CTCControl.Designer.cs, which is built
        private System.ComponentModel.IContainer components;
#endif
    }
}
