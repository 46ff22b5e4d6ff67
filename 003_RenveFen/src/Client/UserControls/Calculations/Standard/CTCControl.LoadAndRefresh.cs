/*
 * Loads and refreshes the CTC calculation window. OnLoad sets the lock details, fills the grid
 * through DoRefresh, then registers comments against the grid and builds the window's identity
 * values. It also arms two timers: one opens the window named in Program.Shortcut_Show_Control,
 * and one shows a notice when LocalData holds an operational-losses message. RefreshForm reads
 * broadcast refresh events and decides whether to reload the window, close it, or select a cell.
 * ProcessUpdateLocalData parses the server XML into the named LocalData entries that other methods
 * read, such as "SystemMessages".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Xml.XPath;
using Serilog;
using Serilog.Context;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Data.Objects;
using RenveFen.Client.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities.Xml;
using RenveFen.Utilities.Extensions;
using RenveFen.Client;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Opens the audit viewer limited to CTCItem records. It filters on the ItemID of the tag
        /// on the grid's current cell, so a current cell with a CellTag is needed.
        /// </summary>
        private void _viewAuditLog_Click(object sender, EventArgs e)
        {
            // The filter key is the entity name with "Id" appended, which gives "CTCItemId".
            var forms = new AuditViewer(new AuditLogSearchParameters(null, null, new List<string>() { nameof(RenveFen.Framework.Model.Entities.CTCItem) }, null, new Dictionary<string, object>() { { $"{nameof(RenveFen.Framework.Model.Entities.CTCItem)}Id", (dgvCTC.CurrentCell.Tag as CellTag).ItemID } }));

            // Shown modally, with this control as the owner.
            forms.ShowDialog(this);
        }

        public override string Title
        {
            get
            {
                var retVal = ThisCTCCalcOptions.Title;

                return retVal;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                
                // The lock describes a company-level calculation on the CTC screen for the current
                // company. It is set before the first refresh.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "CTC";

                // The grid is filled here, before the comments controller registers against dgvCTC
                // further down.
                DoRefresh();
                CreateMappingMenu();

                // Designated entities keep their comments under a separate table name, "CTC_DE"
                // instead of "CTC".
                String tablename = "CTC";
                if (ThisCTCCalcOptions.IsDesignatedEntity)
                {
                    tablename = "CTC_DE";
                }
                CommentsController.RegisterGrid(CalculationID, ThisCTCCalcOptions,
                                                dgvCTC, tablename, "Template", Grid, this);

                // Joins the group IDs with commas, so IDs 3 and 7 give "3,7". Aggregate throws on
                // an empty sequence, which is why the count is checked first and an empty list
                // leaves an empty string.
                String groups = String.Empty;
                List<String> groupIds = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                if (groupIds.Count > 0)
                {
                    groups = groupIds.Aggregate((a, b) => $"{a},{b}");
                }

                // Key/value identity of this window: its groups, company, tax period and window
                // name.
                _identity = new Dictionary<string, string>();
                _identity.Add("GroupID",     groups);
                _identity.Add("CompanyID",   CurrentCompanyID.ToString());
                _identity.Add("TaxPeriodID", ThisTaxPeriod.ID.ToString());
                _identity.Add("Window",      "CTC");

                // A 250 ms timer lets loading finish before the window requested by the shortcut
                // is opened. AutoOpenDoc turns the timer off, so it fires once.
                if (Program.Shortcut_Show_Control.Length > 0)
                {
                    AutoOpenWindow_Timer.Interval = 250;
                    AutoOpenWindow_Timer.Tick += AutoOpenDoc;
                    AutoOpenWindow_Timer.Enabled = true;
                }

                // A 1 ms timer shows the notice just after OnLoad returns instead of during it.
                // DisplaySystemMessages turns the timer off on its first tick.
                if (LocalData.ContainsKey("SystemMessages"))
                {
                    var systemMessage = LocalData["SystemMessages"] as MetaMessage;
                    if (systemMessage != null && systemMessage.Message == MetaMessage.Messages.OperationalLossesUpdated)
                    {
                        SystemMessage_Timer.Interval = 1;
                        SystemMessage_Timer.Tick += DisplaySystemMessages;
                        SystemMessage_Timer.Enabled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Turns its timer off first so it runs once, then checks the message again before acting
        /// on it.
        /// </summary>
        public void DisplaySystemMessages(object sender, EventArgs e)
        {
            SystemMessage_Timer.Enabled = false;

            var systemMessage = LocalData["SystemMessages"] as MetaMessage;
            if (systemMessage != null && systemMessage.Message == MetaMessage.Messages.OperationalLossesUpdated)
            {
                // The bank mappings are refreshed before the selector window rebinds, so the
                // rebind shows the mappings after the removal.
                CalculationMappingManager.RefreshMapBankMappings(CalculationID, ThisWorksheetMappings);
                CalculationMappingManager.GetMapSelectorWindow().ReBindData();

                MessageBox.Show("Mappings on the assessable loss brought forward have been removed.", "Notice:", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Compares the shortcut value with each known key and opens the matching window. For
        /// example, "disclosure&gt;deferred_tax" opens the deferred tax view. An unknown value
        /// opens nothing. Both "group&gt;CbCR" and "group&gt;RTC" call the combined RTC handler.
        /// </summary>
        public void AutoOpenDoc(object sender, EventArgs e)
        {
            AutoOpenWindow_Timer.Enabled = false;

            if (Program.Shortcut_Show_Control == "workbook")
            {
                workbookToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "dtc")
            {
                dtcToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "itl")
            {
                itlToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "recon")
            {
                reconToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "glrecon")
            {
                glReconToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "disclosure>income_statement")
            {
                incomeStatementToolStripMenuItem_Click_1(null, null);
            }
            if (Program.Shortcut_Show_Control == "disclosure>deferred_tax")
            {
                deferredTaxToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "group>income_statement")
            {
                groupISToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "group>deferred_tax")
            {
                groupDTToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "group>income_tax_liability")
            {
                groupCTLToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "group>combined_CTC")
            {
                combinedCTCToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "group>CbCR")
            {
                combinedRTCToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "journal")
            {
                journalToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "trial_balance")
            {
                trialBalanceToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "CbCR")
            {
                cbcToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "RTC")
            {
                rtcToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "RTL")
            {
                rtlToolStripMenuItem_Click(null, null);
            }
            if (Program.Shortcut_Show_Control == "group>RTC")
            {
                combinedRTCToolStripMenuItem_Click(null, null);
            }

            // Clearing the shortcut stops it from firing again on a later load.
            Program.Shortcut_Show_Control = "";
        }

        /// <summary>
        /// Reloads the lists without capex breakdowns and repopulates the grid. If the lower panel
        /// holds the CFC manager, it is refreshed too, and the base refresh runs last.
        /// </summary>
        public override void DoRefresh()
        {
            LoadLists(false);

            PopulateGrid(true);
            // Panel2's first control is cast to ManageCfcs before it is refreshed.
            if (splitContainerControl1.Panel2.Controls.Count > 0)
                (splitContainerControl1.Panel2.Controls[0] as ManageCfcs).DoRefresh();
            base.DoRefresh();
        }

        /// <summary>
        /// Does the same reload, but asks LoadLists to include capex breakdowns. Afterwards it
        /// shows the loaded breakdown spreadsheet. The base refresh runs before the CFC panel here,
        /// the reverse of DoRefresh.
        /// </summary>
        public void DoRefreshWithCapexBreakdowns()
        {
            // Cleared before loading, so a non-null value afterwards means this load produced a
            // breakdown.
            this.capexBreakdown = null;
            LoadLists(true);

            PopulateGrid(true);
            base.DoRefresh();

            if (splitContainerControl1.Panel2.Controls.Count > 0)
            {
                (splitContainerControl1.Panel2.Controls[0] as ManageCfcs).DoRefresh();
            }

            if (this.capexBreakdown != null)
            {
                SpreadsheetViewer viewer = new SpreadsheetViewer();

                // OriginalFile holds the spreadsheet as base64 text. It is decoded into bytes that
                // the DevExpress workbook loads.
                var decodedFile = Convert.FromBase64String(this.capexBreakdown.OriginalFile);
                var wb = new DevExpress.Spreadsheet.Workbook();
                wb.LoadDocument(decodedFile);
                    
                viewer.DisplayWorkbook("Capex Breakdowns", wb);
                // Shown modally with no owner.
                viewer.ShowDialog();
            }
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base match wins. Otherwise this window matches a request for window type "CTC"
            // whose CalcHeaderID string equals the current calc header ID.
            bool retVal = base.CanBringToFront(matchList);
            try
            {
                if (!retVal &&
                     matchList != null &&
                     matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CTC" &&
                     matchList.ContainsKey("CalcHeaderID") && matchList["CalcHeaderID"] == CurrentCalcHeaderID.ToString())
                    retVal = true;
            }
            catch (Exception exception) { Program.HandleError(exception); }

            return retVal;
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);
                // Two independent outcomes: a full refresh, and selecting a cell that another
                // window navigated to.
                Boolean doRefresh = false;
                Boolean doSelectCell = false;
                if (e.Objects != null)
                {
                    // A mapping-value update refreshes the window only when IsMatch accepts the
                    // event objects.
                    if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        doRefresh = true;

                    // Navigation requests apply only when their CalcHeaderID equals this window's.
                    if (e.Objects.ContainsKey("CTC-NAVIGATE") && e.Objects.ContainsKey("CalcHeaderID")
                        && e.Objects["CalcHeaderID"] == CurrentCalcHeaderID.ToString())
                        doSelectCell = true;

                    String stringValue = String.Empty;
                    if (e.Objects.ContainsKey("Window"))
                    {
                        stringValue = e.Objects["Window"];
                        // An event whose Window value is not in this list returns early. This
                        // drops any refresh or navigation already flagged above.
                        if (stringValue == "RTC" || stringValue == "RTL" || stringValue == "AccGeneralComments" ||
                            stringValue == "AccAttachments" || stringValue == "AccReviewComments" ||
                            stringValue == "ExchangeRateManager" || stringValue == "CFC")
                        {
                            if (stringValue == "ExchangeRateManager")
                            {
                                // The event's currency IDs are parsed as integers. A rate change
                                // in either direction between the local and functional currency
                                // triggers a refresh, for example LC to FC or FC to LC.
                                Int32 p_OriginCurrencyId = Int32.Parse(e.Objects["OriginCurrencyID"]);
                                Int32 p_DestinationCurrencyId = Int32.Parse(e.Objects["DestinationCurrencyID"]);
                                if ((p_OriginCurrencyId == ThisLC.ID && p_DestinationCurrencyId == ThisFC.ID) ||
                                    (p_OriginCurrencyId == ThisFC.ID && p_DestinationCurrencyId == ThisLC.ID))
                                    doRefresh = true;
                            }
                            else if (stringValue == "AccReviewComments")
                            {
                                String p_CalculationType = e.Objects["CalculationType"];
                                var p_CalculationID = e.Objects["CalculationID"];
                                // For review comments, the CalculationID value is compared with
                                // the tax period ID, and the calculation type must be "CTC".
                                if (p_CalculationType == "CTC" && p_CalculationID == ThisTaxPeriod.ID.ToString())
                                    doRefresh = true;
                            }
                            else if (e.Objects.ContainsKey("TaxPeriodID"))
                            {
                                stringValue = e.Objects["TaxPeriodID"];
                                if (stringValue == ThisTaxPeriod.ID.ToString())
                                    doRefresh = true;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    if (doRefresh)
                    {
                        // If the window may no longer be shown, it is closed by its screen ID
                        // instead of refreshed, and no cell is selected.
                        if (!this.CanShow(this))
                        {
                            Program.MainTCForm.CloseWindowByID(ScreenId);
                            return;
                        }
                        else
                        {
                            DoRefresh();
                        }
                    }

                    if (doSelectCell)
                    {
                        // ItemID is converted to Int64 before the matching cell is selected.
                        var itemId = Convert.ToInt64(e.Objects["ItemID"]);
                        SelectCell(itemId);
                    }
                }
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Starts from the base entries. When data is null, only those entries are returned.
            Dictionary<string, object> retVal = base.ProcessUpdateLocalData(data);

            if (data == null) return retVal;

            // Each entry is stored under the key that consumers look up, such as "SystemMessages"
            // in OnLoad and DisplaySystemMessages.
            retVal["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<CTCCalcOptions>(data);
            retVal["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
            retVal["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
            // Income categories are parsed as a list from the "cicl" elements.
            retVal["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");
            retVal["FixedRebate"] = XmlHelpers.ParseAndCreateFromXML<FixedRebate>(data);
            retVal["TaskHeader"] = XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data);
            retVal["TaskMessage"] = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data);

            // The CBC node is found by the element name a new CBC instance reports. It is then
            // built directly from that node.
            var cbcNode = data.SelectSingleNode(new CBC().XmlElementName);
            retVal["CBC"] = XmlHelpers.CreateFromXML<CBC>(cbcNode);

            retVal["SystemMessages"] = XmlHelpers.ParseAndCreateFromXML<MetaMessage>(data);

            return retVal;
        }

    }
}
