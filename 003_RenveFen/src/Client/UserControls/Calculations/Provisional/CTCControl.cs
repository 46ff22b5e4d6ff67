/*
 * Shows and edits the provisional CTC grid for one provisional header inside a mappable
 * calculation window. LoadLists posts to the server for an XML payload, the base parser hands it
 * to ProcessUpdateLocalData and ProcessColumnLocalData to fill LocalData, and LoadLists then
 * copies those entries into typed fields that the rest of the control reads. DoRefresh chains that
 * load with a grid redraw. Context-menu actions and cell edits post changes to the server, reload,
 * and broadcast refresh data, while RefreshForm listens for broadcasts from related windows and
 * reloads when they concern this header or its currency pair. CurrentCompanyID and
 * CurrentProvHeaderID must be set before OnLoad runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Data.Objects;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Calculations.Provisional
{
    /// <summary>
    /// Fixes the calculation selection to PCTC and the base CalculationType to "PH", and binds the
    /// base mapping and grid logic to dgvCTC.
    /// </summary>
    public class CTCControl : MappableControl
    {
        /// <summary>
        /// Set by the caller before load; OnLoad copies it into LockInfo.ItemID, and the Go menu
        /// handlers pass it on when opening related windows.
        /// </summary>
        private int _currentCompanyID;
        /// <summary>
        /// Set by the caller before load; OnLoad copies it into CalculationID, and it is the key
        /// compared, as a string, against ProvHeaderID in broadcast and bring-to-front requests.
        /// </summary>
        private int _currentProvHeaderID;

        /// <summary>
        /// Everything from here through ThisProvTaxYear is cached from LocalData by LoadLists and
        /// stays null until the first load. Title, Workflow, the export file names and the
        /// selectors dereference these fields.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private List<CompanyIncomeCategory> ThisICs;
        private TaskHeader ThisTaskHeader;
        private TaskMessage ThisTaskMessage;
        private ProvHeader ThisProvHeader;
        private ProvTaxPeriod ThisProvTaxPeriod;
        private ProvTaxYear ThisProvTaxYear;

        /// <summary>
        /// Built once in CreateMappingMenu. ContextMenuStrip_Opening resets and re-enables them
        /// each time the grid menu opens.
        /// </summary>
        private ToolStripMenuItem _Calculate;
        private ToolStripMenuItem _Manual;
        private ToolStripSeparator _LineTypeSep;
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;
        private ToolStripMenuItem _viewAuditLog;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripDropDownButton btnGo;
        private System.Windows.Forms.ToolStripMenuItem summaryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workbookToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssGo;
        private System.Windows.Forms.ToolStripSplitButton btnPrint;
        private System.Windows.Forms.ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSplitButton btnExport;
        private System.Windows.Forms.ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssState;
        private System.Windows.Forms.ToolStripLabel tslState;
        private System.Windows.Forms.ToolStripTextBox txtState;
        private System.Windows.Forms.ToolStripDropDownButton btnShow;
        private System.Windows.Forms.ToolStripMenuItem actualAdjustedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem actualPlusBudgetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem budgetForecastToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tssShow;
        public RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvCTC;
        private System.Windows.Forms.ToolStripMenuItem royaltiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rtcToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trialBalanceToolStripMenuItem;

        public int CurrentCompanyID
        {
            get { return _currentCompanyID; }
            set { _currentCompanyID = value; }
        }

        public int CurrentProvHeaderID
        {
            get { return _currentProvHeaderID; }
            set { _currentProvHeaderID = value; }
        }

        protected override CalculationSelection CurrentCalculationType
        {
            get { return CalculationSelection.PCTC; }
        }

        /// <summary>
        /// Starts with all three flags set, matching the three Show menu items, which
        /// InitializeComponent creates checked. LoadLists sends the value as DisplayType, so
        /// changing it only takes effect on the next reload.
        /// </summary>
        private PCTCDisplay _pctcDisplay = PCTCDisplay.ActualAdjusted | PCTCDisplay.ActualPlusBudget | PCTCDisplay.BudgetForecast;

        /// <summary>
        /// Used as a one-shot deferral. OnLoad arms it with a 1 ms interval, and because a Windows
        /// Forms timer ticks through the message loop, the notice can only appear after OnLoad has
        /// returned.
        /// </summary>
        private Timer SystemMessage_Timer = new Timer();


        /// <summary>
        /// InitializeComponent must run first because it creates dgvCTC, which is then handed to
        /// the base binding.
        /// </summary>
        public CTCControl() : base()
        {
            InitializeComponent();
            CalculationType = "PH";
            BindToDataGridView(dgvCTC);
        }    

        /// <summary>
        /// Needs the grid to already have a ContextMenuStrip. Each Insert at index 0 pushes the
        /// earlier items down, so the menu ends up reading Calculate, User-Defined, Map, Un-map,
        /// Swap Sign and Set Percentage above any existing entries.
        /// </summary>
        private void CreateMappingMenu()
        {
            // Calculation Mapping
            _Calculate = new ToolStripMenuItem("Calculate");
            _Calculate.Click += Calculate_Click;

            _Manual = new ToolStripMenuItem("User-Defined");
            _Manual.Click += Manual_Click;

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

            dgvCTC.ContextMenuStrip.Items.Insert(0, _SetPercentage);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _SwapSign);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _UnmapItem);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _MapItem);
            _LineTypeSep = new ToolStripSeparator();
            dgvCTC.ContextMenuStrip.Items.Insert(0, _Manual);
            dgvCTC.ContextMenuStrip.Items.Insert(0, _Calculate);

            // Appended rather than inserted, so the audit log entry sits after any existing grid
            // menu items.
            dgvCTC.ContextMenuStrip.Items.Add(_viewAuditLog);

            dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        /// <summary>
        /// Ctrl+Alt+F8 opens the loss breakdown. Returning true marks the key as handled so the
        /// base never processes it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.Alt | Keys.F8))
            {
                ShowAssessableLossLimitationBreakdown();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Runs the server call under a blocking wait dialog, loads the returned bytes as a
        /// spreadsheet document into a DevExpress Workbook, and shows it modally. Any failure,
        /// including a null ThisProvHeader before the first load, is reported at High severity.
        /// </summary>
        private void ShowAssessableLossLimitationBreakdown()
        {
            try
            {
                var data = WaitOperationManager.Instance.StartBlockingWaitOperation(FindForm(),
                    new IndeterminateWaitOperationTask(
                        "Loading assessable loss limitation breakdown...",
                        "Loading..."),
                    controller => Helpers.Utils.ServerPostCall<byte[]>("ProvCTC/GetAssessableLossBreakdown",
                        new Dictionary<string, dynamic>
                        {
                            {"ProvHeaderId", ThisProvHeader.ID},
                            {"LockInfo", LockInfo}
                        }));

                var workbook = new DevExpress.Spreadsheet.Workbook();
                workbook.LoadDocument(data);

                var viewer = new Forms.Dialogs.SpreadsheetViewer();
                viewer.DisplayWorkbook("Assessable Loss Limitation Breakdown", workbook);
                viewer.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.High);
            }
        }

        /// <summary>
        /// Opens the audit viewer filtered to "CTCItem" entries whose CTCItemId is the current
        /// cell's item id. The menu entry is only enabled when the current cell carries a tag.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            var searchParameters = new AuditLogSearchParameters(null, null, new List<string> {"CTCItem"}, null,
                new Dictionary<string, dynamic>
                {
                    {"CTCItemId", (dgvCTC.CurrentCell.Tag as CellTag).ItemID}
                });
            var auditViewer = new Forms.Dialogs.AuditViewer(searchParameters);
            auditViewer.ShowDialog(this);
        }

        /// <summary>
        /// Comes from the loaded calculation options, so it is only meaningful after LoadLists has
        /// run.
        /// </summary>
        public override string Title
        {
            get { return ThisCalcOptions.Title; }
        }

        /// <summary>
        /// Disables the timer before doing anything else, so the notice appears once. It reads
        /// LocalData again rather than using a captured value, then refreshes map bank mappings,
        /// passing -1 in the position where SwapSign_Click passes a worksheet row.
        /// </summary>
        public void DisplaySystemMessages(object sender, EventArgs e)
        {
            SystemMessage_Timer.Enabled = false;
            
            MetaMessage message = LocalData["SystemMessages"] as MetaMessage;

            if (message != null && message.Message == MetaMessage.Messages.MappingsRemoved)
            {
                MessageBox.Show("Mappings on the assessable loss brought forward have been removed.", "Notice:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings, -1);
            }
        }

        /// <summary>
        /// Order matters here. LockInfo is prepared before DoRefresh because LoadLists sends it,
        /// and DoRefresh runs before CreateMappingMenu and RegisterGrid because both rely on the
        /// grid and options that the load produces. Any failure is reported at Medium severity and
        /// leaves the control partly set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                CalculationID = CurrentProvHeaderID;

                // Cleared here and later overwritten by LoadLists from the lock the server
                // returns.
                LockInfo.isDummyLock = null;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "PCTC";

                DoRefresh();

                CreateMappingMenu();

                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvCTC,
                    CurrentCalculationType.ToString(), "Template", Grid, this);

                // Joins group ids with commas; for example, groups 4 and 9 give "4,9". The Count
                // guard is needed because Aggregate without a seed throws on an empty sequence,
                // and with no groups the string stays empty.
                string groupIds = string.Empty;
                var groupIdList = new List<string>(ThisCompanyGroups.Select(g => g.ID.ToString()));
                if (groupIdList.Count > 0)
                    groupIds = groupIdList.Aggregate((a, b) => a + "," + b);

                // Identifies this window in outgoing refreshes, carrying the group list, the
                // header id and the ProvCTC window name.
                _identity = new Dictionary<string, string>()
                {
                    {"GroupID", groupIds},
                    {"ProvHeaderID", CurrentProvHeaderID.ToString()},
                    {"Window", nameof(Forms.Windows.ProvCTC)}
                };

                // LocalData was just filled by DoRefresh. A MappingsRemoved message is deferred
                // through the timer so the notice appears after loading has finished.
                if (LocalData.ContainsKey("SystemMessages"))
                {
                    MetaMessage message = LocalData["SystemMessages"] as MetaMessage;
                    if (message != null && message.Message == MetaMessage.Messages.MappingsRemoved)
                    {
                        SystemMessage_Timer.Interval = 1;
                        SystemMessage_Timer.Tick += DisplaySystemMessages;
                        SystemMessage_Timer.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    RenveFen.Client.Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Fetches and caches the data, redraws the grid from it, and only then lets the base
        /// refresh run.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists();

            PopulateGrid(true);

            base.DoRefresh();
        }

        /// <summary>
        /// Falls back to matching a request for a ProvCTC window on the same header. For example,
        /// RequestedWindowType "ProvCTC" with ProvHeaderID "42" matches when CurrentProvHeaderID is
        /// 42, and a null match list never matches.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            if (base.CanBringToFront(matchList))
                return true;

            if (matchList == null)
                return false;

            try
            {
                if (matchList.ContainsKey("RequestedWindowType") &&
                    matchList["RequestedWindowType"] == nameof(Forms.Windows.ProvCTC) &&
                    matchList.ContainsKey("ProvHeaderID") && matchList["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }

            return false;
        }

        /// <summary>
        /// Collects the triggers into flags so that several keys in one broadcast cause a single
        /// DoRefresh. Navigation runs after the refresh, so the cell search sees the redrawn grid.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                if (e.Objects == null)
                    return;

                bool refresh = false;
                bool navigate = false;

                // Relies on the base IsMatch to decide whether the mapping update concerns this
                // calculation.
                if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                {
                    refresh = true;
                }

                if (e.Objects.ContainsKey("UPDATE-LINE-MODE") && e.Objects.ContainsKey("ProvHeaderID") &&
                    e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                {
                    refresh = true;
                }

                if (e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") && e.Objects.ContainsKey("ProvHeaderID") &&
                    e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                {
                    refresh = true;
                }

                if (e.Objects.ContainsKey("PCTC-NAVIGATE") && e.Objects.ContainsKey("ProvHeaderID") &&
                    e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                {
                    navigate = true;
                }


                // A Window value other than ProvSummary, ProvRTC or ExchangeRateManager returns at
                // once and discards any flags set above. When the Window key is absent, the flags
                // stand as they are.
                string window = String.Empty;
                if (e.Objects.ContainsKey("Window"))
                {
                    window = e.Objects["Window"];
                    if (window != nameof(Forms.Windows.ProvSummary) && window != nameof(Forms.Windows.ProvRTC) &&
                        window != nameof(Forms.Windows.ExchangeRateManager))
                        return;

                    // Summary and RTC broadcasts also require ProvHeaderID. Without it the indexer
                    // throws and the error is reported at Medium severity.
                    if (window == nameof(Forms.Windows.ProvSummary) || window == nameof(Forms.Windows.ProvRTC))
                    {
                        if (e.Objects["ProvHeaderID"] == CurrentProvHeaderID.ToString())
                        {
                            refresh = true;
                        }
                    }

                    if (window == nameof(Forms.Windows.ExchangeRateManager))
                    {
                        // Both currency ids must be present and numeric, or the parse throws into
                        // the generic catch. A rate change reloads in either direction, such as LC
                        // to FC or FC to LC, but not for any other pair.
                        int originCurrencyId = int.Parse(e.Objects["OriginCurrencyID"]);
                        int destinationCurrencyId = int.Parse(e.Objects["DestinationCurrencyID"]);

                        if ((originCurrencyId == ThisLC.ID && destinationCurrencyId == ThisFC.ID) ||
                            (originCurrencyId == ThisFC.ID && destinationCurrencyId == ThisLC.ID))
                            refresh = true;
                    }
                }

                if (refresh)
                {
                    DoRefresh();
                }

                if (navigate)
                {
                    // A navigate request must carry ItemID. SelectCell then selects the first
                    // line-item cell with that id.
                    long itemId = Convert.ToInt64(e.Objects["ItemID"]);
                    SelectCell(itemId);
                }
            }
            catch (NoDataException)
            {
                Program.MainTCForm.CloseWindowByID(ScreenId);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Each key written here is read back by LoadLists and DisplaySystemMessages, so the names
        /// must stay in step with those casts. A null navigator returns the base data unchanged.
        /// </summary>
        protected override Dictionary<string, dynamic> ProcessUpdateLocalData(XPathNavigator data)
        {
            var localData = base.ProcessUpdateLocalData(data);
            if (data == null)
                return localData;

            localData["CalcOptions"] = data.ParseAndCreateFromXML<GeneralCalcOptions>();
            localData["LocalCurrency"] = data.ParseAndCreateFromXML<LocalCurrency>();
            localData["FunctionalCurrency"] = data.ParseAndCreateFromXML<FunctionalCurrency>();
            localData["CompanyIncomeCategories"] = data.ParseAndCreateListFromXML<CompanyIncomeCategory>("cicl");
            localData["TaskHeader"] = data.ParseAndCreateFromXML<TaskHeader>();
            localData["TaskMessage"] = data.ParseAndCreateFromXML<TaskMessage>();
            localData["ProvHeader"] = data.ParseAndCreateFromXML<ProvHeader>();
            localData["ProvTaxPeriod"] = data.ParseAndCreateFromXML<ProvTaxPeriod>();
            localData["ProvTaxYear"] = data.ParseAndCreateFromXML<ProvTaxYear>();
            localData["SystemMessages"] = data.ParseAndCreateFromXML<MetaMessage>();

            return localData;
        }

        /// <summary>
        /// Each column's estimation type is stored with that column. The context menu and the
        /// line-mode handlers read it to decide on Calculate and to build the line mode.
        /// </summary>
        protected override Dictionary<string, dynamic> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            var localData = base.ProcessColumnLocalData(colIndex, data);
            if (data == null)
                return localData;

            localData["ProvEstimationType"] = data.ParseAndCreateFromXML<ProvEstimationType>();
                
            return localData;
        }

        /// <summary>
        /// Returns no per-calculation print or export options.
        /// </summary>
        protected override dynamic GetPrintExportOptions()
        {
            return new Dictionary<CalculationSelection, string>();
        }

        /// <summary>
        /// A cancelled dialog returns None. RTC is only offered when royalties are available in the
        /// loaded options.
        /// </summary>
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            var selector = new ProvCalculationSelector
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable
            };

            if (selector.ShowDialog(this) != DialogResult.OK)
                return CalculationSelection.None;

            return selector.SelectedCalculations;
        }

        /// <summary>
        /// Same as the print selector, but the workbook can also be chosen for export.
        /// </summary>
        protected override CalculationSelection GetSelectExportCalculations()
        {
            var selector = new ProvCalculationSelector
            {
                AllowRTC = ThisCalcOptions.RoyaltyAvailable,
                AllowWorkbook = true
            };

            if (selector.ShowDialog(this) != DialogResult.OK)
                return CalculationSelection.None;

            return selector.SelectedCalculations;
        }

        /// <summary>
        /// Underscores in the calculation type value become spaces. For example, company "Co", type
        /// "A_B", year "Y" and period "P" give "Co - A B - Y - P.xlsx".
        /// </summary>
        protected override string GetIndividualExportFileName()
        {
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " +
                   ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisProvTaxYear.Description + " - " +
                   ThisProvTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - Prov - " + ThisProvTaxYear.Description + " - " +
                   ThisProvTaxPeriod.Description + ".xlsx";
        }

        /// <summary>
        /// The server returns XML that ParseReceivedXML routes through the overrides above into
        /// LocalData. The casts below must come after it. Workflow then applies the fresh options
        /// to the toolbar and the edit flag.
        /// </summary>
        private void LoadLists()
        {
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("ProvCTC/GetCTCXML",
                new Dictionary<string, dynamic>
                {
                    {"ProvHeaderID", CurrentProvHeaderID},
                    {"DisplayType", _pctcDisplay},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles}
                }));

            // Adopts the lock the server returned, so later posts that send LockInfo carry its id,
            // dummy flag and item.
            LockInfo.LockID = ThisLock.ID;
            LockInfo.isDummyLock = ThisLock.isDummyLock;
            LockInfo.ItemID = ThisLock.ItemID;

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisLC = (Currency)LocalData["LocalCurrency"];
            ThisFC = (Currency)LocalData["FunctionalCurrency"];
            ThisICs = (List<CompanyIncomeCategory>)LocalData["CompanyIncomeCategories"];
            ThisTaskHeader = (TaskHeader)LocalData["TaskHeader"];
            ThisTaskMessage = (TaskMessage)LocalData["TaskMessage"];
            ThisProvHeader = (ProvHeader)LocalData["ProvHeader"];
            ThisProvTaxPeriod = (ProvTaxPeriod)LocalData["ProvTaxPeriod"];
            ThisProvTaxYear = (ProvTaxYear)LocalData["ProvTaxYear"];

            Workflow();
        }

        /// <summary>
        /// The finally block resumes toolbar layout even if the options are null and an assignment
        /// throws.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();

                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                txtState.Text = ThisCalcOptions.State;
                royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;
                // Controls whether ContextMenuStrip_Opening shows any mapping or line-mode
                // actions.
                Editable = ThisCalcOptions.Editable;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// False until the first LoadLists, so the context menu offers only the audit log before
        /// data arrives.
        /// </summary>
        private bool Editable = false;

        /// <summary>
        /// Delegates to the base DrawGrid and passes doRedraw through unchanged.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvCTC, doRedraw, false);
        }

        /// <summary>
        /// Does nothing if a redraw is already in progress. Otherwise it clears the selection and
        /// scans row by row for the first LineItem cell with the requested id, making it current
        /// and scrolling to it. The early return still runs EndRedraw through the finally block.
        /// </summary>
        private void SelectCell(long itemID)
        {
            if (dgvCTC.Redrawing)
                return;

            dgvCTC.BeginRedraw();
            try
            {
                foreach (DataGridViewCell cell in dgvCTC.SelectedCells)
                    cell.Selected = false;

                for (int x = 0; x < dgvCTC.Rows.Count; x++)
                {
                    for (int y = 0; y < dgvCTC.Columns.Count; y++)
                    {
                        DataGridViewCell thisCell = dgvCTC.Rows[x].Cells[y];
                        // Untagged cells, such as blank spacer cells, are skipped before the tag
                        // is inspected.
                        if (thisCell?.Tag != null)
                        {
                            RenveFen.Data.CellTag thisTag = thisCell.Tag as RenveFen.Data.CellTag;
                            if (thisTag.ItemID == itemID && thisTag.CellType == RenveFen.Data.CellType.LineItem)
                            {
                                thisCell.Selected = true;
                                dgvCTC.CurrentCell = thisCell;
                                dgvCTC.FirstDisplayedCell = thisCell;
                                return;
                            }
                        }
                    }
                }
            }
            finally
            {
                dgvCTC.EndRedraw();
            }
        }

        /// <summary>
        /// Each Go, print and export handler delegates to the main form or the base class and
        /// reports failures at Medium severity without reloading.
        /// </summary>
        private void summaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvHeader(CurrentCompanyID, CurrentProvHeaderID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvRTC(CurrentCompanyID, CurrentProvHeaderID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The trial balance and workbook windows also receive the current lock id, so the value
        /// from the last LoadLists is used.
        /// </summary>
        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvTrialBalance(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                PrintCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                PrintSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                ExportCurrentCalculation();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExportSelectedCalculations();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Rebuilds the flags from the menu check marks. For example, checking only Actual Adjusted
        /// and Budget/Forecast gives ActualAdjusted | BudgetForecast, and unchecking all three
        /// gives 0.
        /// </summary>
        private PCTCDisplay _GetTypesToDisplay()
        {
            PCTCDisplay typesToDisplay = 0;

            if (actualAdjustedToolStripMenuItem.Checked)
                typesToDisplay |= PCTCDisplay.ActualAdjusted;

            if (actualPlusBudgetToolStripMenuItem.Checked)
                typesToDisplay |= PCTCDisplay.ActualPlusBudget;

            if (budgetForecastToolStripMenuItem.Checked)
                typesToDisplay |= PCTCDisplay.BudgetForecast;

            return typesToDisplay;
        }

        /// <summary>
        /// CheckOnClick is not set on these items, so each handler flips Checked itself, recomputes
        /// the flags, and reloads from the server with the new DisplayType.
        /// </summary>
        private void actualAdjustedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                actualAdjustedToolStripMenuItem.Checked = !actualAdjustedToolStripMenuItem.Checked;
                _pctcDisplay = _GetTypesToDisplay();
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        private void actualPlusBudgetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                actualPlusBudgetToolStripMenuItem.Checked = !actualPlusBudgetToolStripMenuItem.Checked;
                _pctcDisplay = _GetTypesToDisplay();
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Wired to the Budget / Forecast item despite its name.
        /// </summary>
        private void budgetOtherToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                budgetForecastToolStripMenuItem.Checked = !budgetForecastToolStripMenuItem.Checked;
                _pctcDisplay = _GetTypesToDisplay();
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Hides or disables every custom item first and then turns on only what the current cell
        /// allows. The audit log depends only on the cell having a tag, and a non-editable
        /// calculation stops with everything else hidden.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _Calculate.Visible = false;
            _Manual.Visible = false;
            _LineTypeSep.Visible = false;
            _MapItem.Enabled = false;
            _UnmapItem.Enabled = false;
            _SwapSign.Visible = false;
            _SetPercentage.Visible = false;
            _viewAuditLog.Enabled = (dgvCTC.CurrentCell?.Tag != null);

            if (!Editable) return;

            DataGridViewCell cell = dgvCTC.CurrentCell;
            CellTag tag = (CellTag)cell?.Tag;

            if (tag == null) return;

            var column = Grid.Columns[cell.ColumnIndex];

            var localData = column.LocalData;
            ProvEstimationType estimationType = null;
            if (localData.ContainsKey("ProvEstimationType"))
                estimationType = localData["ProvEstimationType"] as ProvEstimationType;

            // Trend and other CTC column cells offer the line-mode choice. Calculate is hidden
            // again when the column's estimation type does not use projection.
            if (tag.CellType == CellType.ColumnTrend_CTC || tag.CellType == CellType.ColumnOther_CTC)
            {
                _Calculate.Visible = true;
                _Manual.Visible = true;
                _LineTypeSep.Visible = true;

                if (estimationType.UseProjection == false)
                {
                    _Calculate.Visible = false;
                }

                return;
            }


            // Only line items can be mapped, so other cell types leave the mapping entries
            // disabled.
            if (tag.CellType != CellType.LineItem) return;

            string calculationGroupCode =
                (dgvCTC.Rows[cell.RowIndex].Tag as Row).CalculationGroupCode;
            long itemID = tag.ItemID.GetValueOrDefault();
            var mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PCTC", String.Empty,
                itemID);

            // In both branches, an existing mapping enables Un-map, Swap Sign and Set Percentage,
            // while a missing mapping enables only Map.
            if (calculationGroupCode != "CTC_M")
            {
                _UnmapItem.Enabled = mapping.IsPopulated;
                _MapItem.Enabled = !_UnmapItem.Enabled;
                _SwapSign.Visible = _UnmapItem.Enabled;
                _SetPercentage.Visible = _UnmapItem.Enabled;
            }
            else
            {
                if (mapping.IsPopulated)
                {
                    _MapItem.Enabled = false;
                    _UnmapItem.Enabled = true;
                    _SwapSign.Visible = true;
                    _SetPercentage.Visible = true;
                }
                else
                {
                    _MapItem.Enabled = true;
                    _UnmapItem.Enabled = false;
                    _SwapSign.Visible = false;
                    _SetPercentage.Visible = false;
                }
            }

            // A read-only cell can never gain a new mapping, whatever the mapping state.
            if (cell.ReadOnly)
            {
                _MapItem.Enabled = false;
            }
        }

        /// <summary>
        /// Posts line mode "C" for the current trend or other cell, built from the cell's item, the
        /// row's calculation group and item, and the column's estimation type. It then broadcasts
        /// UPDATE-LINE-MODE with this header id, which RefreshForm treats as a reason to reload.
        /// </summary>
        private void Calculate_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell cell = dgvCTC.CurrentCell;
                CellTag tag = (CellTag)cell.Tag;

                if (tag == null) return;
                if (!((tag.CellType == CellType.ColumnTrend_CTC) || (tag.CellType == CellType.ColumnOther_CTC)))
                    return;

                long itemId = tag.ItemID.GetValueOrDefault();
                var row = dgvCTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                // Value throws when the row has no calculation group. The catch reports this at
                // Medium severity and nothing is posted.
                int calculationGroupId = row.CalculationGroup.Value;
                long? calculationItemId = row.CalculationItem;

                var column = Grid.Columns[cell.ColumnIndex];


                var localData = column.LocalData;
                ProvEstimationType estimationType = null;
                if (localData.ContainsKey("ProvEstimationType"))
                    estimationType = localData["ProvEstimationType"] as ProvEstimationType;

                ProvCTCLineMode lineMode = new ProvCTCLineMode
                {
                    ID = itemId,
                    EstimationTypeID = estimationType.ID,
                    CalculationGroupID = calculationGroupId,
                    CalculationItemID = calculationItemId,
                    LineMode = "C"
                };

                Helpers.Utils.ServerPostCall<string>("ProvCTC/UpdateLineMode",
                    new Dictionary<string, dynamic>
                    {
                        {"ProvHeaderID", CurrentProvHeaderID},
                        {"LineMode", lineMode},
                        {"LockInfo", LockInfo}
                    });

                var refreshData = new RefreshData("ProvCTCEditor-Calculate") { { "UPDATE-LINE-MODE" }, { "ProvHeaderID", CurrentProvHeaderID.ToString() } };
                Program.DoRefresh(refreshData);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Same flow as Calculate_Click, but posts line mode "M" under its own refresh source name.
        /// </summary>
        private void Manual_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewCell cell = dgvCTC.CurrentCell;
                CellTag tag = (CellTag)cell.Tag;

                if (tag == null) return;
                if (!((tag.CellType == CellType.ColumnTrend_CTC) || (tag.CellType == CellType.ColumnOther_CTC)))
                    return;

                long itemId = tag.ItemID.GetValueOrDefault();
                var row = dgvCTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;
                int calculationGroupId = row.CalculationGroup.Value;
                long? calculationItemId = row.CalculationItem;

                var column = Grid.Columns[cell.ColumnIndex];


                var localData = column.LocalData;
                ProvEstimationType ProjType = null;
                if (localData.ContainsKey("ProvEstimationType"))
                    ProjType = localData["ProvEstimationType"] as ProvEstimationType;

                ProvCTCLineMode lineMode = new ProvCTCLineMode
                {
                    ID = itemId,
                    EstimationTypeID = ProjType.ID,
                    CalculationGroupID = calculationGroupId,
                    CalculationItemID = calculationItemId,
                    LineMode = "M"
                };

                Helpers.Utils.ServerPostCall<string>("ProvCTC/UpdateLineMode",
                    new Dictionary<string, dynamic>
                    {
                        {"ProvHeaderID", CurrentProvHeaderID},
                        {"LineMode", lineMode},
                        {"LockInfo", LockInfo}
                    });

                var refreshData = new RefreshData("ProvCTCEditor-Manual") { { "UPDATE-LINE-MODE" }, { "ProvHeaderID", CurrentProvHeaderID.ToString() } };
                Program.DoRefresh(refreshData);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Mapping is handled entirely by the base DisplayMapCellHelp.
        /// </summary>
        private void MapItem_Click(object sender, EventArgs e)
        {
            DisplayMapCellHelp();
        }

        /// <summary>
        /// Deletes the mapping found for the current cell's item. It broadcasts UPDATE-MAPPINGS for
        /// this calculation, reloads this control directly, and finally sends a refresh using this
        /// window's identity.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (tag == null) return;

                long itemID = tag.ItemID.GetValueOrDefault();

                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PCTC",
                    String.Empty, itemID);

                Helpers.Utils.ServerPostCall<string>("Workbook/DeleteMapping",
                    new Dictionary<string, dynamic>()
                    {
                        {"MappingID", mapping.ID},
                        {"LockInfo", LockInfo}
                    });

                var refreshData = new RefreshData("ProvCTCEditor-UnmapItem"){"UPDATE-MAPPINGS",
                    {"CalculationType", CalculationType},
                    {"CalculationID", CalculationID.ToString()}};
                Program.DoRefresh(refreshData);

                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Flips the sign on the current item's mapping, reloads, and then refreshes the map bank
        /// for that mapping's worksheet row. The row is taken from the mapping captured before the
        /// reload.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (tag == null) return;

                long itemID = tag.ItemID.GetValueOrDefault();

                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PCTC",
                    String.Empty, itemID);

                Helpers.Utils.ServerPostCall<string>("Workbook/SwapMappingSign",
                    new Dictionary<string, dynamic>()
                    {
                        {"MappingID", mapping.ID},
                        {"LockInfo", LockInfo}
                    });

                LoadLists();
                PopulateGrid(true);

                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings,
                    mapping.WorksheetRow);

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The dialog opens with the mapping's current percentage. Cancelling returns before any
        /// server call or reload.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (tag == null) return;

                long itemID = tag.ItemID.GetValueOrDefault();

                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PCTC",
                    String.Empty, itemID);

                var percentageDialog = new MappingPercentage()
                {
                    Percentage = mapping.Percentage
                };

                if (percentageDialog.ShowDialog(this) != DialogResult.OK) return;

                Helpers.Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage",
                    new Dictionary<string, dynamic>()
                    {
                        {"MappingID", mapping.ID},
                        {"Percentage", percentageDialog.Percentage},
                        {"LockInfo", LockInfo}
                    });

                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Uses the current cell rather than the event's row and column. A line item with a mapping
        /// opens the workbook at the mapped cell's sheet location. If the mapped row is not among
        /// the loaded worksheet cells, a broken-mapping notice is shown, and an unpopulated target
        /// is silently ignored.
        /// </summary>
        private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                CellTag tag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (tag == null) return;
                if (tag.CellType != CellType.LineItem) return;

                long itemID = tag.ItemID.GetValueOrDefault();

                WorksheetMapping mapping = SelectHelper.SelectDetail(ThisWorksheetMappings, "PCTC",
                    String.Empty, itemID);

                if (!mapping.IsPopulated) return;

                WorksheetCell worksheetCell =
                    ThisWorksheetCells.Find(c =>
                        c.ID == mapping.WorksheetRow);
                if (worksheetCell == null)
                {
                    MessageBox.Show("The mapping to the workbook is broken", "Broken Mapping:");
                    return;
                }
                if (!worksheetCell.IsPopulated) return;

                Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID,
                    worksheetCell.SheetLocation, false);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Values written while the grid is redrawing are ignored, so filling the grid is not sent
        /// back to the server as edits.
        /// </summary>
        private void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (dgvCTC.Redrawing)
                return;

            var changes = new System.Collections.Generic.List<RenveFen.Data.XmlDataGridMultiplePaste>();
            try
            {
                var changedCell = dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                CellTag tag = (CellTag)changedCell.Tag;
                // The unboxing cast requires the cell to hold a decimal, and the tag must carry an
                // item id. Otherwise the catch reloads the grid, which drops the edit from the
                // screen.
                decimal value = (decimal)changedCell.Value;
                // A single edit is sent through the multi-paste API as a one-element batch tagged
                // PROV_CTC.
                var change = new RenveFen.Data.XmlDataGridMultiplePaste()
                {
                    CalculationItemID = (long)tag.ItemID,
                    CellValue = value,
                    CellType = tag.CellType,
                    ControlType = "PROV_CTC"
                };
                changes.Add(change);
                var pasteApi = new RenveFen.Client.Helpers.OneClickDataGridMultiplePasteApi();
                pasteApi.UpDateCellValuesChanges(changes, LockInfo);
                LoadLists();
                PopulateGrid(true);
                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex,
                    Program.Severity.Medium);
                LoadLists();
                PopulateGrid(true);
            }
        }

        /// <summary>
        /// Lets the base class update its numeric summary for the newly selected cells.
        /// </summary>
        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvCTC);
        }

        /// <summary>
        /// This and the next two overrides expose the loaded options and fixed selection to the
        /// base class and callers. They are only valid after the first load.
        /// </summary>
        public override GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            return ThisCalcOptions.TBAvailable;
        }

        /// <summary>
        /// Disposes designer components when disposing explicitly, then defers to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar (Go, Print, Export, a read-only State box and the Show filters) and
        /// the grid, and wires their events. The three Show items start checked to match
        /// _pctcDisplay. The final child order lets the top-docked toolbar claim its strip before
        /// the grid fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(CTCControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.summaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssState = new System.Windows.Forms.ToolStripSeparator();
            this.tslState = new System.Windows.Forms.ToolStripLabel();
            this.txtState = new System.Windows.Forms.ToolStripTextBox();
            this.tssShow = new System.Windows.Forms.ToolStripSeparator();
            this.btnShow = new System.Windows.Forms.ToolStripDropDownButton();
            this.actualAdjustedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actualPlusBudgetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.budgetForecastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dgvCTC = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.btnGo,
                this.tssGo,
                this.btnPrint,
                this.btnExport,
                this.tssState,
                this.tslState,
                this.txtState,
                this.tssShow,
                this.btnShow
            });
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1391, 27);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.summaryToolStripMenuItem,
                this.royaltiesToolStripMenuItem,
                this.trialBalanceToolStripMenuItem,
                this.workbookToolStripMenuItem
            });
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(51, 24);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // summaryToolStripMenuItem
            // 
            this.summaryToolStripMenuItem.Name = "summaryToolStripMenuItem";
            this.summaryToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.summaryToolStripMenuItem.Text = "&Summary";
            this.summaryToolStripMenuItem.Click += new System.EventHandler(this.summaryToolStripMenuItem_Click);
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.rtcToolStripMenuItem
            });
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.royaltiesToolStripMenuItem.Text = "&Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(116, 26);
            this.rtcToolStripMenuItem.Text = "&RTC";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(176, 26);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 27);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.selectPrintCalculationsToolStripMenuItem
            });
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(67, 24);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click +=
                new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.selectCalculationsToolStripMenuItem
            });
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(80, 24);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click +=
                new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 27);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(50, 24);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(116, 27);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // tssShow
            // 
            this.tssShow.Name = "tssShow";
            this.tssShow.Size = new System.Drawing.Size(6, 27);
            // 
            // btnShow
            // 
            this.btnShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.actualAdjustedToolStripMenuItem,
                this.actualPlusBudgetToolStripMenuItem,
                this.budgetForecastToolStripMenuItem
            });
            this.btnShow.Image = ((System.Drawing.Image)(resources.GetObject("btnShow.Image")));
            this.btnShow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(59, 24);
            this.btnShow.Text = "&Show";
            // 
            // actualAdjustedToolStripMenuItem
            // 
            this.actualAdjustedToolStripMenuItem.Checked = true;
            this.actualAdjustedToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.actualAdjustedToolStripMenuItem.Name = "actualAdjustedToolStripMenuItem";
            this.actualAdjustedToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.actualAdjustedToolStripMenuItem.Text = "&Actual Adjusted";
            this.actualAdjustedToolStripMenuItem.Click +=
                new System.EventHandler(this.actualAdjustedToolStripMenuItem_Click);
            // 
            // actualPlusBudgetToolStripMenuItem
            // 
            this.actualPlusBudgetToolStripMenuItem.Checked = true;
            this.actualPlusBudgetToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.actualPlusBudgetToolStripMenuItem.Name = "actualPlusBudgetToolStripMenuItem";
            this.actualPlusBudgetToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.actualPlusBudgetToolStripMenuItem.Text = "Actual Plus &Budget";
            this.actualPlusBudgetToolStripMenuItem.Click +=
                new System.EventHandler(this.actualPlusBudgetToolStripMenuItem_Click);
            // 
            // budgetForecastToolStripMenuItem
            // 
            this.budgetForecastToolStripMenuItem.Checked = true;
            this.budgetForecastToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.budgetForecastToolStripMenuItem.Name = "budgetForecastToolStripMenuItem";
            this.budgetForecastToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
            this.budgetForecastToolStripMenuItem.Text = "Budget / &Forecast";
            this.budgetForecastToolStripMenuItem.Click +=
                new System.EventHandler(this.budgetOtherToolStripMenuItem_Click);
            // 
            // dgvCTC
            // 
            this.dgvCTC.AllowUserToAddRows = false;
            this.dgvCTC.AllowUserToDeleteRows = false;
            this.dgvCTC.ColumnHeadersHeight = 15;
            this.dgvCTC.ColumnHeadersHeightSizeMode =
                System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 7.8F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))),
                ((int)(((byte)(40)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvCTC.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgvCTC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCTC.Location = new System.Drawing.Point(0, 27);
            this.dgvCTC.Margin = new System.Windows.Forms.Padding(5);
            this.dgvCTC.Name = "dgvCTC";
            this.dgvCTC.RowHeadersWidth = 21;
            this.dgvCTC.RowHeadersWidthSizeMode =
                System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvCTC.Size = new System.Drawing.Size(1391, 933);
            this.dgvCTC.TabIndex = 1;
            this.dgvCTC.CellDoubleClick +=
                new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
            this.dgvCTC.CellValueChanged +=
                new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this
                    .dgvCTC_CellValueChanged);
            this.dgvCTC.SelectionChanged += new System.EventHandler(this.dgvCTC_SelectionChanged);
            // 
            // CTCControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvCTC);
            this.Controls.Add(this.tsMain);
            this.Margin = new System.Windows.Forms.Padding(3, 14, 3, 14);
            this.Name = "CTCControl";
            this.Size = new System.Drawing.Size(1391, 960);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvCTC, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
