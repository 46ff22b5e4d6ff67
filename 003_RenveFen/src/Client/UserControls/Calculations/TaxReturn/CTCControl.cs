using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Objects;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class CTCControl : Base.MappableControl
    {
        public int CurrentCompanyID { get; set; }
        private CTCCalcOptions _thisCtcCalcOptions;
        private Currency ThisLC { get; set; }
        private Currency ThisFC { get; set; }
        private FixedRebate ThisFixedRebate { get; set; }
        private List<CompanyIncomeCategory> ThisICs { get; set; }
        private TaskHeader ThisTaskHeader { get; set; }
        private TaskMessage ThisTaskMessage { get; set; }
        public TRYear ThisTRYear;
        private bool _showFC;
        private readonly System.Windows.Forms.Timer SystemMessage_Timer = new System.Windows.Forms.Timer();
        private bool Editable;

        // Mapping menu options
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
        /// This screen reports itself as the CTC calculation type, and OnLoad passes that name to
        /// the comment registration.
        /// </summary>
        protected override Data.CalculationSelection CurrentCalculationType => CalculationSelection.CTC;

        public CTCControl()
        {
            InitializeComponent();
            CalculationType = "TR";
            BindToDataGridView(dgvCTC);
            // Fix default images from the default toolbar theme
            this.btnApprove.Image = OverviewControl._approvedBitmap ?? this.btnApprove.Image;
            this.btnReject.Image = OverviewControl.NeedsAdjustmentsBitmap ?? this.btnReject.Image;
            this.btnReviewed.Image = OverviewControl._reviewedBitmap ?? this.btnReviewed.Image;
        }

        /// <summary>
        /// Builds the cell context menu for mapping and rebates. It expects dgvCTC.ContextMenuStrip
        /// to be set already. Each call adds a second copy of every item and handler, so it must
        /// run only once per control.
        /// </summary>
        private void CreateMappingMenu()
        {
            // Create the mapping menus:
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

            _RebateSeparator = new System.Windows.Forms.ToolStripSeparator();
            // Items are inserted at index 0, so each insert lands above the previous one.
            // Inserting in reverse gives the top-down order Map, Un-map, Swap Sign, Set
            // Percentage, Set Fixed Rebate, Change Rebate Percentage, Clear Fixed Rebate, then the
            // separator, all ahead of the grid's existing items.
            dgvCTC.ContextMenuStrip.Items.Insert(0, _RebateSeparator);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ClearFixedRebate);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _ChangeRebatePercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetFixedRebate);
            new ToolStripSeparator();
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _MapItem);

            // Added at the end so the audit log entry sits below every item the grid's menu
            // already had.
            dgvCTC.ContextMenuStrip.Items.Add(_viewAuditLog);

            // Subscribed after the items exist so the Opening handler can show or hide any of
            // them.
            dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Ctrl+Alt+F8 opens the loss limitation breakdown from anywhere in the control. Returning
        /// true stops the key from reaching the grid or the toolbar.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.F8 | Keys.Alt | Keys.Control))
            {
                ShowAssessableLossLimitationBreakdown();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Fetches the breakdown as workbook bytes from the server, blocking behind a wait dialog,
        /// and shows it read-only in a modal viewer. ThisTRYear and LockInfo must be set first,
        /// which OnLoad does through DoRefresh. Any failure, including an empty or unreadable
        /// document, is reported at high severity and no viewer opens.
        /// </summary>
        private void ShowAssessableLossLimitationBreakdown()
        {
            try
            {
                var xls = WaitOperationManager.Instance.StartBlockingWaitOperation(
                    FindForm(),
                    new IndeterminateWaitOperationTask("Loading assessable loss limitation breakdown...",
                        "Loading..."),
                        controller => Utils.ServerPostCall<byte[]>("TRCTC/GetAssessableLossBreakdown", new Dictionary<string, object>
                            {
                                { "TaxReturnYearId", ThisTRYear.ID },
                                { nameof(LockInfo), LockInfo }
                            }));

                var wb = new DevExpress.Spreadsheet.Workbook();
                wb.LoadDocument(xls);

                var ssViewer = new SpreadsheetViewer();
                ssViewer.DisplayWorkbook("Assessable Loss Limitation Breakdown", wb);
                ssViewer.ShowDialog(this);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.High, null);
            }
        }

        /// <summary>
        /// Opens the audit log filtered to CTCItem records for the current cell's item. The current
        /// cell must exist and carry a CellTag in its Tag, otherwise this throws before the viewer
        /// opens.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            var viewer = new AuditViewer(new AuditLogSearchParameters(
                null,
                null,
                new List<string> { nameof(RenveFen.Framework.Model.Entities.CTCItem) },
                null,
                new Dictionary<string, object>
                {
                    { "CTCItemId", (dgvCTC.CurrentCell.Tag as CellTag).ItemID}
                }
            ));

            viewer.ShowDialog(this);
        }

        /// <summary>
        /// This throws if read before DoRefresh has set _thisCtcCalcOptions.
        /// </summary>
        public override string Title => _thisCtcCalcOptions.Title;

        /// <summary>
        /// Runs once from the timer started in OnLoad. It disables the timer first so the notice
        /// cannot repeat on later ticks. It then warns about removed mappings and refreshes the map
        /// bank mappings.
        /// </summary>
        public void DisplaySystemMessages(object sender, EventArgs e)
        {
            SystemMessage_Timer.Enabled = false;
            if (LocalData["SystemMessages"] is MetaMessage systemMessageObject && systemMessageObject.Message == MetaMessage.Messages.RemovedPads)
            {
                MessageBox.Show("Mappings on the assessable loss brought forward have been removed.", "Notice:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, -1);
            }
        }

        /// <summary>
        /// The order matters. LockInfo must identify the company before DoRefresh loads data. The
        /// mapping menu and comment grid registration need the grid that DoRefresh fills. The whole
        /// load runs under one handler, so a failure in any step skips all the steps after it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                LockInfo.CalculationType = nameof(Company);
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TCTC";
                DoRefresh();
                CreateMappingMenu();
                // If this calc view instance is tied to a GridView, register the GridView with the CommentsController
                CommentsController.RegisterGrid(CalculationID, this._thisCtcCalcOptions, this.dgvCTC, CurrentCalculationType.ToString(), "Template", this.Grid, this);
                //initialize comment type name and function ID fields for CommentsController
                var grpIds = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                var sGrpIds = string.Empty;
                if (grpIds.Count > 0)
                    sGrpIds = grpIds.Aggregate((a, b) => a + "," + b);

                this._identity = new Dictionary<string, string>
                {
                    {"GroupID",sGrpIds},
                    { "TRYearID", CalculationID.ToString() },
                    {"CompanyID", CurrentCompanyID.ToString()},
                    { "Window", "TRCTC" }
                };
                // The notice is deferred to a 1 ms timer, so the message box appears only after
                // loading finishes and the control is on screen, not inside OnLoad.
                if (LocalData.ContainsKey("SystemMessages"))
                {
                    if (LocalData["SystemMessages"] is MetaMessage systemMessageObject && systemMessageObject.Message == MetaMessage.Messages.RemovedPads)
                    {
                        SystemMessage_Timer.Interval = 1;
                        SystemMessage_Timer.Tick += DisplaySystemMessages;
                        SystemMessage_Timer.Enabled = true;
                    }

                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception, Program.Severity.Medium, null);
            }
        }

