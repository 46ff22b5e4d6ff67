/*
 * Hosts the DDT calculation grid for a single company and tax period, and keeps it in step with
 * the rest of the client. The constructor builds the controls and binds the grid. OnLoad copies
 * the caller-supplied lock, company and tax period values into the base class, refreshes, records
 * an identity dictionary and registers the grid for comments. For that reason CurrentLockID,
 * CurrentCompanyID and CurrentTaxPeriodID must be set before the control loads. CanBringToFront
 * lets an open window be reused for a matching request, and RefreshForm filters broadcast events
 * so the control either reloads through DoRefresh or closes itself.
 */
namespace RenveFen.Client.UserControls.Calculations.Standard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Helpers;
    using Helpers.Comments;
    using Helpers.Components;
    using Data;
    using Data.CalcOptions;
    using Microsoft.AspNet.SignalR.Client;
    using Base;
    using Helpers.GridView;
    using Data.Extensions;
    using Helpers.Events;
    using Calculations;

    public partial class DDTControl : ExportableControl
    {
        /// <summary>
        /// Raised while DoRefresh reloads lists and grid, and lowered only after the base refresh
        /// has returned.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// OnLoad copies this into LockInfo.LockID, so changing it after load has no effect on the
        /// lock.
        /// </summary>
        public Guid CurrentLockID { get; set; }
        /// <summary>
        /// Used as the lock's ItemID and compared against incoming "CompanyID" strings in
        /// CanBringToFront and RefreshForm.
        /// </summary>
        public int CurrentCompanyID { get; set; }
        /// <summary>
        /// Becomes CalculationID on load and is the value most refresh events are matched against,
        /// as a string.
        /// </summary>
        public int CurrentTaxPeriodID { get; set; }
        private DDTCalcOptions ThisCalcOptions;
        private Currency ThisLC;
        private Currency ThisFC;
        private List<MultiViewItem> Views;
        private List<ViewGroupMapping> ViewGroupMappings;
        private CurrencyType _curType;
        /// <summary>
        /// Null means no reporting currency, and exchange-rate events are then matched only against
        /// the local/functional pair.
        /// </summary>
        private int? _reportingCurrencyID;
        private bool Editable;
        /// <summary>
        /// Captured from btnMapping right after the controls are built.
        /// </summary>
        private Color _SavedButtonBGColour;

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripDropDownButton btnGo;
        private ToolStripMenuItem ctcToolStripMenuItem;
        private ToolStripMenuItem dtcToolStripMenuItem;
        private ToolStripMenuItem itlToolStripMenuItem;
        private ToolStripMenuItem reconToolStripMenuItem;
        private ToolStripMenuItem glReconToolStripMenuItem;
        private ToolStripMenuItem disclosureToolStripMenuItem;
        private ToolStripMenuItem incomeStatementToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem groupISToolStripMenuItem;
        private ToolStripMenuItem groupDTToolStripMenuItem;
        private ToolStripMenuItem groupCTLToolStripMenuItem;
        private ToolStripMenuItem journalToolStripMenuItem;
        private ToolStripMenuItem workbookToolStripMenuItem;
        private ToolStripSeparator tssGo;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private ToolStripButton btnSwap;
        private ToolStripButton btnUp;
        private ToolStripButton btnDown;
        private ToolStripSplitButton btnPrint;
        private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;
        private ToolStripSplitButton btnExport;
        private ToolStripMenuItem selectCalculationsToolStripMenuItem;
        private ToolStripSeparator tssReview;
        private ToolStripButton btnReviewComment;
        private ToolStripSeparator tssMapping;
        private ToolStripSeparator tssVA;
        private CheckedToolstripButton btnVA;
        private ToolStripSeparator tssFC;
        private ToolStripDropDownButton btnCurrency;
        private ToolStripMenuItem functionalCurrencyToolStripMenuItem;
        private ToolStripMenuItem reportingCurrencyToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem changeReportingCurrencyToolStripMenuItem;
        private OneClickEditSpanningDataGridView dgvDDT;
        private ToolStripMenuItem royaltiesToolStripMenuItem;
        private ToolStripMenuItem rtcToolStripMenuItem;
        private ToolStripMenuItem rtlToolStripMenuItem;
        private ToolStripMenuItem trialBalanceToolStripMenuItem;
        private ToolStripButton tsbManageViews;
        private ToolStripComboBox tscbViews;
        private ToolStripDropDownButton btnMapping;
        private ToolStripMenuItem currentYearMappingsToolStripMenuItem;
        private ToolStripMenuItem previousYearMappingsToolStripMenuItem;
        private ToolStripMenuItem testMappingToolStripMenuItem;

        public DDTControl()
        {
            // Must run first, because the lines below read btnMapping and bind dgvDDT, which only
            // exist once the designer code has created them.
            InitializeComponent();

            CalculationType = "TP";

            _SavedButtonBGColour = btnMapping.BackColor;

            BindToDataGridView(dgvDDT);

            testMappingToolStripMenuItem.Visible = false;
        }

        public override string Title => ThisCalcOptions.Title;

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                // Call base implementation
                base.OnLoad(e);

                // Set CalculationID parameter for base class
                CalculationID = CurrentTaxPeriodID;

                // Set the Lock info for base class
                LockInfo.LockID = CurrentLockID;
                // The lock is keyed by company rather than tax period: type "Company", item
                // CurrentCompanyID, screen "DDT".
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "DDT";

                DoRefresh(); // Refresh screen after TL is config with CoID/TPID.

                // Build GroupID string
                var groupIDCSV = string.Empty;
                // Aggregate without a seed throws on an empty sequence, hence the guard below;
                // groups with IDs 3, 7 and 12 give "3,7,12", and no groups leave the empty string.
                var groupIDs = ThisCompanyGroups.Select(g => g.ID.ToString());
                if (groupIDs.Any()) // LINQ extension method that returns true if any items exist.
                    groupIDCSV = groupIDs.Aggregate((string a, string b) => a + "," + b);

                // Holds the ids in the same string form that RefreshForm and CanBringToFront
                // compare against, tagged with window "DDT".
                _identity = new Dictionary<string, string>()
                {
                    { "GroupID", groupIDCSV },
                    { "CompanyID", CurrentCompanyID.ToString() },
                    { "TaxPeriodID", CurrentTaxPeriodID.ToString() },
                    { "Window", "DDT"}
                };

                // Register grid for annotation functionality.
                CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvDDT, CurrentCalculationType.ToString(), "Template", Grid, this);
            }
            catch (Exception err)
            {
                // Load failures are reported rather than thrown, so the control stays open even if
                // setup stopped partway.
                Program.HandleError(err);
            }
        }

        public override void DoRefresh()
        {
            try
            {
                _loading = true;

                // Lists are loaded first, then the grid is repopulated with a redraw, and only
                // then does the base refresh run.
                LoadLists();
                PopulateGrid(doRedraw: true);

                base.DoRefresh();

                _loading = false;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller; OnLoad and RefreshForm both catch and route the error to
                // Program.HandleError.
                throw;
            }
        }

        private bool _showValuationAllowance = true;

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base match wins; this control's own check runs only when the base did not find a
            // match.
            bool bFind = base.CanBringToFront(matchList);
            try
            {
                if (!bFind)
                {
                    if (matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "DDT")
                    {
                        if (matchList.ContainsKey("TaxPeriodID") && matchList.ContainsKey("CompanyID"))
                        {
                            // The value under "CompanyID" is compared with CurrentCompanyID and
                            // the one under "TaxPeriodID" with CurrentTaxPeriodID, and both must
                            // match. For example, CompanyID "12" and TaxPeriodID "40" match a
                            // control for company 12, period 40.
                            int TaxPeriodId = int.Parse(matchList["CompanyID"]);
                            int CompanyId = int.Parse(matchList["TaxPeriodID"]);

                            if (TaxPeriodId == CurrentCompanyID && CompanyId == CurrentTaxPeriodID)
                                bFind = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A non-numeric id makes int.Parse throw; the error is reported and false is
                // returned unless the base already matched.
                Program.HandleError(ex);
            }

            return bFind;
        }

        protected override CalculationSelection CurrentCalculationType => CalculationSelection.DDT;

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // Each rule below can only set this flag, so several matching rules still cause a
                // single refresh at the end.
                bool refresh = false;
                if (e.Objects != null)
                {
                    // Mapping updates defer to IsMatch for deciding whether they concern this
                    // control.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES"))
                    {
                        if (IsMatch(e.Objects))
                            refresh = true;
                    }

                    // Compared as strings, so "040" would not match period 40.
                    if (e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") && e.Objects.ContainsKey("TaxPeriodID"))
                    {
                        if (e.Objects["TaxPeriodID"] == CurrentTaxPeriodID.ToString())
                            refresh = true;
                    }

                    var window = string.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        window = e.Objects["Window"];

                        // Only these source windows are considered; events from any other window
                        // name fall through without refreshing.
                        if (window == "CTC" || window == "DTCOB" || window == "DTC" || window ==
                            "DTCJournalEditor" || window == "DTCMapping" || window == "DDTMapping" || window == "AccReviewComments" || window == "ExchangeRateManager")
                        {
                            if (window == "ExchangeRateManager")
                            {
                                // Missing or non-numeric currency keys throw here, and the catch
                                // then reports the error without refreshing.
                                var xOriginCurrencyID = int.Parse(e.Objects["OriginCurrencyID"]);
                                var xDestinationCurrencyID =
                                    int.Parse(e.Objects["DestinationCurrencyID"]);
                                // A rate change in either direction counts; with local ID 5 and
                                // functional ID 9, origin 9 to destination 5 triggers a refresh.
                                if ((xOriginCurrencyID == ThisLC.ID && xDestinationCurrencyID == ThisFC.ID) ||
                                    (xOriginCurrencyID == ThisFC.ID && xDestinationCurrencyID == ThisLC.ID))
                                {
                                    refresh = true;
                                }

                                // The reporting-currency pair is checked only once a reporting
                                // currency has been chosen.
                                if (_reportingCurrencyID != null && ((xOriginCurrencyID == ThisLC.ID && xDestinationCurrencyID == _reportingCurrencyID) ||
                                                                     (xOriginCurrencyID == _reportingCurrencyID && xDestinationCurrencyID == ThisLC.ID)))
                                {
                                    refresh = true;
                                }
                            }
                            else if (window == "AccReviewComments")
                            {
                                var calculationType = e.Objects["CalculationType"];
                                var calculationID = e.Objects["CalculationID"];
                                // Review comments apply only when they target DDT for this tax
                                // period.
                                if (calculationType == "DDT" && calculationID == CurrentTaxPeriodID.ToString())
                                {
                                    refresh = true;
                                }
                            }
                            else if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                // The window variable is reused here to hold the tax period id
                                // string.
                                window = e.Objects["TaxPeriodID"];
                                if (window == CurrentTaxPeriodID.ToString())
                                {
                                    refresh = true;
                                }
                            }
                            else if (e.Objects.ContainsKey("CompanyID") || e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                if (e.Objects.ContainsKey("TaxPeriodID"))
                                {
                                    window = e.Objects["TaxPeriodID"];
                                    if (window == CurrentTaxPeriodID.ToString())
                                    {
                                        refresh = true;
                                    }
                                }
                                else if (e.Objects.ContainsKey("CompanyID"))
                                {
                                    // Events carrying only a company id refresh when that id
                                    // equals CurrentCompanyID.
                                    window = e.Objects["CompanyID"];
                                    if (window == CurrentCompanyID.ToString())
                                    {
                                        refresh = true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (refresh)
                {
                    // If the control may no longer be shown, it is closed by ScreenId instead of
                    // being refreshed.
                    if (!CanShow(this))
                    {
                        // Close window
                        Program.MainTCForm.CloseWindowByID(ScreenId);
                    }
                    else
                    {
                        DoRefresh();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
