using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Forms;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.Objects;
using RenveFen.Helpers.GridView;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.UserControls.Calculations.Provisional
{
    public class CTCControl : MappableControl
    {
        #region Private Variables

        private int _currentCompanyID; // Current CompanyID
        private int _currentProvHeaderID; // Current ProvHeaderID

        // Data from the server
        private GeneralCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private List<CompanyIncomeCategory> ThisICs;
        private TaskHeader ThisTaskHeader;
        private TaskMessage ThisTaskMessage;
        #endregion

        private ProvHeader ThisProvHeader;
        private ProvTaxPeriod ThisProvTaxPeriod;
        private ProvTaxYear ThisProvTaxYear;
        private PCTCDisplay _pctcDisplay = PCTCDisplay.ActualAdjusted | PCTCDisplay.ActualPlusBudget | PCTCDisplay.Forecast;
        private bool Editable;

        /// <summary>
        /// Current Company Identifier.
        /// </summary>
        public int CurrentCompanyID
        {
            get => this._currentCompanyID;
            set => this._currentCompanyID = value;
        }

        /// <summary>
        /// Current Provisional Header Identifier.
        /// </summary>
        public int CurrentProvHeaderID
        {
            get => this._currentProvHeaderID;
            set => this._currentProvHeaderID = value;
        }

        protected override CalculationSelection CurrentCalculationType => CalculationSelection.PCTC;

        #region Constructor

        public CTCControl()
        {
            using (new MethodLogger(Log, 5))
            {
                InitializeComponent();

                CalculationType = "PH";

                // Bind the data grid to this instance for the improved on-demand validation.
                BindToDataGridView(this.dgvCTC);
            }
        }


        #endregion

        #region Mouse Context Menu

        private ToolStripMenuItem _Calculate;
        private ToolStripMenuItem _Manual;
        private ToolStripSeparator _LineTypeSep;
        private ToolStripMenuItem _MapItem;
        private ToolStripMenuItem _UnmapItem;
        private ToolStripMenuItem _SwapSign;
        private ToolStripMenuItem _SetPercentage;

        private void CreateMappingMenu()
        {
            using (new MethodLogger(Log, 2))
            {
                // Calculate
                this._Calculate = new ToolStripMenuItem("Calculate");
                this._Calculate.Click += Calculate_Click;

                // Manual
                this._Manual = new ToolStripMenuItem("User-Defined");
                this._Manual.Click += Manual_Click;

                // Map Item
                this._MapItem = new ToolStripMenuItem("Map Workbook Cell...");
                this._MapItem.Click += MapItem_Click;

                // UnMap Item
                this._UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
                this._UnmapItem.Click += UnmapItem_Click;

                // Swap Sign
                this._SwapSign = new ToolStripMenuItem("Swap Sign");
                this._SwapSign.Click += SwapSign_Click;

                // Set Percentage
                this._SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
                this._SetPercentage.Click += SetPercentage_Click;

                // View audit log
                _viewAuditLog = new ToolStripMenuItem("View item audit log...");
                _viewAuditLog.Click += _viewAuditLog_Click;

                // Fill data grid context menu
                this.dgvCTC.ContextMenuStrip.Items.Insert(0, this._SetPercentage);
                this.dgvCTC.ContextMenuStrip.Items.Insert(0, this._SwapSign);
                this.dgvCTC.ContextMenuStrip.Items.Insert(0, this._UnmapItem);
                this.dgvCTC.ContextMenuStrip.Items.Insert(0, this._MapItem);

                this._LineTypeSep = new ToolStripSeparator();
                this.dgvCTC.ContextMenuStrip.Items.Insert(0, this._Manual);
                this.dgvCTC.ContextMenuStrip.Items.Insert(0, this._Calculate);

                this.dgvCTC.ContextMenuStrip.Items.Add(this._viewAuditLog);

                this.dgvCTC.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            using (new MethodLogger(Log, 2, nameof(msg), nameof(keyData)))
            {
                if (keyData == (Keys.F8 | Keys.Control | Keys.Alt))
                {
                    ShowAssessableLossLimitationBreakdown();
                    return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        private void ShowAssessableLossLimitationBreakdown()
        {
            using (new MethodLogger(Log, 2))
            {
                try
                {
                    var response = WaitOperationManager.Instance.StartBlockingWaitOperation(
                        FindForm(),
                        new IndeterminateWaitOperationTask("Loading assessable loss limitation breakdown...", "Loading..."),
                        controller => Helpers.Utils.ServerPostCall<byte[]>("ProvCTC/GetAssessableLossBreakdown",
                            new Dictionary<string, object>
                            {
                                { "ProvHeaderId", ThisProvHeader.ID },
                                { "LockInfo", LockInfo }
                            })
                    );

                    var workbook = new DevExpress.Spreadsheet.Workbook();
                    workbook.LoadDocument(response);

                    var form = new SpreadsheetViewer();
                    form.DisplayWorkbook("Assessable Loss Limitation Breakdown", workbook);
                    form.ShowDialog(this);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.High);
                }
            }
        }

        private ToolStripMenuItem _viewAuditLog;

        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                new AuditViewer(new AuditLogSearchParameters(
                    null,
                    null,
                    new List<string> { "CTCItem" },
                    null,
                    new Dictionary<string, object>
                    {
                        { "CTCItemId", (this.dgvCTC.CurrentCell.Tag as CellTag).ItemID }
                    }
                )).ShowDialog(this);
            }
        }

        #endregion

        public override string Title => ThisCalcOptions.Title;

        #region Base Members

        protected override void OnLoad(EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(e)))
            {
                try
                {
                    base.OnLoad(e);

                    this.CalculationID = this.CurrentProvHeaderID;
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = this.CurrentCompanyID;
                    LockInfo.Screen = "PCTC";

                    DoRefresh();
                    CreateMappingMenu();
                    CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvCTC, CurrentCalculationType.ToString(), "Template", Grid, this);

                    // Set Identity for Refreshing
                    var groups = this.ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                    var groupIDs = string.Empty;
                    if (groups.Count > 0)
                    {
                        groupIDs = groups.Aggregate((current, next) => current + "," + next);
                    }

                    _identity = new Dictionary<string, string> { { "GroupID", groupIDs }, { "ProvHeaderID", this.CurrentProvHeaderID.ToString() }, { "Window", "ProvCTC" } };
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        public override void DoRefresh()
        {
            using (new MethodLogger(Log, 1))
            {
                LoadLists();

                // Populate the grid
                PopulateGrid(true);
                base.DoRefresh();
            }
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            using (new MethodLogger(Log, 1, nameof(matchList)))
            {
                if (base.CanBringToFront(matchList))
                {
                    return true;
                }

                if (matchList == null)
                {
                    return false;
                }

                try
                {
                    if (matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "ProvCTC")
                    {
                        if (matchList.ContainsKey("ProvHeaderID") && matchList["ProvHeaderID"] == this.CurrentProvHeaderID.ToString())
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

                return false;
            }
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                base.RefreshForm(sender, e);

                if (e.Objects == null)
                {
                    return;
                }

                try
                {
                    bool doRefresh = false;
                    bool navigateTo = false;

                    // Check for some common objects
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        if (IsMatch(e.Objects))
                        {
                            doRefresh = true;
                        }
                    }

                    if (e.Objects.ContainsKey("UPDATE-LINE-MODE") && e.Objects.ContainsKey("ProvHeaderID"))
                    {
                        if (e.Objects["ProvHeaderID"] == this.CurrentProvHeaderID.ToString())
                        {
                            doRefresh = true;
                        }
                    }

                    if (e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") && e.Objects.ContainsKey("ProvHeaderID"))
                    {
                        if (e.Objects["ProvHeaderID"] == this.CurrentProvHeaderID.ToString())
                        {
                            doRefresh = true;
                        }
                    }

                    if (e.Objects.ContainsKey("PCTC-NAVIGATE") && e.Objects.ContainsKey("ProvHeaderID"))
                    {
                        if (e.Objects["ProvHeaderID"] == this.CurrentProvHeaderID.ToString())
                        {
                            navigateTo = true;
                        }
                    }

                    // Check for some specific objects
                    string window = string.Empty;

                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];

                        switch (window)
                        {
                            case "ProvSummary":
                            case "ProvRTC":

                                if (e.Objects["ProvHeaderID"] == this.CurrentProvHeaderID.ToString())
                                {
                                    doRefresh = true;
                                }

                                break;

                            case "ExchangeRateManager":

                                int originCurrencyId = int.Parse(e.Objects["OriginCurrencyID"]);
                                int destCurrencyId = int.Parse(e.Objects["DestinationCurrencyID"]);

                                if ((originCurrencyId == ThisLC.ID && destCurrencyId == ThisFC.ID) ||
                                    (originCurrencyId == ThisFC.ID && destCurrencyId == ThisLC.ID))
                                {
                                    doRefresh = true;
                                }

                                break;

                            default:
                                return;
                        }
                    }

                    if (doRefresh)
                    {
                        DoRefresh();
                    }

                    if (navigateTo)
                    {
                        long itemID = Convert.ToInt64(e.Objects["ItemID"]);
                        SelectCell(itemID);
                    }
                }
                catch (NoDataException)
                {
                    Program.MainTCForm.CloseWindowByID(ScreenId);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (new MethodLogger(Log, 4, nameof(data)))
            {
                var ret = base.ProcessUpdateLocalData(data);

                if (data == null)
                {
                    return ret;
                }

                ret["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
                ret["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
                ret["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
                ret["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");
                ret["TaskHeader"] = XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data);
                ret["TaskMessage"] = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data);
                ret["ProvHeader"] = XmlHelpers.ParseAndCreateFromXML<ProvHeader>(data);
                ret["ProvTaxPeriod"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxPeriod>(data);
                ret["ProvTaxYear"] = XmlHelpers.ParseAndCreateFromXML<ProvTaxYear>(data);

                return ret;
            }
        }

        protected override Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            using (new MethodLogger(Log, 4, nameof(colIndex), nameof(data)))
            {
                var ret = base.ProcessColumnLocalData(colIndex, data);

                if (data == null)
                {
                    return ret;
                }

                ret["ProvEstimationType"] = XmlHelpers.ParseAndCreateFromXML<ProvEstimationType>(data);

                return ret;
            }
        }

        #endregion

        #region Print / Export

        protected override object GetPrintExportOptions()
        {
            using (new MethodLogger(Log, 2))
            {
                return new Dictionary<CalculationSelection, string>();
            }
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            using (new MethodLogger(Log, 2))
            {
                var fSelector = new ProvCalculationSelector { AllowRTC = ThisCalcOptions.RoyaltyAvailable };

                if (fSelector.ShowDialog(this) != DialogResult.OK)
                {
                    return 0;
                }

                return fSelector.SelectedCalculations;
            }
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            using (new MethodLogger(Log, 2))
            {
                var fSelector = new ProvCalculationSelector { AllowRTC = ThisCalcOptions.RoyaltyAvailable, AllowWorkbook = true };

                if (fSelector.ShowDialog(this) != DialogResult.OK)
                {
                    return 0;
                }

                return fSelector.SelectedCalculations;
            }
        }

        protected override string GetIndividualExportFileName()
        {
            using (new MethodLogger(Log, 2))
            {
                return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
            }
        }

        protected override string GetWorkbookExportFileName()
        {
            using (new MethodLogger(Log, 2))
            {
                return ThisCompany.Name + " - Workbook - " + ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
            }
        }

        protected override string GetCombinedExportFileName()
        {
            using (new MethodLogger(Log, 2))
            {
                return ThisCompany.Name + " - Prov - " + ThisProvTaxYear.Description + " - " + ThisProvTaxPeriod.Description + ".xlsx";
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Load the grid from the server.
        /// </summary>
        private void LoadLists()
        {
            using (new MethodLogger(Log, 2))
            {
                var xml = Helpers.Utils.ServerPostCall<string>("ProvCTC/GetCTCXML", new Dictionary<string, object>
                {
                    { "ProvHeaderID", this.CurrentProvHeaderID },
                    { "DisplayType", this._pctcDisplay },
                    { "LockInfo", LockInfo },
                    { "Roles", Program.Roles }
                });

                ParseReceivedXML(xml);

                LockInfo.LockID = ThisLock.ID;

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
        }

        /// <summary>
        /// Manage the Workflow.
        /// </summary>
        private void Workflow()
        {
            using (new MethodLogger(Log, 2))
            {
                try
                {
                    this.tsMain.SuspendLayout();

                    this.trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;

                    this.txtState.Text = ThisCalcOptions.State;

                    this.royaltiesToolStripMenuItem.Visible = ThisCalcOptions.RoyaltyAvailable;

                    this.Editable = ThisCalcOptions.Editable;
                }
                finally
                {
                    this.tsMain.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Populate the grid.
        /// </summary>
        /// <param name="doRedraw"></param>
        private void PopulateGrid(bool doRedraw)
        {
            using ( new MethodLogger(Log, 2, nameof(doRedraw)))
            {
                DrawGrid(this.dgvCTC, doRedraw);
            }
        }

        #endregion

        #region Event Handlers

        private void SelectCell(long itemID)
        {
            using (new MethodLogger(Log, 2, nameof(itemID)))
            {
                if (this.dgvCTC.Redrawing)
                {
                    return;
                }

                this.dgvCTC.BeginRedraw();

                try
                {
                    foreach (var s in this.dgvCTC.SelectedCells)
                    {
                        ((DataGridViewCell)s).Selected = false;
                    }

                    for (int r = 0; r < this.dgvCTC.Rows.Count; r++)
                    {
                        for (int c = 0; c < this.dgvCTC.Columns.Count; c++)
                        {
                            var cell = this.dgvCTC.Rows[r].Cells[c];
                            if (cell?.Tag != null && (cell.Tag as CellTag).ItemID == itemID)
                            {
                                cell.Selected = true;
                                this.dgvCTC.CurrentCell = cell;
                                this.dgvCTC.FirstDisplayedCell = cell;
                                return;
                            }
                        }
                    }
                }
                finally
                {
                    this.dgvCTC.EndRedraw();
                }
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Go to the ProvSummary form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void summaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    Program.MainTCForm.ShowProvHeader(this.CurrentCompanyID, this.CurrentProvHeaderID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Go to the RTC form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    Program.MainTCForm.ShowProvRTC(this.CurrentCompanyID, this.CurrentProvHeaderID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    Program.MainTCForm.ShowProvTrialBalance(this.CurrentCompanyID, this.CurrentProvHeaderID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    Program.MainTCForm.ShowProvWorkbook(this.CurrentCompanyID, this.CurrentProvHeaderID, ThisLock.ID);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        #endregion

        #region Print / Export

        /// <summary>
        /// Print the current calculation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_ButtonClick(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    PrintCurrentCalculation();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Print selected calculations.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    PrintSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Export the current calculation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_ButtonClick(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    ExportCurrentCalculation();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Export selected calculations.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    ExportSelectedCalculations();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Show query mapping dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShowMappings_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var fQS = new MappingLister
                    {
                        CurrentCompanyID = this.CurrentCompanyID,
                        CurrentCalulationType = "PH",
                        CurrentCalculationID = this.CurrentProvHeaderID,
                        ThisWorksheetCells = ThisWorksheetCells,
                        DGV = this.dgvCTC,
                        CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("PCTC", StringComparison.Ordinal)).ToList()
                    };

                    if (fQS.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    long pctcLineItemId = fQS.SelectedMapping.ItemID;
                    SelectCell(pctcLineItemId);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        #endregion

        #region Grid

        private PCTCDisplay _GetTypesToDisplay()
        {
            using (new MethodLogger(Log, 2))
            {
                var ret = (PCTCDisplay)0;

                if (this.actualAdjustedToolStripMenuItem.Checked)
                {
                    ret |= PCTCDisplay.ActualAdjusted;
                }

                if (this.actualPlusBudgetToolStripMenuItem.Checked)
                {
                    ret |= PCTCDisplay.ActualPlusBudget;
                }

                if (this.budgetForecastToolStripMenuItem.Checked)
                {
                    ret |= PCTCDisplay.Forecast;
                }

                return ret;
            }
        }

        /// <summary>
        /// Selected "Actual Adjusted" from the "Show" drop down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void actualAdjustedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    this.actualAdjustedToolStripMenuItem.Checked = !this.actualAdjustedToolStripMenuItem.Checked;
                    this._pctcDisplay = _GetTypesToDisplay();

                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Selected "Actual Plus Budget" from the "Show" drop down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void actualPlusBudgetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    this.actualPlusBudgetToolStripMenuItem.Checked = !this.actualPlusBudgetToolStripMenuItem.Checked;
                    this._pctcDisplay = _GetTypesToDisplay();

                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Selected "Budget / Forecast" from the "Show" drop down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void budgetOtherToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    this.budgetForecastToolStripMenuItem.Checked = !this.budgetForecastToolStripMenuItem.Checked;
                    this._pctcDisplay = _GetTypesToDisplay();

                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        #endregion

        #region Mouse Context Menu

        /// <summary>
        /// Context Menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                this._Calculate.Visible = false;
                this._Manual.Visible = false;
                this._LineTypeSep.Visible = false;
                this._MapItem.Enabled = false;
                this._UnmapItem.Enabled = false;
                this._SwapSign.Visible = false;
                this._SetPercentage.Visible = false;
                this._viewAuditLog.Enabled = this.dgvCTC.CurrentCell?.Tag != null;

                if (this.Editable)
                {
                    var cell = this.dgvCTC.CurrentCell;

                    if (cell.Tag is CellTag ct)
                    {
                        var columnLocalData = Grid.Columns[cell.ColumnIndex].LocalData;
                        ProvEstimationType est = null;

                        if (columnLocalData.ContainsKey("ProvEstimationType"))
                        {
                            est = columnLocalData["ProvEstimationType"] as ProvEstimationType;
                        }

                        if (ct.CellType == CellType.Calculation || ct.CellType == CellType.Rate)
                        {
                            this._Calculate.Visible = true;
                            this._Manual.Visible = true;
                            this._LineTypeSep.Visible = true;

                            // Also, if the estimation method has "projection off", disable "calculate"
                            if (!est.UseProjection)
                            {
                                this._Calculate.Visible = false;
                            }
                        }
                        else if (ct.CellType == CellType.Mapped)
                        {
                            string cgType = (this.dgvCTC.Rows[cell.RowIndex].Tag as Row).CalculationGroupCode;
                            long itemid = (ct.ItemID != null) ? ct.ItemID.Value : 0;
                            var map = ThisWorksheetMappings.SelectDetail("PCTC", string.Empty, itemid);

                            if (cgType != "CTC_M")
                            {
                                this._UnmapItem.Enabled = map.IsPopulated;
                                this._MapItem.Enabled = !this._UnmapItem.Enabled;

                                this._SwapSign.Visible = this._UnmapItem.Enabled;
                                this._SetPercentage.Visible = this._UnmapItem.Enabled;
                            }
                            else
                            {
                                if (map.IsPopulated)
                                {
                                    this._MapItem.Enabled = false;
                                    this._UnmapItem.Enabled = true;

                                    this._SwapSign.Visible = true;
                                    this._SetPercentage.Visible = true;
                                }
                                else
                                {
                                    this._MapItem.Enabled = true;
                                    this._UnmapItem.Enabled = false;

                                    this._SwapSign.Visible = false;
                                    this._SetPercentage.Visible = false;
                                }
                            }

                            if (cell.ReadOnly)
                            {
                                this._MapItem.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the line to calculated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Calculate_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = this.dgvCTC.CurrentCell;

                    if (cell.Tag is CellTag ct)
                    {
                        if (ct.CellType == CellType.Calculation || ct.CellType == CellType.Rate)
                        {
                            long itemId = ct.ItemID.GetValueOrDefault();
                            var row = this.dgvCTC.Rows[cell.RowIndex].Tag as Row;
                            int calGroup = row.CalculationGroup.Value;
                            var calItem = row.CalculationItem;
                            var columnLocalData = Grid.Columns[cell.ColumnIndex].LocalData;
                            ProvEstimationType est = null;

                            if (columnLocalData.ContainsKey("ProvEstimationType"))
                            {
                                est = columnLocalData["ProvEstimationType"] as ProvEstimationType;
                            }

                            var mode = new ProvCTCLineMode { ID = itemId, EstimationTypeID = est.ID, CalculationGroupID = calGroup, CalculationItemID = calItem, LineMode = "C" };

                            Helpers.Utils.ServerPostCall<string>("ProvCTC/UpdateLineMode", new Dictionary<string, object>
                            {
                                { "ProvHeaderID", this.CurrentProvHeaderID },
                                { "LineMode", mode },
                                { "LockInfo", LockInfo }
                            });

                            Program.DoRefresh(new RefreshData("ProvCTCEditor-Calculate") { "UPDATE-LINE-MODE", { "ProvHeaderID", this.CurrentProvHeaderID.ToString() } });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Sets the localcell to user defined / manual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Manual_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = this.dgvCTC.CurrentCell;

                    if (cell.Tag is CellTag ct)
                    {
                        if (ct.CellType == CellType.Calculation || ct.CellType == CellType.Rate)
                        {
                            long itemId = ct.ItemID.GetValueOrDefault();
                            var row = this.dgvCTC.Rows[cell.RowIndex].Tag as Row;
                            int calGroup = row.CalculationGroup.Value;
                            var calItem = row.CalculationItem;
                            var columnLocalData = Grid.Columns[cell.ColumnIndex].LocalData;
                            ProvEstimationType est = null;

                            if (columnLocalData.ContainsKey("ProvEstimationType"))
                            {
                                est = columnLocalData["ProvEstimationType"] as ProvEstimationType;
                            }

                            var mode = new ProvCTCLineMode { ID = itemId, EstimationTypeID = est.ID, CalculationGroupID = calGroup, CalculationItemID = calItem, LineMode = "M" };

                            Helpers.Utils.ServerPostCall<string>("ProvCTC/UpdateLineMode", new Dictionary<string, object>
                            {
                                { "ProvHeaderID", this.CurrentProvHeaderID },
                                { "LineMode", mode },
                                { "LockInfo", LockInfo }
                            });

                            Program.DoRefresh(new RefreshData("ProvCTCEditor-Manual") { "UPDATE-LINE-MODE", { "ProvHeaderID", this.CurrentProvHeaderID.ToString() } });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Maps the cell to a workbook cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = (CellTag)this.dgvCTC.CurrentCell.Tag;
                    if (cell == null)
                    {
                        return;
                    }

                    long itemID = cell.ItemID.GetValueOrDefault();
                    string itemType = SelectHelper.CreateTag("PCTC", string.Empty);
                    var filter = new MappingSelector { CurrentCompanyID = this.CurrentCompanyID, CurrentCalculationType = "PH", CurrentCalculationID = this.CurrentProvHeaderID, CurrentMappings = ThisWorksheetMappings, WorkbookCalcID = ThisCalculation.ID };

                    if (filter.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    Helpers.Utils.ServerPostCall<string>("ProvCTC/AddMapping", new Dictionary<string, object>
                    {
                        { "ProvHeaderID", CurrentProvHeaderID },
                        { "ItemType", itemType },
                        { "ItemID", itemID },
                        { "Row", filter.SelectedCell.ID },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(new RefreshData("ProvCTCEditor-MapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } });

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Un-maps the cell from its workbook cell.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UnmapItem_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = (CellTag)this.dgvCTC.CurrentCell.Tag;
                    if (cell == null)
                    {
                        return;
                    }

                    long itemID = cell.ItemID.GetValueOrDefault();
                    var map = ThisWorksheetMappings.SelectDetail("PCTC", string.Empty, itemID);

                    Helpers.Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
                    {
                        { "MappingID", map.ID },
                        { "LockInfo", LockInfo }
                    });

                    Program.DoRefresh(new RefreshData("ProvCTCEditor-UnmapItem") { "UPDATE-MAPPINGS", { "CalculationType", CalculationType }, { "CalculationID", CalculationID.ToString() } });

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Swaps the debit / credit sign on the data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SwapSign_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = (CellTag)this.dgvCTC.CurrentCell.Tag;
                    if (cell == null)
                    {
                        return;
                    }

                    long itemID = cell.ItemID.GetValueOrDefault();
                    var map = ThisWorksheetMappings.SelectDetail("PCTC", string.Empty, itemID);

                    Helpers.Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
                    {
                        { "MappingID", map.ID },
                        { "LockInfo", LockInfo }
                    });

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// Show pop up and allow user to set mapping percentage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetPercentage_Click(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = (CellTag)this.dgvCTC.CurrentCell.Tag;
                    if (cell == null)
                    {
                        return;
                    }

                    long itemID = cell.ItemID.GetValueOrDefault();
                    var map = ThisWorksheetMappings.SelectDetail("PCTC", string.Empty, itemID);
                    var fMP = new MappingPercentage { Percentage = map.Percentage };

                    if (fMP.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    Helpers.Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>
                    {
                        { "MappingID", map.ID },
                        { "Percentage", fMP.Percentage },
                        { "LockInfo", LockInfo }
                    });

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        #endregion

        private void dgvCTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                try
                {
                    var cell = (CellTag)this.dgvCTC.CurrentCell.Tag;
                    if (cell == null || cell.CellType != CellType.Mapped)
                    {
                        return;
                    }

                    long itemID = cell.ItemID.GetValueOrDefault();
                    var mapping = ThisWorksheetMappings.SelectDetail("PCTC", string.Empty, itemID);

                    if (!mapping.IsPopulated)
                    {
                        return;
                    }

                    var theWorksheetCell = ThisWorksheetCells.Find(c => c.ID == mapping.WorksheetRow);
                    if (theWorksheetCell == null)
                    {
                        MessageBox.Show("Broken Mapping:", "The mapping to the workbook is broken");
                        return;
                    }

                    if (!theWorksheetCell.IsPopulated)
                    {
                        return;
                    }

                    Program.MainTCForm.ShowProvWorkbook(CurrentCompanyID, CurrentProvHeaderID, ThisLock.ID, theWorksheetCell.SheetLocation);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        private void dgvCTC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                if (this.dgvCTC.Redrawing) // Supress events when redrawing
                {
                    return;
                }

                try
                {
                    var cell = this.dgvCTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    var cellTag = (CellTag)cell.Tag;
                    decimal value = (decimal)cell.Value;

                    Helpers.Utils.ServerPostCall<string>("ProvCTC/UpdateCellValue", new Dictionary<string, object>
                    {
                        { "ProvCTCalculationItemID", cellTag.ItemID.Value },
                        { "Value", value },
                        { "LockInfo", LockInfo }
                    });

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                    LoadLists();
                    PopulateGrid(true);
                }
            }
        }

        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            using (new MethodLogger(Log, 2, nameof(sender), nameof(e)))
            {
                SetNumOp(this.dgvCTC);
            }
        }

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (new MethodLogger(Log, 2, nameof(disposing)))
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CTCControl));

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (new MethodLogger(Log, 5))
            {
                this.components = new System.ComponentModel.Container();
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(CTCControl));
                DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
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
                this.tssMappings = new System.Windows.Forms.ToolStripSeparator();
                this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
                this.dgvCTC = new OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvCTC)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGo,
            this.tssGo,
            this.btnPrint,
            this.btnExport,
            this.tssState,
            this.tslState,
            this.txtState,
            this.tssShow,
            this.btnShow,
            this.tssMappings,
            this.btnShowMappings});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(1391, 27);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnGo
                // 
                this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.summaryToolStripMenuItem,
            this.royaltiesToolStripMenuItem,
            this.trialBalanceToolStripMenuItem,
            this.workbookToolStripMenuItem});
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
                this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rtcToolStripMenuItem});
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
                this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectPrintCalculationsToolStripMenuItem});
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
                this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
                // 
                // btnExport
                // 
                this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectCalculationsToolStripMenuItem});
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
                this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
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
                this.btnShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actualAdjustedToolStripMenuItem,
            this.actualPlusBudgetToolStripMenuItem,
            this.budgetForecastToolStripMenuItem});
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
                this.actualAdjustedToolStripMenuItem.Click += new System.EventHandler(this.actualAdjustedToolStripMenuItem_Click);
                // 
                // actualPlusBudgetToolStripMenuItem
                // 
                this.actualPlusBudgetToolStripMenuItem.Checked = true;
                this.actualPlusBudgetToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
                this.actualPlusBudgetToolStripMenuItem.Name = "actualPlusBudgetToolStripMenuItem";
                this.actualPlusBudgetToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
                this.actualPlusBudgetToolStripMenuItem.Text = "Actual Plus &Budget";
                this.actualPlusBudgetToolStripMenuItem.Click += new System.EventHandler(this.actualPlusBudgetToolStripMenuItem_Click);
                // 
                // budgetForecastToolStripMenuItem
                // 
                this.budgetForecastToolStripMenuItem.Checked = true;
                this.budgetForecastToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
                this.budgetForecastToolStripMenuItem.Name = "budgetForecastToolStripMenuItem";
                this.budgetForecastToolStripMenuItem.Size = new System.Drawing.Size(216, 26);
                this.budgetForecastToolStripMenuItem.Text = "Budget / &Forecast";
                this.budgetForecastToolStripMenuItem.Click += new System.EventHandler(this.budgetOtherToolStripMenuItem_Click);
                // 
                // tssMappings
                // 
                this.tssMappings.Name = "tssMappings";
                this.tssMappings.Size = new System.Drawing.Size(6, 27);
                // 
                // btnShowMappings
                // 
                this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
                this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnShowMappings.Name = "btnShowMappings";
                this.btnShowMappings.Size = new System.Drawing.Size(160, 24);
                this.btnShowMappings.Text = "Workbook Mappings...";
                this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
                // 
                // dgvCTC
                // 
                this.dgvCTC.AddEditContextMenu = false;
                this.dgvCTC.AllowUserToAddRows = false;
                this.dgvCTC.AllowUserToDeleteRows = false;
                this.dgvCTC.ColumnHeadersHeight = 15;
                this.dgvCTC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle3.Font = new System.Drawing.Font("Tahoma", 7.8F);
                dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
                dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvCTC.DefaultCellStyle = dataGridViewCellStyle3;
                this.dgvCTC.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvCTC.Location = new System.Drawing.Point(0, 27);
                this.dgvCTC.Margin = new System.Windows.Forms.Padding(5);
                this.dgvCTC.Name = "dgvCTC";
                this.dgvCTC.RowHeadersWidth = 21;
                this.dgvCTC.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                this.dgvCTC.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvCTC.Size = new System.Drawing.Size(1391, 933);
                this.dgvCTC.TabIndex = 1;
                this.dgvCTC.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellDoubleClick);
                this.dgvCTC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCTC_CellValueChanged);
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

        #endregion

        private IContainer components = null;

        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem summaryToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssState;
        private ToolStripLabel tslState;
        private ToolStripTextBox txtState;
        private ToolStripDropDownButton btnShow;
        private ToolStripMenuItem actualAdjustedToolStripMenuItem;
        private ToolStripMenuItem actualPlusBudgetToolStripMenuItem;
        private ToolStripMenuItem budgetForecastToolStripMenuItem;
        private ToolStripSeparator tssShow;
        private ToolStripSeparator tssMappings;
        private ToolStripButton btnShowMappings;
        private OneClickEditSpanningDataGridView dgvCTC;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
    }
}