#if RENVEFEN_OTHER_VERSION // another version of the designer code and fields; the built copy is CTCControl.Designer.cs (it also creates btnRate)
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CTCControl));
            this.components = new System.ComponentModel.Container();
            this.dgvCTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combinedCTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combinedRTCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnUp = new System.Windows.Forms.ToolStripButton();
            this.btnDown = new System.Windows.Forms.ToolStripButton();
            this.btnAddComment = new System.Windows.Forms.ToolStripButton();
            this.btnAttachFile = new System.Windows.Forms.ToolStripButton();
            this.btnCalculationDocuments = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssPrepare = new System.Windows.Forms.ToolStripSeparator();
            this.btnSubmitReview = new System.Windows.Forms.ToolStripButton();
            this.btnSubmitApproval = new System.Windows.Forms.ToolStripButton();
            this.tssReview = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewComments = new System.Windows.Forms.ToolStripSplitButton();
            this.reviewCommentShowAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssApprove = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewed = new System.Windows.Forms.ToolStripButton();
            this.btnApprove = new System.Windows.Forms.ToolStripButton();
            this.btnReject = new System.Windows.Forms.ToolStripButton();
            this.tssState = new System.Windows.Forms.ToolStripSeparator();
            this.tslState = new System.Windows.Forms.ToolStripLabel();
            this.txtState = new System.Windows.Forms.ToolStripTextBox();
            this.tssTaxRate = new System.Windows.Forms.ToolStripSeparator();
            this.btnChange = new System.Windows.Forms.ToolStripDropDownButton();
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.btnFC = new RenveFen.Client.Helpers.Components.CheckedToolstripButton();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tsbTryDeCalc = new System.Windows.Forms.ToolStripButton();
            this.tsiManageCfcs = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvCTC
            // 
            this.dgvCTC.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgvCTC.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Raised;
            this.dgvCTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvCTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCTC.Location = new System.Drawing.Point(0, 0);
            this.dgvCTC.Name = "dgvCTC";
            this.dgvCTC.Size = new System.Drawing.Size(1010, 726);
            this.dgvCTC.TabIndex = 0;
            this.dgvCTC.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvCTC_CellBeginEdit);
            this.dgvCTC.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellClick);
            this.dgvCTC.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellContentClick);
            this.dgvCTC.CellContextMenuStripNeeded += new System.Windows.Forms.DataGridViewCellContextMenuStripNeededEventHandler(this.dgvCTC_CellContextMenuStripNeeded);
            this.dgvCTC.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellEndEdit);
            this.dgvCTC.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellLeave);
            this.dgvCTC.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvCTC_CellMouseUp);
            this.dgvCTC.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgvCTC_CellPainting);
            this.dgvCTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
            this.dgvCTC.Sorted += new System.EventHandler(this.dgvCTC_Sorted);
            this.dgvCTC.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvCTC_CurrentCellDirtyStateChanged);
            this.dgvCTC.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvCTC_DataError);
            this.dgvCTC.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvCTC_KeyDown);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnAddNew,
            this.btnDelete,
            this.btnUp,
            this.btnDown,
            this.btnAddComment,
            this.btnAttachFile,
            this.btnCalculationDocuments,
            this.btnPrint,
            this.btnExport,
            this.tssPrepare,
            this.btnSubmitReview,
            this.btnSubmitApproval,
            this.tssReview,
            this.btnReviewComments,
            this.tssApprove,
            this.btnReviewed,
            this.btnApprove,
            this.btnReject,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssTaxRate,
            this.btnChange,
            this.tssFC,
            this.btnFC,
            this.tsbTryDeCalc,
            this.tsiManageCfcs});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1010, 25);
            this.tsMain.Text = "toolStrip1";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.journalToolStripMenuItem,
            this.workbookToolStripMenuItem,
            this.dtcToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
            this.rtcToolStripMenuItem,
            this.groupToolStripMenuItem,
            this.combinedCTCToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.combinedRTCToolStripMenuItem});
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(42, 22);
            this.btnGo.Text = "Go To";
            this.btnGo.DropDownOpening += new System.EventHandler(this.btnGo_DropDownOpening);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.J)));
            this.journalToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.journalToolStripMenuItem.Text = "Journal";
            this.journalToolStripMenuItem.Click += new System.EventHandler(this.journalToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.workbookToolStripMenuItem.Text = "Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // dtcToolStripMenuItem
            // 
            this.dtcToolStripMenuItem.Name = "dtcToolStripMenuItem";
            this.dtcToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.dtcToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.dtcToolStripMenuItem.Text = "DTC";
            this.dtcToolStripMenuItem.Click += new System.EventHandler(this.dtcToolStripMenuItem_Click);
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.royaltiesToolStripMenuItem.Text = "Royalties";
            this.royaltiesToolStripMenuItem.Visible = false;
            this.royaltiesToolStripMenuItem.Click += new System.EventHandler(this.royaltiesToolStripMenuItem_Click);
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.rtcToolStripMenuItem.Text = "RTC";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            // 
            // groupToolStripMenuItem
            // 
            this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
            this.groupToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.groupToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.groupToolStripMenuItem.Text = "Combined CTC";
            this.groupToolStripMenuItem.Click += new System.EventHandler(this.groupToolStripMenuItem_Click);
            // 
            // combinedCTCToolStripMenuItem
            // 
            this.combinedCTCToolStripMenuItem.Name = "combinedCTCToolStripMenuItem";
            this.combinedCTCToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
            this.combinedCTCToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.combinedCTCToolStripMenuItem.Text = "Premat Adjustments";
            this.combinedCTCToolStripMenuItem.Click += new System.EventHandler(this.combinedCTCToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.trialBalanceToolStripMenuItem.Text = "Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // combinedRTCToolStripMenuItem
            // 
            this.combinedRTCToolStripMenuItem.Name = "combinedRTCToolStripMenuItem";
            this.combinedRTCToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.combinedRTCToolStripMenuItem.Text = "Combined RTC";
            this.combinedRTCToolStripMenuItem.Click += new System.EventHandler(this.combinedRTCToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = ((System.Drawing.Image)(resources.GetObject("btnAddNew.Image")));
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add/Copy Rows -  Ctrl+N";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete Current Row - Ctrl+D";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUp
            // 
            this.btnUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
            this.btnUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(23, 22);
            this.btnUp.Text = "Move Row Up - Ctrl+U";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
            this.btnDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(23, 22);
            this.btnDown.Text = "Move Row Down - Ctrl+Q";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnAddComment
            // 
            this.btnAddComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddComment.Image = ((System.Drawing.Image)(resources.GetObject("btnAddComment.Image")));
            this.btnAddComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddComment.Name = "btnAddComment";
            this.btnAddComment.Size = new System.Drawing.Size(23, 22);
            this.btnAddComment.Text = "Add Comment to Cell - Ctrl+R";
            this.btnAddComment.Click += new System.EventHandler(this.btnAddComment_Click);
            // 
            // btnAttachFile
            // 
            this.btnAttachFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAttachFile.Image = ((System.Drawing.Image)resources.GetObject("btnAttachFile.Image"));
            this.btnAttachFile.ImageTransparentColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btnAttachFile.Name = "btnAttachFile";
            this.btnAttachFile.Size = new System.Drawing.Size(23, 22);
            this.btnAttachFile.Text = "Attach file to this tax return item";
            this.btnAttachFile.Click += new System.EventHandler(this.btnAttachFile_Click);
            // 
            // btnCalculationDocuments
            // 
            this.btnCalculationDocuments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCalculationDocuments.Image = ((System.Drawing.Image)(resources.GetObject("btnCalculationDocuments.Image")));
            this.btnCalculationDocuments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCalculationDocuments.Name = "btnCalculationDocuments";
            this.btnCalculationDocuments.Size = new System.Drawing.Size(23, 22);
            this.btnCalculationDocuments.Text = "Manage calculation documents";
            this.btnCalculationDocuments.Click += new System.EventHandler(this.btnCalculationDocuments_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(34, 22);
            this.btnPrint.Text = "Print";
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.selectPrintCalculationsToolStripMenuItem.Text = "Select Print Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectCalculationsToolStripMenuItem});
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(32, 22);
            this.btnExport.Text = "Export to SharePoint";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.selectCalculationsToolStripMenuItem.Text = "Select Exports...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssPrepare
            // 
            this.tssPrepare.Name = "tssPrepare";
            this.tssPrepare.Size = new System.Drawing.Size(6, 25);
            // 
            // btnSubmitReview
            // 
            this.btnSubmitReview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSubmitReview.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitReview.Image")));
            this.btnSubmitReview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitReview.Name = "btnSubmitReview";
            this.btnSubmitReview.Size = new System.Drawing.Size(23, 22);
            this.btnSubmitReview.Text = "Submit to review";
            this.btnSubmitReview.Click += new System.EventHandler(this.btnSubmitReview_Click);
            // 
            // btnSubmitApproval
            // 
            this.btnSubmitApproval.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSubmitApproval.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitApproval.Image")));
            this.btnSubmitApproval.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitApproval.Name = "btnSubmitApproval";
            this.btnSubmitApproval.Size = new System.Drawing.Size(23, 22);
            this.btnSubmitApproval.Text = "Submit to approve";
            this.btnSubmitApproval.Click += new System.EventHandler(this.btnSubmitApproval_Click);
            // 
            // tssReview
            // 
            this.tssReview.Name = "tssReview";
            this.tssReview.Size = new System.Drawing.Size(6, 25);
            // 
            // btnReviewComments
            // 
            this.btnReviewComments.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reviewCommentShowAllToolStripMenuItem});
            this.btnReviewComments.Image = ((System.Drawing.Image)(resources.GetObject("btnReviewComments.Image")));
            this.btnReviewComments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReviewComments.Name = "btnReviewComments";
            this.btnReviewComments.Size = new System.Drawing.Size(55, 22);
            this.btnReviewComments.Text = "Review";
            this.btnReviewComments.DropDownOpening += new System.EventHandler(this.btnReviewComments_DropDownOpening);
            this.btnReviewComments.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.btnReviewComments_DropDownItemClicked);
            this.btnReviewComments.DropDownClosed += new System.EventHandler(this.btnReviewComments_DropDownClosed);
            // 
            // reviewCommentShowAllToolStripMenuItem
            // 
            this.reviewCommentShowAllToolStripMenuItem.Name = "reviewCommentShowAllToolStripMenuItem";
            this.reviewCommentShowAllToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.reviewCommentShowAllToolStripMenuItem.Text = "Show All...";
            this.reviewCommentShowAllToolStripMenuItem.Click += new System.EventHandler(this.reviewCommentShowAllToolStripMenuItem_Click);
            // 
            // tssApprove
            // 
            this.tssApprove.Name = "tssApprove";
            this.tssApprove.Size = new System.Drawing.Size(6, 25);
            // 
            // btnReviewed
            // 
            this.btnReviewed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReviewed.Image = ((System.Drawing.Image)(resources.GetObject("btnReviewed.Image")));
            this.btnReviewed.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReviewed.Name = "btnReviewed";
            this.btnReviewed.Size = new System.Drawing.Size(23, 22);
            this.btnReviewed.Text = "Mark lines as reviewed • Ctrl+Alt+T";
            this.btnReviewed.Click += new System.EventHandler(this.btnReviewed_Click);
            // 
            // btnApprove
            // 
            this.btnApprove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnApprove.Image = ((System.Drawing.Image)(resources.GetObject("btnApprove.Image")));
            this.btnApprove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnApprove.Name = "btnApprove";
            this.btnApprove.Size = new System.Drawing.Size(23, 22);
            this.btnApprove.Text = "Mark lines as approved • Ctrl+Alt+A";
            this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
            // 
            // btnReject
            // 
            this.btnReject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReject.Image = ((System.Drawing.Image)(resources.GetObject("btnReject.Image")));
            this.btnReject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReject.Name = "btnReject";
            this.btnReject.Size = new System.Drawing.Size(23, 22);
            this.btnReject.Text = "Mark lines as need adjustment • Ctrl+Alt+X";
            this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 25);
            // 
            // tslState
            // 
            this.tslState.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(38, 22);
            this.tslState.Text = "State:";
            // 
            // txtState
            // 
            this.txtState.BackColor = System.Drawing.SystemColors.Window;
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(150, 25);
            this.txtState.Text = "Prepared";
            // 
            // tssTaxRate
            // 
            this.tssTaxRate.Name = "tssTaxRate";
            this.tssTaxRate.Size = new System.Drawing.Size(6, 25);
            // 
            // btnChange
            // 
            this.btnChange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnChange.Image = ((System.Drawing.Image)(resources.GetObject("btnChange.Image")));
            this.btnChange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(139, 22);
            this.btnChange.Text = "Change Effective Tax Rate";
            this.btnChange.DropDownOpening += new System.EventHandler(this.btnRateShow_DropDownOpening);
            this.btnChange.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.btnRateShow_ItemClicked);
            // 
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 25);
            this.tssFC.Visible = false;
            // 
            // btnFC
            // 
            this.btnFC.CheckOnClick = true;
            this.btnFC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
            this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFC.Name = "btnFC";
            this.btnFC.Size = new System.Drawing.Size(119, 22);
            this.btnFC.Text = "Show Foreign Currency";
            this.btnFC.Visible = false;
            this.btnFC.Checked = true;
            this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 25);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.dgvCTC);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.barDockControlTop);
            this.splitContainerControl1.Panel2.Controls.Add(this.barDockControlBottom);
            this.splitContainerControl1.Panel2.Controls.Add(this.barDockControlLeft);
            this.splitContainerControl1.Panel2.Controls.Add(this.barDockControlRight);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(1010, 726);
            this.splitContainerControl1.SplitterPosition = 2;
            this.splitContainerControl1.TabIndex = 1;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(1010, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 0);
            this.barDockControlBottom.Size = new System.Drawing.Size(1010, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 0);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(0, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 0);
            // 
            // tsbTryDeCalc
            // 
            this.tsbTryDeCalc.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbTryDeCalc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbTryDeCalc.Name = "tsbTryDeCalc";
            this.tsbTryDeCalc.Size = new System.Drawing.Size(93, 22);
            this.tsbTryDeCalc.Text = "UPDATE DJ180";
            this.tsbTryDeCalc.ToolTipText = "Update DJ180 with latest calcs";
            this.tsbTryDeCalc.Click += new System.EventHandler(this.tsbTryDeCalc_Click);
            // 
            // tsiManageCfcs
            // 
            this.tsiManageCfcs.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsiManageCfcs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsiManageCfcs.Image = ((System.Drawing.Image)(resources.GetObject("tsiManageCfcs.Image")));
            this.tsiManageCfcs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiManageCfcs.Name = "tsiManageCfcs";
            this.tsiManageCfcs.Size = new System.Drawing.Size(95, 22);
            this.tsiManageCfcs.Text = "Manage CFC\'s";
            this.tsiManageCfcs.ToolTipText = "Manage CFC\'s";
            this.tsiManageCfcs.Click += new System.EventHandler(this.tsiManageCfcs_Click);
            // 
            // CTCControl
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.tsMain);
            this.Name = "CTCControl";
            this.Size = new System.Drawing.Size(1010, 751);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).EndInit();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Helpers.GridView.OneClickEditSpanningDataGridView dgvCTC;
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
        private Helpers.Components.CheckedToolstripButton btnFC;
        private System.Windows.Forms.ToolStripMenuItem reviewCommentShowAllToolStripMenuItem;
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
#endif
    }
}
