/*
 * Loads and refreshes the CTC calculation control and responds to refresh broadcasts from other
 * windows. OnLoad fills the lock info, calls DoRefresh, builds the mapping menu, registers the
 * grid for comments and builds the _identity dictionary. When Program.Shortcut_Show_Control is
 * non-empty, it also starts a timer whose AutoOpenDoc handler opens the named window once.
 * RefreshForm reads the event's Objects dictionary to decide whether to refresh, close or navigate
 * to a cell. The remaining overrides extend the base local-data dictionaries with objects parsed
 * from XML and supply print and export choices.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using Microsoft.CSharp.RuntimeBinder;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Formatting;
using SpreadsheetGear.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Xpo;
using RenveFen.Data.Xpo.PersistentAliasExpressions;
using RenveFen.Framework;
using RenveFen.Framework.Tracing;
using RenveFen.Forms.Dialogs;
using RenveFen.Forms.Dialogs.Comments;
using RenveFen.Forms.Windows;
using RenveFen.Forms.Windows.Standard;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Data;
using RenveFen.Helpers.Events;
using RenveFen.Helpers.GridView;
using RenveFen.Logic;
using RenveFen.Logic.Interfaces;
using RenveFen.Logic.Static;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.Excel;
using RenveFen.Utilities.Excel.Gear;
using RenveFen.Utilities.Xml;
using static RenveFen.Logic.Static.CalculationHelper;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        protected override void OnLoad(EventArgs e)
        {
            using (Method.Begin(new { e }, traceLevel: 2))
            {
                try
                {
                    base.OnLoad(e);

                    // The lock info is filled before DoRefresh runs, keyed on the current company
                    // and the "CTC" screen.
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "CTC";

                    // The refresh runs first, so the lists and the grid are loaded before the
                    // mapping menu and the comment registration that follow.
                    DoRefresh();

                    CreateMappingMenu();

                    // Designated entities register under a separate comments screen key, "CTC_DE"
                    // instead of "CTC".
                    string commentsScreen = "CTC";
                    if (ThisCTCCalcOptions.IsDesignatedEntity)
                    {
                        commentsScreen += "_DE";
                    }
                    CommentsController.RegisterGrid(CalculationID, ThisCTCCalcOptions, dgvCTC, commentsScreen, "Template", this.Grid, this);


                    // Builds a comma-separated list of group IDs, so groups 4 and 9 give "4,9".
                    // The Count check matters because Aggregate without a seed throws on an empty
                    // sequence, so with no groups the value stays empty.
                    string groupIDs = string.Empty;
                    var IDs = ThisCompanyGroups.Select(g => g.ID.ToString()).ToList();
                    if (IDs.Count > 0) { groupIDs = IDs.Aggregate((a, b) => $"{a},{b}"); }

                    // _identity is rebuilt on every load with four keys: the group list, company,
                    // tax period and a fixed window name of "CTC".
                    _identity = new Dictionary<string, string>();
                    _identity.Add("GroupID", groupIDs);
                    _identity.Add("CompanyID", CurrentCompanyID.ToString());
                    _identity.Add("TaxPeriodID", ThisTaxPeriod.ID.ToString());
                    _identity.Add("Window", "CTC");

                    // The timer is started only when a shortcut control name was supplied. Its 250
                    // ms tick runs through the message loop, so the window opens after OnLoad has
                    // returned.
                    if (Program.Shortcut_Show_Control.Length > 0)
                    {
                        AutoOpenWindow_Timer.Interval = 250;
                        AutoOpenWindow_Timer.Tick += AutoOpenDoc;
                        AutoOpenWindow_Timer.Enabled = true;
                    }
                }
                catch (Exception ex) { Program.HandleError(ex); }
            }
        }
        public void AutoOpenDoc(System.Object sender, System.EventArgs e)
        {
            using (Method.Begin(new { sender, e }))
            {
                // The timer is disabled first so the handler runs only once for each load.
                AutoOpenWindow_Timer.Enabled = false;

                // Each test is an exact, case-sensitive string comparison. A value that matches
                // none of them opens nothing. Both "group>CbCR" and "group>RTC" call the same
                // combinedRTC handler.
                if (Program.Shortcut_Show_Control == "workbook") { workbookToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "dtc") { dtcToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "itl") { itlToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "recon") { reconToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "glrecon") { glReconToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "disclosure>income_statement") { incomeStatementToolStripMenuItem_Click_1(null, null); }
                if (Program.Shortcut_Show_Control == "disclosure>deferred_tax") { deferredTaxToolStripMenuItem_Click(null, null); }

                if (Program.Shortcut_Show_Control == "group>income_statement") { groupISToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "group>deferred_tax") { groupDTToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "group>income_tax_liability") { groupITLToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "group>combined_CTC") { combinedCTCToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "group>CbCR") { combinedRTCToolStripMenuItem_Click(null, null); }

                if (Program.Shortcut_Show_Control == "journal") { journalToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "trial_balance") { trialBalanceToolStripMenuItem_Click(null, null); }

                if (Program.Shortcut_Show_Control == "CbCR") { cbcToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "RTC") { rtcToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "RTL") { rtlToolStripMenuItem_Click(null, null); }
                if (Program.Shortcut_Show_Control == "group>RTC") { combinedRTCToolStripMenuItem_Click(null, null); }
                // Clearing the value gives it a Length of 0, so later loads of this control do not
                // start the auto-open timer again.
                Program.Shortcut_Show_Control = "";
            }
        }
        public override void DoRefresh()
        {
            using (Method.Begin())
            {
                // Passes false here. DoRefreshWithCapexBreakdowns passes true and afterwards
                // checks capexBreakdown.
                LoadLists(false);
                PopulateGrid();
                // The first child of Panel2 is cast with "as ManageCfcs" and refreshed along with
                // this control.
                if (splitContainerControl1.Panel2.Controls.Count > 0)
                {

                    (splitContainerControl1.Panel2.Controls[0] as ManageCfcs).DoRefresh();
                }
                // The base refresh runs last here. In DoRefreshWithCapexBreakdowns it runs before
                // the child panel is refreshed.
                base.DoRefresh();
            }
        }
        public void DoRefreshWithCapexBreakdowns()
        {
            using (Method.Begin())
            {
                // Clearing the field means a breakdown left over from an earlier call is not shown
                // again. The dialog below opens only if capexBreakdown is non-null after the
                // reload.
                capexBreakdown = null;

                LoadLists(true);
                PopulateGrid();
                base.DoRefresh();

                if (splitContainerControl1.Panel2.Controls.Count > 0)
                {

                    (splitContainerControl1.Panel2.Controls[0] as ManageCfcs).DoRefresh();
                }

                if (capexBreakdown != null)
                {
                    SpreadsheetViewer sv = new SpreadsheetViewer();
                    // OriginalFile holds Base64 text. The decoded bytes are loaded into a
                    // DevExpress workbook for the viewer.
                    byte[] data = Convert.FromBase64String(capexBreakdown.OriginalFile); //original data from db
                    DevExpress.Spreadsheet.Workbook dll = new DevExpress.Spreadsheet.Workbook();
                    dll.LoadDocument(data);
                    sv.DisplayWorkbook("Capex Breakdowns", dll);
                    // ShowDialog blocks until the user closes the viewer.
                    sv.ShowDialog();
                }
            }
        }
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            using (Method.Begin(new { matchList }))
            {
                // A match from the base class is kept. This code can only add matches, for example
                // {"RequestedWindowType":"CTC","CalcHeaderID":"42"} matches when
                // CurrentCalcHeaderID is 42.
                var result = base.CanBringToFront(matchList);

                try
                {
                    if (!result && matchList != null)
                    {
                        if (matchList.ContainsKey("RequestedWindowType"))
                        {
                            if (matchList["RequestedWindowType"] == "CTC" && matchList.ContainsKey("CalcHeaderID"))
                            {
                                if (matchList["CalcHeaderID"] == CurrentCalcHeaderID.ToString()) { result = true; }
                            }
                        }
                    }
                }
                catch (Exception ex) { Program.HandleError(ex); }
                return Method.End(result);
            }
        }
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            using (Method.Begin(new { sender, e }, traceLevel: 2))
            {
                base.RefreshForm(sender, e);

                try
                {
                    // The flags collect the decision first and are acted on after all keys have
                    // been examined.
                    bool doRefresh = false, doNavigate = false;
                    if (e.Objects != null)
                    {
                        // A mapping update triggers a refresh only when IsMatch accepts the
                        // event's objects.
                        if (e.Objects.ContainsKey("UPDATE-MAPPING-VALUES") && IsMatch(e.Objects))
                        {
                            doRefresh = true;
                        }
                        // Navigation applies only to events that carry this control's calc header
                        // ID.
                        if (e.Objects.ContainsKey("CTC-NAVIGATE") && e.Objects.ContainsKey("CalcHeaderID"))
                        {
                            if (e.Objects["CalcHeaderID"] == CurrentCalcHeaderID.ToString()) { doNavigate = true; }
                        }
                        if (e.Objects.ContainsKey("Window"))
                        {
                            string window = e.Objects["Window"];

                            // Any Window value outside this list returns at once. That return also
                            // discards a doRefresh or doNavigate flag already set by the keys
                            // above.
                            if (window == "RTC" || window == "RTL" || window == "AccGeneralComments" || window == "AccAttachments"
                                     || window == "AccReviewComments" || window == "ExchangeRateManager" || window == "CFC")
                            {
                                if (window == "ExchangeRateManager")
                                {
                                    // int.Parse throws if either key is missing or not numeric,
                                    // and the catch below passes that to HandleError. A refresh
                                    // happens when the rate pair is local and functional currency
                                    // in either direction, for example origin FC and destination
                                    // LC.
                                    int OriginID = int.Parse(e.Objects["OriginCurrencyID"]), DestinationID = int.Parse(e.Objects["DestinationCurrencyID"]);
                                    if ((OriginID == ThisLC.ID && DestinationID == ThisFC.ID) || (OriginID == ThisFC.ID && DestinationID == ThisLC.ID))
                                    {
                                        doRefresh = true;
                                    }
                                }
                                else if (window == "AccReviewComments")
                                {
                                    // For review comments, the CalculationID value is compared
                                    // with the tax period ID, not with the calculation header.
                                    string type = e.Objects["CalculationType"], calcID = e.Objects["CalculationID"];
                                    if (type == "CTC" && calcID == ThisTaxPeriod.ID.ToString()) { doRefresh = true; }
                                }
                                else if (e.Objects.ContainsKey("TaxPeriodID"))
                                {
                                    // The window variable is reused to hold the tax period ID.
                                    // RTC, RTL, the attachment and general comment windows and CFC
                                    // refresh only when it matches. Without a TaxPeriodID key they
                                    // do nothing.
                                    window = e.Objects["TaxPeriodID"];
                                    if (window == ThisTaxPeriod.ID.ToString())
                                    {
                                        doRefresh = true;
                                    }
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    if (doRefresh)
                    {
                        // When CanShow rejects the control, the window is closed by ScreenId and
                        // any pending navigation is skipped by the return.
                        if (CanShow(this))
                        {
                            DoRefresh();
                        }
                        else
                        {
                            Program.MainTCForm.CloseWindowByID(ScreenId);
                            return;
                        }

                    }
                    if (doNavigate)
                    {
                        // ItemID is converted to a long before the cell is selected. A missing or
                        // invalid value throws and is handled by the catch.
                        SelectCell(Convert.ToInt64(e.Objects["ItemID"]));
                    }
                }
                catch (Exception ex) { Program.HandleError(ex); }
            }
        }
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (Method.Begin(new { data }, traceLevel: 4))
            {
                // With null data, the base results are returned unchanged. Otherwise, entries
                // parsed from the same XML node are added to the base results.
                var results = base.ProcessUpdateLocalData(data);
                if (data == null) { return Method.End(results); }

                results["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<CTCCalcOptions>(data);
                results["LocalCurrency"] = XmlHelpers.ParseAndCreateFromXML<LocalCurrency>(data);
                results["FunctionalCurrency"] = XmlHelpers.ParseAndCreateFromXML<FunctionalCurrency>(data);
                // Company income categories are read as a list under the "cicl" name.
                results["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<CompanyIncomeCategory>(data, "cicl");
                results["FixedRebate"] = XmlHelpers.ParseAndCreateFromXML<FixedRebate>(data);
                results["TaskHeader"] = XmlHelpers.ParseAndCreateFromXML<TaskHeader>(data);
                results["TaskMessage"] = XmlHelpers.ParseAndCreateFromXML<TaskMessage>(data);

                // The CBC node is found by the element name of a new CBC instance. Both the CBC
                // and its group are parsed from that child node, not from the root data.
                var cbcNav = data.SelectSingleNode(new CBC().XmlElementName);
                results["CBC"] = XmlHelpers.CreateFromXML<CBC>(cbcNav);
                results["CBC Group"] = XmlHelpers.ParseAndCreateFromXML<Data.Group>(cbcNav);

                return Method.End(results);
            }
        }
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            using (Method.Begin(new { rowIndex, data }, traceLevel: 4))
            {
                var results = base.ProcessRowLocalData(rowIndex, data);

                // As with the update data, a null navigator returns the base row results without
                // adding the four row-level entries.
                if (data == null) { return Method.End(results); }

                results["Annotation"] = XmlHelpers.ParseAndCreateFromXML<Annotation>(data);
                results["Move"] = XmlHelpers.ParseAndCreateFromXML<Move>(data);
                results["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);
                results["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);

                return Method.End(results);
            }
        }
        protected override object GetPrintExportOptions()
        {
            using (Method.Begin(traceLevel: 2))
            {
                // The result is a single entry keyed on CTC, holding _showFC as text such as
                // "True" or "False".
                var result = new Dictionary<CalculationSelection, string>() {
                    { CalculationSelection.CTC, _showFC.ToString() }
                };

                return Method.End(result);
            }
        }
        protected override CalculationSelection GetSelectPrintCalculations()
        {
            using (Method.Begin(traceLevel: 2))
            {
                // The selector offers royalty and CBC only when the calc options report them as
                // available.
                AccCalculationSelector diag = new AccCalculationSelector
                {
                    AllowRoyalty = ThisCTCCalcOptions.RoyaltyAvailable,
                    AllowCBC = ThisCTCCalcOptions.CBCAvailable
                };
                // A cancelled or closed dialog yields the default CalculationSelection value
                // instead of the user's selection.
                if (diag.ShowDialog(this) != DialogResult.OK)
                {
                    return Method.End(default(CalculationSelection));
                }

                return Method.End(diag.SelectedCalculations);
            }
        }
    }
}
